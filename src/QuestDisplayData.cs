using UnityEngine;
using System;

/// <summary>
/// クエスト表示データクラス
/// </summary>
public class QuestDisplayData
{
	/// <summary>クエスト種別</summary>
	public QuestType Type;

	/// <summary>メニューボタン親オブジェクト</summary>
	public GameObject MenuAll = null;
	/// <summary>メニューボタン</summary>
	public GarbezaUIButton MenuBtn = null;
	/// <summary>メニューボタンコライダー</summary>
	public BoxCollider MenuCollider = null;
	/// <summary>クエスト名</summary>
	public UILabel Title = null;
	/// <summary>クエストスタミナ表記</summary>
	public UILabel Stamina = null;
	/// <summary>クエスト詳細表記</summary>
	public UILabel Detailed = null;
	/// <summary>クエスト新規クリア状態</summary>
	public UISprite NewClearSp = null;
	/// <summary>アイテムリスト</summary>
	public UITexture[] ItemList = null;
}
