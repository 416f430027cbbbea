using UnityEngine;

/// <summary>
/// Shakes the object it is on (a camera) around the position it had when the shake began.
/// Shake starts at an intensity that falls by the attenuation each second; FixedShake keeps the
/// intensity for a given time. When the shake ends the object is put back, and with isAutoDelete
/// this component removes itself.
/// </summary>
public class ShakeGameObject : MonoBehaviour
{
	/// <summary>
	/// All: along every axis. Random: in the view plane (x and y). VHRandom: along x or y only,
	/// one of them at a time.
	/// </summary>
	public enum ShakeType
	{
		All = 0,
		Random,
		VHRandom,
	}

	private ShakeType m_type;
	private float m_intensity;
	private float m_attenuation;
	private float m_timeLeft;
	private bool m_isFixed;
	private bool m_isAutoDelete;
	private bool m_isShaking;
	private Vector3 m_basePosition;

	public void Shake(ShakeType type, float intensity, float attenuation, bool isAutoDelete)
	{
		Begin(type, intensity, isAutoDelete);
		m_attenuation = attenuation;
		m_isFixed = false;
	}

	public void FixedShake(ShakeType type, float intensity, float time, bool isAutoDelete)
	{
		Begin(type, intensity, isAutoDelete);
		m_timeLeft = time;
		m_isFixed = true;
	}

	/// <summary>
	/// Stops at once and puts the object back where the shake began.
	/// </summary>
	public void Delete()
	{
		if (m_isShaking)
		{
			transform.localPosition = m_basePosition;
		}
		m_isShaking = false;
	}

	private void Begin(ShakeType type, float intensity, bool isAutoDelete)
	{
		if (!m_isShaking)
		{
			m_basePosition = transform.localPosition;
		}
		m_type = type;
		m_intensity = intensity;
		m_isAutoDelete = isAutoDelete;
		m_isShaking = true;
	}

	void LateUpdate()
	{
		if (!m_isShaking)
		{
			return;
		}
		float deltaTime = Time.deltaTime;
		if (m_isFixed)
		{
			m_timeLeft -= deltaTime;
			if (m_timeLeft <= 0.0f)
			{
				Finish();
				return;
			}
		}
		else
		{
			m_intensity -= m_attenuation * deltaTime;
			if (m_intensity <= 0.0f)
			{
				Finish();
				return;
			}
		}
		transform.localPosition = m_basePosition + GetOffset() * m_intensity;
	}

	private Vector3 GetOffset()
	{
		switch (m_type)
		{
			case ShakeType.Random:
				return new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f);
			case ShakeType.VHRandom:
				if (UnityEngine.Random.Range(0, 2) == 0)
				{
					return new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f, 0.0f);
				}
				return new Vector3(0.0f, UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f);
			default:
				return new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f));
		}
	}

	private void Finish()
	{
		Delete();
		if (m_isAutoDelete)
		{
			Destroy(this);
		}
	}
}
