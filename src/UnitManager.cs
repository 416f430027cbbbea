/*
 * Abstract base for one side's unit management, where many members just forward to an inner
 * MultiBattleUnitManager. IndividualUnitManager components are created lazily per index from the
 * subclass's character object, wired to the inner per-index manager and cached. Start must run
 * before GetIndividualUnitManager, because the cache dictionary is created there. Subclasses
 * supply the character objects and controllers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ユニット管理の基底クラス.
/// </summary>
public abstract class UnitManager : MonoBehaviour
{
	/*スタティック変数・定数群*/

	//ユニットの最大所持数
	public const int SIZE_MAX = 40;

	//最大数
	public const int UNIT_MAX = 40;

	/*フィールド変数*/
	private Dictionary <int ,IndividualUnitManager> m_IndividualManagers;//子がもつ親(1つの子は複数の親を持つことはない)
	public BattleSide battleSide {
		get{ return multiBattleUnitManager.battleSide;}
		set{ multiBattleUnitManager.battleSide=value;}
	}

	/// <summary>
	/// Returns the cached manager for a_index if present. Otherwise it fetches the character,
	/// reuses or adds its IndividualUnitManager, and links it to the inner per-index manager and
	/// this side before caching it. Returns null, without caching, when no character exists for the
	/// index.
	/// </summary>
	public IndividualUnitManager GetIndividualUnitManager ( int a_index )
	{
		if ( m_IndividualManagers.ContainsKey (a_index)) {
			return m_IndividualManagers [a_index];
		}
		//指定された GameObject が見つからない場合に null を返します。
		GameObject individualobj = GetCharacter(a_index);
		if (individualobj == null) {
			return null;
		}
		IndividualUnitManager individual= individualobj.GetComponent<IndividualUnitManager>();

		if (individual == null) {
			individual = individualobj.AddComponent<IndividualUnitManager> ();
		}

		individual.multiBattleIndividualUnitManager = multiBattleUnitManager.GetIndividualUnitManager(a_index);
		individual.battleSide = battleSide;
		individual.parentId = a_index;
		m_IndividualManagers.Add (a_index, individual);
		return individual;
	}

	/// <summary>
	/// Yields only managers already requested through GetIndividualUnitManager.
	/// </summary>
	public IEnumerable<IndividualUnitManager> individualUnitManagers {
		get {
			foreach(var manager in m_IndividualManagers){
				yield return manager.Value;
			}		
		}
	}

	/*プロパティ*/
	public int totalReserveCost {
		get{ return multiBattleUnitManager.totalReserveCost;}
	}
	public int totalSize {
		get{ return multiBattleUnitManager.totalSize;}
	}
	public int totalCompleteSize {
		get{ return multiBattleUnitManager.totalCompleteSize;}
	}

	//ユニット管理クラスが提供するメンバ関数.



	/**
	 * @brief ユニットの総数が指定以上か判定する.
	 * @param[in] ユニットのサイズ.
	 */
	public bool TotalSizeMet(int size)
	{
		return multiBattleUnitManager.TotalSizeMet(size);
	}



	/**
	 * @brief コストを持っているか判定する.
	 * @param[in] コスト.
	 */
	public bool CostMet(int cost)
	{
	return multiBattleUnitManager.CostMet(cost);
	}



	/**
	 * @brief コストを消費する.
	 * @description ハートを消費するときの結合デリゲート.
	 * @param * heartGauge (HeartGauge)ハート数値が入っている変数.
	 */
	public Action<int> ConsumeHeart {
		// Both the getter and the setter go straight to the inner manager, so assigning here sets
		// the delegate that manager holds.
		get{ return multiBattleUnitManager.ConsumeHeart;}
		set{ multiBattleUnitManager.ConsumeHeart=value;}
	}
	/**
	 * @brief 消費したコスト分、回復する
	 * @description ハートを回復するときの結合デリゲート.
	 * @param * heartGauge (Func)ハートが入っている変数.
	 */
	protected Func<int> GetHeart {
		get{ return multiBattleUnitManager.GetHeart;}
		set{ multiBattleUnitManager.GetHeart=value;}
	}
	/**
	 * @brief 現在のハート値を返す
	 * @description 
	 * @param * heartGauge (Func)ハートが入っている変数.
	 */
	protected int heart{
		get{ return multiBattleUnitManager.heart;}
	}

	/// <summary>
	/// Sums unitNum over cached managers only, so it stays 0 until managers are requested. For
	/// example, managers with 3 and 5 units give 8.
	/// </summary>
	public int allNum
	{
		get
		{
			int num = 0;
			foreach( IndividualUnitManager t_IndividualManager in individualUnitManagers )
			{
				num += t_IndividualManager.unitNum;
			}
			return num;
		}
	}

	public List<int> GetPositions(){
		return multiBattleUnitManager.GetPositions();
	}
	public List<int> GetPositions( int a_index ){
		return multiBattleUnitManager.GetPositions(a_index);
	}
	//継承クラスに定義させるメソッド群です.

	/**
	 * @brief ユニットのインスタンスを返す.
	 */
	protected abstract GameObject GetCharacter( int a_index );


	public abstract BaseController GetCharacterController( int a_index );


	void Start(){
		m_IndividualManagers = new Dictionary<int, IndividualUnitManager>();
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
	}
	private MultiBattleUnitManager multiBattleUnitManager = new MultiBattleUnitManager();
	public MultiBattleUnitManager GetMultiBattleUnitManager(){
		return multiBattleUnitManager;
	}
}
