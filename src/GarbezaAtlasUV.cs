/*
 * Loads an atlas description from a Unity Resources text asset and uses its sprite rectangles to
 * change the UV of a named part inside an SsSprite. Each instance owns one atlas object from Init,
 * so ChangeSsSpritePartsUV only finds rectangles after SetAtlasData has parsed text.
 */
using UnityEngine;


public class GarbezaAtlasUV
{
	//-----------------------------------------
	// アトラス情報保存用
	//-----------------------------------------
	private GarbezaTexturePackerAtlas m_atlasData;

	//-----------------------------------------
	// コンストラクタ
	//-----------------------------------------
	public GarbezaAtlasUV()
	{
		Init();
	}
	public GarbezaAtlasUV(string atlasPath)
	{
		Init();
		// The bool result is discarded, so a missing asset goes unreported by this constructor.
		SetAtlasData(atlasPath);
	}

	//-----------------------------------------
	// プロパティ
	//-----------------------------------------
	public string AtlasName
	{
		set{m_atlasData.m_atlasName = value;}
		get{return m_atlasData.m_atlasName;}
	}

	//-----------------------------------------
	// アトラス情報設定
	//-----------------------------------------
	public bool SetAtlasData(string atlasPath)
	{
		// テキストファイルの取得
		TextAsset textAsset = Resources.Load(atlasPath) as TextAsset;
		if(textAsset == null){return false;}

		// 読み込みとパースを行う
		m_atlasData.Parse(textAsset.text);
		// Set after Parse, so AtlasName afterwards returns the resource path.
		AtlasName = atlasPath;

		return true;
	}
	
	//-----------------------------------------
	// UV変更
	//-----------------------------------------
	public bool ChangeSsSpritePartsUV(SsSprite sprite, string partsName, string spriteName)
	{
		if(sprite == null){return false;}
		// SsSpriteからパーツを取得する
		SsPart part = sprite.GetPart(partsName);
		if(part == null){return false;}
		int[] spriteRect = m_atlasData.GetSpriteRect(spriteName);
		// A null here means the atlas gave no rectangle for spriteName, so the part is left
		// unchanged.
		if(spriteRect == null){return false;}
		// UVを変更
		SpriteStudioAnimUtility.SetSSUVRect(part, spriteRect[0], spriteRect[1], spriteRect[2], spriteRect[3], true);
		return true;
	}
	
	//-----------------------------------------
	// アトラス情報の出力
	//-----------------------------------------
	public void Dump()
	{
	}

	//-----------------------------------------
	// 初期化
	//-----------------------------------------
	private void Init()
	{
		// Both constructors call this, so AtlasName and the other methods can use m_atlasData
		// without a null check.
		m_atlasData = new GarbezaTexturePackerAtlas();
	}
}
