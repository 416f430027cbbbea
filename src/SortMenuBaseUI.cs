/*
 * Base for the sort popups. Init locates the OK and Cancel buttons, the root TweenScale, and one
 * radio-style button per child of BtnAll, keyed by the SortCategory its name maps to. Open and
 * Close play that scale tween forward or backward, track progress in m_popupState and play a
 * sound; the Immediately variants jump straight to the end state. Nothing here sets
 * m_isCanInitialize, so Open and Close only log an error until a subclass sets it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ItemMenu並び替えポップアップ親クラス 
/// AttachedはUI_ItemListSortMenu
/// </summary>
public class SortMenuBaseUI : MonoBehaviour
{
/// <summary>
	/// 並び替えメニュータイプ
	/// </summary>
	public enum SortMenuType : int
	{
		None = 0,
		Detail,
		EasyDetail,
	}
	/// <summary>
	/// ポップアップアップ状態
	/// </summary>
	protected enum PopupState : int
	{
		Close = 0,
		CloseAnimation,
		Open,
		OpenAnimation,

		NumOfState,
	}

	protected const string BUTTON_YES_NAME = "button_grn";
	protected const string BUTTON_NO_NAME = "button_gry";
	protected const string AscendingOrderSystemTextID  = "txt_sort_order_0001";
	protected const string DescendingOrderSystemTextID = "txt_sort_order_0002";

	protected bool m_isCanInitialize;
	/// <summary>
	/// Defaults to Close, so a fresh popup already counts as closed, and Close just runs its
	/// callback.
	/// </summary>
	protected PopupState m_popupState;
	protected SortMenuType m_SortType;

/////////////////////////////////////////////////////////////////////////////////////////
public bool IsOpen { get { return ( m_popupState == PopupState.Open || m_popupState == PopupState.OpenAnimation ); } }
public bool IsClose { get { return ( m_popupState == PopupState.Close || m_popupState == PopupState.CloseAnimation ); } }

protected GarbezaScreenManager ScreenManager { get { return Toolbox.Get<GarbezaScreenManager>(); } }
protected GarbezaSystemText sysText { get { return Toolbox.Get<GarbezaSystemText>(); } }

public Dictionary<SortCategory ,GarbezaUIButton> SortBtnDict { get; private set; }
public GarbezaUIButton OkBtn { get; protected set; }
public GarbezaUIButton CancelBtn { get; protected set; }
public TweenScale TwOpenCloseSort { get; protected set; }
public SortCategory SoCategory { get; protected set; }

//###########################################################################
// 公開関数
//###########################################################################
/// <summary>
/// 初期化
/// </summary>
public virtual void Init()
{
	GameObject okObj = null;
	GarbezaUIButton okBtn = null;

	bool funcret = false;
	bool isNull = false;
	funcret = Utility.FindChildNullCheck( gameObject.transform, "OKBtn", out okObj );
	isNull = Utility.ComponentNullCheck<GarbezaUIButton>( okObj, out okBtn );
	if( funcret == false || isNull == false ){ return; }
	OkBtn = okBtn;

	funcret = Utility.FindChildNullCheck( gameObject.transform, "CancelBtn", out okObj );
	isNull = Utility.ComponentNullCheck<GarbezaUIButton>( okObj, out okBtn );
	if( funcret == false || isNull == false ){ return; }
	CancelBtn = okBtn;

	TweenScale tweenScale = null;
	isNull = Utility.ComponentNullCheck<TweenScale>( gameObject, out tweenScale );
	if( funcret == false || isNull == false ){ return; }
	TwOpenCloseSort = tweenScale;

	GameObject btnAll = null;
	funcret = Utility.FindChildNullCheck( gameObject.transform, "BtnAll", out okObj );
	if( funcret == false ){ return; }
	btnAll = okObj;
	
	SortBtnDict = new Dictionary<SortCategory, GarbezaUIButton>();
	// Every child of BtnAll must carry a GarbezaUIButton. The first child without one stops the
	// loop, and the children after it are never registered.
	for( int i = 0; i < btnAll.transform.childCount; ++i )
	{
		Transform child = btnAll.transform.GetChild( i );
		if( child == null ){ continue; }

		isNull = Utility.ComponentNullCheck<GarbezaUIButton>( child.gameObject, out okBtn );
		if( isNull == false ){ return; }
		// Names that NameToSortType does not know log an error and map to Obtaining, so such a
		// button replaces any earlier Obtaining entry.
		SortCategory category = NameToSortType( okBtn.name );

		//フィルター作成・ボタンコールバック設定
		okBtn.ClickCallback = ( button ) =>
		{
			button.IsEnableAnimation = true;

			if( button.SpriteName == BUTTON_YES_NAME )
			{
				// Pressing the button that is already selected plays no press animation.
				button.IsEnableAnimation = false;
			}

			ScreenManager.SetEventReceiver( false );
		};

		//フィルター作成・ボタンコールバック設定
		okBtn.FinishCallback = ( button ) =>
		{
			// Only a gray button changes the selection: every button goes gray and this one goes
			// green. Pressing the green one leaves it selected, so one button always stays chosen.
			if( button.SpriteName == BUTTON_NO_NAME )
			{
				foreach( var sortBtn in SortBtnDict )
				{
					sortBtn.Value.SpriteName = BUTTON_NO_NAME;
				}
				button.SpriteName = BUTTON_YES_NAME;
				SoCategory = NameToSortType( button.name );
			}
			// Re-enables the input that ClickCallback blocked.
			ScreenManager.SetEventReceiver( true );
		};

		SortBtnDict[category] = okBtn;
	}
}

/// <summary>
/// ポップアップを開く
/// </summary>
public virtual void Open( System.Action finishCallback = null )
{
	if( ( m_isCanInitialize == false ) )
	{
		Console.LogError( "Not Initialize", true );
		return;
	}

	if( IsOpen == true )
	{
		if( finishCallback != null ){ finishCallback(); }
		return;
	}

	TwOpenCloseSort.enabled = true;
	m_popupState = PopupState.OpenAnimation;
	EventDelegate.Callback finCb = new EventDelegate.Callback( () =>
	{
		m_popupState = PopupState.Open;
		if( finishCallback != null ){ finishCallback(); }
	} );
	// SetOnFinished replaces the earlier listener, so opening during a close animation drops the
	// close's finishCallback.
	TwOpenCloseSort.SetOnFinished( finCb );
	TwOpenCloseSort.PlayForward();
	PlaySe( "Play_se_0006" );
}

/// <summary>
/// ポップアップを即座に開く
/// </summary>
public virtual void ImmediatelyOpen()
{
	transform.localScale = Vector3.one;
	m_popupState = PopupState.Open;
	// Moving tweenFactor to the end makes a later Close reverse from fully open instead of
	// jumping.
	TwOpenCloseSort.tweenFactor = 1.0f;
}

/// <summary>
/// ポップアップを閉じる
/// </summary>
public virtual void Close( System.Action finishCallback = null )
{
	if( ( m_isCanInitialize == false ) )
	{
		Console.LogError( "Not Initialize", true );
		return;
	}

	if( IsClose == true )
	{
		if( finishCallback != null ){ finishCallback(); }
		return;
	}

	m_popupState = PopupState.CloseAnimation;
	EventDelegate.Callback finCb = new EventDelegate.Callback( () =>
	{
		m_popupState = PopupState.Close;
		// The tween is disabled only once the close finishes, and Open enables it again.
		TwOpenCloseSort.enabled = false;
		if( finishCallback != null ){ finishCallback(); }
	} );
	TwOpenCloseSort.SetOnFinished( finCb );
	TwOpenCloseSort.PlayReverse();
	PlaySe( "Play_se_0007" );
}

/// <summary>
/// ポップアップを即座に閉じる
/// </summary>
public virtual void ImmediatelyClose()
{
	transform.localScale = Vector3.zero;
	m_popupState = PopupState.Close;
	TwOpenCloseSort.tweenFactor = 0.0f;
}

/// <summary>
/// 文字列をSortCategoryに変換
/// </summary>
/// <param name="Name"></param>
/// <returns	></returns>
public static SortCategory NameToSortType( string Name )
{
	switch( Name )
	{
	// Placing default first does not affect C# matching. An unknown name logs an error and falls
	// through to the Obtaining return below.
	default : Console.LogError( "Illegal Name = " + Name, true ); break;
	case "GetButton":				return SortCategory.Obtaining;
	case "RarityButton":			return SortCategory.Rarity;
	case "LevelButton":				return SortCategory.Level;
	case "AttackButton":			return SortCategory.Attack;
	case "AttackTypeButton":		return SortCategory.AttackType;
	case "AttackSpeedButton":		return SortCategory.AttackSpeed;
	case "RangeButton":				return SortCategory.Range;
	case "GradeButton":				return SortCategory.Grade;
	case "UnitSizeButton":			return SortCategory.UnitSize;
	case "UnitHPSpeedButton":		return SortCategory.UnitHp;
	case "UnitAttackButton":		return SortCategory.UnitAttack;
	case "UnitDefenseButton":		return SortCategory.UnitDefense;
	case "UnitMoveSpeedButton":		return SortCategory.UnitSpeed;
	case "HPButton":				return SortCategory.Hp;
	case "DeffenseButton":			return SortCategory.Defense;
	case "AbilityButton":			return SortCategory.Ability;
	case "GetEXPButton":			return SortCategory.Exp;
	case "SalePriceButton":			return SortCategory.SalePrice;
	case "PriceButton":				return SortCategory.Price;
	case "SaleStartDateButton":		return SortCategory.SaleStartDate;
	}
	return SortCategory.Obtaining;
}

/// <summary>
/// インスペクタで並び順の要素が追加された時に対応できるようにする
/// </summary>
/// <returns></returns>
public bool SortBtnContains()
{
	// False when the saved category has no button here, for example Length or a category only
	// another menu offers. Throws if Init never built SortBtnDict.
	return SortBtnDict.ContainsKey( StaticGameVarbs.SoCategory );
}

protected void PlaySe( string seId )
{
	Toolbox.Get<SoundManager>().PlaySe( seId );
}
}
