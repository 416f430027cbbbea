/*
 * Drives the age-selection screen: three character sets (Past, Present, Future) sit in a scrolling
 * grid that UICenterOnChild snaps to. OnCreate greys out the global menu button, sets the title,
 * wires the confirm, left, right, yes and no buttons, and keys each found set by its AgeType. When
 * the grid centres a set, its object name is mapped back to an age and sent to the scene. The
 * public SetAge then updates the confirm button, the front parts and the arrow labels. Confirm
 * opens a scaling decision window; Yes hands the age to the scene, and No closes the window.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// [SelectAge]年代選択画面
/// </summary>
public class ScreenSelectAge : GarbezaScreenBase
{
	/// <summary>
	/// The back anchor holds the scroll grid and the character sets; the front anchor holds
	/// buttons, the title and the decision window.
	/// </summary>
	private const string AnchorName = "AnchorSelectAge";		// アンカー名
	private const string AnchorFrontName = "AnchorSelectAgeFront";		// アンカー名

		#region アンカーパス ---------------------
	private const string ScalerPath				// スケーラー名
		= "AnchorCenter/UIScaler";
	private const string ShieldPath
		= "AnchorCenter/UIScaler/Shield";
	private const string GlobalMenuButtonPath
		= "AnchorCenter/UIScaler/ScreenTitleAll/GlobalMenuButtonAll/UIButton";
	private const string GlobalMenuButtonSpritePath
		= "AnchorCenter/UIScaler/ScreenTitleAll/GlobalMenuButtonAll/UIButton/Root/UISprite";
	private const string GlobalMenuTitlePath
		= "AnchorCenter/UIScaler/ScreenTitleAll/TitleLabel";
	private const string AgeDecisionWindowPath
		= "AnchorCenter/UIScaler/ConfirmAll";
	private const string AgeLabelPath
		= "AnchorCenter/UIScaler/ConfirmAll/BaseAll/Text";
	private const string YesButtonPath
		= "AnchorCenter/UIScaler/ConfirmAll/BaseAll/YesButton";
	private const string NoButtonPath					// N0ボタン
		= "AnchorCenter/UIScaler/ConfirmAll/BaseAll/NoButton";
	private const string AgeConfirmButtonPath					// AgeSelect用決定ボタンアンカー名
		= "AnchorCenter/UIScaler/SelectAgeAll/FrontPartsAll/ConfirmButton";
	private const string AgeLeftButtonPath					// AgeSelect用左ボタンアンカー名
		= "AnchorCenter/UIScaler/SelectAgeAll/LeftButton";
	private const string AgeRightButtonPath					// AgeSelect用右ボタンアンカー名
		= "AnchorCenter/UIScaler/SelectAgeAll/RightButton";
	private const string FrontPartsPath
		= "AnchorCenter/UIScaler/SelectAgeAll/FrontPartsAll";
	private const string ScrollGridPath
		= "AnchorCenter/UIScaler/ScrollAll/ScrollView/Grid";
	private const string PastCharacterAllPath
		= "AnchorCenter/UIScaler/ScrollAll/ScrollView/Grid/PastCharacterAll";
	private const string CurrentCharacterAllPath
		= "AnchorCenter/UIScaler/ScrollAll/ScrollView/Grid/CurrentCharacterAll";
	private const string FutureCharacterAllPath
		= "AnchorCenter/UIScaler/ScrollAll/ScrollView/Grid/FutureCharacterAll";
		#endregion アンカーパス ------------------

	/// <summary>
	/// Also the fallback label id in GetAgeTextId for an age with no set.
	/// </summary>
	private const string SelectAgeTitleId = "Start_SelectAge001";
	private const string SelectAgeConfirmTextId = "Start_SelectAge013";

	/// <summary>
	/// These become the set objects' names, and GetAgeFromText reads the age back from a centred
	/// object's name.
	/// </summary>
	private const string AgePast = "Past";
	private const string AgePresent = "Present";
	private const string AgeFuture = "Future";


	private UnityEngine.GameObject m_shield;
	private GarbezaUIText m_title;
	private UICenterOnChild m_ageCenterOnChild;
	/// <summary>
	/// Holds only the ages whose set object was found; the public accessors check ContainsKey, but
	/// the button handlers index it directly.
	/// </summary>
	private Dictionary<AgeType, SelectAgeAgeSet> m_ageSet;

	private SelectAgeFrontParts m_frontParts;

	private GarbezaUIButton m_ageConfirmButton;
	private TweenScale m_ageDecisionWindow;
	private UILabel m_ageLabel;
	private GarbezaUIButton m_yesButton;
	private GarbezaUIButton m_noButton;

	private GarbezaUIButton m_leftButton;
	private GarbezaUIButton m_rightButton;


	/// <summary>
	/// True from a confirm click until the No button's reverse tween ends; while it is set,
	/// OnCenter ignores centring, so re-centring for the window does not change the age.
	/// </summary>
	private bool m_isDecisionWindow;

	/// <summary>
	/// Looked up on every access; null when the current scene is not a SceneSelectAge.
	/// </summary>
	private SceneSelectAge sceneSelectAge
	{
		get { return Toolbox.Get<SceneManager>().CurrentScene as SceneSelectAge; }
	}

	protected override void OnCreate()
	{
		UnityEngine.GameObject anchor = Toolbox.Get<GarbezaScreenManager>().GetGameObject(AnchorName);
		UnityEngine.GameObject anchorFront = Toolbox.Get<GarbezaScreenManager>().GetGameObject(AnchorFrontName);
		// The global parts are searched under the front anchor, not the back one.
		OnCreateGlobal(anchorFront);
		OnCreateSelectAge(anchor, anchorFront);
	}

	protected override bool OnInitialize()
	{
		// Enabled at start; SetAge disables it again whenever the age is Another.
		SetEnableAgeConfirmButton(true);
		return true;
	}
	protected override bool OnStart()
	{
		return true;
	}
	protected override void OnUpdate()
	{
	}
	protected override bool OnStop()
	{
		return true;
	}
	protected override bool OnTerminate()
	{
		return true;
	}

	/// <summary>
	/// グローバル生成処理
	/// </summary>
	/// <param name="a_anchor">アンカー</param>
	private void OnCreateGlobal(UnityEngine.GameObject a_anchor)
	{
		// The shield starts hidden and is shown only while the decision window is open.
		if (a_anchor.transform.FindChildNullCheck(ShieldPath, out m_shield)) m_shield.SetActive(false);
		UnityEngine.GameObject go;
		if (a_anchor.transform.FindChildNullCheck(GlobalMenuTitlePath, out go) &&
			go.ComponentNullCheck(out m_title))
		{
			m_title.SystemID = SelectAgeTitleId;
			m_title.UpdateParam(false);
		}
		GarbezaUIButton button;
		if (a_anchor.transform.FindChildNullCheck(GlobalMenuButtonPath, out go) &&
			go.ComponentNullCheck(out button))
		{
			// The global menu button is disabled here and its sprite greyed below, so it looks
			// inactive.
			button.SetEnable(false, true);
		}
		UISprite sprite;
		if (a_anchor.transform.FindChildNullCheck(GlobalMenuButtonSpritePath, out go) &&
			go.ComponentNullCheck(out sprite))
		{
			sprite.color = UnityEngine.Color.gray;
		}
	}

	/// <summary>
	/// 年代選択生成処理
	/// </summary>
	/// <param name="a_anchor">アンカー</param>
	private void OnCreateSelectAge(UnityEngine.GameObject a_anchor, UnityEngine.GameObject a_anchorFront)
	{
		if (a_anchorFront.FindChildAndComponentNullCheck(AgeConfirmButtonPath, out m_ageConfirmButton))
		{
			// The click disables events and raises the decision flag before FinishAgeConfirmButton
			// runs; events come back when the window's forward tween ends.
			m_ageConfirmButton.ClickCallback = (a_button) =>
			{
				Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
				m_isDecisionWindow = true;
			};
			m_ageConfirmButton.FinishCallback = FinishAgeConfirmButton;
		}
		if (a_anchorFront.FindChildAndComponentNullCheck(AgeLeftButtonPath, out m_leftButton))
		{
			m_leftButton.FinishCallback = FinishLeftButton;
			m_leftButton.DisableMultipleInput();
		}
		if (a_anchorFront.FindChildAndComponentNullCheck(AgeRightButtonPath, out m_rightButton))
		{
			m_rightButton.FinishCallback = FinishRightButton;
			m_rightButton.DisableMultipleInput();
		}
		// No callbacks are attached to the window and label, so a failed lookup simply leaves them
		// null.
		a_anchorFront.FindChildAndComponentNullCheck(AgeDecisionWindowPath, out m_ageDecisionWindow);
		a_anchorFront.FindChildAndComponentNullCheck(AgeLabelPath, out m_ageLabel);
		if (a_anchorFront.FindChildAndComponentNullCheck(YesButtonPath, out m_yesButton))
		{
			m_yesButton.FinishCallback = FinishYesButton;
		}
		if (a_anchorFront.FindChildAndComponentNullCheck(NoButtonPath, out m_noButton))
		{
			// No also disables events on click; FinishNoButton restores them when the reverse
			// tween ends.
			m_noButton.ClickCallback = (a_button) =>
			{
				Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
			};
			m_noButton.FinishCallback = FinishNoButton;
		}
		a_anchorFront.FindChildAndComponentNullCheck(FrontPartsPath, out m_frontParts);
		m_ageSet = new Dictionary<AgeType, SelectAgeAgeSet>();
		SelectAgeAgeSet ageSet;
		if (a_anchor.FindChildAndComponentNullCheck(PastCharacterAllPath, out ageSet))
		{
			m_ageSet.Add(AgeType.Past, ageSet);
			m_ageSet[AgeType.Past].age = AgeType.Past;
			// The object is renamed to its age string so OnCenter can recover the age from the
			// centred object.
			m_ageSet[AgeType.Past].gameObject.name = AgePast;
		}
		if (a_anchor.FindChildAndComponentNullCheck(FutureCharacterAllPath, out ageSet))
		{
			m_ageSet.Add(AgeType.Future, ageSet);
			m_ageSet[AgeType.Future].age = AgeType.Future;
			m_ageSet[AgeType.Future].gameObject.name = AgeFuture;
		}
		if (a_anchor.FindChildAndComponentNullCheck(CurrentCharacterAllPath, out ageSet))
		{
			m_ageSet.Add(AgeType.Present, ageSet);
			m_ageSet[AgeType.Present].age = AgeType.Present;
			m_ageSet[AgeType.Present].gameObject.name = AgePresent;
		}
		if (a_anchor.FindChildAndComponentNullCheck(ScrollGridPath, out m_ageCenterOnChild))
		{
			// Every snap of the grid onto a child reports that child's object here.
			m_ageCenterOnChild.onCenter = OnCenter;
		}
	}

	/// <summary>
	/// 年代決定ボタンの有効の設定
	/// </summary>
	/// <param name="a_value">フラグ</param>
	private void SetEnableAgeConfirmButton(bool a_value)
	{
		// The label turns white when enabled and grey when disabled, then is refreshed.
		m_ageConfirmButton.SetEnable(a_value, true);
		m_ageConfirmButton.Label.TextColor = a_value ? UnityEngine.Color.white : UnityEngine.Color.gray;
		m_ageConfirmButton.Label.UpdateParam(false);
	}

	/// <summary>
	/// 年代決定時
	/// </summary>
	/// <param name="btn"></param>
	private void FinishAgeConfirmButton(GarbezaUIButton btn)
	{
		// Fills the confirm format text with the localised name of the scene's current age, then
		// snaps the grid onto that age's set.
		m_ageLabel.text = string.Format(Toolbox.Get<GarbezaSystemText>().GetText(SelectAgeConfirmTextId), GetAgeText(sceneSelectAge.age));
		m_shield.SetActive(true);
		m_ageCenterOnChild.CenterOn(m_ageSet[sceneSelectAge.age].transform);
		m_ageDecisionWindow.SetOnFinished(() => 
		{
			Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
		});
		// Events stay off until the forward tween finishes, so input during the opening is
		// ignored.
		m_ageDecisionWindow.PlayForward();
	}

	/// <summary>
	/// 年代決定変更確認Yesボタン時
	/// </summary>
	/// <param name="btn"></param>
	private void FinishYesButton(GarbezaUIButton btn)
	{
		sceneSelectAge.FinishAgeConfirmButton(sceneSelectAge.age);
	}

	/// <summary>
	/// 年代決定変更確認Noボタン時
	/// </summary>
	/// <param name="btn"></param>
	private void FinishNoButton(GarbezaUIButton btn)
	{
		// The flag is cleared only once the window has fully closed, so centring during the
		// reverse tween still does not change the age.
		m_ageDecisionWindow.SetOnFinished(() => 
		{
			m_isDecisionWindow = false;
			Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
		});
		m_ageDecisionWindow.PlayReverse();
		m_shield.SetActive(false);
	}

	/// <summary>
	/// 左ボタン押下時
	/// </summary>
	/// <param name="btn"></param>
	private void FinishLeftButton(GarbezaUIButton btn)
	{
		// For example, at Present, GetLeftAge gives Past; the grid centres the Past set, and
		// OnCenter then reports Past.
		m_ageCenterOnChild.CenterOn(m_ageSet[GetLeftAge(sceneSelectAge.age)].transform);
	}

	/// <summary>
	/// 右ボタン押下時
	/// </summary>
	/// <param name="btn"></param>
	private void FinishRightButton(GarbezaUIButton btn)
	{
		m_ageCenterOnChild.CenterOn(m_ageSet[GetRightAge(sceneSelectAge.age)].transform);
	}

	/// <summary>
	/// 中心地割り当て時
	/// </summary>
	/// <param name="go"></param>
	private void OnCenter(UnityEngine.GameObject go)
	{
		if (m_isDecisionWindow) return;
		// The age comes from the object's name, set in OnCreateSelectAge; an unknown name gives
		// Another.
		sceneSelectAge.SetAge(GetAgeFromText(go.name));
	}

	/// <summary>
	/// 年代の設定
	/// </summary>
	/// <param name="a_age"></param>
	public void SetAge(AgeType a_age)
	{
		// Another disables confirm; any real age enables it.
		SetEnableAgeConfirmButton(a_age != AgeType.Another);
		if (m_frontParts != null)
		{
			m_frontParts.Open(a_age);
		}
		if (m_leftButton != null)
		{
			// Each arrow shows the name of the age it leads to: at Past, left shows Future's id
			// and right shows Present's.
			m_leftButton.SystemID = GetAgeTextId(GetLeftAge(a_age));
			m_leftButton.Apply();
		}
		if (m_rightButton != null)
		{
			m_rightButton.SystemID = GetAgeTextId(GetRightAge(a_age));
			m_rightButton.Apply();
		}
	}

	/// <summary>
	/// 年代ウィンドウの非表示
	/// </summary>
	public void CloseAgeWindow()
	{
		// Only plays the reverse tween; unlike FinishNoButton, it leaves the shield and the
		// decision flag unchanged.
		m_ageDecisionWindow.PlayReverse();
	}

	/// <summary>
	/// Returns null for an age with no set; handling of the index is left to SelectAgeAgeSet.
	/// </summary>
	public UnityEngine.GameObject GetCharacterLocater(AgeType a_age, int a_index)
	{
		if (!m_ageSet.ContainsKey(a_age))
			return null;

		return m_ageSet[a_age].GetLocater(a_index);
	}

	public void SetCharacterTexture(AgeType a_age, int a_index, Texture2D a_texture)
	{
		if (!m_ageSet.ContainsKey(a_age))
			return;
		m_ageSet[a_age].GetTexture(a_index).mainTexture = a_texture;
	}

	public void HideIndicator(AgeType a_age)
	{
		if (!m_ageSet.ContainsKey(a_age))
			return;
		m_ageSet[a_age].HideIndicator();
	}


	/// <summary>
	/// Each Press method calls the matching handler with a null button; none of the handlers reads
	/// its button argument.
	/// </summary>
	public void PressLeft()
	{
		FinishLeftButton(null);
	}

	public void PressRight()
	{
		FinishRightButton(null);
	}

	public void PressDecide()
	{
		// Skips the confirm click callback, so events are not disabled and the decision flag is
		// not raised before the window opens.
		FinishAgeConfirmButton(null);
	}

	public void PressYes()
	{
		FinishYesButton(null);
	}

	public void PressNo()
	{
		FinishNoButton(null);
	}

	#region AgeSelectの便利メソッド

	/// <summary>
	/// 年代文字取得
	/// </summary>
	/// <param name="a_text"></param>
	/// <returns></returns>
	private static AgeType GetAgeFromText(string a_text)
	{
		// Checks are made in the order Past, Present, Future, and the first match wins; a name
		// with none of them gives Another.
		if (a_text.Contains(AgePast)) return AgeType.Past;
		if (a_text.Contains(AgePresent)) return AgeType.Present;
		if (a_text.Contains(AgeFuture)) return AgeType.Future;
		else return AgeType.Another;
	}

	/// <summary>
	/// ID表記の文字列を取得
	/// </summary>
	/// <param name="a_type"></param>
	/// <returns></returns>
	private static string GetAgeTextId(AgeType a_type)
	{
		// Another falls back to the title id, so an arrow for it shows the title text.
		switch (a_type)
		{
			case AgeType.Past:
			return "Start_SelectAge002";
			case AgeType.Present:
			return "Start_SelectAge003";
			case AgeType.Future:
			return "Start_SelectAge004";
			default:
			return SelectAgeTitleId;
		}
	}

	private static string GetAgeText(AgeType a_type)
	{
		// Any age other than Present or Future, Another included, gets the Past text.
		GarbezaSystemText	text = Toolbox.Get<GarbezaSystemText>();
		switch (a_type)
		{
			case AgeType.Past:
			return text.GetText("UserDetail_013");
			case AgeType.Present:
			return text.GetText("UserDetail_014");
			case AgeType.Future:
			return text.GetText("UserDetail_015");
			default:
			return text.GetText("UserDetail_013");
		}
	}

	/// <summary>
	/// 左の年代を取得
	/// </summary>
	/// <param name="a_type"></param>
	/// <returns></returns>
	private static AgeType GetLeftAge(AgeType a_type)
	{
		// The order is cyclic: Past, Present, Future, then back to Past, so going left from Past
		// wraps to Future and going right from Future wraps to Past.
		switch (a_type)
		{
			case AgeType.Past:
			return AgeType.Future;
			case AgeType.Present:
			return AgeType.Past;
			case AgeType.Future:
			return AgeType.Present;
			default:
			return AgeType.Another;
		}
	}

	/// <summary>
	/// 右の年代を取得
	/// </summary>
	/// <param name="a_type"></param>
	/// <returns></returns>
	private static AgeType GetRightAge(AgeType a_type)
	{
		switch (a_type)
		{
			case AgeType.Past:
			return AgeType.Present;
			case AgeType.Present:
			return AgeType.Future;
			case AgeType.Future:
			return AgeType.Past;
			default:
			return AgeType.Another;
		}
	}

	#endregion
}
