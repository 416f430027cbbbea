using UnityEngine;


/// <summary>
/// 時間測定
/// </summary>
public class SsTimer
{
    // 測定開始時の時間
    static float _startTime;

    /// <summary>
    /// 測定開始
    /// </summary>
	public static void StartTimer() {
        // _startTime is static and shared, so starting a new timing overwrites the start of any
        // timing still in progress.
        _startTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// 測定終了
    /// </summary>
    /// <param name="label"></param>
	public static void EndTimer(string label) {

        // realtimeSinceStartup is in seconds, so times 1000 gives ms; 0.0125 s logs "12.5000msec".
        float elapsedTime = (Time.realtimeSinceStartup - _startTime) * 1000;
        Debug.Log(label+": "+ elapsedTime.ToString("F4")+"msec");
    }

	
	/// <summary>
	/// タイマー開始からの経過時間を返す
	/// </summary>
	/// <returns>経過時間(ms)</returns>
	public static float ElapsedTime() {
		
		float elapsedTime = (Time.realtimeSinceStartup - _startTime) * 1000;

        return elapsedTime;
	}
}
