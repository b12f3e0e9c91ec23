/*
 * Draws a non-negative integer using ten digit sprites loaded from resourcePath followed by 0 to
 * 9. Each digit gets a child SpriteRenderer, which is reused or hidden as the length changes.
 * counter holds the target value and printCounter the shown value, and Update steps printCounter
 * toward counter each frame and redraws, optionally with a tick sound. Setting resourcePath or
 * starting reloads the sprites after destroying all children, and the component also runs in the
 * editor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SpriteCounter : MonoBehaviour
{
    public enum Placement
    {
        LEFT,
        MID,
        RIGHT,
    }


    /// <summary>
    /// Null when any of the ten digit sprites failed to load; printValue then draws nothing.
    /// </summary>
    private Sprite[] digits = null;

    [SerializeField]
    private string _resourcePath = null;

    public int counter = 0;
    private int printCounter = 0;
    private int length = 0;
    private bool sound = false;
    public Placement place = Placement.LEFT;
    [SerializeField]
    private List<SpriteRenderer> rs = new List<SpriteRenderer>();

    public static SpriteCounter getCounter(string resourcePath, float scalex, float scaley, Vector3 pos, Placement place = Placement.LEFT, Transform parent = null)
    {
        GameObject GO = new GameObject();
        GO.transform.parent = parent;
        SpriteCounter res;
        res = GO.AddComponent<SpriteCounter>();
        res.init(resourcePath, scalex, scaley, pos, place);
        return res;
    }

    public int getValue()
    {
        return counter;
    }

    public string resourcePath
    {
        get { return _resourcePath; }
        set
        {
            _resourcePath = value;
            loadResource();
        }
    }

    public void enableSound()
    {
        sound = true;
    }

    public void setPlacement(Placement place = Placement.LEFT)
    {
        this.place = place;
    }

    public void inc(int value, bool animate = true, bool sound = false)
    {
        counter += value;
        if (!animate) {
            printCounter += value;
        }
        this.sound = sound;
    }

    void adjust()
    {
        // Clamps both values at 0, which also keeps x % 10 in printValue a valid sprite index.
        counter = Math.Max(0, counter);
        printCounter = Math.Max(0, printCounter);
    }

    public void setValue(int value, bool animate = false, bool sound = false)
    {
        counter = value;
        // With animate true only the target changes, and Update counts the shown value up or down
        // to it.
        if (!animate) {
            printCounter = value;
        }
        adjust();
        printValue(printCounter);
        this.sound = sound;
    }

    public void printValue(int value)
    {
        if (digits == null || digits.Length < 10) {
            return;
        }
        int x = value;
        length = 0;
        do {
            if (rs.Count == length) {
                GameObject go = new GameObject();
                rs.Add(go.AddComponent<SpriteRenderer>());
                go.transform.parent = transform;
                go.transform.localScale = Vector3.one;
            }
            rs[length].gameObject.SetActive(true);
            // Fills the renderers from the lowest digit, so 305 sets 5, 0, 3 and a length of 3.
            rs[length].sprite = digits[x % 10];
            ++length;
            x /= 10;
        } while (x != 0);
        for (int i = length; i < rs.Count; i++) {
            rs[i].gameObject.SetActive(false);
        }

        float wid = digits[0].bounds.size.x;
        float px;
        if (place == Placement.LEFT) {
            px = wid/2;
        }
        else if (place == Placement.MID) {
            // Centers the number: with three digits of width w, the digits land at -w, 0 and w.
            px = -wid * length / 2 + wid / 2;
        }
        else {
            px = -wid*length + wid/2;
        }
        // Reverses the order so the most significant digit, at the highest index, sits leftmost.
        for (int i = length - 1; i >= 0; i--) {
            rs[i].transform.localPosition = new Vector3(px + (length - 1 - i) * wid, 0, 0);
        }
    }

    private void init(string resourcePath, float sizex, float sizey, Vector3 pos, Placement place)
    {
        this.resourcePath = resourcePath;
        transform.localPosition = pos;
        this.place = place;
        loadResource();
        Vector3 s = transform.localScale;
        // The larger ratio makes a scaled digit at least sizex wide and at least sizey tall.
        float ex = Math.Max(sizex / digits[0].bounds.size.x, sizey / digits[0].bounds.size.y);
        transform.localScale = new Vector3(s.x * ex, s.y * ex, s.z);
    }

    void loadResource()
    {
        if (resourcePath != null) {
            // Children are destroyed immediately so the rebuild also works in edit mode, where
            // deferred Destroy is not available.
            rs.Clear();
            for (int i = transform.childCount - 1; i >= 0; i--) {
                GameObject.DestroyImmediate(transform.GetChild(i).gameObject);
            }
            digits = new Sprite[10];
            for (int i = 0; i < 10; i++) {
                digits[i] = (Sprite)Resources.Load(resourcePath + i, typeof(Sprite));
                if (digits[i] == null) {
                    digits = null;
                    break;
                }
            }
            printValue(counter);
        }
    }

    // Use this for initialization
    void Start()
    {
        loadResource();
    }

    // Update is called once per frame
    void Update()
    {
        adjust();
        if (printCounter == counter) {
            sound = false;
        }
        else {
            if (sound) {
                Main.playEffect("counter", 0.5f);
            }
            // Moves by the ceiling of a thirtieth of the gap, which never overshoots and ends on
            // counter. From 0 to 100 the first step is (100+29)/30 = 4, and the final steps are 1.
            printCounter += (Math.Abs(counter - printCounter) + 29) / 30 * (printCounter < counter ? 1 : -1);
            printValue(printCounter);
        }
    }
}
