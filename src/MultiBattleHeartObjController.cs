using UnityEngine;

/// <summary>
/// Holds one heart object's parameter; the grid cell is derived from the inherited position.
/// </summary>
public class MultiBattleHeartObjController : MultiBattleBaseController
{
    public HeartObjParameter myParameter;

    /// <summary>
    /// 装置パラメータをセットする
    /// </summary>
    /// <param name="param">装置パラメータ</param>
    public void SetHeartObjParameter(HeartObjParameter param)
    {
        // パラメータ書き込み
        myParameter = param;
    }

    /// <summary>
    /// 衛生パラメータの取得
    /// </summary>
    /// <returns>衛生パラメータ</returns>
    public HeartObjParameter GetHeartObjParameter()
    {
        // Null until SetHeartObjParameter is called.
        return myParameter;
    }
}
