/*
 * Builds a tile-map stage from layers of raw tile ids, four little-endian bytes per cell.
 * generateLayer either renders a layer as one mesh or splits solid layers into connected pieces
 * that also get polygon colliders. generateLayerObject merges tiles whose image positions continue
 * into rectangles and emits their quads through createByMesh. When colliders are wanted, it copies
 * each outline traced by createWithColl onto the layer object. The tileset array, map size and
 * obstacle material are shared state that all builders read. create returns either a RandomStage,
 * a preloaded prefab or a freshly built Stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Stage : MonoBehaviour {
	/// <summary>
	/// Per-tileset metrics. firstgid is the first global id the set covers, and width/height are
	/// the tile size in image pixels. row/col are the tile grid of the image, and
	/// imgWidth/imgHeight are the image size the ids were laid out for, which createWithColl
	/// rescales to the texture's real size.
	/// </summary>
	private struct TileSet {
		public string name;
		public int firstgid;
		public int width;
		public int height;
		public int row;
		public int col;
		public int imgWidth;
		public int imgHeight;
		public Material material;
		public Texture2D texture;
	}

	[SerializeField]
	protected Submarine player;

	/// <summary>
	/// Must be ordered by ascending firstgid, because lookups scan from the end and take the first
	/// set whose firstgid is not above the id. Index k is also submesh k and material k.
	/// </summary>
	private TileSet[] tileset;

	[SerializeField]
	protected int mapWidth;

	[SerializeField]
	protected int mapHeight;

	[SerializeField]
	public string stage;

	private PhysicsMaterial2D obstacleMaterial;

	void Start() {
	}

	/// <summary>
	/// The top three bits of a tile id are masked off to get the plain id. Each one is read as a
	/// flag that permutes the tile's corners: FH swaps left and right, FV swaps top and bottom, and
	/// FD swaps across the diagonal.
	/// </summary>
	private uint FH = 0x80000000;
	private uint FV = 0x40000000;
	private uint FD = 0x20000000;
	private void swap<T>(ref T l, ref T r) {
		T tmp = l;
		l = r;
		r = tmp;
	}
	private string re(string s) {
		return s.Substring(0, s.LastIndexOf('.'));
	}

	/// <summary>
	/// Layers outside the named solid set become a single mesh without colliders. For solid layers,
	/// the first pass stores each cell's tileset as k+1 (0 for empty) and its column and row in
	/// that tileset's image. The second pass flood-fills pieces and builds one collider-bearing
	/// object per piece, named after its starting cell.
	/// </summary>
	private void generateLayer(string name, byte[] data, int layerid, Material[] materials) {
		if (name != "rock1" && name != "rock2" && name != "button" && !name.StartsWith("break") && name != "buttom" && name != "bottom") {
			generateLayerObject(name, data, layerid, materials, false);
		} else {
			int[,] tsidmap = new int[mapWidth, mapHeight];
			Vector2[,] imgposmap = new Vector2[mapWidth, mapHeight];
			for (int y = 0; y < mapHeight; y++) {
				for (int x = 0; x < mapWidth; x++) {
					// Cells are row-major with four bytes each, least significant first, and "&
					// 31" keeps the shift in range. For example, bytes 05 00 00 80 give
					// 0x80000005, which masks to plain id 5.
					int idx = (y * mapWidth + x) * 4;
					uint tileid = 0;
					for (int i = 0; i < 4; i++) {
						tileid |= (uint)data[idx + i] << ((i * 8) & 31);
					}
					if (tileid == 0) {
						continue;
					}
					int pureid = (int)tileid & ~(int)(FH | FV | FD);
					// Example: with tilesets at firstgid 1 and 65, eight columns each, id 70
					// matches k=1 at offset 5, giving column 5, row 0.
					for (int k = tileset.Length - 1; k >= 0; k--) {
						if (pureid >= tileset[k].firstgid) {
							tsidmap[x, y] = k + 1;
							int imgy = (pureid - tileset[k].firstgid) / tileset[k].col;
							int imgx = (pureid - tileset[k].firstgid) % tileset[k].col;
							imgposmap[x, y] = new Vector2(imgx, imgy);
							break;
						}
					}
				}
			}
			for (int y = 0; y < mapHeight; y++) {
				for (int x = 0; x < mapWidth; x++) {
					if (tsidmap[x, y] != 0) {
						// A copy of the layer holding only this piece's cells, with all other
						// cells left zero, so generateLayerObject builds just the piece.
						byte[] newdata = new byte[data.Length];
						int tsid = tsidmap[x, y] - 1;
						int idx = (y * mapWidth + x) * 4;
						uint tileid = 0;
						for (int i = 0; i < 4; i++) {
							tileid |= (uint)data[idx + i] << ((i * 8) & 31);
						}
						if (tileid == 0) {
							continue;
						}
						Vector2[] vs = {
							new Vector2(0, 0),
							new Vector2(1, 0),
							new Vector2(0, 1),
							new Vector2(1, 1)
						};
						// dx and dy become the image step that matches one cell step right or down
						// under the start tile's flips. With FH alone, dx is (-1,0), so the cell
						// to the right must show the image tile to its left.
						if ((tileid & FH) != 0) {
							swap(ref vs[0], ref vs[1]);
							swap(ref vs[2], ref vs[3]);
						}
						if ((tileid & FV) != 0) {
							swap(ref vs[0], ref vs[2]);
							swap(ref vs[1], ref vs[3]);
						}
						if ((tileid & FD) != 0) {
							swap(ref vs[0], ref vs[3]);
						}
						Vector2 dx = vs[1] - vs[0], dy = vs[2] - vs[0];
						Stack<Vector2> st = new Stack<Vector2>();
						st.Push(new Vector2(x, y));
						// Cleared before pushing so that no cell is taken twice or ends up in two
						// pieces.
						tsidmap[x, y] = 0;
						while (st.Count > 0) {
							Vector2 v = st.Pop();
							for (int i = 0; i < 4; i++) {
								newdata[(int)(v.y * mapWidth + v.x) * 4 + i] = data[(int)(v.y * mapWidth + v.x) * 4 + i];
							}
							for (int i = 0; i < 4; i++) {
								// The digit strings give neighbour offsets (-1,0), (1,0), (0,1)
								// and (0,-1) in turn. A neighbour joins only if it uses the same
								// tileset and its image position continues from this cell along dx
								// and dy.
								int xx = (int)v.x + "0211"[i] - '1', yy = (int)v.y + "1120"[i] - '1';
								if (0 <= xx && xx < mapWidth && 0 <= yy && yy < mapHeight &&
									tsidmap[xx, yy] == tsid + 1 && imgposmap[xx, yy] == imgposmap[(int)v.x, (int)v.y] + (xx - v.x) * dx + (yy - v.y) * dy) {
									tsidmap[xx, yy] = 0;
									st.Push(new Vector2(xx, yy));
								}
							}
						}
						GameObject obj = generateLayerObject(name + "_" + x + "_" + y, newdata, layerid, materials, true);
						// Button layers keep their colliders but as triggers, so they report
						// contact without blocking movement.
						if (name == "button" || name == "buttom" || name == "bottom") {
							foreach (Collider2D c in obj.GetComponents<Collider2D>()) {
								c.isTrigger = true;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds one static mesh object per call, with a submesh per tileset drawn by the materials
	/// array in the same order, and parents it to this stage. With needColl set, every block whose
	/// sprite yields a usable outline also adds a polygon collider to that object.
	/// </summary>
	GameObject generateLayerObject(string name, byte[] data, int layerid, Material[] materials, bool needColl) {
		List<Vector3> vertices = new List<Vector3>();
		List<int>[] triangles = new List<int>[tileset.Length];
		for (int k = 0; k < tileset.Length; k++) {
			triangles[k] = new List<int>();
		}
		List<Vector2> uv = new List<Vector2>();

		MeshRenderer renderer = Util.createComponent<MeshRenderer>();

		int[,] tsidmap = new int[mapWidth, mapHeight];
		Vector2[,] imgposmap = new Vector2[mapWidth, mapHeight];
		for (int y = 0; y < mapHeight; y++) {
			for (int x = 0; x < mapWidth; x++) {
				int idx = (y * mapWidth + x) * 4;
				uint tileid = 0;
				for (int i = 0; i < 4; i++) {
					tileid |= (uint)data[idx + i] << ((i * 8) & 31);
				}
				if (tileid == 0) {
					continue;
				}
				int pureid = (int)tileid & ~(int)(FH | FV | FD);
				for (int k = tileset.Length - 1; k >= 0; k--) {
					if (pureid >= tileset[k].firstgid) {
						tsidmap[x, y] = k + 1;
						int imgy = (pureid - tileset[k].firstgid) / tileset[k].col;
						int imgx = (pureid - tileset[k].firstgid) % tileset[k].col;
						imgposmap[x, y] = new Vector2(imgx, imgy);
						break;
					}
				}
			}
		}

		for (int y = 0; y < mapHeight; y++) {
			for (int x = 0; x < mapWidth; x++) {
				if (tsidmap[x, y] != 0) {
					// dx and dy count the block's width and height in cells, both starting at 1.
					int dx = 1, dy = 1, tsid = tsidmap[x, y] - 1, idx = (y * mapWidth + x) * 4;
					uint tileid = 0;
					for (int i = 0; i < 4; i++) {
						tileid |= (uint)data[idx + i] << ((i * 8) & 31);
					}
					if (tileid == 0) {
						continue;
					}
					Vector2[] vs = {
						new Vector2(0, 0),
						new Vector2(1, 0),
						new Vector2(0, 1),
						new Vector2(1, 1)
					};
					if ((tileid & FH) != 0) {
						swap(ref vs[0], ref vs[1]);
						swap(ref vs[2], ref vs[3]);
					}
					if ((tileid & FV) != 0) {
						swap(ref vs[0], ref vs[2]);
						swap(ref vs[1], ref vs[3]);
					}
					if ((tileid & FD) != 0) {
						swap(ref vs[0], ref vs[3]);
					}
					Vector2 dv1 = vs[1] - vs[0], dv2 = vs[2] - vs[0];
					// First grows right while the next cell uses the same tileset and its image
					// position continues by dv1. Then grows down row by row while every cell of
					// the row also continues by dv2, giving a greedy rectangle.
					for (; x + dx < mapWidth && tsidmap[x + dx, y] == tsidmap[x, y] && imgposmap[x + dx, y] == imgposmap[x, y] + dv1 * dx; dx++) ;
					for (; y + dy < mapHeight; dy++) {
						bool a = true;
						for (int i = 0; a && i < dx; i++) {
							if (tsidmap[x + i, y + dy] != tsidmap[x, y] || imgposmap[x + i, y + dy] != (imgposmap[x, y] + i * dv1 + dy * dv2)) {
								a = false;
							}
						}
						if (!a) {
							break;
						}

					}
					// Covered cells are cleared so that later iterations skip them.
					for (int i = 0; i < dy; i++) {
						for (int j = 0; j < dx; j++) {
							tsidmap[x + j, y + i] = 0;
						}
					}
					// Finds the smallest image column and row of the block. Each image axis
					// changes along only one of dv1 and dv2, so checking these three corners finds
					// the minimum. With FH, start column 5 and dx 3 give columns 5, 4 and 3, so
					// imgmx is 3.
					int imgmx = (int)Mathf.Min(imgposmap[x, y].x,
											Mathf.Min((imgposmap[x, y] + dv1 * (dx - 1)).x,
													  (imgposmap[x, y] + dv2 * (dy - 1)).x));
					int imgmy = (int)Mathf.Min(imgposmap[x, y].y,
											Mathf.Min((imgposmap[x, y] + dv1 * (dx - 1)).y,
													  (imgposmap[x, y] + dv2 * (dy - 1)).y));
					// Sea and "00" layers become one quad over the whole map, at 32 units per cell
					// as in getWidth, stretching the first non-empty cell's tile. No vertex was
					// added before this point, so indices 0 to 3 belong to this quad. Setting y
					// and breaking leaves both loops.
					if (name == "sea" || name.StartsWith("00")) {
						vertices.AddRange(new Vector3[] {
							new Vector3(0, -mapHeight * 32),
							new Vector3(0, 0),
							new Vector3(mapWidth * 32, 0),
							new Vector3(mapWidth * 32, -mapHeight * 32)
						});
						float width = (float)(tileset[tsid].width - 1) / tileset[tsid].imgWidth,
							  height = (float)(tileset[tsid].height - 1) / tileset[tsid].imgHeight;
						float mx = ((float)imgmx * tileset[tsid].width + 0.5f) / tileset[tsid].imgWidth;
						// Texture v runs bottom-up, so the row is counted from the bottom, and
						// imgHeight % height adds the leftover pixels that don't fill a whole tile
						// row. The 0.5 shifts the sample by half a pixel.
						float my = ((tileset[tsid].row - 1 - imgmy) * (int)tileset[tsid].height + tileset[tsid].imgHeight % tileset[tsid].height + 0.5f) / tileset[tsid].imgHeight;
						uv.AddRange(new Vector2[] {
							new Vector2(mx, my),
							new Vector2(mx, my + height),
							new Vector2(mx + width, my + height),
							new Vector2(mx + width, my)
						});
						y = mapHeight;
						triangles[tsid].Add(0);
						triangles[tsid].Add(1);
						triangles[tsid].Add(2);
						triangles[tsid].Add(2);
						triangles[tsid].Add(3);
						triangles[tsid].Add(0);
						break;
					}
					createByMesh(tsid, tileid, x, y, dx, dy, imgmx, imgmy, vertices, uv, triangles[tsid]);
					if (needColl) {
						GameObject obj = createWithColl(tsid, tileid, x, y, imgmx, imgmy, dx, dy, layerid);
						if (obj != null) {
							// The temporary sprite's outline is copied path by path into a new
							// collider on the layer object. Points are converted through the
							// temporary object's transform before that object is destroyed.
							PolygonCollider2D coll = renderer.gameObject.AddComponent<PolygonCollider2D>();
							PolygonCollider2D cp = obj.GetComponent<PolygonCollider2D>();
							Debug.Log(coll.pathCount = cp.pathCount);
							for (int i = 0; i < coll.pathCount; i++) {
								Vector2[] ps = cp.GetPath(i);
								for (int j = 0; j < ps.Length; j++) {
									ps[j] = obj.transform.TransformPoint(ps[j]);
								}
								coll.SetPath(i, ps);
							}
							coll.enabled = true;
							coll.sharedMaterial = obstacleMaterial;
							Destroy(obj);
						}
					}

				}
			}
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.subMeshCount = tileset.Length;
		mesh.uv = uv.ToArray();
		for (int k = 0; k < tileset.Length; k++) {
			mesh.SetTriangles(triangles[k].ToArray(), k);
		}
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		mesh.Optimize();
		renderer.materials = materials;
		renderer.gameObject.AddComponent<MeshFilter>().mesh = mesh;
		renderer.transform.SetParent(transform);
		// Each layer sits at its own depth given by its layer id, and its sorting layer is chosen
		// by name prefix.
		renderer.transform.localPosition = new Vector3(0, 0, -layerid);
		renderer.gameObject.isStatic = true;
		renderer.name = name;
		if (name.StartsWith("item")) {
			renderer.sortingLayerName = "frontItem";
		} else {
			renderer.sortingLayerName = "background";
		}
		if (name.StartsWith("break")) {
			renderer.gameObject.layer = LayerMask.NameToLayer("breakRock");
		}
		return renderer.gameObject;
	}

	/// <summary>
	/// Appends one quad covering a dx by dy cell block, with UVs over the block's image region
	/// starting at column xx, row yy. With FD the image region is transposed, so its extents swap.
	/// Example: with 32-pixel tiles, a 256-pixel image, xx 2 and one column, u runs from 65/256 to
	/// 96/256, starting one pixel in.
	/// </summary>
	void createByMesh(int tsid, uint tileid, int x, int y, int dx, int dy, int xx, int yy, List<Vector3> vertices, List<Vector2> uv, List<int> triangles) {
		int imgdx = dx, imgdy = dy;
		if ((tileid & FD) != 0) {
			swap(ref imgdx, ref imgdy);
		}
		float width = (float)(tileset[tsid].width * imgdx - 1) / tileset[tsid].imgWidth,
			height = (float)(tileset[tsid].height * imgdy - 1) / tileset[tsid].imgHeight;
		float mx = (float)(xx * tileset[tsid].width + 1) / tileset[tsid].imgWidth;
		float my = (float)((tileset[tsid].row - 1 - (yy + imgdy - 1)) * (int)tileset[tsid].height + tileset[tsid].imgHeight % tileset[tsid].height + 1) / tileset[tsid].imgHeight;
		Vector2[] vs = {
			new Vector2(mx, my),
			new Vector2(mx, my + height),
			new Vector2(mx + width, my + height),
			new Vector2(mx + width, my)
		};
		// The flags permute the UV corners to mirror or transpose the picture. Corner order is
		// bottom-left, top-left, top-right, bottom-right, matching the vertices below.
		if ((tileid & FH) != 0) {
			swap(ref vs[0], ref vs[3]);
			swap(ref vs[1], ref vs[2]);
		}
		if ((tileid & FV) != 0) {
			swap(ref vs[0], ref vs[1]);
			swap(ref vs[2], ref vs[3]);
		}
		if ((tileid & FD) != 0) {
			swap(ref vs[1], ref vs[3]);
		}
		width = tileset[tsid].width * dx;
		height = tileset[tsid].height * dy;
		int idx = vertices.Count;
		// Map rows grow downward, so world y is negative, and row y's top edge is at -y*height.
		vertices.Add(new Vector2(x * tileset[tsid].width, -y * tileset[tsid].height - height));
		vertices.Add(new Vector2(x * tileset[tsid].width, -y * tileset[tsid].height));
		vertices.Add(new Vector2(x * tileset[tsid].width + width, -y * tileset[tsid].height));
		vertices.Add(new Vector2(x * tileset[tsid].width + width, -y * tileset[tsid].height - height));
		for (int i = 0; i < 4; i++) {
			uv.Add(vs[i]);
		}
		triangles.Add(idx);
		triangles.Add(idx + 1);
		triangles.Add(idx + 2);
		triangles.Add(idx + 2);
		triangles.Add(idx + 3);
		triangles.Add(idx);
	}

	/// <summary>
	/// Cuts the block's region out of the real texture, converting image pixels to texture pixels
	/// with scalex and scaley, and returns null if no pixel has alpha above zero. Otherwise it
	/// makes a temporary sprite object sized, flipped and centred like the mesh block, with a
	/// disabled collider generated from the sprite.
	/// </summary>
	GameObject createWithColl(int tsid, uint tileid, int x, int y, int xx, int yy, int dx, int dy, int layerid) {
		if ((tileid & FD) != 0) {
			swap(ref dx, ref dy);
		}

		float scalex = (float)tileset[tsid].texture.width / tileset[tsid].imgWidth;
		float scaley = (float)tileset[tsid].texture.height / tileset[tsid].imgHeight;
		float sy = ((tileset[tsid].row - 1 - (yy + dy - 1)) * tileset[tsid].height + tileset[tsid].imgHeight % tileset[tsid].height) * scaley;
		Rect r = new Rect((float)(xx * tileset[tsid].texture.width) / tileset[tsid].col,
						  sy,
						  dx * tileset[tsid].width * scalex,
						  dy * tileset[tsid].height * scaley);
		// Becomes true once any pixel has alpha above zero. GetPixel needs the texture to be
		// readable.
		bool allAlpha0 = false;
		for (int i = (int)r.xMin; i < r.xMax; i++) {
			for (int j = (int)r.yMin; j < r.yMax; j++) {
				if (tileset[tsid].texture.GetPixel(i, j).a > 0) {
					allAlpha0 = true;
				}
			}
		}
		if (!allAlpha0) {
			return null;
		}
		Sprite s = Sprite.Create(tileset[tsid].texture, r, new Vector2(0.5f, 0.5f));
		GameObject obj = new GameObject();
		obj.AddComponent<SpriteRenderer>().sprite = s;
		Util.scaleNU(obj, dx * tileset[tsid].width, dy * tileset[tsid].height);
		if ((tileid & FH) != 0) {
			Vector3 ls = obj.transform.localScale;
			ls.x *= -1;
			obj.transform.localScale = ls;
		}
		if ((tileid & FV) != 0) {
			Vector3 ls = obj.transform.localScale;
			ls.y *= -1;
			obj.transform.localScale = ls;
		}
		// Transposition is applied as a negative x scale plus a quarter turn.
		if ((tileid & FD) != 0) {
			Vector3 ls = obj.transform.localScale;
			ls.x *= -1;
			obj.transform.localScale = ls;
			obj.transform.Rotate(new Vector3(0, 0, -90));
		}
		obj.transform.localPosition = new Vector3(tileset[tsid].width * (x + dx / 2f), -tileset[tsid].height * (y + dy / 2f), -layerid);
		PolygonCollider2D p = obj.AddComponent<PolygonCollider2D>();
		obj.collider2D.enabled = false;
		// A single path of exactly five points is discarded and null is returned, so the caller
		// adds no collider.
		if (p.pathCount == 1 && p.points.Length == 5) {
			Object.DestroyImmediate(obj);
			obj = null;
		}
		return obj;
	}

	/// <summary>
	/// The name must have at least eight characters. When the eighth is '6', a RandomStage is
	/// built. Otherwise a prefab at "tmp/" plus the name is instantiated if one exists, or else a
	/// new Stage is built.
	/// </summary>
	public static Stage create(string stage) {
		if(stage[7] == '6') {
			RandomStage res = Util.createComponent<RandomStage> ();
			res.stage = stage;
			res.buildStage ();
			return res;
		}
		GameObject obj = Resources.Load ("tmp/" + stage, typeof(GameObject)) as GameObject;
		if (obj != null) {
			Debug.Log (stage + " is preloaded");
			return (GameObject.Instantiate(obj) as GameObject).GetComponent<Stage> ();
		} else {
			Stage res = Util.createComponent<Stage> ();
			res.stage = stage;
			res.buildStage ();
			return res;
		}
	}

	public string getName() {
		return this.stage;
	}

	public void buildStage() {
	}

	public Submarine getPlayer() {
		return player;
	}

	
	public float getWidth() {
		return mapWidth * 32.0f;
	}

	public float getHeight() {
		return mapHeight * 32.0f;
	}

	/// <summary>
	/// Negates y to turn the player's position into map coordinates, where y grows downward.
	/// </summary>
	public Vector2 playerPos() {
		Vector3 p = player.transform.localPosition;
		return new Vector2(p.x, -p.y);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
