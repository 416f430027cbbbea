/*
 * Runs the present box scene: it opens ScreenPost, waits for the screen and the item icon bundles
 * before initializing, and connects the screen's mail actions to the shared StaticGameVarbs state.
 * Read, protect and delete actions are only queued in StaticGameVarbs id lists and reflected on
 * screen at once; they go to the server together in one request when the scene stops. Receiving
 * gifts instead posts a request immediately with input disabled. ResponsedReciveMailGift then
 * moves mails from the unreceived to the received dictionary, builds the summary message and trims
 * old received mail. Loading older received mail follows the same request and response pattern.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// プレゼントBOXシーン
/// </summary>
public class ScenePost : SceneBase {
	/// <summary>
	/// スクリーン名
	/// </summary>
	protected const string ScreenName = "ScreenPost";
	/// <summary>
	/// ガイド部分
	/// </summary>
	protected const string MailReceiveTextId = "Mail019";
	/// <summary>
	/// 一部受取できなかった場合の補足メッセージ
	/// </summary>
	protected const string MailReceiveFailureId = "Mail021"; // メールの受取に失敗しました。
	// ゴールド付与
	protected const string MailReceiveGoldId = "Mail023";
	// アイテム付与が上限に達してしまった
	protected const string MailReceiveLimitOver = "Mail025";

	//--------------------------------
	// 汎用UIテキスト参照

	/// <summary>
	/// 汎用UIテキスト参照
	/// </summary>
	GarbezaSystemText m_systemText;
	/// <summary>
	/// 汎用UIテキスト参照を取得
	/// </summary>
	private GarbezaSystemText systemText {
		// Fetched from Toolbox on first use and kept in m_systemText for later calls.
		get {
			if (m_systemText == null) {
				m_systemText = Toolbox.Get<GarbezaSystemText>();
			}
			return m_systemText;
		}
	}

	//--------------------------------
	// API

	/// <summary>
	/// カレントスクリーン
	/// </summary>
	public ScreenPost currentScreen { get; private set; }

	//--------------------------------
	// ComponentSceneBase

	/// <summary>
	/// シーンに入った際に呼び出される処理
	/// </summary>
	protected override void OnCreate() {
		PvCountSetter.SetIncrement(PvCountTypes.HomePost);
		// currentScreen stays null until the SetScreen callback runs, and OnInitialize keeps
		// returning false until then.
		currentScreen = null;
		ScreenManager.SetScreen(ScreenName, null, () => {
			currentScreen = ScreenManager.CurrentScreen as ScreenPost;
		});
		// Resets the icon load state so UpdateIconCache starts a fresh load each time the scene is
		// entered.
		m_LoadProcess = LoadProcess.Init;
	}

	/// <summary>
	/// 初期化処理（遷移アニメーション開始前）
	/// </summary>
	/// <returns></returns>
	protected override bool OnInitialize() {
		// Not ready until the OnCreate screen callback has set currentScreen; after that,
		// readiness depends on the icon bundle load.
		if (currentScreen == null) {
			return false;
		}
		return UpdateIconCache();
	}

	/// <summary>
	/// 開始時処理（遷移アニメーション開始後）
	/// </summary>
	/// <returns></returns>
	protected override bool OnStart() {
		currentScreen.FirstReset();
		return true;
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void OnUpdate() {
	}

	protected override bool OnStop() {
		// Sends the queued read, protect and delete changes; this may start a request that
		// OnTerminate waits for.
		CheckUpdateMailState();
		return true;
	}

	/// <summary>
	/// シーンを離れる際の処理
	/// </summary>
	/// <returns></returns>
	protected override bool OnTerminate() {
		// Holds back termination while the mail state request started from OnStop is in flight;
		// ResponsedUpdateMailState clears the flag.
		if (m_isUpdateMailState == true) {
			return false;
		}
		ScreenManager.ClearScreen();
		return true;
	}

	//--------------------------------
	// Find

	/// <summary>
	/// ロード状況
	/// </summary>
	protected enum LoadProcess {
		/// <summary>
		/// The ++ steps in UpdateIconCache depend on this order: Init, then Loading, then
		/// Completed.
		/// </summary>
		Init, // スタート処理
		Loading, // 読み込み中
		Completed, // アイテム読み込み完了
	}
	/// <summary>
	/// ロード状況
	/// </summary>
	protected LoadProcess m_LoadProcess;
	/// <summary>
	/// アイコン読み込み状況を更新
	/// </summary>
	/// <returns></returns>
	public bool UpdateIconCache() {
		// Meant to be polled until it returns true. The first call moves Init to Loading and
		// starts the bundle load, and that load's callback moves Loading to Completed; later calls
		// only report the state.
		switch (m_LoadProcess) {
		case LoadProcess.Init:
			m_LoadProcess++;
			// Requests icons for every item bundle name key held in StaticGameVarbs.
			var itemIconBundles = StaticGameVarbs.ItemBundleNameList.Keys.ToArray();
			IconCacheLoader.CreateOrderList(itemIconBundles, () => {
				m_LoadProcess++;
			});
			break;
		case LoadProcess.Loading:
			// ローダー管理マネージャーで更新)
			break;
		case LoadProcess.Completed:
			break;
		}
		return (m_LoadProcess == LoadProcess.Completed) ? true : false;
	}

	/// <summary>
	/// 前のシーンに戻る処理
	/// </summary>
	public void PopScene() {
		// The scene is popped only after the fade finishes, from the fade callback.
		ScreenMaskFade.DefaultRun(FadeType.LeftWave, () => {
			this.SceneManager.PopScene();
		});
	}

	//--------------------------------
	// データ管理関係

	/// <summary>
	/// 届いているプレゼント
	/// </summary>
	public IEnumerable<MailData> GetPost() {
		return (StaticGameVarbs.MyPostData.UnreceivedDict.Values);
	}
	/// <summary>
	/// もらったプレゼント
	/// </summary>
	public IEnumerable<MailData> GetReceived() {
		// Mails queued for deletion are skipped, so they leave the list before the delete request
		// is sent. The iterator is lazy, so the filter uses SendRemoveIdList as it is at
		// enumeration time.
		if (StaticGameVarbs.SendRemoveIdList != null) {
			foreach (var data in StaticGameVarbs.MyPostData.ReceivedDict.Values) {
				if (StaticGameVarbs.SendRemoveIdList.Contains(data.Id) == true) {
					continue;
				}
				yield return data;
			}
		} else {
			foreach (var data in StaticGameVarbs.MyPostData.ReceivedDict.Values) {
				yield return data;
			}
		}
	}
	/// <summary>
	/// もらったプレゼントの表示数
	/// </summary>
	public int RecivedShowCount { get; set; }
	/// <summary>
	/// もらったプレゼントのデータ数
	/// </summary>
	public int RecivedDataCount { get { return StaticGameVarbs.MyPostData.ReceivedDict.Count; } }

	/// <summary>
	/// もらったプレゼントのデータを更に読み込めるか
	/// </summary>
	public bool IsPrevReceived() {
		// True while MyPostData.ReceivedEnd is greater than RecivedShowCount; RequestPrevMails
		// checks this before asking for more mail.
		return StaticGameVarbs.MyPostData.ReceivedEnd > RecivedShowCount;
	}

	/// <summary>
	/// まだ届いているプレゼントがあるか
	/// </summary>
	public bool IsPrevPost() {
		return false;
	}

	/// <summary>
	/// 既読
	/// </summary>
	/// <param name="a_mail"></param>
	public void ToRead(MailData a_mail) {
		// Only unread mail is queued, so repeated calls add the id once. The local state becomes
		// Readed immediately, and the server is told later from CheckUpdateMailState.
		if (a_mail.ReadState != MailData.State.Unread) {
			return;
		}
		if (StaticGameVarbs.SendReadIdList == null) {
			StaticGameVarbs.SendReadIdList = new List<int>();
		}
		StaticGameVarbs.SendReadIdList.Add(a_mail.Id);
		a_mail.ReadState = MailData.State.Readed;
		currentScreen.UpdatePost();
	}
	/// <summary>
	/// プレゼントを受け取る
	/// </summary>
	public void Receive(MailData a_mail, MailWindow a_mailWindow) {
		var idList = new List<int>();
		idList.Add(a_mail.Id);
		RequestReciveMailGift(idList);
		// The stored window tells ResponsedReciveMailGift that this was a single receive;
		// CollectivelyReceive stores null to mark a bulk receive.
		m_mailWindow = a_mailWindow;
	}

	/// <summary>
	/// プレゼントを一括受け取る
	/// </summary>
	public void CollectivelyReceive() {
		var idList = new List<int>();
		// Collects the ids of all mails that are currently unreceived.
		foreach (var data in GetPost()) {
			idList.Add(data.Id);
		}
		RequestReciveMailGift(idList);
		m_mailWindow = null;
	}

	/// <summary>
	/// Shared path for single and bulk receive. It stores the ids in SendReciveIdList, checks the
	/// carry limit, then posts PostChangeMailState with input disabled until
	/// ResponsedReciveMailGift re-enables it. A null or empty list sends nothing.
	/// </summary>
	void RequestReciveMailGift(List<int> a_list) {
		if (a_list == null || a_list.Count < 1) {
			return;
		}
		StaticGameVarbs.SendReciveIdList = a_list;

		//----------------
		// 上限チェック
		int listCount = StaticGameVarbs.SendReciveIdList.Count;
		// For one mail, the carry limit blocks the request only when the gift is a weapon or
		// costume; the limit check is the body of the brace-less type check.
		if (listCount == 1) {
			var item = StaticGameVarbs.MyPostData.UnreceivedDict[StaticGameVarbs.SendReciveIdList[0]].GiftItem;
			if (item != null) {
				if( item.Type == ItemType.Weapon ||
					item.Type == ItemType.Costume )
				if (StaticGameVarbs.CheckCarryItemOver(GarbezaScreenManager.Layer.FrontGUI)) {
					// 上限に達していたら弾く
					return;
				}
			}
		} else {
			// 所持限界数のチェック
			int itemNum = 0;
			// For several mails, weapons and costumes are counted, and the request is blocked only
			// when every mail is one of them and the limit is reached. Example: 3 mails holding 2
			// weapons and 1 gold give itemNum 2, not 3, so the request goes ahead.
			for (int i = 0; i < listCount; ++i) {
				var id = StaticGameVarbs.SendReciveIdList[i];

				var item = StaticGameVarbs.MyPostData.UnreceivedDict[id].GiftItem;
				if (item != null) {
					if( item.Type == ItemType.Weapon ||
						item.Type == ItemType.Costume ) {
						++itemNum;
					}
				}

				// 一括取得の際は既読ステートにもならないため、その分は処理にかけないようにする
				// 既読リストに含まれてたら削除
				if (StaticGameVarbs.SendReadIdList != null) {
					int readCount = StaticGameVarbs.SendReadIdList.Count;
					// Scans backwards, removes the first matching read id, then moves on to the
					// next mail.
					for (int j = readCount - 1; j >= 0; j--) {
						var readId = StaticGameVarbs.SendReadIdList[j];
						if (id == readId) {
							StaticGameVarbs.SendReadIdList.Remove(readId);
							break;
						}
					}
				}
			}
			if (listCount == itemNum && StaticGameVarbs.CheckCarryItemOver(GarbezaScreenManager.Layer.FrontGUI)) {
				// 一括取得していてかつ上限に達していたら弾く
				return;
			}
		}
		//----------------
		ScreenManager.SetEventReceiver(false);
		// Marks the request as a receive, which separates it from the PostChangeMailState request
		// sent from CheckUpdateMailState.
		StaticGameVarbs.SendOrderState = PostData.OrderType.Received;
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.PostChangeMailState, string.Empty);
	}

	/// <summary>
	/// プレゼント受け取り通信結果
	/// </summary>
	/// <param name="fSuccess"></param>
	public void ResponsedReciveMailGift(bool fSuccess, int[] notRecivedIds = null) {
		// Input was disabled in RequestReciveMailGift and is restored first, whether the request
		// succeeded or failed.
		ScreenManager.SetEventReceiver(true);
		if (fSuccess) {
			bool isMessage = false;
			List<MessageItem> itemList = new List<MessageItem>();

			if (StaticGameVarbs.ResponsedReceivedIdList != null) {
				for (int i = 0; i < StaticGameVarbs.ResponsedReceivedIdList.Count; ++i) {
					var id = StaticGameVarbs.ResponsedReceivedIdList[i];

					MailData unreceivedMail = StaticGameVarbs.MyPostData.UnreceivedDict[id];
					if (unreceivedMail == null) {
						continue;
					}

					// The copy becomes the received entry. The original unreceivedMail is still
					// used below for ReceiveItem and the message.
					MailData newReceivedMail = new MailData(unreceivedMail);

					// Mails listed in RecivedMailLimitedList are removed from the unreceived
					// dictionary without being added to the received one.
					bool isLimitOver = false;
					if (StaticGameVarbs.RecivedMailLimitedList != null) {
						if (StaticGameVarbs.RecivedMailLimitedList.Contains(id)) {
							// 上限に引っかかった
							isLimitOver = true;
						}
					}

					if (isLimitOver == false) {
						// メールが未受け取りから受け取りに移動
						newReceivedMail.ReadState = MailData.State.Received;
						StaticGameVarbs.MyPostData.ReceivedDict[id] = newReceivedMail;
					}

					StaticGameVarbs.MyPostData.UnreceivedDict.Remove(id);

					// By this point the mail has already been moved; when ReceiveItem returns
					// false, the mail only gets no message line.
					if (unreceivedMail.ReceiveItem() == false) {
						continue;
					}
					// Gifts with the same item type and id are merged into one MessageItem by
					// adding their counts, so the message shows one line per distinct item.
					bool isExisting = false;
					foreach (var itemObj in itemList) {
						if (itemObj.AddItem(unreceivedMail) == false) {
							// アイテムが違うから続行
							continue;
						}
						isExisting = true;
						break;
					}
					if (isExisting == true) {
						continue;
					}

					itemList.Add(new MessageItem(unreceivedMail));
				}
			}

			// ここから報告
			string messageText = string.Empty;
			// The message starts with the guide text, followed by one line for each merged item.
			if (itemList.Count > 0) {
				isMessage = true;
				messageText += systemText.GetText(MailReceiveTextId);
				foreach (var itemObj in itemList) {
					messageText += "\n" + itemObj.ToString();
				}
			}
			// When the server lists ids it did not deliver, a failure note is added. The
			// limit-over text comes before it when ResponsedLimitOverIdList is not empty.
			if (notRecivedIds != null && notRecivedIds.Length > 0) {
				// 報告漏れ
				if (StaticGameVarbs.ResponsedLimitOverIdList != null && StaticGameVarbs.ResponsedLimitOverIdList.Count > 0) {
					// 上限に達した報告
					messageText = string.Format("{0}\n\n{1}{2}", messageText, systemText.GetText(MailReceiveLimitOver), systemText.GetText(MailReceiveFailureId));
				} else {
					messageText += "\n\n" + systemText.GetText(MailReceiveFailureId);
				}
				isMessage = true;
			}
			// Clears the response ids so they are not processed again, then redraws the unreceived
			// list.
			StaticGameVarbs.ResponsedReceivedIdList = null;
			currentScreen.UpdatePost();
			// Returning here also skips the received-mail trim at the end of this method.
			if (isMessage == false) {
				return;
			}

			// A bulk receive shows the message at once, and a single receive shows it from the
			// mail window's closed action. In both cases, when IsRecivedMailLimited is set, a
			// second box saying nothing more can be received follows the message.
			if (m_mailWindow == null) {
				// 一括受取りだった
				if (StaticGameVarbs.IsRecivedMailLimited == true) {
					currentScreen.DisplayRecieveMessage(messageText, () => {
						Toolbox.Get<MessageBoxManager>().SetActive(
							Toolbox.Get<GarbezaSystemText>().GetText("Mail002"),	// プレゼントボックス
							Toolbox.Get<GarbezaSystemText>().GetText("Mail026"));	// もう受け取れません
					});
				} else {
					currentScreen.DisplayRecieveMessage(messageText);
				}
			} else {
				if (StaticGameVarbs.IsRecivedMailLimited == true) {
					m_mailWindow.SetclosedAction(() => {
						currentScreen.DisplayRecieveMessage(messageText, () => {
							Toolbox.Get<MessageBoxManager>().SetActive(
								Toolbox.Get<GarbezaSystemText>().GetText("Mail002"),	// プレゼントボックス
								Toolbox.Get<GarbezaSystemText>().GetText("Mail026"));	// もう受け取れません
						});
					});
				} else {
					m_mailWindow.SetclosedAction(() => {
						currentScreen.DisplayRecieveMessage(messageText);
					});
				}
				// The window is closed after a ruby animation, otherwise after a gold animation,
				// otherwise at once; ruby takes precedence when both amounts are positive.
				if (StaticGameVarbs.PlayerUserStatus.AddRuby > 0) {
					m_mailWindow.PlayAnimationRuby(ScreenManager, currentScreen.userRubyUI, m_mailWindow.Close);
				} else if (StaticGameVarbs.PlayerUserStatus.AddGold > 0) {
					m_mailWindow.PlayAnimationGold(ScreenManager, currentScreen.userGoldUI, m_mailWindow.Close);
				} else {
					m_mailWindow.Close();
				}
			}

			// もらったプレゼントの数が初期値を超えてたら削除する
			if (StaticGameVarbs.MyPostData.ReceivedDict.Count > StaticGameVarbs.MyPostData.MailCapacity) {
				// 変更するのは古いプレゼントのみ
				int numOver = StaticGameVarbs.MyPostData.ReceivedDict.Count - StaticGameVarbs.MyPostData.MailCapacity;

				List<KeyValuePair<int, MailData>> receivedList = new List<KeyValuePair<int, MailData>>(StaticGameVarbs.MyPostData.ReceivedDict);
				// Sorts ascending by mail id.
				receivedList.Sort((x, y) => { return x.Key - y.Key; });

				for (int i = 0; i < numOver; ++i) {
					int mailID = receivedList[i].Key;
					// 保護されているプレゼントは削除してはいけない
					if (StaticGameVarbs.MyPostData.ReceivedDict.ContainsKey(mailID) && !StaticGameVarbs.MyPostData.ReceivedDict[mailID].Protected) {
						StaticGameVarbs.MyPostData.ReceivedDict.Remove(mailID);
					}
				}
			}
		}
	}

	/// <summary>
	/// もらったプレゼントを更に読む
	/// </summary>
	public void RequestPrevMails() {
		// Asks the server for older received mail and passes the lowest received id in
		// SendFollowingMailId; input stays disabled until ResponsedPrevMails.
		if(IsPrevReceived() == true) {
			if (StaticGameVarbs.MyPostData.ReceivedDict == null || StaticGameVarbs.MyPostData.ReceivedDict.Count <= 0) {
				return;
			}
			List<KeyValuePair<int, MailData>> receivedList = new List<KeyValuePair<int, MailData>>(StaticGameVarbs.MyPostData.ReceivedDict);
			receivedList.Sort((x, y) => { return x.Key - y.Key; });
			StaticGameVarbs.SendFollowingMailId = receivedList[0].Key;
			ScreenManager.SetEventReceiver(false);
			Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.PostUpdateReceivedOnly, string.Empty);
		}
	}

	/// <summary>
	/// もらったプレゼントを更に取得
	/// </summary>
	/// <param name="fSuccess"></param>
	public void ResponsedPrevMails(bool fSuccess) {
		// On success the icon bundles are loaded again for the new mails. Input, the load
		// indicator and SendFollowingMailId are reset only in that load's callback.
		if (fSuccess == true) {
			Toolbox.Get<LoadIndicatorManager>().SetRun(true, LoadIndicatorManager.Type.Loading);	// リソースロードがあるため
			var itemIconBundles = StaticGameVarbs.ItemBundleNameList.Keys.ToArray();
			IconCacheLoader.CreateOrderList(itemIconBundles, () => {
				ScreenManager.SetEventReceiver(true);
				Toolbox.Get<LoadIndicatorManager>().SetRun(false, LoadIndicatorManager.Type.Loading);
				StaticGameVarbs.SendFollowingMailId = 0;
				currentScreen.UpdateReceived();
			});
		} else {
			ScreenManager.SetEventReceiver(true);
		}
	}

	/// <summary>
	/// プレゼントを保護する
	/// </summary>
	/// <param name="a_mail"></param>
	public void Lock(MailData a_mail) {
		// The local flag is set and the list redrawn first. The queue then works as a toggle: if
		// the id is already queued, removing it cancels the pending change and nothing is added;
		// otherwise the id is queued.
		a_mail.Protected = true;
		currentScreen.UpdateReceived();
		if (StaticGameVarbs.SendProtectIdList == null) {
			StaticGameVarbs.SendProtectIdList = new List<int>();
		} else {
			int protectCount = StaticGameVarbs.SendProtectIdList.Count;
			for (int i = protectCount - 1; i >= 0; --i) {
				var protectId = StaticGameVarbs.SendProtectIdList[i];
				if (a_mail.Id == protectId) {
					StaticGameVarbs.SendProtectIdList.Remove(protectId);
					return;
				}
			}
		}
		StaticGameVarbs.SendProtectIdList.Add(a_mail.Id);
	}
	/// <summary>
	/// プレゼントの保護を解除する
	/// </summary>
	/// <param name="a_mail"></param>
	public void Unlock(MailData a_mail) {
		// Uses the same toggle as Lock, so a second change for the same id cancels the first.
		a_mail.Protected = false;
		currentScreen.UpdateReceived();
		if (StaticGameVarbs.SendProtectIdList == null) {
			StaticGameVarbs.SendProtectIdList = new List<int>();
		} else {
			int protectCount = StaticGameVarbs.SendProtectIdList.Count;
			for (int i = protectCount - 1; i >= 0; --i) {
				var protectId = StaticGameVarbs.SendProtectIdList[i];
				if (a_mail.Id == protectId) {
					StaticGameVarbs.SendProtectIdList.Remove(protectId);
					return;
				}
			}
		}
		StaticGameVarbs.SendProtectIdList.Add(a_mail.Id);
	}

	/// <summary>
	/// プレゼントを削除する
	/// </summary>
	/// <param name="a_mail"></param>
	public void Delete(MailData a_mail) {
		// Protected mail is ignored; otherwise the id is queued, and GetReceived hides the mail on
		// the redraw.
		if (a_mail.Protected == true) {
			// 保護中のプレゼントは削除できない
			return;
		}
		if (StaticGameVarbs.SendRemoveIdList == null) {
			StaticGameVarbs.SendRemoveIdList = new List<int>();
		}
		StaticGameVarbs.SendRemoveIdList.Add(a_mail.Id);
		currentScreen.UpdateReceived();
	}

	/// <summary>
	/// プレゼントを一括削除する
	/// </summary>
	public void BulkDelete() {
		// GetReceived already leaves out queued ids, so mails deleted earlier are not queued
		// again. After the redraw, RequestPrevMails fetches older mail when IsPrevReceived allows
		// it.
		foreach (var data in GetReceived()) {
			if (data.Protected == true) {
				// 保護中のプレゼントは削除できない
				continue;
			}
			if (StaticGameVarbs.SendRemoveIdList == null) {
				StaticGameVarbs.SendRemoveIdList = new List<int>();
			}
			StaticGameVarbs.SendRemoveIdList.Add(data.Id);
		}
		currentScreen.UpdateReceived();
		RequestPrevMails();
	}

	/// <summary>
	/// 掃除する
	/// </summary>
	void CheckUpdateMailState() {
		// Drops read ids whose mail is no longer unreceived, such as mails received in the
		// meantime, so only pending read flags are sent.
		if (StaticGameVarbs.SendReadIdList != null) {
			int count = StaticGameVarbs.SendReadIdList.Count;
			for (int i = count - 1; i >= 0; --i) {
				var id = StaticGameVarbs.SendReadIdList[i];
				if (StaticGameVarbs.MyPostData.UnreceivedDict.ContainsKey(id) == false) {
					Console.LogWarning("RemoveList: a_mail.Id = " + id);
					StaticGameVarbs.SendReadIdList.Remove(id);
				}
			}
		}

		// Drops protect ids whose mail is no longer in the received dictionary, for example after
		// the capacity trim.
		if (StaticGameVarbs.SendProtectIdList != null) {
			int count = StaticGameVarbs.SendProtectIdList.Count;
			for (int i = count - 1; i >= 0; --i) {
				var id = StaticGameVarbs.SendProtectIdList[i];
				if (StaticGameVarbs.MyPostData.ReceivedDict.ContainsKey(id) == false) {
					Console.LogWarning("RemoveList: a_mail.Id = " + id);
					StaticGameVarbs.SendProtectIdList.Remove(id);
				}
			}
		}

		// One PostChangeMailState request carries all three lists, marked ExceptForReceived. When
		// there is nothing to send, the response handler runs directly so that OnTerminate is not
		// held back.
		if (
			(StaticGameVarbs.SendReadIdList != null && StaticGameVarbs.SendReadIdList.Count > 0) ||
			(StaticGameVarbs.SendProtectIdList != null && StaticGameVarbs.SendProtectIdList.Count > 0) ||
			(StaticGameVarbs.SendRemoveIdList != null && StaticGameVarbs.SendRemoveIdList.Count > 0)
		) {
			m_isUpdateMailState = true;
			StaticGameVarbs.SendOrderState = PostData.OrderType.ExceptForReceived;
			Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.PostChangeMailState, string.Empty);
		} else {
			ResponsedUpdateMailState();
		}
	}

	/// <summary>
	/// Called when the mail state update finishes and also directly from CheckUpdateMailState;
	/// clearing the flag lets OnTerminate complete.
	/// </summary>
	public void ResponsedUpdateMailState() {
		ScreenManager.SetEventReceiver(true);
		m_isUpdateMailState = false;
	}

	/// <summary>
	/// アイコンの作成
	/// </summary>
	/// <param name="a_parent"></param>
	/// <param name="a_mail"></param>
	/// <returns></returns>
	public static GameObject MakeIcon(GameObject a_parent, MailData a_mail) {
		// Returns null for mail without a gift and for any gift type not handled below; every icon
		// is created at size M under a_parent.
		if (a_mail.GiftItem == null) {
			return null;
		}
		switch(a_mail.GiftItem.Type) {
			case ItemType.Weapon: {
					var iconObj = WeaponIconUI.CreateUI(a_parent, BaseIconUI.ICON_TYPE.M);
					iconObj.SetWeaponData(a_mail.GiftItem.Weapon, a_mail.GiftItem.Unit);
					return iconObj.gameObject;
				}
			case ItemType.Costume: {
					var iconObj = CostumeIconUI.CreateUI(a_parent, BaseIconUI.ICON_TYPE.M);
					iconObj.SetCostumeData(a_mail.GiftItem.Costume);
					return iconObj.gameObject;
				}
			case ItemType.Gold: {
					var iconObj = GoldRubyIconUI.CreateUI(a_parent, BaseIconUI.ICON_TYPE.M);
					iconObj.SetGoldRubyData(a_mail.GiftItem.Gold);
					return iconObj.gameObject;
				}
			case ItemType.Ruby: {
					var iconObj = GoldRubyIconUI.CreateUI(a_parent, BaseIconUI.ICON_TYPE.M);
					iconObj.SetGoldRubyData(a_mail.GiftItem.Ruby);
					return iconObj.gameObject;
				}
			case ItemType.EvoMaterial: {
					var iconObj = EvolutionItemIconUI.CreateUI(a_parent, BaseIconUI.ICON_TYPE.M);
					iconObj.SetEvolutuionItemData(a_mail.GiftItem.EvoMaterial);
					return iconObj.gameObject;
				}
		}
		return null;
	}

	/// <summary>
	/// アイコン読み込みが完了しているか
	/// </summary>
	public bool IsIconLoaded() {
		// Checks the same condition UpdateIconCache returns, without advancing the load.
		return m_LoadProcess == LoadProcess.Completed;
	}

	/// <summary>
	/// メッセージアイテムが10種類目だったとき用
	/// </summary>
	private class MessageItem {
		/// <summary>
		/// One line of the receive message: an item identified by type and id, with a running count
		/// that AddItem increases for matching gifts.
		/// </summary>
		private const string MailReceivePatternId = "Mail020"; // {0} {1}
		private const string NumberFormatId = "txt_sys_0029";
		/// <summary>
		/// 汎用UIテキスト参照
		/// </summary>
		GarbezaSystemText m_systemText;
		/// <summary>
		/// 汎用UIテキスト参照を取得
		/// </summary>
		private GarbezaSystemText systemText {
			get {
				if (m_systemText == null) {
					m_systemText = Toolbox.Get<GarbezaSystemText>();
				}
				return m_systemText;
			}
		}
		private ItemType m_itemType;
		private int m_itemId;
		private string m_itemName;
		private int m_itemNum;
		private string m_itemPieces;
		public MessageItem(MailData a_mailData) {
			// Mail without a gift gets type Length and id -1. AddItem rejects mail without a gift,
			// so each such mail keeps its own line.
			if (a_mailData.GiftItem == null) {
				// ルーペのアイテムじゃなかったら
				m_itemType = ItemType.Length;
				m_itemId = -1;
			} else {
				m_itemType = a_mailData.GiftItem.Type;
				m_itemId = a_mailData.GiftItem.Id;
			}
			m_itemName = a_mailData.itemName;
			m_itemNum = a_mailData.itemNum;
			m_itemPieces = a_mailData.itemPieces;
		}
		public bool AddItem(MailData a_mailData) {
			if (a_mailData.GiftItem == null) {
				// ルーペのアイテムじゃなかったら
				return false;
			}
			if (a_mailData.GiftItem.Type != m_itemType) {
				return false;
			}
			if (a_mailData.GiftItem.Id != m_itemId) {
				return false;
			}
			// Counts add up. Example: two mails of the same item with itemNum 3 and 2 become one
			// line showing 5.
			m_itemNum += a_mailData.itemNum;
			return true;
		}
		public override string ToString() {
			// Fills the Mail020 pattern with the name, the count formatted through txt_sys_0029,
			// and the pieces text.
			return string.Format(systemText.GetText(MailReceivePatternId), m_itemName, FormatNum(m_itemNum), m_itemPieces);
		}
		private string FormatNum(int a_num) {
			return string.Format(systemText.GetText(NumberFormatId), a_num);
		}
	}
	//--------------
	MailWindow m_mailWindow;
	/// <summary>
	/// メール状態の更新通信中か
	/// </summary>
	bool m_isUpdateMailState;

	//-----
	// ウィンドウを開く
	public void OnClick(GarbezaUIButton a_button = null) {
		// Forwards to the screen, so currentScreen must already be set.
		currentScreen.OnClick(a_button);
	}
	//--------------
	public void EnableEventReceiver() {
		currentScreen.EnableEventReceiver();
	}
}
