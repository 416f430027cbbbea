using UnityEngine;

/// <summary>
/// スクリーン2Dワーク.
/// </summary>
public class Screen2DWork : GarbezaScreenBase
{
    /// <summary>
    /// 初期化時の処理を行います.
    /// </summary>
    protected override void OnCreate()
    {
    }


    /// <summary>
    /// 初期化を行います
    /// </summary>
    protected override bool OnInitialize()
    {
        // This screen has no setup to wait for, so every lifecycle step finishes at once.
        return true;
    }


    /// <summary>
    /// 開始時の処理を行います.
    /// </summary>
    protected override bool OnStart()
    {
        return true;
    }


    /// <summary>
    /// シーンの更新ループ
    /// </summary>
    protected override void OnUpdate()
    {

    }


    /// <summary>
    /// 中断時の処理を行います.
    /// </summary>
    protected override bool OnStop()
    {
        return true;
    }

    /// <summary>
    /// 終了時の処理を行います.
    /// </summary>
    protected override bool OnTerminate()
    {
		return true;
    }
}
