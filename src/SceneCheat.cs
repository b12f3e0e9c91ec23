/*
 * Builds a debug screen whose buttons rewrite the saved profile: they fill an item to 99, reset
 * the profile, or empty items 1 to 3, and the top button raises eventTop.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public class SceneCheat : MonoBehaviour {


    public event Action eventTop;

    // Use this for initialization
    void Start() {

        GameObject back = Util.createSprite("top/back", (Component) null);
        Util.fillRectAlignTop(back);

        GameObject setting = Util.createPrefab("cheat/cheat", this);
        Util.fitRectCenter(setting, 0, 0, 0, 0);
        InputHandler.registerClick(this, "1", () => {
            // Adding the difference brings the count to exactly 99; with 12 owned, this adds 87.
            Profile.incItem(1, 99 - Profile.getItem(1));
        });
        InputHandler.registerClick(this, "2", () => {
            Profile.incItem(2, 99 - Profile.getItem(2));
        });
        InputHandler.registerClick(this, "3", () => {
            Profile.incItem(3, 99 - Profile.getItem(3));
        });
        InputHandler.registerClick(this, "4", () => {
            Profile.reset();
        });
        InputHandler.registerClick(this, "5", () => {
            // Adding each count's negation brings items 1 to 3 to zero.
            Profile.incItem(1, -Profile.getItem(1));
            Profile.incItem(2, -Profile.getItem(2));
            Profile.incItem(3, -Profile.getItem(3));
        });
        InputHandler.registerClick(this, "top", eventTop);
    }

    // Update is called once per frame
    void Update() {

    }
}
