/*
 * Moves this object so that its child named by CenterPointName lands on the parent's origin.
 * AdjustmentCenterPosition does nothing while that child was not found.
 */
using UnityEngine;

/**
 * WeaponModelの座標調整の為のクラス
 * Weapon_XXX直下にアタッチ
 */
public class WeaponModelPositionAdjustment : MonoBehaviour 
{
	//--------------------------------------------------------------------
	// defines
	//--------------------------------------------------------------------
	/// <summary>
	/// 基準となる子オブジェクトの名前
	/// </summary>
	private const string CenterPointName = "wep_cen";


	//--------------------------------------------------------------------
	// member
	//--------------------------------------------------------------------
	/// <summary>
	/// 中央位置取得用オブジェクト
	/// </summary>
	private GameObject m_goCenterPoint = null;

	//--------------------------------------------------------------------
	// public func
	//--------------------------------------------------------------------
	public void AdjustmentCenterPosition()
	{
		if (m_goCenterPoint == null) return;

		// 座標調整
		Vector3 pos = Vector3.zero;
		Matrix4x4 mat4x4 = Matrix4x4.identity;
		mat4x4.SetTRS(Vector3.zero, transform.localRotation, transform.localScale);
		// The child's local offset is negated and passed through this object's own rotation and
		// scale, with zero translation, to get the parent-space shift that cancels it. For
		// example, a child at (0,1,0) with scale 2 and no rotation gives (0,-2,0).
		pos = mat4x4.MultiplyPoint(-m_goCenterPoint.transform.localPosition);

		transform.localPosition = pos;
	}

	//--------------------------------------------------------------------
	// life cycle
	//--------------------------------------------------------------------
	void Awake()
	{
		Utility.FindChildNullCheckThrough(transform, CenterPointName, out m_goCenterPoint);
	}
}
