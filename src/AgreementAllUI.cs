/*
 * Sets up a modal agreement window built from a prefab. CreateUI creates it under a parent and
 * hides its three buttons and the shield. Awake looks up each child by path and caches its
 * component in a read-only property. Open and Close show the shield around the open-close
 * animation, and AdjustTitleText widens the title header to fit its text. Update keeps the scroll
 * arrows' alpha in step with the scroll bar, and clicks on the body text reach OnTextClick through
 * an AgreementTouch, which passes any link under the pointer to LinkCommander.
 */
using UnityEngine;
using System;

public class AgreementAllUI : MonoBehaviour {
	
	#region 定数
	
	// タイトルサイズ最小値
	private const int MinTitleWidth = 80;
	// タイトルサイズ最大値
	private const int MaxTitleWidth = 240;
	// タイトルのヘッダサイズ最小値
	private const int MinTitleBaseWidth = 200;
	
	#endregion 定数
	#region メンバ変数
	
	/// <summary>
	/// Arrow sprites at the two ends of the scroll bar; Update copies the bar's alpha onto them so
	/// they fade with it.
	/// </summary>
	private UISprite m_ArrowUP;
	private UISprite m_ArrowDown;
	
	#endregion メンバ変数
	#region プロパティ
	
	public CommonOpenClose TwOpneClose { get; private set; }
	
	public GarbezaUIButton AgreeButton { get; private set; }
	public GarbezaUIButton BackButton { get; private set; }
	public GarbezaUIButton ConfirmButton { get; private set; }

	public UILabel Title { get; private set; }
	public UISprite TitleBase { get; private set; }
	
	public UILabel UiText { get; private set; }


	public GameObject Shield { get; private set; }
	public GameObject IndicatorObj { get; private set; }
	
	public UIScrollView ScrollView { get; private set; }
	public UIScrollBar ScrollBar { get; private set; }

	#endregion プロパティ

	#region Unity標準
	
	/// <summary>
	/// Lookups run in a fixed order. When ComponentNullCheck reports false, Awake returns at once
	/// and every property after that point stays null. A child that is not found is only skipped,
	/// leaving just its own property null.
	/// </summary>
	protected virtual void Awake() {
		
		GameObject obj;
		
		if(Utility.FindChildNullCheck(base.gameObject.transform, "WindowAll", out obj)) {
			CommonOpenClose twopenclose;
			if(Utility.ComponentNullCheck(obj, out twopenclose) == false) return;
			TwOpneClose = twopenclose;			
		}
		
		if(Utility.FindChildNullCheck(base.gameObject.transform, "WindowAll/TitleAll/Title", out obj)) {
			UILabel title;
			if(Utility.ComponentNullCheck(obj, out title) == false) return;
			Title = title;
		}
		
		if(Utility.FindChildNullCheck(base.gameObject.transform, "WindowAll/TitleAll/Base", out obj)) {
			UISprite titlebase;
			if(Utility.ComponentNullCheck(obj, out titlebase) == false) return;
			TitleBase = titlebase;
		}
		
		if(Utility.FindChildNullCheck(base.gameObject.transform, "WindowAll/IndicatorSsSPlayer", out obj)) IndicatorObj = obj;
		
		if(Utility.FindChildNullCheck(base.gameObject.transform, "WindowAll/BaseAll/AgreeButton", out obj)) {
			GarbezaUIButton button;
			if(Utility.ComponentNullCheck(obj, out button) == false) return;
			AgreeButton = button;
		}
		
		if(Utility.FindChildNullCheck(base.gameObject.transform, "Shield", out obj)) Shield = obj;
		
		if(Utility.FindChildNullCheck(base.gameObject.transform, "WindowAll/BaseAll/BackButton", out obj)) {
			GarbezaUIButton button;
			if(Utility.ComponentNullCheck(obj, out button) == false) return;
			BackButton = button;
		}

		if(Utility.FindChildNullCheck(base.gameObject.transform, "WindowAll/BaseAll/ConfirmButton", out obj)) {
			GarbezaUIButton button;
			if(Utility.ComponentNullCheck(obj, out button) == false) return;
			ConfirmButton = button;
		}
		
		if(Utility.FindChildNullCheck(base.gameObject.transform, "WindowAll/BaseAll/AgreementAll/ScrollAll/ScrollView", out obj)) {
			UIScrollView scrollview;
			if(Utility.ComponentNullCheck(obj, out scrollview) == false) return;
			ScrollView = scrollview;
		}
		
		if(Utility.FindChildNullCheck(base.gameObject.transform, "WindowAll/BaseAll/AgreementAll/ScrollAll/ScrollBar", out obj)) {
			UIScrollBar scrollbar;
			if(Utility.ComponentNullCheck(obj, out scrollbar) == false) return;
			ScrollBar = scrollbar;
		}
		
		// The arrows and the text label are searched under the ScrollBar and ScrollView cached
		// above, so these lookups depend on those two.
		if(Utility.FindChildNullCheck(this.ScrollBar.gameObject.transform, "start", out obj)) {
			if(Utility.ComponentNullCheck(obj, out m_ArrowUP) == false) return;
		}
		
		if(Utility.FindChildNullCheck(this.ScrollBar.gameObject.transform, "end", out obj)) {
			if(Utility.ComponentNullCheck(obj, out m_ArrowDown) == false) return;
		}
		
		if(Utility.FindChildNullCheck(this.ScrollView.transform, "Text", out obj)) {
			UILabel label;
			if(Utility.ComponentNullCheck(obj, out label) == false) return;
			UiText = label;
			
			// The label's clicks are routed through an AgreementTouch whose callback is this
			// window's OnTextClick.
			AgreementTouch touch = Utility.SetComponent<AgreementTouch>(obj);
			touch.ClickCallback = this.OnTextClick;
		}
	}

	
	void Start () {
	}

	void Update () {
		// Nothing is synced until Awake has found the bar and both arrows.
		if(ScrollBar == null || m_ArrowUP == null || m_ArrowDown == null) return;
		
		// スクロールバーの透明度に矢印を合わせる
		m_ArrowUP.alpha = ScrollBar.alpha;
		m_ArrowDown.alpha = ScrollBar.alpha;
	}

	#endregion Unity標準
	#region メソッド
	
	/// <summary>
	/// The shield is turned on before the open animation starts, so it covers input for the whole
	/// animation.
	/// </summary>
	public void Open(Action finishCallback = null) {
		
		Shield.SetActive(true);
		TwOpneClose.Open(finishCallback);
	}
	
	/// <summary>
	/// The caller's callback runs when the close animation finishes, and the shield is turned off
	/// only after that callback returns.
	/// </summary>
	public void Close(Action finishCallback = null) {
		
		TwOpneClose.Close(() => {
			
			if(finishCallback != null) finishCallback();
			Shield.SetActive(false);
		});
	}

	//
	//			TextAreaの調整
	//
	public void AdjustTitleText(string Text) {
		
		// The header is reset to minWidth + 200 and the label is given the new text. The label's
		// width is then clamped to 80–240, and whatever it exceeds 80 by is added to the header.
		// For a 150-wide text, Size is 70 and the header ends at minWidth + 270. A 300-wide text
		// is clamped to 240, giving Size 160. A text 80 or narrower leaves the header at minWidth
		// + 200.
		int Size = 0;
		if(Title != null) {
			// とりあえず固定サイズに戻してからテキストを流し込めば自分のサイズ調整が働く
			TitleBase.SetDimensions(TitleBase.minWidth + MinTitleBaseWidth, TitleBase.height);
			
			Title.text = Text;
			Title.ProcessText();
			
			// クランプしてあげましょうね
			Title.width = Mathf.Clamp(Title.width, MinTitleWidth, MaxTitleWidth);
			
			// サイズ変動チェック
			if(Title.width != MinTitleWidth){
				Size = (Title.width - MinTitleWidth);
				TitleBase.SetDimensions(TitleBase.width + Size, TitleBase.height);
			}
			
			// 位置補正
			Title.transform.localPosition = Vector3.zero;
		}
	}
	
	/// <summary>
    /// 小画面生成
    /// </summary>
    public static AgreementAllUI CreateUI ( GameObject parentObj , string name = null )
    {
        AgreementAllUI ui = null;
		
		// A null or empty name falls back to the prefab's name.
		if(string.IsNullOrEmpty(name)) name = "AgreementAllUI";
		
		GameObject createObj = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.AGREEMENT_RESOURCE_PATH + "AgreementAllUI");
		// A failed creation is logged and returns null, so callers must check the result.
		if(createObj == null) {
			Console.LogError("Miss AgreementAllUI Create", true);
			return null;
		}
		
        // All three buttons start hidden and the shield starts off. The caller enables the buttons
        // it needs, and Open turns the shield on.
        ui = Utility.SetComponent<AgreementAllUI>(createObj);
		ui.AgreeButton.gameObject.SetActive(false);
		ui.BackButton.gameObject.SetActive(false);
		ui.ConfirmButton.gameObject.SetActive(false);
		
		ui.Shield.SetActive(false);
		
        return ui;
    }
	#endregion メソッド
	#region コールバック

    // クリック時のコールバック
    void OnTextClick()
    {
        // クリックした場所がUI内かチェック(TextのColliderではない事に注意)
        String strURL = UiText.GetUrlAtPosition(UICamera.lastWorldPosition);
        // A click that is not on a link yields an empty string and does nothing.
        if (String.IsNullOrEmpty(strURL) == false)
        {
            Console.Log("OnTextClick: URL=" + strURL, true);

            // Both substrings match anywhere in the text, so http and https links and mailto
            // addresses open outside the app. Any other link text is passed on as an in-app
            // command.
            if (strURL.IndexOf("http") != -1 || strURL.IndexOf("mailto") != -1)
            {
                // ブラウザで開く
                LinkCommander.SetLinkAction(LinkActionType.outAppUrl, strURL, "0", String.Empty);
            }
            else
            {
                // アプリ内のウインドウを開いて表示
                LinkCommander.SetLinkAction(LinkActionType.inAppCommand, strURL, "0", String.Empty);
            }
        }
    }
	#endregion
}
