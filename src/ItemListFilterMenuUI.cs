/*
 * Runs an item-list filter popup in which each button's sprite name doubles as its on/off state.
 * Awake finds the OK, Cancel, Clear, All-weapon and All-costume buttons and maps each child of
 * BtnAll to a FilterCategory flag. It then wires toggle callbacks and paints the buttons from the
 * shared StaticGameVarbs.FilCategory mask. A press changes only sprites and the two bulk-button
 * labels. Nothing is saved until UpdateFilterCategory folds the green buttons back into that mask.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemListFilterMenuUI : MonoBehaviour
{
	/// <summary>
	/// フィルターの状態用定数
	/// </summary>
	private const string BUTTON_ON_NAME = "button_grn";
	/// <summary>
	/// The sprite name is the only record of whether a button is selected. IsFilterButtonSelect and
	/// UpdateFilterCategory read it back, so renaming these sprites also changes the state logic.
	/// </summary>
	private const string BUTTON_OFF_NAME = "button_gry";
	
	// 全武器・コスチュームフィルター付け外し用ボタン
	private GarbezaUIButton m_ClearBtn = null;
	private GarbezaUIButton m_AllWeaponBtn = null;
	private GarbezaUIButton m_AllCostumeBtn = null;

///////////////////////////////////////////////////////////////////////////////////////////
private GarbezaScreenManager ScreenManager { get { return Toolbox.Get<GarbezaScreenManager>(); } }

/// <summary>
/// Filled in Awake from the children of BtnAll, and stays null if Awake stops before that point.
/// Weapon and costume lookups index it directly, so each of the eight categories needs a matching
/// child or the indexer throws KeyNotFoundException.
/// </summary>
public Dictionary<FilterCategory ,GarbezaUIButton> FilterBtnDict { get; private set; }
public GarbezaUIButton OkBtn { get; private set; }
public GarbezaUIButton CancelBtn { get; private set; }

///////////////////////////////////////////////////////////////////////////////////////////
private void Awake()
{
	GarbezaUIButton okBtn = null;

	bool isNull = false;
	isNull = Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( gameObject, "OKButton", out okBtn );
	// A false result ends Awake here, which leaves the later buttons, FilterBtnDict and the
	// initial painting unset. Each check below works the same way.
	if( isNull == false ){ return; }
	OkBtn = okBtn;

	isNull = Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( gameObject, "CancelButton", out okBtn );
	if( isNull == false ){ return; }
	CancelBtn = okBtn;

	isNull = Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( gameObject, "ClearButton", out m_ClearBtn );
	if( isNull == false ){ return; }

	//フラグのクリア
	m_ClearBtn.FinishCallback = ( button ) =>
	{
		FilterClear();
	};
	Utility.DisableMultipleInput( m_ClearBtn );

	isNull = Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( gameObject, "AllWeaponButton", out m_AllWeaponBtn );
	if( isNull == false ){ return; }

	//武器フラグの一括切り替え
	m_AllWeaponBtn.FinishCallback = ( button ) =>
	{
		// Toggles the weapons as a group: if all six are on they all go off; otherwise, for
		// example with only Sword on, all six go on.
		SetAllWeaponFilterEnable( !IsAllWeaponFilterOn() );
	};
	Utility.DisableMultipleInput( m_AllWeaponBtn );

	isNull = Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( gameObject, "AllCostumeButton", out m_AllCostumeBtn );
	if( isNull == false ){ return; }

	//コスチュームフラグの一括切り替え
	m_AllCostumeBtn.FinishCallback = ( button ) =>
	{
		SetAllCostumeFilterEnable( !IsAllCostumeFilterOn() );
	};
	Utility.DisableMultipleInput( m_AllCostumeBtn );

	GameObject BtnAll = null;

	isNull = Utility.FindChildNullCheck( gameObject.transform, "BtnAll", out BtnAll );
	if( isNull == false ){ return; }

	FilterBtnDict = new Dictionary<FilterCategory, GarbezaUIButton>();
	for( int i = 0; i < BtnAll.transform.childCount; ++i )
	{
		Transform child = BtnAll.transform.GetChild( i );
		if( child == null ){ continue; }
		isNull = Utility.ComponentNullCheck<GarbezaUIButton>( child.gameObject, out okBtn );
		// A child without a GarbezaUIButton ends Awake, which leaves FilterBtnDict partly filled
		// and the buttons unpainted.
		if( isNull == false ){ return; }

		// A child whose name matches no case keeps FilterCategory.All and gets no FinishCallback
		// from this switch. It is stored under All, where a later unmatched child replaces it.
		FilterCategory category = FilterCategory.All;
		switch( okBtn.name )
		{
		case "SwordButton" :
			category = FilterCategory.Sword;
			// Each callback flips one button and then refreshes its bulk-button label, so the
			// label stays in step with the new selection.
			okBtn.FinishCallback = ( button ) =>
			{
				UpdateFilterButtonSelectState( FilterCategory.Sword );
				UpdateAllWeaponButtonText();
			};
			break;
		case "LanceButton":
			category = FilterCategory.Lance;
			okBtn.FinishCallback = ( button ) =>
			{
				UpdateFilterButtonSelectState( FilterCategory.Lance );
				UpdateAllWeaponButtonText();
			};
			break;
		case "HammerButton":
			category = FilterCategory.Hammer;
			okBtn.FinishCallback = ( button ) =>
			{
				UpdateFilterButtonSelectState( FilterCategory.Hammer );
				UpdateAllWeaponButtonText();
			};
			break;
		case "BowButton":
			category = FilterCategory.Bow;
			okBtn.FinishCallback = ( button ) => { UpdateFilterButtonSelectState( FilterCategory.Bow ); UpdateAllWeaponButtonText(); };
			break;
		case "GunButton":
			category = FilterCategory.Gun;
			okBtn.FinishCallback = ( button ) => { UpdateFilterButtonSelectState( FilterCategory.Gun ); UpdateAllWeaponButtonText(); };
			break;
		case "WandButton":
			category = FilterCategory.Wand;
			okBtn.FinishCallback = ( button ) => { UpdateFilterButtonSelectState( FilterCategory.Wand );UpdateAllWeaponButtonText(); };
			break;
		case "ManCostumeButton":
			category = FilterCategory.ManCostume;
			okBtn.FinishCallback = ( button ) => { UpdateFilterButtonSelectState( FilterCategory.ManCostume ); UpdateAllCostumeButtonText(); };
			break;
		case "WomanCostumeButton":
			category = FilterCategory.WoManCostume;
			okBtn.FinishCallback = ( button ) => { UpdateFilterButtonSelectState( FilterCategory.WoManCostume ); UpdateAllCostumeButtonText(); };
			break;
		}

		Utility.DisableMultipleInput( okBtn );
		FilterBtnDict[category] = okBtn;
	}

	// Needs FilterBtnDict to be filled, because it paints every button from the saved mask.
	ShowFilterCategory();
}

///////////////////////////////////////////////////////////////////////////////////////////
//独自関数
/// <summary>
/// フィルター更新
/// </summary>
public void UpdateFilterCategory()
{
	// Starts empty and ORs in the flag of every green button. For example, green Sword and Bow
	// give Sword | Bow, and no green buttons give None. Only sprites decide, so a disabled costume
	// button that is still green is included.
	FilterCategory ftCateory = FilterCategory.None;
	foreach( var okBtn in FilterBtnDict )
	{
		if( okBtn.Value.SpriteName == BUTTON_ON_NAME )
		{
			ftCateory |= okBtn.Key;
		}
	}
	Console.LogFormat( "PrevCategory:{0} >>> UpdateCategory:{1}", StaticGameVarbs.FilCategory, ftCateory );
	StaticGameVarbs.FilCategory = ftCateory;

}

/// <summary>
/// メニューデータ更新
/// </summary>
public void ShowFilterCategory()
{

	foreach( var okBtn in FilterBtnDict )
	{
		// A button lights only when every bit of its key is in the saved mask, so a saved None
		// turns every button gray.
		if( ( StaticGameVarbs.FilCategory & okBtn.Key ) == okBtn.Key )
		{
			okBtn.Value.SpriteName = BUTTON_ON_NAME;
		}
		else
		{
			okBtn.Value.SpriteName = BUTTON_OFF_NAME;
		}
	}
	UpdateAllWeaponButtonText();
	UpdateAllCostumeButtonText();
}

/// <summary>
/// 男女ボタン状態更新
/// </summary>
public void SetmGenderMode( GenderType type )
{
	bool isNull = false;
	// Male and Female each switch off one costume button and its BoxCollider, so that button can
	// neither be tapped nor change state. Only NoneLength switches both back on. A missing
	// BoxCollider returns early, after SetEnable has already run.
	switch( type )
	{
	case GenderType.Male:
		//男のみ
		FilterBtnDict[ FilterCategory.WoManCostume ].SetEnable( false, true );
		BoxCollider box;
		isNull = Utility.ComponentNullCheck<BoxCollider>( FilterBtnDict[ FilterCategory.WoManCostume ].gameObject, out box );
		if( isNull == false ){ return; }
		box.enabled = false;
		break;
	case GenderType.Female:
		//女のみ
		FilterBtnDict[ FilterCategory.ManCostume ].SetEnable( false, true );
		isNull = Utility.ComponentNullCheck<BoxCollider>( FilterBtnDict[ FilterCategory.ManCostume ].gameObject, out box );
		if( isNull == false ){ return; }
		box.enabled = false;
		break;
	case GenderType.NoneLength:
		//男女共通
		FilterBtnDict[ FilterCategory.ManCostume ].SetEnable( true, true );
		isNull = Utility.ComponentNullCheck<BoxCollider>( FilterBtnDict[ FilterCategory.ManCostume ].gameObject, out box );
		if( isNull == false ){ return; }
		box.enabled = true;
		FilterBtnDict[ FilterCategory.WoManCostume ].SetEnable( true, true );
		isNull = Utility.ComponentNullCheck<BoxCollider>( FilterBtnDict[ FilterCategory.WoManCostume ].gameObject, out box );
		if( isNull == false ){ return; }
		box.enabled = true;
		break;
	}
}

/// <summary>
/// Reads the selection straight from the sprite, and throws KeyNotFoundException if the category
/// has no button.
/// </summary>
bool IsFilterButtonSelect( FilterCategory category )
{
	return FilterBtnDict[ category ].SpriteName == BUTTON_ON_NAME;
}

bool IsAllWeaponFilterOn()
{
	return ( 
		IsFilterButtonSelect( FilterCategory.Sword ) &&
		IsFilterButtonSelect( FilterCategory.Lance ) &&
		IsFilterButtonSelect( FilterCategory.Hammer ) &&
		IsFilterButtonSelect( FilterCategory.Bow ) &&
		IsFilterButtonSelect( FilterCategory.Gun ) &&
		IsFilterButtonSelect( FilterCategory.Wand ) );
}

/// <summary>
/// A disabled costume button counts as selected. In Male mode with the woman button off, a green
/// man button alone makes this true, and with both buttons disabled it is true.
/// </summary>
bool IsAllCostumeFilterOn()
{
	return (
		( FilterBtnDict[ FilterCategory.ManCostume ].IsEnableBtn == false || IsFilterButtonSelect( FilterCategory.ManCostume ) ) &&
		( FilterBtnDict[ FilterCategory.WoManCostume ].IsEnableBtn == false || IsFilterButtonSelect( FilterCategory.WoManCostume ) )
		);
}

/// <summary>
/// Grays every button, including any stored under All. The saved mask changes only when
/// UpdateFilterCategory runs.
/// </summary>
void FilterClear()
{
	foreach( var okBtn in FilterBtnDict )
	{
		okBtn.Value.SpriteName = BUTTON_OFF_NAME;
	}
	UpdateAllWeaponButtonText();
	UpdateAllCostumeButtonText();
}

void SetFilterButtonSelectState( FilterCategory category, bool isEnable )
{
	FilterBtnDict[ category ].SpriteName = isEnable ? BUTTON_ON_NAME : BUTTON_OFF_NAME;
}

void UpdateFilterButtonSelectState( FilterCategory category )
{
	SetFilterButtonSelectState( category, !IsFilterButtonSelect( category ) );
}

void SetAllWeaponFilterEnable( bool isEnable )
{
	SetFilterButtonSelectState( FilterCategory.Sword, isEnable );
	SetFilterButtonSelectState( FilterCategory.Lance, isEnable );
	SetFilterButtonSelectState( FilterCategory.Hammer, isEnable );
	SetFilterButtonSelectState( FilterCategory.Bow, isEnable );
	SetFilterButtonSelectState( FilterCategory.Gun, isEnable );
	SetFilterButtonSelectState( FilterCategory.Wand, isEnable );
	UpdateAllWeaponButtonText();
}

void SetAllCostumeFilterEnable( bool isEnable )
{
	// Disabled costume buttons keep whatever sprite they had, so the bulk press neither selects
	// nor clears them.
	if( FilterBtnDict[ FilterCategory.ManCostume ].IsEnableBtn == true )
	{
		SetFilterButtonSelectState( FilterCategory.ManCostume, isEnable );
	}
	if( FilterBtnDict[ FilterCategory.WoManCostume ].IsEnableBtn == true )
	{
		SetFilterButtonSelectState( FilterCategory.WoManCostume, isEnable );
	}

	UpdateAllCostumeButtonText();
}


void UpdateAllWeaponButtonText()
{
	// Picks one of two system-text IDs by whether all six weapons are on, which is the same test
	// the bulk press uses to choose its direction.
	m_AllWeaponBtn.SystemID = IsAllWeaponFilterOn()
		? "txt_filter_button_0019"
		: "txt_filter_button_0018";
}

void UpdateAllCostumeButtonText()
{
	m_AllCostumeBtn.SystemID = IsAllCostumeFilterOn()
		? "txt_filter_button_0021"
		: "txt_filter_button_0020";
}
}
