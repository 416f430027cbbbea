/*
 * Keeps one cached set of character resources per character id in
 * StaticGameVarbs.CharacterResourceDict, so that models, shadows and unit models loaded once can
 * be hidden across scene changes and cloned again later. NowModelSeveCache fills the dictionary
 * from the scene's character data, and SceneReleaseAllCharaResource later hides every entry under
 * a shared holder GameObject. The static checks answer whether the cache covers
 * StaticGameVarbs.CharacterList. The bundle-name methods list the asset bundles used by cached
 * battle characters and units. The Clone methods build fresh active copies from a cached entry,
 * and DestroyAllCharaResource or CacheGameObjDestroy tear everything down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// キャラリソースデータ（キャッシュ作成）
/// </summary>
public class CharaResourceData
{
	//==================================================================================================================
	//プロパティ＆インスタンス変数定義部
	//==================================================================================================================
	/// <summary> キャラアニメ </summary>
	public CharacterAnimationPlayer CharaAnim { get; set; }

	/// <summary> ユニットアニメ </summary>
	public UnitAnimationPlayer UnitAnim { get; set; }

	/// <summary> モデルコントロール </summary>
	public ModelBean Model { get; set; }
	
	/// <summary> シャドウ </summary>
	public GameObject ShadowModel { get; set; }
	
	/// <summary> ユニットモデル </summary>
	public GameObject UnitModel { get; set; }
	
	/// <summary> ユニットアイコンテクスチャ </summary>
	public Texture2D UnitIconTex { get; set; }

	/// <summary> 武器アイコンテクスチャ </summary>
	public Texture2D WeaponIconTex { get; set; }

	/// <summary> 衣装アイコンテクスチャ </summary>
	public Texture2D CostumeIconTex { get; set; }

	// ゲームオブジェ
	public static GameObject CacheGameObj { get; private set; }

	//==================================================================================================================
	//コンストラクタ
	//==================================================================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharaResourceData()
	{
		// Every instance shares one holder, so only the first construction creates it. Once Unity
		// has destroyed the holder, its overloaded null comparison reports null and a new holder
		// is built.
		if (CacheGameObj == null) {
			CacheGameObj = new GameObject();
			CacheGameObj.name = "CacheManager";
		}
	}

	/// <summary>
	/// シーン切り替え時に破棄されるリソースを隠し、破棄されないように移動やアニメの破棄を行う。
	/// </summary>
	public void SceneReleaseResource(){
		// Model is required because its Body is the part that gets reparented. Without it, the
		// shadow and unit model stay where they are as well.
		if(Model == null){
			Console.LogWarning("CacheManager ReleaseResource Model = null ");
			return;
		}
		// モデルを隠して、シーンが破棄されないようにヒエラルキー変更
		Model.Body.SetActive(false);
		// Passing false keeps the body's local position, rotation and scale values instead of
		// preserving its world pose under the holder.
		Model.Body.transform.SetParent(CacheGameObj.transform, false);

		// The shadow and unit models are each moved only when present; a missing shadow does
		// not stop the unit model from being moved.
		if(ShadowModel != null){
			ShadowModel.SetActive(false);
			ShadowModel.transform.SetParent(CacheGameObj.transform, false);
		}

		if(UnitModel == null){
			return;
		}
		UnitModel.SetActive(false);
		UnitModel.transform.SetParent(CacheGameObj.transform, false);
	}
	
	/// <summary>
	/// 全リソース破棄
	/// </summary>
	public void DestroyResource()
	{
		// Requires Model to be set, since Model.Body is read before anything else. Every field is
		// cleared afterwards, so the same instance then fails all of the check methods.
		UnityEngine.Object.Destroy(Model.Body);
		UnityEngine.Object.Destroy(ShadowModel);
		UnityEngine.Object.Destroy(UnitModel);

		UnitModel = null;
		ShadowModel = null;
		Model = null;
		UnitIconTex = null;
		WeaponIconTex = null;
		CostumeIconTex = null;
		CharaAnim = null;
		UnitAnim = null;
	}

	//=================================================
	//キャラキャッシュ配置用GameObjの破棄処理
	//=================================================
	/// <summary>
	///  キャラキャッシュ配置用GameObjの破棄処理
	/// </summary>
	public static void CacheGameObjDestroy()
	{
		// Character entries are torn down first while the dictionary still exists. The holder
		// itself is destroyed only if it is present.
		DestroyAllCharaResource();
		if (CacheGameObj == null) {
			return;
		}
		UnityEngine.Object.Destroy(CacheGameObj);
	}

	/// <summary>
	/// 1キャラリソース破棄
	/// </summary>
	public static void CacheResourceDestroy(int charaId)
	{
		// The entry is set to null, not removed, so the key stays in the dictionary. Callers that
		// iterate must therefore skip null values.
		if (StaticGameVarbs.CharacterResourceDict.ContainsKey(charaId) &&
			StaticGameVarbs.CharacterResourceDict[charaId] != null) {
			StaticGameVarbs.CharacterResourceDict[charaId].DestroyResource();
			StaticGameVarbs.CharacterResourceDict[charaId] = null;
		}
	}

	/// <summary>
	/// シーン切り替え時にリソースを配置したゲームオブジェクトを隠し、
	/// ゲーム終了まで破棄しないようにする
	/// </summary>
	public static void SceneReleaseAllCharaResource()
	{
		if (StaticGameVarbs.CharacterResourceDict == null) {
			//キャッシュがない場合
			return;
		}
		// The keys are copied to an array first because assigning or reading entries while
		// enumerating Keys directly would be unsafe if the loop body changed the dictionary.
		int[] ids = StaticGameVarbs.CharacterResourceDict.Keys.ToArray<int>();
		for (int i = 0; i < ids.Length; i++) {
			if(StaticGameVarbs.CharacterResourceDict[ids[i]] != null){
				StaticGameVarbs.CharacterResourceDict[ids[i]].SceneReleaseResource();
			}
		}
	}

	/// <summary>
	/// 全キャラリソース破棄
	/// </summary>
	public static void DestroyAllCharaResource()
	{
		if (StaticGameVarbs.CharacterResourceDict == null) {
			//キャッシュがない場合
			return;
		}
		// A key snapshot is used because CacheResourceDestroy assigns dict[key] = null. Setting a
		// value while enumerating Keys would invalidate the enumerator.
		int[] ids = StaticGameVarbs.CharacterResourceDict.Keys.ToArray<int>(); 
		for (int i = 0; i < ids.Length; i++) {
			CacheResourceDestroy(ids[i]);
		}
		StaticGameVarbs.CharacterResourceDict.Clear();
		// After this the dictionary is null, so every All...Check returns false. NowModelSeveCache
		// creates a new dictionary on its next call.
		StaticGameVarbs.CharacterResourceDict = null;
	}

	//キャラリソースが全て揃ってるか
	public static bool AllResourceCheck()
	{
		int CharaNum = 0;
		if (StaticGameVarbs.CharacterResourceDict == null) {
			return false;
		}
		// An empty cache fails here. Because of that, the later count comparison cannot succeed
		// with CharaNum 0, so a null or empty CharacterList always yields false.
		if (StaticGameVarbs.CharacterResourceDict.Count == 0) {
			return false;
		}
		if(StaticGameVarbs.CharacterList != null && StaticGameVarbs.CharacterList.Count != 0){
			CharaNum = StaticGameVarbs.CharacterList.Count;
		}
		// Counts must match exactly. For example, 3 characters in the list with 3 cached entries
		// passes to the per-entry loop, but 4 cached entries fails, even if all of them are
		// complete.
		if(StaticGameVarbs.CharacterResourceDict.Count != CharaNum){
			return false;
		}
		int[] ids = StaticGameVarbs.CharacterResourceDict.Keys.ToArray<int>(); 
		for (int i = 0; i < ids.Length; i++) {
			CharaResourceData resource = StaticGameVarbs.CharacterResourceDict[ids[i]];
			// Here an entry counts only if ResourceCheck passes: head, body, right weapon and
			// CharaAnim must all be set.
			if(resource == null || !resource.ResourceCheck()){
				return false;
			}
		}
		return true;
	}
	
	//キャラリソースが全て揃ってるか
	public static bool AllModelResourceCheck()
	{
		int CharaNum = 0;
		if (StaticGameVarbs.CharacterResourceDict == null) {
			return false;
		}
		if (StaticGameVarbs.CharacterResourceDict.Count == 0) {
			return false;
		}
		if(StaticGameVarbs.CharacterList != null && StaticGameVarbs.CharacterList.Count != 0){
			CharaNum = StaticGameVarbs.CharacterList.Count;
		}
		if(StaticGameVarbs.CharacterResourceDict.Count != CharaNum){
			return false;
		}
		int[] ids = StaticGameVarbs.CharacterResourceDict.Keys.ToArray<int>(); 
		for (int i = 0; i < ids.Length; i++) {
			CharaResourceData resource = StaticGameVarbs.CharacterResourceDict[ids[i]];
			// This variant accepts entries that have only the head and body. Weapons and animation
			// are not required here.
			if(resource == null || !resource.ModelResourceCheck()){
				return false;
			}
		}
		return true;
	}
	
	//キャラリソースが全て揃ってるか
	public static bool AllWeaponResourceCheck()
	{
		int CharaNum = 0;
		if (StaticGameVarbs.CharacterResourceDict == null) {
			return false;
		}
		if (StaticGameVarbs.CharacterResourceDict.Count == 0) {
			return false;
		}
		if(StaticGameVarbs.CharacterList != null && StaticGameVarbs.CharacterList.Count != 0){
			CharaNum = StaticGameVarbs.CharacterList.Count;
		}
		if(StaticGameVarbs.CharacterResourceDict.Count != CharaNum){
			return false;
		}
		int[] ids = StaticGameVarbs.CharacterResourceDict.Keys.ToArray<int>(); 
		for (int i = 0; i < ids.Length; i++) {
			CharaResourceData resource = StaticGameVarbs.CharacterResourceDict[ids[i]];
			// This variant requires only the right-hand weapon on each entry.
			if(resource == null || !resource.WeaponResourceCheck()){
				return false;
			}
		}
		return true;
	}
	
	//キャラリソースが全て揃ってるか
	public static bool AllAnimResourceCheck(AnimationType type)
	{
		// Unlike the other checks, there is no comparison with CharacterList, so any non-empty
		// dictionary in which every entry can play the given type passes.
		if (StaticGameVarbs.CharacterResourceDict == null) {
			return false;
		}
		if (StaticGameVarbs.CharacterResourceDict.Count == 0) {
			return false;
		}
		int[] ids = StaticGameVarbs.CharacterResourceDict.Keys.ToArray<int>(); 
		for (int i = 0; i < ids.Length; i++) {
			CharaResourceData resource = StaticGameVarbs.CharacterResourceDict[ids[i]];
			if(resource == null || !resource.AnimResourceCheck(type)){
				return false;
			}
		}
		return true;
	}

	//キャラリソースが全て揃ってるか
	public static bool CharacterListAllModelResourceCheck(AnimationType type = AnimationType.Idle)
	{
		int CharaNum = 0;
		if(StaticGameVarbs.CharacterList != null && StaticGameVarbs.CharacterList.Count != 0){
			CharaNum = StaticGameVarbs.CharacterList.Count;
		}
		// The model check already compares the dictionary with CharacterList, so this repeated
		// count check adds nothing new. Its order only matters because AllModelResourceCheck
		// returns false before the dictionary could be read while null.
		if(!AllModelResourceCheck()){
			return false;
		}
		if(StaticGameVarbs.CharacterResourceDict.Count != CharaNum){
			return false;
		}
		if(!AllAnimResourceCheck(type)){
			return false;
		}
		return true;
	}

	/// <summary>
	/// リソースが全て揃ってるか
	/// </summary>
	/// <returns></returns>
	public static bool HomeCharacterListAllModelResourceCheck(Dictionary<AgeType, IdleAnimType> a_ageOrder)
	{
		if (!AllModelResourceCheck()) {
			return false;
		}

		// Walks CharacterList rather than the dictionary. Each character needs a cached entry, an
		// idle animation entry for its age in a_ageOrder, and that idle animation must be
		// playable.
		for (int i = 0; i < StaticGameVarbs.CharacterList.Count; ++i) {
			CharaStatusData status = StaticGameVarbs.CharacterList[i];
			if (!StaticGameVarbs.CharacterResourceDict.ContainsKey(status.Chara.Id)) {
				return false;
			}
			// The age comes from the character's model id. The caller's map picks the idle variant
			// per age, and ModelCreator converts that variant into the AnimationType to test.
			AgeType _bt = ModelCreator.GetCharaAge(status.Chara.ModelId);
			if (!a_ageOrder.ContainsKey(_bt)) {
				return false;
			}

			IdleAnimType _iAType = a_ageOrder[_bt];
			AnimationType _type = Toolbox.Get<ModelCreator>().GetIdleAnimationType(_iAType);
			if (!StaticGameVarbs.CharacterResourceDict[status.Chara.Id].AnimResourceCheck(_type)) {
				return false;
			}
		}
		return true;
	}
	
	//インスタンス変数を全てチェック
	public bool ResourceCheck()
	{
		// This is the strictest per-entry check: model parts, then the right weapon, then the
		// presence of CharaAnim. No animation type is tested here.
		if (!ModelResourceCheck()) {
			return false;
		} 
		if (!WeaponResourceCheck()) {
			return false;
		}
		if (CharaAnim == null) {
			return false;
		}
		return true;
	}
	//武器インスタンス変数をチェック
	public bool WeaponResourceCheck()
	{
		// Only WeaponR is required. WeaponL is optional and is validated only by
		// CloneCharaResourceCheck.
		if (Model == null || Model.WeaponR == null) {
			return false;
		}
		return true;
	}
	//モデルインスタンス変数をチェック
	public bool ModelResourceCheck()
	{
		if (Model == null || Model.Head == null || Model.Body == null ) {
			return false;
		}
		return true;
	}
	//アニメーションインスタンス変数をチェック　指定したAnimationTypeしかチェックしない
	public bool AnimResourceCheck(AnimationType type)
	{
		if (CharaAnim == null) {
			return false;
		}
		// Only the one requested type is tested, so an entry that passes for Idle may still be
		// unable to play other animations.
		if (!CharaAnim.AnimPlayCheck(type)) {
			return false;
		}
		return true;
	}
	//配置要求無しで現在播いていてアニメの付いたモデルをキャッシュする
	public static void NowModelSeveCache(List<CharaDataSet> charaDataList){
		// The first call after DestroyAllCharaResource recreates the dictionary here.
		if (StaticGameVarbs.CharacterResourceDict == null) {
			StaticGameVarbs.CharacterResourceDict = new Dictionary<int, CharaResourceData>();
		}
		// When the cache size differs from CharacterList, every entry whose head and body exist is
		// written, overwriting any existing entry with the same id. When sizes match, only broken
		// entries are replaced.
		if(StaticGameVarbs.CharacterResourceDict.Count != StaticGameVarbs.CharacterList.Count){			
			for(int i_cnt = 0; i_cnt < charaDataList.Count; i_cnt++){
				if(charaDataList[i_cnt].Resource != null && charaDataList[i_cnt].Resource.ModelResourceCheck()){
					int id = charaDataList[i_cnt].Status.Chara.Id;
					StaticGameVarbs.CharacterResourceDict[id] = charaDataList[i_cnt].Resource;
				}
			}
		}else{
			for (int i_cnt = 0; i_cnt < charaDataList.Count; i_cnt++) {
				if(charaDataList[i_cnt].Status == null){
					continue;
				}
				int id = charaDataList[i_cnt].Status.Chara.Id;
				if(StaticGameVarbs.CharacterResourceDict.ContainsKey(id)){
					// Entries that already pass the full ResourceCheck are kept, so the scene's
					// copy does not overwrite a complete cached one.
					if(StaticGameVarbs.CharacterResourceDict[id] != null && StaticGameVarbs.CharacterResourceDict[id].ResourceCheck()){
						continue;
					}
				}else{
					// A missing id is only logged. Execution falls through, so the entry is still
					// added below and the dictionary grows past the CharacterList count.
					Console.LogErrorFormat("StaticGameVarbs.CharacterResourceDict Not ContainsKey\nId = {0}\nCharaName = {1}", id, charaDataList[i_cnt].Status.Chara.Name);
				}
				StaticGameVarbs.CharacterResourceDict[id] = charaDataList[i_cnt].Resource;
			}
		}
	}

	//backgroundLoad
	public static HashSet<string> BattleUnitResourceBundleNameList()
	{
		if (StaticGameVarbs.CharacterResourceDict == null) {
			return null;
		}
		HashSet<string> bundleNameList = new HashSet<string>();
		int[] ids = StaticGameVarbs.CharacterResourceDict.Keys.ToArray<int>(); 
		for (int i = 0; i < ids.Length; i++) {
			// Null entries left by CacheResourceDestroy, and characters without a unit, add no
			// bundles.
			if(StaticGameVarbs.CharacterResourceDict[ids[i]] == null || StaticGameVarbs.CharacterResourceDict[ids[i]].UnitModel == null){
				continue;
			}
			// The unit's size is looked up by the GameObject name, which CloneUnitResource also
			// keeps equal to the cached name.
			UnitData.SIZE size = ModelStaticData.GetUnitSize(StaticGameVarbs.CharacterResourceDict[ids[i]].UnitModel.name);
			if(size == UnitData.SIZE.LAEGE ){
				continue; // 大型ユニットは出さない
			}
			string unitId = StaticGameVarbs.CharacterResourceDict[ids[i]].UnitModel.name;

			// Bundle names are the dictionary keys. Collecting them into the HashSet removes
			// duplicates when several characters share a unit's bundles.
			Dictionary<string, int> unitBundleNames = Toolbox.Get<ModelCreator>().GetUnitBundleNames(BattleSide.Player ,unitId, true);
			if( unitBundleNames == null ) {
				Console.LogError("unitBundleNames Error");
			}
			
			string[] unitBundles = unitBundleNames.Keys.ToArray();
			for (int idx=0 ; idx<unitBundles.Length ; ++idx)
			{
				bundleNameList.Add(unitBundles[idx]);
			}
		}
		return bundleNameList;
	}
	
	public static HashSet<string> BattleCharaResourceBundleNameList()
	{
		if (StaticGameVarbs.CharacterResourceDict == null) {
			return null;
		}
		HashSet<string> bundleNameList = new HashSet<string>();
		// First pass: adds head and body bundles for every battle character whose cached model
		// matches its chara, costume and weapon ids.
		for (int i=0 ; i<StaticGameVarbs.BattleInObjects.Player.Characters.Count ; ++i) {
			CharaStatusData status = StaticGameVarbs.BattleInObjects.Player.Characters[i];
			Dictionary<string, int> charaBundleNames = null;
			string[] charaBundles = null;
			if (!StaticGameVarbs.CharacterResourceDict.ContainsKey(status.Chara.Id) ||  
				StaticGameVarbs.CharacterResourceDict[status.Chara.Id] == null ||
				!StaticGameVarbs.CharacterResourceDict[status.Chara.Id].CloneCharaResourceCheck(status.Chara.ModelId, status.Costume.ModelId, status.Weapon.ModelId)) {
				continue;
			}
			charaBundleNames = Toolbox.Get<ModelCreator>().GetHeadBodyBundleNames(status.Chara.ModelId, status.Costume.ModelId);
			if( charaBundleNames == null ) {
				Console.LogError("charaBundleNames Error");
			}
			charaBundles = charaBundleNames.Keys.ToArray();
			for (int idx=0 ; idx<charaBundles.Length ; ++idx)
			{
				bundleNameList.Add(charaBundles[idx]);
			}
		}
		// Second pass: removes the bundles of characters without a matching cache. For example, a
		// matching character with {h1, b1} and a non-matching one with {h1, b2} leaves {b1},
		// because h1 is needed by a model that still has to be loaded.
		for (int i=0 ; i<StaticGameVarbs.BattleInObjects.Player.Characters.Count ; ++i) {
			CharaStatusData status = StaticGameVarbs.BattleInObjects.Player.Characters[i];
			Dictionary<string, int> charaBundleNames = null;
			string[] charaBundles = null;
			if (StaticGameVarbs.CharacterResourceDict.ContainsKey(status.Chara.Id) &&  
				StaticGameVarbs.CharacterResourceDict[status.Chara.Id] != null &&
				StaticGameVarbs.CharacterResourceDict[status.Chara.Id].CloneCharaResourceCheck(status.Chara.ModelId, status.Costume.ModelId, status.Weapon.ModelId)) {
				//既にロード済みモデルを使用している
				continue;
			}
			charaBundleNames = Toolbox.Get<ModelCreator>().GetHeadBodyBundleNames(status.Chara.ModelId, status.Costume.ModelId);
			if( charaBundleNames == null ) {
				Console.LogError("charaBundleNames Error");
			}
			charaBundles = charaBundleNames.Keys.ToArray();
			for (int idx=0 ; idx<charaBundles.Length ; ++idx)
			{
				bundleNameList.Remove(charaBundles[idx]);
			}
		}
		return bundleNameList;
	}
	
	// キャラアニメーション用
	public static HashSet<string> BattleCharaAnimResourceBundleNameList()
	{
		if (StaticGameVarbs.CharacterResourceDict == null) {
			return null;
		}
		HashSet<string> bundleNameList = new HashSet<string>();
		for (int i=0 ; i<StaticGameVarbs.BattleInObjects.Player.Characters.Count ; ++i) {
			CharaStatusData status = StaticGameVarbs.BattleInObjects.Player.Characters[i];
			Dictionary<string, int> charaBundleNames = null;
			string[] charaBundles = null;
			if (!StaticGameVarbs.CharacterResourceDict.ContainsKey(status.Chara.Id) ||  
				StaticGameVarbs.CharacterResourceDict[status.Chara.Id] == null ||
				!StaticGameVarbs.CharacterResourceDict[status.Chara.Id].CloneCharaResourceCheck(status.Chara.ModelId, status.Costume.ModelId, status.Weapon.ModelId)) {
				continue;
			}
			// Same two-pass add-then-remove scheme as the head and body list, but over weapon
			// bundles loaded with IdleAndAttack animations.
			charaBundleNames = Toolbox.Get<ModelCreator>().GetWeaponBundleNames(status.Chara.ModelId, status.Weapon.ModelId, LoadAnimType.IdleAndAttack);
			if (charaBundleNames == null) {
				Console.LogError("weaponBundleNames Error");
			}

			charaBundles = charaBundleNames.Keys.ToArray();
			for (int idx=0 ; idx<charaBundles.Length ; ++idx)
			{
				bundleNameList.Add(charaBundles[idx]);
			}
		}
		for (int i=0 ; i<StaticGameVarbs.BattleInObjects.Player.Characters.Count ; ++i) {
			CharaStatusData status = StaticGameVarbs.BattleInObjects.Player.Characters[i];
			Dictionary<string, int> charaBundleNames = null;
			string[] charaBundles = null;
			if (StaticGameVarbs.CharacterResourceDict.ContainsKey(status.Chara.Id) &&  
				StaticGameVarbs.CharacterResourceDict[status.Chara.Id] != null &&
				StaticGameVarbs.CharacterResourceDict[status.Chara.Id].CloneCharaResourceCheck(status.Chara.ModelId, status.Costume.ModelId, status.Weapon.ModelId)) {
				//既にロード済みモデルを使用している
				continue;
			}
			charaBundleNames = Toolbox.Get<ModelCreator>().GetWeaponBundleNames(status.Chara.ModelId, status.Weapon.ModelId, LoadAnimType.IdleAndAttack);
			if (charaBundleNames == null) {
				Console.LogError("weaponBundleNames Error");
			}
			charaBundles = charaBundleNames.Keys.ToArray();
			
			for (int idx=0 ; idx<charaBundles.Length ; ++idx)
			{
				bundleNameList.Remove(charaBundles[idx]);
			}
		}
		return bundleNameList;
	}

	//======================================================================
	//存在するリソースからクローンを作る
	//======================================================================
	
	/// <summary>
	/// キャラモデルのクローンが正しいか
	/// </summary>
	public bool CloneCharaResourceCheck(string headNo, string bodyNo, string weaponId)
	{
		// A clone is valid only when the cached GameObject names equal the requested ids, so
		// renaming a cached object makes its entry unusable for cloning.
		if(Model == null || Model.WeaponR == null || Model.WeaponR.name != weaponId || Model.Body.name != bodyNo || Model.Head.name != headNo) {
			return false;
		}
		if (Model.WeaponL != null)
		{
			// A left-hand object is allowed only when its name equals the bow-arrow prefix derived
			// from weaponId. When WeaponL is null, this check is skipped.
			string changeBowArrow = ModelStaticData.GetChangeBowArrowPrefix(weaponId);
			if (Model.WeaponL.name != changeBowArrow) {
				Console.Log("Model WeaponL Wrong");
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// キャラモデルのクローン作成
	/// </summary>
	public ModelBean CloneCharaResource(string headNo, string bodyNo, string weaponId)
	{
		// A mismatch returns null and instantiates nothing, so callers must load a model
		// themselves.
		if(!CloneCharaResourceCheck(headNo, bodyNo, weaponId)){
			return null;
		}
		//キャラクターを複製
		GameObject body = UnityEngine.Object.Instantiate(Model.Body);
		GameObject head = null;
		body.name = Model.Body.name;
		body.SetActive(true);
		// The clone gets the Default layer on every child, whatever layer the cached original had.
		Utility.SetLayerRecursively(body, "Default");
		// The head is looked up by its cached name under the head bone, then re-centred on that
		// bone.
		Transform headBoneChild = body.transform.FindChild("reference/root/spine/head" + "/" + Model.Head.name);
		if (headBoneChild == null) {
			Console.LogError("CloneCharaResource head Transform null");
		}
		head = headBoneChild.gameObject;

		head.transform.localPosition = Vector3.zero;

		//武器を複製
		Transform weaponRBoneChild = null;
		GameObject colloder = null;
		GameObject wappon = null;
		if (Model.WeaponType == WeaponType.Bow) {
			// For bows, the WeaponR-named object is taken from the left-hand bone and kept as
			// colloder. The WeaponL-named object is then looked up on the right-hand bone.
			weaponRBoneChild = body.transform.FindChild("reference/root/spine/l_arm/l_forearm/l_hand/l_weapon" + "/" + Model.WeaponR.name);
			if (weaponRBoneChild == null) {
				Console.LogError("CloneCharaResource l_weapon Transform null");
			}
			colloder = weaponRBoneChild.gameObject;
			if (colloder != null) {
				//弓の場合は左手の矢も付与
				weaponRBoneChild = body.transform.FindChild("reference/root/spine/r_arm/r_forearm/r_hand/r_weapon" + "/" + Model.WeaponL.name);
				if (weaponRBoneChild == null) {
					Console.LogError("CloneCharaResource r_weapon Transform null");
				}
				colloder.transform.localPosition = Vector3.zero;
				colloder.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
				colloder.SetActive(true);
			}
		} else {
			weaponRBoneChild = body.transform.FindChild("reference/root/spine/r_arm/r_forearm/r_hand/r_weapon" + "/" + Model.WeaponR.name);
			if (weaponRBoneChild == null) {
				Console.LogError("CloneCharaResource r_weapon Transform null");
			}
		}
		// In the bow branch weaponRBoneChild was reassigned, so wappon is the WeaponL-named
		// right-hand object. In the other branch it is the WeaponR object.
		wappon = weaponRBoneChild.gameObject;
		wappon.transform.localPosition = Vector3.zero;
		wappon.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		wappon.SetActive(true);
		
		//武器タイプ
		WeaponType weaponType = Model.WeaponType;
		// When the cached model carries no weapon type, it is derived from the cloned weapon's
		// name.
		if(weaponType == WeaponType.Non){
			weaponType = ModelStaticData.GetWeaponType(wappon.name);
		}
		ModelBean cloneModel = new ModelBean(
			Model.GenderType,
			weaponType,
			head,
			body,
			wappon,
			colloder
		);
		// The weapon trail is set up from the clone's final weapon type, after the ModelBean has
		// been built.
		Toolbox.Get<ModelCreator>().SetWeaponTrail(wappon, cloneModel.WeaponType);
		return cloneModel;
	}
	/// <summary>
	/// ユニットモデルのクローン作成
	/// </summary>
	public GameObject CloneUnitResource(BattleSide side, bool fExUnit)
	{
		if(UnitModel == null){
			return null;
		}
		UnitData.SIZE size = ModelStaticData.GetUnitSize(UnitModel.name);
		// Large units are never cloned, and their bundles are also skipped in
		// BattleUnitResourceBundleNameList.
		if(size == UnitData.SIZE.LAEGE ){
			return null; // 大型ユニットは出さない
		}
		//ユニットを複製
		GameObject unit = UnityEngine.Object.Instantiate(UnitModel);
		unit.name = UnitModel.name;
		unit.SetActive(true);

		size = ModelStaticData.GetUnitSize(unit.name);
		// 大きさを判定して、そのType用のデータをセット
		if (size == UnitData.SIZE.LAEGE) {
			//hitEffectScriptコピー時にParticleSortingLayerが既に他のオブジェにアタッチされてたら駄目なので削除
			ParticleSortingLayer parSortLayer = null;
			parSortLayer = unit.GetComponent<ParticleSortingLayer>();
			if(parSortLayer != null){
				UnityEngine.Object.Destroy(parSortLayer);
			}
		} else if (size != UnitData.SIZE.LAEGE && side == BattleSide.Enemys) {
			string baseId = "_2"; // 赤ユニット保証用
			string tailId = "_1"; // 青ユニット保証用 (exユニットは赤)
			if (fExUnit) {
				tailId = "_2";
			}
			string modelId = Toolbox.Get<ModelCreator>().InEffectAndExVariationMergeModelId(unit.name, tailId);
			// UnitSetChildrenTex returns the GameObject to use, which replaces the local reference
			// before the layer is set.
			unit = Toolbox.Get<ModelCreator>().GetAssetBundleLoader().UnitSetChildrenTex(unit, modelId + baseId);
		} else if (side == BattleSide.Enemys || fExUnit) {
			string tailId = "_1";
			switch (side) {
			case BattleSide.Player:
				tailId = "_1";
				break;
			case BattleSide.Enemys:
				tailId = "_2";
				break;
			}

			string sExtention = "_1";
			if (fExUnit) {
				sExtention = "_2";
			}
			string modelId = Toolbox.Get<ModelCreator>().InEffectAndExVariationMergeModelId(unit.name, sExtention);
			unit = Toolbox.Get<ModelCreator>().GetAssetBundleLoader().UnitSetChildrenTex(unit, modelId + tailId);
		}
		
		Utility.SetLayerRecursively(unit, "Default");
		return unit;
	}
	/// <summary>
	/// シャドウモデルのクローン作成
	/// </summary>
	public GameObject CloneShadowResource()
	{
		// No shadow yields null. Otherwise the copy keeps the cached name, is activated, and is
		// set to the Default layer like the other clones.
		if(ShadowModel == null){
			return null;
		}
		//シャドウを複製
		GameObject unit = UnityEngine.Object.Instantiate(ShadowModel);
		unit.name = ShadowModel.name;
		unit.SetActive(true);
		Utility.SetLayerRecursively(unit, "Default");
		return unit;
	}
}
