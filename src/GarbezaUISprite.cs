/*
 * Draws one textured quad through the attached MeshFilter and MeshRenderer. The quad is sized by
 * spriteWidth and spriteHeight and mapped to a named region of an atlas described by a JSON
 * TextAsset. Awake runs Init, which caches the components, builds a fresh sprite list from the
 * JSON, resolves spriteName into spriteRect, allocates four-vertex arrays, creates the Mesh and
 * does a first UpdateMain. SpriteSize, SpriteName and MakePixelPerfect only raise _vertChanged;
 * each Update then calls UpdateMain, which rebuilds the quad and pushes the arrays into the mesh
 * only while that flag is set. OnDestroy destroys the mesh that Init created.
 */
using UnityEngine;

//sprite(colorのα値の変更はできない)
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
public class GarbezaUISprite : MonoBehaviour {

	/// <summary>
	/// Number of quads in the mesh; Init fixes it at 1, and it sizes _materials, the submesh count
	/// and the vertex, UV and color arrays, at four entries per part.
	/// </summary>
	int			_partsNum;

	//パーツ数
	//保持するコンポーネント
	MeshFilter _meshFilter;
	MeshRenderer _meshRenderer;

	internal Material[]	_materials;				//perts Material
	internal Mesh		_mesh;					//mesh
	internal Vector3[]  _vertices;				//vertexs
	internal Vector2[]  _uvs;					//uv
	internal Color[]	_colors;				//colors
	/// <summary>
	/// Dirty flag: the size and name setters raise it, and UpdateMain clears it after copying the
	/// rebuilt arrays into _mesh.
	/// </summary>
	internal bool		_vertChanged;			//checkVertices

	//spriteの画像情報
	[SerializeField] Material      spriteMaterial;   		//sprite material(テクスチャ情報が含まれる)
	[SerializeField] TextAsset     spriteAtlasJson; 		//spriteアトラス(json) this image's sprite atlas
	[SerializeField] string        spriteName;      		//img name
	/// <summary>
	/// Atlas entry for spriteName; its outer rect gives the UVs through GetUVRect and the pixel
	/// size used by MakePixelPerfect. While null, the whole texture is mapped.
	/// </summary>
	[SerializeField] GarbezaUISpriteParts  spriteRect;      		//spriteUV
	/// <summary>
	/// Init replaces this with a new GarbezaUISpriteList before importing spriteAtlasJson, so after
	/// Awake the serialized value is not the one in use.
	/// </summary>
	[SerializeField] GarbezaUISpriteList   spriteList;            //sprite 一覧
	[SerializeField] int           spriteWidth = 100;       //表示サイズ:幅
	[SerializeField] int           spriteHeight = 100;      //表示サイズ:高さ

	//表示サイズ
	public Vector2 SpriteSize {
		get { return new Vector2(spriteWidth, spriteHeight); }
		set {
			// Components are truncated to int, so 150.7 x 99.9 becomes 150 x 99.
			spriteWidth = (int)value.x;
			spriteHeight = (int)value.y;
			_vertChanged = true;
		}
	}

	//画像サイズにあわせる
	public void MakePixelPerfect () {
		if (spriteRect == null) return;

		// Copies the atlas rect's pixel size, so one mesh unit matches one texture pixel; does
		// nothing while no sprite is resolved.
		spriteWidth = (int)spriteRect.outer.width;
		spriteHeight = (int)spriteRect.outer.height;
		_vertChanged = true;
	}

	//sprite材質
	public Material SpriteMaterial {
		get { return this.spriteMaterial; }
	}

	//sprite atlas(json)
	public TextAsset SpriteAtlasJson {
		get { return this.spriteAtlasJson; }
	}


	//sprite name
	public string SpriteName {
		get { return this.spriteName; }
		set {
			// spriteRect is cleared before validation, so an unknown name or a missing list leaves
			// full-texture UVs, keeps the old spriteName and does not raise _vertChanged.
			spriteRect = null;

			if(this.spriteList ==null){ return; }
			if(!this.spriteList.IsSpriteParts(value)){ return; }

			// Only names that IsSpriteParts accepts reach this point; spriteRect is filled before
			// the name is stored and a rebuild is requested.
			this.spriteList.GetSpriteParts(value, out this.spriteRect);

			this.spriteName = value;
			_vertChanged = true;
		}
	}

	//sprite name (json)
	public bool IsSpriteList {
		get {
			if(this.spriteList == null) return false;

			return this.spriteList.partsDic.Count > 0 ? true : false;
		}
	}

	//get sprite list
	public string[] GetSpriteList()
	{
		if(this.spriteList == null) return null;

		return this.spriteList.GetSpriteList();
	}

	//get sprite rect
	public GarbezaUISpriteParts GetSpriteRect(string name)
	{
		if(this.spriteList == null) return null;

		GarbezaUISpriteParts info;
		this.spriteList.GetSpriteParts(name, out info);

		return info;
	}

	//get sprite UV
	public Rect GetUVRect (GarbezaUISpriteParts parts) {
		if(this.spriteList == null) return new Rect();

		// Divides the atlas rect in pixels by the texture size from the atlas data, then mirrors
		// it vertically. Example: a 512x256 texture with outer (64, 32, 128, 64) gives (0.125,
		// 0.125, 0.25, 0.25), and the mirrored rect spans y 0.625 to 0.875.
		var oUV = new Rect(parts.outer.xMin / this.spriteList.textureWidth,
						   parts.outer.yMin / this.spriteList.textureHeight,
						   parts.outer.width / this.spriteList.textureWidth,
						   parts.outer.height / this.spriteList.textureHeight);

		var invertUV = oUV;
		// Rect keeps the opposite edge fixed on each edge set, so the height is negative between
		// these two lines and correct again after yMax is set.
		invertUV.yMin = 1.0f - oUV.yMax;
		invertUV.yMax = 1.0f - oUV.yMin;

		return invertUV;
	}

	//textureサイズの取得
	public Vector2 GetTextureSize(){
		if(this.spriteList == null) return Vector2.zero;
		return new Vector2(this.spriteList.textureWidth, this.spriteList.textureHeight);
	}

	//Texture2dの取得
	public Texture2D GetTexture(){
		if(this.spriteMaterial == null) return null;
		// Also returns null when the main texture is not a Texture2D.
		return this.spriteMaterial.mainTexture as Texture2D;
	}

	//オブジェクトの生成
	void Awake () {
		Init ();
	}
	
	//初期化処理
	void Start () {
	}

	//更新
	void Update () {
		//頂点情報の更新
		UpdateMain ();
	}

	//削除
	void OnDestroy(){
		// The mesh is created by Init and belongs to this component, so it is destroyed along with
		// it.
		UnityEngine.Object.DestroyImmediate (this._mesh);
	}

	private void Init(){
		// コンポーネントの保持
		SetupMeshComponent ();

		_partsNum = 1;

		this.spriteList = new GarbezaUISpriteList ();
		// Without atlas JSON the list stays empty, spriteRect stays null and the quad maps the
		// whole texture.
		if(this.spriteAtlasJson != null){
			// SpriteAtlasDataの読み込み
			SetSpriteAtlas (this.spriteAtlasJson);
		
			//spriteNameが設定されている場合は、そのspriteに切り替える
			if(this.spriteName != null && this.spriteName.Length > 0)
			{
				// Assigning through the setter looks up the serialized name in the freshly
				// imported list and fills spriteRect.
				this.SpriteName = this.spriteName;
			}
		}


		//定数分のMeshを作成
		this._materials = new Material[this._partsNum];
		if(this.spriteMaterial != null){
			// Slot 0 stays null when no material is set; SetPartsVertices then shrinks the quad to
			// zero size with alpha 0.
			this._materials [0] = this.spriteMaterial;
		}
		int arraySize = this._partsNum * 4;
		this._vertices = new Vector3[arraySize];
		this._uvs = new Vector2[arraySize];
		this._colors = new Color[arraySize];
		
		// MeshFilter
		_mesh = new Mesh ();
		// Vertices are assigned before UpdateMain runs, so the mesh already has four vertices when
		// SetPartsVertices calls SetTriangles with indices 0 to 3.
		this._mesh.vertices = this._vertices;
		this._mesh.subMeshCount = this._partsNum;
		this._meshRenderer.sharedMaterials = this._materials;
		this._mesh.vertices = this._vertices;
		this._mesh.uv = this._uvs;
		this._mesh.colors = this._colors;
		this._mesh.RecalculateNormals ();
		this._mesh.RecalculateBounds ();
		
		this._meshFilter.sharedMesh = _mesh;
		this._meshFilter.sharedMesh.name = "GarbezaUISpriteMesh";
		
		//初回更新
		this._vertChanged = true;
		// Forces a first build, so the mesh has real positions, UVs and colors right after Awake.
		UpdateMain ();
	}

	//spriteのImage(material)の変更
	public void SetMaterial(Material newMat){
		this.spriteMaterial = newMat;

		// _materials only exists after Init, so call this after Awake.
		this._materials[0] = newMat;
		this._meshRenderer.sharedMaterials = this._materials;
	}

	//sprite atlasの変更
	public void SetSpriteAtlas(TextAsset newText){
		this.spriteAtlasJson = newText;
		// Imports into the list that Init built; spriteRect is not re-resolved here, so set
		// SpriteName afterwards to pick a sprite from the new atlas.
		this.spriteList.Import (this.spriteAtlasJson, null);
	}

	//メッシュコンポーネントのセットアップ
	private void SetupMeshComponent(){
		// Components are looked up only once; RequireComponent keeps both on this GameObject.
		if( !this._meshFilter){
			this._meshFilter = gameObject.GetComponent<MeshFilter>();
		}
		if( !this._meshRenderer){
			this._meshRenderer = gameObject.GetComponent<MeshRenderer>();
		}

		// Shadows are turned off every time this runs, whatever the inspector holds.
		this._meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		this._meshRenderer.receiveShadows = false;
	}

	public void UpdateMain(){
		// SetPartsVertices raises _vertChanged itself, so the flag must be cleared after it
		// returns, not before.
		if(this._vertChanged){
			//表示変更
			SetPartsVertices ("test", 0, Vector3.zero, true);
			
			_mesh.vertices = this._vertices;
			_mesh.uv = this._uvs;
			_mesh.colors = this._colors;
			
			this._vertChanged = false;
		}
	}
	
	
	/// <summary>
	/// parts毎に表示箇所,テクスチャ,彩度を設定する
	/// </summary>
	/// <param name="strName">名前(未使用)</param>
	/// <param name="partsID">紐づくメッシュのid</param>
	/// <param name="anchor">位置情報を調整するアンカー</param>
	/// <param name="show">表示フラグ</param>
	void SetPartsVertices(string strName,int partsID,Vector3 anchor,bool show){
		// Each part owns four consecutive vertices: part 0 uses 0 to 3. The indices (0,1,2) and
		// (2,3,0) form two triangles, wound clockwise with x right and y up.
		int partsVertId = partsID * 4;

		float colA = 1.0f;
		if (!show) {
			colA = 0.0f;
		}

		//表示サイズ
		int dispWidth = this.spriteWidth;
		int dispHeight = this.spriteHeight;

		//鏡像
		Matrix4x4 aMatrix = Matrix4x4.identity;

		//設定無し
		if (this.spriteMaterial == null) {
			// No material: the quad is hidden and shrunk to a point.
			colA =  0.0f;
			dispWidth = dispHeight = 0;
		}
		
		if (this._vertices != null) {
			//position
			this._vertices[partsVertId] = aMatrix.MultiplyPoint3x4 (new Vector3 (-dispWidth / 2, dispHeight / 2, 0.0f));
			this._vertices[partsVertId] += anchor;
			this._vertices[partsVertId + 1] = aMatrix.MultiplyPoint3x4  (new Vector3(dispWidth / 2, dispHeight / 2, 0.0f));
			this._vertices[partsVertId + 1] += anchor;
			this._vertices[partsVertId + 2] = aMatrix.MultiplyPoint3x4  (new Vector3(dispWidth / 2, -dispHeight / 2, 0.0f));
			this._vertices[partsVertId + 2] += anchor;
			this._vertices[partsVertId + 3] =aMatrix.MultiplyPoint3x4  (new Vector3(-dispWidth / 2,-dispHeight / 2, 0.0f));
			this._vertices[partsVertId + 3] += anchor;

			this._vertChanged = true;
		}

		//uv
		if (this._uvs != null) {
			if (this.spriteRect != null) {
				var rect = GetUVRect (this.spriteRect);
				// UV corners follow the vertex order, with the top edge taking yMax.
				this._uvs [partsVertId] = new Vector2 (rect.xMin, rect.yMax);
				this._uvs [partsVertId + 1] = new Vector2 (rect.xMax, rect.yMax);
				this._uvs [partsVertId + 2] = new Vector2 (rect.xMax, rect.yMin);
				this._uvs [partsVertId + 3] = new Vector3 (rect.xMin, rect.yMin);
			} else{
				// Without an atlas rect the whole texture, 0 to 1, is mapped.
				this._uvs[partsVertId] = new Vector2 (0, 1);
				this._uvs[partsVertId + 1] = new Vector2 (1, 1);
				this._uvs[partsVertId + 2] = new Vector2 (1, 0);
				this._uvs[partsVertId + 3] = new Vector3 (0, 0);
			}
		}

		//color
		if (this._colors != null) {
			//彩度
			this._colors[partsVertId] = new Color (1.0f,1.0f, 1.0f, colA);
			this._colors[partsVertId + 1] = new Color (1.0f, 1.0f, 1.0f, colA);
			this._colors[partsVertId + 2] = new Color (1.0f, 1.0f, 1.0f, colA);
			this._colors[partsVertId + 3] = new Color (1.0f, 1.0f, 1.0f, colA);
		}

		//三角形
		int[] triangles = {
			partsVertId, partsVertId + 1, partsVertId + 2,
			partsVertId + 2, partsVertId + 3, partsVertId
		};
	
		//メッシュに三角形を設定する
		this._mesh.SetTriangles(triangles,partsID);

		//メッシュ情報を再計算
		this._mesh.RecalculateNormals ();
		this._mesh.RecalculateBounds ();
	}
}
