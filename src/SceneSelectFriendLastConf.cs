/*
 * Runs a scene with two screens: a helper (friend) picker and a final party confirmation before
 * battle. OnCreate queues tasks that build both GUI anchors, fill FriendList from
 * StaticGameVarbs.HelperList and open the helper screen. Helper bundles then download one helper
 * at a time through AsyncCharaDownloads, which advances m_loadListProgress up to m_loadListMax and
 * then re-enables the reload button. Moving to confirmation builds ConfirmationPlayerList from the
 * battle party, and its last slot takes over the chosen helper's model at FriendList[SelectIndex];
 * LastConfirmationModelToFriend hands that model back. Both paths share SelectIndex,
 * m_nowBundleNames and the Model3DAll slot arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Many methods index FriendList[SelectIndex] without a range check, so SelectIndex must be set to
/// a valid helper index before the confirmation or PvP paths run.
/// </summary>
public class SceneSelectFriendLastConf : SceneBase
{
	/// <summary>
	/// キャラは4体まで
	/// </summary>
	public const int PLAY_CHARACTER_MAX = 4;

	//Anchor名
	/// <summary>
	/// アンカー名
	/// </summary>
	public const string ANCHOR_SELECTFRIEND 		= "AnchorSelectFriend";
	/// <summary>
	/// アンカー名
	/// </summary>
	public const string ANCHOR_LASTCONFIRMATION 	= "AnchorLastConfirmation";

	//Screen名
	/// <summary>
	/// スクリーン名
	/// </summary>
	public const string SCREEN_SELECTFRIEND 		= "ScreenSelectFriend";
	/// <summary>
	/// スクリーン名
	/// </summary>
	public const string SCREEN_LASTCONFIRMATION 	= "ScreenLastConfirmation";

	/// <summary>
	/// Both screen references are filled from ScreenManager.CurrentScreen in callbacks and set back
	/// to null when the scene leaves that screen. Several methods treat null as "not on this
	/// screen" and return early.
	/// </summary>
	private ScreenSelectFriend			m_screenSelectFriend			= null;
	private ScreenLastConfirmation		m_screenLastConfirmation		= null;

	//--データ--//
	/// <summary>
	/// helper更新用　古いB&Nデータ
	/// </summary>
	private List<Dictionary<string, int>> m_oldAsyncHelperBundleNames = null;
	/// <summary>
	/// 変更するヘルパーのindex
	/// </summary>
	public int SelectIndex { private get; set; }
	/// <summary>
	/// フレンドポインターのモデルのリスト
	/// </summary>
	public List<CharaDataSet>	FriendList				{ get; private set; }
	/// <summary>
	/// 最終確認のプレイヤーリストのモデルのリスト
	/// </summary>
	public List<CharaDataSet>	ConfirmationPlayerList	{ get; private set; }
	/// <summary>
	/// どのヘルパーが何キャラモデルを生成しているかの　一括破棄用
	/// </summary>
	private Model3DAll[]		m_friendObjAll			= null;
	/// <summary>
	/// どのプレイヤーが何キャラモデルを生成しているかの　一括破棄用
	/// </summary>
	private Model3DAll[]		m_playerObjAll			= null;
	/// <summary>
	/// 今ローディング中のB&Nキーを取得する
	/// </summary>
	public string[] NowBundleNames
	{
		// The array is reassigned by each download step and by WaitListedProc, so it holds only
		// the batch that was assigned most recently.
		get { return m_nowBundleNames; }
	}

	//--通常のモデル--//
	/// <summary>
	/// シーン初期化のタスク
	/// </summary>
	private TaskPlayer		m_taskPlayer				= null;
	/// <summary>
	/// AnchorGUI プレイヤーポインター選択時のプレイヤーモデル　生成するアンカー
	/// </summary>
	private GameObject		m_anchorSelectFriend		= null;
	/// <summary>
	/// AnchorGUI 最終確認時のパーティーモデル　生成するアンカー
	/// </summary>
	private GameObject		m_anchorLastConfirmation	= null;
	/// <summary>
	/// 今ローディング中のB&Nキーリスト
	/// </summary>
	private string[]		m_nowBundleNames			= null;
	/// <summary>
	/// 最大値
	/// </summary>
	private int				m_loadListMax				= 0;
	/// <summary>
	/// 今 ロードの処理数
	/// </summary>
	private int				m_loadListProgress			= 0;

	/// <summary>
	/// The four queued steps build the helper anchor, build the confirmation anchor, wait until
	/// both can be found by name, and then open the helper screen. The fields set after the queue
	/// (SelectIndex and the load counters) are assigned before PlayTask starts it.
	/// </summary>
	protected override void OnCreate()
	{
		PvCountSetter.SetIncrement(PvCountTypes.QuestSoloHelperSelect);
		m_taskPlayer = Utility.SetComponent<TaskPlayer>(gameObject);
		m_taskPlayer.AddTask(() => {
			// The anchor is created under the GUI layer panel from the friend resource path, and
			// then registered with ScreenManager so it can be looked up by name later.
			m_anchorSelectFriend = GarbezaUIUtility.CreateGameObject(ANCHOR_SELECTFRIEND, 
				ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI), 
				GameConst.FRIEND_RESOURCE_PATH + ANCHOR_SELECTFRIEND);
			ScreenManager.AddObject(GarbezaScreenManager.Layer.GUI, m_anchorSelectFriend);
			return true;
		}, null);
		m_taskPlayer.AddTask(() => {
			m_anchorLastConfirmation = GarbezaUIUtility.CreateGameObject(ANCHOR_LASTCONFIRMATION, 
				ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI),
				GameConst.LASTCONFIRMATION_RESOURCE_PATH + ANCHOR_LASTCONFIRMATION);
			ScreenManager.AddObject(GarbezaScreenManager.Layer.GUI, m_anchorLastConfirmation);
			m_anchorLastConfirmation.SetActive(false); //最終確認時にActiveにする
			return true;
		}, null);
		// This step returns true only once both anchors can be found by name, so the screen setup
		// after it never runs against a missing anchor.
		m_taskPlayer.AddTask(() => {
			return 	ScreenManager.GetGameObject(ANCHOR_SELECTFRIEND) != null
				&&	ScreenManager.GetGameObject(ANCHOR_LASTCONFIRMATION) != null; 
		}, null);
		m_taskPlayer.AddTask(() => {
			// The FriendList null check makes the status build and SetScreen run once, even if
			// this step is evaluated again. The step reports done only after the screen callback
			// has stored m_screenSelectFriend and that screen's IsTaskPlayer is true.
			if (FriendList == null)
			{
				SetCharaStatusData();
                ScreenManager.SetScreen(SCREEN_SELECTFRIEND, null, () => {
                    // The cast through GarbezaScreenBase followed by "as" gives null if the
                    // current screen is some other type, and the step above then keeps waiting.
                    m_screenSelectFriend = (GarbezaScreenBase)ScreenManager.CurrentScreen as ScreenSelectFriend; 
                });
			}
			return m_screenSelectFriend != null && m_screenSelectFriend.IsTaskPlayer; 
		}, null);
		// -1 marks "no helper chosen yet". Any FriendList[SelectIndex] access made before a real
		// index is assigned would throw.
		SelectIndex = -1;
		// Progress starts at zero, so the download chain begins with the first helper. For
		// example, three bundle dictionaries give a maximum of 3, and helpers 0, 1 and 2 load in
		// order.
		m_loadListMax = StaticGameVarbs.AsyncHelperBundleNames.Count;
		m_loadListProgress = 0;
		m_taskPlayer.PlayTask();
	}

	protected override bool OnInitialize()
	{
		// Initialization is reported as finished only when the task player reference is null.
		return m_taskPlayer == null;
	}

	protected override bool OnStart()
	{
		return true;
	}

	protected override void OnUpdate(){}

	/// <summary>
	/// Particle controllers are detached from the confirmation units first. After that the shared
	/// character resources are released, and only then are both anchors destroyed and the screens
	/// cleared.
	/// </summary>
	protected override bool OnTerminate()
	{
		LastConfirmationAllParticleDetach();
		CharaResourceData.SceneReleaseAllCharaResource();
		ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.GUI, m_anchorSelectFriend);
		ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.GUI, m_anchorLastConfirmation);
		ScreenManager.ClearScreen();
		return true;
	}

	#region 通常のスクリプトのメソッド

	/// <summary>
	/// 3Dモデルを設置する為の親座標を取得する
	/// </summary>
	/// <param name="friendLists">画面に表示してるヘルパーキャラのオブジェクト親オブジェクト</param>
	public void SetFriendModelRoots( List<FriendListUI> friendLists )
	{
		// The loop runs over FriendList.Count, so friendLists must have at least that many
		// entries, and m_friendObjAll must already be sized by SetCharaStatusData. On the first UI
		// entry without a "PU_All" child the method stops, and every later slot stays unassigned.
		GameObject tempObj = null;
		int tempCount = FriendList.Count;
		for (int i = 0; i < tempCount; i++)
		{
			if (!Utility.FindChildNullCheck(friendLists[i].gameObject.transform, "PU_All", out tempObj))
			{
				return;
			}
			CharaStatusData tempCharaStatusData = FriendList[i].Status;
			m_friendObjAll[i] = new Model3DAll(tempObj, tempCharaStatusData.Unit);
		}
	}

	/// <summary>
	/// キャラクターのロードを開始する
	/// </summary>
	public void AsyncCharaDownloadsReStart()
	{
		// Downloading resumes from the current m_loadListProgress, not from zero.
		AsyncCharaDownloads(StaticGameVarbs.AsyncHelperBundleNames);
	}

	/// <summary>
	/// ロードの開始
	/// </summary>
	public void StartFriendLoadListProgress( int nowNo )
	{
		// nowNo becomes the first helper to load. For example, with 5 entries and nowNo 2, the
		// chain loads helpers 2, 3 and 4.
		m_loadListMax      = StaticGameVarbs.AsyncHelperBundleNames.Count;
		m_loadListProgress = nowNo;
		AsyncCharaDownloads(StaticGameVarbs.AsyncHelperBundleNames);
	}
	#endregion

	#region 友達キャラクターを選択したスクリプトのメソッド
	/// <summary>
	/// キャラクターのステータスをしまう
	/// </summary>
	private void SetCharaStatusData()
	{
		// Each helper gets one entry with an empty CharaResourceData. m_friendObjAll gets the same
		// length, and its slots are filled later by SetFriendModelRoots.
		FriendList = new List<CharaDataSet>();
		for (int i = 0; i < StaticGameVarbs.HelperList.Count; i++)
		{
			CharaDataSet tempCharaDataSet = new CharaDataSet();
			tempCharaDataSet.Resource     = new CharaResourceData();
			tempCharaDataSet.Status       = StaticGameVarbs.HelperList[i];
			FriendList.Add(tempCharaDataSet);
		}
		m_friendObjAll = new Model3DAll[StaticGameVarbs.HelperList.Count];
	}

	/// <summary>
	/// Asyncヘルパーキーを元に　モデルを生成
	/// </summary>
	private void SetFriendCharacterModel(int no = 0)
	{
		//Screenの状態チェック
		if (m_screenSelectFriend == null || ScreenManager.CurrentScreenName != SCREEN_SELECTFRIEND)
		{
			// A download callback that finishes after the helper screen has closed builds nothing.
			return;
		}
		//モデルをセット
		if (!m_anchorSelectFriend.activeInHierarchy)
		{
			// The inactive anchor is only logged, and model building still goes ahead.
			Console.LogError("AnchorLastConfirmation Not Active", true);
		}
		if (!ListDataCheck(FriendList, no)) { return; }
		CharaResourceData tempCharaResourceData = FriendList[no].Resource;
		CharaStatusData   tempCharaStatusData   = FriendList[no].Status;
		UnitData.SIZE     tempUnitSize          = ModelStaticData.GetUnitSize(tempCharaStatusData.Unit.ModelId);
		// Each part is created only if it is still missing. A model handed back from confirmation
		// is therefore reused as it is, and calling this twice for one index creates nothing new.
		if (tempCharaResourceData.Model == null)
		{
			tempCharaResourceData.Model = modelCreator.CreateCharacterNonController(tempCharaStatusData.Chara.ModelId, tempCharaStatusData.Costume.ModelId, tempCharaStatusData.Weapon.ModelId);
			tempCharaResourceData.Model.Body.transform.SetParent(m_friendObjAll[no].PlayerObj.transform, false);
			tempCharaResourceData.Model.Body.SetActive(true);
		}
		if (tempCharaResourceData.UnitModel == null)
		{
			tempCharaResourceData.UnitModel = modelCreator.CreateUnitNonController(
				BattleSide.Player, tempCharaStatusData.Unit.ModelId, false);
			tempCharaResourceData.UnitModel.transform.SetParent(m_friendObjAll[no].UnitObj.transform, false);
			tempCharaResourceData.UnitModel.SetActive(true);
			SetUnitParticleController(m_friendObjAll[no].UnitObj, m_friendObjAll[no].UniParticleController, tempCharaResourceData.UnitModel, tempCharaStatusData.Unit);
		}
		if (tempCharaResourceData.ShadowModel == null)
		{
			// The shadow comes from the bundle named "shadow". CreateLastSendBundleNames also puts
			// that bundle into every member's list.
			tempCharaResourceData.ShadowModel = modelCreator.GetAssetBundleLoader().LoadBundleObject("shadow") as GameObject;
			tempCharaResourceData.ShadowModel.transform.SetParent(m_friendObjAll[no].ShadowObj.transform, false);
			tempCharaResourceData.ShadowModel.SetActive(true);
		}
		if (tempCharaResourceData.CharaAnim == null)
		{
			tempCharaResourceData.CharaAnim = new CharacterAnimationPlayer(tempCharaResourceData.Model);
		}
		// Idle is replayed on every call, including when the animation player already existed.
		tempCharaResourceData.CharaAnim.Play(AnimationType.Idle);
		if (tempCharaResourceData.UnitAnim == null)
		{
			tempCharaResourceData.UnitAnim = new UnitAnimationPlayer(tempCharaResourceData.UnitModel, tempUnitSize, tempCharaStatusData.Unit.ModelId);
		}
		tempCharaResourceData.UnitAnim.Play(AnimationType.Idle);
		// The whole slot hierarchy is set to the "GUI" layer, so the models just parented under it
		// share that layer.
		GarbezaUIUtility.SetLayerRecursively(m_friendObjAll[no].RootObj, "GUI");
		// This hides the loading indicator for this helper's slot.
		m_screenSelectFriend.SetIndicatorObjActive(no, false);
	}

	/// <summary>
	/// ロードを走らせつつうチェック
	/// ロードが終わったらロードしたモデルを生成
	/// </summary>
	private void AsyncCharaDownloads(List<Dictionary<string, int>> AsyncBundleNames)
	{
		//Screenの状態チェック
		if (ScreenManager.CurrentScreenName != SCREEN_SELECTFRIEND)
		{
			return;
		}
		// Each call handles the helper at m_loadListProgress and then moves on to the next one. A
		// helper whose resources already pass ResourceCheck is skipped without downloading.
		// Otherwise its bundles download, and the callback builds the model, releases the bundles
		// and advances. With max 3, the chain runs 0 → 1 → 2, and progress reaching 3 enables the
		// reload button.
		if (m_loadListProgress < m_loadListMax)
		{
			//ヘルパーのロード一覧を取得
			m_nowBundleNames = AsyncBundleNames[m_loadListProgress].Keys.ToArray();
			// The ResourceCheck success path advances to the next helper in the same call, without
			// waiting on any download.
			if (FriendList[m_loadListProgress].Resource != null
				&&FriendList[m_loadListProgress].Resource.ResourceCheck())
			{
				//ロード状態の表示を外す
				m_screenSelectFriend.SetIndicatorObjActive(m_loadListProgress, false);
				//次のロードリストへ
				m_loadListProgress++;
				// After advancing, the screen is checked again so the chain stops if the player
				// has already left.
				if(ScreenManager.CurrentScreenName != SCREEN_SELECTFRIEND)
				{
					return;
				}
				if (m_loadListProgress >= m_loadListMax)
				{
					//更新ボタンを有効にする
					m_screenSelectFriend.SetReloadBtnEnabled(true);
				}
				else
				{
					//次のロードへ
					AsyncCharaDownloads(StaticGameVarbs.AsyncHelperBundleNames);
				}
			}else
			{
				//ダウンロード中なら何もしない
				if (AssetBundleManager.IsDownloading)
				{
					// While another download is running, this returns and does not retry. The
					// chain continues only when AsyncCharaDownloadsReStart,
					// StartFriendLoadListProgress or WaitListedProc calls this method again.
					return;
				}
				//ヘルパーのロードが終わってなければロードする
				AssetBundleManager.Download(
					m_nowBundleNames
					, (AssetBundle[] bundle) => {
						//キャラモデル生成
						SetFriendCharacterModel(m_loadListProgress);
						//ロード情報を消す
						AssetBundleManager.Release(m_nowBundleNames);
						//次のロードリストへ
						m_loadListProgress++;
						// m_loadListProgress is read when the callback runs, so the model is built
						// for the helper whose download just completed, and only then is the
						// counter moved forward.
						if(ScreenManager.CurrentScreenName != SCREEN_SELECTFRIEND)
						{
							return;
						}
						if (m_loadListProgress >= m_loadListMax)
						{
							//更新ボタンを有効にする
							m_screenSelectFriend.SetReloadBtnEnabled(true);
						}
						else
						{
							//次のロードへ
							AsyncCharaDownloads(StaticGameVarbs.AsyncHelperBundleNames);
						}
					}
				);
			}
		}
	}
	#endregion

	#region 最終確認で使用するスクリプトのメソッド
	/// <summary>
	/// 3Dモデルを設置する為の親座標を取得する
	/// </summary>
	public void SetLastConfirmationModelRoots( LastConfirmationPlayerUI[] lastConfirmationLists )
	{
		// This maps each party member to a UI slot and records its model anchors in
		// m_playerObjAll. It stops at the first slot without "PU_All", which leaves the remaining
		// entries null.
		GameObject	tempObj	= null;
		int			length	= ConfirmationPlayerList.Count;
		for (int i = 0; i < length; i++)
		{
			int displayIndex = i;
			// With fewer members than PLAY_CHARACTER_MAX, the last member is placed in the last UI
			// slot. For example, 3 members and 4 slots map i = 0 → 0, i = 1 → 1 and i = 2 → 3,
			// leaving slot 2 empty. With 4 members the indices map straight across.
			if(ConfirmationPlayerList.Count < PLAY_CHARACTER_MAX && (i == ConfirmationPlayerList.Count - 1))
			{
				//最終キャラは最後の枠にモデルを作成する
				displayIndex = (lastConfirmationLists.Length - 1);
			}
			if (!Utility.FindChildNullCheck(lastConfirmationLists[displayIndex].gameObject.transform, "PU_All", out tempObj))
			{
				return;
			}
			CharaStatusData tempCharaStatusData = ConfirmationPlayerList[i].Status;
			m_playerObjAll[i] = new Model3DAll(tempObj, tempCharaStatusData.Unit);
		}
	}

	/// <summary>
	/// 最終確認の最終キャラのモデルをフレンド一覧に戻す
	/// </summary>
	public void LastConfirmationModelToFriend()
	{
		//モデルデータがない時
		if (FriendList[SelectIndex].Resource == null || !FriendList[SelectIndex].Resource.ModelResourceCheck()){
			//モデルをLastConfirmation変数から　FriendList変数に移し替える
			FriendList[SelectIndex].Resource = ConfirmationPlayerList[ConfirmationPlayerList.Count - 1].Resource;
			//新規作成時に二重生成に注意しながら
			ConfirmationPlayerList[ConfirmationPlayerList.Count - 1].Resource = null;
			//シーン移行時に破壊をさける為　切り離しておく
			FriendList[SelectIndex].Resource.Model.Body.transform.SetParent(m_friendObjAll[SelectIndex].PlayerObj.transform, false);
			// The model and unit are parented back under the selected helper's slot anchors. This
			// takes them out of the confirmation hierarchy before that screen is torn down.
			FriendList[SelectIndex].Resource.UnitModel.transform.SetParent(m_friendObjAll[SelectIndex].UnitObj.transform, false);
			// The unit's particle setup is applied again now that the unit sits under the helper
			// slot's unit object.
			SetUnitParticleController(m_friendObjAll[SelectIndex].UnitObj, m_friendObjAll[SelectIndex].UniParticleController, FriendList[SelectIndex].Resource.UnitModel, FriendList[SelectIndex].Status.Unit);
			//ロード情報の表示を消す
			m_screenSelectFriend.SetIndicatorObjActive(SelectIndex, false);
		}
		// The list is cleared because SetLastCharaData returns early whenever the list is not
		// empty. Without this, the next visit would keep stale entries.
		ConfirmationPlayerList.Clear();
	}

	/// <summary>
	/// 最終確認のキャラを登録する
	/// </summary>
	private void SetLastCharaData()
	{
		// An already filled list is left as it is, so entering confirmation again does not add
		// duplicate members.
		if (ConfirmationPlayerList.Count != 0)
		{
			return;
		}
		// The last member and any index not covered by the cache get a new resource, while the
		// others reuse the cached resource keyed by Chara.Id. For example, with 4 members and a
		// cache of 2: i = 0 and 1 come from the cache, i = 2 is new (count ≤ i), and i = 3 is new
		// because it is the last member.
		int length = StaticGameVarbs.BattleInPlayerCharaList.Count;
		for (int i = 0; i < length; i++)
		{
			CharaDataSet tempCharaDataSet = new CharaDataSet();
			tempCharaDataSet.Status       = StaticGameVarbs.BattleInPlayerCharaList[i];
			//最終キャラ枠のみ新規作成
			if (StaticGameVarbs.CharacterResourceDict == null 
				|| i == (StaticGameVarbs.BattleInPlayerCharaList.Count - 1)
				|| StaticGameVarbs.CharacterResourceDict.Count <= i
			)
			{
				tempCharaDataSet.Resource  = new CharaResourceData();
			}
			else
			{
				tempCharaDataSet.Resource  = StaticGameVarbs.CharacterResourceDict[tempCharaDataSet.Status.Chara.Id];
			}
			ConfirmationPlayerList.Add(tempCharaDataSet);
		}
		// The slot array matches the party size. SetLastConfirmationModelRoots fills it.
		m_playerObjAll = new Model3DAll[StaticGameVarbs.BattleInPlayerCharaList.Count];
	}

	/// <summary>
	/// 最終確認時キャラのモデルを生成する
	/// </summary>
	private bool SetLastConfirmationCharacterModel(int no = 0)
	{
		//Screenの有無
		if (m_screenLastConfirmation == null || ScreenManager.CurrentScreenName != SCREEN_LASTCONFIRMATION)
		{
			// Callers in this document ignore the false result. A call made after leaving the
			// confirmation screen simply does nothing.
			return false;
		}
		//モデルをセットする
		if (!m_anchorLastConfirmation.activeInHierarchy)
		{
			Console.LogError("AnchorLastConfirmation Not Active", true);
		}
		// The method returns false for an index outside ConfirmationPlayerList or a null entry.
		if (!ListDataCheck(ConfirmationPlayerList, no)) { return false; }
		int listCount = ConfirmationPlayerList.Count;
		CharaResourceData tempCharaResourceData = ConfirmationPlayerList[no].Resource;
		CharaStatusData   tempCharaStatusData   = ConfirmationPlayerList[no].Status;
		UnitData.SIZE     tempUnitSize          = ModelStaticData.GetUnitSize(tempCharaStatusData.Unit.ModelId);
		//キャッシュ無しのモデルを生成する
		if (no != listCount - 1)
		{	//最終キャラ以外は2D用のモデルを生成
			// Members other than the last get cached 2D-style models from modelCreator under their
			// slot's player and unit anchors. The resource is kept in the local variable used for
			// the particle step below.
			tempCharaResourceData = modelCreator.CreateCharacterCacheModelNoneAdd2D(
				tempCharaStatusData.Chara.Id,
				m_playerObjAll[no].PlayerObj.transform,
				tempCharaStatusData.Chara.ModelId,
				tempCharaStatusData.Costume.ModelId,
				tempCharaStatusData.Weapon.ModelId);
			tempCharaResourceData.UnitModel = modelCreator.CreateCacheUnitAdd2D(
				m_playerObjAll[no].UnitObj.transform,
				tempCharaStatusData.Chara.Id,
				BattleSide.Player,
				tempCharaStatusData.Unit.ModelId,
				false);
		}else
		{
			//フレンドキャラが登録されてれば
			if (FriendList[SelectIndex].Resource.ModelResourceCheck())
			{
				//フレンドのモデルを使用する
				tempCharaResourceData = FriendList[SelectIndex].Resource;
				//キャラモデルを最終確認のリストに代入する
				ConfirmationPlayerList[no].Resource = tempCharaResourceData;
				// The helper slot's particle controller is detached before its unit is moved to
				// the confirmation slot.
				if(m_friendObjAll[SelectIndex].UniParticleController != null)
				{
					m_friendObjAll[SelectIndex].UniParticleController.DetachReinstateScale();
				}
				//キャラモデルを移し替えたので経過変数を解除する
				FriendList[SelectIndex].Resource = null;
			}else
			{
				//キャラモデル生成
				tempCharaResourceData.Model      = modelCreator.CreateCharacterNonController(tempCharaStatusData.Chara.ModelId, tempCharaStatusData.Costume.ModelId, tempCharaStatusData.Weapon.ModelId);
				// Fresh models are built into this entry's own resource.
				// CreateLastConfirmationModelAll reaches this branch only after the helper's
				// bundles have finished downloading.
				tempCharaResourceData.UnitModel  = modelCreator.CreateUnit(BattleSide.Player, tempCharaStatusData.Unit.ModelId, false);
			}
			// From here on, both branches share the same steps: activate the models, move them
			// under this slot's anchors, create new animation players, set the GUI layer and play
			// idle.
			tempCharaResourceData.Model.Body.SetActive(true);
			tempCharaResourceData.UnitModel.SetActive(true);
			tempCharaResourceData.Model.Body.transform.SetParent(m_playerObjAll[no].PlayerObj.transform, false);
			tempCharaResourceData.UnitModel.transform.SetParent(m_playerObjAll[no].UnitObj.transform, false);
			tempCharaResourceData.CharaAnim = new CharacterAnimationPlayer(tempCharaResourceData.Model);
			tempCharaResourceData.UnitAnim = new UnitAnimationPlayer(tempCharaResourceData.UnitModel, tempUnitSize, tempCharaStatusData.Unit.ModelId);
			//GUIレイヤーにする
			GarbezaUIUtility.SetLayerRecursively(m_playerObjAll[no].RootObj, "GUI");
			//アニメーションを再生
			tempCharaResourceData.CharaAnim.Play(AnimationType.Idle);
			tempCharaResourceData.UnitAnim.Play(AnimationType.Idle);
		}
		// The particle setup returns a controller, but the result is not used here.
		SetUnitParticleController(m_playerObjAll[no].UnitObj, m_playerObjAll[no].UniParticleController, tempCharaResourceData.UnitModel, tempCharaStatusData.Unit);
		return true;
	}
	#endregion

	/// <summary>
	/// すべてのフレンドのモデルを破棄する
	/// </summary>
	private void RemoveAllFriendModel()
	{
		// Entries without a character model are skipped entirely, even if their unit or shadow
		// exists. Each object is unparented before Destroy because Unity destroys objects at the
		// end of the frame, so unparenting takes them out of the hierarchy at once.
		int allCount = FriendList.Count;
		for (int i = 0; i < allCount; i++)
		{
			if (FriendList[i].Resource.Model == null)
			{
				continue;
			}
			GameObject tempObj = FriendList[i].Resource.Model.Body;
			if (tempObj != null)
			{
				tempObj.transform.parent = null;
				UnityEngine.Component.Destroy(tempObj);
			}
			tempObj = FriendList[i].Resource.UnitModel;
			if (tempObj != null)
			{
				tempObj.transform.parent = null;
				UnityEngine.Component.Destroy(tempObj);
			}
			tempObj = FriendList[i].Resource.ShadowModel;
			if (tempObj != null)
			{
				tempObj.transform.parent = null;
				UnityEngine.Component.Destroy(tempObj);
			}
		}
		// After this the list is empty, and WaitListedProc rebuilds it from the updated helper
		// data.
		FriendList.Clear();
	}

	/// <summary>
	/// ロードを走らせつつチェック
	/// SelectIndexに記録された画面上で選択したキャラのキーのコールバック指定可能
	/// </summary>
	private void AsyncLastConfirmationDownloads(Dictionary<string, int> AsyncBundleNames, Action finishcallback = null)
	{
		//ヘルパーのロードが終わってなければロードする
		if (!AssetBundleManager.IsDownloading)
		{
			// The callback runs for each finished bundle. finishcallback fires, and the names are
			// released, only when DownloadCount equals DownloadCountMax. The callback therefore
			// runs before the release.
			m_nowBundleNames = AsyncBundleNames.Keys.ToArray();
			AssetBundleManager.Download(
				m_nowBundleNames
				, (AssetBundle[] bundle) => {
					if (AssetBundleManager.DownloadCount == AssetBundleManager.DownloadCountMax)
					{
						if (finishcallback != null)
							finishcallback();
						AssetBundleManager.Release(m_nowBundleNames);
					}
				}
			);
		}
		else
		{
			//ダウンロード中なら終わるのを待ってから再度ロードする
			StartCoroutine(WaitLastConfirmationDownloads(AsyncBundleNames, finishcallback));
		}
	}

	/// <summary>
	/// ダウンロード中の処理が終わるのを待ってからロードを行う
	/// </summary>
	private IEnumerator WaitLastConfirmationDownloads(Dictionary<string, int> AsyncBundleNames, Action finishcallback)
	{
		// The loop yields one frame per pass until the current download ends. It then calls the
		// loader again, which checks IsDownloading once more.
		while (AssetBundleManager.IsDownloading)
		{
			yield return 0;
		}
		AsyncLastConfirmationDownloads(AsyncBundleNames, finishcallback);
	}

	#region LastConfirmationModelCreate
	/// <summary>
	/// 最終確認のモデル生成
	/// </summary>
	private void CreateLastConfirmationModelAll()
	{
		// Slots are built in order. If the last slot's helper model is not loaded yet, that
		// helper's bundles are downloaded and the slot is built in the callback. The early return
		// keeps i at Count - 1, so the captured loop variable still points at the last slot when
		// the callback runs.
		for (int i = 0; i < ConfirmationPlayerList.Count; i++)
		{
			//最終キャラでフレンドのモデルが無ければロードしてから生成する
			if ( i == ConfirmationPlayerList.Count - 1 && !FriendList[SelectIndex].Resource.ModelResourceCheck() ){
				AsyncLastConfirmationDownloads(StaticGameVarbs.AsyncHelperBundleNames[SelectIndex],
				() => {
					SetLastConfirmationCharacterModel(i);
					//decision点滅終了
					m_screenLastConfirmation.DecisionButtonPlayerHide();
					//入力を戻す
					ScreenManager.SetEventReceiver(true);
				});
				return;
			}else
			{
				SetLastConfirmationCharacterModel(i);
			}
		}
		// When no download was needed, the decision button blinking ends and input is restored
		// straight away.
		m_screenLastConfirmation.DecisionButtonPlayerHide();
		//入力を戻す
		ScreenManager.SetEventReceiver(true);
	}
	#endregion

	private void CreateLastSendBundleNames()
	{
		// Each party member gets one dictionary: the "shadow" bundle, merged with the idle-only
		// character bundles and then the unit bundles. The static list is replaced on every call.
		int count = StaticGameVarbs.BattleInPlayerCharaList.Count;
		StaticGameVarbs.AsyncLastSendBundleNames = new List<Dictionary<string, int>>();
		for (int i = 0; i < count; i++)
		{
			string charaModelId  = StaticGameVarbs.BattleInPlayerCharaList[i].Chara.ModelId;
			string costumeModelId= StaticGameVarbs.BattleInPlayerCharaList[i].Costume.ModelId;
			string weaponModelId = StaticGameVarbs.BattleInPlayerCharaList[i].Weapon.ModelId;
			string unitModelId   = StaticGameVarbs.BattleInPlayerCharaList[i].Unit.ModelId;
			Dictionary<string, int> bundleNames = new Dictionary<string, int>();
			bundleNames.Add("shadow", 1);
			Dictionary<string, int> tempBundleNames = modelCreator.GetCharacterBundleNames(
				charaModelId, costumeModelId, weaponModelId, LoadAnimType.IdleOnly
			);
			StaticGameVarbs.MergedBundleNameList(ref bundleNames, tempBundleNames);
			tempBundleNames = modelCreator.GetUnitBundleNames(BattleSide.Player, unitModelId);
			StaticGameVarbs.MergedBundleNameList(ref bundleNames, tempBundleNames);
			StaticGameVarbs.AsyncLastSendBundleNames.Add(bundleNames);
		}
	}

	#region Terminate
	/// <summary>
	/// 最終確認のユニットのパーティクルをすべて切り離す
	/// </summary>
	private void LastConfirmationAllParticleDetach()
	{
		// This tolerates m_playerObjAll not being allocated yet, and skips any slot that was never
		// built or has no particle controller.
		int count = m_playerObjAll != null ? m_playerObjAll.Length : 0;
		for (int i = 0; i < count; i++)
		{
			// 生成していない枠は対象外
			if(m_playerObjAll[i] == null)
			{
				continue;
			}
			UnitParticleController particleController = m_playerObjAll[i].UniParticleController;

			if(particleController == null)
			{
				continue;
			}
			particleController.DetachReinstateScale();
		}
	}
	#endregion

	#region -Releoad Ragion

	/// <summary>
	/// ボタンを押して　HelperListを更新する
	/// </summary>
	public void SendReloadHelperButton()
	{
		// The reload button stays disabled until a response or error arrives. The current bundle
		// list is kept so WaitListedProc can release what it referenced after the list is
		// replaced.
		m_screenSelectFriend.SetReloadBtnEnabled(false);
		//ヘルパーの更新前を記録
		m_oldAsyncHelperBundleNames = StaticGameVarbs.AsyncHelperBundleNames;
		//通信開始
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.SendCharaHelper, string.Empty);
	}

	/// <summary>
	/// ヘルパーを通信した返答
	/// </summary>
	public void ResponsedReloadHelper()
	{
		StartCoroutine(WaitListedProc());
	}

	/// <summary>
	/// The order matters here. Models are destroyed first, then each old helper's bundles are
	/// released, and ModelCreator is unloaded and waited on frame by frame. After that the counters
	/// and FriendList are rebuilt from the new data, the view is refreshed, downloads restart at
	/// zero and input is restored.
	/// </summary>
	private IEnumerator WaitListedProc()
	{
		//モデルを破棄して参照元を断ち切る
		RemoveAllFriendModel();
		//すべてのキーの参照数をへらす
		m_loadListMax = m_oldAsyncHelperBundleNames.Count;
		// m_loadListMax is borrowed here as the old list's length. It is reset to the new list's
		// length after the unload.
		for (int i = 0; i < m_loadListMax; i++)
		{
			//ヘルパーのロード一覧を取得
			m_nowBundleNames = m_oldAsyncHelperBundleNames[i].Keys.ToArray();
			AssetBundleManager.Release(m_nowBundleNames);
		}
		//キャラモデル情報をメモリに仕舞ってるので
		//ModelCreatorでアンロードする
		Toolbox.Get<ModelCreator>().Unload();
		//空っぽになるのを待つ
		while (Toolbox.Get<ModelCreator>().IsUnloading())
		{
			yield return 0;
		}
		//ヘルパーを更新したのでローカルリスト作成し直し
		m_loadListMax = StaticGameVarbs.AsyncHelperBundleNames.Count;
		m_loadListProgress = 0;
		FriendList = new List<CharaDataSet>();
		SetCharaStatusData();
		//ロードして参照を増やす
		m_screenSelectFriend.ReloadHelperView();
		//再度表示を許可する
		for (int i = 0; i < FriendList.Count; i++)
		{
			// Only entries whose animation player already exists are shown and played. A freshly
			// created resource has none until SetFriendCharacterModel runs.
			if (FriendList[i].Resource.CharaAnim != null)
			{
				FriendList[i].Resource.Model.Body.SetActive(true);
				FriendList[i].Resource.UnitModel.SetActive(true);
				FriendList[i].Resource.CharaAnim.Play(AnimationType.Idle);
				FriendList[i].Resource.UnitAnim.Play(AnimationType.Idle);
			}
		}
		//再度モデルをロードする
		AsyncCharaDownloads(StaticGameVarbs.AsyncHelperBundleNames);
		ScreenManager.SetEventReceiver(true);
	}

	public void ResponsedReloadHelperError()
	{
		// On a request error the helper list is left unchanged, and both input and the reload
		// button are restored.
		ScreenManager.SetEventReceiver(true);
		m_screenSelectFriend.SetReloadBtnEnabled(true);
	}
	#endregion

	/// <summary>
	/// 通信してから戦場へ
	/// </summary>
	public void SendLastConfirmationDoneButton()
	{
		//通信開始
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.BeginBattlePlay, string.Empty);
	}

	/// <summary>
	/// Helper選択画面に戻る
	/// </summary>
	public void PopFriendSceneButton()
	{
		// In PvP play the scene returns to character selection. In other modes it pops back to the
		// previous scene.
		ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
		{
			// PvPならキャラ選択に戻す
			if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
			{
				SceneManager.SetScene("ScenePvPSelectCharacter", null);
				return;
			}
			// それ以外は前のシーンに戻す
			SceneManager.PopScene();
		});
	}

	/// <summary>
	/// ヘルパー選択画面に戻る
	/// </summary>
	public void PopLastConfirmationSceneButton()
	{
		// The screen reference is cleared first so that late model callbacks return early. After
		// the pop, the confirmation anchor is hidden and ModelCreator unloads. The helper screen
		// is then fetched again so the helper download checks pass once more.
		ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
		{
			LastConfirmationAllParticleDetach();
			m_screenLastConfirmation = null;
			ScreenManager.PopScreen(() => 
			{
				m_anchorLastConfirmation.SetActive(false);
				Toolbox.Get<ModelCreator>().Unload();
			}, () =>
			{
				m_screenSelectFriend = (GarbezaScreenBase)ScreenManager.CurrentScreen as ScreenSelectFriend;
			});
		});
	}

	/// <summary>
	/// helperを選択する
	/// </summary>
	public void SendFriendDoneButton()
	{
		SceneChange();
	}

	/// <summary>
	/// 選択一覧から最終確認への移行
	/// </summary>
	public void SceneChange(bool fSuccess = true)
	{
		// fSuccess false only resets the decision button, and it expects m_screenLastConfirmation
		// to be set. On the helper screen, PvP goes to matching and other modes push confirmation.
		// On the confirmation screen, the scene fades into battle.
		if (fSuccess)
		{
			switch (ScreenManager.CurrentScreenName)
			{
				case SCREEN_SELECTFRIEND:
					if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
					{
						PvpChangeScene();
						return;
					}
					SceneChangeLastConsfiration();
					break;
				case SCREEN_LASTCONFIRMATION:
					ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
					{
						SceneManager.SetScene("SceneSingleBattle", null);
					});
					break;
				default: break;
			}
		}else{
			m_screenLastConfirmation.ResetDecisionButtonPlayerIn();
		}
	}

	/// <summary>
	/// 最終確認へ移行する
	/// フレンド選択のモデルを非表示にして
	/// 最終確認のリストを登録
	/// </summary>
	private void SceneChangeLastConsfiration()
	{
		ScreenMaskFade.DefaultRun(FadeType.LeftWave, () => {
			// m_screenSelectFriend is set to null below, so a second transition callback finds it
			// null, logs and stops.
			if (m_screenSelectFriend == null)
			{
				Console.LogError("SetCharaState currentScreen null", true);
				return;
			}
			m_screenSelectFriend = null;
			// Inside the push callback, ModelCreator unloads, the bundle lists for sending are
			// built, the helper anchor is hidden, the last batch of helper bundles is released and
			// the party list is filled. The init callback then hooks up model creation.
			ScreenManager.PushScreen(SCREEN_LASTCONFIRMATION, ()=>{
				Toolbox.Get<ModelCreator>().Unload();
				// 最終確認に送るデータの準備
				CreateLastSendBundleNames();
				//フレンド選択のモデルを非表示
				m_anchorSelectFriend.SetActive(false);
				if (ConfirmationPlayerList == null)
				{
					ConfirmationPlayerList = new List<CharaDataSet>();
				}
				//ヘルパーロード情報を消す
				AssetBundleManager.Release(m_nowBundleNames);
				//最終確認一覧を登録
				SetLastCharaData();
			}, ScreenLastConfirmationNextScreenInitCallback);
		});
	}
	/// <summary>
	/// Screenの次のInitの瞬間に呼ばれるメソッド
	/// </summary>
	private void ScreenLastConfirmationNextScreenInitCallback()
	{
		m_screenLastConfirmation = (GarbezaScreenBase)ScreenManager.CurrentScreen as ScreenLastConfirmation;
		// CreateLastConfirmationModelAll is assigned to the screen's CreateModel member, so the
		// screen holds the entry point for building the party models.
		m_screenLastConfirmation.CreateModel = CreateLastConfirmationModelAll;
	}

	/// <summary>
	/// シーンを戻る
	/// </summary>
	public void SceneTerminal()
	{
		// Resources are released only when leaving from the confirmation screen. The frame rate is
		// set to 30 in every case.
		switch (ScreenManager.CurrentScreenName)
		{
		case SCREEN_SELECTFRIEND:
			break;
		case SCREEN_LASTCONFIRMATION:
			LastConfirmationAllParticleDetach();
			CharaResourceData.SceneReleaseAllCharaResource();
		break;
		}
		Application.targetFrameRate = 30;
	}

	/// <summary>
	/// 指定されたフレンドキャラを、最後のパーティメンバに格納する
	/// 格納したフレンドキャラを先にシーン上に反映しておく
	/// </summary>
	private void PvpFriendCharaDataSet()
	{
		//最後をフレンドキャラと入れ替える
		CharaStatusData tempCharaStatusData =  StaticGameVarbs.BattleInPlayerCharaList[StaticGameVarbs.BattleInPlayerCharaList.Count - 1];
		// A null entry is only logged, and the null is still passed into MultiCharacterData.
		if (tempCharaStatusData == null)
		{
			Console.LogError("FriendCharaData null", true);
		}
		MultiCharacterData tempMultiCharacterData = new MultiCharacterData(tempCharaStatusData);
		// SelectIndex must index StaticGameVarbs.HelperList, because that is where the helper's
		// user ID and name are read from.
		string parentUserId = StaticGameVarbs.HelperList[SelectIndex].User.UserID;
		tempMultiCharacterData.ParentUserId = parentUserId;
		Console.LogWarning(string.Format("PvpFriendCharaDataSet: helper[{0}] UserID={1} Name={2}", SelectIndex, parentUserId, StaticGameVarbs.HelperList[SelectIndex].User.Name), true);
		StaticGameVarbs.MyMultiSendData.Characters.Add(tempMultiCharacterData);
	}

	/// <summary>
	/// PvPのシーン移行
	/// </summary>
	private void PvpChangeScene()
	{
		ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
		{
			//変更したキャラをセットして移動
			PvpFriendCharaDataSet();
			SceneManager.PushScene("ScenePvPSelectMatching", null);
		});
	}

	/// <summary>
	/// 大きいユニットのパーティクルを設定する
	/// </summary>
	private UnitParticleController SetUnitParticleController(GameObject unitRootObj, UnitParticleController particleController, GameObject UnitObj, UnitData uData)
	{
		// Only units of size LAEGE are handled. A supplied controller is reinitialized and started
		// at time 0. The sorting-layer component on the unit is set to order 0 even when no
		// controller was passed.
		UnitData.SIZE unitSize = ModelStaticData.GetUnitSize(uData.ModelId);
		// 大きいユニット以外は処理しない
		if (unitSize != UnitData.SIZE.LAEGE)
		{
			return null;
		}
		UnitParticleController unitParticleController = particleController;
		if (unitParticleController != null)
		{
			unitParticleController.ReInitialize();
			//パーティクル発生開始
			unitParticleController.Play(0.0f);
		}
		//パーティクルのオーダーを決める
		ParticleSortingLayer particleSortingLayer = null;
		particleSortingLayer = Utility.SetComponent<ParticleSortingLayer>(UnitObj);
		particleSortingLayer.SetOrderInLayer(0);
		return unitParticleController;
	}
	/// <summary>
	/// ヘルパーのデータが揃っているか
	/// </summary>
	private bool IsUpdateCompleted()
	{
		// This returns true only when both the helper list and its bundle-name list are non-null.
		if ( StaticGameVarbs.HelperList != null 
			&& StaticGameVarbs.AsyncHelperBundleNames != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// リストの範囲内かnullかを同時判定する
	/// </summary>
	private bool ListDataCheck(List<CharaDataSet> data, int index)
	{
		// For example, index 4 in a list of 4 logs an out-of-range error and returns false, and
		// index -1 fails the same way.
		if (index < 0 || index >= data.Count)
		{
			Console.LogError("CharaDataSet out of range no = " + index, true);
			return false;
		}
		if (data[index] == null)
		{
			Console.LogError("CharaDataSet[" + index + "] = null", true);
			return false;
		}
		return true;
	}
	#region SubClasses

	/// <summary>
	/// ヘルパーのキャラクターの3Dモデルの親座標を記録する
	/// </summary>
	public class Model3DAll
	{
		/// <summary>
		/// 3Dモデルの親座標
		/// </summary>
		public Model3DAll(){}
		/// <summary>
		/// Child objects are found by name: "3DPlayer", "3DUnit_" plus the lowercase size string,
		/// and "3DShadow" through a separate lookup. Any child that is not found leaves its
		/// property null. A particle controller is looked up only for LAEGE units, and only on the
		/// unit object.
		/// </summary>
		public Model3DAll(GameObject rootObj, UnitData unitData)
		{
			RootObj = rootObj;
			GameObject childObj = null;
			UnitData.SIZE unitSize = ModelStaticData.GetUnitSize(unitData.ModelId);
			string unitSizeLower = UnitData.GetSizeStringLower(unitSize);
			if (Utility.FindChildNullCheck(rootObj.transform, "3DPlayer", out childObj))
			{
				PlayerObj = childObj;
			}
			if (Utility.FindChildNullCheck(rootObj.transform, "3DUnit_" + unitSizeLower, out childObj))
			{
				UnitObj = childObj;
			}
			if (unitSize == UnitData.SIZE.LAEGE)
			{
				UnitParticleController particleController = null;
				if (Utility.ComponentNullCheck<UnitParticleController>(UnitObj, out particleController))
				{
					UniParticleController = particleController;
				}
			}
			if (Utility.FindChildNullCheckThrough(rootObj.transform, "3DShadow", out childObj))
			{
				ShadowObj = childObj;
			}
		}
		public GameObject RootObj             { get; private set; }
		public GameObject PlayerObj           { get; private set; }
		public GameObject UnitObj             { get; private set; }
		public GameObject ShadowObj           { get; private set; }
		public UnitParticleController UniParticleController { get; private set; }
	}

	#endregion
}
