/*
 * Finds one child base point for each weapon model kind and returns it by kind or by weapon type.
 * Awake fills the array in enum order and marks the component ready only if every child is found.
 * Until then, GetModelBasePoint logs an error and returns null. The WeaponType overload converts
 * first and then goes through the same check.
 */
using UnityEngine;

/**
 * ウェポンモデル規格
 * カットシーンで使用するスケールの標準化に使用する。
 * 例：	例えば武器の持ち手の位置が同じでも、サイズが異なる為違う位置に表示されるのをを防ぐ
 * 3DWeapon_XXX.prefabに同梱する
 */
public class WeaponModelRegulation : MonoBehaviour 
{
	//--------------------------------------------------------------------
	// enum
	//--------------------------------------------------------------------
	public enum ModelType
	{
		Sword = 0,		///< 剣
		Bow,			///< 弓
		Arrow,			///< 矢
		Gun,			///< 銃
		Hammer,			///< 槌
		Lance,			///< 槍
		Wand,			///< 杖

		/// <summary>
		/// This count sizes both arrays, so it is not a valid index.
		/// </summary>
		NumOfModelType,	///< 種類数
	}


	//--------------------------------------------------------------------
	// member
	//--------------------------------------------------------------------
	private bool m_isCanInitialize = false;

	/// <summary>
	/// モデルの基点
	/// </summary>
	private GameObject[] m_modelBasePoint = new GameObject[(int)ModelType.NumOfModelType];

	/// <summary>
	/// 取得する子オブジェクトの名前
	/// </summary>
	private static readonly string[] BasePointNameList 
		= new string[(int)ModelType.NumOfModelType] 
	{ 
		"3DWeapon_s",
		"3DWeapon_b",
		"3DWeapon_a",
		"3DWeapon_g",
		"3DWeapon_h",
		"3DWeapon_l",
		"3DWeapon_w",
	};


	//--------------------------------------------------------------------
	// life cycle
	//--------------------------------------------------------------------
	void Awake()
	{
		// 基点取得
		for (int i = 0; i < BasePointNameList.Length; i++)
		{
			// Slot i gets the child named BasePointNameList[i], so the seven names must follow the
			// enum order. The first false return leaves the component unready.
			if (!Utility.FindChildNullCheck(transform, BasePointNameList[i], out m_modelBasePoint[i])) return;
		}

		m_isCanInitialize = true;
	}


	//--------------------------------------------------------------------
	// public static func
	//--------------------------------------------------------------------
	public static ModelType ConvertWeaponTypeToModelType(WeaponType type)
	{
		switch (type)
		{
			// No WeaponType case yields Arrow, so the Arrow base point can only be reached through
			// the ModelType overload.
			case WeaponType.Sword:	return ModelType.Sword;
			case WeaponType.Bow:	return ModelType.Bow;
			case WeaponType.Gun:	return ModelType.Gun;
			case WeaponType.Hammer:	return ModelType.Hammer;
			case WeaponType.Lance:	return ModelType.Lance;
			case WeaponType.Wand:	return ModelType.Wand;
			default:
				Console.LogError("Illegal value WeaponType", true);
				break;
		}

		// Any other weapon type is logged and falls back to Sword, so a ready component still
		// returns the sword base point rather than null.
		return ModelType.Sword;
	}

	//--------------------------------------------------------------------
	// public func
	//--------------------------------------------------------------------
	public GameObject GetModelBasePoint(ModelType type)
	{
		if (!m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return null;
		}

		return m_modelBasePoint[(int)type];
	}

	public GameObject GetModelBasePoint(WeaponType type)
	{
		// The readiness check happens inside the ModelType overload after conversion.
		return GetModelBasePoint(ConvertWeaponTypeToModelType(type));
	}
}
