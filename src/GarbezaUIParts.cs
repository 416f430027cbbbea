/*
 * Marks a GameObject as a UI part (sprite, button, label or Ss animation) and caches its UI
 * components. It can also give the part its own render queue by swapping in cloned materials and a
 * cloned atlas. Static Create methods build part hierarchies, add this component last and then set
 * Type. Awake infers the type, puts back a previously saved atlas, finds or makes the shared
 * AtlasParent object and reads the layer panel's starting render queue; Start re-caches components
 * and applies the special queue. OnDestroy destroys the material clones recorded in the dictionary
 * and the cloned atlas.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("GARBEZA/UI Parts")]
public class GarbezaUIParts : MonoBehaviour
{
	//----------------------------------------
	// 定数宣言 
	//----------------------------------------
	private const int RenderQueueMin = -1; // 描画順最小値(通常)
	/// <summary>
	/// Bounds for the SpecialRenderQueue setter; the value is an offset added to the panel's
	/// starting render queue, not an absolute queue.
	/// </summary>
	private const int RenderQueueMax = 200; // 描画順最大値(エフェクト)
	private const string AtlasParentName = "AtlasParent"; // アトラス親の名前
	
	//----------------------------------------
	// シリアライズ型の変数宣言
	//----------------------------------------
	[SerializeField] private bool m_isSpecialRenderQueue = false; // 特別な描画順にする
	[SerializeField] private int m_specialRenderQueue = 0; // 描画順
	/// <summary>
	/// Serialized, so the atlas in use before a clone was swapped in is copied along when the
	/// object is instantiated; Awake puts it back before Start clones again.
	/// </summary>
	[SerializeField] private UIAtlas m_originalAtlas = null; // 元々のアトラス
	
	//----------------------------------------
	// private型の変数宣言
	//----------------------------------------
	private PartsType m_type = PartsType.None; // タイプ
	private UISprite m_uiSprite = null;
	private GarbezaUIText m_label = null;
	private GarbezaUIButton m_button = null;
	private SsSprite m_ssSprite = null;
	/// <summary>
	/// Cloned materials keyed by source material name; filled only by the Ss animation branch of
	/// SetSpecialRenderQueue, read by GetRenderQueueMaterial and destroyed in OnDestroy.
	/// </summary>
	private Dictionary<string, Material> m_materialDictionary = new Dictionary<string, Material>(); // マテリアル辞書
	/// <summary>
	/// Root GameObject of the atlas cloned for this part, destroyed together with the part.
	/// </summary>
	private GameObject m_multipleAtlas = null; // 複製アトラス
	private GameObject m_multipleAtlasParent = null; // 複製アトラスの親
	/// <summary>
	/// Fallback base queue, kept when no screen manager, panel or UIPanel is found.
	/// </summary>
	private int m_targetRenderQueue = 3000; // モノビヘイヴァの描画順
	
	//----------------------------------------
	// プロパティ 
	//----------------------------------------
	public PartsType Type
	{
		get { return m_type; }
		set { m_type = value; }
	}
	
	public UISprite Sprite
	{
		get { return m_uiSprite; }
	}
	
	public GarbezaUIText Label
	{
		get { return m_label; }
	}
	
	public GarbezaUIButton Button
	{
		get { return m_button; }
	}
	
	public SsSprite SsAnim
	{
		get { return m_ssSprite; }
	}
	
	// 設定されていれる描画順最小値
	public int TargetRenderQueue
	{
		get { return m_targetRenderQueue; }
	}
	
	// 特別な描画順を設定する
	public bool IsSpecialRenderQueue
	{
		get { return m_isSpecialRenderQueue; }
		set { m_isSpecialRenderQueue = value; }
	}
	
	// 特別な描画順を設定する
	public int SpecialRenderQueue
	{
		get { return m_specialRenderQueue; }
		// Example: 500 is stored as 200 and -5 as -1.
		set { m_specialRenderQueue = Mathf.Clamp(value, RenderQueueMin, RenderQueueMax); }
	}
	
	// UIマネージャの取得
	private static GarbezaScreenManager Manager
	{
		// Looked up again on every access and may be null, so callers check before use.
		get { return Toolbox.Get<GarbezaScreenManager>(); }
	}

	//----------------------------------------
	// Monobihavior Functions
	//---------------------------------------- 
	void Awake()
	{
		// Components must be cached first because RestoreOriginalAtlas reads m_uiSprite and
		// m_button, and the type decides which one it writes. When a Create method adds this
		// component to an active object, Awake runs inside AddComponent before Type is assigned,
		// so the type here comes from the components already present.
		UpdatePartsParam();
		RestoreOriginalAtlas();
		
		// アトラスの親を作成する
		m_multipleAtlasParent = GameObject.Find(AtlasParentName);
		// One scene-wide object found by name; every part parents its cloned atlas under it.
		if(m_multipleAtlasParent == null)
		{
			m_multipleAtlasParent = new GameObject(AtlasParentName);
		}
		
		if(Manager != null)
		{
			// The part's layer picks the manager's panel, whose startingRenderQueue becomes the
			// base queue for clones.
			GameObject panelObject = Manager.GetPanel(Manager.IdToLayer(gameObject.layer));
			if(panelObject != null)
			{
				UIPanel panel = panelObject.GetComponent<UIPanel>();
				if(panel != null)
				{
					m_targetRenderQueue = panel.startingRenderQueue;
				}
			}
		}
	}

	void Start()
	{
		// Runs again because Type and components may have been set after Awake, and
		// SetSpecialRenderQueue depends on both.
		UpdatePartsParam();
		SetSpecialRenderQueue();
	}

	void Update()
	{
	}

	void OnDestroy()
	{
		// Destroys the material clones this part recorded, then empties the dictionary.
		foreach(KeyValuePair<string, Material> material in m_materialDictionary)
		{
			if(material.Value != null)
			{
				Destroy(material.Value);
			}
		}
		
		m_materialDictionary.Clear();
		
		// Only the clone's GameObject is destroyed; the atlas it was copied from stays as it is.
		if(m_multipleAtlas != null)
		{
			Destroy(m_multipleAtlas);
		}
	}
	
	//----------------------------------------
	// Public define
	//---------------------------------------- 
	// アンカーオブジェクトの作成
	public static GameObject CreateAnchorObject(GameObject parent)
	{
		GameObject anchorObject = null;
		
		// Returns null when the prefab cannot be loaded; otherwise the instance is named
		// AnchorRoot and, given a parent, every descendant takes the parent's layer.
		GameObject original = Resources.Load("Prefabs/UI_AnchorRoot") as GameObject;
		if(original != null)
		{
			anchorObject = GarbezaUIUtility.AddChild(parent, original);
			anchorObject.name = "AnchorRoot";
			if(parent != null)
			{
				GarbezaUIUtility.SetLayerRecursively(anchorObject, parent.layer);
			}
		}
		
		return anchorObject;
	}
	
	// スケーラーの作成
	public static GameObject CreateScalerObject(GameObject parent)
	{
		GameObject scaler = GarbezaUIUtility.AddChild(parent);
		scaler.name = "UIScaler";
		scaler.AddComponent<GarbezaUIScaler>();
		
		return scaler;
	}
	
	// パネルの作成
	public static GameObject CreatePanel(GameObject parent)
	{
		// The parent panel lookup must come before the UIPanel is added, because NGUI's
		// FindInParents checks the object itself first and would otherwise find the new panel.
		GameObject panelObject = GarbezaUIUtility.AddChild(parent);
		
		// 親がいるなら親のパネルを取得する
		UIPanel parentPanel = NGUITools.FindInParents<UIPanel>(panelObject);
		
		UIPanel panel = panelObject.AddComponent<UIPanel>();
		// Setting a component's name renames its GameObject.
		panel.name = "AppendPanel";
		// ノーマルを生成する(指定しないとエフェクトライトが当たらない)
		panel.generateNormals = true;
		
		if(parent != null && parentPanel != null)
		{
			// Draws one step above the enclosing panel, e.g. parent depth 3 gives 4; without a
			// parent panel the depth keeps its default.
			panel.depth = parentPanel.depth + 1;
		}
		
		return panelObject;
	}
	
	// 画像の作成
	public static GameObject CreateSprite(GameObject parent)
	{
		GameObject sprite = GarbezaUIUtility.AddChild(parent);
		sprite.name = "UISprite";
		UISprite uiSprite = sprite.AddComponent<UISprite>();
		uiSprite.type = UIBasicSprite.Type.Sliced;
		// Added after the UISprite so Awake, running inside AddComponent, already finds the sprite
		// and infers Sprite.
		GarbezaUIParts parts = sprite.AddComponent<GarbezaUIParts>();
		parts.Type = PartsType.Sprite;

		return sprite;
	}
	
	// ラベルの作成
	public static GameObject CreateLabel(GameObject parent)
	{
		GameObject label = GarbezaUIUtility.AddChild(parent);
		label.name = "UILabel";
		GarbezaUIText uiText = label.AddComponent<GarbezaUIText>();
		
		GarbezaUIParts parts = label.AddComponent<GarbezaUIParts>();
		parts.Type = PartsType.Label;
		
		return label;
	}
	
	// ssアニメーション再生クラスの作成
	public static GameObject CreateSSAnim(GameObject parent)
	{
		GameObject ssAnim = GarbezaUIUtility.AddChild(parent);
		ssAnim.name = "SsSprite";
		
		GarbezaUIParts parts = ssAnim.AddComponent<GarbezaUIParts>();
		// No SsSprite is added here, so the type cannot be inferred and is set explicitly; the
		// animation can be supplied later through SetSsAnim.
		parts.Type = PartsType.SsAnim;
		
		return ssAnim;
	}

	public static GameObject CreateSsSpritePlayer(GameObject parent)
	{
		GameObject ssAnim = GarbezaUIUtility.AddChild(parent);
		ssAnim.name = "SsSpritePlayer";
		
		GarbezaUIParts parts = ssAnim.AddComponent<GarbezaUIParts>();
		parts.Type = PartsType.SsAnim;
		
		ssAnim.AddComponent<GarbezaSsSpritePlayer>();
		
		return ssAnim;
	}

	// 入力フィールドの作成
	public static GameObject CreateInput(GameObject parent)
	{
		GameObject input = GarbezaUIUtility.AddChild(parent);
		input.name = "UIInput";
		
		GarbezaUIParts parts = input.AddComponent<GarbezaUIParts>();
		// Input fields are tagged as Button parts, so they follow the button branches elsewhere in
		// this class.
		parts.Type = PartsType.Button;

		return input;
	}
	
	// ボタンの作成
	public static GameObject CreateButton(GameObject parent)
	{
		// ルートオブジェクト
		GameObject button = GarbezaUIUtility.AddChild(parent);
		// Builds UIButton > Root > Sprite and Label; the sprite at depth 0 draws below the label
		// at depth 1, and the Ss animation components share the Sprite object.
		button.name = "UIButton";
		
		// ボタンオブジェクト
		GameObject buttonRoot = GarbezaUIUtility.AddChild(button);
		buttonRoot.name = "Root";
		
		// スプライトオブジェクト
		GameObject buttonSprite = GarbezaUIUtility.AddChild(buttonRoot);
		buttonSprite.name = "Sprite";
		UISprite uiSprite = buttonSprite.AddComponent<UISprite>();
		uiSprite.type = UIBasicSprite.Type.Sliced; // デフォルトはスライス
		uiSprite.depth = 0;
		
		// ラベルオブジェクト
		GameObject buttonLabel = GarbezaUIUtility.AddChild(buttonRoot);
		buttonLabel.name = "Label";
		GarbezaUIText uiText = buttonLabel.AddComponent<GarbezaUIText>();
		uiText.Depth = 1;
		
		// ssアニメオブジェクト
		SsSprite ssSprite = buttonSprite.AddComponent<SsSprite>();
		// Keeps the animation idle until something starts it.
		ssSprite.PlayAtStart = false;
		buttonSprite.AddComponent<GarbezaSsSpritePlayer>();
		buttonSprite.AddComponent<GarbezaSsSpriteTracer>();
		
		// ボタンのコンポーネントを登録
		GarbezaUIButton uiButton = button.AddComponent<GarbezaUIButton>();
		// ボタンのサイズを設定する
		uiButton.Width = 100;
		// The collider's hit area is matched to the 100x100 Width and Height; the Vector2 becomes
		// a size with zero depth.
		uiButton.Height = 100;
		(uiButton.GetComponent<Collider>() as BoxCollider).size = new Vector2(100f, 100f);
		
		// Added last so the button component exists when Awake caches it, giving the inferred type
		// Button even before Type is set.
		GarbezaUIParts parts = button.AddComponent<GarbezaUIParts>();
		parts.Type = PartsType.Button;

		return button;
	}
	
	/// <summary>
	/// Lets a caller supply an SsSprite held elsewhere; UpdatePartsParam only searches this object
	/// while the field is still null.
	/// </summary>
	public void SetSsAnim(SsSprite sprite)
	{
		m_ssSprite = sprite;
	}
	
	// 部品のパラメータを更新する
	public void UpdatePartsParam()
	{
		// Each lookup fills only a null field, so values from SetSsAnim or earlier calls are kept.
		if(m_uiSprite == null)
		{
			m_uiSprite = gameObject.GetComponent<UISprite>();
		}
		
		if(m_label == null)
		{
			m_label = gameObject.GetComponent<GarbezaUIText>();
		}
		
		if(m_button == null)
		{
			m_button = gameObject.GetComponent<GarbezaUIButton>();
		}
		
		if(m_ssSprite == null)
		{
			m_ssSprite = gameObject.GetComponent<SsSprite>();
		}
		
		// An explicitly set type is never overwritten. Inference order is button, sprite, label,
		// Ss animation, so an object with both GarbezaUIButton and UISprite becomes Button.
		if(m_type == PartsType.None)
		{
			if(m_button != null)
			{
				m_type = PartsType.Button;
			}
			else if(m_uiSprite != null)
			{
				m_type = PartsType.Sprite;
			}
			else if(m_label != null)
			{
				m_type = PartsType.Label;
			}
			else if(m_ssSprite != null)
			{
				m_type = PartsType.SsAnim;
			}
		}
	}
	
	// パーツのパラメータを最初に戻す
	public void Reset()
	{
		// Per type: sprites and buttons record their current atlas as the original, labels without
		// a SystemID get empty text, and Ss animations rewind, pause and stay visible. A missing
		// component ends the call without changes.
		switch(m_type)
		{
		case PartsType.Sprite:
			if(m_uiSprite == null)
			{
				return;
			}
			// 元々のアトラスを保存しておく
			m_originalAtlas = m_uiSprite.atlas;
			break;
			
		case PartsType.Label:
			if(m_label == null)
			{
				return;
			}
			// A label with a SystemID is left alone; only one with an empty ID has its text
			// cleared.
			if(m_label.SystemID != string.Empty)
			{
				return;
			}
			m_label.SystemID = string.Empty;
			m_label.Text = string.Empty;
			break;
			
		case PartsType.Button:
			if(m_button == null)
			{
				return;
			}
			if(m_button.Sprite == null)
			{
				return;
			}
			// 元々のアトラスを保存しておく
			m_originalAtlas = m_button.Sprite.atlas;
			break;
			
		case PartsType.SsAnim:
			if(m_ssSprite == null)
			{
				return;
			}
			SsAnimStartUp(true);
			break;
		}
	}
	
	// 特別な描画順の設定
	public void SetSpecialRenderQueue()
	{
		// The dictionary is emptied on every call, so clones are looked up only among those made
		// during this call.
		m_materialDictionary.Clear();
		Material material;
		UIAtlas multipleUIAtlas;

		// UIのルートレイヤーに設定されていない場合は
		// SsアニメーションのみRenderQueueを変更する処理を入れます
		bool ssOnlyRenderQueueFlag = false;
		// Ss animations off the GUI layer get their own queue even when the special flag is off,
		// using the offset m_specialRenderQueue (0 by default); every other case needs the flag.
		if(m_type == PartsType.SsAnim && m_isSpecialRenderQueue == false && gameObject.layer != LayerMask.NameToLayer("GUI"))
		{
			ssOnlyRenderQueueFlag = true;
		}
		
		if(!m_isSpecialRenderQueue && !ssOnlyRenderQueueFlag)
		{
			return;
		}
		
		// Refreshes the base queue, since the layer or panel may have changed since Awake.
		GetTargetRenderQueue();
		
		switch(m_type)
		{
		case PartsType.SsAnim:
			if(m_ssSprite == null)
			{
				break;
			}
			if(m_ssSprite._materials == null)
			{
				break;
			}
			
			// マテリアルの複製合成
			foreach(SsImageFile imageFile in m_ssSprite.Animation.ImageList)
			{
				// Clones each source material once per name and raises its queue; e.g. panel start
				// 3000 plus offset 50 gives 3050.
				foreach(Material parentMaterial in imageFile.materials)
				{
					if(parentMaterial == null)
					{
						continue;
					}
					
					// 辞書にすでにマテリアルがあったら、処理を飛ばす
					if(m_materialDictionary.ContainsKey(parentMaterial.name))
					{
						continue;
					}
					
					material = new Material(parentMaterial);
					material.renderQueue = m_targetRenderQueue + m_specialRenderQueue;
					
					// リストにマテリアルを追加する
					m_materialDictionary.Add(parentMaterial.name, material);
				}
			}
			
			// Starts at index 1, so part 0 is never redirected. Each other part gets the clone
			// matching its material name, if there is one, plus a callback that looks clones up by
			// name.
			for(int i = 1; i < m_ssSprite.PartResList.Length; i++)
			{
				SsPart part = m_ssSprite.GetPart(i);
				if(part == null)
				{
					continue;
				}
				if(part.GetMaterial() == null)
				{
					continue;
				}
				Material overwriteMaterial;
				m_materialDictionary.TryGetValue(part.GetMaterial().name, out overwriteMaterial);
				if(overwriteMaterial != null)
				{
					part.ChangeMaterial(overwriteMaterial);
				}
				part.GetRenderQueueMaterial = GetRenderQueueMaterial;
			}
			
			break;
		
		case PartsType.Sprite:
			if(m_uiSprite == null)
			{
				break;
			}
			
			// 元々のアトラスを保存しておく
			m_originalAtlas = m_uiSprite.atlas;
			
			// 複製したアトラスを作成する
			multipleUIAtlas = GameObject.Instantiate(m_uiSprite.atlas) as UIAtlas;
			// The current atlas was recorded as original before this clone replaces it. The clone
			// gets its own material, so raising its queue leaves the shared atlas and every sprite
			// still using it unchanged.
			m_multipleAtlas = multipleUIAtlas.gameObject;
			multipleUIAtlas.transform.parent = m_multipleAtlasParent.transform; // 親を設定
			multipleUIAtlas.name = name + "RenderQueue"; // 名前
			
			// マテリアルの複製
			if(!m_materialDictionary.ContainsKey(m_uiSprite.atlas.spriteMaterial.name))
			{
				// The dictionary was cleared above and this branch adds nothing to it, so a fresh
				// copy is made on each call.
				material = new Material(m_uiSprite.atlas.spriteMaterial);
			}
			else
			{
				m_materialDictionary.TryGetValue(m_uiSprite.atlas.spriteMaterial.name, out material);
			}
			
			material.renderQueue = m_targetRenderQueue + m_specialRenderQueue;
			multipleUIAtlas.spriteMaterial = material; // 複製したマテリアルを登録
			m_uiSprite.atlas = multipleUIAtlas; // 親にアトラスを登録する
			
			break;
			
		case PartsType.Button:
			if(m_button == null)
			{
				break;
			}
			if(m_button.Sprite == null)
			{
				break;
			}
			
			// 元々のアトラスを保存しておく
			m_originalAtlas = m_button.Sprite.atlas;
			
			// 複製したアトラスを作成する
			multipleUIAtlas = GameObject.Instantiate(m_button.Sprite.atlas) as UIAtlas;
			// Same steps as the sprite branch, applied to the button's Sprite.
			m_multipleAtlas = multipleUIAtlas.gameObject;
			multipleUIAtlas.transform.parent = m_multipleAtlasParent.transform; // 親を設定
			multipleUIAtlas.name = name + "RenderQueue"; // 名前
			
			// マテリアルの複製
			if(!m_materialDictionary.ContainsKey(m_button.Sprite.atlas.spriteMaterial.name))
			{
				material = new Material(m_button.Sprite.atlas.spriteMaterial);
			}
			else
			{
				m_materialDictionary.TryGetValue(m_button.Sprite.atlas.spriteMaterial.name, out material);
			}
			
			material.renderQueue = m_targetRenderQueue + m_specialRenderQueue;
			multipleUIAtlas.spriteMaterial = material; // 複製したマテリアルを登録
			m_button.Sprite.atlas = multipleUIAtlas; // 親にアトラスを登録する
			
			break;
			
		case PartsType.Label:
			if(m_label == null)
			{
				break;
			}

			// Labels need no atlas clone; the label's material is replaced directly by a copy with
			// the raised queue.
			if(!m_materialDictionary.ContainsKey(m_label.Label.material.name))
			{
				material = new Material(m_label.Label.material);
			}
			else
			{
				m_materialDictionary.TryGetValue(m_label.Label.material.name, out material);
			}
			
			material.renderQueue = m_targetRenderQueue + m_specialRenderQueue;
			m_label.Label.material = material;
			
			break;
		}
	}
	
	// アトラスの状態を更新する
	public void UpdateAtlasState()
	{
		// Only with the special flag on does the atlas now on the sprite or button become the one
		// RestoreOriginalAtlas restores.
		if(!m_isSpecialRenderQueue)
		{
			return;
		}
		
		switch(m_type)
		{
		case PartsType.Sprite:
			if(m_uiSprite == null)
			{
				return;
			}
			// 元々のアトラスを保存しておく
			m_originalAtlas = m_uiSprite.atlas;
			break;
			
		case PartsType.Button:
			if(m_button == null)
			{
				return;
			}
			if(m_button.Sprite == null)
			{
				return;
			}
			// 元々のアトラスを保存しておく
			m_originalAtlas = m_button.Sprite.atlas;
			break;
		}
	}
	
	// ssアニメーションを開始する
	public void SsAnimStartUp(bool isEnable)
	{
		if(m_type != PartsType.SsAnim)
		{
			return;
		}
		
		if(m_ssSprite == null)
		{
			return;
		}
		
		// Rewinds to frame 0 over the full range, limits playback to one loop and pauses; isEnable
		// only toggles the renderer, so false hides the paused animation.
		m_ssSprite._startAnimeFrame = 0;
		m_ssSprite._endAnimeFrame = m_ssSprite._animation.EndFrame;
		m_ssSprite._animeFrame = 0;
		m_ssSprite.PlayCount = 1;
		m_ssSprite.Pause();
		m_ssSprite.GetComponent<Renderer>().enabled = isEnable;
	}
	
	public Vector2 GetPartsSize()
	{
		// Stays zero for None or when the needed component is missing.
		Vector2 partsSize = Vector2.zero;
		
		switch(m_type)
		{
		case PartsType.Sprite:
			if(m_uiSprite != null)
			{
				partsSize.x = m_uiSprite.width;
				partsSize.y = m_uiSprite.height;
			}
			break;

		case PartsType.Label:
			if(m_label != null)
			{
				partsSize.x = m_label.Label.width;
				partsSize.y = m_label.Label.height;
			}
			break;
			
		case PartsType.Button:
			if(m_button != null)
			{
				// The button size comes from a UISprite on the button object itself; without one
				// the result stays zero.
				UISprite sprite = m_button.gameObject.GetComponent<UISprite>();
				if(sprite != null)
				{
					partsSize.x = sprite.width;
					partsSize.y = sprite.height;
				}
			}
			break;
			
		case PartsType.SsAnim:
			if(m_ssSprite != null)
			{
				m_ssSprite.updateBoundingBox(); // そのままだとZ軸方向の値も取得するので、updateBoudingBoxで更新
				// Renderer bounds are in world space, so dividing by lossyScale gives local size;
				// e.g. a bounds width of 200 at scale 2 gives 100.
				partsSize.x = m_ssSprite.GetComponent<Renderer>().bounds.size.x / transform.lossyScale.x;
				partsSize.y = m_ssSprite.GetComponent<Renderer>().bounds.size.y / transform.lossyScale.y;
			}
			break;
		}
		
		return partsSize;
	}
	
	//----------------------------------------
	// Private define
	//---------------------------------------- 
	// 元のアトラスに戻す
	private void RestoreOriginalAtlas()
	{
		// Nothing has been saved yet, so the current atlas stays.
		if(m_originalAtlas == null)
		{
			return;
		}
		
		switch(m_type)
		{
		case PartsType.Sprite:
			m_uiSprite.atlas = m_originalAtlas;
			break;
		
		case PartsType.Button:
			// The button atlas is restored on a UISprite found on the button object itself.
			UISprite sprite = m_button.gameObject.GetComponent<UISprite>();
			if(sprite != null)
			{
				sprite.atlas = m_originalAtlas;
			}
			break;
		}
	}
	
	// 描画順の取得
	private void GetTargetRenderQueue()
	{
		// m_targetRenderQueue stays unchanged when any step of the lookup fails.
		if(Manager != null)
		{
			GameObject panelObject = Manager.GetPanel(Manager.IdToLayer(gameObject.layer));
			if(panelObject != null)
			{
				UIPanel panel = panelObject.GetComponent<UIPanel>();
				if(panel != null)
				{
					m_targetRenderQueue = panel.startingRenderQueue;
				}
			}
		}
	}
	
	private Material GetRenderQueueMaterial(string matName)
	{
		Material material;
		// An unknown name yields null.
		m_materialDictionary.TryGetValue(matName, out material);
		return material;
	}

	//----------------------------------------
	// 列挙型の宣言
	//---------------------------------------- 
	public enum PartsType
	{
		/// <summary>
		/// None means the type is not yet known; UpdatePartsParam replaces it based on the attached
		/// components.
		/// </summary>
		None,            // なし
		Sprite,          // スプライト
		Button,          // ボタン
		Label,           // テキストラベル
		SsAnim,          // ssアニメーション
	}
}
