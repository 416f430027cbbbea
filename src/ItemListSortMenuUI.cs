/*
 * Extends the sort popup with an ascending/descending toggle and an alpha fade over every sprite
 * and text beneath it. Awake runs base.Init and finds the order button plus either DetailButton or
 * EasyButton. It gives each UISprite and GarbezaUIText child a TweenAlpha that copies the root
 * TweenAlpha's settings, and only then sets m_isCanInitialize so Open, Close and the fades may
 * run. Selections live in sprite names and in the order button's text until UpdateSortCategory and
 * UpdateListOrder copy them into StaticGameVarbs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ItemMenu並び替えポップアップに使用するクラス
/// </summary>
public class ItemListSortMenuUI : SortMenuBaseUI
{
	/// <summary>
	/// 詳細ボタンの数
	/// </summary>
	private const int m_DetailNum = 18;
	
	/// <summary>
	/// One-shot requests read in Update; each one is cleared as soon as it is handled.
	/// </summary>
	public bool FadeOutFlag = false;
	public bool FadeInFlag = false;

	protected enum FadeState : int
	{
		FadeIn = 0,
		FadeInAnimation,
		FadeOut,
		FadeOutAnimation,

		NumOfState,
	}
	/// <summary>
	/// Starts at NumOfState, which counts as neither fading in nor fading out, so the first FadeIn
	/// or FadeOut call always runs.
	/// </summary>
	private FadeState m_fadeState = FadeState.NumOfState;

	protected List<TweenAlpha> m_tweenAlphaList = new List<TweenAlpha>();
	
///////////////////////////////////////////////////////////////////////////////////////////
public bool IsFadeIn { get { return ( m_fadeState == FadeState.FadeIn || m_fadeState == FadeState.FadeInAnimation ); } }
public bool IsFadeOut { get { return ( m_fadeState == FadeState.FadeOut || m_fadeState == FadeState.FadeOutAnimation ); } }
public GarbezaUIButton AscendingDescendingBtn { get; private set; }
public GarbezaUIButton DetailEasyBtn { get; private set; }
public TweenAlpha TweenAlphaBase { get; private set; }
public ListOrder LiOrder { get; private set; }

///////////////////////////////////////////////////////////////////////////////////////////
//Attached
private void Awake()
{
	base.Init();
	bool isNull = true;
	bool funcret = false;
	TweenAlpha tweenAlpha = null;

	isNull = Utility.ComponentNullCheck( gameObject, out tweenAlpha );
	if( isNull == false ){ return; }
	TweenAlphaBase = tweenAlpha;

	GameObject ascendingDescendingBtnobj = null;
	GarbezaUIButton btn = null;

	funcret = Utility.FindChildNullCheck( gameObject.transform, "AscendingDescendingButton", out ascendingDescendingBtnobj );
	isNull = Utility.ComponentNullCheck<GarbezaUIButton>( ascendingDescendingBtnobj, out btn );
	if( funcret == false || isNull == false ){ return; }
	AscendingDescendingBtn = btn;
	btn.ClickCallback = SortOrderClickCallback;
	btn.FinishCallback = OrderFinishCallback;

	string name = string.Empty;
	// Exactly 18 registered sort buttons selects EasyDetail and the EasyButton child. Any other
	// count, for example 20, selects Detail and DetailButton. If base.Init stopped early,
	// SortBtnDict is null and Count throws.
	if( SortBtnDict.Count != m_DetailNum )
	{
		m_SortType = SortMenuType.Detail;
		name = "DetailButton";
	}
	else
	{
		m_SortType = SortMenuType.EasyDetail;
		name = "EasyButton";
	}

	funcret = Utility.FindChildNullCheck( gameObject.transform, name, out ascendingDescendingBtnobj );
	isNull = Utility.ComponentNullCheck<GarbezaUIButton>( ascendingDescendingBtnobj, out btn );
	if( funcret == false || isNull == false ){ return; }
	DetailEasyBtn = btn;

	m_tweenAlphaList = new List<TweenAlpha>();
	UISprite[] sprites = gameObject.GetComponentsInChildren<UISprite>();
	for( int i = 0; i < sprites.Length; ++i )
	{
		TweenAlpha ta = Utility.SetComponent<TweenAlpha>( sprites[i].gameObject );
		if( ta == null ){ continue; }
		m_tweenAlphaList.Add( ta );
	}

	GarbezaUIText[] garbezaTexts = gameObject.GetComponentsInChildren<GarbezaUIText>();
	for( int i = 0; i < garbezaTexts.Length; ++i )
	{
		TweenAlpha ta = Utility.SetComponent<TweenAlpha>( garbezaTexts[i].gameObject );
		if( ta == null ){ continue; }
		m_tweenAlphaList.Add( ta );
	}

	CopyTweenAlphaValueAll();

	// NameToSortType never returns Length, so no button counts as chosen yet, and
	// ShowSortCategory(Length) falls back to Obtaining.
	SoCategory = SortCategory.Length;
	LiOrder = ListOrder.None;
	// Set last, so any early return above leaves Open, Close, FadeIn and FadeOut doing nothing but
	// logging an error.
	m_isCanInitialize = true;
}

private void Start()
{
}

private void Update()
{
	if( FadeOutFlag == true )
	{
		gameObject.SetActive( false );
		Close();
		// Cleared before the fade so the request runs only once; passing true makes the fade
		// instant.
		FadeOutFlag = false;
		this.FadeOut( true );
	}

	if( FadeInFlag == true )
	{
		gameObject.SetActive( true );
		Open();
		FadeInFlag = false;
		this.FadeIn( true );
	}
}

///////////////////////////////////////////////////////////////////////////////////////////
//独自関数
/// <summary>
/// フェードイン
/// </summary>
/// <param name="SkipFlag"></param>
public virtual void FadeIn( bool SkipFlag = false, System.Action finishCallback = null )
{
	if( ( m_isCanInitialize == false ) )
	{
		Console.LogError( "Not Initialize", true );
		return;
	}

	if( IsFadeIn == true )
	{
		if( finishCallback != null ){ finishCallback(); }
		return;
	}

	m_fadeState = FadeState.FadeInAnimation;
	// EventDelegate.Set replaces earlier listeners on the first tween only, and the state becomes
	// FadeIn when that tween ends. The list must hold at least one tween or indexing throws.
	EventDelegate.Set( m_tweenAlphaList[0].onFinished, () =>
	{
		m_fadeState = FadeState.FadeIn;
		if( finishCallback != null ){ finishCallback(); }
	} );
	for( int i = 0; i < m_tweenAlphaList.Count; ++i )
	{
		CopyTweenAlphaValue( m_tweenAlphaList[i] );
		// The zeroed duration lasts only until the next fade, because CopyTweenAlphaValue first
		// restores it from TweenAlphaBase.
		if( SkipFlag == true)
		{
			m_tweenAlphaList[i].duration = 0.0f;
		}
		// Fading in plays backward toward each tween's from value; fading out plays forward toward
		// its to value.
		m_tweenAlphaList[i].PlayReverse();
	}
}

/// <summary>
/// フェードアウト
/// </summary>
/// <param name="SkipFlag"></param>
public virtual void FadeOut( bool SkipFlag = false, System.Action finishCallback = null )
{
	if( ( m_isCanInitialize == false ) )
	{
		Console.LogError( "Not Initialize", true );
		return;
	}

	if( IsFadeOut == true )
	{
		if( finishCallback != null ){ finishCallback(); }
		return;
	}

	m_fadeState = FadeState.FadeOutAnimation;
	EventDelegate.Set( m_tweenAlphaList[0].onFinished, () =>
	{
		m_fadeState = FadeState.FadeOut;
		if( finishCallback != null ){ finishCallback(); }
	} );
	for( int i = 0; i < m_tweenAlphaList.Count; ++i )
	{
		CopyTweenAlphaValue( m_tweenAlphaList[i] );
		if( SkipFlag == true)
		{
			m_tweenAlphaList[i].duration = 0.0f;
		}
		m_tweenAlphaList[i].PlayForward();
	}
}

/// <summary>
/// フェード用アルファ値オブジェクトの配置バランスを取る
/// </summary>
protected void CopyTweenAlphaValueAll()
{
	foreach( var shadowCtrl in m_tweenAlphaList )
	{
		CopyTweenAlphaValue( shadowCtrl );
	}
}

/// <summary>
/// フェード用アルファ値オブジェクトの配置バランスを取る
/// </summary>
/// <param name="tweenAlpha"></param>
protected void CopyTweenAlphaValue( TweenAlpha tweenAlpha )
{
	// Every child tween shares the root's timing, so they all finish together, and the single
	// listener on the first tween stands for the whole fade.
	tweenAlpha.from = TweenAlphaBase.from;
	tweenAlpha.to = TweenAlphaBase.to;
	tweenAlpha.animationCurve = TweenAlphaBase.animationCurve;
	tweenAlpha.duration = TweenAlphaBase.duration;
	tweenAlpha.delay = TweenAlphaBase.delay;
	tweenAlpha.tweenGroup = TweenAlphaBase.tweenGroup;
	tweenAlpha.ignoreTimeScale = TweenAlphaBase.ignoreTimeScale;
}

/// <summary>
/// 昇順・降順ボタンCallback(開始)
/// </summary>
/// <param name="button"></param>
public void SortOrderClickCallback( GarbezaUIButton button )
{
	// Blocks screen input while the order button is held; OrderFinishCallback turns it back on.
	ScreenManager.SetEventReceiver( false );
}

/// <summary>
/// 昇順・降順ボタンCallback(終了)
/// </summary>
/// <param name="button"></param>
public void OrderFinishCallback( GarbezaUIButton button )
{
	// The button's text is its state. If it shows the 0023 text, it switches to the 0024 text and
	// Descend. Any other text, empty included, switches to the 0023 text and Ascend.
	if( button.Text == sysText.GetText( "txt_itemlist_0023" ) )
	{
		button.Text = sysText.GetText( "txt_itemlist_0024" );
		LiOrder = ListOrder.Descend;

	}else
	{
		button.Text = sysText.GetText( "txt_itemlist_0023" );
		LiOrder = ListOrder.Ascend;
	}

	ScreenManager.SetEventReceiver( true );
}

/// <summary>
/// ソートカテゴリーの更新
/// </summary>
public void UpdateSortCategory()
{
	foreach( var btndata in SortBtnDict )
	{
		// The first green button met wins; if none is green, the saved category stays as it was.
		if( btndata.Value.SpriteName == BUTTON_YES_NAME )
		{
			StaticGameVarbs.SoCategory = NameToSortType( btndata.Value.name );
			break;
		}
	}
}

/// <summary>
/// ソートカテゴリーの状態を表示
/// </summary>
/// <param name="category"></param>
public void ShowSortCategory( SortCategory soCategory )
{
	bool ret = false;
	foreach( var btndata in SortBtnDict )
	{
		if( NameToSortType( btndata.Value.name ) == soCategory )
		{
			btndata.Value.SpriteName = BUTTON_YES_NAME;
			ret = true;
			SoCategory = soCategory;
		}
		else
		{
			btndata.Value.SpriteName = BUTTON_NO_NAME;
		}
	}

	// When no button matches, as with Length or a category this menu lacks, Obtaining is lit
	// instead. This needs an Obtaining button, or the indexer throws.
	if( ret == false )
	{
		SortBtnDict[ SortCategory.Obtaining ].SpriteName = BUTTON_YES_NAME;
		SoCategory = SortCategory.Obtaining;
	}
}

/// <summary>
/// 昇順・降順の更新
/// </summary>
public void UpdateListOrder()
{
	// Reads the text rather than LiOrder, so after ShowListOrder(None) leaves the text empty, this
	// stores Descend.
	if( AscendingDescendingBtn.Text == sysText.GetText( "txt_itemlist_0023" ) )
	{
		StaticGameVarbs.ListOrderType = ListOrder.Ascend;
	}else
	{
		StaticGameVarbs.ListOrderType = ListOrder.Descend;
	}
}

/// <summary>
/// 昇順・降順の状態を表示
/// </summary>
/// <param name="category"></param>
public void ShowListOrder( ListOrder order )
{
	AscendingDescendingBtn.Text = OrderToNameType( order );
	LiOrder = order;
}

/// <summary>
/// ListOrderを並び順表示名称に変換
/// </summary>
/// <param name="category"></param>
public string OrderToNameType( ListOrder order )
{
	switch( order )
	{
		case ListOrder.Ascend:		return sysText.GetText( "txt_itemlist_0023" );
		case ListOrder.Descend:		return sysText.GetText( "txt_itemlist_0024" );
	}
	// ListOrder.None and any other unlisted value give an empty label.
	return string.Empty;
}
}
