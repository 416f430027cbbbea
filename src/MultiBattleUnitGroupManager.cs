/*
 * Tracks the units of one group and gives each active unit a formation offset. AddUnit registers a
 * unit index, and m_order maps it to its slot in m_orderData. RemoveUnit only marks that slot
 * invalid, so slots are never freed and a re-added unit reuses its old slot. Every add or remove
 * reruns UpdateOffset, which renumbers valid slots in insertion order and rebuilds the offset
 * table for that count. GetPositionOffset then looks up a unit's order in that table.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiBattleUnitGroupManager
{
	//処理
	class OrderData
	{
		public int unitIndex;
		public int order;
		public bool valid;
		public OrderData(int a_unitIndex)
		{
			unitIndex = a_unitIndex;
			order = 0;
			valid = true;
		}

		//パブリックメソッド
		public void SetValid(bool a_value)
		{
			valid = a_value;
		}
		public void SetOrder(int a_value)
		{
			order = a_value;
		}
	}

	//変数
	int m_index;
	MultiBattleIndividualUnitManager m_unitManager;
	List<Vector3> m_offset;
	Dictionary<int, int> m_order;
	List<OrderData> m_orderData;

	public MultiBattleUnitGroupManager(int a_index, MultiBattleIndividualUnitManager a_unitManager)
	{
		m_index = a_index;
		m_unitManager = a_unitManager;
		m_offset = new List<Vector3>();
		m_order = new Dictionary<int, int>();
		m_orderData = new List<OrderData>();
	}

	/// <summary>
	/// Gives the slot capacity by unit size: SMALL holds four, MIDDLE two, LAEGE one, and any other
	/// size none.
	/// </summary>
	public static int MaxUnitNum(UnitData.SIZE a_size)
	{
		switch (a_size)
		{
			case UnitData.SIZE.SMALL:			return 4;
			case UnitData.SIZE.MIDDLE:			return 2;
			case UnitData.SIZE.LAEGE:			return 1;
			default:	return 0;
		}
	}

	//プロパティ
	public int index { get { return m_index; } }
	public MultiBattleIndividualUnitManager unitManager { get { return m_unitManager; } }

	//パブリックメソッド
	public void Clear()
	{
		m_offset.Clear();
		m_order.Clear();
		m_orderData.Clear();
	}

	public bool IsValid()
	{
		// A group with no registered units counts as inactive.
		if(m_orderData.Count == 0) {
			return false;
		}
		//誰か一人でも生存してたらグループは活動中
		foreach(OrderData l_data in m_orderData) {
			if(l_data.valid) {
				return true;
			}
		}
		return false;
	}

	public Vector3 GetPositionOffset(int a_unitIndex)
	{
		if(!m_order.ContainsKey(a_unitIndex)) {
			return Vector3.zero;
		}
		OrderData l_data = m_orderData[m_order[a_unitIndex]];
		// Returns zero when the order has no entry, for example when more than four units are
		// valid and no offsets were built.
		if(l_data.order >= m_offset.Count) {
			return Vector3.zero;
		}
		return m_offset[l_data.order];
	}

	public bool AddUnit(int a_unitIndex, UnitData.SIZE a_size)
	{
		//既に持っている場合はValid化
		if(m_order.ContainsKey(a_unitIndex)) {
			m_orderData[m_order[a_unitIndex]].SetValid(true);
			UpdateOffset();
			return true;
		}

		// Capacity counts invalid slots too. Example: a SMALL group with four slots, one of them
		// removed, still refuses a fifth new unit index.
		if(m_orderData.Count >= MaxUnitNum(a_size)) {
			return false;
		}

		m_order.Add(a_unitIndex, m_orderData.Count);
		m_orderData.Add(new OrderData(a_unitIndex));
		UpdateOffset();
		return true;
	}

	public bool RemoveUnit(int a_unitIndex)
	{
		if(!m_order.ContainsKey(a_unitIndex)) {
			return false;
		}

		//Validを切ることでもう２度と呼ばれないように
		m_orderData[m_order[a_unitIndex]].SetValid(false);
		UpdateOffset();
		return true;
	}

	//プライベートメソッド
	void UpdateOffset()
	{
		m_offset.Clear();

		//有効なユニットの並び順を更新
		int l_order = 0;
		for(int index = 0; index < m_orderData.Count; ++index) {
			if(m_orderData[index].valid) {
				// Only valid units get consecutive orders 0, 1, 2 and so on, and l_order ends as
				// their count.
				m_orderData[index].SetOrder(l_order++);
			}
		}

		//並び順から座標オフセット更新
		switch(l_order) {
			case 1:
				m_offset.Add(new Vector3(0f, 0f, 0f));
				break;
			case 2:
				m_offset.Add(new Vector3(-0.25f, 0f, 0.125f));
				m_offset.Add(new Vector3(0.25f, 0f, -0.125f));
				break;
			case 3:
				m_offset.Add(new Vector3(-0.25f, 0f, -0.125f));
				m_offset.Add(new Vector3(0.25f, 0f, -0.25f));
				m_offset.Add(new Vector3(0.125f, 0f, 0.25f));
				break;
			case 4:
				m_offset.Add(new Vector3(-0.1875f, 0f, -0.3125f));
				m_offset.Add(new Vector3(0.3125f, 0f, -0.1875f));
				m_offset.Add(new Vector3(0.1875f, 0f, 0.3125f));
				m_offset.Add(new Vector3(-0.3125f, 0f, 0.1875f));
				break;
		}
	}
}
