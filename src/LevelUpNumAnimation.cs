using System;
using UnityEngine;

/// <summary>
/// Counts an experience gauge up over game time, from the old level's fill to the final fill,
/// level by level. The caller fills the fields, calls Play, then PrmUpdate each frame (or
/// PrmSkipUpdate to jump to the end) and reads the values back.
/// </summary>
public class LevelUpNumAnimation
{
	/// <summary>
	/// Gauge bands filled per second.
	/// </summary>
	public const float BandsPerSecond = 1.0f;

	private bool m_isPlaying = false;

	/// <summary>レベル (現在・開始・到達・上限)</summary>
	public int NowLevel { get; set; }
	public int OldLevel { get; set; }
	public int MaxLevel { get; set; }
	public int CapMaxLevel { get; set; }

	/// <summary>
	/// Thresholds from the old level's band on: the band of level OldLevel + k is [k] to [k + 1].
	/// </summary>
	public int[] TargetExpList { get; set; }

	/// <summary>現在のゲージ (0..1)</summary>
	public float NowExpPrm { get; set; }

	/// <summary>最終レベルでのゲージ (0..1)</summary>
	public float EndExpPrm { get; set; }

	/// <summary>最終経験値</summary>
	public int LastExp { get; set; }

	/// <summary>レベルが上がるたびに呼ばれる</summary>
	public Action<LevelUpNumAnimation> LevelUpCallback { get; set; }

	/// <summary>ゲージが最後まで来たら呼ばれる</summary>
	public Action<LevelUpNumAnimation> FinishCallback { get; set; }

	/// <summary>現在の経験値</summary>
	public int NowExp
	{
		get
		{
			int from = GetThreshold(NowLevel - OldLevel);
			int to = GetThreshold(NowLevel - OldLevel + 1);
			return from + (int)((to - from) * NowExpPrm);
		}
	}

	/// <summary>現在のレベルの次の閾値</summary>
	public int NextExp
	{
		get { return GetThreshold(NowLevel - OldLevel + 1); }
	}

	public void Play()
	{
		m_isPlaying = true;
	}

	public bool IsPlaying()
	{
		return m_isPlaying;
	}

	/// <summary>
	/// One frame of the count: fills the gauge by game time, raises the level when it is full, and
	/// ends at the final fill (or at the level cap).
	/// </summary>
	public void PrmUpdate()
	{
		if (!m_isPlaying)
		{
			return;
		}

		TimeManager timeManager = Toolbox.Get<TimeManager>();
		float dt = (timeManager != null) ? timeManager.Dt() : Time.deltaTime;
		NowExpPrm += dt * BandsPerSecond;

		while (NowLevel < MaxLevel && NowLevel < CapMaxLevel && NowExpPrm >= 1.0f)
		{
			NowExpPrm -= 1.0f;
			NowLevel++;
			if (LevelUpCallback != null)
			{
				LevelUpCallback(this);
			}
		}

		if (NowLevel >= CapMaxLevel || (NowLevel >= MaxLevel && NowExpPrm >= EndExpPrm))
		{
			Finish();
		}
	}

	/// <summary>
	/// Jumps to the end: final level and fill. The level-up callbacks are not called (the caller
	/// shows the level-up itself); the finish callback is, once.
	/// </summary>
	public void PrmSkipUpdate()
	{
		if (!m_isPlaying)
		{
			return;
		}

		if (NowLevel < MaxLevel)
		{
			NowLevel = MaxLevel;
		}
		Finish();
	}

	private void Finish()
	{
		NowExpPrm = EndExpPrm;
		m_isPlaying = false;
		if (FinishCallback != null)
		{
			FinishCallback(this);
		}
	}

	private int GetThreshold(int index)
	{
		if (TargetExpList == null || TargetExpList.Length == 0)
		{
			return 0;
		}
		return TargetExpList[Mathf.Clamp(index, 0, TargetExpList.Length - 1)];
	}
}
