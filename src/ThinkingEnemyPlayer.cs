/// <summary>
/// 思考回路(ランダム)
/// </summary>
public class ThinkingEnemyPlayer : ThinkingBase<MultiBattleBaseController> {
	/// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="a_manager">キャラクター操作用マネージャー</param>
    public ThinkingEnemyPlayer(MultiBattleCharacterManager a_manager)
    {
        // Clear is called first. Five Add calls then each pass a pair of the manager's members, a
        // Select method and its matching action, in the fixed order below.
        Clear();
        // 作業リスト
        Add(a_manager.SelectSummonCrisis, a_manager.SummonCrisisTargetCharacter);
        Add(a_manager.SelectReviveCharacter, a_manager.ReviveTargetCharacter);
        Add(a_manager.SelectSummonCrunch, a_manager.SummonCrunchTargetCharacter);
        Add(a_manager.SelectStrayHeartForBuild, a_manager.AppointmentBuildHeartMachine);
        Add(a_manager.SelectSummonNormal, a_manager.SummonNormalTargetCharacter);
    }
};
