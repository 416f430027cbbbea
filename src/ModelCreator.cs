using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Registers itself with Toolbox.Set at the end of Start, after the loaders and caches exist, so
/// the instance handed out by the toolbox is already usable.
/// </summary>
public class ModelCreator : IToolboxSingleton
{
	/// <summary>
	/// Transform paths from a character body's root to the head bone and to the left and right
	/// weapon bones; FindChild on these paths must match the body prefab hierarchy.
	/// </summary>
	public const string MODEL_HEAD_ROOT = "reference/root/spine/head";
	public const string MODEL_WEAPONL_ROOT = "reference/root/spine/l_arm/l_forearm/l_hand/l_weapon";
	public const string MODEL_WEAPONR_ROOT = "reference/root/spine/r_arm/r_forearm/r_hand/r_weapon";
	/// <summary>
	/// Path pieces concatenated into local resource paths, e.g. resourceRoot + resourceCharaHead +
	/// resourcePrefab + "/" + headNo for a head prefab; they only matter when the matching asset
	/// bundle flag is off.
	/// </summary>
	private const string resourceRoot = "SummonDesign/Tgs";
	private const string resourceProtoRoot = "SummonDesign/proto";
	private const string resourceCharaHead = "/Character";
	private const string resourceCharaBody = "/Costume";
	private const string resourcePrefab = "/Prefab";
	private const string resourceUnitTexPrefix = "/Models";
	private const string resourceUnitTexSuffix = "/Materials";
	private const string resourceUnit = "/Unit";
	private const string resourceUnitL = "/Uni_l";
	private const string resourceUnitSM = "/Uni_sm";
	private const string resourceItem = "/Item";
	private const string resourceWeapon = "/Weapon";
	private const string resourceCastle = "/Castle";
	private const string resourceAnimation = "/Animation";
	private const string resourceEffect = "/Effect";
	private const string resourceProtoStage = "/Stage/Prefabs";
	/// <summary>
	/// Building blocks of character ids and clip names: GetCharaId joins headPrefix, a gender
	/// prefix and an age code, and every head clip name is the body clip name plus headSuffix.
	/// </summary>
	private const string genderFPrefix = "f_";
	private const string genderMPrefix = "m_";
	private const string headPrefix = "cha_";
	private const string bodyPrefix = "cos_";
	private const string headSuffix = "_h";
	/// <summary>
	/// Appended to the end of asset names: texturePrefix to texture names and modelPrefix to model
	/// child object names such as headNo + modelPrefix.
	/// </summary>
	public const string texturePrefix = "_tex";
	public const string modelPrefix = "_mdl";
	/// <summary>
	/// Clip names shared by every weapon type; AddCharaAnimtion and GetBattleCommonBundleNames join
	/// them to the weaponless prefix.
	/// </summary>
	private const string CommonAnimeNameCreate = "create";
	private const string CommonAnimeNameOpen = "open";

	/// <summary>
	/// Loaded clips keyed by clip name, one dictionary per asset kind, so the same AnimationClip
	/// object is added to every Animation that asks for that name. Allocated in Start.
	/// </summary>
	private Dictionary<string, AnimationClip> bodyAnimCache = null;
	private Dictionary<string, AnimationClip> headAnimCache = null;
	private Dictionary<string, AnimationClip> unitAnimCache = null;
	private Dictionary<string, AnimationClip> castleAnimCache = null;
	private Dictionary<string, AnimationClip> pandoraAnimCache = null;
	
	/// <summary>
	/// Head main texture keyed by headNo + "_1" + texturePrefix, filled the first time a head comes
	/// from a bundle and handed to later head loads instead of the bundle name.
	/// </summary>
	private Dictionary<string, Texture> headTexCache = null;
	
	//ユニットのテクスチャをキャッシュする為,スマートサイズ用に作ったDictionary
	private Dictionary<string, Texture2D> unitTexDict = null;

	/// <summary>
	/// Pools of item box, heart machine and heart objects keyed by an integer id; created lazily on
	/// the first bundle load and holding objects left inactive between uses.
	/// </summary>
	private Dictionary<int, GameObject> itemBoxObjCache = null;
	private Dictionary<int,GameObject> hMachineObjCache = null;
	private Dictionary<int,GameObject> heartObjCache = null;

	/// <summary>資産アンロード中.</summary>
	private bool m_isUnloading = false;

	/// <summary>
	/// Both loaders are components added to this object in Start and stay null until then.
	/// </summary>
	private LocalResourceLoader loader;
	private AssetBundleObjLoader ABLoader;
	
	/// <summary>
	/// Read by ChangeToAlwaysAnimation; while false that method leaves culling untouched.
	/// </summary>
	private bool isAlwaysAnimate = true;

	/// <summary>
	/// Per-asset-kind switches: true loads through ABLoader by bundle name, false loads from the
	/// local SummonDesign resource paths. All start true and nothing in this class changes them.
	/// </summary>
	private bool fAssetBundleCharaEnabled = true;
	private bool fAssetBundleWeaponEnabled = true;
	private bool fAssetBundleUnitEnabled = true;
	private bool fAssetBundleAnimataionEnabled = true;
	private bool fAssetBundleEffectEnabled = true;
	private bool fAssetBundleCastleEnabled = true;
	private bool fAssetBundleItemEnabled = true;
	private bool fAssetBundlePandoraEnabled = true;
	private bool fAssetBundleStageEnabled = true;
	
	/// <summary>
	/// Maps each AgeType to the three-character code that ends a character id. GetCharaAge searches
	/// it by value, so each code must stay unique.
	/// </summary>
	static private readonly Dictionary<AgeType, string> AgeModelIdDictionary = new Dictionary<AgeType, string>()
	{
		{AgeType.Past, "002"},
		{AgeType.Present, "001"},
		{AgeType.Future, "003"},
	};
	
	/// <summary>
	/// Returns the LocalResourceLoader added in Start, or null before Start has run.
	/// </summary>
	public LocalResourceLoader GetLoader() {
		if (loader != null) {
			return loader;
		}
		return null;
	}
	/// <summary>
	/// Returns the AssetBundleObjLoader added in Start, or null before Start has run.
	/// </summary>
	public AssetBundleObjLoader GetAssetBundleLoader() {
		if (ABLoader != null) {
			return ABLoader;
		}
		return null;
	}

	/// <summary>
	/// An existing loader component only triggers a warning; a second one is still added, and the
	/// newly added component is the one stored and used.
	/// </summary>
	private void Start ()
	{
		if(this.gameObject.GetComponent<LocalResourceLoader>()!=null){
			Console.LogWarning("Component LocalResourceLoader Warning !!");
		}
		if(this.gameObject.GetComponent<AssetBundleObjLoader>()!=null){
			Console.LogWarning("Component AssetBundleObjLoader Warning !!");
		}
		
		loader = gameObject.AddComponent<LocalResourceLoader>();
		ABLoader = gameObject.AddComponent<AssetBundleObjLoader>();
		bodyAnimCache = new Dictionary<string, AnimationClip>();
		headAnimCache = new Dictionary<string, AnimationClip>();
		unitAnimCache = new Dictionary<string, AnimationClip>();
		castleAnimCache = new Dictionary<string, AnimationClip>();
		pandoraAnimCache = new Dictionary<string, AnimationClip>();
		unitTexDict = new Dictionary<string, Texture2D>();
		headTexCache = new Dictionary<string, Texture>();

		// Registration comes last so the instance is published only once the loaders and caches
		// are in place.
		Toolbox.Set(this);
	}


	/// <summary>
	/// 資産のアンロード開始.
	/// </summary>
	public void Unload()
	{
		// The flag is set before the coroutine starts and cleared only after the unload completes,
		// so IsUnloading reports true for the whole asynchronous unload.
		m_isUnloading = true;
		StartCoroutine(UnloadRoutine());
	}

	/// <summary>資産のアンロード中か.</summary>
	public bool IsUnloading()
	{
		return m_isUnloading;
	}

	/// <summary>資産のアンロード.</summary>
	private IEnumerator UnloadRoutine()
	{
		// Yielding the AsyncOperation suspends the coroutine until Unity has finished unloading
		// unreferenced assets.
		var async = Resources.UnloadUnusedAssets();
		yield return async;

		m_isUnloading = false;
	}

	/// <summary>
	/// Uppercases the first character and keeps the rest, e.g. "sword" becomes "Sword"; used to
	/// turn an animation prefix into a folder name. An empty string makes Substring throw.
	/// </summary>
	public string GetFirstUpperWord(string modelId)
	{
		string HeadWord = modelId.Substring(0,1);
		string LeftWords  = modelId.Remove(0,1);

		return (HeadWord.ToUpper() + LeftWords);
	}
	
	/// <summary>
	/// Sets only the Animation on the model's own GameObject, not its children, to AlwaysAnimate so
	/// it keeps playing off screen; null models, models without Animation, or isAlwaysAnimate false
	/// leave everything as it is.
	/// </summary>
	public void ChangeToAlwaysAnimation(GameObject model)
	{
		if(model == null) return;
		if(!isAlwaysAnimate) return;
		
		Animation anim = model.GetComponent<Animation>();
		if(anim != null) anim.cullingType = AnimationCullingType.AlwaysAnimate;
	}
		
	/// <summary>
	/// Builds headPrefix + gender prefix + age code, e.g. Female and Present give "cha_f_001".
	/// Unknown genders log and fall back to the male prefix; ages outside Past to Length-1 log and
	/// become Past.
	/// </summary>
	public string GetCharaId(AgeType age,GenderType gender)
	{
		string uId = headPrefix;
		switch(gender)
		{
			default:
				Console.LogError("Illegal GenderType = " + gender);
				uId += genderMPrefix;
			break;
			case GenderType.Female:
				uId += genderFPrefix;
			break;
			case GenderType.Male:
				uId += genderMPrefix;
			break;
		}
		if(age < AgeType.Past || age >= AgeType.Length){
			Console.LogError("Illegal AgeType = " + age);
			age = AgeType.Past;
		}
		// The D3 specifier only pads numbers; with a string argument the table code is inserted
		// unchanged.
		uId += string.Format("{0:D3}", AgeModelIdDictionary[age]);

		return uId;
	}
	
	/// <summary>
	/// Resolves the gender from the costume id through ModelStaticData, then builds the id as
	/// above.
	/// </summary>
	public string GetCharaId(AgeType age, string costumeId)
	{
		GenderType gender = ModelStaticData.GetGenderType(costumeId);
		
		return GetCharaId(age, gender);
	}
	
	/// <summary>
	/// Uses the player's current age; if the player status is not loaded yet it logs and uses Past.
	/// The costume-id overload below does the same.
	/// </summary>
	public string GetCharaIdOfMyAge(GenderType gender)
	{
		if (StaticGameVarbs.PlayerUserStatus == null)
		{
			Console.LogError("StaticGameVarbs.PlayerUserStatus null");
			return GetCharaId(AgeType.Past, gender);
		}
		return GetCharaId(StaticGameVarbs.PlayerUserStatus.MyAge, gender);
	}
	
	public string GetCharaIdOfMyAge(string costumeId)
	{
		if (StaticGameVarbs.PlayerUserStatus == null)
		{
			Console.LogError("StaticGameVarbs.PlayerUserStatus null");
			return GetCharaId(AgeType.Past, costumeId);
		}
		return GetCharaId(StaticGameVarbs.PlayerUserStatus.MyAge, costumeId);
	}

	/// <summary>
	/// A non-zero EquipId is turned into a decimal string key, e.g. 1205 becomes "1205", and that
	/// character's ModelId is returned if UniqueCharacterList has it. Otherwise the player's age
	/// and the item's ModelId as costume decide. A null item logs and gets the male id.
	/// </summary>
	public string GetEquipCharaId(ItemData item)
	{
		if(item == null)
		{
			Console.LogError("item null");
			return GetCharaIdOfMyAge(GenderType.Male);
		}
		
		int equipId = item.EquipId;
		if(equipId != 0)
		{
			string charaId = string.Format("{0}", equipId);
			CharacterData chara = null;
			if(StaticGameVarbs.UniqueCharacterList.TryGetValue(charaId, out chara))
			{
				return chara.ModelId;
			}
		}
		return GetCharaIdOfMyAge(item.ModelId);
	}
	
	/// <summary>
	/// Reverses GetCharaId: the id must split on '_' into exactly three parts, and the third is
	/// matched against the age codes, so "cha_f_003" gives Future. Any other shape or unknown code
	/// logs and returns Past.
	/// </summary>
	public static AgeType GetCharaAge(string charaId)
	{
		string[] result = charaId.Split('_');
		if(result.Length != 3){
			Console.LogError("Illegal CharaId = " + charaId);
			return AgeType.Past;
		}

		AgeType age = AgeType.Past;
		try{
			// First throws InvalidOperationException when no code matches, and the catch turns
			// that into the Past fallback.
			KeyValuePair<AgeType, string> pair = AgeModelIdDictionary.First(pair2 => pair2.Value == result[2]);
			age = pair.Key;
		}
		catch(InvalidOperationException){
			Console.LogError("Illegal AgeType = " + result[2]);
			return AgeType.Past;
		}

		return age;
	}
	
	/// <summary>
	/// Returns the age code, using Past's code for any age not in the table such as AgeType.Length.
	/// </summary>
	public string GetAgeCharaNumber(AgeType age)
	{
		if(AgeModelIdDictionary.ContainsKey(age))
		{
			return AgeModelIdDictionary[age];
		}
		return AgeModelIdDictionary[AgeType.Past];
	}
	
	public string GetAgeCharaNumber (string charaId)
	{
		return GetAgeCharaNumber (GetCharaAge(charaId));
	}
	/// <summary>
	/// Single-player character: head and body with a shadow, the single-player controller set,
	/// always-animate culling, and a weapon with trail unless the weapon id resolves to
	/// WeaponType.None.
	/// </summary>
	public ModelBean CreateCharacter(string headNo, string bodyNo, string weaponId, string skillAnimName = "")
	{
		WeaponType type = ModelStaticData.GetWeaponType(weaponId);
		ModelBean model = CreateCharacterModel(type, headNo, bodyNo, true, skillAnimName);
		AddPlayerBasicComponent(model.Body);
		ChangeToAlwaysAnimation(model.Body);
		ChangeToAlwaysAnimation(model.Head);
		if(type != WeaponType.None) AttachWeapon(model, weaponId, true);
		
		return model;
	}
	
	/// <summary>
	/// The condition short-circuits left to right and assigns model and shadow as it goes. A
	/// missing dictionary, missing key, failed model clone or failed shadow clone falls back to
	/// CreateCharacter with the same arguments. On success the clone gets the cloned shadow, battle
	/// clips for its own gender and weapon type, and the single-player components; AttachWeapon is
	/// not called on this path.
	/// </summary>
	public ModelBean CreateCacheCharacter(int charaId, string headNo, string bodyNo, string weaponId, string skillAnimName = "")
	{
		ModelBean model = null;
		GameObject shadow = null;
		if(StaticGameVarbs.CharacterResourceDict == null ||
		    !StaticGameVarbs.CharacterResourceDict.ContainsKey(charaId) ||
		    (model = StaticGameVarbs.CharacterResourceDict[charaId].CloneCharaResource(headNo,bodyNo,weaponId)) == null ||
		    (shadow = StaticGameVarbs.CharacterResourceDict[charaId].CloneShadowResource()) == null
		   )
		{
			return CreateCharacter(headNo, bodyNo, weaponId, skillAnimName);
		}

		AddShadow(model.Body, shadow, true);
		AddCharaAnimtion(model.Head, model.Body, model.GenderType, model.WeaponType, skillAnimName);
		AddPlayerBasicComponent(model.Body);
		ChangeToAlwaysAnimation(model.Body);
		ChangeToAlwaysAnimation(model.Head);
		
		return model;
	}
	
	/// <summary>
	/// Same as CreateCharacter but with MultiPlayerController in place of SinglePlayerController.
	/// </summary>
	public ModelBean CreateMultiCharacter(string headNo, string bodyNo, string weaponId, string skillAnimName = "")
	{
		WeaponType type = ModelStaticData.GetWeaponType(weaponId);
		ModelBean model = CreateCharacterModel(type, headNo, bodyNo, true, skillAnimName);
		AddMultiPlayerBasicComponent(model.Body);
		ChangeToAlwaysAnimation(model.Body);
		ChangeToAlwaysAnimation(model.Head);
		if(type != WeaponType.None) AttachWeapon(model, weaponId, true);
		
		return model;
	}
	
	/// <summary>
	/// Cache-first variant of CreateMultiCharacter, with the same fallback chain as
	/// CreateCacheCharacter.
	/// </summary>
	public ModelBean CreateMultiCacheCharacter(int charaId, string headNo, string bodyNo, string weaponId, string skillAnimName = "")
	{
		ModelBean model = null;
		GameObject shadow = null;
		if(StaticGameVarbs.CharacterResourceDict == null ||
		    !StaticGameVarbs.CharacterResourceDict.ContainsKey(charaId) ||
		    (model = StaticGameVarbs.CharacterResourceDict[charaId].CloneCharaResource(headNo,bodyNo,weaponId)) == null ||
		    (shadow = StaticGameVarbs.CharacterResourceDict[charaId].CloneShadowResource()) == null
		   )
		{
			return CreateMultiCharacter(headNo, bodyNo, weaponId, skillAnimName);
		}

		AddShadow(model.Body, shadow, true);
		AddCharaAnimtion(model.Head, model.Body, model.GenderType, model.WeaponType, skillAnimName);
		AddMultiPlayerBasicComponent(model.Body);
		ChangeToAlwaysAnimation(model.Body);
		ChangeToAlwaysAnimation(model.Head);
		
		return model;
	}
	
	/// <summary>
	/// Display-only character: no shadow, only MotionEvent added, and the weapon gets no trail.
	/// idleType chooses which home idle clips are loaded when the weapon is none, and a null model
	/// is returned as is.
	/// </summary>
	public ModelBean CreateCharacterNonController(string headNo, string bodyNo, string weaponId, IdleAnimType idleType = IdleAnimType.None)
	{
		WeaponType type = ModelStaticData.GetWeaponType(weaponId);
		ModelBean model = CreateCharacterModel(type, headNo, bodyNo, false,string.Empty, idleType);
		if(model != null)
		{
			AddPlayer2DComponent(model.Body);
			ChangeToAlwaysAnimation(model.Body);
			ChangeToAlwaysAnimation(model.Head);
			if(type != WeaponType.None) AttachWeapon(model, weaponId, false);
		}
		return model;
	}
	
	/// <summary>
	/// Enemy variant of CreateCharacter using the single-player enemy controller set.
	/// </summary>
	public ModelBean CreateEnemy(string headNo, string bodyNo, string weaponId, BaseParameter.AIType aiType, string skillAnimName = "")
	{
		WeaponType type = ModelStaticData.GetWeaponType(weaponId);
		ModelBean model = CreateCharacterModel(type, headNo, bodyNo, true, skillAnimName);
		AddEnemyBasicComponent(model.Body, aiType);
		ChangeToAlwaysAnimation(model.Body);
		ChangeToAlwaysAnimation(model.Head);
		if(type != WeaponType.None) AttachWeapon(model, weaponId, true);
		
		return model;
	}
	
	/// <summary>
	/// Enemy variant using the multiplayer enemy controller set.
	/// </summary>
	public ModelBean CreateMultiEnemy(string headNo, string bodyNo, string weaponId, BaseParameter.AIType aiType, string skillAnimName = "")
	{
		WeaponType type = ModelStaticData.GetWeaponType(weaponId);
		ModelBean model = CreateCharacterModel(type, headNo, bodyNo, true, skillAnimName);
		AddMultiEnemyBasicComponent(model.Body, aiType);
		ChangeToAlwaysAnimation(model.Body);
		ChangeToAlwaysAnimation(model.Head);
		if(type != WeaponType.None) AttachWeapon(model, weaponId, true);
		
		return model;
	}
	
	/// <summary>
	/// Loads the head, then the body, adds clips, seats the head on the body's head bone and
	/// optionally adds a shadow. With bundles, the head texture is read from its headNo +
	/// modelPrefix child on first load and cached by texture name; later loads pass that Texture to
	/// the loader instead of a bundle name. If the body fails, the loaded head is destroyed and
	/// null returned, so callers get both parts or nothing.
	/// </summary>
	public ModelBean CreateCharacterModel(WeaponType wType, string headNo, string bodyNo, bool fShadow = true, string skillAnimName = "", IdleAnimType idleType = IdleAnimType.None)
	{
		GameObject head;
		if(fAssetBundleCharaEnabled)
		{
			// E.g. headNo "cha_m_001" gives bundle "cha_m_001_1" and cache key "cha_m_001_1_tex",
			// the same texture name GetCharacterHeadName reports.
			string bundleName = headNo + "_1";
			string texName = bundleName + texturePrefix;
			
			if(!headTexCache.ContainsKey(texName))
			{
				head = ABLoader.LoadBundleGameObjectWithTex(headNo, bundleName, Vector3.zero, Quaternion.identity);
				GameObject headModel = head.transform.FindChild(headNo + modelPrefix).gameObject;
				headTexCache[texName] = headModel.GetComponent<Renderer>().material.mainTexture;
			}
			else
			{
				head = ABLoader.LoadBundleGameObjectWithTex(headNo, headTexCache[texName], Vector3.zero, Quaternion.identity);
			}
		}
		else
		{
			string ufilePath = resourceRoot + resourceCharaHead + resourcePrefab + "/" + headNo;
			head = loader.LoadObject(ufilePath, headNo, Vector3.zero, Quaternion.identity) as GameObject;
		}
		// A failed head load returns here before any body is loaded.
		if(head == null) return null;
		head.name = headNo;
		
		GameObject body;
		if(fAssetBundleCharaEnabled)
		{
			string bundleName = bodyNo + "_1";
			body = ABLoader.LoadBundleGameObjectWithTex(bodyNo, bundleName, Vector3.zero, Quaternion.identity);
		}
		else
		{
			string ufilePath = resourceRoot + resourceCharaBody + resourcePrefab + "/" + bodyNo;
		    body = loader.LoadObject(ufilePath, bodyNo, Vector3.zero, Quaternion.identity) as GameObject;
		}
		if(body == null && head != null) {
			UnityEngine.Object.Destroy(head);
		}
		if(body == null) return null;
		body.name = bodyNo;
		
		// Gender comes from the head id, not the body.
		GenderType gender = ModelStaticData.GetGenderType(headNo);
		// Clips are added while head and body are still separate objects; the head is parented
		// afterwards.
		AddCharaAnimtion(head, body, gender, wType, skillAnimName, idleType);

		Transform tHead = body.transform.FindChild(MODEL_HEAD_ROOT);
		// Assigning transform.parent keeps the world position, so localPosition is reset right
		// after to put the head exactly on the bone.
		head.transform.parent = tHead;
		head.transform.localPosition = Vector3.zero;
		
		if(fShadow)
		{
			AddShadow(body,true);
		}
		ModelBean model = new ModelBean(gender, wType, head, body, idleType);
		return model;
	}
	
	/// <summary>
	/// Creates a new shadow and hands it to the overload below; scale is a percentage, so 100 gives
	/// originScale 1 and 150 gives 1.5.
	/// </summary>
	public void AddShadow(GameObject model, bool adjust, int scale = 100)
	{
		GameObject shadow = CreateShadow ();
		AddShadow (model, shadow, adjust, scale);
	}
	
	/// <summary>
	/// Vector3 overload: the scale goes to vecOriginScale unchanged, which CreateItemBoxModel and
	/// CreatePandoraBoxModel use for non-uniform shadows.
	/// </summary>
	public void AddShadow(GameObject model, bool adjust, Vector3 scale)
	{
		GameObject shadow = CreateShadow ();
		AddShadow (model, shadow, adjust, scale);
	}
	
	/// <summary>
	/// A null shadow, from a failed load or clone, is ignored and no controller is added.
	/// </summary>
	public void AddShadow(GameObject model, GameObject shadow, bool adjust, int scale = 100)
	{
		if(shadow != null)
		{
			ShadowController sc = SetShadowController(model, shadow, adjust);
			// Dividing by 100f keeps the fraction; integer division would turn 150 into 1.
			sc.originScale = scale / 100f;
		}
	}
	
	public void AddShadow(GameObject model, GameObject shadow, bool adjust, Vector3 scale)
	{
		if(shadow != null)
		{
			ShadowController sc = SetShadowController(model, shadow, adjust);
			sc.vecOriginScale = scale;
		}
	}
	
	/// <summary>
	/// Loads a fresh object named "shadow" from a bundle or the Item prefab folder; the result may
	/// be null.
	/// </summary>
	public GameObject CreateShadow()
	{
		GameObject shadow;
		
		if(fAssetBundleCharaEnabled)
		{
			shadow = ABLoader.LoadBundleObject("shadow", Vector3.zero, Quaternion.identity) as GameObject;
		}
		else
		{
			string ufilePath = resourceRoot + resourceItem + resourcePrefab + "/" + "shadow";
			
			shadow = loader.LoadObject(ufilePath, "shadow", Vector3.zero, Quaternion.identity) as GameObject;
		}
		return shadow;
	}
	
	/// <summary>
	/// Adds a ShadowController, parents the shadow to the model and targets the model's "pos_sha"
	/// descendant if one exists, otherwise "reference/root". The shadow is first moved to the
	/// model's position; with adjust its local position is then zeroed before parenting, and since
	/// setting transform.parent keeps world position, that order decides where the shadow ends up.
	/// </summary>
	public ShadowController SetShadowController(GameObject model, GameObject shadow, bool adjust)
	{
		ShadowController shadowCtrl = shadow.AddComponent<ShadowController>();
		shadow.transform.position = model.transform.position;
		if(adjust) shadow.transform.localPosition = new Vector3(0f, 0f, 0f);
		shadow.transform.parent = model.transform;
		GameObject posShadow = Utility.FindGameObjectInChildren (model, "pos_sha");
		if(posShadow == null) {
			shadowCtrl.target = model.transform.FindChild("reference/root");
		} else {
			shadowCtrl.target = posShadow.transform;
		}

		return shadowCtrl;
	}
	/// <summary>
	/// True when any CharacterResourceDict entry holds a model whose head, body and right weapon
	/// names equal the given ids. Null entries and entries without a model are skipped, an entry
	/// without a right weapon never matches, and a null or empty dictionary gives false.
	/// </summary>
	public bool CheckCharacterCacheModelNone(string headNo, string bodyNo, string weaponId)
	{
		Dictionary<int,CharaResourceData> dic =  StaticGameVarbs.CharacterResourceDict;

		if(dic == null)
		{
			return false;
		}
		
		int count = dic.Count;
		
		if(count == 0)
		{
			return false;
		}
		
		// count was read from the same dictionary, so the loop visits every key once.
		int[] dicArray = dic.Keys.ToArray();

		for(int i = 0; i < count; i++)
		{
			if(dic[dicArray[i]] == null)
			{
				continue;
			}
			
			if(dic[dicArray[i]].Model == null)
			{
				continue;
			}

			if(dic[dicArray[i]].Model.Head.name == headNo && dic[dicArray[i]].Model.WeaponR != null && dic[dicArray[i]].Model.WeaponR.name == weaponId && dic[dicArray[i]].Model.Body.name == bodyNo)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the GUI preview model for charaId, creating or updating its CharacterResourceDict
	/// entry. A missing or null entry builds a new model. An existing entry is reused only when the
	/// head matches and either body and weapon type both match, or the body matches and a weapon is
	/// being added to or removed from a weaponless model. Any other change logs and returns null.
	/// Reused models are reactivated, put on the GUI layer, reparented when parent is given, and
	/// set playing AnimType.
	/// </summary>
	public CharaResourceData CreateCharacterCacheModelNoneAdd2D(int charaId, Transform parent, string headNo, string bodyNo, string weaponId,AnimationType AnimType = AnimationType.Idle,IdleAnimType a_idleType = IdleAnimType.None)
	{
		if(StaticGameVarbs.CharacterResourceDict == null)
		{
			StaticGameVarbs.CharacterResourceDict = new Dictionary<int, CharaResourceData>();
		}
		
		Dictionary<int, CharaResourceData> dic = StaticGameVarbs.CharacterResourceDict;
		
		if(dic.ContainsKey(charaId) == false || dic[charaId] == null)
		{
			// A new entry is built without controllers, moved to the GUI layer and given a
			// CharacterAnimationPlayer before the extra idle clips are added.
			CharaResourceData charaData = new CharaResourceData();

			charaData.Model = CreateCharacterNonController(headNo, bodyNo, weaponId,IdleAnimType.None);
			Utility.SetLayerRecursively(charaData.Model.Body, "GUI");
			charaData.CharaAnim = new CharacterAnimationPlayer(charaData.Model);

			GenderType gender = ModelStaticData.GetGenderType(charaData.Model.Head.name);
			// No key at all loads the three position idles. A key with a null value loads Ex idle
			// clips for both the weaponless set and the weapon's battle set, plus the position
			// idles when a_idleType is given.
			if(dic.ContainsKey(charaId) == false)
			{
				AddCharaAnimtion(charaData.Model.Head, charaData.Model.Body, gender, WeaponType.None, string.Empty,IdleAnimType.Pos1);
		 		AddCharaAnimtion(charaData.Model.Head, charaData.Model.Body, gender, WeaponType.None, string.Empty, IdleAnimType.Pos2);
	  			AddCharaAnimtion(charaData.Model.Head, charaData.Model.Body, gender, WeaponType.None, string.Empty, IdleAnimType.Pos3);
			}
			else
			{
				WeaponType tmp = ModelStaticData.GetWeaponType(weaponId);
				AddCharaAnimtion(charaData.Model.Head, charaData.Model.Body, gender, WeaponType.None, string.Empty, IdleAnimType.Ex);
				AddCharaAnimtion(charaData.Model.Head, charaData.Model.Body, gender, tmp , string.Empty, IdleAnimType.Ex);
				charaData.Model.IdleType = IdleAnimType.Ex;
				if(a_idleType != IdleAnimType.None)
				{
					AddCharaAnimtion(charaData.Model.Head, charaData.Model.Body, gender, WeaponType.None, string.Empty,IdleAnimType.Pos1);
			 		AddCharaAnimtion(charaData.Model.Head, charaData.Model.Body, gender, WeaponType.None, string.Empty, IdleAnimType.Pos2);
		  			AddCharaAnimtion(charaData.Model.Head, charaData.Model.Body, gender, WeaponType.None, string.Empty, IdleAnimType.Pos3);
					charaData.Model.IdleType = a_idleType;
				}
			}

			// This assignment overrides the IdleType values set in the branches above, so a new
			// entry always stores a_idleType.
			charaData.Model.IdleType = a_idleType;
			charaData.CharaAnim.Play(AnimType);
			dic[charaId] = charaData;

			//nullじゃない場合は親オブジェクトを設定する
			if(parent != null)
			{
				// worldPositionStays false keeps the model's local transform, so it sits relative
				// to the UI parent rather than at its old world position.
				charaData.Model.Body.transform.SetParent(parent, false);
			}
			
			return charaData;
		}
		else
		{
			//新しい装備の場合
			if(dic[charaId].Model.Head.name == headNo)
			{
				WeaponType tmpWeaponType = ModelStaticData.GetWeaponType(weaponId);
				// Same body and weapon type: only reactivate and reparent, loading idle clips for
				// a_idleType when ExIdle cannot be played yet.
				if(dic[charaId].Model.Body.name == bodyNo && dic[charaId].Model.WeaponType == tmpWeaponType)
				{
					//結果を返す前にプレビューがオフってたらオンにしとく
					dic[charaId].Model.Body.SetActive(true);
					Utility.SetLayerRecursively(dic[charaId].Model.Body, "GUI");
					
					//nullじゃない場合は親オブジェクトを設定する
					if(parent != null)
					{
						dic[charaId].Model.Body.transform.SetParent(parent, false);
					}
					
					//キャラはスキンに応じたアイドルモーションがまだ出来てないのでとりあえずEx使っときます
					if(dic[charaId].CharaAnim.AnimPlayCheck(AnimationType.ExIdle) == false)
					{
						GenderType gender = ModelStaticData.GetGenderType(dic[charaId].Model.Head.name);
						AddCharaAnimtion(dic[charaId].Model.Head, dic[charaId].Model.Body, gender, WeaponType.None, string.Empty,a_idleType);
						dic[charaId].Model.IdleType = a_idleType;
					}
					dic[charaId].CharaAnim.Play(AnimType);
					
					
					return dic[charaId];
				}
				//新しい武器の場合
				else if(dic[charaId].Model.Body.name == bodyNo && dic[charaId].Model.WeaponType != tmpWeaponType)
				{
					//現在武器を持っていない場合
					if(dic[charaId].Model.WeaponType == WeaponType.None)
					{
						//まだ武器が作られてない場合は作成する
						if(dic[charaId].Model.WeaponR == null)
						{
							// The weapon object is created once and kept; unequipping only hides
							// it, so a later equip finds WeaponR set and skips this block. After
							// creation the animation player is rebuilt from the updated model.
							AttachWeapon(dic[charaId].Model, weaponId, false);

							GenderType gender = ModelStaticData.GetGenderType(dic[charaId].Model.Head.name);
							dic[charaId].CharaAnim = new CharacterAnimationPlayer(dic[charaId].Model);
							AddCharaAnimtion(dic[charaId].Model.Head, dic[charaId].Model.Body, gender, WeaponType.None, string.Empty, IdleAnimType.Ex);
							AddCharaAnimtion(dic[charaId].Model.Head, dic[charaId].Model.Body, gender, tmpWeaponType , string.Empty, IdleAnimType.Ex);
							dic[charaId].Model.IdleType = IdleAnimType.Ex;
						}
						// Shows the weapon both when it was just created and when it already
						// existed hidden.
						dic[charaId].Model.SetWeaponActive(true);

						//結果を返す前にプレビューがオフってたらオンにしとく
						dic[charaId].Model.Body.SetActive(true);
						Utility.SetLayerRecursively(dic[charaId].Model.Body, "GUI");
						
						//nullじゃない場合は親オブジェクトを設定する
						if(parent != null)
						{
							dic[charaId].Model.Body.transform.SetParent(parent, false);
						}
						dic[charaId].CharaAnim.Play(AnimType);

						return dic[charaId];
					}
					//武器を外す場合
					else if(tmpWeaponType == WeaponType.None)
					{
						//結果を返す前にプレビューがオフってたらオンにしとく
						dic[charaId].Model.Body.SetActive(true);
						// Unequip hides the weapon instead of destroying it, then loads the
						// weaponless position idles.
						dic[charaId].Model.SetWeaponActive(false);

						GenderType gender = ModelStaticData.GetGenderType(dic[charaId].Model.Head.name);
						AddCharaAnimtion(dic[charaId].Model.Head, dic[charaId].Model.Body, gender, WeaponType.None, string.Empty, IdleAnimType.Pos1);
 						AddCharaAnimtion(dic[charaId].Model.Head, dic[charaId].Model.Body, gender, WeaponType.None, string.Empty, IdleAnimType.Pos2);
						AddCharaAnimtion(dic[charaId].Model.Head, dic[charaId].Model.Body, gender, WeaponType.None, string.Empty, IdleAnimType.Pos3);

						//来るとしたら1_1だからリズムではない
						dic[charaId].Model.IdleType = a_idleType;
						
						//nullじゃない場合は親オブジェクトを設定する
						if(parent != null)
						{
							dic[charaId].Model.Body.transform.SetParent(parent, false);
						}
						
						dic[charaId].CharaAnim.Play(AnimType);
						return dic[charaId];
					}
				}
			}
			// Reached for a head mismatch, a body mismatch, or a change between two weapon types
			// that are both not None.
			Console.LogErrorFormat("CreateCharacterCacheModelNoneAdd Error!! + charaId = {0} headNo = {1} bodyNo = {2} weaponId = {3} AnimType = {4} a_idleType = {5}",charaId,headNo,bodyNo,weaponId,AnimType,a_idleType);

			return null;
		}
	}
	
	/// <summary>
	/// Returns the shared GUI shadow for charaId, loading it from a bundle on first use and reusing
	/// it afterwards. charaId must already be a key of CharacterResourceDict, otherwise the indexer
	/// throws; a null entry gives null.
	/// </summary>
	public GameObject CreateShadowAdd2D(Transform parent, int charaId)
	{
		CharaResourceData data = StaticGameVarbs.CharacterResourceDict[charaId];
		
		if(data == null)
		{
			return null;
		}
		
		if (data.ShadowModel == null)
		{
			data.ShadowModel = GetAssetBundleLoader().LoadBundleObject("shadow", Vector3.zero, Quaternion.identity) as GameObject;
			
			Utility.SetLayerRecursively(data.ShadowModel, "GUI");
			
			//nullじゃない場合は親オブジェクトを設定する
			if (parent != null)
			{
				data.ShadowModel.transform.SetParent(parent, false);
			}
			
			//とりあえず影の制御
			Renderer[] rendererList = data.ShadowModel.GetComponents<Renderer>();
			
			// Only renderers on the shadow's root object get sortingOrder 0; GetComponents does
			// not look at children.
			if (rendererList != null)
			{
				for (int i = 0; i < rendererList.Length; i++)
				{
					if (rendererList[i] == null)
					{
						continue;
					}
					
					rendererList[i].sortingOrder = 0;
				}
			}
			return data.ShadowModel;
		}
		else
		{
			//nullじゃない場合は親オブジェクトを設定する
			if (parent != null)
			{
				data.ShadowModel.transform.SetParent(parent, false);
			}
			// A reused shadow may have been hidden, so it is reactivated; a newly loaded one is
			// returned as loaded.
			data.ShadowModel.SetActive(true);
		}
		
		return data.ShadowModel;
	}
	
	/// <summary>
	/// Loads a body prefab on its own and parents it to the current scene object; unlike
	/// CreateCharacterModel no head, clips or shadow are added.
	/// </summary>
	public GameObject CreateCostume(string modelId)
	{
		GameObject costume;
		if(fAssetBundleCharaEnabled)
		{
			string bundleName = modelId + "_1";
			costume = ABLoader.LoadBundleGameObjectWithTex(modelId, bundleName, Vector3.zero, Quaternion.identity);
		}
		else
		{
			string ufilePath = resourceRoot + resourceCharaBody + resourcePrefab + "/" + modelId;
			costume = loader.LoadObject(ufilePath, modelId, Vector3.zero, Quaternion.identity) as GameObject;
		}
		if(costume == null) return null;
		
		costume.transform.parent = Toolbox.Get<SceneManager>().CurrentSceneObject.transform;
		costume.name = modelId;
		return costume;
	}
	
	/// <summary>
	/// Non-bow weapons go under the right weapon bone. For a bow, AttachBow puts the arrow model
	/// under the right weapon bone as WeaponL and returns the left weapon bone, where the bow
	/// itself then goes as WeaponR. The trail is added only when a_isWeaponTrail is true.
	/// </summary>
	public void AttachWeapon(ModelBean model, string WeaponId, bool a_isWeaponTrail = false)
	{
		GameObject body = model.Body;
		WeaponType wType = ModelStaticData.GetWeaponType(WeaponId);
		GameObject rweapon;
		if(fAssetBundleWeaponEnabled)
		{
			rweapon = ABLoader.LoadBundleObject(WeaponId, Vector3.zero, Quaternion.identity) as GameObject;
			if(rweapon == null)Console.LogError("Not BundleNasme = " + WeaponId);
		}
		else
		{
			string ufilePath = resourceRoot + resourceWeapon + resourcePrefab + "/" + WeaponId;
			rweapon = loader.LoadObject(ufilePath, WeaponId, Vector3.zero, Quaternion.identity) as GameObject;
		}
		
		Transform bow = null;
		//右手発動の武器はこの後で右手に持つので実質何もしない
		if(wType == WeaponType.Bow)
		{
			bow = AttachBow(model,WeaponId);
			//途中で右手に所属が切り替わるので書き換えない
		}
		else
		{
	     	bow = body.transform.FindChild(MODEL_WEAPONR_ROOT);
			rweapon.transform.parent = bow;
			rweapon.transform.localPosition = Vector3.zero;
			rweapon.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
	     	model.WeaponR = rweapon;
		}

		// Runs after both branches; in the bow case this is the step that places the bow on the
		// left weapon bone.
		rweapon.transform.parent = bow;
		rweapon.transform.localPosition = Vector3.zero;
		rweapon.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
     	model.WeaponR = rweapon;
				
		if(a_isWeaponTrail)	SetWeaponTrail(rweapon, wType);
	}
	
	/// <summary>
	/// Only Hammer and Lance get a trail: a new empty GameObject carries a WeaponTrail initialised
	/// with the weapon transform and 7, and that object is destroyed if Initialize returns false.
	/// Other types return null.
	/// </summary>
	public WeaponTrail SetWeaponTrail(GameObject weapon, WeaponType type)
	{
		if(type == WeaponType.Hammer || type == WeaponType.Lance)
		{
			GameObject emptyObj = new GameObject();
			WeaponTrail weaponTrail = emptyObj.AddComponent<WeaponTrail>();
			if(!weaponTrail.Initialize(weapon.transform, 7, null))
			{
				UnityEngine.Object.Destroy(emptyObj);
			}
			return weaponTrail;
		}
		return null;
	}
	
	/// <summary>
	/// The arrow id is the bow id passed through GetChangeBowArrowPrefix; if the arrow fails to
	/// load, WeaponL stays unset but the left weapon bone is still returned.
	/// </summary>
	private Transform AttachBow(ModelBean model, string WeaponId)
	{
		GameObject body = model.Body;
		
     	Transform bow = body.transform.FindChild(MODEL_WEAPONL_ROOT);
		GameObject lweapon;
		if(fAssetBundleWeaponEnabled)
		{
     		WeaponId = ModelStaticData.GetChangeBowArrowPrefix(WeaponId);
			lweapon = ABLoader.LoadBundleObject(WeaponId, Vector3.zero, Quaternion.identity) as GameObject;
		}
		else
		{
			WeaponId = ModelStaticData.GetChangeBowArrowPrefix(WeaponId);
			string ufilePath = resourceRoot + resourceWeapon + resourcePrefab + "/" + WeaponId;
			lweapon = loader.LoadObject(ufilePath, WeaponId, Vector3.zero, Quaternion.identity) as GameObject;
		}
		if(lweapon != null)
		{
			Transform tweapon = body.transform.FindChild(MODEL_WEAPONR_ROOT);
			lweapon.transform.parent = tweapon;
			lweapon.transform.localPosition = Vector3.zero;
			lweapon.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
	     	model.WeaponL = lweapon;
		}
		return bow;
	}
	
	/// <summary>
	/// Loads a standalone weapon and parents it to the current scene object with zero local
	/// position and rotation.
	/// </summary>
	public GameObject CreateWeapon(string WeaponId)
	{
		GameObject weapon;
		if(fAssetBundleWeaponEnabled)
		{
			weapon = ABLoader.LoadBundleObject(WeaponId, Vector3.zero, Quaternion.identity) as GameObject;
		}
		else
		{
			string ufilePath = resourceRoot + resourceWeapon + resourcePrefab + "/" + WeaponId;
			weapon = loader.LoadObject(ufilePath, WeaponId, Vector3.zero, Quaternion.identity) as GameObject;
		}
		
		weapon.transform.parent = Toolbox.Get<SceneManager>().CurrentSceneObject.transform;
		weapon.transform.localPosition = Vector3.zero;
		weapon.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		return weapon;
	}
	
	/// <summary>
	/// Large units use one prefab per side and variant: unitNo + side suffix + variant suffix, with
	/// "_1" for the player and "_2" for enemies, and "_1" normal or "_2" ex. E.g. "U" as an enemy
	/// ex unit gives "U_2_2". Other sizes share the model "U_0_2" and take the side texture
	/// "U_0_2_2", so only the texture differs by side. Any side other than Enemys uses the player
	/// suffix.
	/// </summary>
	private GameObject CreateUnitModel(BattleSide side, UnitData.SIZE size, string unitNo, bool fExUnit)
	{
		GameObject unit;
		
		if(fAssetBundleUnitEnabled)
		{
			string bPrefix = "_1";
			
			switch(side)
			{
				default:
				case BattleSide.Player:
					bPrefix = "_1";
				break;
				case BattleSide.Enemys:
					bPrefix = "_2";
				break;
			}
			
			string exPrefix = "_1";
			if(fExUnit)
			{
				exPrefix = "_2";
			}
			string bundleName = unitNo;
			if(ModelStaticData.GetUnitSize(bundleName) == UnitData.SIZE.LAEGE)
			{
				//XセットはL用のを使う
				bundleName += bPrefix + exPrefix;
				
				unit = ABLoader.LoadBundleObject(bundleName, Vector3.zero, Quaternion.identity) as GameObject;
			}
			else
			{
				bundleName += "_0" + exPrefix;
				string texName = bundleName + bPrefix;
				unit = ABLoader.LoadBundleUnitObjectWithTex(bundleName, texName, Vector3.zero, Quaternion.identity);
			}
		}
		else
		{
			// Local path: large units come from the Uni_l folder, others from Uni_sm with a
			// separately loaded texture.
			const string filePath = resourceRoot + resourceUnit + resourceUnitL + resourcePrefab + "/";
			const string filePathSmart = resourceRoot + resourceUnit + resourceUnitSM + resourcePrefab + "/";
			string bPrefix = "_1";
			
			switch(side)
			{
				default:
				case BattleSide.Player:
					bPrefix = "_1";
				break;
				case BattleSide.Enemys:
					bPrefix = "_2";
				break;
			}
			
			string exPrefix = "_1";
			if(fExUnit)
			{
				exPrefix = "_2";
			}
			
			string modelId = unitNo;
			if(ModelStaticData.GetUnitSize(modelId) == UnitData.SIZE.LAEGE)
			{
				//XセットはL用のを使う
				modelId += bPrefix + exPrefix;
				Console.Log("CreateUnitModel: size.L ID " + modelId);
				unit = loader.LoadObject(filePath + modelId, modelId, Vector3.zero, Quaternion.identity) as GameObject;
			}
			else
			{
				modelId = InEffectAndExVariationMergeModelId(modelId,exPrefix);
				
				const string resourceUnitTexPrefixSM = resourceRoot + resourceUnit + resourceUnitSM + resourceUnitTexPrefix + "/";
				string ut = modelId + bPrefix; 
				unit = loader.LoadObject(filePathSmart + modelId, modelId, Vector3.zero, Quaternion.identity) as GameObject;

				//テクスチャの数だけユニットのロードがはしっていたのでテクスチャだけをキャッシュする
				string texPath = resourceUnitTexPrefixSM + modelId + resourceUnitTexSuffix + "/" + ut + texturePrefix;
				// Textures are cached in unitTexDict under ut, the model id plus side suffix, so
				// repeated units reuse one load; a null load is cached as well.
				Texture2D tex;
				if(unitTexDict.ContainsKey(ut))
				{
					tex = unitTexDict[ut];
				}
				else
				{
					tex = loader.LoadObject(texPath, ut, Vector3.zero, Quaternion.identity) as Texture2D;
					unitTexDict.Add(ut,tex);
				}
				// Only direct children whose names contain modelId get the texture; reading
				// material gives each renderer its own material instance.
				foreach (Transform trans in unit.transform)
				{
					if(trans.name.IndexOf(modelId) > -1)
					{
						GameObject modelChild = trans.gameObject;
						if(modelChild != null)
						{
							modelChild.GetComponent<Renderer>().material.mainTexture = tex;
						}
					}
				}
			}
		}
		return unit;
	}
	
	/// <summary>
	/// Appends "_0" and the variant suffix, e.g. ("U", "_1") gives "U_0_1", the same form the
	/// bundle path and GetUnitName build.
	/// </summary>
	public string InEffectAndExVariationMergeModelId(string modelId,string exPrefix)
	{
		modelId = modelId + "_0" + exPrefix;
		return modelId;
	}

	/// <summary>
	/// Battle unit: model, unit clips, MotionEvent and ChangeMaterialColor, always-animate culling
	/// and a shadow scaled by shadowScale percent. Returns null when the model fails to load.
	/// </summary>
	public GameObject CreateUnit(BattleSide side, string unitNo, bool fExUnit = false, int shadowScale = 100)
	{
		UnitData.SIZE size = ModelStaticData.GetUnitSize(unitNo);
		
		GameObject unit = CreateUnitModel(side, size, unitNo, fExUnit);
		if(unit == null) return null;
		
		AddUnitAnimation(unit, unitNo, size);
		AddUnitBasicComponent(unit);
		ChangeToAlwaysAnimation(unit);
		AddShadow(unit, false, shadowScale);
		return unit;
	}
	
	/// <summary>
	/// Same as CreateUnit but without a shadow.
	/// </summary>
	public GameObject CreateUnitNonController(BattleSide side, string unitNo, bool fExUnit)
	{
		UnitData.SIZE size = ModelStaticData.GetUnitSize(unitNo);
		
		GameObject unit = CreateUnitModel(side, size, unitNo, fExUnit);
		if(unit == null) return null;
		
		AddUnitAnimation(unit, unitNo, size);
		AddUnitBasicComponent(unit);
		ChangeToAlwaysAnimation(unit);
		return unit;
	}
	
	/// <summary>
	/// Clones a unit from the first entry whose UnitModel name equals unitNo, and takes a shadow
	/// from the first entry that yields one. If no entry matches, CreateUnit builds the unit from
	/// scratch; a null dictionary goes straight to CreateUnit.
	/// </summary>
	public GameObject CreateCacheUnit(BattleSide side, string unitNo, bool fExUnit , int shadowScale = 100)
	{
		//キャラクター一覧にないと作らないオブジェはここに通さない。きっと落ちるぞ
		//後はあくまで BattleSceneUnitView用です。
		if(StaticGameVarbs.CharacterResourceDict == null)
		{
			return CreateUnit(side, unitNo, fExUnit, shadowScale);
		}
		
		GameObject unit = null;
		GameObject shadow = null;
		int[] keys = StaticGameVarbs.CharacterResourceDict.Keys.ToArray();
		for(int i = 0; i < keys.Length; i++)
		{
			if(shadow == null)
			{
				// Only the first successful clone is kept; later entries are not asked for a
				// shadow again.
				shadow = StaticGameVarbs.CharacterResourceDict[keys[i]].CloneShadowResource();
			}
				
			if(StaticGameVarbs.CharacterResourceDict[keys[i]].UnitModel == null)
			{
				continue;
			}
			
			if(unitNo == StaticGameVarbs.CharacterResourceDict[keys[i]].UnitModel.name)
			{
				unit = StaticGameVarbs.CharacterResourceDict[keys[i]].CloneUnitResource(side, fExUnit);
				break;
			}
		}
		UnitData.SIZE size = ModelStaticData.GetUnitSize(unitNo);
		//ユニットがキャッシュになくたってまだ殺されたくないから作るよ！
		if(unit == null)
		{
			// CreateUnit makes its own shadow, so the cloned one is destroyed before falling back.
			UnityEngine.Object.Destroy(shadow);
			return CreateUnit(side, unitNo, fExUnit, shadowScale);
		}
		
		AddUnitAnimation(unit, unitNo, size);
		AddUnitBasicComponent(unit);
		ChangeToAlwaysAnimation(unit);
		AddShadow(unit, shadow, false, shadowScale);

		return unit;
	}
	
	//キャッシュがあるかだけ判定したい
	public bool CheckCacheUnit(int charaId, string unitNo)
	{
		//キャラクター一覧にないと作らないオブジェはここに通さない。きっと落ちるぞ
		//後はあくまで BattleSceneUnitView用です。
		CharaResourceData data = StaticGameVarbs.CharacterResourceDict[charaId];
		
		// charaId must be a key of CharacterResourceDict or the indexer above throws. The result
		// is true only when the entry has a model with a head and a unit model named unitNo.
		if(data == null ||
		   data.Model == null ||
		   data.Model.Head == null ||
		   data.UnitModel == null)
		{
			return false;
		}

		if(data.UnitModel.name == unitNo)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the GUI preview unit for charaId: it is built on first use, reused when its name
	/// equals unitNo, and otherwise the old one is destroyed and the new unit built. charaId must
	/// be a key of CharacterResourceDict; a null entry gives null. Built units are renamed to
	/// unitNo so the name check matches next time, put on the GUI layer and given a new
	/// UnitAnimationPlayer; large units also get particle order 0 through ParticleSortingLayer.
	/// </summary>
	public GameObject CreateCacheUnitAdd2D(Transform parent, int charaId, BattleSide side, string unitNo, bool fExUnit = false, int shadowScale = 100)
	{
		//キャラクター一覧にないと作らないオブジェはここに通さない。きっと落ちるぞ
		//後はあくまで BattleSceneUnitView用です。
		CharaResourceData data = StaticGameVarbs.CharacterResourceDict[charaId];
		
		if(data == null)
		{
			return null;
		}
		
		if(data.UnitModel == null)
		{
			data.UnitModel = CreateUnit(side, unitNo, fExUnit, shadowScale);
			
			UnitData.SIZE size = ModelStaticData.GetUnitSize(unitNo);
			data.UnitModel.name = unitNo;
			
			data.UnitModel.SetActive(true);
			
			if(size == UnitData.SIZE.LAEGE)
			{
				ParticleSortingLayer psl =  null;
				psl = Utility.SetComponent<ParticleSortingLayer>(data.UnitModel);
				psl.SetOrderInLayer(0);
			}
			
			Utility.SetLayerRecursively(data.UnitModel, "GUI");

			data.UnitAnim = new UnitAnimationPlayer(data.UnitModel, size , unitNo);
			data.UnitAnim.Play(AnimationType.Idle);
				
			//nullじゃない場合は親オブジェクトを設定する
			if(parent != null)
			{
				data.UnitModel.transform.SetParent(parent, false);
			}
			
			data.UnitAnim.Play(AnimationType.Idle);

			return data.UnitModel;
		}
		else if(data.UnitModel.name == unitNo)
		{
			data.UnitModel.SetActive(true);

			//nullじゃない場合は親オブジェクトを設定する
			if(parent != null)
			{
				data.UnitModel.transform.SetParent(parent, false);
			}
			
			UnitData.SIZE size = ModelStaticData.GetUnitSize(unitNo);
			
			if(size == UnitData.SIZE.LAEGE)
			{
				ParticleSortingLayer psl =  null;
				Utility.ComponentNullCheck<ParticleSortingLayer>(data.UnitModel, out psl);
				psl.SetOrderInLayer(0);
			}
			
			//ユニットはアニメーションのプレディクションで初期化だけしても常にアイドルが再生されない可能性が有るので
			data.UnitAnim.Play(AnimationType.Idle);

			return data.UnitModel;
		}
		else
		{
			//新しいユニットだった場合は古いのをロストしてから作りなおし
			UnityEngine.Object.Destroy(data.UnitModel);

			data.UnitModel = CreateUnit(side, unitNo, fExUnit, shadowScale);

			UnitData.SIZE size = ModelStaticData.GetUnitSize(unitNo);
			data.UnitModel.name = unitNo;
			
			data.UnitModel.SetActive(true);
			if(size == UnitData.SIZE.LAEGE)
			{
				ParticleSortingLayer psl =  null;
				psl = Utility.SetComponent<ParticleSortingLayer>(data.UnitModel);
				psl.SetOrderInLayer(0);
			}
			
			Utility.SetLayerRecursively(data.UnitModel, "GUI");
			data.UnitAnim = new UnitAnimationPlayer(data.UnitModel, size , unitNo);
			data.UnitAnim.Play(AnimationType.Idle);

			//nullじゃない場合は親オブジェクトを設定する
			if(parent != null)
			{
				data.UnitModel.transform.SetParent(parent, false);
			}
			
			return data.UnitModel;
		}
	}
	
	/// <summary>
	/// Player-side, non-ex shortcut for the overload above.
	/// </summary>
	public GameObject CreateCacheUnitAdd2D(Transform parent, int charaId, string unitNo, int shadowScale = 100)
	{
		return CreateCacheUnitAdd2D(parent, charaId, BattleSide.Player, unitNo, false, shadowScale);
	}

	/// <summary>
	/// Each helper below adds a component only when none of that type is present, so calling it
	/// again on a reused model adds no duplicates.
	/// </summary>
	public void AddPlayerBasicComponent(GameObject player)
	{
		if(player.GetComponent<SinglePlayerInput>() == null) player.AddComponent<SinglePlayerInput>();
		if(player.GetComponent<SinglePlayerController>() == null) player.AddComponent<SinglePlayerController>();
		if(player.GetComponent<MotionEvent>() == null) player.AddComponent<MotionEvent>();
		if(player.GetComponent<ChangeMaterialColor>() == null) player.AddComponent<ChangeMaterialColor>();
	}
	
	public void AddMultiPlayerBasicComponent(GameObject player)
	{
		if(player.GetComponent<SinglePlayerInput>() == null) player.AddComponent<SinglePlayerInput>();
		if(player.GetComponent<MultiPlayerController>() == null) player.AddComponent<MultiPlayerController>();
		if(player.GetComponent<MotionEvent>() == null) player.AddComponent<MotionEvent>();
		if(player.GetComponent<ChangeMaterialColor>() == null) player.AddComponent<ChangeMaterialColor>();
	}
	
	public void AddPlayer2DComponent(GameObject player)
	{
		if(player.GetComponent<MotionEvent>() == null) player.AddComponent<MotionEvent>();
	}
	
	public void AddEnemyBasicComponent(GameObject enemy, BaseParameter.AIType type)
	{
		if(enemy.GetComponent<SinglePlayerInput>() == null) enemy.AddComponent<SinglePlayerInput>();
		// GetComponent also finds subclasses, so any existing EnemyController-typed component
		// blocks adding SingleEnemyController.
		if(enemy.GetComponent<EnemyController>() == null) enemy.AddComponent<SingleEnemyController>();
		if(enemy.GetComponent<MotionEvent>() == null) enemy.AddComponent<MotionEvent>();
		if(enemy.GetComponent<ChangeMaterialColor>() == null) enemy.AddComponent<ChangeMaterialColor>();
	}
	
	/// <summary>
	/// Logs when AddComponent gives no MultiEnemyController; the remaining components are still
	/// added.
	/// </summary>
	public void AddMultiEnemyBasicComponent(GameObject enemy, BaseParameter.AIType type)
	{
		if(enemy.GetComponent<SinglePlayerInput>() == null) enemy.AddComponent<SinglePlayerInput>();
		if(enemy.GetComponent<EnemyController>() == null)
		{
			MultiEnemyController enemyController = enemy.AddComponent<MultiEnemyController>();
			if(enemyController == null)
			{
				Console.LogError("MultiEnemyControllerの作成に失敗！ : " + enemy.name);		
			}
		}
		if(enemy.GetComponent<MotionEvent>() == null) enemy.AddComponent<MotionEvent>();
		if(enemy.GetComponent<ChangeMaterialColor>() == null) enemy.AddComponent<ChangeMaterialColor>();
	}
	
	public void AddUnitBasicComponent(GameObject unit)
	{
		if(unit.GetComponent<MotionEvent>() == null) unit.AddComponent<MotionEvent>();
		if(unit.GetComponent<ChangeMaterialColor>() == null) unit.AddComponent<ChangeMaterialColor>();
	}
	
	/// <summary>
	/// Adds a head clip by name, loading it once and serving it from headAnimCache afterwards. The
	/// local folder is the prefix without its last character with its first letter raised, e.g.
	/// prefix "abc_" gives folder "Abc". Failed loads add nothing and are not cached, so they are
	/// retried on the next request.
	/// </summary>
	protected void CreateCharaHeadAnimation(Animation anim, string animName, string prefix = "")
	{
		if(headAnimCache.ContainsKey(animName))
		{
			anim.AddClip(headAnimCache[animName], animName);
		}
		else
		{
			AnimationClip animation;
			if(fAssetBundleAnimataionEnabled)
			{
				animation = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
			}
			else
			{
				string filePath = resourceRoot + resourceAnimation + resourceCharaHead + "/" + GetFirstUpperWord(prefix.Substring(0, prefix.Length - 1)) + "/";
				animation = loader.LoadObject(filePath + animName, animName, Vector3.zero, Quaternion.identity) as AnimationClip;
			}
			if(animation != null)
			{
				anim.AddClip(animation, animName);
				headAnimCache.Add(animName, animation);
			}
		}
	}
	
	/// <summary>
	/// Body counterpart of CreateCharaHeadAnimation, cached in bodyAnimCache and looked up in the
	/// same Character animation folder as head clips.
	/// </summary>
	protected void CreateCharaBodyAnimation(Animation anim, string animName, string prefix = "")
	{
		if(bodyAnimCache.ContainsKey(animName))
		{
			anim.AddClip(bodyAnimCache[animName], animName);
		}
		else
		{
			AnimationClip animation;
			if(fAssetBundleAnimataionEnabled)
			{
				animation = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
			}
			else
			{
				string filePath = resourceRoot + resourceAnimation + resourceCharaHead + "/" + GetFirstUpperWord(prefix.Substring(0, prefix.Length - 1)) + "/";
				animation = loader.LoadObject(filePath + animName, animName, Vector3.zero, Quaternion.identity) as AnimationClip;
			}
			if(animation != null)
			{
				anim.AddClip(animation, animName);
				bodyAnimCache.Add(animName, animation);
			}
		}
	}
	
	/// <summary>
	/// Ensures head and body have Animation components and adds clips named prefix + action, where
	/// prefix is the weapon animation prefix, '_' and the gender prefix; each head clip is the body
	/// name plus "_h". Weaponless models get home idle clips only. Armed models get nine actions
	/// with attack expanded to attack1..attack3, then create, open and the optional skill clip
	/// under the weaponless prefix.
	/// </summary>
	public void AddCharaAnimtion(GameObject head, GameObject body, GenderType gender, WeaponType wType, string skillAnimName,IdleAnimType idleType = IdleAnimType.None)
	{
		Animation ha = head.GetComponent<Animation>();
		
		if(ha == null)
		{
			ha = head.AddComponent<Animation>();
		}
		Animation ba = body.GetComponent<Animation>();
		if(ba == null)
		{
			ba = body.AddComponent<Animation>();
		}
		
		string prefix = ModelStaticData.GetCharaAnimPrefix(wType) + "_" + ModelStaticData.GetGenderPrefix(gender);
		
		if(wType == WeaponType.None)
		{
			// With the devuser debug flag every home idle kind is loaded; otherwise only idleType,
			// plus Ex for any idleType other than None and Ex.
			if(Toolbox.Get<DebugManager>().Programer["devuser"].Flag)
			{
				AddHomeIdleAnimation(ha, ba, prefix, IdleAnimType.Pos1);
				AddHomeIdleAnimation(ha, ba, prefix, IdleAnimType.Pos2);
		  		AddHomeIdleAnimation(ha, ba, prefix, IdleAnimType.Pos3);
				AddHomeIdleAnimation(ha, ba, prefix, IdleAnimType.Ex);
			}
			else
			{
	  			AddHomeIdleAnimation(ha, ba, prefix, idleType);
				if(idleType != IdleAnimType.None && idleType != IdleAnimType.Ex){
					AddHomeIdleAnimation(ha, ba, prefix, IdleAnimType.Ex);
				}
			}
		}
		else
		{
			// Casts 0..8 to AnimationType and loads those nine actions; e.g. with prefix P the
			// attack entry yields body clips Pattack1..Pattack3 and head clips
			// Pattack1_h..Pattack3_h.
			for(int i = 0, loopEnd = 9;i < loopEnd;i++)
			{
				string animationPrefix = ModelStaticData.GetAnimTypePrefix((AnimationType)i);
				string animName;
				if(animationPrefix == "attack" )
				{
					for(int j = 1;j <= 3; j++)
					{
						animName = prefix + animationPrefix + j;
						CreateCharaBodyAnimation(ba, animName, prefix);
						animName += headSuffix;
						CreateCharaHeadAnimation(ha, animName, prefix);
					}
				}
				else
				{
					animName = prefix + animationPrefix;
					CreateCharaBodyAnimation(ba, animName, prefix);
					animName += headSuffix;
					CreateCharaHeadAnimation(ha, animName, prefix);
				}

			}
			// Create, open and skill clips use the weaponless prefix, so all weapon types of one
			// gender share one copy of each.
			string commonPrefix = ModelStaticData.GetCharaAnimPrefix(WeaponType.None) + "_" + ModelStaticData.GetGenderPrefix(gender);
			string commonName;
			commonName = commonPrefix + CommonAnimeNameCreate;
			CreateCharaBodyAnimation(ba, commonName, commonPrefix);
			commonName += headSuffix;
			CreateCharaHeadAnimation(ha, commonName, commonPrefix);
			commonName = commonPrefix + CommonAnimeNameOpen;
			CreateCharaBodyAnimation(ba, commonName, commonPrefix);
			commonName += headSuffix;
			CreateCharaHeadAnimation(ha, commonName, commonPrefix);
			if(!string.IsNullOrEmpty(skillAnimName)){
				string particularPrefix = ModelStaticData.GetCharaAnimPrefix(WeaponType.None) + "_" + ModelStaticData.GetGenderPrefix(gender);
				string particularName = particularPrefix + skillAnimName;
				CreateCharaBodyAnimation(ba, particularName, particularPrefix);
				particularName += headSuffix;
				CreateCharaHeadAnimation(ha, particularName, particularPrefix);
			}
		}
	}
	
	/// <summary>
	/// Maps 1..3 to Pos1..Pos3; any other index returns IdleAnimType.Length as the no-match value.
	/// </summary>
	public IdleAnimType GetHomeIdleAnimationType(int HomeIndex)
	{
		switch(HomeIndex)
		{
			case 1:
				return IdleAnimType.Pos1;
			case 2:
				return IdleAnimType.Pos2;
			case 3:
				return IdleAnimType.Pos3;
			default:
				return IdleAnimType.Length;
		}
	}
	
	/// <summary>
	/// Maps each idle kind to the AnimationType that plays it; anything else returns
	/// AnimationType.Length.
	/// </summary>
	public AnimationType GetIdleAnimationType(IdleAnimType idle)
	{
		switch (idle)
		{
			case IdleAnimType.Pos1:
				return AnimationType.HomeIdle1_1;
			case IdleAnimType.Pos2:
				return AnimationType.HomeIdle1_2;
			case IdleAnimType.Pos3:
				return AnimationType.HomeIdle1_3;
			case IdleAnimType.Ex:
				return AnimationType.ExIdle;
			default:
				return AnimationType.Length;
		}
	}
	
	/// <summary>
	/// Adds the body and head clips for an idle's normal variant, then for its alternate. For Ex
	/// and Evolution both names are the same, so the second pair is the cached clip again; None and
	/// unknown kinds add nothing.
	/// </summary>
	private void AddHomeIdleAnimation(Animation a_headAnimation, Animation a_bodyAnimation, string a_prefix, IdleAnimType a_idleType)
	{
		string normalAnimName = GetHomeIdleAnimationName(a_idleType,true);
		if(normalAnimName == null)
		{
			return;
		}
		
		CreateCharaBodyAnimation(a_bodyAnimation, a_prefix + normalAnimName, a_prefix);
		CreateCharaHeadAnimation(a_headAnimation, a_prefix + normalAnimName + headSuffix, a_prefix);
		
		string wheelAnimName = GetHomeIdleAnimationName(a_idleType,false);
		if(wheelAnimName == null)
		{
			return;
		}
		
		CreateCharaBodyAnimation(a_bodyAnimation, a_prefix + wheelAnimName, a_prefix);
		CreateCharaHeadAnimation(a_headAnimation, a_prefix + wheelAnimName + headSuffix, a_prefix);
	}

	/// <summary>
	/// For the three positions, a_isNormal picks the HomeIdle1_x name and false picks HomeIdle2_x;
	/// Ex and Evolution ignore the flag, and other kinds return null.
	/// </summary>
	private string GetHomeIdleAnimationName(IdleAnimType a_idleType,bool a_isNormal)
	{
		AnimationType animType = AnimationType.ExIdle;
		switch (a_idleType)
		{
			case IdleAnimType.Pos1:
				animType = a_isNormal ? AnimationType.HomeIdle1_1 : AnimationType.HomeIdle2_1;
				break;
			case IdleAnimType.Pos2:
				animType = a_isNormal ? AnimationType.HomeIdle1_2 : AnimationType.HomeIdle2_2;
				break;
			case IdleAnimType.Pos3:
				animType = a_isNormal ? AnimationType.HomeIdle1_3 : AnimationType.HomeIdle2_3;
				break;
			case IdleAnimType.Ex:
				animType = AnimationType.ExIdle;
				break;
			case IdleAnimType.Evolution:
				animType = AnimationType.Evolution;
				break;
			default:
				return null;
		}

		return ModelStaticData.GetAnimTypePrefix(animType);
	}

	/// <summary>
	/// Adds the four UnitAnimationType clips, each named unit animation prefix + '_' + action and
	/// shared through unitAnimCache.
	/// </summary>
	public void AddUnitAnimation(GameObject unit, string modelId, UnitData.SIZE size)
	{
		Animation anim = unit.GetComponent<Animation>();
		if(anim == null)
		{
			anim = unit.AddComponent<Animation>();
		}
		
		string assetPreFix = ModelStaticData.GetUnitAnimPrefix(modelId) + "_";
		for(int i = 0, loopEnd = 4;i < loopEnd;i++)
		{
			string animationPrefix = ModelStaticData.GetUnitAnimTypePrefix((UnitAnimationType)i);
			
			string animName = assetPreFix + animationPrefix;
			CreateUnitAnimation(anim, animName, assetPreFix);
		}
	}
	
	/// <summary>
	/// Unit counterpart of CreateCharaHeadAnimation, taking the local folder from the unit prefix.
	/// </summary>
	protected void CreateUnitAnimation(Animation anim, string animName, string prefix = "")
	{
		if(unitAnimCache.ContainsKey(animName))
		{
			anim.AddClip(unitAnimCache[animName], animName);
		}
		else
		{
			AnimationClip animation;
			if(fAssetBundleAnimataionEnabled)
			{
				animation = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
			}
			else
			{
				string filePath = resourceRoot + resourceAnimation + resourceUnit + "/" + GetFirstUpperWord(prefix.Substring(0, prefix.Length - 1)) + "/";
				animation = loader.LoadObject(filePath + animName, animName, Vector3.zero, Quaternion.identity) as AnimationClip;
			}
			if(animation != null)
			{
				anim.AddClip(animation, animName);
				unitAnimCache.Add(animName, animation);
			}
		}
	}
	
	
	/// <summary>
	/// Instantiates the prefab and casts it to T; a null prefab or a failed cast gives null.
	/// </summary>
	public T CreateFromPrefab<T>(UnityEngine.Object prefab) where T : UnityEngine.Object {
		if (prefab != null) {
			return UnityEngine.Object.Instantiate(prefab) as T;
		}
		return default(T);
	}
	
	/// <summary>
	/// Loads from Resources without instantiating; null when the path is missing or the asset is
	/// not a T.
	/// </summary>
	public T CreateFromResources<T>(string path) where T : UnityEngine.Object {
		return Resources.Load(path) as T;
	}
	
	/// <summary>
	/// 生成した GameObject を指定した GameObject の子にする
	/// </summary>
	public GameObject CreateGameObjectFromResources( string path, GameObject parent = null ) {
		// Instantiates the asset at path and names the copy after the last path segment, e.g.
		// "UI/Panel/Dialog" gives "Dialog", then parents it when a parent is given.
		GameObject obj = CreateFromPrefab<GameObject>( CreateFromResources<UnityEngine.Object>( path ) );
		if ( obj != null ) {
			// 生成したオブジェクトからプレハブ名を取得し代入
			obj.name = Path.GetFileName( path );
			// 指定したオブジェクトの子として設定
			AddChild( obj, parent );
		}
		return obj;
	}
	
	/// <summary>
	/// 指定した GameObject の子にする
	/// </summary>
	void AddChild( GameObject go, GameObject parent ) {
		// Position, rotation and scale are reset after parenting, because assigning
		// transform.parent keeps the world transform.
		if ( go != null && parent != null ) {
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Text assets come only from bundles; no flag selects a local path.
	/// </summary>
	public TextAsset CreateTextAsset(string name)
	{
		TextAsset textAsset;
		textAsset = ABLoader.LoadBundleObject(name) as TextAsset;
		return textAsset;
	}
	
	/// <summary>
	/// Returns the effect prefab without instantiating it, either from a bundle or from Resources
	/// under the Effect prefab folder.
	/// </summary>
	public UnityEngine.Object CreateEffectPrefab(string name)
	{
		UnityEngine.Object prefabEffect;
		if(fAssetBundleEffectEnabled)
		{
			prefabEffect = ABLoader.LoadBundleObject(name) as GameObject;
		}
		else
		{
			string filePath = resourceRoot + resourceEffect + resourcePrefab + "/" + name;
			prefabEffect = Resources.Load<GameObject>( filePath );
		}
		return prefabEffect;
	}
	
	/// <summary>
	/// Instantiates an effect, through the bundle loader with its textures or with Instantiate on
	/// the prefab, then reassigns each renderer's shaders by looking them up by name with
	/// Shader.Find. Reading material and materials gives each renderer its own material copies, so
	/// the shader swap leaves the prefab's shared materials alone.
	/// </summary>
	public GameObject CreateEffect(string name, UnityEngine.Object prefab)
	{
		GameObject effect;
		if(fAssetBundleEffectEnabled)
		{
			effect = ABLoader.LoadBundleEffectWithTex(name, prefab);
		}
		else
		{
			effect = UnityEngine.Object.Instantiate(prefab) as GameObject;
		}
		if(effect != null)
		{
			//shaderを直接差し込んでいるので、シェーダープロパティが初期化される
			//これだと引き当てたカードのレアリティに応じてエフェクトのレアリティバージョンを再生して
			//まう Resorceから作った場合プロパティは初期化される(
			Renderer[] rs = effect.GetComponentsInChildren<Renderer> ();
			for (int i = 0; i < rs.Length; i++) {
				rs[i].material.shader = Shader.Find(rs[i].material.shader.name);
				Material[] materialList = rs[i].materials;
				//前のshader関係のエラー修正コードをとりあえず使用
				//Gacha_SummonDesign_RAgate011_LP_02プレハブ対策
				for (int j = 0; j < materialList.Length; j++) {
					materialList[j].shader = Shader.Find(materialList[j].shader.name);
				}
			}
		}

		return effect;
	}
	
	/// <summary>
	/// Two-digit state code used in castle model and clip names: None "01", Partially "02", Full
	/// "03", anything else "01".
	/// </summary>
	public string GetCastleStatusString(CastleManager.Status destroyStatus)
	{
		switch(destroyStatus)
		{
			case CastleManager.Status.None:
				return "01";
			case CastleManager.Status.Partially:
				return "02";
			case CastleManager.Status.Full:
				return "03";
			default:
				return "01";
		}
	}
	
	/// <summary>
	/// Keeps the first seven characters of the castle id and appends the state code, e.g.
	/// "abcdefg_xyz" with Partially gives "abcdefg_02". Ids shorter than seven characters make
	/// Substring throw.
	/// </summary>
	public string GetCastleModelName(string uname, CastleManager.Status destroyStatus)
	{
		uname = uname.Substring(0, 7);
		string prefix = "_" + GetCastleStatusString(destroyStatus);
		return uname + prefix;
	}
	
	/// <summary>
	/// First seven characters, "_01_", the level and a side suffix, e.g. "abcdefg" at level 3 on
	/// the enemy side gives "abcdefg_01_3_2".
	/// </summary>
	public string GetCastleTextureName(string uname, BattleSide side, int lv)
	{
		uname = uname.Substring(0, 7);
		uname = uname + "_01_" + lv;
		switch(side)
		{
			default:
			case BattleSide.Player:
				uname += "_1";
				break;
			case BattleSide.Enemys:
				uname += "_2";
				break;
		}
		return uname;
	}
	
	/// <summary>
	/// The model object is the child named by the first ten characters of the model name plus
	/// modelPrefix, and the clip prefix is the name's last two characters, i.e. the state code.
	/// move_loop, hit and change2 are added as "move", "hit" and "change2", and change1 only for
	/// state "02". Clips come only from bundles through castleAnimCache, so with bundle animation
	/// off none are added.
	/// </summary>
	public GameObject CreateCastleModel(BattleSide side, CastleManager.Status destroyStatus, string uniqueName, int lv, Transform a_scene)
	{
		string uname;
		GameObject castle;

		if(fAssetBundleCastleEnabled)
		{
			uname = GetCastleModelName(uniqueName, destroyStatus);
			string texName = GetCastleTextureName(uniqueName, side, lv);
			
			castle = ABLoader.LoadBundleCastleObjectWithTex(uname, texName, Vector3.zero, Quaternion.identity);
		}
		else
		{
			uname = GetCastleModelName(uniqueName, destroyStatus);
			string texName = GetCastleTextureName(uniqueName, side, lv);
			
			string firstPath = resourceRoot + resourceCastle + resourcePrefab + "/" + uname;
			castle = loader.LoadObject(firstPath, uname, Vector3.zero, Quaternion.identity) as GameObject;
			
			// The texture folder is the model name minus its three-character state suffix, e.g.
			// "abcdefg_02" gives "abcdefg".
			string secondPath = resourceRoot + resourceCastle + resourceUnitTexPrefix + "/" + uname.Substring(0, uname.Length - 3) + resourceUnitTexSuffix + "/";
			
			//テクスチャ
			string root1 = uname.Substring(0, 10) + modelPrefix;
			GameObject obj1 = castle.transform.FindChild(root1).gameObject;
			Texture2D tex1 = loader.LoadObject(secondPath + texName + texturePrefix, "tex", Vector3.zero, Quaternion.identity) as Texture2D;
			obj1.GetComponent<Renderer>().material.mainTexture = tex1;
			
			//影テクスチャ
			string shdwTex2 = secondPath + uname + "_shdw_tex";
			string root2 = uname.Substring(0, 7) + "_shdw_mdl";
			GameObject obj2 = castle.transform.FindChild(root2).gameObject;
			Texture2D tex2 = loader.LoadObject(shdwTex2, "tex", Vector3.zero, Quaternion.identity) as Texture2D;
			obj2.GetComponent<Renderer>().material.mainTexture = tex2;
		}

		if(castle == null) return null;
		
		string modelPath = uname.Substring(0, 10) + modelPrefix;
		GameObject obj = castle.transform.FindChild(modelPath).gameObject;
		Animation anim = obj.GetComponent<Animation>();
		if(anim == null)
		{
			anim = obj.AddComponent<Animation>();
		}
		string animSuffix = GetCastleModelNameSuffix(uname);
		
		string animName = animSuffix + "_move_loop";
		AnimationClip unified = null;
		if(fAssetBundleAnimataionEnabled)
		{
			if(!castleAnimCache.ContainsKey(animName))
			{
				unified = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
				if(unified != null)
				{
					castleAnimCache[animName] = unified;
				}
			}
			else
			{
				unified = castleAnimCache[animName];
			}
		}
		if(unified != null) anim.AddClip(unified, "move");
		
		animName = animSuffix + "_hit";
		if(fAssetBundleAnimataionEnabled)
		{
			if(!castleAnimCache.ContainsKey(animName))
			{
				unified = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
				if(unified != null)
				{
					castleAnimCache[animName] = unified;
				}
			}
			else
			{
				unified = castleAnimCache[animName];
			}
		}
		if(unified != null) anim.AddClip(unified, "hit");
		
		animName = animSuffix + "_change2";
		if(fAssetBundleAnimataionEnabled)
		{
			if(!castleAnimCache.ContainsKey(animName))
			{
				unified = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
				if(unified != null)
				{
					castleAnimCache[animName] = unified;
				}
			}
			else
			{
				unified = castleAnimCache[animName];
			}
		}
		if(unified != null) anim.AddClip(unified, "change2");
		
		if(animSuffix.Equals("02"))
		{
			animName = animSuffix + "_change1";
			if(fAssetBundleAnimataionEnabled)
			{
				if(!castleAnimCache.ContainsKey(animName))
				{
					unified = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
					if(unified != null)
					{
						castleAnimCache[animName] = unified;
					}
				}
				else
				{
					unified = castleAnimCache[animName];
				}
			}
			if(unified != null) anim.AddClip(unified, "change1");
		}

		ChangeToAlwaysAnimation(obj);
		castle.transform.parent = a_scene;
		// Fixed tilt for the battle view; enemy castles are mirrored by negating local x scale, so
		// (1,1,1) becomes (-1,1,1).
		castle.transform.rotation = Quaternion.Euler(new Vector3(-50, 180, 0));
		castle.transform.localScale = Vector3.one;
		if(side == BattleSide.Enemys)
		{
			Vector3 tmp = castle.transform.localScale;
			tmp.x *= -1;
			castle.transform.localScale = tmp;
		}
		castle.name = uname;
		return castle;
	}
	
	/// <summary>
	/// Uses uniqueName directly as the model name, with no state suffix added, and adds only the
	/// move clip, which is loaded from the bundle on every call without castleAnimCache. Names need
	/// at least ten characters for the model child lookup.
	/// </summary>
	public GameObject CreateCastleModel(BattleSide side, string uniqueName, int lv, Transform a_scene)
	{
		string uname;
		GameObject castle;
		
		if(fAssetBundleCastleEnabled)
		{
			uname = uniqueName;
			string texName = GetCastleTextureName(uniqueName, side, lv);
			castle = ABLoader.LoadBundleCastleObjectWithTex(uname, texName, Vector3.zero, Quaternion.identity);
		}
		else
		{
			uname = uniqueName;

			string firstPath = resourceRoot + resourceCastle + resourcePrefab + "/" + uname;
			castle = loader.LoadObject(firstPath, uname, Vector3.zero, Quaternion.identity) as GameObject;
			
			string secondPath = resourceRoot + resourceCastle + resourceUnitTexPrefix + "/" + uname.Substring(0, uname.Length - 3) + resourceUnitTexSuffix + "/";
			
			//影テクスチャ
			string shdwTex2 = secondPath + uname + "_shdw_tex";
			string root2 = uname.Substring(0, 7) + "_shdw_mdl";
			GameObject obj2 = castle.transform.FindChild(root2).gameObject;
			Texture2D tex2 = loader.LoadObject(shdwTex2, "tex", Vector3.zero, Quaternion.identity) as Texture2D;
			obj2.GetComponent<Renderer>().material.mainTexture = tex2;
		}

		if (castle == null) return null;
		//とりあえず　一つだけ使うよ
		string animName = GetCastleModelNameSuffix(uname) + "_move_loop";
		AnimationClip unified = null;
		if(fAssetBundleAnimataionEnabled)
		{
			unified = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
		}
		
		string modelPath = uname.Substring(0, 10) + modelPrefix;
		GameObject obj = castle.transform.FindChild(modelPath).gameObject;
		Animation anim = obj.GetComponent<Animation>();
		if(anim == null)
		{
			anim = obj.AddComponent<Animation>();
		}
		
		if(unified != null) anim.AddClip(unified, "move");
	
		ChangeToAlwaysAnimation(obj);
		
		castle.transform.parent = a_scene;
		castle.transform.rotation = Quaternion.Euler(new Vector3(-50, 180, 0));
		castle.transform.localScale = Vector3.one;
		if(side == BattleSide.Enemys)
		{
			Vector3 tmp = castle.transform.localScale;
			tmp.x *= -1;
			castle.transform.localScale = tmp;
		}
		castle.name = uname;
		return castle;
	}
	/// <summary>
	/// Keeps one GUI castle in StaticGameVarbs.CastleResource. When none is stored, or the stored
	/// model's name differs from uname, the old resource is destroyed and a castle is built, its
	/// rotation cleared and moved under parent keeping local values. Otherwise the stored model is
	/// reparented, reactivated and returned. In both cases the whole parent hierarchy goes onto the
	/// GUI layer.
	/// </summary>
	public GameObject CreateCastleCacheModelNoneAdd2D(GameObject parent, BattleSide side, CastleManager.Status destroyStatus, string uname, int lv)
	{
		if(StaticGameVarbs.CastleResource == null || (StaticGameVarbs.CastleResource != null && StaticGameVarbs.CastleResource.CastleModel.name != uname))
		{
			if(StaticGameVarbs.CastleResource != null && StaticGameVarbs.CastleResource.CastleModel.name != uname)
			{
				StaticGameVarbs.CastleResource.DestroyResource();
				StaticGameVarbs.CastleResource = null;
			}

			StaticGameVarbs.CastleResource = new CastleResourceData();

			GameObject castle = CreateCastleModel(side, destroyStatus, uname, lv,Toolbox.Get<SceneManager>().CurrentSceneObject.transform);
			//キャッスルはアンカーまで移動して一層になるのでつぶれて見えないように！
			castle.transform.rotation = Quaternion.identity;
			castle.transform.SetParent(parent.transform, false);
			
			Utility.SetLayerRecursively(parent, "GUI");

			//エリアは外からセットするので今は何もしない
			StaticGameVarbs.CastleResource.CastleModel = castle;

			return castle;
		}
		if(StaticGameVarbs.CastleResource.CastleModel == null)
		{
			Console.LogError("CastleModel Error!! ");
		}

		StaticGameVarbs.CastleResource.CastleModel.transform.rotation = Quaternion.identity;
		StaticGameVarbs.CastleResource.CastleModel.transform.SetParent(parent.transform, false);
		Utility.SetLayerRecursively(parent, "GUI");

		StaticGameVarbs.CastleResource.CastleModel.SetActive(true);
		
		return StaticGameVarbs.CastleResource.CastleModel;
	}
	
	/// <summary>
	/// Pools hearts under id + 100, e.g. id 5 uses slot 105. An inactive pooled heart is reused; an
	/// active one or an empty slot loads a fresh object, which then takes the slot. After placement
	/// the object is stored and deactivated before returning, so callers must activate it. Reused
	/// hearts skip the shadow added when they were first built. Without a pool dictionary the
	/// object is returned active and not pooled.
	/// </summary>
	public GameObject CreateHeartModel(string uname, int id, Transform a_scene)
	{
		GameObject heart = null;
		bool isReused = false;
		int cacheID = id + 100;
		if(fAssetBundleItemEnabled)
		{
			if(heartObjCache == null)
			{
				heartObjCache = new Dictionary<int, GameObject>();
			}

			if(heartObjCache.ContainsKey(cacheID) && heartObjCache[cacheID].activeInHierarchy == false)
			{
				//メモリ上にキャッシュがある場合
				if(heartObjCache[cacheID].activeInHierarchy == false)
				{
					heartObjCache[cacheID].SetActive(true);
				}
				heart = heartObjCache[cacheID];
				isReused = true;
			}
			
			if(heart == null)
			{
				heart = ABLoader.LoadBundleObject(uname, Vector3.zero, Quaternion.identity) as GameObject;
			}
		}
		else
		{
			string filePath = resourceRoot + resourceItem + resourcePrefab + "/" + uname;
			heart = loader.LoadObject(filePath, "Heart" + id, Vector3.zero, Quaternion.identity) as GameObject;
		}

		if(heart == null) return null;
		heart.transform.parent = a_scene;
		heart.transform.rotation = Quaternion.Euler(new Vector3(50, 0, 0));
		heart.transform.localScale = Vector3.one;
		heart.name = "Heart" + id;
		GameObject model = null;
		string path = string.Format("{0}_mdl/{0}_mdl1", uname);
		
		if(Utility.FindChildNullCheck(heart.transform, path, out model) == false)
		{
			Console.LogWarning("HeartObj Model Null.");
		}

		//影の追加
		if(!isReused) AddShadow(heart,false);
		//一度作ったら再利用をするのでキャッシュに登録して再利用
		if(heartObjCache != null)
		{
			heartObjCache[cacheID] = heart;
			heartObjCache[cacheID].SetActive(false);
		}
		
		return heart;
	}
	
	/// <summary>
	/// Pools machines under id + side value * 10, e.g. id 2 on a side whose value is 1 uses slot
	/// 12. Like CreateHeartModel, an inactive pooled object is reused, otherwise uname plus "_1" or
	/// "_2" is loaded. The object is placed, named like "HeartMachine2_Player", stored and returned
	/// inactive. No shadow is added.
	/// </summary>
	public GameObject CreateHeartMachineModel(string uname, BattleSide side, int id, Transform a_scene)
	{
		GameObject machine = null;
		int cacheID = id + ((int)side * 10);
		if(fAssetBundleItemEnabled)
		{
			switch(side)
			{
				case BattleSide.Player:
					uname += "_1";
					break;
				case BattleSide.Enemys:
					uname += "_2";
					break;
			}
			
			if(hMachineObjCache == null)
			{
				hMachineObjCache = new Dictionary<int, GameObject>();
			}

			if(hMachineObjCache.ContainsKey(cacheID) && hMachineObjCache[cacheID].activeInHierarchy == false)
			{
				//メモリ上にキャッシュがある場合
				if(hMachineObjCache[cacheID].activeInHierarchy == false)
				{
					hMachineObjCache[cacheID].SetActive(true);

				}
				machine = hMachineObjCache[cacheID];
			}
			
			if(machine == null)
			{
				machine = ABLoader.LoadBundleObject(uname, Vector3.zero, Quaternion.identity) as GameObject;
			}
		}
		else
		{
			switch(side)
			{
				case BattleSide.Player:
					uname += "_1";
					break;
				case BattleSide.Enemys:
					uname += "_2";
					break;
			}
				
			string ufilePath = resourceRoot + resourceItem + resourcePrefab + "/" + uname;
			machine = loader.LoadObject(ufilePath, string.Empty, Vector3.zero, Quaternion.identity) as GameObject;
		}

		if(machine == null)
		{
			return null;
		}
		machine.transform.parent = a_scene;
		machine.transform.rotation = Quaternion.Euler(new Vector3(50, 0, 0));
		machine.transform.localScale = Vector3.one;
		machine.name = "HeartMachine" + id + "_" + side;

		//一度作ったら再利用をするのでキャッシュに登録して再利用
		if(hMachineObjCache != null)
		{
			hMachineObjCache[cacheID] = machine;
			hMachineObjCache[cacheID].SetActive(false);
		}
		return machine;
	}
	
	/// <summary>
	/// Viewer variant: loads uname as given, with no side suffix and no pooling, and returns it
	/// active.
	/// </summary>
	public GameObject CreateHeartMachineModelForViewer(string uname, Transform a_scene)
	{
		GameObject machine = null;
		
		if(fAssetBundleItemEnabled)
		{
			machine = ABLoader.LoadBundleObject(uname, Vector3.zero, Quaternion.identity) as GameObject;
		}
		else
		{
			string ufilePath = resourceRoot + resourceItem + resourcePrefab + "/" + uname;
			machine = loader.LoadObject(ufilePath, string.Empty, Vector3.zero, Quaternion.identity) as GameObject;
		}
			
		if(machine == null)
		{
			return null;
		}
		machine.transform.parent = a_scene;
		machine.transform.rotation = Quaternion.Euler(new Vector3(50, 0, 0));
		machine.transform.localScale = Vector3.one;
		machine.name = uname;
		return machine;
	}
	
	/// <summary>
	/// Drops the pool entries without destroying the objects.
	/// </summary>
	public void ClearCacheHeartMachines()
	{
		if(hMachineObjCache != null)
		{
			hMachineObjCache.Clear();
		}
	}
	
	/// <summary>
	/// Drops the heart pool entries without destroying the objects.
	/// </summary>
	public void ClearCacheHeart()
	{
		if(heartObjCache != null)
		{
			heartObjCache.Clear();
		}
	}
	
	/// <summary>
	/// Deactivates every pooled machine so each slot can be reused by the next create call.
	/// </summary>
	public void InactiveCacheHeartMachines()
	{
		if(hMachineObjCache != null)
		{
			foreach(KeyValuePair<int, GameObject> pair in hMachineObjCache)
			{
				if(pair.Value.activeSelf)
				{
					pair.Value.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Deactivates every pooled heart so each slot can be reused by the next create call.
	/// </summary>
	public void InactiveCacheHeart()
	{
		if(heartObjCache != null)
		{
			foreach(KeyValuePair<int, GameObject> pair in heartObjCache)
			{
				if(pair.Value.activeSelf)
				{
					pair.Value.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// The bundle load is given name and a second key name_typeId, e.g. ("box", 2) gives "box_2".
	/// When that load fails, an inactive pooled box for id is reactivated and returned without
	/// further setup, and otherwise null comes back. A loaded box is tilted, named "ItemBox[id]",
	/// given a non-uniform shadow, stored and returned inactive.
	/// </summary>
	public GameObject CreateItemBoxModel(string name, int id, int typeId, Transform a_scene)
	{
		GameObject box;
		if(fAssetBundleItemEnabled)
		{
			if(itemBoxObjCache == null)
			{
				itemBoxObjCache = new Dictionary<int, GameObject>();
			}
			
			//オブジェクト取得
			//bundleNameとid
			//bundle名はアイテムも
			string cacheId = string.Format("{0}_{1}", name, typeId);
			box = ABLoader.LoadBundleItemBoxObjectWithTex(name, cacheId, Vector3.zero, Quaternion.identity);
			if(box == null)
			{
				if(itemBoxObjCache.ContainsKey(id) && itemBoxObjCache[id].activeInHierarchy == false)
				{
					//メモリ上にキャッシュがある場合
					itemBoxObjCache[id].SetActive(true);
					
					return itemBoxObjCache[id];
				}
				return null;
			}
		}
		else
		{
			string ufilePath = resourceRoot + resourceItem + resourcePrefab + "/" + name;
			box = loader.LoadObject(ufilePath, "ItemBox" + id, Vector3.zero, Quaternion.identity) as GameObject;
			if(box == null)
			{
				return null;
			}
		}

		box.transform.parent = a_scene;
		box.transform.rotation = Quaternion.Euler(new Vector3(-50, -134, -35));
		box.transform.localScale = Vector3.one;
		box.name = "ItemBox["+id + "]";
		Vector3 scale = new Vector3(1.4f, 1.2f, 1.2f);
		AddShadow(box,false, scale);
		//一度作ったら再利用をするのでキャッシュに登録して再利用
		if(itemBoxObjCache != null)
		{
			itemBoxObjCache[id] = box;

			itemBoxObjCache[id].SetActive(false);
		}
		
		return box;
	}
	
	/// <summary>
	/// Drops the item box pool entries without destroying the objects.
	/// </summary>
	public void ClearCacheItembox()
	{
		if(itemBoxObjCache != null)
		{
			itemBoxObjCache.Clear();
		}
	}

	/// <summary>
	/// From bundles, the clips gatagata_loop, open_bad, open_good, tap_reaction and box_idle are
	/// added. Each is cached in pandoraAnimCache by name even when the load returns null, so a
	/// failed load is not retried. From local resources only the open clip under name/name_open is
	/// added. The box is then tilted, named "PandoraBox[id]" and given a shadow with adjust and
	/// scale (2.2, 1.6, 1.6).
	/// </summary>
	public GameObject CreatePandoraBoxModel(string name, int id, Transform a_scene)
	{
		GameObject box;
		if(fAssetBundlePandoraEnabled)
		{
			box = ABLoader.LoadBundleObject(name, Vector3.zero, Quaternion.identity) as GameObject;

			//生成アニメ
			//引き込みアニメ
			Animation anim = box.GetComponent<Animation>();
			string animName = "gatagata_loop";
			AnimationClip unified = null;
			
			//引き込みアニメ
			if(!pandoraAnimCache.ContainsKey(animName))
			{
				unified = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
				pandoraAnimCache[animName] = unified;
			}
			else
			{
				unified = pandoraAnimCache[animName];
			}
			if(unified != null)
			{
				// The Animation component is added only when the first clip exists; the later
				// clips go to that same component.
				if(anim == null)
				{
					anim = box.AddComponent<Animation>();
				}
				anim.AddClip(unified, animName);
			}
			
			//ハズレ
			animName = "open_bad";
			if(!pandoraAnimCache.ContainsKey(animName))
			{
				unified = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
				pandoraAnimCache[animName] = unified;
			}
			else
			{
				unified = pandoraAnimCache[animName];
			}
			if(unified != null)
			{
				anim.AddClip(unified, animName);
			}

			//あたり
			animName = "open_good";
			if(!pandoraAnimCache.ContainsKey(animName))
			{
				unified = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
				pandoraAnimCache[animName] = unified;
			}
			else
			{
				unified = pandoraAnimCache[animName];
			}
			if(unified != null)
			{
				anim.AddClip(unified, animName);
			}

			//指タップ
			animName = "tap_reaction";
			if(!pandoraAnimCache.ContainsKey(animName))
			{
				unified = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
				pandoraAnimCache[animName] = unified;
			}
			else
			{
				unified = pandoraAnimCache[animName];
			}
			if(unified != null)
			{
				anim.AddClip(unified, animName);
			}

			//アイドル
			animName = "box_idle";
			if(!pandoraAnimCache.ContainsKey(animName))
			{
				unified = ABLoader.LoadBundleObject(animName, Vector3.zero, Quaternion.identity) as AnimationClip;
				pandoraAnimCache[animName] = unified;
			}
			else
			{
				unified = pandoraAnimCache[animName];
			}
			if(unified != null)
			{
				anim.AddClip(unified, animName);
			}
		}
		else
		{
			string ufilePath = resourceRoot + resourceItem + resourcePrefab + "/" + name;
			box = loader.LoadObject(ufilePath, "ItemBox" + id, Vector3.zero, Quaternion.identity) as GameObject;
			if(box == null)
			{
				return null;
			}
			
			//読み込みアニメ
			const string animPath = resourceRoot + resourceAnimation + resourceItem + "/";
			string animName = name + "/" + name + "_" + CommonAnimeNameOpen;
			AnimationClip unified = loader.LoadObject(animPath + animName, CommonAnimeNameOpen, Vector3.zero, Quaternion.identity) as AnimationClip;
			if(unified != null)
			{
				Animation anim = box.GetComponent<Animation>();
				if(anim == null)
				{
					anim = box.AddComponent<Animation>();
				}
				anim.AddClip(unified, CommonAnimeNameOpen);
			}
		}
		ChangeToAlwaysAnimation(box);
		
		box.transform.parent = a_scene;
		box.transform.rotation = Quaternion.Euler(new Vector3(-50, 180, 0));
		box.transform.localScale = Vector3.one;
		box.name = "PandoraBox["+id + "]";
		
		Vector3 scale = new Vector3(2.2f, 1.6f, 1.6f);
		AddShadow(box,true, scale);
		
		return box;
	}
	
	/// <summary>
	/// Loads a stage at the given position and rotation, from a bundle or from the proto
	/// Stage/Prefabs resources, and parents it to a_scene.
	/// </summary>
	public GameObject CreateStageModel(string name, Vector3 vector, Quaternion identity, Transform a_scene)
	{
		GameObject stage;
		if(fAssetBundleStageEnabled)
		{
			stage = ABLoader.LoadBundleObject(name, vector, identity) as GameObject;
		}
		else
		{
			string ufilePath = resourceProtoRoot + resourceProtoStage + "/" + name;
			stage = loader.LoadObject(ufilePath, name, vector, identity) as GameObject;
		}
		if(stage == null)
		{
			return null;
		}
		stage.transform.parent = a_scene;
		return stage;
	}
	
	/// <summary>
	/// Always uses the local proto stage path, whatever fAssetBundleStageEnabled says.
	/// </summary>
	public GameObject CreateStageModelFromPreIn(string name, Vector3 vector, Quaternion identity, Transform a_scene)
	{
		string ufilePath = resourceProtoRoot + resourceProtoStage + "/" + name;
		GameObject stage = loader.LoadObject(ufilePath, name, vector, identity) as GameObject;
		
		if(stage == null)
		{
			return null;
		}
		stage.transform.parent = a_scene;
		return stage;
	}
	
	/// <summary>
	/// This and the following overloads parent to the current scene object from SceneManager.
	/// </summary>
	public GameObject CreateCastleModel(BattleSide side, CastleManager.Status destroyStatus, string uname, int lv)
	{
		return CreateCastleModel(side, destroyStatus, uname, lv, Toolbox.Get<SceneManager>().CurrentSceneObject.transform);
	}
	
	public GameObject CreateHeartModel(string uname, int id)
	{
		return CreateHeartModel(uname, id, Toolbox.Get<SceneManager>().CurrentSceneObject.transform);
	}
	
	public GameObject CreateHeartMachineModel(string uname, BattleSide side, int id)
	{
		return CreateHeartMachineModel(uname, side, id, Toolbox.Get<SceneManager>().CurrentSceneObject.transform);
	}
	
	public GameObject CreateItemBoxModel(string uname, int id, int typeId = 0)
	{
		return CreateItemBoxModel(uname, id, typeId, Toolbox.Get<SceneManager>().CurrentSceneObject.transform);
	}

	public GameObject CreatePandoraBoxModel(string uname, int id)
	{
		return CreatePandoraBoxModel(uname, id, Toolbox.Get<SceneManager>().CurrentSceneObject.transform);
	}
	
	public GameObject CreateStageModel(string uname, Vector3 vector, Quaternion identity)
	{
		return CreateStageModel(uname, vector, identity, Toolbox.Get<SceneManager>().CurrentSceneObject.transform);
	}
	
	public GameObject CreateStageModelFromPreIn(string uname, Vector3 vector, Quaternion identity)
	{
		return CreateStageModelFromPreIn(uname, vector, identity, Toolbox.Get<SceneManager>().CurrentSceneObject.transform);
	}
	
	/// <summary>
	/// Union of the names in all five animation caches, without duplicates. Head, body, unit and
	/// castle caches hold only clips that loaded; the Pandora cache may also list names whose load
	/// returned null.
	/// </summary>
	public HashSet<string> GetAllAnimationNameList()
	{
		HashSet<string> ret = new HashSet<string>();
		
		string[] animKeys = headAnimCache.Keys.ToArray();
		for(int i = 0; i < animKeys.Length; i++)
		{
			ret.Add(animKeys[i]);
		}
		
		animKeys = bodyAnimCache.Keys.ToArray();
		for(int i = 0; i < animKeys.Length; i++)
		{
			ret.Add(animKeys[i]);
		}
		
		animKeys = unitAnimCache.Keys.ToArray();
		for(int i = 0; i < animKeys.Length; i++)
		{
			ret.Add(animKeys[i]);
		}
		
		animKeys = pandoraAnimCache.Keys.ToArray();
		for(int i = 0; i < animKeys.Length; i++)
		{
			ret.Add(animKeys[i]);
		}
		
		animKeys = castleAnimCache.Keys.ToArray();
		for(int i = 0; i < animKeys.Length; i++)
		{
			ret.Add(animKeys[i]);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Lists the head texture keys, in the headNo_1_tex form.
	/// </summary>
	public HashSet<string> GetHeadTexNameList()
	{
		HashSet<string> ret = new HashSet<string>();
		
		string[] animKeys = headTexCache.Keys.ToArray();
		for(int i = 0; i < animKeys.Length; i++)
		{
			ret.Add(animKeys[i]);
		}

		return ret;
	}
	
	/// <summary>
	/// Returns the names a head load uses: headId as model and headId + "_1_tex" as texture, the
	/// same key CreateCharacterModel caches under. GetCharacterBodyName does the same for bodies.
	/// </summary>
	public void GetCharacterHeadName(string headId, out string fixModelName, out string fixTexName)
	{
		string texName = headId + "_1" + texturePrefix;
		string modelName = headId;
		fixTexName = texName;
		fixModelName = modelName;
	}
	
	public void GetCharacterBodyName(string bodyId, out string fixModelName, out string fixTexName)
	{
		string texName = bodyId + "_1" + texturePrefix;
		string modelName = bodyId;
		fixTexName = texName;
		fixModelName = modelName;
	}
	
	/// <summary>
	/// Same prefix AddCharaAnimtion builds: weapon animation prefix, '_' and gender prefix, with
	/// the gender taken from the head id.
	/// </summary>
	private string GetCharacterAnimationPrefixName(string headId, string weaponId)
	{
		WeaponType wType = ModelStaticData.GetWeaponType(weaponId);
		GenderType gender = ModelStaticData.GetGenderType(headId);
		string assetPreFix = ModelStaticData.GetCharaAnimPrefix(wType) + "_" + ModelStaticData.GetGenderPrefix(gender);
		
		return assetPreFix;
	}
	
	/// <param name="headId">Head identifier.</param>
	/// <param name="weaponId">Weapon identifier.</param>
	/// <param name="idleNo">Idle no.</param>
	/// <param name="idleType">Idle type.</param>
	/// <param name="fixHeadAnimeName">Fix head anime name.</param>
	/// <param name="fixBodyAnimeName">Fix body anime name.</param>
	public void GetCharacterUniqueIdleAnimeName(string headId, string weaponId, int idleNo, IdleAnimType idleType, out string fixHeadAnimeName, out string fixBodyAnimeName)
	{
		// idleNo 1 selects the alternate HomeIdle2_x name and any other value the normal one. For
		// IdleAnimType.None the idle name is null, which string concatenation treats as empty, so
		// both outputs are just the prefix and the prefix plus "_h".
		string idelName = GetHomeIdleAnimationName(idleType,(idleNo != 1));
		string assetPreFix = GetCharacterAnimationPrefixName(headId, weaponId);

		string animeName = assetPreFix + idelName;
		fixBodyAnimeName = animeName;
		fixHeadAnimeName = animeName + headSuffix;
	}
	
	/// <summary>
	/// Builds clip names as AddCharaAnimtion does; for the attack action atkNo is raised to at
	/// least 1 and appended, e.g. 0 gives "...attack1".
	/// </summary>
	public void GetCharacterAnimeName(string headId, string weaponId, AnimationType animeType, int atkNo, out string fixHeadAnimeName, out string fixBodyAnimeName)
	{
		string assetPreFix = GetCharacterAnimationPrefixName(headId, weaponId);
		string animationPrefix = ModelStaticData.GetAnimTypePrefix(animeType);
		
		string animeName = assetPreFix + animationPrefix;
		if(animationPrefix == "attack")
		{
			//連撃コンボ
			if(atkNo < 1)
			{
				atkNo = 1;
			}
			animeName += atkNo;
			
			fixBodyAnimeName = animeName;
			fixHeadAnimeName = animeName + headSuffix;
		}
		else
		{
			fixBodyAnimeName = animeName;
			fixHeadAnimeName = animeName + headSuffix;
		}
	}
	
	/// <summary>
	/// The prefix is built with an empty weapon id; AddCharaAnimtion loads skill clips under the
	/// WeaponType.None prefix, so the two must resolve to the same prefix. GetCommonBattleAnimeName
	/// below works the same way.
	/// </summary>
	public void GetSkillAnimeName(string headId, string skillAnime, out string fixHeadAnimeName, out string fixBodyAnimeName)
	{
		string assetPreFix = GetCharacterAnimationPrefixName(headId, string.Empty);
		
		string animeName = assetPreFix + skillAnime;
		fixBodyAnimeName = animeName;
		fixHeadAnimeName = animeName + headSuffix;
	}
	
	public void GetCommonBattleAnimeName(string headId, string commonAnimeName, out string fixHeadAnimeName, out string fixBodyAnimeName)
	{
		string commonPrefix = GetCharacterAnimationPrefixName(headId, string.Empty);
		string animeName = commonPrefix + commonAnimeName;
		
		fixBodyAnimeName = animeName;
		fixHeadAnimeName = animeName + headSuffix;
	}
	
	/// <summary>
	/// Adds key with value 1 only when it is non-empty and not yet present, so the dictionaries
	/// below act as sets of bundle names.
	/// </summary>
	private void AddBundleNamesList(string key, ref Dictionary<string,int> listDict)
	{
		if(!listDict.ContainsKey(key) && key != string.Empty)
		{
			listDict[key] = 1;
		}
	}
	
	/// <summary>
	/// Head and body bundle names merged with the weapon and animation names through
	/// StaticGameVarbs.BondMergedBundleNameList.
	/// </summary>
	public Dictionary<string,int> GetCharacterBundleNames(string headId, string bodyId, string weaponId, LoadAnimType IsLoadAnimType , string skillId = "" ,IdleAnimType idleType = IdleAnimType.None)
	{
		Dictionary<string,int> fixList = GetHeadBodyBundleNames(headId,bodyId);
		fixList = StaticGameVarbs.BondMergedBundleNameList(fixList, GetWeaponBundleNames(headId, weaponId, IsLoadAnimType,skillId,idleType));
		
		return fixList;
	}
	
	/// <summary>
	/// Four names: head model and texture, then body model and texture.
	/// </summary>
	public Dictionary<string,int> GetHeadBodyBundleNames(string headId, string bodyId)
	{
		Dictionary<string,int> fixList = new Dictionary<string, int>();
		
		string texName;
		string modelName;
		
		GetCharacterHeadName(headId, out modelName, out texName);
		AddBundleNamesList(texName, ref fixList);
		AddBundleNamesList(modelName, ref fixList);
		
		GetCharacterBodyName(bodyId, out modelName, out texName);
		AddBundleNamesList(texName, ref fixList);
		AddBundleNamesList(modelName, ref fixList);
		return fixList;
	}
	
	/// <summary>
	/// Lists the bundle names a character with this weapon needs, without loading anything.
	/// Weaponless characters get home idle clips for the three positions (HomeAllIdle), for Ex and
	/// Evolution (Evolution), or for idleType alone. Armed characters get the clips chosen by
	/// IsLoadAnimType, then the weapon id and, for bows, the arrow id.
	/// </summary>
	public Dictionary<string,int> GetWeaponBundleNames(string headId, string weaponId, LoadAnimType IsLoadAnimType , string skillId = "" , IdleAnimType idleType = IdleAnimType.None)
	{
		Dictionary<string,int> fixList = new Dictionary<string, int>();
		
		string fixHeadName;
		string fixBodyName;

		WeaponType wType = ModelStaticData.GetWeaponType(weaponId);
		
		if(wType == WeaponType.None)
		{
			if(IsLoadAnimType == LoadAnimType.HomeAllIdle)
			{
				int[] idleTypes = new int[]{(int)IdleAnimType.Pos1,(int)IdleAnimType.Pos2,(int)IdleAnimType.Pos3};

				for(int i = 0 ; i < idleTypes.Length ; i++)
				{
					// j runs 0..2 and only 1 counts as the alternate, so each idle kind
					// contributes its normal and alternate names, and AddBundleNamesList drops the
					// repeats. Both outputs are added, so their order does not matter.
					for (int j = 0; j < 3; j++) 
					{
						GetCharacterUniqueIdleAnimeName(headId, weaponId, j ,(IdleAnimType)idleTypes[i], out fixBodyName, out fixHeadName);
						AddBundleNamesList(fixBodyName, ref fixList);
						AddBundleNamesList(fixHeadName, ref fixList);
					}
				}
			}
			else if(IsLoadAnimType == LoadAnimType.Evolution)
			{
				IdleAnimType[] idleTypes = new IdleAnimType[]{IdleAnimType.Ex , IdleAnimType.Evolution};
				
				for(int i = 0 ; i < idleTypes.Length ; i++)
				{
					for (int j = 0; j < 3; j++) 
					{
						GetCharacterUniqueIdleAnimeName(headId, weaponId, j , idleTypes[i], out fixBodyName, out fixHeadName);
						AddBundleNamesList(fixBodyName, ref fixList);
						AddBundleNamesList(fixHeadName, ref fixList);
					}
				}
			}
			else
			{
				for (int j = 0; j < 3; j++) 
				{
					GetCharacterUniqueIdleAnimeName(headId, weaponId, j , idleType , out fixBodyName, out fixHeadName);
					AddBundleNamesList(fixBodyName, ref fixList);
					AddBundleNamesList(fixHeadName, ref fixList);
				}
			}
		}
		else
		{
			switch(IsLoadAnimType)
			{
				case LoadAnimType.IdleOnly:
				{
					GetCharacterAnimeName(headId, weaponId, AnimationType.Idle, 0, out fixBodyName, out fixHeadName);
					AddBundleNamesList(fixBodyName, ref fixList);
					AddBundleNamesList(fixHeadName, ref fixList);
					break;
				}
				case LoadAnimType.IdleAndAttack:
				{
					// idleNo 2 asks for the normal Ex idle, listed with an empty weapon id
					// alongside idle and attack1..attack3.
					GetCharacterUniqueIdleAnimeName(headId, string.Empty, 2, IdleAnimType.Ex, out fixBodyName, out fixHeadName);
					AddBundleNamesList(fixBodyName, ref fixList);
					AddBundleNamesList(fixHeadName, ref fixList);
					GetCharacterAnimeName(headId, weaponId, AnimationType.Idle, 0, out fixBodyName, out fixHeadName);
					AddBundleNamesList(fixBodyName, ref fixList);
					AddBundleNamesList(fixHeadName, ref fixList);
					
					for(int i=1; i<=3; ++i)
					{
						GetCharacterAnimeName(headId, weaponId, AnimationType.Attack, i, out fixBodyName, out fixHeadName);
						AddBundleNamesList(fixBodyName, ref fixList);
						AddBundleNamesList(fixHeadName, ref fixList);
					}
					break;
				}
				case LoadAnimType.All:
				{
					// Index 2 gets combo numbers 1..3 and every other index gets 0, which
					// GetCharacterAnimeName raises to 1 for an attack; so attack2 and attack3 are
					// listed only if AnimationType value 2 is the attack action.
					for(int i = 0, loopEnd = 9; i < loopEnd; i++)
					{
						if(i == 2)
						{
							for(int j=1; j<=3; ++j)
							{
								GetCharacterAnimeName(headId, weaponId, (AnimationType)i, j, out fixBodyName, out fixHeadName);
								AddBundleNamesList(fixBodyName, ref fixList);
								AddBundleNamesList(fixHeadName, ref fixList);
							}
						}
						else
						{
							GetCharacterAnimeName(headId, weaponId, (AnimationType)i, 0, out fixBodyName, out fixHeadName);
							AddBundleNamesList(fixBodyName, ref fixList);
							AddBundleNamesList(fixHeadName, ref fixList);
						}
					}
					break;
				}
			}
			//武器
			AddBundleNamesList(weaponId, ref fixList);
			
			//矢に矢はいらないからね
			if(wType == WeaponType.Bow)
			{
				// Bows also need the arrow model that AttachBow loads.
				weaponId = ModelStaticData.GetChangeBowArrowPrefix(weaponId);
				AddBundleNamesList(weaponId, ref fixList);
			}
		}

		return fixList;
	}
	
	/// <summary>
	/// Wait, attack and damage effect ids of the skill, with empty ones skipped, plus the skill's
	/// body and head clip names.
	/// </summary>
	public Dictionary<string,int> GetSkillBundleNames(SkillData skillData, string headId)
	{
		Dictionary<string,int> fixList = new Dictionary<string, int>();
		
		string effName = skillData.WaitEffectId;
		AddBundleNamesList(effName, ref fixList);
		effName = skillData.AttackEffectId;
		AddBundleNamesList(effName, ref fixList);
		effName = skillData.DamageEffectId;
		AddBundleNamesList(effName, ref fixList);
		
		string fixHeadName;
		string fixBodyName;
		GetSkillAnimeName(headId, skillData.AnimeId, out fixHeadName, out fixBodyName);
		AddBundleNamesList(fixHeadName, ref fixList);
		AddBundleNamesList(fixBodyName, ref fixList);
		
		return fixList;
	}
	
	/// <summary>
	/// The create clip is listed for both sides, open only for the player side.
	/// </summary>
	public Dictionary<string,int> GetBattleCommonBundleNames(BattleSide side, string headId)
	{
		Dictionary<string,int> fixList = new Dictionary<string, int>();

		string fixHeadName, fixBodyName;
		GetCommonBattleAnimeName(headId, CommonAnimeNameCreate, out fixHeadName, out fixBodyName);
		AddBundleNamesList(fixHeadName, ref fixList);
		AddBundleNamesList(fixBodyName, ref fixList);
		
		//味方の開始時のみ
		if(side == BattleSide.Player)
		{
			GetCommonBattleAnimeName(headId, CommonAnimeNameOpen, out fixHeadName, out fixBodyName);
			AddBundleNamesList(fixHeadName, ref fixList);
			AddBundleNamesList(fixBodyName, ref fixList);
		}
		return fixList;
	}
	
	/// <summary>
	/// Same naming as CreateUnitModel: large units yield only a model name such as "U_1_1" and an
	/// empty texture name; others yield "U_0_1" and, for the player side, texture "U_0_1_1_tex".
	/// </summary>
	private void GetUnitName(BattleSide side, string unitNo, bool fExUnit, out string fixModelName, out string fixTexName)
	{
		string bPrefix = "_1";
		
		switch(side)
		{
			default:
			case BattleSide.Player:
				bPrefix = "_1";
				break;
			case BattleSide.Enemys:
				bPrefix = "_2";
				break;
		}
		
		string exPrefix = "_1";
		if(fExUnit)
		{
			exPrefix = "_2";
		}
		
		//サイズ別処理
		if(ModelStaticData.GetUnitSize(unitNo) == UnitData.SIZE.LAEGE)
		{
			fixModelName = unitNo + bPrefix + exPrefix;
			fixTexName = string.Empty;
		}
		else
		{
			fixModelName = unitNo + "_0" + exPrefix;
			fixTexName = unitNo + "_0" + exPrefix + bPrefix + texturePrefix;
		}
	}
	
	/// <summary>
	/// Unit clip name as AddUnitAnimation builds it: unit animation prefix, '_' and action prefix.
	/// </summary>
	public void GetUnitAnimeName(string modelId, UnitAnimationType animeType, out string fixAnimeName)
	{
		string assetPreFix = ModelStaticData.GetUnitAnimPrefix(modelId) + "_";
		string animationPrefix = ModelStaticData.GetUnitAnimTypePrefix(animeType);
		
		string animName = assetPreFix + animationPrefix;
		
		fixAnimeName = animName;
	}
	
	/// <summary>
	/// With IsAnimIdleOnly only the idle clip is listed and the loop stops at i 0; otherwise all
	/// four unit clips. The empty texture name of large units is not added.
	/// </summary>
	public Dictionary<string,int> GetUnitBundleNames(BattleSide side, string unitNo, bool IsAnimIdleOnly = true, bool fExUnit = false)
	{
		Dictionary<string,int> fixList = new Dictionary<string, int>();
		
		string fixModelName;
		string fixTexName;
		
		GetUnitName(side, unitNo, fExUnit, out fixModelName, out fixTexName);
		AddBundleNamesList(fixModelName, ref fixList);
		if(fixTexName != string.Empty) AddBundleNamesList(fixTexName, ref fixList);
		
		string fixAnimeName;
		for(int i = 0, loopEnd = 4;i < loopEnd ; ++i)
		{
			if(IsAnimIdleOnly && i == 0)
			{
				GetUnitAnimeName(unitNo, UnitAnimationType.Idle, out fixAnimeName);
				AddBundleNamesList(fixAnimeName, ref fixList);
				break;
			}
			else
			{
				GetUnitAnimeName(unitNo, (UnitAnimationType)i, out fixAnimeName);
				AddBundleNamesList(fixAnimeName, ref fixList);			
			}
		}
		
		return fixList;
	}
	
	/// <summary>
	/// Always includes the shared eff_tex bundle, then each non-empty effect id.
	/// </summary>
	public Dictionary<string,int> GetAddEffectBundleNames(string wAtkEffect, string uAtkEffect, string uSelfEffect)
	{
		Dictionary<string,int> fixList = new Dictionary<string, int>();
		
		//テクスチャ関連
		AddBundleNamesList("eff_tex", ref fixList);
		
		//味方の攻撃エフェクト
		if(wAtkEffect != string.Empty) AddBundleNamesList(wAtkEffect, ref fixList);
		
		//敵の攻撃エフェクト
		if(uAtkEffect != string.Empty) AddBundleNamesList(uAtkEffect, ref fixList);
		
		//ユニットのバフエフェクト
		if(uSelfEffect != string.Empty) AddBundleNamesList(uSelfEffect, ref fixList);
		
		return fixList;
	}
	
	/// <summary>
	/// Last two characters of the name, e.g. "abcdefg_02" gives "02"; shorter names make Substring
	/// throw.
	/// </summary>
	private string GetCastleModelNameSuffix(string modelName)
	{
		return modelName.Substring(modelName.Length - 2, 2);
	}
	
	/// <summary>
	/// Names for one undamaged castle: model, one shadow texture, the side and level texture, and
	/// the move_loop clip. The shadow name is the first nine characters plus "1", so an id like
	/// "abcdefg_01" gives "abcdefg_01_shdw_tex", the file CreateCastleModel reads for the None
	/// state.
	/// </summary>
	public Dictionary<string,int> GetCastleObjectBundleNames(BattleSide side, int castleLevel, string castleModelId)
	{
		Dictionary<string,int> fixList = new Dictionary<string, int>();
		
		string modelName;
		string texName;
		
		modelName = GetCastleModelName(castleModelId, CastleManager.Status.None);
		AddBundleNamesList(modelName, ref fixList);
		
		//とりあえず一つ分しか使わないからな
		texName = castleModelId.Substring(0, 9) + 1 + "_shdw_tex";
		AddBundleNamesList(texName, ref fixList);
		
		texName = GetCastleTextureName(castleModelId, side, castleLevel) + texturePrefix;
		AddBundleNamesList(texName, ref fixList);
		
		//アニメーションはとりあえず一個でいいぞ
		string animPath = GetCastleModelNameSuffix(castleModelId) + "_move_loop";
		AddBundleNamesList(animPath, ref fixList);
		
		return fixList;
	}
	
	/// <summary>
	/// Names for a full battle: the castle model and shadow texture ("...1_shdw_tex" to
	/// "...3_shdw_tex") for Status values 0 to 2, the side and level texture, and clips for the
	/// first two Status values only, with change1 added for code "02". The heart machine model with
	/// its side suffix is listed last.
	/// </summary>
	public Dictionary<string,int> GetBattleObjectBundleNames(BattleSide side, int castleLevel, string castleModelId, string hmModelId)
	{
		Dictionary<string,int> fixList = new Dictionary<string, int>();
		
		string modelName;
		string texName;
		
		for(int i=0; i<3; ++i)
		{
			modelName = GetCastleModelName(castleModelId, (CastleManager.Status)i);
			AddBundleNamesList(modelName, ref fixList);
			
			texName = castleModelId.Substring(0, 9) + (i + 1) + "_shdw_tex";
			AddBundleNamesList(texName, ref fixList);
		}
		
		texName = GetCastleTextureName(castleModelId, side, castleLevel) + texturePrefix;
		AddBundleNamesList(texName, ref fixList);
		
		string animName;
		//とりあえずそんだけしかないのでハードにこのタイミングではやるよ
		for(int i=0; i<2; ++i)
		{
			animName = GetCastleStatusString((CastleManager.Status)i) + "_move_loop";
			AddBundleNamesList(animName, ref fixList);
			
			animName = GetCastleStatusString((CastleManager.Status)i) + "_hit";
			AddBundleNamesList(animName, ref fixList);
			
			if(GetCastleStatusString((CastleManager.Status)i).Equals("02"))
			{
				animName = GetCastleStatusString((CastleManager.Status)i) + "_change1";
				AddBundleNamesList(animName, ref fixList);
			}
			
			animName = GetCastleStatusString((CastleManager.Status)i) + "_change2";
			AddBundleNamesList(animName, ref fixList);
		}
		
		//HeartMachine
		//味方の開始時のみ
		if(side == BattleSide.Player)
		{
			modelName = hmModelId + "_1";
		}
		else
		{
			modelName = hmModelId + "_2";
		}
		AddBundleNamesList(modelName, ref fixList);
		
		return fixList;
	}
	
	/// <summary>
	/// Unlike AddBundleNamesList this accumulates: a new effect starts at carry and a repeated one
	/// adds carry, e.g. carry 2 then 3 gives 5. Empty names are ignored.
	/// </summary>
	public void AddEffectList(string effName,int carry, ref Dictionary<string,int> listDict)
	{
		if(effName != string.Empty)
		{
			if(!listDict.ContainsKey(effName))
			{
				listDict[effName] = carry;
			}
			else
			{
				listDict[effName] += carry;
			}
		}
	}
	
	/// <summary>
	/// Builds the same list as GetCastleObjectBundleNames, step for step.
	/// </summary>
	public Dictionary<string,int> GetCastleObjectBundleNamesWithAnimation(BattleSide side, int castleLevel, string castleModelId)
	{
		Dictionary<string,int> fixList = new Dictionary<string, int>();
		
		string modelName;
		string texName;
		
		modelName = GetCastleModelName(castleModelId, CastleManager.Status.None);
		AddBundleNamesList(modelName, ref fixList);
		
		//とりあえず一つ分しか使わないからな
		texName = castleModelId.Substring(0, 9) + 1 + "_shdw_tex";
		AddBundleNamesList(texName, ref fixList);
		
		texName = GetCastleTextureName(castleModelId, side, castleLevel) + texturePrefix;
		AddBundleNamesList(texName, ref fixList);
		
		//アニメーションはとりあえず一個でいいぞ
		string animPath = GetCastleModelNameSuffix(castleModelId) + "_move_loop";
		AddBundleNamesList(animPath, ref fixList);
		
		return fixList;
	}
}
