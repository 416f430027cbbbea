using UnityEngine;

/// <summary>
/// PvPBpBaseのギルド特効処理
/// </summary>
public class PvPBpGuildUI : PvPBpBaseUI
{
	/// <summary>
	/// Text for the guild contribution points. It is looked up in Awake only.
	/// </summary>
	private GarbezaUIText						m_contributionPoint;
	
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake() {
		base.Awake();

		// Relies on base.Awake having found m_openClose. If that lookup failed, this line throws.
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>( m_openClose.gameObject, "ContributionPointAll/Text", out m_contributionPoint ) ) { return; }
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update() {
	}

	/// <summary>
	/// BP演出のパラメータをセット
	/// </summary>
	/// <param name="myRankData">開始時に自分ランクデータ</param>
	/// <param name="judge">バトルの勝敗</param>
	/// <param name="isRematchEnabled">リマッチ可能か</param>
	public override void SetBpAnimInitParameter( PvP.BattleRankData myRankData, PvP.BattleRankData resultRankData, BattleJudge judge, bool isRematchEnabled ) {
	}
}
