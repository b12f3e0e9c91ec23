/*
 * Generates an endless downward stage. preload reads the enemy table and sprites into static
 * tables once, and buildStage creates the background canvas, the player and the distance
 * thresholds. Update then keeps three stacked wall sections alive below the player. Each section
 * is a parent object that the genSubroutine coroutine fills over several frames with decorations,
 * shadows, enemies, breakable walls and pickups; the section is destroyed once it lies more than a
 * screen above the player. Depth runs toward negative y, and the switch, boss, fist and blood
 * distances mark the next y for a world change or special spawn, each moved further down once
 * passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class RandomStage : Stage {
    /// <summary>
    /// One row of the enemy CSV; each l/r pair gives the lower and upper bound of a random range,
    /// and a groupr of zero means a single enemy.
    /// </summary>
    struct EnemySetting {
        public string type;
        public int groupl, groupr, prob;
        public float angl, angr, speedl, speedr;
        public Enemy.AI ai;
        public string area;
        public int score;
    };

    /// <summary>
    /// esTable holds the parsed rows; enemyTable[a] lists row indices for area digit a, each
    /// repeated prob times so a uniform pick is weighted.
    /// </summary>
    static List<EnemySetting> esTable;
    static List<int[]> enemyTable;

    /// <summary>
    /// Stays -1 until the first changeWorld; enemy lookups add one to it, so they never index below
    /// zero.
    /// </summary>
    int worldIndex = -1;

    static Sprite[] background;
    static Sprite[] sea;
    static Sprite[] mask;
    static Sprite[] useItem;

    /// <summary>
    /// Holds the lower-left rock piece of each live section rather than the section root; that
    /// piece's parent is the root destroyed in Update.
    /// </summary>
    List<GameObject> sections = new List<GameObject>();

    /// <summary>
    /// Next y at which a boss, blood item, world switch or fist item is placed; switchDist is not
    /// set in buildStage and so starts at zero.
    /// </summary>
    float bossDist;
    float bloodDist;
    float switchDist;
    float fistDist;

    static List<Sprite> shadow;
    static List<Sprite>[] item;
    static List<Sprite>[] wide_item;
    GameObject seaObj;
    GameObject maskObj;
    Canvas backgroundCanvas;

    /// <summary>
    /// The enemy table is parsed only while esTable is null, but the sprite lists below are rebuilt
    /// on every call.
    /// </summary>
    public static void preload () {
        if (esTable == null) {
            esTable = new List<EnemySetting>();
            TextAsset asset = Resources.Load<TextAsset>("object/enemy/enemy");
            StringReader reader = new StringReader(asset.text);
            string line;
            while ((line = reader.ReadLine()) != null) {
                EnemySetting setting = new EnemySetting();
                // Columns are type, area digits, weight, score, speed, angle, group size and AI
                // class name; speed and angle take a single value or a low~high pair.
                string[] parm = line.Split(',');
                setting.type = parm[0];
                setting.area = parm[1];
                setting.prob = int.Parse(parm[2]);
                setting.score = int.Parse(parm[3]);
                string[] speed = parm[4].Split('~');
                if (speed.Length == 1) {
                    setting.speedl = setting.speedr = int.Parse(speed[0]);
                } else {
                    setting.speedl = int.Parse(speed[0]);
                    setting.speedr = int.Parse(speed[1]);
                }
                string[] ang = parm[5].Split('~');
                if (ang.Length == 1) {
                    setting.angl = setting.angr = int.Parse(ang[0]);
                } else {
                    setting.angl = int.Parse(ang[0]);
                    setting.angr = int.Parse(ang[1]);
                }
                // An empty group column leaves groupl and groupr at zero.
                if (parm[6] != string.Empty) {
                    string[] count = parm[6].Split('~');
                    setting.groupl = int.Parse(count[0]);
                    setting.groupr = int.Parse(count[1]);
                }
                if (parm[7] == string.Empty) {
                    setting.ai = new Enemy.DefaultAI();
                } else {
                    // The AI class is looked up as a type nested in Enemy; this instance is only a
                    // template whose type genEnemy instantiates again.
                    setting.ai = (Enemy.AI)Activator.CreateInstance(Type.GetType("Enemy+" + parm[7]));
                }
                esTable.Add(setting);
            }
        }
        item = new List<Sprite> [3];
        wide_item = new List<Sprite> [3];
        for (int i = 0; i < 3; i ++) {
            item[i] = new List<Sprite>();
            wide_item[i] = new List<Sprite>();
        }
        shadow = new List<Sprite>();

        // All worlds share the item1 and item3 sprites; the second world adds the item4 sheets,
        // the third adds item5, and only the third gets wide items.
        for (int i = 0; i < 3; i ++) {
            item[i].AddRange(Resources.LoadAll<Sprite>("map/item/item1"));
            item[i].AddRange(Resources.LoadAll<Sprite>("map/item/item3"));
        }
        item[1].AddRange(Resources.LoadAll<Sprite>("map/item/item4_01"));
        item[1].AddRange(Resources.LoadAll<Sprite>("map/item/item4_02"));
        item[2].AddRange(Resources.LoadAll<Sprite>("map/item/item5_01"));

        wide_item[2].AddRange(Resources.LoadAll<Sprite>("map/item/wide_item"));
        shadow.AddRange(Resources.LoadAll<Sprite>("map/item/rock-shadow_01"));
        shadow.AddRange(Resources.LoadAll<Sprite>("map/item/rock-shadow_02"));
        shadow.AddRange(Resources.LoadAll<Sprite>("map/item/rock-shadow_03"));
        shadow.AddRange(Resources.LoadAll<Sprite>("map/item/rock-shadow_04"));
        background = Resources.LoadAll<Sprite>("map/item/sea");
        useItem = Resources.LoadAll<Sprite>("map/item/item00");

        sea = new Sprite [3];
        mask = new Sprite [3];
        for (int i = 0; i < background.Length; i ++) {
            // The digit after the sea or mask prefix picks the world slot; e.g. a sprite named
            // sea2 goes to sea[1].
            if (background[i].name.StartsWith("sea")) {
                sea[background[i].name[3] - '1'] = background[i];
            } else if (background[i].name.StartsWith("mask")) {
                mask[background[i].name[4] - '1'] = background[i];
            }
        }

        // Totals the weights per area digit; e.g. a row with area 12 and prob 3 adds 3 to both
        // cnt[1] and cnt[2].
        int[] cnt = new int[4];
        for (int i = 0; i < esTable.Count; i ++) {
            for (int j = 0; j < esTable[i].area.Length; j ++) {
                cnt[esTable[i].area[j] - '0'] += esTable[i].prob;
            }
        }
        enemyTable = new List<int[]>();
        for (int i = 0; i < 4; i ++) {
            enemyTable.Add(new int [cnt[i]]);
        }
        // k is the fill position inside each area's array. With rows A (area 1, prob 2) and B
        // (area 12, prob 1), enemyTable[1] becomes [0,0,1] and enemyTable[2] becomes [1].
        for (int i = 0; i < 4; i ++) {
            for (int j = 0, k = 0; j < esTable.Count; j ++) {
                if (esTable[j].area.IndexOf((char)(i + '0')) != -1) {
                    for (int md = k; md < k + esTable[j].prob; md ++) {
                        enemyTable[i][md] = j;
                    }
                    k += esTable[j].prob;
                }
            }
        }
    }

    /// <summary>
    /// Puts the new world's sea and mask on the background canvas and cross-fades from the old
    /// pair; shadows at sorting order -2 draw between the two. It then switches the music to the
    /// stage track with the same number.
    /// </summary>
    void changeWorld (int idx) {
        GameObject sea = Util.createSprite(RandomStage.sea[idx], backgroundCanvas.gameObject);
        GameObject mask = Util.createSprite(RandomStage.mask[idx], backgroundCanvas.gameObject);
        Util.fillRectAlignTop(sea);
        Util.fillRectAlignTop(mask);

        sea.renderer.sortingOrder = -3;
        mask.renderer.sortingOrder = -1;
        sea.transform.localPosition = Vector3.zero;
        mask.transform.localPosition = Vector3.zero;

        sea.renderer.sortingLayerName = "background";
        mask.renderer.sortingLayerName = "background";

        StartCoroutine(fadeInBackground(sea, mask));
        Main.switchBackground("stage" + (idx + 1));
        worldIndex = idx;
	}

    IEnumerator fadeInBackground (GameObject sea, GameObject mask) {
        // With no previous pair, the new one is adopted at once. Otherwise the alpha moves over
        // about one second of frame time.
        if (seaObj != null) {
            for (float t = 0; t < 1; ) {
                sea.renderer.material.color = new Color(1, 1, 1, t);
                mask.renderer.material.color = new Color(1, 1, 1, t);
                seaObj.renderer.material.color = new Color(1, 1, 1, 1 - t);
                maskObj.renderer.material.color = new Color(1, 1, 1, 1 - t);
                yield return null;
                t += Time.deltaTime;
            }
        }
        // The old pair is destroyed only after the fade, and the new pair becomes the one the next
        // switch fades out.
        Destroy(seaObj);
        Destroy(maskObj);
        seaObj = sea;
        maskObj = mask;
	}

    /// <summary>
    /// Must run before Update builds sections, because Update reads player and changeWorld draws on
    /// backgroundCanvas.
    /// </summary>
    public void buildStage () {
        Canvas c = Util.createComponent<Canvas>();
        c.renderMode = RenderMode.WorldSpace;
        c.worldCamera = Camera.main;
        c.planeDistance = 40;
        backgroundCanvas = c;

        UnityEngine.UI.CanvasScaler scr = c.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>();
        scr.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scr.referenceResolution = new Vector2(Util.getWidth(), Util.getHeight());

        // The first fist item goes at -5120 and the first blood item at -7680. The first boss
        // lands between -10239 and -5120, because the integer Random.Range excludes 5120.
        fistDist = -5120;
        bloodDist = -7680;
        bossDist = -5120 - UnityEngine.Random.Range(0, 5120);
        player = Submarine.create();
        player.transform.position = new Vector3(Util.getWidth() / 2f, 0, 0);
        mapWidth = 23;
        mapHeight = 100000;
    }

    GameObject genRockL () {
        return Util.createPrefab("map/prefab/rockl" + (int)(UnityEngine.Random.value * 6), (GameObject)null);
    }

    GameObject genRockR () {
        return Util.createPrefab("map/prefab/rockr" + (int)(UnityEngine.Random.value * 6), (GameObject)null);
    }

    void Start () {
    }

    /// <summary>
    /// Scatters six random shadow sprites at heights between b and t. Names starting with shadowl
    /// are aligned left and all others right, and parenting to section removes them along with it.
    /// </summary>
    void genShadow (float l, float r, float b, float t, GameObject section) {
        for (int i = 0; i < 6; i ++) {
            Sprite shadowSprite = shadow[UnityEngine.Random.Range(0, shadow.Count)];
            SpriteRenderer sr = Util.createComponent<SpriteRenderer>();
            sr.sprite = shadowSprite;
            sr.transform.position = new Vector3(0, UnityEngine.Random.Range(b, t), 2);
            sr.sortingLayerName = "background";
            sr.sortingOrder = -2;
            sr.transform.localScale = new Vector3(100, 100, 1);
            if (shadowSprite.name.StartsWith("shadowl")) {
                Util.alignLeft(sr.gameObject);
            } else {
                Util.alignRight(sr.gameObject);
            }
            sr.transform.parent = section.transform;
        }
    }

    /// <summary>
    /// Splits the area into 400 by 180 cells and marks at most 18 of them. E.g. an area 2000 tall
    /// and 720 wide gives row = (2000+179)/180 = 12 and col = (720+399)/400 = 2, so 18 of the 24
    /// cells get enemies.
    /// </summary>
    IEnumerator genEnemy (float l, float r, float b, float t) {
        int w = 400, h = 180;
        int row = ((int)(t - b) + h - 1) / h;
        int col = ((int)(r - l) + w - 1) / w;
        bool[] buf = new bool[row * col];
        for (int i = 0; i < Math.Min(18, row * col); i ++) {
            buf[i] = true;
        }
        // Each cell i is swapped with a random cell at or before it, which spreads the marked
        // cells across the grid.
        for (int i = 0; i < row * col; i ++) {
            bool tmp = buf[i];
            int idx = (int)(UnityEngine.Random.value * (i + 1));
            buf[i] = buf[idx];
            buf[idx] = tmp;
        }
        for (int i = 0; i < row * col; i ++) {
            if (buf[i]) {
                // Spawns one marked cell per frame, spreading the cost over frames.
                yield return null;
                // Draws a uniform index into the weighted array for area worldIndex + 1, so the
                // first world draws from area 1.
                EnemySetting s = esTable[enemyTable[worldIndex + 1][(int)(UnityEngine.Random.value * enemyTable[worldIndex + 1].Length)]];
                // A fresh AI of the template's type is made so each group gets its own dir and
                // speed.
                Enemy.AI ai = ((Enemy.AI)Activator.CreateInstance(s.ai.GetType()));
                ai.dir = Quaternion.Euler(0, 0, UnityEngine.Random.Range(s.angl, s.angr)) * Vector3.right;
                // Speed grows with the square root of the rolled value; e.g. a roll of 16 gives 4
                // * width / 10.
                ai.speed = (float)Math.Sqrt(UnityEngine.Random.Range(s.speedl, s.speedr)) * Util.getWidth() / 10;
                int total = 1;
                if (s.groupr != 0) {
                    // The integer Random.Range excludes groupr, so a 2~5 group yields 2 to 4
                    // enemies.
                    total = UnityEngine.Random.Range(s.groupl, s.groupr);
                }
                while (total-- > 0) {
                    // The cell column sets x and the cell row sets y, starting 1280 below the
                    // section top, with up to 100 of jitter; all members of a group share one
                    // cell.
                    Enemy.create(
                        l + i % col * w + UnityEngine.Random.Range(0, 100),
                        t - 1280 - i / col * h + UnityEngine.Random.Range(0, 100),
                        0, 0,
                        s.type, 0, Vector3.up, 100, player, ai
                        );
                }
            }
        }
    }

    /// <summary>
    /// Places useItem sprite idx as a trigger and names it item followed by idx + 1; e.g. idx 3
    /// gives item4.
    /// </summary>
    GameObject createItem (int idx, float x, float y) {
        GameObject obj = Util.createSprite(RandomStage.useItem[idx]);
        obj.transform.localScale = new Vector3(100, 100, 1);
        obj.transform.position = new Vector3(x, y, 0);
        obj.name = "item" + (idx + 1);
        BoxCollider2D bc = obj.AddComponent<BoxCollider2D>();
        bc.isTrigger = true;
        return obj;
    }

    IEnumerator genSubroutine (float l, float r, float b, float t, GameObject section) {
        // Because switchDist starts at zero, the first section whose bottom lies below zero calls
        // changeWorld(0) from worldIndex -1. Later switches come every 5120 units and cycle
        // through three worlds. The item lookups below need worldIndex to be set by this point.
        if (switchDist > b) {
            changeWorld((worldIndex + 1) % 3);
            switchDist -= 5120;
        }
        for (int total = 0; total < 20; total ++) {
            // Twenty decorations go within 45 units of the left or right bound. Their sorting
            // order is minus y, so lower ones draw in front.
            GameObject obj = Util.createSprite(item[worldIndex][UnityEngine.Random.Range(0, item[worldIndex].Count)]);
            obj.transform.localScale = new Vector3(100, 100, 1);
            obj.transform.position = new Vector3(UnityEngine.Random.value > 0.5f ? l + UnityEngine.Random.Range(0, 45) : r - UnityEngine.Random.Range(0, 45), UnityEngine.Random.Range(b, t), 0);
            obj.renderer.sortingLayerName = "frontItem";
            obj.renderer.sortingOrder = -(int)obj.transform.position.y;
            obj.transform.SetParent(section.transform);
        }
        // Only the third world has wide items; zero to four are placed.
        if (wide_item[worldIndex].Count > 0) {
            for (int total = UnityEngine.Random.Range(0, 5) ; total > 0; total --) {
                GameObject obj = Util.createSprite(wide_item[worldIndex][UnityEngine.Random.Range(0, wide_item[worldIndex].Count)]);
                Util.fitRectCenter(obj, 0, 0, 0, 0);
                Vector3 p = obj.transform.position;
                p.y = UnityEngine.Random.Range(b, t);
                obj.transform.position = p;
                obj.renderer.sortingLayerName = "frontItem";
                obj.transform.SetParent(section.transform);
            }
        }

        genShadow(l, r, b, t, section);
        // The coroutine resumes only after genEnemy, which itself spans frames, has finished.
        yield return null;
        yield return StartCoroutine(genEnemy(l, r, b, t));
        yield return null;

        // A quarter of the time, a breakable wall piece goes on a random side, 1000 below a random
        // height in the section. An item4 pickup is placed 200 to 1279 above it.
        if (sections.Count > 0 && UnityEngine.Random.value < 0.25f) {
            GameObject role;
            if (UnityEngine.Random.value < 0.5f) {
                role = Util.createPrefab("map/prefab/breakl" + UnityEngine.Random.Range(0, 4), section);
                role.renderer.sortingLayerName = "background";
                role.transform.position = new Vector3(0, UnityEngine.Random.Range(b, t) - 1000, -1);
                Util.alignLeft(role);
            } else {
                role = Util.createPrefab("map/prefab/breakr" + UnityEngine.Random.Range(0, 4), section);
                role.renderer.sortingLayerName = "background";
                role.transform.position = new Vector3(0, UnityEngine.Random.Range(b, t) - 1000, -1);
                Util.alignRight(role);
            }
            createItem(3, UnityEngine.Random.Range(l + 150, r - 150), role.transform.position.y + UnityEngine.Random.Range(200, 1280));
        }
        yield return null;

        // Once a section reaches past bossDist, a boss with its world's AI and sprite is created
        // at screen center. Its speed uses the character at index 5 of stage: if that is '2',
        // sqrt(3 + 1) = 2 gives 2 * width / 10.
        if (bossDist > b) {
            Enemy.AI ai = (Enemy.AI)Activator.CreateInstance(Type.GetType("Enemy+AIboss" + (worldIndex + 1)));
            ai.dir = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 180)) * Vector3.right;
            ai.speed = (float)Math.Sqrt(3 + stage[5] - '1') * Util.getWidth() / 10;
            Enemy.create(Util.getWidth() / 2f, bossDist, 0, 0,
                    "boss" + (worldIndex + 1), 0,
                    Vector3.up, 100, player, ai
            );

            // There is a 30% chance of an idx 2 pickup above the boss. The next boss is placed
            // 2560 to 5119 further down.
            if (UnityEngine.Random.value < 0.3f) {
                createItem(2, UnityEngine.Random.Range(l + 150, r - 150), bossDist + UnityEngine.Random.Range(200, 1500));
            }
            bossDist -= 2560 + UnityEngine.Random.Range(0, 2560);
        }

        yield return null;

        // Each time a section reaches past one of these thresholds, one pickup is placed. The fist
        // threshold then steps 5120 further down and the blood threshold 7680.
        if (fistDist > b) {
            createItem(2, UnityEngine.Random.Range(l + 150, r - 150), fistDist - UnityEngine.Random.Range(200, 1500));
            fistDist -= 5120;
		}
        if (bloodDist > b) {
            createItem(0, Util.getWidth() / 2f, bloodDist - UnityEngine.Random.Range(0, 1280));
            bloodDist -= 7680;
		}
	}

    /// <summary>
    /// Returns the empty root at once while its content is filled in over later frames.
    /// </summary>
    GameObject genSection (float l, float r, float b, float t) {
        GameObject section = new GameObject();
        StartCoroutine(genSubroutine(l, r, b, t, section));
        return section;
    }

    void Update () {
        // Builds one new section per frame while fewer than three are tracked.
        if (sections.Count < 3) {
            // Each wall side is built from an upper (u) and a lower (d) piece with the same random
            // prefab number.
            int leftSpr = UnityEngine.Random.Range(0, 6);
            int rightSpr = UnityEngine.Random.Range(0, 6);

            GameObject lu = Util.createPrefab("map/prefab/rockl" + leftSpr + "u", (GameObject)null),
                   ld = Util.createPrefab("map/prefab/rockl" + leftSpr + "d", (GameObject)null),
					ru = Util.createPrefab("map/prefab/rockr" + rightSpr + "u", (GameObject)null),
					rd = Util.createPrefab("map/prefab/rockr" + rightSpr + "d", (GameObject)null);

            // The first section is placed with the Util edge helpers. Later ones start right below
            // the previous section's lower-left piece, with centers offset by half of each piece's
            // height.
            if (sections.Count == 0) {
                Util.alignLeft(lu);
                Util.alignRight(ru);
                Util.alignTop(lu);
                Util.alignTop(ru);
            } else {
                int lastidx = sections.Count - 1;
                lu.transform.position = new Vector3(0, sections[lastidx].transform.position.y - Util.getHeight(sections[lastidx]) / 2 - Util.getHeight(lu) / 2, 0);
                ru.transform.position = new Vector3(0, sections[lastidx].transform.position.y - Util.getHeight(sections[lastidx]) / 2 - Util.getHeight(ru) / 2, 0);
                Util.alignLeft(lu);
                Util.alignRight(ru);
            }

            // Both lower pieces are stacked under the left upper piece, so the right side follows
            // the left side's height.
            ld.transform.position = new Vector3(0, lu.transform.position.y - Util.getHeight(lu) / 2 - Util.getHeight(ld) / 2, 0);
            rd.transform.position = new Vector3(0, lu.transform.position.y - Util.getHeight(lu) / 2 - Util.getHeight(rd) / 2, 0);

            Util.alignLeft(ld);
            Util.alignRight(rd);

            // Horizontal bounds come from Util's bounds, and vertical ones run from the bottom of
            // ld to the top of lu.
            GameObject section = genSection(Util.getBoundLeft(), Util.getBoundRight(), Util.getBoundBottom(ld), Util.getBoundTop(lu));

            lu.transform.SetParent(section.transform);
            ru.transform.SetParent(section.transform);
            ld.transform.SetParent(section.transform);
            rd.transform.SetParent(section.transform);
            sections.Add(ld);
        }

        // Destroys the oldest section once its lower-left piece is more than a screen height above
        // the player. E.g. with a screen of 1280, a piece at -1000 with height 800 and the player
        // at -4000, 3000 - 800 = 2200, so it is removed. At most one section goes per frame.
        if (sections[0].transform.position.y - player.transform.position.y - Util.getHeight(sections[0]) > Util.getHeight()) {
            Destroy(sections[0].transform.parent.gameObject);
            sections.RemoveAt(0);
        }
    }
}
