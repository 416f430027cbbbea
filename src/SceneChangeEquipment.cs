/*
 * Runs the equipment-change scene. OnInitialize is polled until a one-time icon preload finishes,
 * and then the screen is shown. A later equipment request is posted behind a fade and, on success,
 * pushes the item list scene. State passes through StaticGameVarbs: the icon name set is built
 * once and reused, and the character picked for equipping is copied to the selected character only
 * when the response succeeds.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 装備変更シーン
/// </summary>
public class SceneChangeEquipment : SceneBase
{
	/// <summary>
	/// The stages are advanced with ++, so their declaration order is the order of progress.
	/// </summary>
	protected enum LoadProcess : int
	{
		Init,
		Loading,
		Completed,
	}
	/// <summary>
	/// ロード進行度
	/// </summary>
	private LoadProcess m_LoadProcess;

	/// <summary>
	/// 生成時
	/// </summary>
	protected override void OnCreate()
	{
		PvCountSetter.SetIncrement(PvCountTypes.EquipChange);
		// 選択キャラIDを初期化
		StaticGameVarbs.SelectCharaId = 0;
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <returns>初期化が完了したらtrue</returns>
	protected override bool OnInitialize()
	{
		// Called repeatedly until it returns true. Init does its work once; Loading waits for the
		// loader callback to advance to Completed.
		switch ( m_LoadProcess )
		{
			case LoadProcess.Init:
				// The list is built only if it is not cached. Each character adds its costume,
				// weapon and unit icon ids. Dictionary keys remove duplicates, so two characters
				// sharing a weapon icon give a single key.
				if (StaticGameVarbs.ItemBundleNameList == null)
				{
					var itemBundleNameList = new Dictionary<string, int>();
					var charaList = StaticGameVarbs.CharacterList;
					for (var i = 0; i < charaList.Count; i++)
					{
						itemBundleNameList[charaList[i].Costume.IconId] = 1;
						itemBundleNameList[charaList[i].Weapon.IconId] = 1;
						itemBundleNameList[charaList[i].Unit.IconId] = 1;
					}
					StaticGameVarbs.ItemBundleNameList = itemBundleNameList;
				}

				// The stage is advanced to Loading before the loader starts, so even a callback
				// that runs immediately moves it on to Completed rather than back to Loading.
				m_LoadProcess++;

				IconCacheLoader.CreateOrderList(StaticGameVarbs.ItemBundleNameList.Keys.ToArray(),
					delegate()
					{
						// 画面を生成
						Toolbox.Get<GarbezaScreenManager>().SetScreen("ScreenChangeEquipment", null, null);
						m_LoadProcess++;
					});
				break;
			case LoadProcess.Loading:
				break;
			case LoadProcess.Completed:
				break;
			default:
				Console.LogError("Illegal LoadProcess " + m_LoadProcess, true);
				return true;
		}
		// Reports completion only in the Completed stage.
		return m_LoadProcess == LoadProcess.Completed ? true : false;
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	/// <returns>処理が完了したらtrue</returns>
	protected override bool OnStart()
	{
		return true;
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void OnUpdate()
	{
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	/// <returns>終了したらtrue</returns>
	protected override bool OnTerminate()
	{
        Toolbox.Get<GarbezaScreenManager>().ClearScreen(null);
		return true;
	}

	/// <summary>
	/// 装備変更リクエスト送信
	/// </summary>
	public void SendChangeEquipment(int charaId, FilterCategory category)
	{
		// 装備リストタイプ：装備変更
		StaticGameVarbs.ItListType = ItemListType.Change;
		// 絞りカテゴリ
		StaticGameVarbs.FilCategory = category;
		// 現在選択中のキャラ
		StaticGameVarbs.SelectEquipCharaId = charaId;

		ScreenManager.SetEventReceiver(false);
		// Input is disabled, and the CarryItems request is posted from the fade callback.
		ScreenMaskFade.Run(FadeType.LeftWave, UnityEngine.Color.black, 0.0f, 0.3f, 1.2f, 0.3f, true, () =>
		{
			var serverConnectManager = Toolbox.Get<ServerConnectManager>();
			serverConnectManager.PostRequest(ReqID.CarryItems, string.Empty);
		});
	}

	/// <summary>
	/// 装備変更リクエスト受信
	/// </summary>
	/// <param name="fSuccess">true:成功、false:失敗</param>
	public void ResponsedChangeEquipment(bool fSuccess)
	{
		ScreenManager.SetEventReceiver(true);

		// On success the equip target becomes the selected character and the item list scene is
		// pushed.
		if (fSuccess)
		{
			// キャラIDを再設定
			StaticGameVarbs.SelectCharaId = StaticGameVarbs.SelectEquipCharaId;
			// 装備品選択画面に遷移
			SceneManager.PushScene("SceneItemList");
		}
		else
		{
			// On failure the fade is resumed instead of changing scenes.
			ScreenMaskFade.FadeResume(FadeType.NoneSelected);
		}
	}
}
