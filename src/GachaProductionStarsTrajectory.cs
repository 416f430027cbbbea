/*
 * Builds the star trail part of the gacha effect like the gear part, but every entry plays the one
 * animation in SsaFilePath. Entries differ only in delay, Z rotation, loop pause and speed. Create
 * attaches the component to a new prefab instance, Initialize builds stopped players, and Update
 * drives the base timeline.
 */
using UnityEngine;

public class GachaProductionStarsTrajectory : GachaProductionBase
{
	private const string SsaFilePath = "2D/SSAnim/AnimData/gcy_lp_04_anime_1_ssa";	// Save/Load時へのEnumの文字列確保
	
	[System.Serializable]
	private class StarData
	{
		public float	m_delayTime;
		public float	m_rotateAngle;
		public float	m_loopWaitTime;
		public float	m_speed = 1.0f;
	}
	
	[SerializeField]
	private StarData[]	m_stars;
	
	void Update()
	{
		AnimationUpdate();
	}
	
	public static GachaProductionStarsTrajectory Create(GameObject parent, string objName="GachaProductionStarsTrajectory")
	{
		GameObject go = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/GachaResult/GachaProductionStarsTrajectory");
		if (go == null)
		{
			Console.LogError("Miss GachaProductionStarsTrajectory Create", true);
			return null;
		}
		GachaProductionStarsTrajectory cmp = Utility.SetComponent<GachaProductionStarsTrajectory>(go);
		return cmp;
	}
	
	public void Initialize()
	{
		// Children and the array are cleared before Stop so Stop does not reach players just
		// destroyed.
		NGUITools.DestroyChildren(this.transform);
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
			data.m_player      = GarbezaSsSpritePlayer.Create(SsaFilePath, this.gameObject);
			data.m_player.transform.localEulerAngles = new Vector3(0.0f, 0.0f, m_stars[i].m_rotateAngle);
			data.m_player.SetSpeed(m_stars[i].m_speed);
			// Left stopped until Play starts it after its delay.
			data.m_player.Stop();
		}
	}
}
