/*
 * Loads a sprite atlas description from a JSON TextAsset into a name-to-rectangle dictionary, plus
 * the texture size. Import reads every entry under "frames", strips a .jpg or .png suffix to form
 * the key, and stores the frame's x, y, w and h as the outer rectangle, then reads the size under
 * "meta". The other methods query the dictionary built by the last Import.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class GarbezaUISpriteParts {
	public Rect outer = new Rect();
	/// <summary>
	/// Import fills only outer; inner keeps its default empty Rect.
	/// </summary>
	public Rect inner = new Rect();
}

public class GarbezaUISpriteList {
	public int textureWidth = 0;
	public int textureHeight = 0;
	public Dictionary<string, GarbezaUISpriteParts> partsDic = null;

	/* ------------------------------------------------------------ */
	/* コンストラクタ
	 ------------------------------------------------------------ */
	public GarbezaUISpriteList() {
		this.partsDic = new Dictionary<string, GarbezaUISpriteParts>();
	}

	/* ------------------------------------------------------------ */
	/* テクスチャシートをインポートする
	 ------------------------------------------------------------ */
	public void Import(TextAsset atlasSheet, TextAsset appendSheet) {
		// Clearing first makes each import replace the old entries rather than merge with them.
		this.partsDic.Clear();

		/* アトラスシートの読込
		 ----------------------------------------------------- */
		IDictionary atlasSheetJson = (IDictionary)JsonReader.Deserialize(atlasSheet.text);

		/* frames
		 ----------------------------------------------------- */
		IDictionary framesDic = (IDictionary)atlasSheetJson["frames"];
		foreach(string filename in (IEnumerable)framesDic.Keys) {
			IDictionary frameDic = (IDictionary)framesDic[filename];

			GarbezaUISpriteParts partsData = new GarbezaUISpriteParts();
			// キー名
			string key = filename;
			System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(".jpg$|.png$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			// The match ignores case, so "icon.PNG" becomes "icon"; two files that differ only in
			// suffix give the same key, and Dictionary.Add then throws ArgumentException.
			key = reg.Replace(key, string.Empty);
			// 外枠
			IDictionary frameFrame = (IDictionary)frameDic["frame"];
			// Each value is unboxed with (int), so it must deserialize as an int, or an
			// InvalidCastException is thrown.
			partsData.outer = new Rect
				(
					(int) frameFrame["x"],
					(int) frameFrame["y"],
					(int) frameFrame["w"],
					(int) frameFrame["h"]
				);
			// データの追加
			this.partsDic.Add(key, partsData);
		}

		/* texturepackerの情報
		 ----------------------------------------------------- */
		IDictionary texturePackerDic = (IDictionary)atlasSheetJson["meta"];

		// テクスチャサイズ
		IDictionary sizeDic = (IDictionary)texturePackerDic["size"];
		this.textureWidth = (int)sizeDic["w"];
		this.textureHeight = (int)sizeDic["h"];
	}

	/* ------------------------------------------------------------ */
	/* パーツリストの中に含まれているか
	 ------------------------------------------------------------ */
	public bool IsSpriteParts(string name) {
		return this.partsDic.ContainsKey(name);
	}

	/* ------------------------------------------------------------ */
	/* パーツを取得する
	 ------------------------------------------------------------ */
	public bool GetSpriteParts(string name, out GarbezaUISpriteParts parts) {
		// parts is null when the name is missing.
		bool ret = this.partsDic.TryGetValue(name, out parts);
		return ret;
	}

	/* ------------------------------------------------------------ */
	/* パーツリストの取得
	 ------------------------------------------------------------ */
	public string[] GetSpriteList() {
		List<string> keyList = new List<string>();

		// The order is the dictionary's enumeration order, which need not match the JSON.
		foreach(KeyValuePair<string,GarbezaUISpriteParts> item in this.partsDic) {
			keyList.Add(item.Key);
		}

		return keyList.ToArray();
	}
}
