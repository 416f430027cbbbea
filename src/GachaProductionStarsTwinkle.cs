/*
 * Builds the twinkling star part of the gacha effect. Each Inspector entry picks one of three
 * animations through SsaType and is placed at a local 2D position rather than rotated. Create
 * instantiates the prefab and attaches this component, Initialize replaces earlier players with
 * stopped ones, and Update advances the base timeline.
 */
using UnityEngine;

public class GachaProductionStarsTwinkle : GachaProductionBase
{
	// Save/Load時へのEnumの文字列確保
	private static readonly string[] SsaFilePathArray =
	{
		"2D/SSAnim/AnimData/gcy_lp_05_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_06_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_07_anime_1_ssa",
	};
	
	/// <summary>
	/// Values index SsaFilePathArray. NumOfType equals the path count and has no path of its own.
	/// </summary>
	private enum SsaType
	{
		Star1 = 0,
		Star2,
		Star3,
		
		NumOfType
	}
	
	[System.Serializable]
	private class StarData
	{
		public SsaType	m_type;
		public float	m_delayTime;
		public float	m_loopWaitTime;
		/// <summary>
		/// Local X and Y offset of the player; the cast to Vector3 sets Z to zero.
		/// </summary>
		public Vector2	m_pos = Vector2.zero;
		public float	m_speed = 1.0f;
	}
	
	[SerializeField]
	private StarData[]	m_stars;
	
	void Update()
	{
		AnimationUpdate();
	}
	
	public static GachaProductionStarsTwinkle Create(GameObject parent, string objName="GachaProductionStarsTwinkle")
	{
		GameObject go = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/GachaResult/GachaProductionStarsTwinkle");
		if (go == null)
		{
			Console.LogError("Miss GachaProductionStarsTwinkle Create", true);
			return null;
		}
		GachaProductionStarsTwinkle cmp = Utility.SetComponent<GachaProductionStarsTwinkle>(go);
		return cmp;
	}
	
	public void Initialize()
	{
		NGUITools.DestroyChildren(this.transform);
		// Cleared before Stop so Stop does not reach the players just destroyed with the children.
		m_animations = null;
		Stop();
		if (m_stars == null)
		{
			Console.LogError("Not Setting Stars Data", true);
			return;
		}
		int num = m_stars.Length;
		m_animations = new AnimData[num];
		for (int i = 0; i < num; ++i)
		{
			AnimData data = new AnimData();
			m_animations[i]    = data;
			data.m_delayTime   = m_stars[i].m_delayTime;
			data.m_loopWaitTime = m_stars[i].m_loopWaitTime;
			data.m_player      = GarbezaSsSpritePlayer.Create(SsaFilePathArray[(int)m_stars[i].m_type], this.gameObject);
			data.m_player.transform.localPosition = (Vector3)m_stars[i].m_pos;
			data.m_player.SetSpeed(m_stars[i].m_speed);
			data.m_player.Stop();
		}
	}
}
