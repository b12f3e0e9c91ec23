/*
 * Keeps the music and sound switches and saves them, with two more flags, in a small binary file.
 * Start shows the stored state, and each switch changes its volume at once. The left button saves
 * the buttons' state, reapplies the volumes from the file, then raises eventBack. loadSetting and
 * applySetting are static, so stored volumes can be applied without this screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

[Serializable]
public struct Setting {
    public bool sound;
    public bool music;
    public bool shake;
    public bool finger;
}

public class SceneSetting : MonoBehaviour {

    /// <summary>
    /// Written first in the file; a file that does not start with it is ignored.
    /// </summary>
    private const string SettingHeader = "setting";

    public event Action eventBack;

    /// <summary>
    /// Each on and off button pair holds opposite values, with 1 marking the selected one.
    /// </summary>
    private ValueSprite musicOn;
    private ValueSprite musicOff;
    private ValueSprite soundOn;
    private ValueSprite soundOff;
    private ValueSprite shake;
    private ValueSprite finger;
	private Setting setting;

    // Use this for initialization
    void Start() {
        
        Main.playBackground("title");
        GameObject setting = Util.createPrefab("setting/setting", this);
        Util.fitRectHeader(setting, 0, 0, 0, 0);
        Util.alignRectFooter(Util.createPrefab("setting/footer", this));
        GameObject back = Util.createSprite("setting/back", this);
        Util.fillRectAlignBottom(back);

        musicOn = Util.deepFind(this, "musicOn").GetComponent<ValueSprite>();
        musicOff = Util.deepFind(this, "musicOff").GetComponent<ValueSprite>();
        soundOn = Util.deepFind(this, "soundOn").GetComponent<ValueSprite>();
        soundOff = Util.deepFind(this, "soundOff").GetComponent<ValueSprite>();

        InputHandler.registerClick(this, "left", () => {
            // Saving comes first because applySetting reads the file, not the buttons.
            saveSetting();
            applySetting();
            eventBack();
        });
        InputHandler.registerClick(this, "musicOn", () => {
            Main.setMainVolume(1);
            musicOn.setValue(1);
            musicOff.setValue(0);
        });
        InputHandler.registerClick(this, "musicOff", () => {
            Main.setMainVolume(0);
            musicOn.setValue(0);
            musicOff.setValue(1);
        });
        InputHandler.registerClick(this, "soundOn", () => {
            Main.setEffectVolume(1);
            soundOn.setValue(1);
            soundOff.setValue(0);
        });
        InputHandler.registerClick(this, "soundOff", () => {
            Main.setEffectVolume(0);
            soundOn.setValue(0);
            soundOff.setValue(1);
        });

        setSetting(loadSetting());
    }

    public Setting getSetting() {
		Setting set = loadSetting();
		// Only sound and music are read from the buttons; shake and finger keep their stored values.
		set.sound = soundOn.getValue() == 1;
		set.music = musicOn.getValue() == 1;
		return set;
	}

    /// <summary>
    /// Volume is all or nothing: 1 when the flag is on, 0 when it is off.
    /// </summary>
    public static void applySetting() {
        Setting setting = loadSetting();
        Main.setMainVolume(setting.music ? 1 : 0);
        Main.setEffectVolume(setting.sound ? 1 : 0);
    }

    /// <summary>
    /// Used when no readable settings file exists, with every flag on.
    /// </summary>
    private static Setting defaultSetting() {
        return new Setting() {
            shake = true,
            sound = true,
            music = true,
            finger = true
        };
    }

    /// <summary>
    /// Returns the defaults if opening or reading fails or the header doesn't match. A matching
    /// file gives its four flags in the order that saveSetting writes them.
    /// </summary>
    public static Setting loadSetting() {
        Setting setting = defaultSetting();
        try {
            // Layout: a length-prefixed string header, then sound, music, shake and finger as one
            // byte each.
            using (Stream stream = File.Open(Application.persistentDataPath + "/.config", FileMode.Open)) {
                BinaryReader reader = new BinaryReader(stream);
                if (reader.ReadString() == SettingHeader) {
                    Setting loaded = new Setting();
                    loaded.sound = reader.ReadBoolean();
                    loaded.music = reader.ReadBoolean();
                    loaded.shake = reader.ReadBoolean();
                    loaded.finger = reader.ReadBoolean();
                    setting = loaded;
                }
            };
        } catch (Exception ex) {}
        return setting;
    }

    public void saveSetting() {
        try {
            // Errors while writing are swallowed, so the back button still continues to
            // applySetting and eventBack.
            using (Stream stream = File.Open(Application.persistentDataPath + "/.config", FileMode.OpenOrCreate)) {
                Setting current = getSetting();
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(SettingHeader);
                writer.Write(current.sound);
                writer.Write(current.music);
                writer.Write(current.shake);
                writer.Write(current.finger);
                writer.Flush();
            };
        } catch (Exception ex) {
        }
    }

    /// <summary>
    /// Only the four buttons are updated here; the volumes are not changed.
    /// </summary>
    public void setSetting(Setting setting) {
        soundOn.setValue(setting.sound);
        soundOff.setValue(!setting.sound);
        musicOn.setValue(setting.music);
        musicOff.setValue(!setting.music);
    }

    // Update is called once per frame
    void Update() {

    }
}
