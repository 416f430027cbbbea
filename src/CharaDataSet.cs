/// <summary>
/// リソースクラスを分離するためのもの
/// </summary>
public class CharaDataSet
{
	/// <summary> ステータスデータ </summary>
	public CharaStatusData Status { get; set; }

	/// <summary> リソースデータ </summary>
	public CharaResourceData Resource { get; set; }
}
