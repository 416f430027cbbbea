/*
 * Adjusts Unity's global shader LOD limit to pick lower- or higher-quality subshaders. Init lifts
 * Shader.globalMaximumLOD to int.MaxValue and records that as the value Clear restores.
 * ChangeLevel then sets the limit just above a fixed threshold for Low or High, or back to
 * unlimited.
 */
using System;
using UnityEngine;

public class ShaderDepending {

	public enum Level
	{
		Low    = 0,
		High   = 1,
		Default = 2,
	}


	//=========================================================================
	// プロパティ
	//=========================================================================

    // 既定値保持用
    private int globalMaximumLOD;

	// 想定値
	readonly int LowLevelShaderLOD		 = 1000;
	readonly int HighLevelShaderLOD		 = 2000;
    readonly int InfinityShaderLOD       = int.MaxValue;


	//=========================================================================
	// 初期化
	//=========================================================================
	public void Init()
	{
		globalMaximumLOD	  = Shader.globalMaximumLOD;
		// Both branches leave the stored value at int.MaxValue, so after Init, Clear restores the
		// unlimited setting.
		if (globalMaximumLOD != InfinityShaderLOD)
		{
            Shader.globalMaximumLOD = InfinityShaderLOD;
            globalMaximumLOD = InfinityShaderLOD;
		}
        Console.Log("default Shader.globalMaximumLOD = " + globalMaximumLOD);
	}

	public void Clear()
	{
		Shader.globalMaximumLOD = globalMaximumLOD;
        Console.Log("OnDisable(): default Shader.globalMaximumLOD = " + Shader.globalMaximumLOD);
	}


	//=========================================================================
	// 処理レベル切り替え
	//=========================================================================
	public void ChangeLevel(Level level)
	{
		switch (level)
		{
			// Low gives a limit of 1001 and High gives 2001. Default and any other value give
			// int.MaxValue.
			case Level.Low :  Shader.globalMaximumLOD = LowLevelShaderLOD + 1; break;
			case Level.High:  Shader.globalMaximumLOD = HighLevelShaderLOD + 1; break;
			default       :  Shader.globalMaximumLOD  = InfinityShaderLOD;  break;
		}
		Console.Log(Shader.globalMaximumLOD);
	}
}
