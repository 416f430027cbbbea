/*
 * Grid route search built on a priority list of QueueData nodes, ordered by travelled cost plus
 * distance to the target, in the manner of A*. Each node keeps an anchor cell (prevIndex). When
 * the next cell can be reached from that anchor in one straight line that costs no more than going
 * through the current cell, cost is measured from the anchor, so the path is pulled into straight
 * segments. The public virtual methods hand off to the Simple* methods, which check indices, seed
 * a start node and run the shared SimpleSearch loop. That loop pops the cheapest node, tests
 * IsGoal and expands neighbours through AddQueueNextData, which records a step count per cell in a
 * visit list. RouteQueueData also records the anchors passed so a whole waypoint list can be
 * returned, and the SearchValidNear* methods reuse the same expansion as a flood outward from one
 * cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace nsRouteSearch
{

// 探索処理のベースクラス
public class SearchBase {
	/// <summary>
	/// One search node. goalIndex is the cell reached, prevIndex is the anchor where the last
	/// straight segment starts, lastStep is the cost up to that anchor, totalStep is the cost up to
	/// goalIndex, and targetStep is the estimated distance left. rootIndex is the first waypoint:
	/// it moves forward with each new cell while the anchor is still the start cell, and stays
	/// fixed once another cell becomes the anchor.
	/// </summary>
	protected class QueueData : IComparable<QueueData>{
		public int rootIndex{ get { return m_rootIndex; } }
		public int prevIndex{ get { return m_prevIndex; } }
		public int goalIndex{ get { return m_goalIndex; } }
		public float totalStep{ get { return m_totalStep; } }
		protected float lastStep{ get { return m_lastStep; } }
		public float targetStep{ get { return m_targetStep; } }
		public Direction lastDirection{ get { return m_lastDirection; } }
		/// <summary>
		/// Priority key used by CompareTo, and so by Queue.PopData: cost so far plus remaining
		/// distance.
		/// </summary>
		public float compareStep{ get { return this.totalStep + this.targetStep; } }

		private int	m_rootIndex, m_prevIndex, m_goalIndex;
		private float m_totalStep, m_lastStep, m_targetStep;
		private Direction m_lastDirection;

		public QueueData() : this(-1, -1, -1, -1.0f, 0.0f, Direction.None, 0.0f) {}
		public QueueData(QueueData a_other) : this(a_other.m_rootIndex, a_other.m_prevIndex, a_other.m_goalIndex, a_other.m_totalStep, a_other.m_lastStep, a_other.m_lastDirection, a_other.m_targetStep) {}
		public QueueData(int a_rootIndex) : this(a_rootIndex, -1, -1, 0.0f, 0.0f, Direction.None, 0.0f) {}
		public QueueData(int a_rootIndex, int a_prevIndex, int a_goalIndex, float a_totalStep, float a_lastStep, Direction a_lastDirection) : this(a_rootIndex, a_prevIndex, a_goalIndex, a_totalStep, a_lastStep, a_lastDirection, 0.0f) {}
		public QueueData(int a_rootIndex, int a_prevIndex, int a_goalIndex, float a_totalStep, float a_lastStep, Direction a_lastDirection, float a_targetStep) {
			m_rootIndex = a_rootIndex;
			m_prevIndex = a_prevIndex;
			m_goalIndex = a_goalIndex;
			m_totalStep = a_totalStep;
			m_lastStep = a_lastStep;
			m_lastDirection = a_lastDirection;
			m_targetStep = a_targetStep;
		}

		public QueueData MakeNext(GridMap a_map, int a_fromIndex, int a_nextIndex, DirectBase a_direct, Direction a_lastDirection){
			return this.MakeNext(a_map, a_fromIndex, a_nextIndex, a_direct, a_lastDirection, 0.0f);
		}

		/// <summary>
		/// Extends this node to a_nextIndex. directStep is one straight segment from the anchor
		/// plus lastStep, and detourStep is the step from the current cell plus totalStep. Example:
		/// lastStep 0, anchor to next 2.2, totalStep 1.0 and current to next 1.4 give directStep
		/// 2.2 and detourStep 2.4. The anchor is kept and the new totalStep is 2.2.
		/// </summary>
		public virtual QueueData MakeNext(GridMap a_map, int a_fromIndex, int a_nextIndex, DirectBase a_direct, Direction a_lastDirection, float a_targetStep){
			float directStep = a_direct.GetLinearStep(a_map, this.prevIndex, a_nextIndex) + this.lastStep, detourStep = a_direct.GetLinearStep(a_map, this.goalIndex, a_nextIndex) + this.totalStep;
			// If there is no straight line from the anchor, or it costs more, the current cell
			// becomes the new anchor and its totalStep becomes the new lastStep. rootIndex is left
			// unchanged.
			if(!a_direct.IsDirectly(a_map, this.prevIndex, a_nextIndex) || directStep > detourStep){
				// 経路の短縮のためルート変更
				return new QueueData(this.rootIndex, this.goalIndex, a_nextIndex, detourStep, this.totalStep, a_lastDirection, a_targetStep);
			}else{
				// 従来通り
				return new QueueData((this.prevIndex == a_fromIndex)? a_nextIndex: this.rootIndex, this.prevIndex, a_nextIndex, directStep, this.lastStep, a_lastDirection, a_targetStep);
			}
		}

		// データの簡易作成
		public virtual QueueData MakeNext(int a_fromIndex, int a_nextIndex, DirectBase a_direct, Direction a_lastDirection, bool a_isDirectly, float a_directStep, float a_detourStep){
			return this.MakeNext(a_fromIndex, a_nextIndex, a_direct, a_lastDirection, a_isDirectly, a_directStep, a_detourStep, 0.0f);
		}

		/// <summary>
		/// Same decision as the map-based MakeNext, but the caller supplies the straight-line
		/// answer and both segment costs instead of the map being queried.
		/// </summary>
		public virtual QueueData MakeNext(int a_fromIndex, int a_nextIndex, DirectBase a_direct, Direction a_lastDirection, bool a_isDirectly, float a_directStep, float a_detourStep, float a_targetStep){
			float directStep = a_directStep + this.lastStep, detourStep = a_detourStep + this.totalStep;
			if(!a_isDirectly || directStep > detourStep){
				return new QueueData(this.rootIndex, this.goalIndex, a_nextIndex, detourStep, this.totalStep, a_lastDirection, a_targetStep);
			}else{
				return new QueueData((this.prevIndex == a_fromIndex)? a_nextIndex: this.rootIndex, this.prevIndex, a_nextIndex, directStep, this.lastStep, a_lastDirection, a_targetStep);
			}
		}

		/// <summary>
		/// Nodes that Utility.IsFloatEqual judges equal at tolerance 0.0001 compare as 0; otherwise
		/// the sign of the difference orders them. A non-null node ranks above null.
		/// </summary>
		public int CompareTo(QueueData a_other)
		{
			if (a_other == null)	return 1;

			if(Utility.IsFloatEqual(this.compareStep, a_other.compareStep, 0.0001f)){
				return 0;
			}
			return Math.Sign(this.compareStep - a_other.compareStep);
		}

		// コスト面の比較関数
		public static bool operator <(QueueData a_left, QueueData a_right) {
			return a_left.compareStep < a_right.compareStep;
		}
		public static bool operator >(QueueData a_left, QueueData a_right){
			return a_left.compareStep > a_right.compareStep;
		}
	}

	/// <summary>
	/// Search node that also carries the list of anchor cells passed so far, so the final node can
	/// give back the full waypoint route. The list starts empty when a node is built from indices
	/// alone.
	/// </summary>
	protected class RouteQueueData : QueueData{
		private List<int> m_route;

		public RouteQueueData() : base(-1, -1, -1, -1.0f, 0.0f, Direction.None, 0.0f){
			m_route = new List<int>();
		}

		/// <summary>
		/// The route list is shared by reference, not copied. MakeNext copies it before appending,
		/// so nodes made from one parent do not see each other's additions.
		/// </summary>
		public RouteQueueData(RouteQueueData a_other) : base(a_other){
			m_route = a_other.m_route; // ルート記録は引き継ぐ
		}

		public RouteQueueData(int a_rootIndex) : base(a_rootIndex, -1, -1, 0.0f, 0.0f, Direction.None, 0.0f){
			m_route = new List<int>();
		}

		public RouteQueueData(int a_rootIndex, int a_prevIndex, int a_goalIndex, float a_totalStep, float a_lastStep, Direction a_lastDirection) : this(a_rootIndex, a_prevIndex, a_goalIndex, a_totalStep, a_lastStep, a_lastDirection, 0.0f){
		}

		public RouteQueueData(int a_rootIndex, int a_prevIndex, int a_goalIndex, float a_totalStep, float a_lastStep, Direction a_lastDirection, float a_targetStep) : base(a_rootIndex, a_prevIndex, a_goalIndex, a_totalStep, a_lastStep, a_lastDirection, a_targetStep){
			m_route = new List<int>();
		}
		public RouteQueueData(List<int> a_route, int a_rootIndex, int a_prevIndex, int a_goalIndex, float a_totalStep, float a_lastStep, Direction a_lastDirection) : this(a_route, a_rootIndex, a_prevIndex, a_goalIndex, a_totalStep, a_lastStep, a_lastDirection, 0.0f){
		}

		public RouteQueueData(List<int> a_route, int a_rootIndex, int a_prevIndex, int a_goalIndex, float a_totalStep, float a_lastStep, Direction a_lastDirection, float a_targetStep) : base(a_rootIndex, a_prevIndex, a_goalIndex, a_totalStep, a_lastStep, a_lastDirection, a_targetStep){
			m_route = a_route;
		}

		/// <summary>
		/// Same straight-or-new-anchor decision as QueueData.MakeNext, working on a copy of the
		/// route. When the current cell becomes the anchor it is appended, so the list collects the
		/// turning points in order.
		/// </summary>
		public override QueueData MakeNext(GridMap a_map, int a_fromIndex, int a_nextIndex, DirectBase a_direct, Direction a_lastDirection, float a_targetStep){
			float directStep = a_direct.GetLinearStep(a_map, this.prevIndex, a_nextIndex) + this.lastStep, detourStep = a_direct.GetLinearStep(a_map, this.goalIndex, a_nextIndex) + this.totalStep;
			List<int> route = new List<int>(m_route);
			if(!a_direct.IsDirectly(a_map, this.prevIndex, a_nextIndex) || directStep > detourStep){
				// 経路の短縮のためルート変更
				route.Add(this.goalIndex);
				return new RouteQueueData(route, this.rootIndex, this.goalIndex, a_nextIndex, detourStep, this.totalStep, a_lastDirection, a_targetStep);
			}else{
				// 従来通り
				return new RouteQueueData(route, (this.prevIndex == a_fromIndex)? a_nextIndex: this.rootIndex,
				                                 this.prevIndex, a_nextIndex, directStep, this.lastStep, a_lastDirection, a_targetStep);
			}
		}

		/// <summary>
		/// Recorded anchors followed by the reached cell, or null while goalIndex is -1. Each read
		/// builds a new list.
		/// </summary>
		public List<int> resultRoute{
			get{
				if(this.goalIndex == -1) return null;
				List<int> route = new List<int>(m_route);
				route.Add(this.goalIndex);
				return route;
			}
		}
	}

	// 自動処理用のキュー
	protected class Queue : List<QueueData> {
		public Queue() : base() {}

		// 先頭からデータ取り出し
		public QueueData PopData() {
			// Enumerable.Min orders by CompareTo with a linear scan, so each pop costs O(n).
			// Remove then takes out that same instance, since QueueData does not override Equals.
			QueueData result = this.Min();
			this.Remove(result);
			return result;
		}

		public void PushData(QueueData a_queueData){
			this.Add(a_queueData);
		}
	}

	public SearchBase(){
	}

	// 全体未調査時の探索メソッド
	public virtual int GetObjectiveIndex(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct){
		// The answer is the first waypoint on the path (rootIndex of the goal node), not the
		// target, or -1.
		return this.SimpleSearch(a_map, a_fromIndex, a_toIndex, a_direct);
	}
	
	/// <summary>
	/// Unlike GetObjectiveIndex, this still answers with a step toward the closest cell found when
	/// the target is not reached. The a_limitStep overload also bounds the expansion.
	/// </summary>
	public virtual int NearestSearch(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct){
		return this.SimpleNearestSearch(a_map, a_fromIndex, a_toIndex, a_direct);
	}
	public virtual int NearestSearch(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct, float a_limitStep){
		return this.SimpleNearestSearch(a_map, a_fromIndex, a_toIndex, a_direct, a_limitStep);
	}

	/// <summary>
	/// Returns the whole waypoint list instead of only the first step.
	/// </summary>
	public virtual List<int> GetObjectiveIndexList(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct){
		return this.SimpleSearchList(a_map, a_fromIndex, a_toIndex, a_direct);
	}
	
	public virtual List<int> NearestSearchList(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct){
		return this.SimpleNearestSearchList(a_map, a_fromIndex, a_toIndex, a_direct);
	}
	public virtual List<int> NearestSearchList(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct, float a_limitStep){
		return this.SimpleNearestSearchList(a_map, a_fromIndex, a_toIndex, a_direct, a_limitStep);
	}

	/// <summary>
	/// Finds the nearest reachable cell not in a_invalidList, moving only along a_directionEnum.
	/// </summary>
	public virtual int SearchValidNearGrid(GridMap a_map, int a_fromIndex, DirectBase a_direct,
	                                       IEnumerable<Direction> a_directionEnum, List<int> a_invalidList){
		return this.SimpleSearchValidNearGrid(a_map, a_fromIndex, a_direct, a_directionEnum, a_invalidList);
	}

	/// <summary>
	/// Returns up to a_getNum such cells, nearest first.
	/// </summary>
	public virtual List<int> SearchValidNearGrids(GridMap a_map, int a_fromIndex, DirectBase a_direct,
	                                              int a_getNum, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList){
		return this.SimpleSearchValidNearGrids(a_map, a_fromIndex, a_direct, a_getNum, a_directionEnum, a_invalidList);
	}

	// 標準の探索メソッド
	protected int SimpleSearch(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct){
		// Returns -1 when either index is off the map or a_direct says the target cannot be
		// approached. When from equals to, the target itself is the answer without a search.
		if(!this.IsIndexValid(a_map, a_fromIndex)) return -1;
		if(!this.IsIndexValid(a_map, a_toIndex)) return -1;
		if(!a_direct.IsApproachPossible(a_map, a_toIndex)) return -1;
		if(a_fromIndex == a_toIndex) return a_toIndex;

		// The seed stands on the start with the start as anchor and first waypoint, and targetStep
		// is the distance to the target.
		QueueData tmpData = this.SimpleSearch(new QueueData(a_fromIndex, a_fromIndex, a_fromIndex, 0.0f, 0.0f, Direction.All, a_direct.GetDistance(a_map, a_fromIndex, a_toIndex)),
			a_map, a_fromIndex, a_toIndex, a_direct);

		if(tmpData == null)	return -1;
		// Only a node standing on a_toIndex counts as success, since IsGoal is virtual and may
		// accept other nodes.
		return (tmpData.goalIndex == a_toIndex)? tmpData.rootIndex: -1;
	}
	
	protected List<int> SimpleSearchList(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct){
		if(!this.IsIndexValid(a_map, a_fromIndex)) return null;
		if(!this.IsIndexValid(a_map, a_toIndex)) return null;
		// There is no from == to shortcut here. The inner search then returns the seed, and the
		// route is just [a_fromIndex].
		if(!a_direct.IsApproachPossible(a_map, a_toIndex)) return null;

		RouteQueueData tmpData = this.SimpleSearch(new RouteQueueData(a_fromIndex, a_fromIndex, a_fromIndex, 0.0f, 0.0f, Direction.All, a_direct.GetDistance(a_map, a_fromIndex, a_toIndex)),
		                                           a_map, a_fromIndex, a_toIndex, a_direct) as RouteQueueData;

		if(tmpData == null)	return null;
		return tmpData.resultRoute;
	}

	/// <summary>
	/// -1 is the limit value passed when no limit is given.
	/// </summary>
	protected int SimpleNearestSearch(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct){
		return this.SimpleNearestSearch(a_map, a_fromIndex, a_toIndex, a_direct, -1.0f);
	}

	// 標準の最短探索メソッド
	protected int SimpleNearestSearch(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct, float a_limitStep){
		// IsApproachPossible is not checked, so an unapproachable target is still searched toward
		// and the closest cell can be chosen.
		if(!this.IsIndexValid(a_map, a_fromIndex)) return -1;
		if(!this.IsIndexValid(a_map, a_toIndex)) return -1;
		if(a_fromIndex == a_toIndex) return a_toIndex;

		// In nearest mode the inner search returns the best node seen even if the target is never
		// reached. After the checks above, null does not come back from it.
		QueueData tmpData = this.SimpleSearch(new QueueData(a_fromIndex, a_fromIndex, a_fromIndex, 0.0f, 0.0f, Direction.All, a_direct.GetDistance(a_map, a_fromIndex, a_toIndex)),
			a_map, a_fromIndex, a_toIndex, a_direct, true, a_limitStep);

		if(tmpData == null)	return -1;
		// If no node replaced the seed, this is the start cell itself.
		return tmpData.rootIndex;
	}
	
	protected List<int> SimpleNearestSearchList(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct){
		return this.SimpleNearestSearchList(a_map, a_fromIndex, a_toIndex, a_direct, -1.0f);
	}
	
	protected List<int> SimpleNearestSearchList(GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct, float a_limitStep){
		if(!this.IsIndexValid(a_map, a_fromIndex)) return null;
		if(!this.IsIndexValid(a_map, a_toIndex)) return null;

		// Same as SimpleNearestSearch but keeps the route, which ends at the closest cell found
		// and not necessarily at a_toIndex.
		RouteQueueData tmpData = this.SimpleSearch(new RouteQueueData(a_fromIndex, a_fromIndex, a_fromIndex, 0.0f, 0.0f, Direction.All, a_direct.GetDistance(a_map, a_fromIndex, a_toIndex)),
		                                           a_map, a_fromIndex, a_toIndex, a_direct, true, a_limitStep) as RouteQueueData;

		if(tmpData == null)	return null;
		return tmpData.resultRoute;
	}

	private QueueData SimpleSearch(QueueData a_firstData, GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct){
		return this.SimpleSearch(a_firstData, a_map, a_fromIndex, a_toIndex, a_direct, false, -1.0f);
	}

	// 探索処理の関数
	private QueueData SimpleSearch(QueueData a_firstData, GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct, bool a_IsNearestSearch, float a_limitStep){
		if(!this.IsIndexValid(a_map, a_fromIndex)) return null;
		if(!this.IsIndexValid(a_map, a_toIndex)) return null;
		if(a_fromIndex == a_toIndex) return a_firstData;

		// 調査済みリストの初期化
		List<float> visitList = new List<float>();
		// visitList holds the step recorded per cell: 0 for the start and -1 for cells not yet
		// queued. AddQueueNextData reads and updates it.
		for(uint i = 0; i < a_map.size; i++){
			visitList.Add(a_fromIndex == i? 0: -1);
		}

		// 移動候補キューの初期化
		Queue moveQueue = new Queue();
		moveQueue.PushData(a_firstData);
		// Each pass takes the queued node with the smallest cost plus remaining distance.
		while(moveQueue.Count > 0){
			QueueData nowData = moveQueue.PopData();
			// Once DirectBase.IsLessStep(a_limitStep, totalStep) is false, the whole search stops,
			// not just this node, and the rest of the queue is left unchecked.
			if(!DirectBase.IsLessStep(a_limitStep, nowData.totalStep))	break;
			// a_direct.isObject is passed along for overrides; the base IsGoal only compares
			// goalIndex with a_toIndex.
			if(this.IsGoal(a_fromIndex, a_toIndex, nowData, a_direct.isObject)){
				return nowData;
			}
			// 最短離間
			if(a_IsNearestSearch){
				// a_firstData is reused as the best node so far. It is replaced when IsLessStep
				// holds for the targetSteps, or when the targetSteps match within 0.0001 and
				// IsLessStep holds for the totalSteps.
				if(DirectBase.IsLessStep(a_firstData.targetStep, nowData.targetStep)){
					a_firstData = nowData;
				}else if(Utility.IsFloatEqual(a_firstData.targetStep, nowData.targetStep, 0.0001f) && DirectBase.IsLessStep(a_firstData.totalStep, nowData.totalStep)){
					a_firstData = nowData;
				}
			}

			// Expansion always uses the Direction.Move8 set and passes a_toIndex, so new nodes get
			// a targetStep.
			this.AddQueueNextData(moveQueue, visitList, a_map, a_fromIndex, a_toIndex, a_direct, Direction.Move8, nowData);
		}

		// Queue exhausted or limit reached: nearest mode returns the best node seen, and plain
		// mode reports failure with null.
		if(a_IsNearestSearch){
			return a_firstData;
		}else{
			return null;
		}
	}

	// 次の移動候補の追加
	protected void AddQueueNextData(Queue a_queue, List<float> a_visitList, GridMap a_map, int a_fromIndex, int a_toIndex, DirectBase a_direct, IEnumerable<Direction> a_directionEnum, QueueData a_nowData){
		// One candidate per direction from the current cell. It is queued only if it passes two
		// DirectBase.IsLessStep checks, one against the current node's totalStep and one against
		// the cell's visitList entry.
		foreach(Direction direction in a_directionEnum){
			// Directions that leave the map, or cannot be moved along directly from the current
			// cell, are skipped.
			int tmpIndex = a_map.GetIndexDirection(a_nowData.goalIndex, direction);
			if(!this.IsIndexValid(a_map, tmpIndex)){
				continue;
			}else if(!a_direct.IsDirectly(a_map, a_nowData.goalIndex, tmpIndex)){
				continue;
			}

			QueueData addQueue;
			// targetStep is only filled in when a_toIndex is a valid cell; the overload that
			// passes -1 leaves it at 0.
			if(!this.IsIndexValid(a_map, a_toIndex)){
				// No target cell, so no goal distance
				addQueue = a_nowData.MakeNext(a_map, a_fromIndex, tmpIndex, a_direct, direction);
			}else{
				// Goal distance is added so the search moves toward the target
				float targetStep = a_direct.GetDistance(a_map, tmpIndex, a_toIndex);
				addQueue = a_nowData.MakeNext(a_map, a_fromIndex, tmpIndex, a_direct, direction, targetStep);
			}

			// キューに登録した最小ステップを超えているなら追加しない
			if(DirectBase.IsLessStep(a_nowData.totalStep, addQueue.totalStep)) continue;

			// 調査予定地の記録に差がないなら追加しない
			if(!DirectBase.IsLessStep(a_visitList[addQueue.goalIndex], addQueue.totalStep)) continue;

			// ステップ数記録と追加
			a_visitList[addQueue.goalIndex] = addQueue.totalStep;
			// The cell's record was just overwritten, so any later candidate for this cell is
			// checked against this totalStep.
			a_queue.PushData(addQueue);
		}
	}

	protected int SimpleSearchValidNearGrid(GridMap a_map, int a_fromIndex, DirectBase a_direct, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList){
		if(!this.IsIndexValid(a_map, a_fromIndex)) return -1;

		// 調査済みリストの初期化
		List<float> visitList = new List<float>();
		for(uint i = 0; i < a_map.size; i++){
			visitList.Add(a_fromIndex == i? 0: -1);
		}

		// 移動候補キューの初期化
		Queue moveQueue = new Queue();
		// The seed has targetStep 0 and the expansion passes no target, so nodes leave the queue
		// by travelled cost alone.
		QueueData firstData = new QueueData(a_fromIndex, a_fromIndex, a_fromIndex, 0.0f, 0.0f, Direction.None);
		moveQueue.PushData(firstData);
		while(moveQueue.Count > 0){
			QueueData nowData = moveQueue.PopData();
			// The start cell itself is returned when it is not in a_invalidList.
			if(!a_invalidList.Contains(nowData.goalIndex)) return nowData.goalIndex;
			// 次の移動候補を登録
			this.AddQueueNextData(moveQueue, visitList, a_map, a_fromIndex, a_direct, a_directionEnum, nowData);
		}
		// -1 when every reachable cell is listed as invalid.
		return -1;
	}

	protected List<int> SimpleSearchValidNearGrids(GridMap a_map, int a_fromIndex, DirectBase a_direct, int a_getNum, IEnumerable<Direction> a_directionEnum, List<int> a_invalidList){
		if(!this.IsIndexValid(a_map, a_fromIndex)) return null;

		List<int> resultList = new List<int>();
		// 調査済みリストの初期化
		List<float> visitList = new List<float>();
		for(uint i = 0; i < a_map.size; i++){
			visitList.Add(a_fromIndex == i? 0: -1);
		}
		
		// 移動候補キューの初期化
		Queue moveQueue = new Queue();
		QueueData firstData = new QueueData(a_fromIndex, a_fromIndex, a_fromIndex, 0.0f, 0.0f, Direction.None);
		moveQueue.PushData(firstData);
		while(moveQueue.Count > 0){
			QueueData nowData = moveQueue.PopData();
			if(!a_invalidList.Contains(nowData.goalIndex)){
				resultList.Add(nowData.goalIndex);
				// An a_getNum of 0 or less still returns after the first valid cell, with one
				// entry.
				if(resultList.Count >= a_getNum){
					return resultList;
				}
			}
			// 次の移動候補を登録
			this.AddQueueNextData(moveQueue, visitList, a_map, a_fromIndex, a_direct, a_directionEnum, nowData);
		}
		// Fewer than a_getNum entries, possibly none, when the reachable area runs out.
		return resultList;
	}

	protected virtual bool IsGoal(int a_fromIndex, int a_toIndex, QueueData a_nowData){
		return this.IsGoal(a_fromIndex, a_toIndex, a_nowData, false);
	}

	/// <summary>
	/// The base goal test ignores a_isObject.
	/// </summary>
	protected virtual bool IsGoal(int a_fromIndex, int a_toIndex, QueueData a_nowData, bool a_isObject){
		return a_nowData.goalIndex == a_toIndex;
	}
	
	/// <summary>
	/// Used by the flood searches, which have no target cell.
	/// </summary>
	protected void AddQueueNextData(Queue a_queue, List<float> a_visitList, GridMap a_map, int a_fromIndex, DirectBase a_direct, IEnumerable<Direction> a_directionEnum, QueueData a_nowData){
		AddQueueNextData(a_queue, a_visitList, a_map, a_fromIndex, -1, a_direct, a_directionEnum, a_nowData);
	}
	
	// 指定のインデックスが有効かどうか
	protected virtual bool IsIndexValid(GridMap a_map, int a_index){
		// Every index check in this class goes through this virtual method, so an override can
		// exclude cells from all searches.
		return a_map.IsIndexValid(a_index);
	}
}

}
