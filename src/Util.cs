/*
 * Static helpers for Unity scenes: they turn the main camera's visible screen area into world
 * coordinates, create sprites, prefabs and empty objects under a parent, resize and place
 * renderers and RectTransforms against that area, and build ring-shaped meshes. Most placement
 * methods first rescale an object with scale, scaleRect or scaleRectFit and then read its new
 * world size to position it, so the scaling must come before the positioning. Screen bounds are
 * read again from Camera.main on every call. The two static meshes are the only cached state. Two
 * nested components run callbacks, one on 2D trigger entry and one as a timed sequence.
 */
using UnityEngine;
using System.Collections.Generic;

public class Util : MonoBehaviour {
	/// <summary>
	/// Cache for getMeshFlare; it is built on the first call and shared by every later caller.
	/// </summary>
	private static Mesh meshFlare = null;
	/// <summary>
	/// Cache for getMeshReaction, filled lazily in the same way as meshFlare.
	/// </summary>
	private static Mesh meshReaction;
	
	/// <summary>
	/// Walks the whole hierarchy depth-first. Objects without a renderer are skipped, but their
	/// children are still visited. Each level adds deepInc to the order; with order 0 and deepInc
	/// 1, the root gets 0, its children 1 and its grandchildren 2.
	/// </summary>
	public static void setSortingLayer(GameObject obj, string name, int order = 0, int deepInc = 0) {
		if (obj.renderer != null) {
			obj.renderer.sortingLayerName = name;
			obj.renderer.sortingOrder = order;
		}

		for (int i = 0; i < obj.transform.childCount; i++)
			setSortingLayer(obj.transform.GetChild(i).gameObject, name, order + deepInc, deepInc);
	}

	/// <summary>
	/// Treats the transform position as the centre of an axis-aligned box the size of the
	/// renderer's world bounds. A point exactly on an edge counts as a hit.
	/// </summary>
	public static bool hitTest(GameObject obj, Vector2 pos) {
		float w = getWidth(obj);
		float h = getHeight(obj);
		return System.Math.Abs(obj.transform.position.x - pos.x) <= w/2 && System.Math.Abs(obj.transform.position.y - pos.y) <= h/2;
	}
	
	public static float getRectWidth(GameObject obj) {
		RectTransform tr = (RectTransform)obj.transform;
		// TransformVector applies the transform's scale and rotation to sizeDelta, so the result
		// is a size in world units.
		return tr.TransformVector(tr.sizeDelta).x;
	}
	
	public static float getRectHeight(GameObject obj) {
		RectTransform tr = (RectTransform)obj.transform;
		return tr.TransformVector(tr.sizeDelta).y;
	}
	
	public static float getWidth(GameObject obj) {
		// Renderer bounds are in world space, so the current scale of the object and its parents
		// is already included.
		return obj.renderer.bounds.size.x;
	}

	public static float getHeight(GameObject obj) {
		return obj.renderer.bounds.size.y;
	}
	
	public static float getBoundTop(GameObject obj) {
		return obj.transform.position.y + getHeight(obj)/2;
	}

	public static float getBoundBottom(GameObject obj) {
		return obj.transform.position.y - getHeight(obj)/2;
	}

	/// <summary>
	/// The bottom-left screen pixel is mapped to world space through the main camera, with a screen
	/// z of 0.
	/// </summary>
	public static float getBoundLeft() {
		return Camera.main.ScreenToWorldPoint(Vector3.zero).x;
	}
	
	public static float getBoundBottom() {
		return Camera.main.ScreenToWorldPoint(Vector3.zero).y;
	}

	public static float getBoundRight() {
		// The bottom-right screen pixel; only x is used.
		return Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0)).x;
	}
	
	public static float getBoundTop() {
		return Camera.main.ScreenToWorldPoint(new Vector3(0,Screen.height)).y;
	}
	
	/// <summary>
	/// World width of the visible screen. Unlike getWidth(GameObject), it measures the camera view,
	/// not an object.
	/// </summary>
	public static float getWidth() {
		return getBoundRight() - getBoundLeft();
	}
	
	public static float getHeight() {
		return getBoundTop() - getBoundBottom();
	}
	
	public static GameObject createPrefab(string path, GameObject parent = null) {
		// Resources.Load looks up path under a Resources folder, and Instantiate clones the loaded
		// prefab.
		GameObject g = (GameObject)Instantiate(Resources.Load(path, typeof(GameObject)));
		if (parent != null)
			g.transform.SetParent(parent.transform);
		return g;
	}

	public static GameObject createPrefab(string path, Component parent) {
        return createPrefab(path, parent.gameObject);
    }

	public static T createComponent<T>() where T : Component {
		GameObject g = new GameObject();
		return g.AddComponent<T>();
	}

	/// <summary>
	/// After parenting, the new object is placed at the parent's origin; without a parent it
	/// becomes a root object at the world origin.
	/// </summary>
	public static T createComponent<T>(Component parent) where T : Component {
		GameObject g = new GameObject();
		if (parent != null)
			g.transform.SetParent(parent.transform);
		g.transform.localPosition = Vector3.zero;
		return g.AddComponent<T>();
	}

	public static T createComponent<T>(GameObject parent) where T : Component {
		GameObject g = new GameObject();
		if (parent != null)
			g.transform.SetParent(parent.transform);
		g.transform.localPosition = Vector3.zero;
		return g.AddComponent<T>();
	}
	
	public static GameObject createSprite(string resource, Component parent = null) {
		GameObject g = new GameObject();
		// The sprite is loaded from Resources by path and assigned to the new renderer.
		g.AddComponent("SpriteRenderer");
		g.GetComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load(resource, typeof(Sprite));
		if (parent != null)
			g.transform.SetParent(parent.transform, true);
		return g;
	}

	public static GameObject createSprite(Sprite sprite, GameObject parent = null) {
        // The no-parent overload creates a root object, which is then reparented below.
        SpriteRenderer sr = Util.createComponent<SpriteRenderer>();
        sr.sprite = sprite;
		if (parent != null)
            sr.transform.SetParent(parent.transform);
        return sr.gameObject;
	}

	public static GameObject createSprite(string resource, float maxw, float maxh, Vector3 pos, Transform parent = null) {
		GameObject g = new GameObject();
		g.AddComponent("SpriteRenderer");
		g.GetComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load(resource, typeof(Sprite));
		// Scaling happens before parenting, and SetParent keeps world values, so the sprite's
		// world size stays the covering size that scale computed. The local position is then set
		// relative to the parent.
		scale(g, maxw, maxh);
		g.transform.SetParent(parent, true);
		g.transform.localPosition = pos;
		return g;
	}
	
	public static GameObject deepFind(Component obj, string name) {
		return deepFind(obj.gameObject, name);
	}
	
	/// <summary>
	/// Preorder depth-first search that includes obj itself. It returns the first object with a
	/// matching name, or null if none matches.
	/// </summary>
	public static GameObject deepFind(GameObject obj, string name) {
		if (obj.name == name)
			return obj;
			
		for (int i = 0; i < obj.transform.childCount; i++) {
			GameObject g = deepFind(obj.transform.GetChild(i).gameObject, name);
			if (g != null)
				return g;
		}
		return null;
	}
	
	public static GameObject createSpriteInRect(string resource, GameObject parent) {
		GameObject g = new GameObject();
		g.AddComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load(resource, typeof(Sprite));
		
		Vector3[] corners = new Vector3[4];
		RectTransform rect = (RectTransform)parent.transform;
		// GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
		// bottom-right, so corners[2] minus corners[0] is the rect's world width and height.
		rect.GetWorldCorners(corners);
		// scale uses the larger ratio, so the sprite covers the rect and can overhang it on one
		// axis.
		scale(g, corners[2].x-corners[0].x, corners[2].y-corners[0].y);
		g.transform.SetParent(parent.transform);
		g.transform.localPosition = Vector3.zero;
		return g;
	}
		
	public static GameObject createSpriteNU(string resource, float maxw, float maxh, Vector3 pos, Transform parent = null) {
		GameObject g = new GameObject();
		g.AddComponent("SpriteRenderer");
		g.GetComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load(resource, typeof(Sprite));
        // Parenting comes first here, so scaleNU works on the bounds as they are under the parent.
        g.transform.SetParent(parent);
		scaleNU(g, maxw, maxh);
		g.transform.localPosition = pos;
		return g;
	}

	public static void scaleNU(GameObject g, float sizex, float sizey) {
		Vector3 scale = g.transform.localScale;
		// Each axis gets its own factor, so the aspect ratio can change. Bounds of 2 by 1 with a
		// target of 4 by 4 give factors 2 and 4, and the result is 4 by 4 in world units.
		g.transform.localScale = new Vector3(scale.x * sizex / g.renderer.bounds.size.x, scale.y * sizey / g.renderer.bounds.size.y, scale.z);
	}

	public static void scale(GameObject g, float size) {
		scale(g, size, size);
	}
	
	public static void scale(GameObject g, float sizex, float sizey) {
		Vector3 scale = g.transform.localScale;
		// The larger ratio is used, so the result covers the target area. Bounds of 2 by 1 with a
		// target of 4 by 4 give max(2, 4) = 4, and the result is 8 by 4. Passing 0 for one axis
		// makes only the other axis count.
		float s = System.Math.Max(sizex / g.renderer.bounds.size.x, sizey / g.renderer.bounds.size.y);
		g.transform.localScale = new Vector3(scale.x * s, scale.y * s, scale.z);
	}
	
	public static void scaleRect(GameObject g, float sizex, float sizey) {
		RectTransform tr = (RectTransform)g.transform;
		Vector3 scale = tr.localScale;
		// Ratios are taken against the unscaled sizeDelta and multiplied into the current
		// localScale, so the world size hits the target when localScale starts at 1. Passing sizey
		// 0 makes the result follow width alone.
		float s = System.Math.Max(sizex / tr.sizeDelta.x, sizey / tr.sizeDelta.y);
		g.transform.localScale = new Vector3(scale.x * s, scale.y * s, scale.z);
	}
	
	public static void scaleRectFit(GameObject g, float sizex, float sizey) {
		RectTransform tr = (RectTransform)g.transform;
		Vector3 scale = tr.localScale;
		// The smaller ratio keeps the whole rect inside the target. A sizeDelta of 200 by 100 with
		// a target of 10 by 10 gives min(0.05, 0.1) = 0.05, and the result is 10 by 5.
		float s = System.Math.Min(sizex / tr.sizeDelta.x, sizey / tr.sizeDelta.y);
		g.transform.localScale = new Vector3(scale.x * s, scale.y * s, scale.z);
	}
	
    public static void alignRectHeader(GameObject g) {
		RectTransform tr = (RectTransform)g.transform;
		// Makes the rect as wide as the screen. Its height follows from the aspect ratio, because
		// the zero height target never wins the Max.
		scaleRect(g, getWidth(), 0);
		// The rect is centred horizontally, and its top edge is placed on the screen top by going
		// down half its scaled world height. The world coordinates are written into localPosition.
		g.transform.localPosition = new Vector3(getBoundLeft() + getWidth()/2, getBoundTop() - tr.TransformVector(tr.sizeDelta).y/2, tr.transform.localPosition.z);
	}

    public static void alignRectCenter(GameObject g) {
		scaleRect(g, getWidth(), 0);
		g.transform.localPosition = new Vector3(getBoundLeft() + getWidth()/2, getBoundBottom() + getHeight()/2, g.transform.localPosition.z);
	}

	public static void fillRectAlignBottom(GameObject g) {
		RectTransform tr = g.GetComponent<RectTransform>();
		if (tr == null)
			tr = g.AddComponent<RectTransform>();
		// The rect is scaled to cover the whole screen, then its bottom edge is placed on the
		// screen bottom.
		scaleRect(g, getWidth(), getHeight());
		g.transform.localPosition = new Vector3(getBoundLeft()+getWidth()/2, getBoundBottom() + tr.TransformVector(tr.sizeDelta).y/2, tr.transform.localPosition.z);
	}
	
	public static void fillRectAlignTop(GameObject g) {
		RectTransform tr = g.GetComponent<RectTransform>();
		if (tr == null)
			tr = g.AddComponent<RectTransform>();
		scaleRect(g, getWidth(), getHeight());
		g.transform.localPosition = new Vector3(getBoundLeft()+getWidth()/2, getBoundTop() - tr.TransformVector(tr.sizeDelta).y/2, tr.transform.localPosition.z);
    }

    public static float s2w(float n) {
        // Converts pixels to world units through the ratio of world height to pixel height. With a
        // visible height of 10 units and 1000 pixels, 50 pixels become 0.5 units.
        return n * Util.getHeight() / Camera.main.pixelHeight;
    }

	public static void fitRectFooter(GameObject g, float padL = 0, float padR = 0, float padB = 0, float padT = 0) {
		RectTransform tr = g.GetComponent<RectTransform>();
		if (tr == null)
            tr = g.AddComponent<RectTransform>();

        // Padding is given in pixels and converted with s2w. The width and height are the screen
        // area left inside the padding.
        float width = getWidth() - s2w(padL) - s2w(padR);
        float height = getHeight() - s2w(padB) - s2w(padT);

        Util.scaleRectFit(g, width, height);
        // The rect is centred horizontally inside the padded area, and its bottom edge sits padB
        // pixels above the screen bottom. getRectHeight reads the height after the rescale above.
        g.transform.position = new Vector3(getBoundLeft() + s2w(padL) + width/2, getBoundBottom() + s2w(padB) + getRectHeight(g)/2, g.transform.position.z);
    }

    public static void fitRectHeader(GameObject g, float padL = 0, float padR = 0, float padB = 0, float padT = 0) {
        RectTransform tr = g.GetComponent<RectTransform>();
		if (tr == null)
            tr = g.AddComponent<RectTransform>();

        float width = getWidth() - s2w(padL) - s2w(padR);
        float height = getHeight() - s2w(padB) - s2w(padT);

        scaleRectFit(g, width, height);
        // Same as fitRectFooter, except the top edge sits padT pixels below the screen top.
        g.transform.position = new Vector3(getBoundLeft() + s2w(padL) + width/2, getBoundTop() - s2w(padT) - getRectHeight(g)/2, g.transform.position.z);
    }

    public static void fitRectCenter(GameObject g, float padL = 0, float padR = 0, float padB = 0, float padT = 0) {
        RectTransform tr = g.GetComponent<RectTransform>();
        if (tr == null)
            tr = g.AddComponent<RectTransform>();

        float width = getWidth() - s2w(padL) - s2w(padR);
        float height = getHeight() - s2w(padB) - s2w(padT);

        scaleRectFit(g, width, height);
        // The rect is centred in the padded area on both axes, with its aspect ratio kept.
        g.transform.position = new Vector3(
                getBoundLeft() + s2w(padL) + width / 2,
                getBoundBottom() + s2w(padB) + height/2, g.transform.position.z);
    }
	
	public static void alignRectFooter(GameObject g) {
		RectTransform tr = (RectTransform)g.transform;
		scaleRect(g, getWidth(), 0);
		// Unlike alignRectHeader, this sets the world position. The z value is still taken from
		// localPosition.
		tr.position = new Vector3(getBoundLeft() + getWidth()/2, getBoundBottom() + tr.TransformVector(tr.sizeDelta).y/2, tr.transform.localPosition.z);
	}
	
	public static void alignLeft(GameObject g) {
        Vector3 pos = g.transform.position;
		// The object's left edge ends up one world unit past the left screen edge.
		pos.x = getBoundLeft() + getWidth(g)/2 - 1;
		g.transform.position = pos;
	}

	public static void alignRight(GameObject g) {
		Vector3 pos = g.transform.position;
		// The object's right edge ends up one world unit past the right screen edge.
		pos.x = getBoundRight() - getWidth(g)/2 + 1;
		g.transform.position = pos;
	}
	
	public static void alignTop(GameObject g) {
		Vector3 pos = g.transform.position;
		// The object's top edge ends up one world unit above the screen top.
		pos.y = getBoundTop() - getHeight(g)/2 + 1;
		g.transform.position = pos;
	}

	public static void alignBottom(GameObject g) {
		Vector3 pos = g.transform.position;
		// The object's bottom edge ends up one world unit below the screen bottom.
		pos.y = getBoundBottom() + getHeight(g)/2 - 1;
		g.transform.position = pos;
	}

    public class TriggerHandler : MonoBehaviour {
        System.Action<Collider2D> action;
        /// <summary>
        /// Adds the component to obj, so the callback runs for trigger entries on that object's 2D
        /// colliders.
        /// </summary>
        public static TriggerHandler create(GameObject obj, System.Action<Collider2D> action) {
            TriggerHandler s = obj.AddComponent<TriggerHandler>();
            s.action = action;
            return s;
        }

        void OnTriggerEnter2D(Collider2D other) {
            action(other);
        }
    }

	public class EventQueue : MonoBehaviour {
		struct Section {
			public float delay;
			public System.Action action;
		}
		/// <summary>
		/// Sections are kept in the order they were added. Each delay counts from when the previous
		/// section fired.
		/// </summary>
		List<Section> section = new List<Section>();

		public void add(float delay, System.Action action) {
			section.Add(new Section{
				delay = delay,
				action = action,
			});
		}
		private float alcTime;
		private int idx = 0;
		// Update is called once per frame
		void Update () {
			// Leftover time is carried over, so several sections can fire in one frame. With
			// add(1, A) and add(0.5, B), A fires once 1 s has passed and B 0.5 s after that.
			alcTime += Time.deltaTime;
			while(idx < section.Count && section[idx].delay <= alcTime) {
				section[idx].action();
				alcTime -= section[idx].delay;
				idx++;
			}

			// Once every section has run, the queue destroys its own object. A queue that is still
			// empty at its first Update is destroyed at once, so sections must be added before
			// that frame ends.
			if (idx >= section.Count) {
				Destroy(gameObject);
			}
		}
		public static EventQueue create() {
			return Util.createComponent<EventQueue>();
		}
	}

	public static float arg(Vector2 v) {
		// Angle of v from the +x axis in degrees, in the range -180 to 180. (0, 1) gives 90 and
		// (-1, 0) gives 180.
		return (float)(System.Math.Atan2(v.y, v.x)*180/System.Math.PI);
	}
	
	/// <summary>
	/// Builds a flat annulus: an outer ring of radius 1.5 with texture v 0.95 and an inner ring of
	/// radius 0.5 with v 0.3. u runs around the circle.
	/// </summary>
	public static Mesh getMeshFlare() {
		if (meshFlare == null) {
			Mesh mesh = meshFlare = new Mesh();
			
			List<Vector3> vs = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			
			// Steps of 1/32 radian are exact in binary, so each ring gets exactly 202 vertices (k
			// = 0..201, because 201/32 < 2π).
			for (double a = 0; a < System.Math.PI*2; a += 1.0/32)
			{
				float vx = (float)System.Math.Cos(a) * 1.5f;
				float vy = (float)System.Math.Sin(a) * 1.5f;
				
				vs.Add(new Vector3(vx, vy, 0));
				uvs.Add(new Vector2((float)(a/(System.Math.PI*2)), 0.95f)); // x위치는 0~1
			}
			for (double a = 0; a < System.Math.PI*2; a += 1.0/32)
			{
				float vx = (float)System.Math.Cos(a) * 0.5f;
				float vy = (float)System.Math.Sin(a) * 0.5f;
				
				vs.Add(new Vector3(vx, vy, 0));
				uvs.Add(new Vector2((float)(a/(System.Math.PI*2)), 0.3f)); // x위치는 0~1
			}
			
			mesh.vertices = vs.ToArray();
			
			// With 404 vertices, the array holds 1212 indices, which is exactly 202 quads of 6
			// indices each.
			int[] indices = new int[vs.Count * 3];
			for (int i = 0; i < vs.Count/2; i++) {
                indices[i*6+0] = i;
				// The modulo joins the last vertex back to vertex 0 and closes the ring. That last
				// gap is only about 0.002 radian wide.
				indices[i*6+2] = (i + 1) % (vs.Count/2);
				// Each quad between ring positions i and i+1 is two triangles, (i, i+n, i+1) and
				// (i+1, i+n, i+1+n), where n is the ring size.
				indices[i*6+1] = i + vs.Count/2;

				indices[i*6+3] = (i + 1) % (vs.Count/2);
				indices[i*6+5] = (i + 1)%(vs.Count/2) + vs.Count/2;
				indices[i*6+4] = i + vs.Count/2;
			}
			
			mesh.uv = uvs.ToArray();
            mesh.triangles = indices;
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();
			mesh.Optimize();
		}
		return meshFlare;
	}
	
	/// <summary>
	/// Same construction as getMeshFlare but a thin band: radius 0.5 with v 1 outside and radius
	/// 0.46 with v 0 inside.
	/// </summary>
	public static Mesh getMeshReaction() {
		if (meshReaction == null) {
			Mesh mesh = meshReaction = new Mesh();
			
			List<Vector3> vs = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			
			for (double a = 0; a < System.Math.PI*2; a += 1.0/32)
			{
				float vx = (float)System.Math.Cos(a) * 0.5f;
				float vy = (float)System.Math.Sin(a) * 0.5f;
				
				vs.Add(new Vector3(vx, vy, 0));
				uvs.Add(new Vector2((float)(a/(System.Math.PI*2)), 1f)); // x위치는 0~1
			}
			for (double a = 0; a < System.Math.PI*2; a += 1.0/32)
			{
				float vx = (float)System.Math.Cos(a) * 0.46f;
				float vy = (float)System.Math.Sin(a) * 0.46f;
				
				vs.Add(new Vector3(vx, vy, 0));
				uvs.Add(new Vector2((float)(a/(System.Math.PI*2)), 0f)); // x위치는 0~1
			}
			
			mesh.vertices = vs.ToArray();
			
			int[] indices = new int[vs.Count * 3];
			for (int i = 0; i < vs.Count/2; i++) {
				indices[i*6+0] = i;
				indices[i*6+2] = (i + 1) % (vs.Count/2);
				indices[i*6+1] = i + vs.Count/2;

				indices[i*6+3] = (i + 1) % (vs.Count/2);
				indices[i*6+5] = (i + 1)%(vs.Count/2) + vs.Count/2;
				indices[i*6+4] = i + vs.Count/2;
			}
			
			mesh.uv = uvs.ToArray();
            mesh.triangles = indices;
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();
			mesh.Optimize();
		}
		return meshReaction;
	}
	/// <summary>
	/// Builds a larger version of the flare ring (radii 3 and 1) for this object. It needs a
	/// MeshFilter and a MeshRenderer on the same object.
	/// </summary>
	private void Start() {
		Mesh mesh = new Mesh();
		
		List<Vector3> vs = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		
		for (double a = 0; a < System.Math.PI*2; a += 1.0/32)
		{
			float vx = (float)System.Math.Cos(a) * 3;
			float vy = (float)System.Math.Sin(a) * 3;
			
			vs.Add(new Vector3(vx, vy, 0));
			uvs.Add(new Vector2((float)(a/(System.Math.PI*2)), 0.95f)); // x위치는 0~1
		}
		for (double a = 0; a < System.Math.PI*2; a += 1.0/32)
		{
			float vx = (float)System.Math.Cos(a) * 1;
			float vy = (float)System.Math.Sin(a) * 1;
			
			vs.Add(new Vector3(vx, vy, 0));
			uvs.Add(new Vector2((float)(a/(System.Math.PI*2)), 0.3f)); // x위치는 0~1
		}
		
		mesh.vertices = vs.ToArray();
		
		int[] indices = new int[vs.Count * 3];
		for (int i = 0; i < vs.Count/2; i++) {
            indices[i*6+0] = i;
			indices[i*6+2] = (i + 1) % (vs.Count/2);
			indices[i*6+1] = i + vs.Count/2;

			indices[i*6+3] = (i + 1) % (vs.Count/2);
			indices[i*6+5] = (i + 1)%(vs.Count/2) + vs.Count/2;
			indices[i*6+4] = i + vs.Count/2;
		}
		
		mesh.uv = uvs.ToArray();
        mesh.triangles = indices;
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		mesh.Optimize();
		
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        // The material uses the built-in Sprites/Default shader with a texture loaded from
        // Resources.
        Material mat = new Material(Shader.Find("Sprites/Default"));
		mat.SetTexture("_MainTex", (Texture2D)Resources.Load("out", typeof(Texture2D)));
        GetComponent<MeshRenderer>().material = mat;
        meshFilter.mesh = mesh;
	}

    // Update is called once per frame
    void Update () {
	
	}

}
