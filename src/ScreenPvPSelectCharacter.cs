/// <summary>
/// スクリーン：PVPキャラクター選択
/// </summary>
public class ScreenPvPSelectCharacter : ScreenMultiSelectCharacter {

    protected override string UIFront {
        get { return "AnchorSelectCharacterFrontMulti"; }
    }

    /// <summary>
    /// 生成の処理
    /// </summary>
    protected override void OnCreate()
    {
        // Base creation runs first so the labels exist. A null label is simply skipped.
        base.OnCreate();
        
        if( m_titleLbl != null ) {
            m_titleLbl.Text = SystemText.GetText( "CharSelect_05" );
        }
        
        if( m_messageLbl != null ) {
            m_messageLbl.Text = SystemText.GetText( "PvPCharaSelect01" );
        }
    }
        
    /// <summary>
    /// 更新の処理
    /// </summary>
    protected override void OnUpdate() {
        // Adds nothing beyond the base update.
        base.OnUpdate();
    }
}
