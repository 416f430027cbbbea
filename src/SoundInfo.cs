using UnityEngine;

public class SoundInfo
{
	/// <summary>
	/// レミニクス情報の変数名 
	/// External Inspector FParamater Nameの右側の名称
	/// </summary>
	public enum RtpcParameterType
	{
		PlayerCost = 0,	//プレイヤーのコスト
		EnemyDistance,	//敵の距離
		PlayerHP,		//プレイヤーのHP
		/// <summary>
		/// Num is the count of parameters, so it must stay the last member.
		/// </summary>
		Num,			//総数
	}
}
