/*
 * Runs the character status screen. It builds one data entry and one unlocked-skill dictionary per
 * character in the global sort order, then loads the screen through a staged initialize state
 * machine. In cached mode all models are created at once. Otherwise the initially selected
 * character is loaded in OnStart, and OnUpdate downloads the remaining characters' bundles one at
 * a time. Each model is built under its own cache object and later reparented into one of three
 * display panels chosen by the current tab. Skill changes and equip/enhance/evolve requests go to
 * the server, and the replies update the screen or push the next scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// キャラクターステータス画面処理
/// </summary>
public class SceneCharacterStatus : SceneBase
{
	/// <summary>
	/// 画面キャラ情報の配列
	/// </summary>
	public List<CharaDataSet> CharaDataList { get; set; }
	/// <summary>
	/// ユニットスキル一覧
	/// </summary>
	public List<Dictionary<string, SkillData>> CharaUnlockSkills { get; set; }
	/// <summary>
	/// 選択中のスキルのID
	/// </summary>
	public int SelectSkillId { get; set; }
	/// <summary>
	/// 選択しているキャラ位置
	/// </summary>
	public int SelectId { get; set; }
	/// <summary>
	/// キャラリソースがキャッシュされているか
	/// </summary>
	public bool fCacheResources { get; set; }
	/// <summary>
	/// キャラ切り替え用リソース
	/// </summary>
	private class AttachModelData
	{
		/// <summary>
		/// Parent objects in one display panel. They receive the character body, the unit model
		/// whose name contains uni_l, uni_m or uni_s, and the shadow.
		/// </summary>
		public GameObject CharaObj {get;set;}
		public GameObject UnitlObj {get;set;}
		public GameObject UnitmObj {get;set;}
		public GameObject UnitsObj {get;set;}
		public GameObject ShadowObj {get;set;}
	}
	
	/// <summary>
	/// Path under the AnchorCharacterStatus object. Panel names PU_All_N and cache names
	/// Cache/PU_All_0N are appended to it.
	/// </summary>
	private const string FILE_DEF_PATH = "AnchorCenter/UIScaler";
	/// <summary>
	/// Bundle name sets indexed like CharaDataList. Unowned characters get an empty dictionary so
	/// the indices stay aligned.
	/// </summary>
	private List<Dictionary<string,int>> SortBundleNames;
	/// <summary>
	/// One cache object per CharaDataList entry. A character's models stay under it until
	/// SetAttachModel moves them into a panel.
	/// </summary>
	private GameObject[] m_CacheObjAll;
	private AttachModelData m_SelectObj;
	/// <summary>
	/// Three panels indexed by (int)currentScreen.StatusType, with parallel rotation and
	/// particle-controller arrays below.
	/// </summary>
	private AttachModelData[] m_SelectObjs;
	/// <summary>
	/// Rotations read from the scene before any drag. ChangeCharaUnit and SetAttachModel restore
	/// them to undo NowModelRotation.
	/// </summary>
	private Quaternion[] m_CharaDefRotArray;
	private Quaternion[] m_UnitlDefRotArray;
	private Quaternion[] m_UnitmDefRotArray;
	private Quaternion[] m_UnitsDefRotArray;
	/// <summary>
	/// Controller taken from each panel's Unitl object. It is reinitialized and played whenever a
	/// uni_l unit is shown there.
	/// </summary>
	private UnitParticleController[] m_UnitParticleControllerArray;
	private ScreenCharacterStatus currentScreen;
	/// <summary>
	/// Set by LoadProgressUpdate once m_LoadListProgress reaches m_LoadListMax.
	/// </summary>
	private bool m_fLoadComplete = false;
	private string[] m_BundleNames;
	private int m_LoadListMax;
	/// <summary>
	/// Index into CharaDataList of the next character to load in the background. Only
	/// LoadProgressUpdate advances it.
	/// </summary>
	private int m_LoadListProgress;
	/// <summary>
	/// For each owned character, in CharaDataList order, its index in
	/// StaticGameVarbs.CharacterList. It picks that character's bundle names.
	/// </summary>
	private List<int> m_LoadOrderList;
	/// <summary>
	/// Index of the character shown first. OnStart loads it, and the background sequence skips it.
	/// </summary>
	private int m_OldSelectId;
	/// <summary>
	/// Set when SetAttachModel could not attach because resources were not ready. OnUpdate retries
	/// while it is set.
	/// </summary>
	private bool m_UpdateAttachFlag;
	/// <summary>
	/// False until the first LoadProgressUpdate. That call finishes screen setup and starts the
	/// fade instead of advancing progress.
	/// </summary>
	private bool m_StartLoad;
	
	// 初期化時ロード用
	protected enum OnInitializeProcess : int
	{
		/// <summary>
		/// OnInitialize advances this with ++, so the declaration order is the execution order.
		/// </summary>
		Init = 0,
		LoadIconBundleCache,
		LoadScreen,
		LoadScreenTask,
		Completed,
	}
	private OnInitializeProcess m_InitLoadProcess;
	
	/// <summary>
	/// CharaDataList may already be set before creation, in which case it is not rebuilt. The
	/// method then chooses between cached mode (fCacheResources) and background loading.
	/// </summary>
	protected override void OnCreate()
	{
		PvCountSetter.SetIncrement(PvCountTypes.CharacterDetail);
		
		// FPSを60に上げる(FPS30化時のカクつきが目立つのでFPS60に切り替える)
		Application.targetFrameRate = 60;
		
		if(CharaDataList == null)
		{
			// One entry per character in the global sort order, owned or not.
			CharaDataList = new List<CharaDataSet>(StaticGameVarbs.UniqueCharaSortOrder.Count);
			CharaUnlockSkills = new List<Dictionary<string, SkillData>>();
			
			SetCharacterData();
		}
		
		StaticGameVarbs.EnhanceEvoClear();
		StaticGameVarbs.IsCharaDetailTransition = false;
		
		//切り替えキャラのリソースチェック（同時処理キャラ分リソースチェック）
		if (CharaResourceData.CharacterListAllModelResourceCheck(AnimationType.Idle))
		{
			//キャッシュされている場合の処理
			fCacheResources = true;
			// Returning here skips the Init assignment at the end. The field still holds its
			// default value, Init.
			return;
		}
		else
		{
			//全キャラのリソースチェック
			if (CharaResourceData.AllModelResourceCheck()) 
			{
				// When this check passes, the per-character bundle name list is rebuilt. Otherwise
				// any list already in StaticGameVarbs is used as is.
				StaticGameVarbs.AsyncCharaDetailsBundleNames = StaticGameVarbs.CreateAsyncAttachWeaponBundleNames();
			}
			
			//非同期リソースロード
			if (StaticGameVarbs.AsyncCharaDetailsBundleNames != null) 
			{
				m_fLoadComplete = false;
				m_LoadListProgress = 0;
				
				//初期表示のキャラ番号を探す
				for (int i = 0; i < CharaDataList.Count; i++)
				{
					//所持していない場合
					if(CharaDataList[i].Status == null)
					{
						continue;
					}
					
					if (CharaDataList[i].Status.Chara.Id == StaticGameVarbs.SelectCharaId) 
					{
						// If no owned character matches SelectCharaId, m_OldSelectId keeps its
						// default of 0.
						m_OldSelectId = i;
					}
				}
				
				SelectId = m_OldSelectId;
				
				// m_LoadOrderList has one entry per owned character, so listIndex advances only on
				// owned slots. Example: owned, unowned, owned gives [names[order[0]], {},
				// names[order[1]]].
				SortBundleNames = new List<Dictionary<string, int>>();
				
				int listIndex = 0;
				
				for (int i = 0; i < CharaDataList.Count; i++)
				{
					//所持していない場合データセットは無い
					if(CharaDataList[i].Status != null)
					{
						SortBundleNames.Add(StaticGameVarbs.AsyncCharaDetailsBundleNames[m_LoadOrderList[listIndex]]);	
						listIndex++;
					}
					else
					{
						SortBundleNames.Add(new Dictionary<string, int>());
					}
				}
				
				// Counts every slot, including unowned ones. Those are skipped later without
				// downloading.
				m_LoadListMax = SortBundleNames.Count;
			}
			else 
			{
				//キャッシュされている場合の処理
				fCacheResources = true;
			}
		}
		
		m_InitLoadProcess = OnInitializeProcess.Init;
	}
	
	/// <summary>
	/// Called repeatedly until it returns true. Each call runs at most one stage.
	/// </summary>
	protected override bool OnInitialize()
	{
		switch ( m_InitLoadProcess )
		{
		// 開始
		case OnInitializeProcess.Init:
			// Advancing before the icon load means the callback's second increment moves from
			// LoadIconBundleCache to LoadScreen. With no item list, both increments happen here at
			// once.
			m_InitLoadProcess++;
			// 武器アイコンをロード
			if (StaticGameVarbs.ItemBundleNameList != null)
			{
				IconCacheLoader.CreateOrderList(StaticGameVarbs.ItemBundleNameList.Keys.ToArray(), () =>
				{
					m_InitLoadProcess++;
				});
			}
			else
			{
				m_InitLoadProcess++;
			}
			break;
		// 武器アイコンロード待ち
		case OnInitializeProcess.LoadIconBundleCache:
			// Stays here until the icon loader callback advances the stage.
			break;
		// スクリーンをロード
		case OnInitializeProcess.LoadScreen:
			ScreenManager.SetScreen("ScreenCharacterStatus", null, () =>
			{
				// The callback stores the loaded screen and moves on to LoadScreenTask.
				currentScreen = ScreenManager.CurrentScreen as ScreenCharacterStatus;
				m_InitLoadProcess++;
			});
			break;
		// スクリーン初期化待ち
		case OnInitializeProcess.LoadScreenTask:
			// Waits until the screen reports IsTaskPlayer. In cached mode, every model is created
			// and the selected one attached at this point.
			if (currentScreen.IsTaskPlayer)
			{
				if (fCacheResources)
				{
					SetCacheCharacter();
					SetAttachModel(SelectId);
				}
				
				currentScreen.UpdateParameter(SelectId);
				m_InitLoadProcess++;
			}
			// Returns false even after advancing. The following call falls through to the
			// Completed comparison and returns true.
			return false;
		}
		
		return m_InitLoadProcess == OnInitializeProcess.Completed;
	}
	
	/// <summary>
	/// In cached mode the screen is shown and faded in here. Otherwise the fade-in waits for the
	/// first LoadProgressUpdate, after the initially selected character is ready.
	/// </summary>
	protected override bool OnStart()
	{
		if (fCacheResources) 
		{
			currentScreen.UpdateCharaIconAll();
			currentScreen.UpdateParameter(SelectId);
			
			//フェードイン開始
			ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
			//フェード中キャラアニメを止めていたのでFPSは60
			Application.targetFrameRate = 30;
		}
		else
		{
			//OnStart時の確認（まだキャッシュしていない場合はキャッシュ作成しつつ）
			if (CharaDataList[m_OldSelectId].Resource == null || !CharaDataList[m_OldSelectId].Resource.WeaponResourceCheck())
			{
				//非同期リソースロード
				ABAsyncCharaDownloads(m_OldSelectId, SortBundleNames);
			}
			else
			{
				//キャッシュされている場合はキャッシュから呼ぶ
				SetAsyncCacheCharacter(m_OldSelectId);
			}
		}
		
		return true;
	}
	
	protected override void OnUpdate()
	{
		//フェード中ではない場合アイドルアニメーションを強制実行
		if(!ScreenMaskFade.IsFading())
		{
			// Runs every frame outside fades so the shown character falls back to an idle motion
			// after an attack.
			IdleAnimPlay();
		}
		
		//キャラ3Dが存在しない場合はスプライトを表示
		if(currentScreen != null && currentScreen.LoadSprite != null && m_SelectObj != null && m_SelectObj.CharaObj.transform.childCount == 0 && !currentScreen.LoadSprite.gameObject.activeInHierarchy)
		{
			// Shows the loading sprite while the current panel's character parent has no children,
			// and hides it once a model is attached. The activeInHierarchy checks limit SetActive
			// to real changes.
			currentScreen.LoadSprite.gameObject.SetActive(true);
		}
		else if(currentScreen != null && currentScreen.LoadSprite != null &&  m_SelectObj != null && m_SelectObj.CharaObj.transform.childCount != 0 && currentScreen.LoadSprite.gameObject.activeInHierarchy)
		{
			currentScreen.LoadSprite.gameObject.SetActive(false);
		}

		// Cached mode has no background loading and no attach retries.
		if (fCacheResources)
		{
			return;
		}
		
		//通常のリソース取得、キャッシュ取得以外に3秒に一体ずつ順次リソースローディングしてキャッシュ成果する
		if(m_LoadListProgress < m_LoadListMax)
		{
			// ABAsyncCharaDownloads does nothing while a download runs, so calling it every frame
			// loads characters one after another.
			ABAsyncCharaDownloads(m_LoadListProgress, SortBundleNames);
		}
		
		//リソースが存在し、武器装着判定がtrueなら
		if (CharaDataList[SelectId].Resource != null && CharaDataList[SelectId].Resource.WeaponResourceCheck() && m_UpdateAttachFlag)
		{
			// The flag is cleared before the attach; SetAttachModel sets it again if resources are
			// still missing.
			m_UpdateAttachFlag = false;
			SetAttachModel(SelectId);
		}
	}
	
	protected override bool OnTerminate()
	{
		//モデルのローカルスケール値を戻す（変更されている為）
		for (int i = 0; i < m_UnitParticleControllerArray.Length; i++) 
		{
			// Restores unit scales changed by the particle controllers before resources are saved
			// and released.
			m_UnitParticleControllerArray[i].DetachReinstateScale();
		}
		
		// 次のシーンがキャラクター一覧の場合
		// シーン終了時に写さなくてよいモデルは消して一つにまとめる
		CharaResourceData.NowModelSeveCache(CharaDataList);
		
		// 写さなくていいリソースを削除
		CharaResourceData.SceneReleaseAllCharaResource();
		
		ScreenManager.ClearScreen(null);
		
		return true;
	}
	
	/// <summary>
	/// 所持キャラクターの情報をデセット
	/// </summary>
	private void SetCharacterData()
	{
		// For each id in UniqueCharaSortOrder, linearly searches the owned list. Example: sort
		// [5,7,9] and owned ids [9,5] give statuses [owned[1], null, owned[0]] and m_LoadOrderList
		// [1,0].
		m_LoadOrderList = new List<int>();

		int charaListCount = StaticGameVarbs.CharacterList.Count;

		// 全キャラクター分
		for(int i = 0, n = StaticGameVarbs.UniqueCharaSortOrder.Count; i < n; i++)
		{
			CharaDataSet data = new CharaDataSet();

			for(int j = 0; j < charaListCount; j++)
			{
				if(StaticGameVarbs.UniqueCharaSortOrder[i] != StaticGameVarbs.CharacterList[j].Chara.Id)
				{
					continue;
				}
				
				data.Status = StaticGameVarbs.CharacterList[j];
				m_LoadOrderList.Add(j);
				break;
			}
			
			// A resource is attached only for owned characters already in CharacterResourceDict.
			if (data.Status != null && StaticGameVarbs.CharacterResourceDict != null && StaticGameVarbs.CharacterResourceDict.ContainsKey(data.Status.Chara.Id))
			{
				data.Resource = StaticGameVarbs.CharacterResourceDict[data.Status.Chara.Id];
			}
			
			CharaDataList.Add(data);
			// Called for every entry, owned or not, so CharaUnlockSkills stays index-aligned with
			// CharaDataList.
			ListUpSkillData(data.Status);
		}
	}
	
	private void ListUpSkillData(CharaStatusData status)
	{
		// Keys are skill ids as strings. An unowned character gets an empty dictionary.
		Dictionary<string, SkillData> skillListData = new Dictionary<string, SkillData>();
		
		//所有キャラでない場合
		if(status == null)
		{
			CharaUnlockSkills.Add(skillListData);
			return;
		}
		
		List<int> ulockSkillIds = status.Skill.UnlockIds;
		// ToList builds a new list, so the status's own UnlockIds keeps its order. Example: [12,3]
		// is inserted as "3" then "12".
		ulockSkillIds = ulockSkillIds.OrderBy(s => s).ToList();
		
		for (int j = 0; j < ulockSkillIds.Count; j++ )
		{
			int ulockSkillId = ulockSkillIds[j];
			skillListData[ulockSkillId.ToString()] = SkillMaster.GetSkillData(ulockSkillId);
		}
		
		CharaUnlockSkills.Add(skillListData);
	}
	
	/// <summary>
	/// 非同期読み込み時に動的パラメータ設定
	/// </summary>
	private bool SetAsyncCacheCharacter(int index)
	{
		// Panels must exist before any model can be cached and later attached.
		if (!CreateCharacterDisplayObj())
		{
			return false;
		}
		
		if (!CreateCharacterModel(index))
		{
			return false;
		}
		
		return true;
	}
	/// <summary>
	/// キーにすべてのキャラクターの情報の配列を格納する
	/// </summary>
	/// <returns>成功 = true / 失敗 = false</returns>
	private bool SetCacheCharacter()
	{
		// Stops at the first failed model. Entries after it are left without models.
		if (!CreateCharacterDisplayObj())
		{
			return false;
		}
		
		for (int i = 0; i < CharaDataList.Count; i++)
		{
			if (!CreateCharacterModel(i))
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// シーン内で使用するキャラ表示用オブジェクトを作成し配列にキャッシュしておく
	/// </summary>
	/// <returns>成功 = true / 失敗 = false</returns>
	private bool CreateCharacterDisplayObj()
	{
		// Panels are looked up once and reused. The cache array is sized to CharaDataList on first
		// use.
		GameObject anchor = ScreenManager.GetGameObject("AnchorCharacterStatus");
		if (anchor == null)
		{
			return false;
		}
		
		bool result;
		int Max = CharaDataList.Count;
		if (m_CacheObjAll == null) 
		{
			m_CacheObjAll = new GameObject[Max];
		}
		//キャラモデル切り替え用パーツある場合に初回のみ
		if (m_SelectObjs == null)
		{
			//パネルごとに生成
			m_SelectObjs				= new AttachModelData[3];
			m_CharaDefRotArray			= new Quaternion[3];
			m_UnitlDefRotArray			= new Quaternion[3];
			m_UnitmDefRotArray			= new Quaternion[3];
			m_UnitsDefRotArray			= new Quaternion[3];
			m_UnitParticleControllerArray = new UnitParticleController[3];
			for (int i = 0; i < 3; i++) 
			{
				GameObject meObject;
				GameObject parent = null;
				m_SelectObjs[i] = new AttachModelData();
				// For i = 0 this finds AnchorCenter/UIScaler/PU_All_1, then children 3DPlayer_01,
				// 3DUnit_l_01, 3DUnit_m_01, 3DUnit_s_01 and 3DShadow_01.
				result = Utility.FindChildNullCheck(anchor.transform, FILE_DEF_PATH + "/PU_All_" + (i+1), out parent);
				if (result == false)
				{
					return false;
				}
				
				result = Utility.FindChildNullCheck(parent.transform, "3DPlayer_0" + (i+1), out meObject);
				if (result == false)
				{
					return false;
				}
			
				m_SelectObjs[i].CharaObj = meObject;
				// The rotation is recorded here, before any drag changes it, as the reset value
				// for this panel.
				m_CharaDefRotArray[i] = m_SelectObjs[i].CharaObj.transform.localRotation;
				
				result = Utility.FindChildNullCheck(parent.transform, "3DUnit_l_0" + (i+1), out meObject);
				if (result == false)
				{
					return false;
				}
				
				m_SelectObjs[i].UnitlObj = meObject;
				m_UnitlDefRotArray[i] = m_SelectObjs[i].UnitlObj.transform.localRotation;
				UnitParticleController unitPC = null;
				// Reads the particle controller from the Unitl object just found.
				Utility.ComponentNullCheck<UnitParticleController>(meObject, out unitPC);
				if (result == false)
				{
					return false;
				}
				m_UnitParticleControllerArray[i] = unitPC;
				
				result = Utility.FindChildNullCheck(parent.transform, "3DUnit_m_0" + (i+1), out meObject);
				if (result == false)
				{
					return false;
				}
				
				m_SelectObjs[i].UnitmObj = meObject;
				m_UnitmDefRotArray[i] = m_SelectObjs[i].UnitmObj.transform.localRotation;
				
				result = Utility.FindChildNullCheck(parent.transform, "3DUnit_s_0" + (i+1), out meObject);
				if (result == false)
				{
					return false;
				}
				
				m_SelectObjs[i].UnitsObj = meObject;
				m_UnitsDefRotArray[i] = m_SelectObjs[i].UnitsObj.transform.localRotation;
				
				result = Utility.FindChildNullCheck(parent.transform, "3DShadow_0" + (i+1), out meObject);
				if (result == false)
				{
					return false;
				}
				
				m_SelectObjs[i].ShadowObj = meObject;
			}
		}
		
		return true;
	}
	/// <summary>
	/// シーン内で使用するキャラ表示用モデルを作成し配列にキャッシュしておく
	/// </summary>
	/// <param name="index">登録するプレイヤーキャラの番号</param>
	/// <returns>成功 = true / 失敗 = false</returns>
	private bool CreateCharacterModel(int index)
	{
		// Fails unless the status screen is the current screen, since the cache objects live in
		// it.
		GameObject anchor = ScreenManager.GetGameObject("AnchorCharacterStatus");
		
		if (anchor == null || ScreenManager.CurrentScreenName != "ScreenCharacterStatus")
		{
			return false;
		}
		//キャラ用キャッシュオブジェ
		bool result = Utility.FindChildNullCheck(anchor.transform, FILE_DEF_PATH + "/Cache/PU_All_0" + (1 + index), out m_CacheObjAll[index]);
		if (result == false)
		{
			return false;
		}
		
		//アクティブにしないとラベル等子オブジェクトのawake,startが動かず日本語版以外で表示出来ない
		m_CacheObjAll[index].SetActive(true);
		
		//モデル生成
		CharaResourceData modBn = CharaDataList[index].Resource;
		
		CharaStatusData status = CharaDataList[index].Status;
		//所持キャラでない場合
		if (status == null) 
		{
			// Unowned slot: reports success with no model, leaving the cache object active.
			return true;
		}
		
		//現在使用しているキャラ為、戦闘中ならそっちも見る、もしくはこの画面
		if (status.Chara.Id == StaticGameVarbs.SelectCharaId) 
		{
			// When every model is cached in one loop, SelectId ends at the index matching
			// SelectCharaId.
			SelectId = index;
		}
		
		//リソースが存在してない場合
		if (modBn == null)
		{
			modBn = new CharaResourceData();
		}
		
		//キャラモデル生成
		modBn = modelCreator.CreateCharacterCacheModelNoneAdd2D(status.Chara.Id, m_CacheObjAll[index].transform, status.Chara.ModelId,
																		status.Costume.ModelId, status.Weapon.ModelId, AnimationType.Attack, IdleAnimType.None);
		
		//ユニットポートレートモデル生成
		modBn.UnitModel = modelCreator.CreateCacheUnitAdd2D(m_CacheObjAll[index].transform, status.Chara.Id, BattleSide.Player, status.Unit.ModelId, false, 0);
		modBn.ShadowModel = modelCreator.CreateShadowAdd2D(m_CacheObjAll[index].transform, status.Chara.Id);
		
		//ユニットの名前を探しやすいように
		modBn.UnitModel.name = status.Unit.ModelId;
		// Animation controllers come from CharacterResourceDict, which must already hold this
		// character id.
		modBn.CharaAnim = StaticGameVarbs.CharacterResourceDict[status.Chara.Id].CharaAnim;
		modBn.UnitAnim = StaticGameVarbs.CharacterResourceDict[status.Chara.Id].UnitAnim;
		modBn.ShadowModel.SetActive(false);
		
		//画面描画に関してはレイヤー最後まで
		Utility.SetLayerRecursively(m_CacheObjAll[index], "GUI");
		
		//生成した武器モデルを格納
		CharaDataList[index].Resource = modBn;
		
		//非表示しておく
		m_CacheObjAll[index].SetActive(false);
		
		return true;
	}
	
	/// <summary>
	/// シーン内で使用するキャラ表示用オブジェクトを削除
	/// </summary>
	private void DestroyChshCharacter()
	{
		// Destroys the current panel's parent objects and the children beneath every cache
		// object's direct children.
		UnityEngine.Object.Destroy(m_SelectObj.CharaObj);
		UnityEngine.Object.Destroy(m_SelectObj.UnitlObj);
		UnityEngine.Object.Destroy(m_SelectObj.UnitmObj);
		UnityEngine.Object.Destroy(m_SelectObj.UnitsObj);
		UnityEngine.Object.Destroy(m_SelectObj.ShadowObj);
		
		for(int i = 0; i < m_CacheObjAll.Length; i++)
		{
			foreach (Transform child in m_CacheObjAll[i].transform)
			{
	       		NGUITools.DestroyChildren(child);
	   		}
	   	}
	}
	
	/// <summary>
	/// 指定キャラのアタッチモデルを2Dキャラビューにセットする
	/// </summary>
	/// <param name="selectId">指定キャラID</param>
	public void SetAttachModel(int selectId)
	{
		// Shows the character at selectId in the panel for the current tab. It reparents models
		// from the cache object by name, sets visibility and animation per tab, and resets
		// rotations when the tab or character changes.
		if (currentScreen == null)
		{
			return;
		}
		
		//2Dキャラモデル更新（主にユニット名称等）
		currentScreen.UpdateParameter(selectId);
		
		//リソースが存在してない、該当オブジェがnullであれば処理終了
		if (CharaDataList[selectId].Resource == null || !CharaDataList[selectId].Resource.WeaponResourceCheck() || m_CacheObjAll[selectId] == null)
		{
			//武器装着判定有効
			m_UpdateAttachFlag = true;
			return;
		}
		
		//モデルのローカルスケール値を戻す（変更されている為）
		for (int i = 0; i < m_UnitParticleControllerArray.Length; i++) 
		{
			// Scales changed by the particle controllers are restored before models move between
			// panels.
			m_UnitParticleControllerArray[i].DetachReinstateScale();
		}
		
		//キャラモデル切り替え、子オブジェの親付け替え
		int childCount = 0;
		int tabIndex = (int)currentScreen.StatusType;
		// Each child is routed by name substring. A name with several matches ends under the last
		// matching parent. After a move, the next child shifts into this index, so the index is
		// decremented. Example: [cos_a, uni_l_b, x] moves cos_a and uni_l_b at index 0, then x
		// stays and the loop ends.
		for (; childCount < m_CacheObjAll[selectId].transform.childCount; childCount++) 
		{
			Transform mStakObj = m_CacheObjAll[selectId].transform.GetChild(childCount);
			Transform parent = mStakObj.parent;
			if (mStakObj.name.Contains("cos_")) 
			{
				mStakObj.SetParent(m_SelectObjs[tabIndex].CharaObj.transform, false);
			}
			if (mStakObj.name.Contains("uni_l"))
			{
				mStakObj.SetParent(m_SelectObjs[tabIndex].UnitlObj.transform, false);
				m_UnitParticleControllerArray[tabIndex].ReInitialize();
				m_UnitParticleControllerArray[tabIndex].Play(0);
			}
			if (mStakObj.name.Contains("uni_m")) 
			{
				mStakObj.SetParent(m_SelectObjs[tabIndex].UnitmObj.transform, false);
			}
			if (mStakObj.name.Contains("uni_s")) 
			{
				mStakObj.SetParent(m_SelectObjs[tabIndex].UnitsObj.transform, false);
			}
			if (mStakObj.name.Contains("shadow")) 
			{
				mStakObj.SetParent(m_SelectObjs[tabIndex].ShadowObj.transform, false);
			}
			
			//親が変わった場合は表示して、子の数が減った分インデックスを戻す
			if (parent != mStakObj.parent) 
			{
				mStakObj.gameObject.SetActive(true);
				childCount--;
			}
		}
		
		//初回の場合
		if (m_SelectObj == null)
		{
			// The first attach has no previous panel, so the current tab's panel becomes it.
			m_SelectObj = m_SelectObjs[tabIndex];
		}
		
		//別キャラの場合
		if (m_SelectObj != m_SelectObjs[tabIndex])
		{
			// The tab changed since the last attach. The selected character's body, unit and
			// shadow are moved from the old panel into this tab's panel.
			CharaDataList[selectId].Resource.Model.Body.transform.SetParent(m_SelectObjs[tabIndex].CharaObj.transform, false);
			
			Transform unitModel			= CharaDataList[selectId].Resource.UnitModel.transform;
			if (unitModel.name.Contains("uni_l")) 
			{
				unitModel.SetParent(m_SelectObjs[tabIndex].UnitlObj.transform, false);
				m_UnitParticleControllerArray[tabIndex].ReInitialize();
				m_UnitParticleControllerArray[tabIndex].Play(0);
			}
			if (unitModel.name.Contains("uni_m")) 
			{
				unitModel.SetParent(m_SelectObjs[tabIndex].UnitmObj.transform, false);
			}
			if (unitModel.name.Contains("uni_s")) 
			{
				unitModel.SetParent(m_SelectObjs[tabIndex].UnitsObj.transform, false);
			}
			CharaDataList[selectId].Resource.ShadowModel.transform.SetParent(m_SelectObjs[tabIndex].ShadowObj.transform, false);
		}
		
		//違うキャラ、違うタブに切り替わった際にタップで回転した角度を戻す処理を追加
		//タブ切り替わり時にAnimationのpositionx値がやばい事に成っているので初期値に戻してあげる
		if(m_SelectObj != m_SelectObjs[tabIndex] || selectId != SelectId)
		{
			// This runs before m_SelectObj is reassigned below, so it acts on the previously shown
			// panel's parents, using the defaults stored for tabIndex.
			m_SelectObj.CharaObj.transform.localRotation = m_CharaDefRotArray[tabIndex];
			m_SelectObj.UnitlObj.transform.localRotation = m_UnitlDefRotArray[tabIndex];
			m_SelectObj.UnitmObj.transform.localRotation = m_UnitmDefRotArray[tabIndex];
			m_SelectObj.UnitsObj.transform.localRotation = m_UnitsDefRotArray[tabIndex];
		}
		
		//モデルの表示切り替え
		m_SelectObj = m_SelectObjs[tabIndex];
		
		switch (currentScreen.StatusType)
		{
		// CHARA shows the armed body and all unit parents. WEAPON shows the armed body without
		// units. COSTUME hides the weapon, plays ExIdle and hides units.
		case STATUS_TAB_TYPE.CHARA:
			if (!m_SelectObj.CharaObj.activeInHierarchy) 
			{
				m_SelectObj.CharaObj.SetActive(true);
			}
			CharaDataList[selectId].Resource.Model.SetWeaponActive(true);
			// Attack cross-fades in over 0.17 seconds. IdleAnimPlay returns to idle once it ends.
			CharaDataList[selectId].Resource.CharaAnim.CrossFade(AnimationType.Attack, 0.17f);
			if (!m_SelectObj.UnitlObj.activeInHierarchy) 
			{
				m_SelectObj.UnitlObj.SetActive(true);
			}
			if (!m_SelectObj.UnitmObj.activeInHierarchy) 
			{
				m_SelectObj.UnitmObj.SetActive(true);
			}
			if (!m_SelectObj.UnitsObj.activeInHierarchy) 
			{
				m_SelectObj.UnitsObj.SetActive(true);
			}
			break;
		case STATUS_TAB_TYPE.WEAPON:
			if (!m_SelectObj.CharaObj.activeInHierarchy) 
			{
				m_SelectObj.CharaObj.SetActive(true);
			}
			CharaDataList[selectId].Resource.Model.SetWeaponActive(true);
			CharaDataList[selectId].Resource.CharaAnim.CrossFade(AnimationType.Attack, 0.17f);
			if (m_SelectObj.UnitlObj.activeInHierarchy) 
			{
				m_SelectObj.UnitlObj.SetActive(false);
			}
			if (m_SelectObj.UnitmObj.activeInHierarchy) 
			{
				m_SelectObj.UnitmObj.SetActive(false);
			}
			if (m_SelectObj.UnitsObj.activeInHierarchy) 
			{
				m_SelectObj.UnitsObj.SetActive(false);
			}
			break;
		case STATUS_TAB_TYPE.COSTUME:
			if (!m_SelectObj.CharaObj.activeInHierarchy) {
				m_SelectObj.CharaObj.SetActive(true);
			}
			CharaDataList[selectId].Resource.Model.SetWeaponActive(false);
			CharaDataList[selectId].Resource.CharaAnim.Play(AnimationType.ExIdle);
			if (m_SelectObj.UnitlObj.activeInHierarchy) 
			{
				m_SelectObj.UnitlObj.SetActive(false);
			}
			if (m_SelectObj.UnitmObj.activeInHierarchy) 
			{
				m_SelectObj.UnitmObj.SetActive(false);
			}
			if (m_SelectObj.UnitsObj.activeInHierarchy) 
			{
				m_SelectObj.UnitsObj.SetActive(false);
			}
			break;
		}
		
		//待機モーションではなかった場合に待機モーションを再生する
		if (!CharaDataList[selectId].Resource.UnitAnim.IsPlaying(AnimationType.Idle)) 
		{
			// The unit model's idle motion is restarted only if it has stopped.
			CharaDataList[selectId].Resource.UnitAnim.Play(AnimationType.Idle);
		}
	}
	
	/// <summary>
	/// 現在のキャラが本体モデルだった場合に待機モーションを再生する
	/// </summary>
	public void IdleAnimPlay()
	{
		//キャラデータが存在しない場合
		if(CharaDataList == null)
		{
			// Before SetCharacterData has run there is nothing to animate.
			return;
		}
		
		if (fCacheResources) 
		{
			// Nothing happens while the body is hidden, for example when ChangeCharaUnit shows
			// units instead.
			CharaResourceData resource = CharaDataList[SelectId].Resource;
			
			//キャラ非表示の場合があるので。
			if (resource != null && resource.Model != null && resource.Model.Body.activeInHierarchy && !resource.CharaAnim.IsPlaying(AnimationType.ExIdle) 
				&& !resource.CharaAnim.IsPlaying(AnimationType.Attack)) 
			{
				if (currentScreen.StatusType != STATUS_TAB_TYPE.COSTUME) 
				{
					CharaDataList[SelectId].Resource.CharaAnim.CrossFade(AnimationType.Idle, 0.3f);
				}
				else 
				{
					CharaDataList[SelectId].Resource.CharaAnim.CrossFade(AnimationType.ExIdle, 0.3f);
				}
			}
		}
		else
		{
			if(CharaDataList[SelectId].Resource != null && CharaDataList[SelectId].Resource.Model != null && 
				CharaDataList[SelectId].Resource.Model.Body.activeInHierarchy && 
				!CharaDataList[SelectId].Resource.CharaAnim.IsPlaying(AnimationType.Idle) 
				&& !CharaDataList[SelectId].Resource.CharaAnim.IsPlaying(AnimationType.Attack))
			{
				if (currentScreen.StatusType != STATUS_TAB_TYPE.COSTUME)
				{
					CharaDataList[SelectId].Resource.CharaAnim.CrossFade(AnimationType.Idle, 0.3f);
				}
				else
				{
					CharaDataList[SelectId].Resource.CharaAnim.CrossFade(AnimationType.ExIdle, 0.3f);
				}
			}
		}
	}
	
	/// <summary>
	/// アタッチしたモデルを切り離す
	/// </summary>
	public void RemoveAttachModel()
	{
		// Uses SelectId, so it returns whichever character SelectId indexes at the time of the
		// call to that character's cache object.
		if (CharaDataList[SelectId].Resource == null || !CharaDataList[SelectId].Resource.WeaponResourceCheck() || m_CacheObjAll[SelectId] == null) 
		{
			return;
		}
		
		CharaDataList[SelectId].Resource.Model.Body.transform.SetParent(m_CacheObjAll[SelectId].transform, false);
		CharaDataList[SelectId].Resource.UnitModel.transform.SetParent(m_CacheObjAll[SelectId].transform, false);
		CharaDataList[SelectId].Resource.ShadowModel.transform.SetParent(m_CacheObjAll[SelectId].transform, false);
	}
	
	/// <summary>
	/// 画面タブ変更時の処理
	/// </summary>
	public void ChangeCharaUnit()
	{
		// Rotations are reset on every tab; visibility is toggled only on the WEAPON tab.
		if (CharaDataList[SelectId].Resource == null || CharaDataList[SelectId].Resource.UnitModel == null)
		{
			return;
		}
		
		int tabIndex = (int)currentScreen.StatusType;
		
		//初回の場合
		if (m_SelectObj == null)
		{
			m_SelectObj = m_SelectObjs[tabIndex];
		}
		
		//右ドラッグ量の分だけ回転加算されているものが戻せないので戻せる様にする
		m_SelectObj.CharaObj.transform.localRotation = m_CharaDefRotArray[tabIndex];
		m_SelectObj.UnitlObj.transform.localRotation = m_UnitlDefRotArray[tabIndex];
		m_SelectObj.UnitmObj.transform.localRotation = m_UnitmDefRotArray[tabIndex];
		m_SelectObj.UnitsObj.transform.localRotation = m_UnitsDefRotArray[tabIndex];
		
		if (currentScreen.StatusType != STATUS_TAB_TYPE.WEAPON)
		{
			return;
		}
		
		//インデックスで反転
		//見えている方が見えてなくして、見えていない方を見えるようにする
		if (m_SelectObj.CharaObj.activeInHierarchy)
		{
			m_SelectObj.CharaObj.SetActive(false);
		}
		else 
		{
			m_SelectObj.CharaObj.SetActive(true);
			CharaDataList[SelectId].Resource.Model.Body.SetActive(true);
			CharaDataList[SelectId].Resource.Model.SetWeaponActive(true);
			CharaDataList[SelectId].Resource.CharaAnim.CrossFade(AnimationType.Attack, 0.17f);
		}
		if (m_SelectObj.UnitlObj.activeInHierarchy)
		{
			m_SelectObj.UnitlObj.SetActive(false);
		}
		else 
		{
			m_SelectObj.UnitlObj.SetActive(true);
			// Unit particles restart whenever the large unit parent becomes visible.
			m_UnitParticleControllerArray[tabIndex].ReInitialize();
			m_UnitParticleControllerArray[tabIndex].Play(0);
		}
		if (m_SelectObj.UnitmObj.activeInHierarchy)
		{
			m_SelectObj.UnitmObj.SetActive(false);
		}
		else 
		{
			m_SelectObj.UnitmObj.SetActive(true);
		}
		if (m_SelectObj.UnitsObj.activeInHierarchy)
		{
			m_SelectObj.UnitsObj.SetActive(false);
		}
		else 
		{
			m_SelectObj.UnitsObj.SetActive(true);
		}
		
		//待機モーションではなかった場合に待機モーションを再生する
		if (!CharaDataList[SelectId].Resource.UnitAnim.IsPlaying(AnimationType.Idle)) 
		{
			CharaDataList[SelectId].Resource.UnitAnim.Play(AnimationType.Idle);
		}
	}
	
	/// <summary>
	/// 非同期画面用キャラ武器リソースダウンロード
	/// </summary>
	/// <param name="index">ロードキャラ位置</param>
	/// <param name="AsyncBundleNames">ロードキャラのバンドルリソース</param>
	/// <return> 全ロードが完了した場合にtrueを返す</return>
	private bool ABAsyncCharaDownloads(int index, List<Dictionary<string,int>> AsyncBundleNames) 
	{
		//ダウンロード中でなく所定の個数ロードする
		if (!this.AssetBundleManager.IsDownloading && m_LoadListProgress < m_LoadListMax)
		{
			// An unowned slot yields an empty name array.
			m_BundleNames = AsyncBundleNames[index].Keys.ToArray();
			//キャラが存在しない場合のnull,0からスキップして振り直し
			if (CharaDataList[index].Status == null)
			{
				//次のリスト確認に
				LoadProgressUpdate();
				// Unowned slots are skipped without downloading, advancing progress at once.
				return true;
			}
			//リソースが存在し、武器が存在して入れば
			else if (CharaDataList[index].Resource != null && CharaDataList[index].Resource.WeaponResourceCheck())
			{
				//キャッシュ作成
				SetAsyncCacheCharacter(index);
				//次のリスト確認に
				LoadProgressUpdate();
			}
			else
			{
 				//進捗リストに並行して忘れずに配置する。
				this.AssetBundleManager.Download(m_BundleNames, ( bundle ) =>
 				{
					// Caching, release and progress happen only when DownloadCount equals
					// DownloadCountMax, once all requested bundles are counted. The captured index
					// identifies the character.
					if(AssetBundleManager.DownloadCount == AssetBundleManager.DownloadCountMax)
					{
						//リソース格納
						SetAsyncCacheCharacter(index);
						//ロードリソース削除
						AssetBundleManager.Release(m_BundleNames);
						//次のリスト確認に
						LoadProgressUpdate();
					}
				}, 
				() => 
				{
				}, 
				//拡張子指定 大文字指定は出来ない
				".bndl");
			}
		}
		return m_fLoadComplete;
	}
	
	/// <summary>
	/// ロードを進捗するリストを進める、初回はリスト描画
	/// </summary>
	public void LoadProgressUpdate()
	{
		//mStartLoad;である場合はフェード中なのでprogressをインクリメント、falseならリストだけ更新してあげる
		if (m_StartLoad)
		{
			m_LoadListProgress++;
		}
		else 
		{
			currentScreen.UpdateCharaIconAll();
			currentScreen.UpdateParameter(SelectId);
			SetAttachModel(SelectId);
			
			//フェードイン開始
			ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
			//フェード中キャラアニメを止めていたのでFPSは60
			Application.targetFrameRate = 30;
		}
		
		//falseになるのは一回だけ
		m_StartLoad				= true;
		
		// Skips the character already loaded first. Example: m_OldSelectId 2 and three slots:
		// loading 0 gives 1, loading 1 gives 2 then 3, which equals the max.
		if (m_LoadListProgress == m_OldSelectId)
		{
			//指定キャラが進捗リストにいた場合に一蹴する
			m_LoadListProgress++;
		}
		
		if (m_LoadListProgress == m_LoadListMax)
		{
			// Background loading ends; OnUpdate stops calling ABAsyncCharaDownloads.
			m_fLoadComplete		= true;
			Application.targetFrameRate = 30;
		}
	}
	
	/// <summary>
	/// 3Dキャラを回転させる処理
	/// </summary>
	/// <param name="vec">受け渡しスワイプ量</param>
	public void NowModelRotation(Vector2 vec)
	{
		//受け渡したScreenDragValueをかけて回転させる
		//Vector3.Upだと上が90度〜になった時に回転がおかしくなってしまうので真横に置き換える
		if (m_SelectObj.CharaObj.activeInHierarchy) 
		{
			// Pre-multiplying rotates about the parent's up axis by -vec.x degrees; vec.x 10 turns
			// 10 degrees the other way. With the body hidden, the three unit parents turn together
			// instead.
			m_SelectObj.CharaObj.transform.localRotation = Quaternion.AngleAxis(-vec.x , Vector3.up) * m_SelectObj.CharaObj.transform.localRotation;
		}
		else 
		{
			m_SelectObj.UnitlObj.transform.localRotation = Quaternion.AngleAxis(-vec.x , Vector3.up) * m_SelectObj.UnitlObj.transform.localRotation;
			m_SelectObj.UnitmObj.transform.localRotation = Quaternion.AngleAxis(-vec.x , Vector3.up) * m_SelectObj.UnitmObj.transform.localRotation;
			m_SelectObj.UnitsObj.transform.localRotation = Quaternion.AngleAxis(-vec.x , Vector3.up) * m_SelectObj.UnitsObj.transform.localRotation;
		}
	}
	
	#region 画面遷移処理関係
	/// <summary>
	/// ポップ遷移を命令する。
	/// </summary>
	public void SendPopButton()
	{
		// シーン終了で初期化
		SceneTerminal();
		
		// The selection is cleared before popping, so the previous scene does not reopen this
		// character.
		SceneManager.PopScene();
	}
	
	/// <summary>
	/// キャラプロフはじめメンバーに登録されたものをリセットする
	/// </summary>
	public void SceneTerminal()
	{
		StaticGameVarbs.SelectCharaId = 0;
	}
	#endregion
	
#region スキルチェンジ関連
	/// <summary>
	/// ユニットスキルを変更する命令を送信
	/// </summary>
	public void SendSkillChangeButton()
	{
		// A request is sent only when a skill is selected and differs from the current one.
		// Example: current 4 and selected 4 calls SetSkillDone(false) without a request.
		int charaId = CharaDataList[SelectId].Status.Chara.Id;
		int lastSkillId = CharaDataList[SelectId].Status.Skill.Id;
		//選択中のスキルIDが0じゃない且つ 最後に取得していたスキルIDと異なる場合はサーバーに設定命令を送る
		if (SelectSkillId != 0 && SelectSkillId != lastSkillId) 
		{
			// The request parameters are read from StaticGameVarbs.SendSetSkill by the SetSkill
			// request.
			StaticGameVarbs.SendSetSkill			= new Dictionary<string, int>();
			StaticGameVarbs.SendSetSkill["charaId"] = charaId;
			StaticGameVarbs.SendSetSkill["skillId"] = SelectSkillId;
			Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.SetSkill );
		} 
		else 
		{
			currentScreen.SetSkillDone(false);
		}
	}
	
	/// <summary>
	/// ユニットスキルセット命令が終了した時のメソッド
	/// </summary>
	public void ResponsedSetSkill()
	{
		// The new skill data is taken from the master, and the unlocked id list is carried over
		// from the previous skill object.
		List<int> ids = CharaDataList[SelectId].Status.Skill.UnlockIds;
		CharaDataList[SelectId].Status.Skill = SkillMaster.GetSkillData(SelectSkillId);
		CharaDataList[SelectId].Status.Skill.UnlockIds = ids;
		currentScreen.UpdateCharaSkillParameter(CharaDataList[SelectId].Status.Skill);
		currentScreen.SetSkillDone(true);
	}
#endregion
	
#region 装備・強化・進化処理
	/// <summary>
	/// 装備、強化、進化処理に移動する為のサーバー命令を行う
	/// </summary>
	/// <param name="ListType">アイテムリストタイプ</param>
	/// <param name="Category">アイテムリストカテゴリタイプ</param>
	public void SendEquipEnhancedEvoButton(ItemListType ListType, FilterCategory Category)
	{
		// The targets are stored in StaticGameVarbs for the next scene. The request is posted only
		// when the fade's callback runs.
		ServerConnectManager serverMgr = Toolbox.Get<ServerConnectManager>();
		StaticGameVarbs.ItListType			= ListType;
		StaticGameVarbs.FilCategory			= Category;
		StaticGameVarbs.SelectEquipCharaId	= CharaDataList[SelectId].Status.Chara.Id;
		
		//フェードアウトを合図に戻るシーンをプッシュ型に入れる
		ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 1.2f, 0.3f, true, () => 
		{
			// Change posts CarryItems, SelectBase posts EnhancementItems, and SelectEvolution
			// posts EvoCarryItems; ResponsedEquipEnhancedEvo maps these back to scenes.
			switch(ListType)
			{
				//アイテム装備変更（装備リストから遷移）
				case ItemListType.Change:
					serverMgr.PostRequest(ReqID.CarryItems);
					break;
				//強化場（アイテムの強化から遷移）
				case ItemListType.SelectBase:
					serverMgr.PostRequest(ReqID.EnhancementItems);
					break;
				//進化場（アイテムの進化から遷移）
				case ItemListType.SelectEvolution:
					serverMgr.PostRequest(ReqID.EvoCarryItems);
					break;
				default:
					Console.LogError("Not ListType");
					break;
			}
		});
	}
	
	/// <summary>
	/// 装備、強化、進化サーバー命令が終了した時のメソッドを行うメソッド（この命令が終了してからシーン遷移を行う
	/// </summary>
	/// <param name="fSuccess">サーバー命令が成功した場合にtrue</param>
	/// <param name="rId">処理が終了したサーバー命令リクエストID</param>
	public void ResponsedEquipEnhancedEvo(bool fSuccess, ReqID rId)
	{
		// Input is re-enabled on both success and failure.
		ScreenManager.SetEventReceiver(true);
		
		if(fSuccess)
		{
			// When the pushed scene returns, this screen's creation matches SelectCharaId to pick
			// the character shown first, and restores the stored tab type.
			StaticGameVarbs.SelectCharaId = StaticGameVarbs.SelectEquipCharaId;
			StaticGameVarbs.SelectCharaDetailTabType = currentScreen.StatusType;
			StaticGameVarbs.IsCharaDetailTransition = true;
			
			switch(rId)
			{
				//強化リストから遷移
				case ReqID.EnhancementItems:
					//プッシュ型シーン
					SceneManager.PushScene("SceneReinforce");
					break;
				//進化リストから遷移
				case ReqID.EvoCarryItems:
					//プッシュ型シーン
					SceneManager.PushScene("SceneEvolution");
					break;
				//アイテム装備変更から遷移
				case ReqID.CarryItems:
					//プッシュ型シーン
					SceneManager.PushScene("SceneItemList");
					break;
				default:
					Console.LogError("Not ReqID");
					break;
			}
		}
		else
		{
			//フェードイン開始
			ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
			Application.targetFrameRate = 30;
		}
	}
#endregion 装備・強化・進化処理
}
