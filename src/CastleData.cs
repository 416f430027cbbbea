//! 城の設定データ
public class CastleData {
    //! 城ID
    public int Id { get; set; }

    //! モデルID
    public string ModelId { get; set; }

    //! 名前
    public string Name { get; set; }

    //! 所属陣営
    public BattleSide Side { get; set; }

    //! 城レベル
    public int Level { get; set; }

    //! 現在の経験値
    public int NowExp { get; set; }

    //! Lv上げに必要な経験値
    public int TargetExp { get; set; }

    //! 最大HP
    public int MaxHp { get; set; }

    //! 防御力
    public int Defense { get; set; }

    //! X位置
    public float PosX { get; set; }

    //! Y位置
    public float PosY { get; set; }

    //! 破壊状態
    public CastleManager.Status Destructive { get; set; }

    //! centerGridPos
    public Point CenterGridPos { get; set; }

    //! コンストラクタ
    public CastleData() {
    }
}
