/*
 * Equipment-enhancement scene: it counts a visit on creation, shows ScreenReinforce, and passes
 * the server's enhancement result on to that screen.
 */
using UnityEngine;


public class SceneReinforce : SceneBase
{
    protected override void OnCreate()
    {
        PvCountSetter.SetIncrement(PvCountTypes.EquipEnhancement);
        Toolbox.Get<GarbezaScreenManager>().SetScreen("ScreenReinforce");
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
    protected override bool OnTerminate()
    {
        Toolbox.Get<GarbezaScreenManager>().ClearScreen();
        return true;
    }





    public void SendHomeButton()
    {
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome);
    }

    public void ResponsedReinforce(bool fSuccess)
    {
        ScreenManager.SetEventReceiver(true);


        if ( fSuccess ) Console.Log("強化成功");


        // If the current screen is not ScreenReinforce, the result is only logged as an error.
        var screen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenReinforce;
        if(screen != null ) screen.FinishConnectReinforce(fSuccess);
        else Console.LogError("Current Screen Not ScreenReinforce");
    }

}
