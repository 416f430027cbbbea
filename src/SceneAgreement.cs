/// <summary>
/// 利用規約
/// </summary>
public class SceneAgreement : SceneTermsOfService
{
    /// <summary>
    /// Fixed to true for this subclass.
    /// </summary>
    public override bool isAgreement
    {
        get { return true; }
    }

    /// <summary>
    /// 生成時
    /// </summary>
    protected override void OnCreate()
    {
        // Progress is set to Agreement before base.OnCreate runs, so it is already recorded during
        // base setup.
        Tutorial.progress = Tutorial.Progress.Agreement;
        Sound.PlayBgm("bgm_023");
        base.OnCreate();
    }
    /// <summary>
    /// 本体: 確認ボタン押下時
    /// </summary>
    public override void PopScene()
    {
        // Confirming returns to the title after the fade without advancing tutorial progress.
        ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
        {
            SceneManager.SetScene("SceneTitle");
        });
    }
    /// <summary>
    /// 本体: 次のチュートリアルに遷移
    /// </summary>
    public override void SceneChange()
    {
        // Progress is set to Agree first, so the Tutorial.SceneName() lookup inside the fade
        // callback runs after the change.
        Tutorial.progress = Tutorial.Progress.Agree;

        ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
        {
            SceneManager.SetScene( Tutorial.SceneName() );
        });
    }
}
