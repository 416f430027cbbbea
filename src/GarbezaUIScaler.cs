/*
 * Rescales this object's local position and scale by a resolution ratio from GarbezaUIResolution,
 * using the X-based or Y-based ratio according to ScaleType. The Start coroutine waits until the
 * static Stable has been called and the screen is no taller than it is wide, then scales once if
 * auto scaling is on. Position keeps its Z, and the size flags choose whether the X/Y axes, the Z
 * axis or both axes of the scale are set.
 */
using System;
using System.Collections;
using UnityEngine;

[SerializeField]
class GarbezaUIScaler : MonoBehaviour {
	public enum ScaleType {
		ResolutionRateX,
		ResolutionRateY,
	}

	[SerializeField]
	private ScaleType m_scaleType = default(ScaleType);
	[SerializeField]
	private bool m_isSizeScaleZ = false;
	[SerializeField]
	private bool m_isAutoScaling = true;
	[SerializeField]
	private bool m_isTranslationScale = true;
	[SerializeField]
	private bool m_isSizeScaleXY = true;

	/// <summary>
	/// Static, so one Stable call releases every waiting scaler.
	/// </summary>
	private static bool m_isStable = false;

	/* ------------------------------------------------------------ */
	/* パブリックアクセサ
	 ------------------------------------------------------------ */
	public ScaleType Type {
		get { return this.m_scaleType; }
		set { this.m_scaleType = value; }
	}

	public bool IsAutoScaling {
		get { return this.m_isAutoScaling; }
		set { this.m_isAutoScaling = value; }
	}

	public bool IsTranslationScale {
		get { return this.m_isTranslationScale; }
		set { this.m_isTranslationScale = value; }
	}

	public bool IsSizeScaleXY {
		get { return this.m_isSizeScaleXY; }
		set { this.m_isSizeScaleXY = value; }
	}

	public bool IsSizeScaleZ {
		get { return this.m_isSizeScaleZ; }
		set { this.m_isSizeScaleZ = value; }
	}

	/* ------------------------------------------------------------ */
	/* 各コンポーネントが有効化された時に処理を開始する
	 ------------------------------------------------------------ */
	private IEnumerator Start() {

		while(m_isStable == false)
			yield return 0;

		// Waits while the screen is portrait; a square screen passes.
		while(Screen.width - Screen.height < 0)
			yield return 0;

		if(IsAutoScaling == true)
			Scaling();
	}

	/* ------------------------------------------------------------ */
	/* 安定化する
	 ------------------------------------------------------------ */
	public static void Stable() {
		m_isStable = true;
	}

	/* ------------------------------------------------------------ */
	/* スケーリング
	 ------------------------------------------------------------ */
	public void Scaling() {
		// Position is multiplied in place, so each call compounds the factor.
		if(IsTranslationScale == true) {
			Vector3 position = this.transform.localPosition;

			float z = position.z;

			switch(Type) {
				case ScaleType.ResolutionRateX		: position *= GarbezaUIResolution.ResolutionRateX;
														// The X ratio is divided by AspectRateX when that
														// exceeds 1: a ratio of 1.5 with an aspect of 1.2
														// gives 1.25.
														if(GarbezaUIResolution.AspectRateX > 1.0f) {
															position /= GarbezaUIResolution.AspectRateX;
														}
														break;

				case ScaleType.ResolutionRateY		: position *= GarbezaUIResolution.ResolutionRateY;
														break;
			}

			position.z = z;

			this.transform.localPosition = position;
		}

		if(IsSizeScaleXY == true || IsSizeScaleZ == true) {
			// Built from one, so it replaces the existing local scale instead of multiplying it.
			Vector3 scale = Vector3.one;

			switch(Type) {
				case ScaleType.ResolutionRateX		: scale *= GarbezaUIResolution.ResolutionRateX;
														if(GarbezaUIResolution.AspectRateX > 1.0f) {
															scale /= GarbezaUIResolution.AspectRateX;
														}
														break;

				case ScaleType.ResolutionRateY		: scale *= GarbezaUIResolution.ResolutionRateY;
														break;
			}

			// Axes that are not selected are reset to one.
			if(IsSizeScaleXY == false) {
				scale.x = 1.0f;
				scale.y = 1.0f;
			}

			if(IsSizeScaleZ == false) {
				scale.z = 1.0f;
			}

			this.transform.localScale = scale;
		}
	}
}
