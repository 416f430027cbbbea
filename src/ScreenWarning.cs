/*
 * A screen with no behaviour of its own: every lifecycle override is empty or returns true, so
 * each phase completes immediately.
 */
using UnityEngine;


public class ScreenWarning : GarbezaScreenBase
{
    protected override void OnCreate()
    {
    }

    protected override bool OnInitialize()
    {
        return true;
    }

    protected override bool OnStart()
    {
        return true;
    }

    protected override void OnUpdate()
    {
    }

    protected override bool OnStop()
    {
        return true;
    }

    protected override bool OnTerminate()
    {
        return true;
    }
}
