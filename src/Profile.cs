/*
 * Keeps the player's progress (stones, item counts, scores, play count, depths and a first-run
 * flag) in one static Storage value. That value is loaded lazily from a DES-encrypted file and
 * written back after every change. Each public accessor calls initilize first, so the first access
 * of any kind triggers the single load attempt, and each mutator then calls save. readStorage and
 * writeStorage define the binary layout between them.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class Profile : MonoBehaviour
{
    static bool init = false;
    private const string KEY = "KEY_PLACEHOLDER";

    static void initilize () {
        if (init) {
            return;
        }
        // The flag is set before the load is tried, so a failed load is not retried on later
        // calls.
        init = true;
        try {
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
            String SALT = "SALT_PLACEHOLDER";
            using (Stream st = File.Open(Application.persistentDataPath + Path.DirectorySeparatorChar + ".savexx", FileMode.Open)) {
                using (DESCryptoServiceProvider cry = new DESCryptoServiceProvider()) {
                    // The first eight characters of SALT serve as the DES key and the first eight
                    // of KEY as the IV; save uses the same pair, so both must change together.
                    using (Stream crypto = new CryptoStream(st, cry.CreateDecryptor(Encoding.UTF8.GetBytes(SALT.Substring(0, 8)), Encoding.UTF8.GetBytes(KEY.Substring(0, 8))), CryptoStreamMode.Read)) {
                        storage = readStorage(crypto);
                    }
                }
            }
        } catch (Exception e) {
			// On any failure, including a missing file, storage keeps its default because
			// readStorage never returned. Only stone and a five-slot item array are set; every
			// other field stays zero or false.
			storage.stone = 0;
            storage.numItem = new int [5];
        }
    }

    static Storage readStorage (Stream stream) {
        BinaryReader reader = new BinaryReader(stream);
        Storage s = new Storage();
        s.stone = reader.ReadInt32();
        int n = reader.ReadInt32();
        // A count of -1 stands for a null item array, as written by writeStorage, and then numItem
        // stays null; anything outside -1..1024 throws into initilize's catch.
        if (n < -1 || n > 1024) {
            throw new IOException("invalid save data");
        }
        if (n >= 0) {
            s.numItem = new int [n];
            for (int i = 0; i < n; i ++) {
                s.numItem[i] = reader.ReadInt32();
            }
        }
        s.hiscore = reader.ReadInt32();
        s.count = reader.ReadInt32();
        s.totaldepth = reader.ReadInt32();
        s.hidepth = reader.ReadInt32();
        s.first = reader.ReadBoolean();
        return s;
    }

    /// <summary>
    /// Field order must match readStorage exactly; e.g. two items are written as stone, 2, item0,
    /// item1, then hiscore, count, totaldepth, hidepth and first.
    /// </summary>
    static void writeStorage (Stream stream, Storage s) {
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(s.stone);
        if (s.numItem == null) {
            writer.Write(-1);
        } else {
            writer.Write(s.numItem.Length);
            for (int i = 0; i < s.numItem.Length; i ++) {
                writer.Write(s.numItem[i]);
            }
        }
        writer.Write(s.hiscore);
        writer.Write(s.count);
        writer.Write(s.totaldepth);
        writer.Write(s.hidepth);
        writer.Write(s.first);
        writer.Flush();
    }

    /// <summary>
    /// Returns true only while first is false, then sets it and saves, so a second call returns
    /// false until reset clears the flag again.
    /// </summary>
    public static bool isFirst () {
        initilize();
        bool ret = !storage.first;
        storage.first = true;
        save();
        return ret;
    }

    /// <summary>
    /// Clears the statistics and the first-run flag but keeps stones and item counts.
    /// </summary>
    public static void reset() {
        initilize();
        storage.count = 0;
        storage.hidepth = 0;
        storage.hiscore = 0;
        storage.first = false;
        storage.totaldepth = 0;
        save();
    }

    /// <summary>
    /// Errors are swallowed, so a failed write leaves only the in-memory values changed.
    /// </summary>
    static void save() {
        try {
            String SALT = "SALT_PLACEHOLDER";
            using (Stream st = File.Open(Application.persistentDataPath + Path.DirectorySeparatorChar + ".savexx", FileMode.OpenOrCreate)) {
                using (DESCryptoServiceProvider cry = new DESCryptoServiceProvider()) {
                    using (Stream crypto = new CryptoStream(st, cry.CreateEncryptor(Encoding.UTF8.GetBytes(SALT.Substring(0, 8)), Encoding.UTF8.GetBytes(KEY.Substring(0, 8))), CryptoStreamMode.Write)) {
                        writeStorage(crypto, storage);
                    }
                }
            }
        } catch (Exception e) {
        }
    }

    [Serializable]
    public struct Storage {
        public int stone;
        public int[] numItem;
        public int hiscore, count, totaldepth, hidepth;
        public bool first;
    }

    /// <summary>
    /// Storage is a struct held in this one static field, so the member assignments in the
    /// accessors change the field in place.
    /// </summary>
    static Storage storage;

    public static int getHiscore () {
        initilize();
        return storage.hiscore;
    }

    public static void setHiscore (int score) {
        initilize();
        storage.hiscore = score;
        save();
    }

    public static int getHidepth () {
        initilize();
        return storage.hidepth;
    }

    public static void setHidepth (int depth)
    {
        initilize();
        storage.hidepth = depth;
        save();
    }

    public static int getStone () {
        initilize();
        return storage.stone;
    }

    public static void incStone (int inc) {
        initilize();
        storage.stone += inc;
        save();
    }

    public static int getItem (int index) {
        initilize();
        // Throws if numItem is null or index lies outside it; after a failed load it has five
        // slots.
        return storage.numItem[index];
    }

    public static void incItem (int index, int d) {
        initilize();
        // The sum is clamped to 0..99; e.g. 97 + 5 gives 102 and is stored as 99, while 2 - 5 is
        // stored as 0.
        storage.numItem[index] += d;
        storage.numItem[index] = Math.Min(99, storage.numItem[index]);
        storage.numItem[index] = Math.Max(0, storage.numItem[index]);
        save();
    }

    public static int getPlayCount () {
        initilize();
        return storage.count;
    }

    public static void incPlayCount () {
        initilize();
        storage.count ++;
        save();
    }

    public static int getTotalDepth () {
        initilize();
        return storage.totaldepth;
    }

    public static void incTotalDepth (int depth) {
        initilize();
        storage.totaldepth += depth;
        save();
    }

    void Start () {
    }

    void Update () {
    }
}
