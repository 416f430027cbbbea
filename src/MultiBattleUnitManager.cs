/*
 * Holds one side's individual unit managers keyed by parent id, creates them on demand, and sums
 * their reserve cost, size and completed size. Heart values come through the GetHeart and
 * ConsumeHeart delegates, and GetHeart must be assigned before heart or the one-argument CostMet
 * is used. GetPositions gathers the position lists of every individual manager except the one
 * whose parentId matches the argument.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiBattleUnitManager
{
	public const int SIZE_MAX = 40; //大きさ
	public const int UNIT_MAX = 40; //ユニット最大数
	public BattleSide battleSide; // 陣営
	Dictionary<int, MultiBattleIndividualUnitManager> m_IndividualManagers = new Dictionary<int, MultiBattleIndividualUnitManager>();

	//現ハート保持量を更新して使用しているハート量を差し引く
	public System.Action<int> ConsumeHeart;
	//現ハート保持量を取得する
	public System.Func<int> GetHeart;


	//個別ユニットマネージャ管理動作
	public MultiBattleIndividualUnitManager GetIndividualUnitManager(int a_index)
	{
		if (m_IndividualManagers.ContainsKey(a_index)) {
			return m_IndividualManagers[a_index];
		}
		MultiBattleIndividualUnitManager l_mng = new MultiBattleIndividualUnitManager();
		// The manager copies battleSide when it is created; later changes to this battleSide do
		// not reach managers that already exist.
		l_mng.battleSide = this.battleSide;
		l_mng.parentId = a_index;
		m_IndividualManagers.Add(a_index, l_mng);

		return l_mng;
	}
	public IEnumerable<MultiBattleIndividualUnitManager> individualUnitManagers {
		get {
			foreach (KeyValuePair<int, MultiBattleIndividualUnitManager> pair in m_IndividualManagers) {
				yield return pair.Value;
			}
		}
	}

	//用意されたユニット対象のハートの総数
	public int totalReserveCost {
		get {
			int l_value = 0;
			foreach (MultiBattleIndividualUnitManager l_mng in individualUnitManagers) {
				l_value += l_mng.reserveCost;
			}
			return l_value;
		}
	}
	public int heart {
		get { return GetHeart(); }
	}
	//用意されたユニット対象の総大きさ
	public int totalSize {
		get {
			int l_size = 0;
			foreach (MultiBattleIndividualUnitManager l_mng in individualUnitManagers) {
				l_size += l_mng.totalSize;
			}
			return l_size;
		}
	}
	//用意されたユニット対象の生存している完成済みユニットの総大きさ
	public int totalCompleteSize {
		get {
			int l_size = 0;
			foreach(MultiBattleIndividualUnitManager l_mng in individualUnitManagers) {
				l_size += l_mng.totalCompleteSize;
			}
			return l_size;
		}
	}
	//用意されたユニットの大きさが足りたかの返答
	public bool TotalSizeMet(int size)
	{
		// Example: with totalSize 36, a size of 4 passes (40 ≤ 40) and a size of 5 fails.
		return totalSize + size <= SIZE_MAX;
	}
	//コストが足りたかの返答
	public bool CostMet(int cost)
	{
		return (cost <= heart);
	}
	//コストが足りたかの返答(現時点での情報を得たい関係で上の奴に加えて直接数値を入れる
	public bool CostMet(int currentHeart, int cost)
	{
		return (cost <= currentHeart);
	}
	public List<int> GetPositions()
	{
		// The parameterless overload still skips a manager whose parentId is 0.
		return GetPositions(0);
	}
	public List<int> GetPositions(int a_index)
	{
		//(index: parentId(自身のplayerId / enermyId))
		//キャラクター関係なく一部入り混じったものを配置移動させる方針
		List<int> l_list = new List<int>();
		foreach (MultiBattleIndividualUnitManager l_mng in individualUnitManagers) {
			// Skips the manager for the given parent so that its own units' cells are left out.
			if (l_mng.parentId == a_index) {
				continue;
			}
			l_list.AddRange(l_mng.positions);
		}
		return l_list;
	}
}
