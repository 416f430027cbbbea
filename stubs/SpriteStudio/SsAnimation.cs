// Stand-in for the SpriteStudio animation data (SsAnimation asset, parts, images, user data): plain data, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public enum SsAnimePlayDirection
{
	Forward,
	Reverse,
}

public enum SsPartType
{
	Normal,
	Root,
	Null,
}

// An animation asset. A blank one (as the engine stand-in loads it) has no parts, no images and
// ends at frame 0.
public class SsAnimation : ScriptableObject
{
	public int FPS = 30;
	public int EndFrame;
	public SsPartRes[] PartList = new SsPartRes[0];
	public SsImageFile[] ImageList = new SsImageFile[0];
}

public class SsImageFile
{
	public string path = string.Empty;
	public Texture2D texture;
	public int width;
	public int height;
	public Material[] materials = new Material[0];
}

public class SsRect
{
	public int Width;
	public int Height;
}

public class SsUserDataKeyValue
{
	public int Num;
}

public class SsUserDataKeyFrame
{
	public SsUserDataKeyValue Value;
}

// One part of an animation. The stand-in holds no key frames: a part stays at its origin,
// unrotated, at scale 1 and fully opaque on every frame.
public class SsPartRes
{
	public string Name = string.Empty;
	public int ParentId = -1;
	public SsPartType Type;
	public SsRect PicArea = new SsRect();
	public List<SsUserDataKeyFrame> UserKeys = new List<SsUserDataKeyFrame>();

	public bool HasParent
	{
		get { return ParentId >= 0; }
	}

	public bool IsRoot
	{
		get { return Type == SsPartType.Root; }
	}

	public float PosX(int frame)
	{
		return 0f;
	}

	public float PosY(int frame)
	{
		return 0f;
	}

	public float Angle(int frame)
	{
		return 0f;
	}

	public float ScaleX(int frame)
	{
		return 1f;
	}

	public float ScaleY(int frame)
	{
		return 1f;
	}

	public float Trans(int frame)
	{
		return 1f;
	}

	public void CalcUVs(int left, int top, int width, int height, bool flip, int offsetX, int offsetY)
	{
	}
}
