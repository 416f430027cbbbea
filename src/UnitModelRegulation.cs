/*
 * Finds the child objects that act as base points for each unit model size and hands them out by
 * size. Awake must run first: it looks up the named children in enum order and marks the component
 * ready only if every lookup succeeds. Until then, both GetModelBasePoint overloads log an error
 * and return null.
 */
using UnityEngine;

/**
 * ユニットモデル規格
 * カットシーンで使用するスケールの標準化に使用する。
 * 3DUnit_(SIZE).prefabに同梱する
 */
public class UnitModelRegulation : MonoBehaviour
{
	//--------------------------------------------------------------------
	// enum
	//--------------------------------------------------------------------
	public enum ModelType
	{
		Small = 0,		///< 小ユニット
		Middle,			///< 大ユニット
		Laege,			///< 巨大
		
		/// <summary>
		/// This is the count of the values above and sizes both arrays, so it is not a valid index
		/// for GetModelBasePoint.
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
		"3DUnit_s",
		"3DUnit_m",
		"3DUnit_l",
	};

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

	public GameObject GetModelBasePoint(UnitData.SIZE size)
	{
		if (!m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return null;
		}

		// The size is converted first. A size outside the three known cases is logged and falls
		// back to the Small base point.
		return GetModelBasePoint(ConvertUnitSizeToModelType(size));
	}

	//--------------------------------------------------------------------
	// life cycle
	//--------------------------------------------------------------------
	void Awake()
	{
		// 基点取得
		for (int i = 0; i < BasePointNameList.Length; i++)
		{
			// Slot i gets the child named BasePointNameList[i], so the name order must match the
			// enum order. The first false return stops the loop and leaves m_isCanInitialize
			// false, so later lookups return null.
			if (!Utility.FindChildNullCheck(transform, BasePointNameList[i], out m_modelBasePoint[i])) return;
		}

		m_isCanInitialize = true;
	}

	//--------------------------------------------------------------------
	// public static func
	//--------------------------------------------------------------------
	public static ModelType ConvertUnitSizeToModelType(UnitData.SIZE size)
	{
		switch (size)
		{
			case UnitData.SIZE.SMALL:	return ModelType.Small;
			case UnitData.SIZE.MIDDLE:	return ModelType.Middle;
			case UnitData.SIZE.LAEGE:	return ModelType.Laege;
			default:
				Console.LogError("Illegal value UnitData.SIZE", true);
				break;
		}

		// This line is reached only for a size outside the three cases, after the error is logged.
		return ModelType.Small;
	}
}
