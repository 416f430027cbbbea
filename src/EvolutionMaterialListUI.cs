/*
 * Fills up to seven material slots on the evolution screen from the selected item's evolution
 * requirements. Awake binds the child slots Material_1 to Material_7 in order, and only then may
 * Initialize run. Initialize reads StaticGameVarbs.SelectItem and picks the weapon or costume
 * requirement dictionary, which maps a material id string to a needed count. It rejects the
 * dictionary if any id is unknown or belongs to a foreign category, sorts the ids by category and
 * then by size, and hands the first seven to the slots, hiding any slots left over.
 * CheckEvolutionMaterial does the validation against EvoMaterialsMaster, and CompareEvoMatCategory
 * supplies the category order for the sort.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EvolutionMaterialListUI : MonoBehaviour
{
	
	/// <summary>
	/// Both the child lookup in Awake and the fill loop in Initialize run over exactly this many
	/// slots, so requirements beyond the seventh are not shown.
	/// </summary>
	private const int NumOfEvolutionMaterial = 7;
	
	/// <summary>
	/// Set only when every slot was found; Initialize refuses to run while it is false.
	/// </summary>
	private bool m_isCanInitialize = false;
	private EvolutionMaterialUI[] m_materialList = new EvolutionMaterialUI[NumOfEvolutionMaterial];
	
	//======================================================================
	// UnityEvent
	//----------------------------------------------------------------------
	
	void Awake()
	{
		for ( int i = 0 ; i < NumOfEvolutionMaterial ; i++ ) {
			var materialName = string.Format( "Material_{0}", i + 1 );
			// Stops at the first missing slot, leaving later entries null and the ready flag
			// false.
			if( !Utility.FindChildAndComponentNullCheck<EvolutionMaterialUI>( gameObject, materialName, out m_materialList[i] ) ) {
				return;
			}
		}
		
		//! 正常にAwakeが終わったのでInitializeを行かせてよい
		m_isCanInitialize = true;
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	//======================================================================
	// Method
	//----------------------------------------------------------------------
	
	public void Initialize()
	{
		// Guards against running before Awake or after a failed Awake, where some slots would
		// still be null.
		if ( !m_isCanInitialize ) {
			Console.LogError( "Not Start Initialize ", true );
			return;
		}
		
		ItemData selectItem = StaticGameVarbs.SelectItem;
		
		//--------------------------------------------------
		// 素材が入っているDictionaryデータを取得する
		//--------------------------------------------------
		Dictionary<string, int> evoMaterialDictionary = null;
		switch( selectItem.Type ) {
		case ItemType.Weapon:
			// An evolution id of zero gets an empty requirement set, so the loop below hides all
			// seven slots.
			if( selectItem.Weapon.EvolutionId == 0 ) {
				evoMaterialDictionary = new Dictionary<string, int>();
			} else {
				evoMaterialDictionary = selectItem.Weapon.EvoCondition;
				
				//! 武器の場合はカテゴリ1種類のみ
				if( selectItem.Weapon.RangeType == WeaponParameter.RangeType.Near ) {
					// Near-range weapons accept WeaponLowRange besides the shared categories. Any
					// other category returns before a slot is touched, leaving the slots as they
					// were.
					if( !CheckEvolutionMaterial( evoMaterialDictionary, EvoMatCategory.WeaponLowRange ) ) {
						return;
					}
				} else {
					if( !CheckEvolutionMaterial( evoMaterialDictionary, EvoMatCategory.WeaponLongRange ) ) {
						return;
					}
				}
			}
			break;
		case ItemType.Costume:
			if( selectItem.Costume.EvolutionId == 0 ) {
				evoMaterialDictionary = new Dictionary<string, int>();
			} else {
				evoMaterialDictionary = selectItem.Costume.EvoCondition;
				
				//! 覚醒の場合はカテゴリ1種類のみ
				if( ModelStaticData.GetGenderType( selectItem.Costume.ModelId ) == GenderType.Male ) {
					if( !CheckEvolutionMaterial( evoMaterialDictionary, EvoMatCategory.CostumeMale ) ) {
						return;
					}
				} else {
					if( !CheckEvolutionMaterial( evoMaterialDictionary, EvoMatCategory.CostumeFemale ) ) {
						return;
					}
				}
			}
			break;
		// Only weapons and costumes are handled here; any other type logs and leaves the slots
		// unchanged.
		default:
			Console.LogError( "Illegal type SelectItemData.Type", true );
			return;
		}
		
		//==================================================
		// キーをリストに入れる
		//==================================================
		var keyList = new List<string>( evoMaterialDictionary.Keys );
		
		//==================================================
		// ソートする
		//==================================================
		//! まずカテゴリ順　同じなら大きい順
		keyList.Sort( ( key1, key2 ) =>
		{
			// These lookups resolve, because CheckEvolutionMaterial already rejected ids the
			// master did not resolve, and an empty dictionary gives the sort nothing to compare.
			var data1 = EvoMaterialsMaster.GetEvoMaterialData( key1 );
			var data2 = EvoMaterialsMaster.GetEvoMaterialData( key2 );
			
			//! カテゴリ順
			int result = CompareEvoMatCategory( data1.Category, data2.Category ) ;
			
			//! 同じならサイズ順
			if ( result == 0 ) {
				// Within one category the larger Size comes first: sizes 3 and 1 give 1 - 3 = -2,
				// so the size 3 key sorts ahead.
				result = ( int ) data2.Size - ( int ) data1.Size;
			}
			
			return result;
		});
		
		//==================================================
		// 進化素材の数だけ初期化を行う
		//==================================================
		for ( int index = 0 ; index < NumOfEvolutionMaterial ; index++ ) {
			// With three requirements, slot indices 3 to 6 (Material_4 to Material_7) are
			// deactivated.
			if ( index < keyList.Count ) {
				//! 素材UIの初期化
				var materialId = keyList[ index ];
				
				//! 所持アイテムか、マスターデータから素材データを作る
				int intMaterialId;
				// Master lookups use the string key while the carried-items table is keyed by int,
				// so the id is parsed before that lookup.
				var intResult = int.TryParse( materialId, out intMaterialId );
				//! Materialidは数値化に成功しなければならないので失敗したらログを出して無視する
				if ( intResult ) {
					EvoMaterialData materialData = null;
					var result = StaticGameVarbs.CarryEvoMaterialItems.TryGetValue( intMaterialId, out materialData );
					// A carried entry is preferred, so the slot reads the player's held data from
					// it; otherwise the master entry is used.
					materialData = ( result ) ? materialData : EvoMaterialsMaster.GetEvoMaterialData( materialId );
					// The needed count comes from the requirement dictionary under the same string
					// key.
					m_materialList[ index ].Initialize( materialData, evoMaterialDictionary[ materialId ] );
				} else {
					Console.LogError( "Illegal key = " + materialId, true );
				}
			} else {
				//! 素材UIを非表示にする
				m_materialList[ index ].gameObject.SetActive( false );
			}
		}
	}
	
	//! 進化カテゴリが進化素材に一致しているか？しているならtrue（検査する際にInitialize側で検査する際に使用する）
	private bool CheckEvolutionMaterial( Dictionary<string, int> evoCondition, EvoMatCategory category )
	{
		// An empty dictionary passes. Each entry must resolve in the master table and be Common,
		// SuperEvolution or the requested category; the first failing entry logs its id and
		// returns false.
		foreach ( var param in evoCondition ) {
			var data = EvoMaterialsMaster.GetEvoMaterialData( param.Key );
			if ( data == null ) {
				Console.LogError( "Illegal EvoMaterialId = " + param.Key, true );
				return false;
			} else if ( data.Category != EvoMatCategory.Common &&
			            data.Category != EvoMatCategory.SuperEvolution && 
			            data.Category != category ) {
				Console.LogError( "Illegal EvoMatCategory id = " + param.Key, true );
				return false;
			}
		}
		
		return true;
	}
	
	//! 進化素材カテゴリの比較
	private int CompareEvoMatCategory( EvoMatCategory category1, EvoMatCategory category2 )
	{
		// Each category has a fixed rank, and the lower rank sorts first: SuperEvolution,
		// WeaponLowRange, WeaponLongRange, CostumeMale, CostumeFemale, Common. Each pair returns
		// -1, 0 or 1 from those ranks; for example, CostumeMale against WeaponLongRange returns 1,
		// placing CostumeMale after.
		switch ( category1 ) {
		case EvoMatCategory.SuperEvolution:
			switch ( category2 ) {
			case EvoMatCategory.SuperEvolution:
				return 0;
			case EvoMatCategory.Common:
			case EvoMatCategory.WeaponLowRange:
			case EvoMatCategory.WeaponLongRange:
			case EvoMatCategory.CostumeMale:
			case EvoMatCategory.CostumeFemale:
				return -1;
			default:
				break;
			}
			break;
		case EvoMatCategory.WeaponLowRange:
			switch ( category2 ) {
			case EvoMatCategory.SuperEvolution:
				return 1;
			case EvoMatCategory.WeaponLowRange:
				return 0;
			case EvoMatCategory.Common:
			case EvoMatCategory.WeaponLongRange:
			case EvoMatCategory.CostumeMale:
			case EvoMatCategory.CostumeFemale:
				return -1;
			default:
				break;
			}
			break;
		case EvoMatCategory.WeaponLongRange:
			switch ( category2 ) {
			case EvoMatCategory.WeaponLowRange:
			case EvoMatCategory.SuperEvolution:
				return 1;
			case EvoMatCategory.WeaponLongRange:
				return 0;
			case EvoMatCategory.Common:
			case EvoMatCategory.CostumeMale:
			case EvoMatCategory.CostumeFemale:
				return -1;
			default:
				break;
			}
			break;
		case EvoMatCategory.CostumeMale:
			switch ( category2 ) {
			case EvoMatCategory.WeaponLowRange:
			case EvoMatCategory.WeaponLongRange:
			case EvoMatCategory.SuperEvolution:
				return 1;
			case EvoMatCategory.CostumeMale:
				return 0;
			case EvoMatCategory.Common:
			case EvoMatCategory.CostumeFemale:
				return -1;
			default:
				break;
			}
			break;
		case EvoMatCategory.CostumeFemale:
			switch ( category2 ) {
			case EvoMatCategory.WeaponLowRange:
			case EvoMatCategory.WeaponLongRange:
			case EvoMatCategory.CostumeMale:
			case EvoMatCategory.SuperEvolution:
				return 1;
			case EvoMatCategory.CostumeFemale:
				return 0;
			case EvoMatCategory.Common:
				return -1;
			default:
				break;
			}
			break;
		case EvoMatCategory.Common:
			switch ( category2 ) {
			case EvoMatCategory.WeaponLowRange:
			case EvoMatCategory.WeaponLongRange:
			case EvoMatCategory.CostumeMale:
			case EvoMatCategory.CostumeFemale:
			case EvoMatCategory.SuperEvolution:
				return 1;
			case EvoMatCategory.Common:
				return 0;
			default:
				break;
			}
			break;
		}
		
		// Categories outside the six listed compare equal to everything, which leaves their order
		// to the size comparison.
		return 0;
	}
}
