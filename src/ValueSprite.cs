/*
 * Shows one sprite picked by an integer: the sprite is loaded from resourcePath followed by the
 * value, for example "a" and 3 give "a3". Setting the path or the value refreshes a single child
 * SpriteRenderer, which is created on first use. If the object has a RectTransform, the sprite is
 * scaled to cover the rect.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ValueSprite : MonoBehaviour {
	[SerializeField]
	string _resourcePath;
	public string resourcePath
	{
		// Setting the path redraws at once. Writing the public value field directly does not.
		set { _resourcePath = value; show(); }
		get { return _resourcePath; }
	}
	public int value;
	
	// Use this for initialization
	void Start () {
	}

	public void setValue(int value) {
		// An equal value skips the reload once its sprite is shown.
		if (value == this.value && transform.childCount > 0) return;

		this.value = value;
		show();
	}

	public void setValue(bool value) {
		setValue(value ? 1 : 0);
	}
	
	public int getValue() {
		return value;
	}

    void show() {
        SpriteRenderer r = null;
        // Reuses child 0 after the first call, so repeated calls swap the sprite instead of adding
        // objects.
        if (transform.childCount == 0)
            r = Util.createComponent<SpriteRenderer>(this);
        else
            r = transform.GetChild(0).GetComponent<SpriteRenderer>();
        RectTransform tr = gameObject.GetComponent<RectTransform>();
        r.sprite = (Sprite)Resources.Load(resourcePath + value, typeof(Sprite));
        // The child is scaled by the rect's world size with covering (larger-ratio) scaling.
        if (tr != null)
            Util.scale(r.gameObject, Util.getRectWidth(gameObject), Util.getRectHeight(gameObject));
    }

	// Update is called once per frame
	void Update () {
	}
}
