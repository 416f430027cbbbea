/*
 * Sets up a box that lets the player pick between solo and multiplayer play. Awake finds the input
 * shield, the open/close mode component, the Multi, Single and lock buttons and the message label.
 * LimitedPlayTypeSetting then enables the buttons and sets the message for the allowed play type.
 */
using System;
using UnityEngine;

/// <summary>
/// ソロマルチ起動ボックスモジュール
/// </summary>
public class SoloMultiMessegeBoxUI : MonoBehaviour
{

    /// <summary>
    /// 入力遮断
    /// </summary>
    public InputShieldUI InputShield{get;private set;}
    /// <summary>
    /// 表示モード
    /// </summary>
    public CommonOpenClose   TwOpneClose{get;private set;}
    /// <summary>
    /// マルチボタン鍵
    /// </summary>
    public GarbezaUIButton   LockMultiBtn {get; private set;}
    /// <summary>
    /// マルチボタン
    /// </summary>
    public GarbezaUIButton   MultiBtn {get; private set;}
    /// <summary>
    /// シングルボタン
    /// </summary>
    public GarbezaUIButton   SingleBtn {get; private set;}
    /// <summary>
    /// シングルマルチテキスト
    /// </summary>
    public UILabel        MesText   {get; private set;}
     /// <summary>
    /// データテキスト取得
    /// </summary>
    private GarbezaSystemText SystemText{get { return Toolbox.Get<GarbezaSystemText>(); }}

    /// <summary>
    /// Each child is optional: a missing child skips its block. A child that is found but lacks the
    /// component returns early and leaves the later references null.
    /// </summary>
    protected virtual void Awake()
    {
        GameObject obj = null;
        if(Utility.FindChildNullCheck(gameObject.transform,"Shield",out obj))
        {
            InputShieldUI Cmp = null;
            if(!Utility.ComponentNullCheck<InputShieldUI>(obj,out Cmp))
                return;
            InputShield = Cmp;
        }

        if(Utility.FindChildNullCheck(gameObject.transform,"Mode",out obj))
        {
            CommonOpenClose Cmp = null;
            if(!Utility.ComponentNullCheck<CommonOpenClose>(obj,out Cmp))
                return;
            TwOpneClose = Cmp;
        }

        // The buttons and the label are searched under the Mode child, so it has to be found
        // first.
        if(Utility.FindChildNullCheck(TwOpneClose.gameObject.transform,"Multi",out obj))
        {
            GarbezaUIButton Cmp = null;
            if(!Utility.ComponentNullCheck<GarbezaUIButton>(obj,out Cmp))
                return;
            MultiBtn = Cmp;
        }

        if(Utility.FindChildNullCheck(TwOpneClose.gameObject.transform,"MultiLock",out obj))
        {
            GarbezaUIButton Cmp = null;
            if(!Utility.ComponentNullCheck<GarbezaUIButton>(obj,out Cmp))
                return;
            LockMultiBtn = Cmp;
            // The lock button starts hidden and appears only for LockCoop.
            LockMultiBtn.gameObject.SetActive(false);
        }

        if(Utility.FindChildNullCheck(TwOpneClose.gameObject.transform,"Single",out obj))
        {
            GarbezaUIButton Cmp = null;
            if(!Utility.ComponentNullCheck<GarbezaUIButton>(obj,out Cmp))
                return;
            SingleBtn = Cmp;
        }

        if(Utility.FindChildNullCheck(TwOpneClose.gameObject.transform,"Text",out obj))
        {
            UILabel Cmp = null;
            if(!Utility.ComponentNullCheck<UILabel>(obj,out Cmp))
                return;
            MesText = Cmp;
        }
    }

    public void LimitedPlayTypeSetting(LimitedPlayType limitedPlayType)
    {
        // Hiding the lock first means switching away from LockCoop removes it. A type no case
        // handles changes nothing else.
        LockMultiBtn.gameObject.SetActive(false);
        switch( limitedPlayType )
        {
            case LimitedPlayType.SoloAndCoop :
                {
                    SingleBtn.SetEnable(true,true);
                    MultiBtn.SetEnable(true,true);
                    MesText.text = string.Empty;
                    break;
                }
            
            case LimitedPlayType.SoloOnly :
                {
                    SingleBtn.SetEnable(true,true);
                    MultiBtn.SetEnable(false,true);
                    MesText.text = SystemText.GetText("StageSelect_22");
                    break;
                }

            case LimitedPlayType.CoopOnly :
                {
                    SingleBtn.SetEnable(false,true);
                    MultiBtn.SetEnable(true,true);
                    MesText.text = SystemText.GetText("StageSelect_23");
                    break;
                }
            // Multiplayer is disabled and covered by the visible lock button. The lock text is
            // filled in only after the text bundle loads.
            case LimitedPlayType.LockCoop:
                { 
                    SingleBtn.SetEnable(true,true);
                    MultiBtn.SetEnable(false,true);
                    MesText.text = string.Empty;
                    LockMultiBtn.gameObject.SetActive(true);
                    SystemTextUtility.LoadBundle( "DLCommonJson", () =>
                    {
                        string text1 = SystemText.GetText( "mainmenu_unlock_001" );
                        string text2 = SystemText.GetText( "Home_Lock01" );

                        // The lock text is two lines with a blank line between them: the unlock
                        // message, then the lock note.
                        LockMultiBtn.Text = string.Format( "{0}\n\n{1}", text1, text2 );
                    });
                    break;
                }
               
        }
    }
}
