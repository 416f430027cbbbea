/*
 * Runs a scripted battle tutorial on top of the single-player battle scene. OnCreate picks one of
 * four step sequences from Tutorial.progress and fills m_stepQueue with Step objects. Each Step
 * pairs an initializer with conditions that are polled every frame; the initializer shows a guide,
 * narrows input through OperationForcing, starts a timed wait or starts a story. UpdateBattle
 * calls UpdateStep before the base update, and UpdateStep moves to the next Step once any
 * condition of the current one holds. The To… helpers open a guided action and the End… helpers
 * hide the guide and end that action's forcing, so sequences wrap them around the condition that
 * marks the player's action as done.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneTutorialBattleBase : SceneSingleBattle {

    /// <summary>
    /// One tutorial stage: an initializer run once when the stage becomes current, plus a list of
    /// completion checks polled each frame until one passes.
    /// </summary>
    protected class Step {
        /// <summary>
        /// Shared signature for initializers and checks. Initializers in this class return true,
        /// and the value is ignored by UpdateStep.
        /// </summary>
        public delegate bool StepMethod();

        private StepMethod m_initialize;
        private List<StepMethod> m_meetsConditionsNext;

        /// <summary>
        /// The params array is copied into a list in the given order. With no conditions, Update
        /// never returns true, so that Step can only be the last one queued.
        /// </summary>
        public Step(StepMethod a_initialize, params StepMethod[] a_meetsConditionsNext) {
            m_initialize = a_initialize;
            m_meetsConditionsNext = new List<StepMethod>(a_meetsConditionsNext);
        }

        /// <summary>
        /// Runs the initializer once; UpdateStep calls it right after dequeuing.
        /// </summary>
        public bool Initialize() {
            return m_initialize();
        }

        /// <summary>
        /// Conditions are ORed and tried in order, stopping at the first true one. For example,
        /// with (IsCharacterMove, firstPointReach) the step ends either when the character starts
        /// moving or when it already stands on the point.
        /// </summary>
        public bool Update() {
            foreach (var isNext in m_meetsConditionsNext) {
                if (isNext()) {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Filled by one of the InitializeBattle methods during OnCreate. UpdateStep drains it from the
    /// front, one Step at a time.
    /// </summary>
    protected Queue<Step> m_stepQueue;

    /// <summary>
    /// The Step whose conditions are polled this frame. It is null until the first frame, and it
    /// keeps the last dequeued Step after the queue runs dry.
    /// </summary>
    Step m_nowStep;
    OperationForcing m_operationForcing;
    PlayerManager m_playerManager;
    EnemyManager m_enemyManager;
    /// <summary>
    /// Countdown in seconds, set by ToWait and reduced by IsFinishWait on each poll.
    /// </summary>
    float m_waitTime;
    private bool m_operationWaiting;

    /// <summary>
    /// Created lazily on first access. The InitializeBattle methods touch it while building the
    /// queue, so one instance serves every step of the battle.
    /// </summary>
    public override OperationForcing operationForcing {
        get {
            if (m_operationForcing == null) {
                m_operationForcing = new OperationForcing();
            }
            return m_operationForcing;
        }
    }

    /// <summary>
    /// Cached lookup of the scene's PlayerManager, fetched on first use. It feeds the player-state
    /// checks.
    /// </summary>
    PlayerManager playerManager {
        get {
            if (m_playerManager == null) {
                m_playerManager = Get<PlayerManager>();
            }
            return m_playerManager;
        }
    }

    /// <summary>
    /// Cached lookup of the EnemyManager, fetched on first use. UpdateBattle and the enemy checks
    /// use it.
    /// </summary>
    EnemyManager enemyManager {
        get {
            if (m_enemyManager == null) {
                m_enemyManager = Get<EnemyManager>();
            }
            return m_enemyManager;
        }
    }

    /// <summary>
    /// Builds the step queue before OnCreateBaseProc runs. Any progress value outside the four
    /// battle stages falls back to the basic-operation sequence. Every sequence is built with
    /// AgeType.Past, which only selects the story ids.
    /// </summary>
    protected override void OnCreate() {
        switch (Tutorial.progress) {
        case Tutorial.Progress.BattleBasic:
            InitializeBattle1(AgeType.Past);
            break;
        case Tutorial.Progress.BattleHeartMachine:
            InitializeBattle2(AgeType.Past);
            break;
        case Tutorial.Progress.BattleMultipleOperation:
            InitializeBattle3(AgeType.Past);
            break;
        case Tutorial.Progress.BattleUnitAndSkills:
            InitializeBattle4(AgeType.Past);
            break;

        default:
            InitializeBattle1(AgeType.Past);
            break;
        }

        // Forces single-battle mode for the tutorial, whatever mode was set before.
        StaticGameVarbs.BattleMode = BattleMode.Single;

        // The lose-screen give-up handler and the continue handler both route to
        // LoseSelectGiveUpEvent.
        LoseSelectGiveUp = LoseSelectGiveUpEvent;
        LoseSelectContinue = LoseSelectGiveUpEvent;

        OnCreateBaseProc();
    }

    /// <summary>
    /// Only a win advances Tutorial.progress, so after a loss the next tutorial battle replays the
    /// same sequence. Either way the scene returns to the menu when the tutorial was opened from
    /// it, and to the "SceneTutorial" scene otherwise.
    /// </summary>
    public override void SceneChange(BattleJudge judge, bool fSuccess = true) {
        if (judge == BattleJudge.Win) {
            Tutorial.progress = Tutorial.GetNext();
        }

        if (Tutorial.isFromMenu) {
            SceneManager.SetScene(Tutorial.SceneMenu);
        }
        else {
            SceneManager.SetScene("SceneTutorial");
        }
    }

    public override bool enableBattleCameraFocus {
        get { return true; }
    }

    /// <summary>
    /// Sets the enemy tutorial flag on every frame, then advances the tutorial steps before the
    /// regular battle update. A step's initializer therefore takes effect in the same frame as that
    /// frame's battle logic.
    /// </summary>
    protected override void UpdateBattle() {
        enemyManager.isTutoroalMode = true;
        UpdateStep();

        base.UpdateBattle();
    }

    /// <summary>
    /// チュートリアルステップの進行処理
    /// </summary>
    void UpdateStep() {
        // Without a queue (no sequence built) nothing is scripted and the battle runs normally.
        if (m_stepQueue == null) {
            return;
        }

        // Once the last Step has been dequeued the count is zero, so the last Step's conditions
        // are never polled. In each sequence it is the closing step that gives control back to the
        // player.
        if (m_stepQueue.Count == 0) {
            return;
        }

        // On the first frame m_nowStep is null, so step one starts at once. A later step starts
        // only the frame after its predecessor's condition passes, so each Step lasts at least one
        // frame, NoWait steps included.
        if (m_nowStep == null || m_nowStep.Update())
        {
            m_nowStep = m_stepQueue.Dequeue();
            m_nowStep.Initialize();
        }
    }

    #region Battle

    #region Step: BasicOperations

    /// <summary>
    /// 基本操作を教える
    /// </summary>
    /// <param name="a_age"></param>
    void InitializeBattle1(AgeType a_age) {
        // Sequence: move to a point, defeat enemy 1, swipe until enemy 2 is in view, watch a
        // story, summon four units with player 1, defeat enemy 2, then tap the enemy castle with
        // input opened for unit summoning.
        m_stepQueue = new Queue<Step>();

        // Passing operationForcing.AllRestrictions as a method group binds the delegate to the
        // instance that exists now, which is created here by the lazy property.
        m_stepQueue.Enqueue(new Step(operationForcing.AllRestrictions, NoWait));

        // Move
        Point firstPoint = new Point(6, 2);
        // The lambdas capture these locals, so the checks read firstPoint and the indices later,
        // when the Step is polled.
        Step.StepMethod firstPointReach = () => IsReachedPoint(firstPoint);
        // The guide step ends as soon as the character starts moving or is already at the point.
        // The next step hides the guide and waits for the arrival itself.
        m_stepQueue.Enqueue(new Step(() => ToFieldTap(firstPoint, "TutorialDirection101", true), IsCharacterMove, firstPointReach));
        m_stepQueue.Enqueue(new Step(EndFieldTap, firstPointReach));

        // Attack
        var firstEnemyIndex = 1;
        Step.StepMethod firstEnemyDefeat = () => IsDefeatedEnemy(firstEnemyIndex);
        // Same two-phase pattern for attacking: leave the guide once the character moves, then
        // wait in EndEnemyTap's step for enemy 1 to die.
        m_stepQueue.Enqueue(new Step(() => ToEnemyTap(firstEnemyIndex, "TutorialDirection102", false), IsCharacterMove, firstEnemyDefeat));
        m_stepQueue.Enqueue(new Step(EndEnemyTap, firstEnemyDefeat));

        // 戦闘を教えたあと２秒停止
        m_stepQueue.Enqueue(new Step(() => ToWait(2f), IsFinishWait));

        // Discover
        var secondEnemyIndex = 2;
        // Advances once the camera, measured in the horizontal plane, comes within 5 units of
        // enemy 2.
        m_stepQueue.Enqueue(new Step(() => ToSwipe("TutorialDirection103"), () => IsDiscoverEnemy(secondEnemyIndex)));
        // The initializer can run an End helper and then start a wait, because only its result is
        // returned and it is ignored anyway.
        m_stepQueue.Enqueue(new Step(() => { EndSwipe(); return ToWait(0.5f); }, IsFinishWait));

        m_stepQueue.Enqueue(new Step(() => { FocusEnemy(secondEnemyIndex); return ToWait(1f); }, IsFinishWait));
        m_stepQueue.Enqueue(new Step(() =>
            {
                return ShowStory("story_tutorial01B_" + Tutorial.GetAgeString(a_age) + "_02");
            }, IsFinishStory));

        // Summon
        var firstPlayer = 1;
        // Two thresholds for player 1: four units counted in allUnitNum (reserved) and four in
        // unitNum (summoned). Reaching the first moves on to EndSummonUnit's step, which still
        // waits for the second.
        Step.StepMethod unitDecision = () => IsReservedUnit(firstPlayer, 4);
        Step.StepMethod unitSummon = () => IsSummonedUnit(firstPlayer, 4);
        m_stepQueue.Enqueue(new Step(() => { FocusPlayer(firstPlayer); return ToSummonUnit(firstPlayer, "TutorialDirection104"); }, unitDecision, unitSummon));
        m_stepQueue.Enqueue(new Step(EndSummonUnit, unitSummon));
        m_stepQueue.Enqueue(new Step(() => ToWait(0.5f), IsFinishWait));

        // Defeat2
        Step.StepMethod secondEnemyDefeat = () => IsDefeatedEnemy(secondEnemyIndex); 
        m_stepQueue.Enqueue(new Step(() => ToEnemyTap(secondEnemyIndex, "TutorialDirection105", true), IsCharacterMove, secondEnemyDefeat));
        m_stepQueue.Enqueue(new Step(EndEnemyTap, secondEnemyDefeat));

        m_stepQueue.Enqueue(new Step(() => ToWait(2f), IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => { return ShowStory("story_tutorial01B_" + Tutorial.GetAgeString(a_age) + "_03"); }, IsFinishStory));

        // Operation By Yourself
        m_stepQueue.Enqueue(new Step(() => { return operationForcing.ToSummonUnit(); }, NoWait));
        m_stepQueue.Enqueue(new Step(() => ToCastleTap("TutorialDirection106", true), IsCharacterMove));
        // Queued with no conditions. Being the last Step, it is dequeued and initialized but never
        // polled.
        m_stepQueue.Enqueue(new Step(EndCastleTap));
    }

    /// <summary>
    /// ハートマシン基本操作
    /// </summary>
    /// <param name="a_age"></param>
    void InitializeBattle2(AgeType a_age) {
        // Sequence: disable the player's counter, attack an invincible enemy 3 until the
        // character's HP drops below 75%, move to a point, build a heart machine, summon, defeat
        // enemy 3, destroy an enemy heart machine placed by script, rebuild on that spot, then
        // release all restrictions.
        m_stepQueue = new Queue<Step>();

        m_stepQueue.Enqueue(new Step(operationForcing.AllRestrictions, NoWait));

        var newEnemyIndex = 3;
        // Turns off the current player's counter, presumably so the character loses HP against the
        // invincible enemy. It is turned back on near the end of this sequence.
        m_stepQueue.Enqueue(new Step(() => SetPlayerEnableCounter(false), NoWait));
        // Enemy 3 is made invincible before the guide is shown. The step ends as soon as the
        // character moves toward it.
        m_stepQueue.Enqueue(new Step(() => { EnemyUnitToInvincible(newEnemyIndex); return ToEnemyTap(newEnemyIndex, "TutorialDirection208", true); }, IsCharacterMove)); 
        // Moves on only when the current player's HP rate is under 0.75, so this stage lasts until
        // the character has taken damage.
        m_stepQueue.Enqueue(new Step(EndEnemyTap, IsCharacterCrisis));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial02B_" + Tutorial.GetAgeString(a_age) + "_00");
        }, IsFinishStory));

        // 場所を設定して移動させ、エレキテルを取得
        Point newPoint = new Point(3, 2);
        Step.StepMethod newPointReach = () => IsReachedPoint(newPoint);
        // This step ends on a ForceMove status or on arrival. It checks IsCharacterForceMove where
        // other move steps use IsCharacterMove.
        m_stepQueue.Enqueue(new Step(() => ToFieldTap(newPoint, "TutorialDirection209", true), IsCharacterForceMove, newPointReach)); 
        m_stepQueue.Enqueue(new Step(EndFieldTap, newPointReach));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial02B_" + Tutorial.GetAgeString(a_age) + "_01");
        }, IsFinishStory));

        var firstPoint = new Point(5, 9);
        Step.StepMethod newPointBuild = () => IsHeartMachineCompleted(firstPoint);
        // Three exits: start moving, start building, or the heart machine at (5, 9) already fully
        // built. The following step holds the guide off until the build completes.
        m_stepQueue.Enqueue(new Step(() => ToStrayHeartTap(firstPoint, "TutorialDirection201", true), IsCharacterMove, IsCharacterBuild, newPointBuild));
        m_stepQueue.Enqueue(new Step(EndStrayHeartTap, newPointBuild));
        m_stepQueue.Enqueue(new Step(() => ToWait(2f), IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial02B_" + Tutorial.GetAgeString(a_age) + "_02");
        }, IsFinishStory));

        var firstPlayer = 1;
        Step.StepMethod firstPlayerDecision = () => IsReservedUnit(firstPlayer, 4);
        Step.StepMethod firstPlayerSummon = () => IsSummonedUnit(firstPlayer, 4);
        // The guide targets player number 1 while the checks read firstPlayer, whose value here is
        // also 1.
        m_stepQueue.Enqueue(new Step(() => { FocusPlayer(firstPlayer) ; return ToSummonUnit(1, "TutorialDirection202"); }, firstPlayerDecision, firstPlayerSummon));
        m_stepQueue.Enqueue(new Step(EndSummonUnit, firstPlayerSummon));
        m_stepQueue.Enqueue(new Step(() => ToWait(0.5f), IsFinishWait));

        Step.StepMethod enemyHmDestroy = () => IsDefeatedEnemy(newEnemyIndex);
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial02B_" + Tutorial.GetAgeString(a_age) + "_06");
        }, IsFinishStory));
        // Removes enemy 3's invincibility before guiding the attack, so IsDefeatedEnemy can now
        // pass.
        m_stepQueue.Enqueue(new Step(() => { EnemyUnitToVincible(newEnemyIndex); return ToEnemyTap(newEnemyIndex, "TutorialDirection210", true); }, IsCharacterMove, enemyHmDestroy));
        m_stepQueue.Enqueue(new Step(EndEnemyTap, enemyHmDestroy));
        m_stepQueue.Enqueue(new Step(() => ToWait(2f), IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial02B_" + Tutorial.GetAgeString(a_age) + "_03");
        }, IsFinishStory));

        // 場所を設定して移動させ、敵ハートマシンを建設
        var secondPoint = new Point(16, 2);
        Step.StepMethod secondPointReach = () => IsHeartMachineDestroyed(secondPoint);
        // Places an enemy heart machine at (16, 2) through the enemy sub-manager, then pauses half
        // a second before the tap guide.
        m_stepQueue.Enqueue(new Step(() => { BuildEnemyHeartMachine(secondPoint); return ToWait(0.5f); }, IsFinishWait));

        // The heart-machine id is looked up at initialization time, so the machine built in the
        // previous step must exist by now. The step ends on movement or when no enemy controller
        // remains at that point.
        m_stepQueue.Enqueue(new Step(() => ToEnemyHeartMachineTap(secondPoint, "TutorialDirection203", true), IsCharacterMove, secondPointReach));
        m_stepQueue.Enqueue(new Step(EndEnemyHeartTap, secondPointReach));
        m_stepQueue.Enqueue(new Step(() => ToWait(2f), IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial02B_" + Tutorial.GetAgeString(a_age) + "_04");
        }, IsFinishStory));

        Step.StepMethod secondPointBuild = () => IsHeartMachineCompleted(secondPoint);
        // After the enemy machine is gone, the player builds on the same grid point (16, 2).
        m_stepQueue.Enqueue(new Step(() => ToStrayHeartTap(secondPoint, "TutorialDirection204", false), IsCharacterMove, IsCharacterBuild, secondPointBuild));
        m_stepQueue.Enqueue(new Step(EndStrayHeartTap, secondPointBuild));
        m_stepQueue.Enqueue(new Step(() => ToWait(2f), IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial02B_" + Tutorial.GetAgeString(a_age) + "_05");
        }, IsFinishStory));

        // 固定制限解除(強制解除) //※一部操作強制する場合は別のシーケンス処理にすること
        m_stepQueue.Enqueue(new Step(() => SetPlayerEnableCounter(true), NoWait));
        // Last Step: hides the guide and lifts every restriction. Like every final step, it is
        // never polled afterward.
        m_stepQueue.Enqueue(new Step(ReleaseRestriction, NoWait));
    }

    /// <summary>
    /// ユニットの切り替えとマルチ操作
    /// </summary>
    /// <param name="a_age"></param>
    void InitializeBattle3(AgeType a_age) {
        // Sequence: switch between players 2 and 1 and move each to a point, summon with player 2,
        // attack an invincible enemy, use a skill, issue an order to everyone, move both players,
        // then release restrictions. The names are swapped here: firstPlayer is 2 and secondPlayer
        // is 1.
        m_stepQueue = new Queue<Step>();

        m_stepQueue.Enqueue(new Step(operationForcing.AllRestrictions, NoWait));

        // プレイヤーの切り替え
        var firstPlayer = 2;
        Step.StepMethod firstChangeDecision = () => IsCharacterChange(firstPlayer);
        // Ends when player 2 becomes the current player. The next step closes the face-icon
        // forcing and moves on a frame later.
        m_stepQueue.Enqueue(new Step(() => ToChangeCharacter(firstPlayer, "TutorialDirection301"), firstChangeDecision));
        m_stepQueue.Enqueue(new Step(EndChangeCharacter, NoWait));

        // 場所を設定して移動
        Point firstPoint = new Point(4, 14);
        Step.StepMethod firstPointReach = () => IsReachedPoint(firstPoint);
        m_stepQueue.Enqueue(new Step(() => ToFieldTap(firstPoint, "TutorialDirection302", true), IsCharacterMove, firstPointReach));
        m_stepQueue.Enqueue(new Step(EndFieldTap, firstPointReach));
        m_stepQueue.Enqueue(new Step(() => ToWait(0.5f), IsFinishWait));

        var secondPlayer = 1;
        Step.StepMethod secondChangeDecision = () => IsCharacterChange(secondPlayer);
        m_stepQueue.Enqueue(new Step(() => ToChangeCharacter(secondPlayer, "TutorialDirection303"), secondChangeDecision));
        m_stepQueue.Enqueue(new Step(EndChangeCharacter, NoWait));

        Point secondPoint = new Point(3, 13);
        Step.StepMethod secondPointReach = () => IsReachedPoint(secondPoint);
        m_stepQueue.Enqueue(new Step(() => ToFieldTap(secondPoint, "TutorialDirection304", true), IsCharacterMove, secondPointReach));
        m_stepQueue.Enqueue(new Step(EndFieldTap, secondPointReach));
        m_stepQueue.Enqueue(new Step(() => ToWait(1f), IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial03B_" + Tutorial.GetAgeString(a_age) + "_01");
        }, IsFinishStory));   

        // ユニットを配置して移動
        Step.StepMethod secondPlayerDecision = () => IsReservedUnit(firstPlayer, 4);
        Step.StepMethod secondPlayerSummon = () => IsSummonedUnit(firstPlayer, 4);
        m_stepQueue.Enqueue(new Step(() => ToSummonUnit(firstPlayer, "TutorialDirection305"), secondPlayerDecision, secondPlayerSummon));
        m_stepQueue.Enqueue(new Step(EndSummonUnit, secondPlayerSummon));
        m_stepQueue.Enqueue(new Step(() => ToWait(0.5f), IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial03B_" + Tutorial.GetAgeString(a_age) + "_02");
        }, IsFinishStory));

        // Reuses the earlier check for player 2, switching control back after the summon.
        m_stepQueue.Enqueue(new Step(() => ToChangeCharacter(firstPlayer, "TutorialDirection306"), firstChangeDecision));
        m_stepQueue.Enqueue(new Step(EndChangeCharacter, NoWait));

        // 敵を倒す
        var firstEnemyIndex = 1;
        // Enemy 1 is made invincible and the step ends on movement alone. The following step then
        // runs a fixed 5-second wait instead of waiting for a defeat.
        m_stepQueue.Enqueue(new Step(() => { EnemyUnitToInvincible(firstEnemyIndex); return ToEnemyTap(firstEnemyIndex, "TutorialDirection307", true); }, IsCharacterMove));
        m_stepQueue.Enqueue(new Step(() => { EndEnemyTap(); return ToWait(5f); }, IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial03B_" + Tutorial.GetAgeString(a_age) + "_03");
        }, IsFinishStory));

        // スキル使用
        m_stepQueue.Enqueue(new Step(() => ToSkill("TutorialDirection308"), IsCharacterSkill));
        // An 8-second wait after the skill, before the next story.
        m_stepQueue.Enqueue(new Step(() => { EndSkill(); return ToWait(8f); }, IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial03B_" + Tutorial.GetAgeString(a_age) + "_04");
        }, IsFinishStory));

        // 指示
        m_stepQueue.Enqueue(new Step(() => ToInstructionToEveryone("TutorialDirection309"), IsInstructionToEveryone));
        m_stepQueue.Enqueue(new Step(() => { EndInstructionToEveryone(); return ToWait(0.5f); }, IsFinishWait));

        // 移動指示
        var thirdPoint = new Point(7, 11);
        Step.StepMethod firstPlayerMove = () => IsCharacterMove(firstPlayer);
        Step.StepMethod secondPlayerMove = () => IsCharacterMove(secondPlayer);
        Step.StepMethod firstPlayerReach = () => IsReachedPoint(firstPlayer, thirdPoint);
        Step.StepMethod secondPlayerReach = () => IsReachedPoint(secondPlayer, thirdPoint);

        // Because conditions are ORed, either player starting to move ends this step, and either
        // one arriving at (7, 11) ends the next. Both players are not required.
        m_stepQueue.Enqueue(new Step(() => ToFieldTap(thirdPoint, "TutorialDirection310", true), firstPlayerMove, secondPlayerMove));
        m_stepQueue.Enqueue(new Step(EndFieldTap, firstPlayerReach, secondPlayerReach));
        m_stepQueue.Enqueue(new Step(() => ToWait(1f), IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial03B_" + Tutorial.GetAgeString(a_age) + "_05");
        }, IsFinishStory));

        // 固定制限解除(強制解除) //※一部操作強制する場合は別のシーケンス処理にすること
        m_stepQueue.Enqueue(new Step(ReleaseRestriction, NoWait));
    }

    /// <summary>
    /// ユニットの切り替え
    /// </summary>
    /// <param name="a_age"></param>
    void InitializeBattle4(AgeType a_age) {
        // Sequence: focus enemy 1, summon one unit with player 1 and defeat enemy 1, switch to
        // player 2 through the damage icon, summon eight units with player 2, defeat enemy 2 by
        // tapping the field, then release restrictions.
        m_stepQueue = new Queue<Step>();

        m_stepQueue.Enqueue(new Step(operationForcing.AllRestrictions, NoWait));

        var firstEnemyIndex = 1;
        m_stepQueue.Enqueue(new Step(() => { FocusEnemy(firstEnemyIndex); return ToWait(1f); }, IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial04B_" + Tutorial.GetAgeString(a_age) + "_01");
        }, IsFinishStory));

        // 別ユニットを配置して敵を倒す
        var firstPlayer = 1;
        // A threshold of one unit, so a single reservation and then a single summon is enough.
        Step.StepMethod firstPlayerDecision = () => IsReservedUnit(firstPlayer, 1);
        Step.StepMethod firstPlayerSummon = () => IsSummonedUnit(firstPlayer, 1);
        m_stepQueue.Enqueue(new Step(() => { FocusPlayer(firstPlayer) ; return ToSummonUnit(1, "TutorialDirection401"); }, firstPlayerDecision, firstPlayerSummon));
        m_stepQueue.Enqueue(new Step(EndSummonUnit, firstPlayerSummon));
        m_stepQueue.Enqueue(new Step(() => ToWait(0.5f), IsFinishWait));

        Step.StepMethod firstEnemyDefeat = () => IsDefeatedEnemy(firstEnemyIndex);
        m_stepQueue.Enqueue(new Step(() => ToEnemyTap(firstEnemyIndex, "TutorialDirection402", false), IsCharacterMove, firstEnemyDefeat));
        m_stepQueue.Enqueue(new Step(EndEnemyTap, firstEnemyDefeat));
        m_stepQueue.Enqueue(new Step(() => ToWait(2f), IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial04B_" + Tutorial.GetAgeString(a_age) + "_02");
        }, IsFinishStory));

        // 特定のユニットに切り替える
        var secondPlayer = 2;
        Step.StepMethod secondPlayerDecision = () => IsCharacterChange(secondPlayer);
        // Guided through the damage icon, but the step ends on the same current-player check used
        // for face-icon switching.
        m_stepQueue.Enqueue(new Step(() => ToDamageIcon(secondPlayer, "TutorialDirection404"), secondPlayerDecision));
        // EndChangeCharacter closes face-icon forcing even though this step used ToDamageIcon.
        m_stepQueue.Enqueue(new Step(() => { EndChangeCharacter(); return ToWait(2f); }, IsFinishWait));

        var secondEnemyIndex = 2;
        m_stepQueue.Enqueue(new Step(() => { FocusEnemy(secondEnemyIndex); return ToWait(1f); }, IsFinishWait));
        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial04B_" + Tutorial.GetAgeString(a_age) + "_03");
        }, IsFinishStory));

        // 特定のユニットを配置
        Step.StepMethod secondPlayerDecisionSummon = () => IsReservedUnit(secondPlayer, 8);
        Step.StepMethod secondPlayerSummon = () => IsSummonedUnit(secondPlayer, 8);
        m_stepQueue.Enqueue(new Step(() => { FocusPlayer(secondPlayer) ; return ToSummonUnit(secondPlayer, "TutorialDirection405"); }, secondPlayerDecisionSummon, secondPlayerSummon));
        m_stepQueue.Enqueue(new Step(EndSummonUnit, secondPlayerSummon));
        m_stepQueue.Enqueue(new Step(() => ToWait(0.5f), IsFinishWait));

        // 特定のHQを倒す
        var secondPoint = new Point(7, 8);
        Step.StepMethod secondEnemyDefeat = () => IsDefeatedEnemy(secondEnemyIndex);
        // The tap targets field point (7, 8), and completion is judged by enemy 2's death, not by
        // reaching the point.
        m_stepQueue.Enqueue(new Step(() => ToFieldTap(secondPoint, "TutorialDirection406", false), IsCharacterMove, secondEnemyDefeat));
        m_stepQueue.Enqueue(new Step(EndFieldTap, secondEnemyDefeat));
        m_stepQueue.Enqueue(new Step(() => ToWait(2f), IsFinishWait));

        m_stepQueue.Enqueue(new Step(() => {
            return ShowStory("story_tutorial04B_" + Tutorial.GetAgeString(a_age) + "_04");
        }, IsFinishStory));

        // 固定制限解除(強制解除) //※一部操作強制する場合は別のシーケンス処理にすること
        m_stepQueue.Enqueue(new Step(ReleaseRestriction, NoWait));
    }

    /// <summary>
    /// Each poll subtracts one frame's Dt from the countdown. Since UpdateStep polls once per
    /// frame, ToWait(2f) at a steady 0.02 s per frame passes after about 100 frames. A non-positive
    /// start value passes on the first poll.
    /// </summary>
    bool IsFinishWait() {
        m_waitTime -= Toolbox.Get<TimeManager>().Dt();
        return m_waitTime <= 0;
    }
    /// <summary>
    /// Hides any guide so the pause shows nothing, then arms the countdown read by IsFinishWait.
    /// </summary>
    bool ToWait(float a_waitTime) {
        m_NowScreen.HideGuide();
        m_waitTime = a_waitTime;
        return true;
    }

    /// <summary>
    /// Shows the field guide at the point and restricts input to tapping it. isLeft is passed
    /// through to the screen only.
    /// </summary>
    bool ToFieldTap(Point a_point, string a_textId, bool isLeft = true) {
        m_NowScreen.ShowGuideField(a_point, a_textId, isLeft);
        operationForcing.ToFieldTap(a_point);
        return true;
    }
    /// <summary>
    /// isFocus clears the player focus and moves the view to the guide through FocusGuide.
    /// </summary>
    bool ToEnemyTap(int a_index, string a_textId, bool isFocus = true) {
        m_NowScreen.ShowGuideEnemy(a_index, a_textId);
        operationForcing.ToEnemyTap(a_index);
        if (isFocus) {
            FocusGuide();
        }
        return true;
    }
    /// <summary>
    /// The swipe guide is drawn at Vector3.zero. OperationForcing gets no target, so no destination
    /// is fixed for the swipe.
    /// </summary>
    bool ToSwipe(string a_textId) {
        m_NowScreen.ShowGuideSwipe(Vector3.zero, a_textId);
        operationForcing.ToSwipe();
        return true;
    }
    /// <summary>
    /// Turns the one-based player index into zero-based for GetPlayerIndexWithEmpty, then adds one
    /// to the result. For example, player 1 queries slot 0, and a result of 0 gives button 1. The
    /// screen guide and the forcing use that same number.
    /// </summary>
    bool ToSummonUnit(int a_index, string a_textId) {
        int unitNo = m_NowScreen.GetPlayerIndexWithEmpty(a_index - 1);
        ++unitNo;
        m_NowScreen.ShowGuideUnitButton(unitNo, a_textId);
        operationForcing.ToSummonUnit(unitNo);
        return true;
    }
    /// <summary>
    /// Always points at the enemy side's castle.
    /// </summary>
    bool ToCastleTap(string a_textId, bool isFocus = true) {
        m_NowScreen.ShowGuideCastle(BattleSide.Enemys, a_textId);
        operationForcing.ToCastleTap();
        if (isFocus) {
            FocusGuide();
        }
        return true;
    }
    /// <summary>
    /// The guide is always placed on the left side, unlike ToFieldTap, where it can be chosen.
    /// </summary>
    bool ToStrayHeartTap(Point a_point, string a_textId, bool isFocus = true) {
        m_NowScreen.ShowGuideField(a_point, a_textId, true);
        operationForcing.ToStrayHeartTap(a_point);
        if (isFocus) {
            FocusGuide();
        }
        return true;
    }
    /// <summary>
    /// The guide is drawn on the empty grid cell nearest the point, while the forcing targets the
    /// heart machine whose id is found at the point itself.
    /// </summary>
    bool ToEnemyHeartMachineTap(Point a_point, string a_textId, bool isFocus = true) {
        m_NowScreen.ShowGuideFieldNearestEmptyGrid(a_point, a_textId);
        int hmId = Get<EnemysHeartMachineManager>().GetHeartMachinesIdOnGridPosition(a_point);
        operationForcing.ToEnemyHeartTap(hmId);

        if (isFocus) {
            FocusGuide();
        }
        return true;
    }
    /// <summary>
    /// Uses the same index conversion as ToSummonUnit, but guides the player button and forces the
    /// face icon.
    /// </summary>
    bool ToChangeCharacter(int a_index, string a_textId) {
        int unitNo = m_NowScreen.GetPlayerIndexWithEmpty(a_index - 1);
        ++unitNo;
        m_NowScreen.ShowGuidePlayerButton(unitNo, a_textId);
        operationForcing.ToFaceIcon(unitNo);
        return true;
    }
    bool ToInstructionToEveryone(string a_textId) {
        m_NowScreen.ShowGuideMessageMainButton(a_textId);
        operationForcing.ToInstructionToEveryone();
        return true;
    }
    bool ToSkill(string a_textId) {
        // Targets whoever is current at initialization time, converted the same way as the unit
        // buttons.
        int playerNo = m_NowScreen.GetPlayerIndexWithEmpty(playerManager.GetCurrentPlayerNo() - 1);
        ++playerNo;
        m_NowScreen.ShowGuideSkill(playerNo, a_textId);
        operationForcing.ToSkill(playerNo);
        return true;
    }
    /// <summary>
    /// Hides the guide, then drops every restriction.
    /// </summary>
    bool ReleaseRestriction() {
        m_NowScreen.HideGuide();
        operationForcing.ReleaseRestriction();
        return true;
    }
    /// <summary>
    /// The converted number goes to OperationForcing, while ShowGuideDamageIcon receives the raw
    /// index.
    /// </summary>
    bool ToDamageIcon(int a_index, string a_textId) {
        int unitNo = m_NowScreen.GetPlayerIndexWithEmpty(a_index - 1) + 1;
        m_NowScreen.ShowGuideDamageIcon(a_index, a_textId);
        operationForcing.ToDamageIcon(unitNo);
        return true;
    }

    /// <summary>
    /// Clears player focus first and then has the camera chase enemy a_index's current position,
    /// with 3f passed to ChasePosition. Paired with a one-second wait in the sequences.
    /// </summary>
    bool FocusEnemy(int a_index) {
        Get<PlayerManager>().SetFocusNull();
        Get<CameraManager>().ChasePosition(enemyManager.GetEnemy(a_index).transform.position, 3f);
        return true;
    }

    bool FocusPlayer(int a_index) {
        m_NowScreen.FocusCharacter(a_index);
        return true;
    }

    /// <summary>
    /// Clears player focus before the screen focuses its guide.
    /// </summary>
    bool FocusGuide() {
        Get<PlayerManager>().SetFocusNull();
        m_NowScreen.FocusGuide();
        return true;
    }

    /// <summary>
    /// Hides the guide and starts the conversation event named a_story. IsFinishStory then waits
    /// for the ConversationEvent status to end.
    /// </summary>
    bool ShowStory(string a_story) {
        m_NowScreen.HideGuide();
        StartEvent(a_story);
        return true;
    }

    /// <summary>
    /// Checks the given player's controller, not the current one's.
    /// </summary>
    bool IsReachedPoint(int a_index, Point a_point) {
        PlayerController player = playerManager.GetPlayerController(a_index);
        return player.IsPosition(a_point);
    }

    /// <summary>
    /// Uses whichever player is current when polled, so switching characters changes what is
    /// checked.
    /// </summary>
    bool IsReachedPoint(Point a_point) {
        return IsReachedPoint(playerManager.GetCurrentPlayerNo(), a_point);
    }

    bool IsDefeatedEnemy(int a_index) {
        return enemyManager.IsDeadEnemy(a_index);
    }

    /// <summary>
    /// True whenever the game is not in a ConversationEvent status. That is checked from the frame
    /// after the story starts.
    /// </summary>
    bool IsFinishStory() {
        return gameStatus != GameStatus.ConversationEvent;
    }

    /// <summary>
    /// Zeroes the height of both positions so only ground distance counts. The enemy is discovered
    /// when it lies within 5 units of the camera.
    /// </summary>
    bool IsDiscoverEnemy(int a_index) {
        var enemyPosition = enemyManager.GetEnemy(a_index).transform.position;
        var cameraPosition = Get<CameraManager>().GetCameraPosition();
        enemyPosition.y = 0;
        cameraPosition.y = 0;
        return PhysicCalculator.Instance.IsInCircleRange(enemyPosition, cameraPosition, 5.0f);
    }

    /// <summary>
    /// allUnitNum counts toward the reserved threshold and is checked before unitNum in the summon
    /// steps. For example, with a_num 4, the check passes when allUnitNum is 4 or more.
    /// </summary>
    bool IsReservedUnit(int a_index, int a_num) {
        PlayerController player = playerManager.GetPlayerController(a_index);
        return player.GetIndividualUnitManager().allUnitNum >= a_num;
    }

    bool IsSummonedUnit(int a_index, int a_num) {
        PlayerController player = playerManager.GetPlayerController(a_index);
        return player.GetIndividualUnitManager().unitNum >= a_num;
    }

    /// <summary>
    /// A missing controller counts as not completed. Otherwise the check passes once build progress
    /// reaches 1.0.
    /// </summary>
    bool IsHeartMachineCompleted(Point a_point) {
        int id = Get<PlayerHeartMachineManager>().GetHeartMachinesIdOnGridPosition(a_point);
        var target = Get<PlayerHeartMachineManager>().GetHeartMachineController(id);
        if (target == null) {
            return false;
        }
        return target.getBuildProgress() >= 1.0f;
    }

    /// <summary>
    /// Passes when no enemy heart-machine controller is found for the id at that grid point.
    /// </summary>
    bool IsHeartMachineDestroyed(Point a_point) {
        int id = Get<EnemysHeartMachineManager>().GetHeartMachinesIdOnGridPosition(a_point);
        var target = Get<EnemysHeartMachineManager>().GetHeartMachineController(id);
        return (target == null);
    }

    /// <summary>
    /// Passes when HP falls below 75% of maximum. A rate of 0.75 exactly does not pass.
    /// </summary>
    bool IsCharacterCrisis(int a_index) {
        PlayerController player = playerManager.GetPlayerController(a_index);
        return player.GetHpRate() < 0.75f;
    }

    bool IsCharacterCrisis() {
        return IsCharacterCrisis(playerManager.GetCurrentPlayerNo());
    }

    /// <summary>
    /// Matches only the ForceMove status, not the wider moving test used by IsCharacterMove.
    /// </summary>
    bool IsCharacterForceMove(int a_index) {
        PlayerController player = playerManager.GetPlayerController(a_index);
        return player.GetStatus() == Human.Status.ForceMove;
    }

    bool IsCharacterForceMove() {
        return IsCharacterForceMove(playerManager.GetCurrentPlayerNo());
    }

    /// <summary>
    /// Delegates to BaseStatus.IsMoving for the given player's status.
    /// </summary>
    bool IsCharacterMove(int a_index) {
        PlayerController player = playerManager.GetPlayerController(a_index);
        return BaseStatus.IsMoving(player.GetStatus());
    }

    bool IsCharacterMove() {
        return IsCharacterMove(playerManager.GetCurrentPlayerNo());
    }

    bool IsCharacterBuild(int a_index) {
        PlayerController player = playerManager.GetPlayerController(a_index);
        return player.GetStatus() == Human.Status.Build;
    }

    bool IsCharacterBuild() {
        return IsCharacterBuild(playerManager.GetCurrentPlayerNo());
    }

    /// <summary>
    /// Counts either the CreateFacility or the CheerUP status as a skill in use.
    /// </summary>
    bool IsCharacterSkill(int a_index) {
        PlayerController player = playerManager.GetPlayerController(a_index);
        return (player.GetStatus() == Human.Status.CreateFacility || player.GetStatus() == Human.Status.CheerUP);
    }

    bool IsCharacterSkill() {
        return IsCharacterSkill(playerManager.GetCurrentPlayerNo());
    }

    /// <summary>
    /// Compares against the current player number, so a_index is one-based like GetCurrentPlayerNo.
    /// </summary>
    bool IsCharacterChange(int a_index) {
        return playerManager.GetCurrentPlayerNo() == a_index;
    }

    bool IsInstructionToEveryone() {
        return Get<BattleOrderManager>().IsOrderMode;
    }

    /// <summary>
    /// Condition that passes on the first poll, for steps that only need their initializer run.
    /// </summary>
    bool NoWait() {
        return true;
    }
    #endregion

    #region GimmicFunctions

    void HideGuide() {
        m_NowScreen.HideGuide();
    }

    /// <summary>
    /// Builds through the enemy manager's HmSubManager with DefaultBuild at the given grid point.
    /// </summary>
    void BuildEnemyHeartMachine(Point a_point) {
        var hmSubManager = Get<EnemysHeartMachineManager>().HmSubManager;
        hmSubManager.DefaultBuild(a_point);
    }

    /// <summary>
    /// Does nothing when the enemy has no controller.
    /// </summary>
    void EnemyUnitToInvincible(int a_index) {
        var target = enemyManager.GetEnemyController(a_index);
        if (target == null) {
            return;
        }
        target.UnitToInvincible(true);
    }

    /// <summary>
    /// Reverses EnemyUnitToInvincible and is skipped the same way when there is no controller.
    /// </summary>
    void EnemyUnitToVincible(int a_index) {
        var target = enemyManager.GetEnemyController(a_index);
        if (target == null) {
            return;
        }
        target.UnitToInvincible(false);
    }

    /// <summary>
    /// Applies to whichever player is current when the step initializes.
    /// </summary>
    bool SetPlayerEnableCounter(bool a_value) {
        return SetPlayerEnableCounter(playerManager.GetCurrentPlayerNo(), a_value);
    }

    /// <summary>
    /// Returns true even when the controller is missing, so it always works as a step initializer.
    /// </summary>
    bool SetPlayerEnableCounter(int a_index, bool a_value) {
        PlayerController target = playerManager.GetPlayerController(a_index);
        if (target == null) {
            return true;
        }
        target.SetEnableCounter(a_value);
        return true;
    }
    #endregion

    #region EndFunction

    /// <summary>
    /// Each End helper hides the guide and closes its forcing. Field, enemy, swipe, castle and
    /// heart-machine taps also stop the mini-map movement.
    /// </summary>
    bool EndFieldTap() {
        m_NowScreen.HideGuide();
        operationForcing.EndFieldTap();
        m_NowScreen.MiniMapMoveStop();
        return true;
    }

    bool EndEnemyTap() {
        m_NowScreen.HideGuide();
        operationForcing.EndEnemyTap();
        m_NowScreen.MiniMapMoveStop();
        return true;
    }

    bool EndSwipe() {
        m_NowScreen.HideGuide();
        operationForcing.EndSwipe();
        m_NowScreen.MiniMapMoveStop();
        return true;
    }

    /// <summary>
    /// No mini-map stop here, matching the other button-based End helpers.
    /// </summary>
    bool EndSummonUnit() {
        m_NowScreen.HideGuide();
        operationForcing.EndSummonUnit();
        return true;
    }

    bool EndCastleTap() {
        m_NowScreen.HideGuide();
        operationForcing.EndCastleTap();
        m_NowScreen.MiniMapMoveStop();
        return true;
    }

    bool EndStrayHeartTap() {
        m_NowScreen.HideGuide();
        operationForcing.EndStrayHeartTap();
        m_NowScreen.MiniMapMoveStop();
        return true;
    }

    bool EndEnemyHeartTap() {
        m_NowScreen.HideGuide();
        operationForcing.EndEnemyHeartTap();
        m_NowScreen.MiniMapMoveStop();
        return true;
    }

    bool EndInstructionToEveryone() {
        m_NowScreen.HideGuide();
        operationForcing.EndInstructionToEveryone();
        return true;
    }

    bool EndSkill() {
        m_NowScreen.HideGuide();
        operationForcing.EndSkill();
        return true;
    }

    /// <summary>
    /// Closes the face-icon forcing. It is also used after the damage-icon guide in the fourth
    /// sequence.
    /// </summary>
    bool EndChangeCharacter() {
        m_NowScreen.HideGuide();
        operationForcing.EndFaceIcon();
        return true;
    }

    #endregion

    #endregion
}
