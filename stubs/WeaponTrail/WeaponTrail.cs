// Stand-in for the weapon-trail effect: draws nothing; keeps which weapon it follows and whether it is on, and fades out over game time.
using System.Collections.Generic;
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
	private static readonly List<WeaponTrail> s_trails = new List<WeaponTrail>();

	private Transform m_weapon;
	private int m_maxFrame;
	private Material m_material;
	private bool m_isActive;
	private float m_fadeTimeLeft;

	// The trail that follows a weapon under owner (the owner itself included), or null.
	public static WeaponTrail GetWeaponTrail(Transform owner)
	{
		foreach (WeaponTrail trail in s_trails)
		{
			if (trail == null || trail.m_weapon == null)
			{
				continue;
			}
			for (Transform t = trail.m_weapon; t != null; t = t.parent)
			{
				if (t == owner)
				{
					return trail;
				}
			}
		}
		return null;
	}

	// Follows weapon, keeping maxFrame frames of trail; false when there is no weapon.
	public bool Initialize(Transform weapon, int maxFrame, Material material)
	{
		if (weapon == null)
		{
			return false;
		}
		m_weapon = weapon;
		m_maxFrame = maxFrame;
		m_material = material;
		if (!s_trails.Contains(this))
		{
			s_trails.Add(this);
		}
		return true;
	}

	public void Activate()
	{
		m_isActive = true;
		m_fadeTimeLeft = 0f;
	}

	public void Deactivate()
	{
		m_isActive = false;
		m_fadeTimeLeft = 0f;
	}

	// Stays active while fading out over time seconds of game time, then turns off.
	public void StopSmoothly(float time)
	{
		if (m_isActive)
		{
			m_fadeTimeLeft = time;
		}
	}

	public bool IsActive()
	{
		return m_isActive;
	}

	void Update()
	{
		if (m_fadeTimeLeft > 0f)
		{
			m_fadeTimeLeft -= Time.deltaTime;
			if (m_fadeTimeLeft <= 0f)
			{
				Deactivate();
			}
		}
	}

	void OnDestroy()
	{
		s_trails.Remove(this);
	}
}
