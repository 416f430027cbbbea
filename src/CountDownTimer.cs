/*
 * Counts down whole seconds from a start value, passing the new remaining count to OneSecCallback
 * each time it drops, until StopCount sets the -1 stopped marker.
 */
using System;
using UnityEngine;

public class CountDownTimer : MonoBehaviour 
{
	public int CountSec { get; set; }
	public Action<int> OneSecCallback { get; set; }

	private DateTime m_startTime;
	private int m_targetTimeCnt = -1;

	void Update () 
	{
		if (m_targetTimeCnt == -1) 
		{
			return;		
		}

		TimeSpan span = DateTime.Now - m_startTime;

		// Elapsed seconds are rounded to the nearest whole number. Example: starting at 10, 0.6 s
		// gives 9 and a callback.
		int secCnt = m_targetTimeCnt - Convert.ToInt32(span.TotalSeconds);

		if(CountSec - secCnt >= 1)
		{
			CountSec = secCnt;
			OneSecCallback(CountSec);	
		}
	}

	public void StartSecCountDown(int startSecCount,Action<int> callback)
	{
		m_startTime = DateTime.Now;
		m_targetTimeCnt = startSecCount;
		CountSec = startSecCount;
		OneSecCallback = callback;
	}

	public void StopCount()
	{
		m_targetTimeCnt = -1;
	}
}
