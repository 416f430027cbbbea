/*
 * Keeps a running frame-rate estimate and formats it into colored debug text, together with the
 * target frame rate, a ROM mode caption and a four-step dot marker that advances every frame.
 */
using UnityEngine;

public class DebugFpsInfo : MonoBehaviour
{
	private const int Avarage = 4;
	private static readonly string[] FrameMark = new string[] { ".   ", " .  ", "  . ", "   ." };
	/// <summary>
	/// ROMモードの文字
	/// </summary>
	private const string RomMode = "[FF8000]*** Trunk ROM ***[FFFFFF]\n";
	
	/// <summary>FPS平均値</summary>
	private float m_fps = 0.0f;
	private int m_counter = 0;
	private float[] m_frames = new float[Avarage];
	private string m_romMode = "";

	
	public DebugFpsInfo(){}

    private void Awake()
    {
    	m_romMode = RomMode;
    }

	private void Update()
	{
		// The average is taken before the new sample is stored, so m_fps reflects the four
		// preceding frames. Samples of 60, 60, 30 and 30 give 45, and in the first frames the
		// unfilled zero slots pull the value down.
		m_fps = 0.0f;
		for(int i = 0; i < Avarage; i++)
		{
			m_fps += m_frames[i];
		}
		m_fps /= Avarage;
		m_frames[m_counter % Avarage] = 1.0f / Time.deltaTime;
		m_counter++;
    }

    /// <summary>
    /// FPS取得.
    /// </summary>
    /// <returns></returns>
    public float GetFPS()
	{
		return m_fps;
	}

    /// <summary>
    /// FPSの文字情報を返す.
    /// </summary>
    /// <returns></returns>
    public string GetString()
	{
		return m_romMode
        	+ "\n"
        	+ "[FFFF00]FrameRate[FFFFFF] : "
        	+ Application.targetFrameRate.ToString()
        	+ "\nFPS : "
        	+ m_fps.ToString("f0")
        	+ " "
        	+ FrameMark[m_counter % FrameMark.Length]
        	+"\n";
	}
	
	/// <summary>
	/// ROMの文字列をセットする
	/// </summary>
	public void SetRomModeString(string val)
	{
		m_romMode = val;
	}
}
