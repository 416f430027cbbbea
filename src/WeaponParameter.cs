using UnityEngine;
/// <summary>
/// このクラスは武器パラメーター
/// </summary>
public class WeaponParameter{
    
	private string weaponId;			// 武器ID
	private	WeaponType weaponType;		// 武器属性
	private int attack;					// 攻撃力
	private	AttackType attackType;		// 攻撃方法
	private	RangeType rangeType;		// 射程
	private float attackRange;			// 攻撃範囲
	private	int luck;					// 武器幸運
	private int unit;					// 
	private WeaponData weaponData;		// 武器データクラス
    
	/// <summary>
	/// Several names share a value: Simultaneous equals Single and Chain equals ThreeChain, so
	/// switches cannot list both names of a pair as separate cases.
	/// </summary>
	public	enum	AttackType{
		Simultaneous		=	1,		//	単体攻撃
		Single				=	1,		//	単体攻撃
		Triple				=	2,		//	3回連続攻撃
		FiveTimes			=	3,		//	5回連続攻撃
		Chain				=	4,		//	通常連鎖攻撃
		ThreeChain			=	4,		//	通常連鎖攻撃
		FiveChain			=	5,		//	5人連鎖攻撃
		SevenChain			=	6,		//	7人連鎖攻撃
		Double				= 7,		// 2回連続攻撃
		Quadruple			= 8,		// 4回連続攻撃
		SixTimes			= 9,		// 6回連続攻撃
		SevenTimes			= 10,		// 7回連続攻撃
		EightTimes			= 11,		// 8回連続攻撃
		NineTimes			= 12,		// 9回連続攻撃
		TwoChain			= 13,		// 2人連鎖攻撃
		FourChain			= 14,		// 4人連鎖攻撃
		SixChain			= 15,		// 6人連鎖攻撃
		EightChain			= 16,		// 8人連鎖攻撃
		NineChain			= 17,		// 9人連鎖攻撃
		Unknown				= 18,		// Unknown用
	}
	
	public	enum	RangeType{
		Near				= 1,		// 近距離
		Middle				= 2,		// 中距離
		Far					= 3,		// 遠距離
	}

	/// <summary>
	/// WeaponParameterのコンストラクタです
	/// </summary>
	public WeaponParameter(){
	}

	/// <summary>
	/// 武器IDをセットする
	/// </summary>
	public void SetWeaponId(string id){
		weaponId = id;
	}

	/// <summary>
	/// 射程種類をセットする
	/// </summary>
	public void SetRangeType(RangeType type){
		rangeType = type;
	}
    
	/// <summary>
	/// 属性をセットする
	/// </summary>
	public void SetWeaponType(WeaponType type){
		weaponType = type;
	}

	/// <summary>
	/// 攻撃力をセットする
	/// </summary>
	public void SetAttack(int attack){
		this.attack = attack;
	}

	/// <summary>
	/// 攻撃方法をセットする
	/// </summary>
	public void SetAttackType(AttackType type){
		attackType = type;
	}

	/// <summary>
	/// 攻撃範囲をセットする
	/// </summary>
	public void SetAttackRange(float range){
		attackRange = range;
	}
    
	/// <summary>
	/// 幸運をセットする
	/// </summary>
	public void SetLuck(int luck){
		this.luck = luck;
	}

	/// <summary>
	/// ユニットをセットをセットする
	/// </summary>
	public void SetUnit(int unit){
		this.unit = unit;
	}

	/// <summary>
	/// 武器データクラスをセットする
	/// </summary>
	void SetData(WeaponData a_weaponData){
		weaponData = a_weaponData;
	}

	/// <summary>
	/// 武器IDを取得する
	/// </summary>
	public string GetWeaponId(){
		return weaponId;
	}

	/// <summary>
	/// 射程種類を取得する
	/// </summary>
	public RangeType GetRangeType(){
		return rangeType;
	}

	/// <summary>
	/// 属性を取得する
	/// </summary>
	public WeaponType GetWeaponType(){
		return weaponType;
	}

	/// <summary>
	/// 攻撃力を取得する
	/// </summary>
	public int GetAttack(){
		return attack;
	}

	/// <summary>
	/// 攻撃方法を取得する
	/// </summary>
	public AttackType GetAttackType(){
		return attackType;
	}

	/// <summary>
	/// 攻撃範囲を取得する
	/// </summary>
	public float GetAttackRange(){
		return attackRange;
	}

	/// <summary>
	/// 幸運を取得する
	/// </summary>
	public int GetLuck(){
		return luck;
	}

	/// <summary>
	/// ユニットを取得する
	/// </summary>
	public int GetUnit(){
		return unit;
	}

	/// <summary>
	/// 武器データクラスを取得する
	/// </summary>
	public WeaponData GetData(){
		return weaponData;
	}

    /// <summary>
    /// 武器パラメーター生成
    /// </summary>
    /// <param name="a_weaponData">武器パラメーター</param>
	static public WeaponParameter Make(WeaponData a_weaponData){
		WeaponParameter paramater = new WeaponParameter();
		paramater.SetAttack(a_weaponData.NowAttack);
		paramater.SetRangeType(a_weaponData.RangeType);
		paramater.SetAttackRange(a_weaponData.Range);
		paramater.SetLuck(a_weaponData.Luck);
		paramater.SetUnit(a_weaponData.UnitId);
		paramater.SetWeaponType(a_weaponData.WeaponType);
		paramater.SetAttackType(a_weaponData.AttackType);
		paramater.SetWeaponId(a_weaponData.ModelId);
		paramater.SetData(a_weaponData);
		return paramater;
	}
}
