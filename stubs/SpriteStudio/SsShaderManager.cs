// Stand-in for the SpriteStudio shader table: blend settings map to a shader type and a shader by name; nothing is drawn.
using UnityEngine;

public enum SsColorBlendOperation
{
	Non,
	Mix,
	Mul,
}

public enum SsAlphaBlendOperation
{
	Non,
	Mix,
	Mul,
}

public enum SsMaterialColorBlendOperation
{
	Non,
	Mix,
	Mul,
}

// The three blend settings packed into one value.
public enum SsShaderType
{
}

public static class SsShaderManager
{
	public static SsShaderType EnumToType(SsColorBlendOperation color, SsAlphaBlendOperation alpha, SsMaterialColorBlendOperation materialColor)
	{
		return (SsShaderType)((int)color | ((int)alpha << 4) | ((int)materialColor << 8));
	}

	public static Shader Get(SsShaderType type, bool forCollider)
	{
		int value = (int)type;
		return Shader.Find("Ss/" + (SsColorBlendOperation)(value & 15) + "Color" + (SsAlphaBlendOperation)((value >> 4) & 15) + "Alpha" + (SsMaterialColorBlendOperation)(value >> 8) + "MatCol");
	}
}
