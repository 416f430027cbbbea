/*
 * Builds the gear part of the gacha effect on the shared base timeline. Create instantiates the
 * prefab under a parent and attaches this component. Initialize turns the Inspector gear list into
 * stopped players and must run before Play. Update advances the timeline each frame.
 */
using UnityEngine;

public class GachaProductionGearsTrajectory : GachaProductionBase
{
	// Save/Load時へのEnumの文字列確保
	private static readonly string[] SsaFilePathArray =
	{
		"2D/SSAnim/AnimData/gcy_lp_14_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_15_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_16_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_17_anime_1_ssa",
	};

	/// <summary>
	/// Values index SsaFilePathArray, so their order must match the paths. NumOfGearType equals the
	/// path count and has no path of its own.
	/// </summary>
	private enum SsaType
	{
		Gear1 = 0,
		Gear2,
		Gear3,
		Gear4,
		
		NumOfGearType	// 歯車の種類
	}
	
	[System.Serializable]
	private class GearData
	{
		public SsaType	m_type;
		public float	m_delayTime;
		public float	m_rotateAngle;
		public float	m_loopWaitTime;
		public float	m_speed = 1.0f;
	}
	
	[SerializeField]
	private GearData[]	m_gears;

	void Update()
	{
		AnimationUpdate();
	}
	
	public static GachaProductionGearsTrajectory Create(GameObject parent, string objName="GachaProductionGearsTrajectory")
	{
		GameObject go = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/GachaResult/GachaProductionGearsTrajectory");
		if (go == null)
		{
			Console.LogError("Miss GachaProductionGearsTrajectory Create", true);
			return null;
		}
		GachaProductionGearsTrajectory cmp = Utility.SetComponent<GachaProductionGearsTrajectory>(go);
		return cmp;
	}
	
	public void Initialize()
	{
		// Earlier players are children of this object, so they are destroyed and m_animations is
		// cleared before Stop. Stop then has no old players to reach.
		NGUITools.DestroyChildren(this.transform);
		m_animations = null;
		Stop();
		if (m_gears == null)
		{
			Console.LogError("Not Setting Gears Data", true);
			return;
		}
		int num = m_gears.Length;
		m_animations = new AnimData[num];
		for (int i = 0; i < num; ++i)
		{
			AnimData data = new AnimData();
			m_animations[i]    = data;
			data.m_delayTime   = m_gears[i].m_delayTime;
			data.m_loopWaitTime = m_gears[i].m_loopWaitTime;
			data.m_player      = GarbezaSsSpritePlayer.Create(SsaFilePathArray[(int)m_gears[i].m_type], this.gameObject);
			// Rotates the player about Z by the entry's angle in degrees.
			data.m_player.transform.localEulerAngles = new Vector3(0.0f, 0.0f, m_gears[i].m_rotateAngle);
			data.m_player.SetSpeed(m_gears[i].m_speed);
			data.m_player.Stop();
		}
	}
}
