using UnityEngine;

/// <summary>
/// Device quality. The game runs as its Android build, whose bundles use ETC textures.
/// </summary>
public static class QualityManager
{
	public enum TextureCompression
	{
		ETC,
		PVRTC,
		ATC,
		DXT,
	}

	public static TextureCompression GetTextureCompression()
	{
		return TextureCompression.ETC;
	}

	public static void UnloadUnusedAssets()
	{
		Resources.UnloadUnusedAssets();
	}
}
