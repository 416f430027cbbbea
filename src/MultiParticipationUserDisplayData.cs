using UnityEngine;

/// <summary>
/// マルチ参加者リスト表示データクラス
/// </summary>
public class MultiParticipationUserDisplayData
{
	/// <summary>ユーザー名</summary>
	public UILabel UserName = null;
	/// <summary>ユーザーのレベル</summary>
	public UILabel UserLevel = null;
	/// <summary>ユーザーのイイネ回数</summary>
	public UILabel UserNiceCount = null;
	/// <summary>ユーザーのランク</summary>
	public ClassRankIconUI RankIcon = null;

	/// <summary>ユーザーが選択中のキャラのグレード</summary>
	public UILabel CharaGrade = null;
	/// <summary>ユーザーが選択中のキャラのグレードが既にマックスかのアイコン</summary>
	public UISprite GradeMaxIcon = null;
	/// <summary>ユーザーが選択中のキャラのレベル</summary>
	public UILabel CharaLevel = null;
	/// <summary>ユーザーが選択中のキャラの名前</summary>
	public UILabel CharaName = null;
	/// <summary>クエスト名</summary>
	public UILabel QuestTitle = null;
	/// <summary>クエストの場所</summary>
	public UILabel StageName = null;
	/// <summary>難易度</summary>
	public UILabel Difficulty = null;
	/// <summary>クエストの時代</summary>
	public UILabel AgeName = null;
	/// <summary>時代名アイコン</summary>
	public UISprite AgeIcon = null;

	/// <summary>クエストの背景</summary>
	public UITexture Landscape = null;
}
