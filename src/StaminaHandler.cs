using UnityEngine;

/// <summary>
/// Counts stamina recovery on the player's status: RecoverStaminaSec is the time to the next
/// point, RecoverPerSec the time per point after that, RecoverPerStamina the points each step gives.
/// </summary>
public class StaminaHandler : MonoBehaviour
{
	private UserStatusData m_status;
	private float m_remainSec;

	/// <summary>
	/// Time to the next recovery, as minutes:seconds.
	/// </summary>
	public string StaminaTimeText
	{
		get
		{
			int sec = Mathf.CeilToInt(Mathf.Max(0f, m_remainSec));
			return string.Format("{0:00}:{1:00}", sec / 60, sec % 60);
		}
	}

	/// <summary>
	/// Takes new values from the server and counts on from them.
	/// </summary>
	public void UpdateStamina(UserStatusData status)
	{
		m_status = status;
		if (status == null)
		{
			return;
		}

		// A negative time asks for the count to start again.
		m_remainSec = status.RecoverStaminaSec >= 0 ? status.RecoverStaminaSec : status.RecoverPerSec;
		status.IsRecoverCounted = true;
	}

	private void Update()
	{
		if (m_status == null || m_status.NowStamina >= m_status.MaxStamina)
		{
			return;
		}

		m_remainSec -= Time.deltaTime;
		if (m_remainSec > 0f)
		{
			m_status.RecoverStaminaSec = Mathf.CeilToInt(m_remainSec);
			return;
		}

		m_status.NowStamina = Mathf.Min(m_status.MaxStamina, m_status.NowStamina + Mathf.Max(1, m_status.RecoverPerStamina));
		m_remainSec += Mathf.Max(1, m_status.RecoverPerSec);
		m_status.RecoverStaminaSec = Mathf.CeilToInt(m_remainSec);
	}
}
