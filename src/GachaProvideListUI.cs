/*
 * Shows a window listing the weapons and costumes a gacha can give by star tier, with a rarity
 * header. UIInitializer stores the gacha data and request action, fades in the shield, grows the
 * window and shows the selection buttons. Pressing a button records its id in StaticGameVarbs and
 * runs the request action. ShowProvideList fades the buttons and fills the header and scroll list
 * from StaticGameVarbs.GachaProvideData; back clears the list and returns to the buttons.
 * UIDisposer shrinks the window. Input is switched off through the screen manager while these
 * steps run.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GachaProvideListUI : MonoBehaviour
{
	/// <summary>
	/// Prefab folder for list rows; the code appends /Type, /Blank, /TierRarity and /Content.
	/// </summary>
	private readonly string ScrollInObjPath = GameConst.GACHA_RESOURCE_PATH + "ProvideList";
	
	/// <summary>
	/// Number of rarity header rows; each row has a Name and a Per label.
	/// </summary>
	const int rarityPartsSwitchNum = 4;
	/// <summary>
	/// Number of Star children a TierRarity row holds.
	/// </summary>
	const int starMax = 7;

	GachaData         m_SelectGachaData; // 選択GachaData
	/// <summary>
	/// Index 0 is the Once button for Buttons[0], index 1 the Multiple button for Buttons[1].
	/// </summary>
	GarbezaUIButton[]    m_SelectListBtn = new GarbezaUIButton[2]; // 選択リストボタン

	System.Action     m_RequestAction; // リクエスト後の処理
	TweenScale        m_WindowTweenScale; // Window用のTweenScaler
	/// <summary>
	/// Column 0 is a row's Name label and column 1 its Per label. Slots stay null when the label is
	/// not found.
	/// </summary>
	UILabel[,]	      m_HeaderRarity = new UILabel[rarityPartsSwitchNum, 2];

	GameObject        m_Window; // Window
	UILabel           m_TitleLbl; // タイトル
	UISprite          m_Shield; // 外板
	GarbezaUIButton      m_CloseBtn; // クローズボタン
	GarbezaUIButton      m_BackBtn; // バックボタン

	GameObject        m_SelectRoot; // 選択ルート
	GameObject        m_ContentRoot; // コンテンツルート
	
	GameObject    m_HeaderRarityRoot; // レアリティヘッダールート

	UIScrollView  m_ScrollView;  // スクロールビュー
	UIGrid        m_ScrollGrid; // スクロールグリッド
	
	/// <summary>
	/// パオンテキストテーブルのインスタンスを提供するプロパティです。
	/// </summary>
	private GarbezaSystemText SystemText
	{
		// Fetched from Toolbox on every access.
		get { return Toolbox.Get<GarbezaSystemText>(); }
	}
	
	/// <summary>
	/// GarbezaScreenManagerのインスタンスを提供するプロパティです。
	/// </summary>
	private GarbezaScreenManager ScreenMgr
	{
		get { return Toolbox.Get<GarbezaScreenManager>(); }
	}
	
	#region Editor User Method
	
	/**
	 * Awake
	 */
	private void Awake()
	{
		// オブジェクトの検索、nullチェック
		// Window用のGameObjectの検索
		GameObject child = null;
		string path      = "WindowAll";
		if (Utility.FindChildNullCheck(transform, path, out m_Window))
		{
			// Window用のTweenScalerのコンポーネント取得、nullチェック
			if (!Utility.ComponentNullCheck<TweenScale>(m_Window, out m_WindowTweenScale))
				return;			
			// The window starts at zero scale; the TweenScale set up in the Editor grows it when
			// UIInitializer opens it.
			m_Window.transform.localScale = Vector3.zero;
		}
		
		// タイトル用のラベルの検索、nullチェック
		path = "TitleAll/Title";
		if (Utility.FindChildNullCheck (m_Window.transform, path, out child))
			if (!Utility.ComponentNullCheck<UILabel>(child, out m_TitleLbl))
				return;
		
		// 外板用のスプライトのコンポーネント取得、nullチェック
		path = string.Format("Shield");
		if (Utility.FindChildNullCheck(transform, path, out child))
		{
			if (!Utility.ComponentNullCheck<UISprite>(child, out m_Shield))
				return;

			// A zero-length fade makes the shield fully transparent at once, so the later 0.3
			// second fade to half opacity starts from invisible.
			TweenAlpha.Begin(m_Shield.gameObject, 0.0f, 0.0f);
			m_Shield.gameObject.SetActive(false);
		}
		
		// クローズ用のスプライトのコンポーネント取得、nullチェック
		path = "InputClose";
		if (Utility.FindChildNullCheck(transform, path, out child))
		{
			if (!Utility.ComponentNullCheck<GarbezaUIButton>(child, out m_CloseBtn))
				return;
			
			m_CloseBtn.gameObject.SetActive(false);
			// The close button stays hidden until the window has finished opening, and closing
			// goes through UIDisposer.
			m_CloseBtn.FinishCallback = (GarbezaUIButton button) => UIDisposer();
		}
		
		// 選択用UIグループルートを取得
		path = "BaseAll/SelectAll/";
		if (!Utility.FindChildNullCheck(m_Window.transform, path, out m_SelectRoot))
			return;
		
		// コンテンツ用UIグループルートを取得
		path = "BaseAll/ContentAll/";
		if (!Utility.FindChildNullCheck(m_Window.transform, path, out m_ContentRoot))
			return;

		// 確認用ボタンの検索、nullチェック
		path = string.Format("BaseAll/ConfirmButton");
		if (Utility.FindChildNullCheck(m_Window.transform, path, out child))
		{
			GarbezaUIButton button;
			if (!Utility.ComponentNullCheck<GarbezaUIButton>(child, out button))
				return;

			// Input is turned off on click; UIDisposer turns it back on once the window has shrunk
			// to zero.
			button.ClickCallback  = (GarbezaUIButton b) => { ScreenMgr.SetEventReceiver(false); };
			button.FinishCallback = (GarbezaUIButton b) => { UIDisposer(); };
		}

		// バック用ボタンの検索、nullチェック
		path = string.Format("BaseAll/BackButton");
		if (Utility.FindChildNullCheck(m_Window.transform, path, out child))
		{
			if (!Utility.ComponentNullCheck<GarbezaUIButton>(child, out m_BackBtn)) 
				return;

			m_BackBtn.ClickCallback  = (GarbezaUIButton button) => { ScreenMgr.SetEventReceiver(false); };
			// Going back clears the list and header labels, then shows the buttons again;
			// InitializeSelectUI turns input back on.
			m_BackBtn.FinishCallback = (GarbezaUIButton button) =>
				{
					m_BackBtn.SetEnable(false, true);
					DisabledListView();
					InitializeSelectUI();
				};
		}
	}


	/// <summary>
	/// 選択UI用の初期化を行います。
	/// </summary>
	private void InitializeSelectUI()
	{
		// At least one entry is needed because the Once button always reads Buttons[0].
		if (m_SelectGachaData.Buttons.Count < 1)
		{
			Console.LogError("SelectGachaData.Buttons: Not Found.", true);
			return;
		}

		// Onceボタンの検索、nullチェック
		GameObject child = null;
		string path      = "OnceGachaButton";
		if (Utility.FindChildNullCheck(m_SelectRoot.transform, path, out child))
		{
			if (!Utility.ComponentNullCheck<GarbezaUIButton>(child, out m_SelectListBtn[0]))
				return;

			m_SelectListBtn[0].gameObject.SetActive(true);
			m_SelectListBtn[0].SetEnable(true, false);

			// ボタンの補足情報を措置
			string option = m_SelectGachaData.Buttons[0].Text;
			// Example: Text "Ticket" with Count 10 gives "Ticket " and "10" as arguments {0} and
			// {1} of txt_gacha_0023. An empty Text adds no space.
			if (!string.IsNullOrEmpty(option))
				option += " ";

			// チャンスタイムの場合はテキストを追加しない
			if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChanceTime")
				option = string.Empty;

			// ボタンの連結情報を措置
			string count = m_SelectGachaData.Buttons[0].Count.ToString();

			// 実行ボタンのテキストデータを細工
			m_SelectListBtn[0].Text = string.Format(this.SystemText.GetText("txt_gacha_0023"), option, count);
			
			m_SelectListBtn[0].ClickCallback = (GarbezaUIButton button) =>
				{
					ScreenMgr.SetEventReceiver(false);
				};
			m_SelectListBtn[0].FinishCallback = (GarbezaUIButton button) =>
				{
					// リクエストアクション実行
					StaticGameVarbs.GachaSendButtonId = m_SelectGachaData.Buttons[0].Id;
					// The button id is stored before the request action runs, so the action can
					// read it from StaticGameVarbs.
					if (m_RequestAction != null)
						m_RequestAction();
				};
		}

		// Multipleボタンの検索、nullチェック
		path = "MultipleGachaButton";
		if (Utility.FindChildNullCheck(m_SelectRoot.transform, path, out child))
		{
			if (!Utility.ComponentNullCheck<GarbezaUIButton>(child, out m_SelectListBtn[1]))
				return;

			// Multipleの実行回数が２個以上まで許容
			if (m_SelectGachaData.Buttons.Count > 1)
			{
				m_SelectListBtn[1].gameObject.SetActive(true);
				m_SelectListBtn[1].SetEnable(true, false);

				// ボタンの補足情報を措置
				string option = m_SelectGachaData.Buttons[1].Text;
				if (!string.IsNullOrEmpty(option))
					option += " ";
				
				// チャンスタイムの場合はテキストを追加しない
				if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChanceTime")
					option = string.Empty;
				
				// ボタンの連結情報を措置
				string count = m_SelectGachaData.Buttons[1].Count.ToString();

				// 実行ボタンのテキストデータを細工
				m_SelectListBtn[1].Text = string.Format(this.SystemText.GetText("txt_gacha_0023"), option, count);

				m_SelectListBtn[1].ClickCallback = (GarbezaUIButton button) =>
					{
						ScreenMgr.SetEventReceiver(false);
					};
				m_SelectListBtn[1].FinishCallback = (GarbezaUIButton button) =>
					{
						// リクエストアクション実行
						StaticGameVarbs.GachaSendButtonId = m_SelectGachaData.Buttons[1].Id;
						if (m_RequestAction != null)
							m_RequestAction();
					};
			}
			else
				m_SelectListBtn[1].gameObject.SetActive(false);
		}
		
		
		// バックボタン無効化
		m_BackBtn.SetEnable(false, true);
		
		// 選択UIのアクティブ化を行う
		m_SelectRoot.SetActive(true);
		// A zero duration sets every active sprite and label under the select root straight back
		// to full opacity, undoing the fade-out from ShowProvideList. The null callback also
		// replaces the finish handler left on the last tween.
		TweenAlphaChildrenAll(m_SelectRoot, 0.0f, 1.0f, null);
		
		// コンテンツルートのアクティブ非化を行う
		m_ContentRoot.SetActive(false);
		
		// GarbezaScreenManagerのインタラクティブの有効化を行う
		ScreenMgr.SetEventReceiver(true);
	}


	/// <summary>
	/// レアリティヘッダーの初期化を行います。
	/// </summary>
	private void InitializeRarityHeader()
	{
		// The header labels are looked up once and cached, like the scroll view.
		if (m_HeaderRarityRoot == null)
		{
			// Looked up on the first call only. A missing root returns before the select root is
			// hidden or the content root shown.
			if (!Utility.FindChildNullCheck(m_Window.transform, "BaseAll/ContentAll/HeaderRarity", out m_HeaderRarityRoot))
				return;
			for (int i=0; i<rarityPartsSwitchNum; ++i)
			{
				// A label that is not found leaves its slot null, and that row is skipped when
				// filling.
				Utility.FindChildAndComponentNullCheck<UILabel>(m_HeaderRarityRoot, string.Format("Rarity{0}/Name", i + 1), out m_HeaderRarity[i, 0]);
				Utility.FindChildAndComponentNullCheck<UILabel>(m_HeaderRarityRoot, string.Format("Rarity{0}/Per", i + 1), out m_HeaderRarity[i, 1]);
			}
		}

		// 選択UIを隠し、コンテンツルートのアクティブ化を行う
		m_SelectRoot.SetActive(false);
		m_ContentRoot.SetActive(true);

		// レアリティ別確率を設定; rows past the rarities given keep "-".
		int row = 0;
		// Pairs fill rows in enumeration order, key into Name and value into Per, up to four.
		// Extra pairs are ignored, and a row with a missing label is skipped but still used up.
		// The "-" in unfilled rows is written by DisabledListView, so before the first back or
		// close those rows keep their prefab text.
		if (StaticGameVarbs.GachaProvideData.RarityPerSet != null)
		{
			foreach (var pair in StaticGameVarbs.GachaProvideData.RarityPerSet)
			{
				if (row >= rarityPartsSwitchNum)
					break;
				if (m_HeaderRarity[row, 0] != null && m_HeaderRarity[row, 1] != null)
				{
					m_HeaderRarity[row, 0].text = pair.Key;
					m_HeaderRarity[row, 1].text = pair.Value;
				}
				row++;
			}
		}
	}

	/// <summary>
	/// スクロールビュー用の初期化を行います。
	/// </summary>
	private void InitializeScrollView()
	{
		GameObject child = null;
		UILabel    lbl   = null;
		string     path  = string.Empty;
		
		// The scroll view and grid are found once and cached. child ends on the scroll view
		// object, so Grid is searched beneath it.
		if (m_ScrollView == null)
		{
			// ScrollViewコレクションの検索、nullチェック
			path = string.Format("BaseAll/ContentAll/ScrollAll/ScrollView");
			// ScrollViewのコンポーネント取得、nullチェック
			if (Utility.FindChildNullCheck(m_Window.transform, path, out child))
				if (!Utility.ComponentNullCheck<UIScrollView>(child, out m_ScrollView))
					return ;
			
			// Gridのコンポーネント取得、nullチェック
			if (Utility.FindChildNullCheck(child.transform, "Grid", out child))
				if (!Utility.ComponentNullCheck<UIGrid>(child, out m_ScrollGrid))
					return ;
		}
	
		// Counts tier groups so a blank spacer goes before every group except the first of each
		// list.
		int cnt = 0;
	
		// Weaponリストの生成
		if (StaticGameVarbs.GachaProvideData.WeaponList != null)
		{
			// --------------------
			// TypeName
			// --------------------
			path  = string.Format("Type_{0}", "Weapon");
			// Rows are added to the grid in creation order. There is a type heading, then per tier
			// a spacer, a TierRarity row and one Content row per name, and finally a closing
			// blank. A failed creation returns at once, skipping the grid reposition and scroll
			// reset at the end.
			child = GarbezaUIUtility.CreateGameObject(path, m_ScrollGrid.gameObject, ScrollInObjPath + "/Type");
			if (child == null)
				return ;

			// Typeテキストにラベルを設定
			if (Utility.FindChildNullCheck(child.transform, "Name", out child))
			{
				if (!Utility.ComponentNullCheck<UILabel>(child, out lbl))
					return;
				
				lbl.text = this.SystemText.GetText("txt_gacha_0016");
			}

			// ----------------------------
			// Weapon用Type毎のTierRarity
			// ----------------------------
			foreach (var star in StaticGameVarbs.GachaProvideData.WeaponList.Keys)
			{
				// ----------------
				// BlankUI
				// ----------------
				if (cnt > 0)
				{
					path = string.Format("blank_{0}", star);
					child = GarbezaUIUtility.CreateGameObject(path, m_ScrollGrid.gameObject, ScrollInObjPath + "/Blank");
					if (child == null)
						return ;
				}
				
				// ---------------
				// TierRarity
				// ---------------
				path  = string.Format("TierRarity_{0}", star);
				child = GarbezaUIUtility.CreateGameObject(path, m_ScrollGrid.gameObject, ScrollInObjPath + "/TierRarity");
				if (child == null)
					return ;

				// TierRarityの星有効化
				int num = 0;
				// Keys are star counts as text. Example: key "5" activates Star1 to Star5 and
				// hides Star6 and Star7. A key that does not parse leaves the stars as the prefab
				// has them.
				if (int.TryParse(star, out num))
				{
					for (int i=1; i<=starMax; ++i)
					{
						GameObject starChild;
						path = string.Format("Star{0}", i);
						if (Utility.FindChildNullCheck(child.transform, path, out starChild))
						{
							if (i <= num)
								starChild.SetActive(true);
							else
								starChild.SetActive(false);
						}
					}
				}

				// -----------------------
				// Weapon用Content
				// -----------------------
				List<string> weaponList = StaticGameVarbs.GachaProvideData.WeaponList[star];
				for (int i=0; i<weaponList.Count; ++i)
				{
					path = string.Format("Content_{0}", i);
					child = GarbezaUIUtility.CreateGameObject(path, m_ScrollGrid.gameObject, ScrollInObjPath + "/Content");
					if (child == null)
						return ;
					
					// Contentテキストにラベルを設定
					if (Utility.FindChildNullCheck(child.transform, "Name", out child))
					{
						if (!Utility.ComponentNullCheck<UILabel>(child, out lbl))
							return;
						
						lbl.text = weaponList[i];
					}
				}
				cnt++;
			}
			
			// ----------------
			// BlankUI
			// ----------------
			child = GarbezaUIUtility.CreateGameObject("wep_end_blank", m_ScrollGrid.gameObject, ScrollInObjPath + "/Blank");
			if (child == null)
				return ;
		}

		// Reset so the first costume tier gets no leading spacer.
		cnt = 0;
		
		// Costumeリストの生成
		if (StaticGameVarbs.GachaProvideData.CostumeList != null)
		{
			// --------------------
			// TypeName
			// --------------------
			path  = string.Format("Type_{0}", "Costume");
			// Same layout as the weapon list, under the costume heading text.
			child = GarbezaUIUtility.CreateGameObject(path, m_ScrollGrid.gameObject, ScrollInObjPath + "/Type");
			if (child == null)
				return ;

			// Typeテキストにラベルを設定
			if (Utility.FindChildNullCheck(child.transform, "Name", out child))
			{
				if (!Utility.ComponentNullCheck<UILabel>(child, out lbl))
					return;
				
				lbl.text = this.SystemText.GetText("txt_gacha_0017");
			}

			// ----------------------------
			// Costume用Type毎のTierRarity
			// ----------------------------
			foreach (var star in StaticGameVarbs.GachaProvideData.CostumeList.Keys)
			{
				// ----------------
				// BlankUI
				// ----------------
				if (cnt > 0)
				{
					path = string.Format("blank_{0}", star);
					child = GarbezaUIUtility.CreateGameObject(path, m_ScrollGrid.gameObject, ScrollInObjPath + "/Blank");
					if (child == null)
						return ;
				}
				
				// ---------------
				// TierRarity
				// ---------------
				path  = string.Format("TierRarity_{0}", star);
				child = GarbezaUIUtility.CreateGameObject(path, m_ScrollGrid.gameObject, ScrollInObjPath + "/TierRarity");
				if (child == null)
					return ;

				// TierRarityの星有効化
				int num = 0;
				if (int.TryParse(star, out num))
				{
					for (int i=1; i<=starMax; ++i)
					{
						GameObject starChild;
						path = string.Format("Star{0}", i);
						if (Utility.FindChildNullCheck(child.transform, path, out starChild))
						{
							if (i <= num)
								starChild.SetActive(true);
							else
								starChild.SetActive(false);
						}
					}
				}
				
				// -----------------------
				// Costume用Content
				// -----------------------
				List<string> costumeList = StaticGameVarbs.GachaProvideData.CostumeList[star];
				for (int i=0; i<costumeList.Count; ++i)
				{
					path = string.Format("Content_{0}", i);
					child = GarbezaUIUtility.CreateGameObject(path, m_ScrollGrid.gameObject, ScrollInObjPath + "/Content");
					if (child == null)
						return ;
					
					// Contentテキストにラベルを設定
					if (Utility.FindChildNullCheck(child.transform, "Name", out child))
					{
						if (!Utility.ComponentNullCheck<UILabel>(child, out lbl))
							return;
						
						lbl.text = costumeList[i];
					}
				}
				cnt++;
			}
			
			// ----------------
			// BlankUI
			// ----------------
			child = GarbezaUIUtility.CreateGameObject("cos_end_blank", m_ScrollGrid.gameObject, ScrollInObjPath + "/Blank");
			if (child == null)
				return ;
		}

		// グリッドのテーブル再配置、スクロールの初期化
		m_ScrollGrid.Reposition();
		m_ScrollView.ResetPosition();
	}
	
	/// <summary>
	/// オブジェクトのアルファチャネルをコントロールするメソッドです。
	/// </summary>
	/// <param name='parent'>
	/// コントロールするオブジェクトの親オブジェクト
	/// </param>
	/// <param name='duration'>
	/// コントロールする速度
	/// </param>
	/// <param name='alpha'>
	/// コントロールの程度
	/// </param>
	/// <param name='finishCallback'>
	/// 処理が完了したときに実行するコールバック処理
	/// </param>
	void TweenAlphaChildrenAll(GameObject parent, float duration, float alpha, System.Action finishCallback)
	{
		TweenAlpha tween = null;
		
		// 全Uiの透明度設定
		UISprite[] uiSprites = parent.GetComponentsInChildren<UISprite>();
		foreach (UISprite uiSprite in uiSprites)
		{
			tween = TweenAlpha.Begin(uiSprite.gameObject, duration, alpha);
			tween.method = UITweener.Method.EaseOut;
		}
		
		// 全Uiの透明度設定
		UILabel[] uiLabels = parent.GetComponentsInChildren<UILabel>();
		foreach (UILabel uiLabel in uiLabels)
		{
			tween = TweenAlpha.Begin(uiLabel.gameObject, duration, alpha);
			tween.method = UITweener.Method.EaseOut;
		}
		
		// The callback goes on the last tween started: a label if any exist, else a sprite. All
		// tweens share one duration, so it runs about when they all end. Set replaces that tween's
		// existing onFinished handlers. If no sprite or label is found, the callback never runs.
		if (tween != null)
		{
			EventDelegate.Set(tween.onFinished, delegate()
			                  {
				if (finishCallback != null)
				{
					finishCallback();
					// Cleared after one call so a later finish of the same tween does not run it
					// again.
					finishCallback = null;
				}
			});
		}
	}
	
	/// <summary>
	/// UIInitializerで初期化した情報の破棄を行います。
	/// </summary>
	private void DisabledListView()
	{
		// Destroy removes the rows at the end of the frame, so they still count as children until
		// then.
		if (m_ScrollGrid != null && m_ScrollGrid.transform != null &&
		    m_ScrollGrid.transform.childCount > 0)
		{
			// 全Child真時
			foreach (Transform child in m_ScrollGrid.transform)
				GameObject.Destroy(child.gameObject);
		}
		
		// Rarity用の情報をクリア
		for (int i=0; i<rarityPartsSwitchNum; ++i)
		{
			// Headers are reset only when both labels of a row were found.
			if (m_HeaderRarity[i, 0] != null && m_HeaderRarity[i, 1] != null)
			{
				m_HeaderRarity[i, 0].text = "-";
				m_HeaderRarity[i, 1].text = "-";
			}
		}
	}
	#endregion

	#region User Method
	/// <summary>
	/// UIの初期化と、GachaData情報を格納を行います。
	/// </summary>
	/// <param name='gachaData'>
	/// ガチャ情報
	/// </param>
	/// <param name='requestAct'>
	/// ガチャリクエスト後に行う処理
	/// </param>
	public void UIInitializer(GachaData gachaData, System.Action requestAct)
	{
		// Data and action are stored on every call, but the shield, buttons and window tween run
		// only while the window is closed.
		m_SelectGachaData = gachaData;
		m_RequestAction   = requestAct;

		if (m_TitleLbl != null)
			m_TitleLbl.text = gachaData.Name;

		// An inactive shield means the window is closed; the shield's active state serves as the
		// open flag.
		if (!m_Shield.gameObject.activeSelf)
		{
			m_Shield.gameObject.SetActive(true);
			TweenAlpha.Begin(m_Shield.gameObject, 0.3f, 0.5f);

			// 選択UIの初期化
			InitializeSelectUI();

			// 拡大の開始値/終了値は、Editorで記入する
			m_WindowTweenScale.PlayForward();
			// Set replaces the tween's earlier finish handler. The scale check restores input and
			// the close button only when the window ended fully open.
			EventDelegate.Set(m_WindowTweenScale.onFinished, delegate()
			                  {
				if (m_Window.transform.localScale == Vector3.one)
				{
					ScreenMgr.SetEventReceiver(true);
					m_CloseBtn.gameObject.SetActive(true);
				}
			});

			// Window表示Seを再生
			Toolbox.Get<SoundManager>().PlaySe("PLAY_SE_0006", this.gameObject);
		}
	}

	/// <summary>
	/// UIRarityProvideListの非活性化をおこないます。
	/// </summary>
	public void UIDisposer()
	{
		// Closing runs only while the shield is active. The shield is deactivated in the finish
		// handler, once the window reaches zero scale.
		if (m_Shield.gameObject.activeSelf)
		{
			TweenAlpha.Begin(m_Shield.gameObject, 0.3f, 0f);

			// 縮小の開始値/終了値は、Editorで記入する
			m_WindowTweenScale.PlayReverse();
			EventDelegate.Set(m_WindowTweenScale.onFinished, delegate()
			                  {
				if (m_Window.transform.localScale == Vector3.zero)
				{
					// Windowを非活性化
					m_Shield.gameObject.SetActive(false);
					m_CloseBtn.gameObject.SetActive(false);

					// スクロールビューのリスト情報を廃棄
					DisabledListView();
					// Input comes back only after the list is cleared, ending the off state set by
					// the confirm or close click.
					ScreenMgr.SetEventReceiver(true);
				}
			});

			// ウィンドウ非表示Seを再生
			Toolbox.Get<SoundManager>().PlaySe("PLAY_SE_0007", this.gameObject);
		}
	}

	/// <summary>
	/// リスト表示を行います。
	/// </summary>
	public void ShowProvideList()
	{
		// Input stays off until the fade ends and the list is built. Both select buttons are
		// disabled so they cannot be pressed again meanwhile.
		ScreenMgr.SetEventReceiver(false);
		    
		// 全選択ボタンの無効
		m_SelectListBtn[0].SetEnable(false, false);
		m_SelectListBtn[1].SetEnable(false, false);
		
		// The header and scroll list are built only after the select root's 0.2 second fade-out
		// ends.
		TweenAlphaChildrenAll(m_SelectRoot, 0.2f, 0.0f, delegate()
		                      {
			// レアリティヘッダーの作成
			InitializeRarityHeader();
			// ScrollViewの作成
			InitializeScrollView();
			// バックボタンの有効化
			m_BackBtn.SetEnable(true, true);
			// GarbezaScreenManagerのインタラクティブの有効化を行う
			ScreenMgr.SetEventReceiver(true);
		});
	}
	#endregion
}
