using UnityEngine;

/// <summary>
/// マルチミッションキャラリソースデータ
/// </summary>
public class MultiCharaResourceData
{
	//==================================================================================================================
	//プロパティ＆インスタンス変数定義部
	//==================================================================================================================
	/// <summary> キャラアニメ </summary>
	public CharacterAnimationPlayer CharaAnim { get; set; }
	
	/// <summary> ユニットアニメ </summary>
	public UnitAnimationPlayer UnitAnim { get; set; }
	
	/// <summary> モデルコントロール </summary>
	public ModelBean Model { get; set; }
	
	/// <summary> ユニットモデル </summary>
	public GameObject UnitModel { get; set; }
	
	/// <summary> シャドウ </summary>
	public GameObject ShadowModel { get; set; }
	
	/// <summary> キャラアイコンテクスチャ </summary>
	public Texture2D CharaIconTex { get; set; }
	
	/// <summary> ユニットアイコンテクスチャ </summary>
	public Texture2D UnitIconTex { get; set; }	
}
