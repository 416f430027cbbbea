/*
 * Runs queued work on a fixed number of coroutines on one MonoBehaviour, taking units from the
 * front of a shared list. Enumerator units run as nested coroutines that their worker waits for,
 * while Action units run inline; Count adds queued units to running enumerators. Cancel sets a
 * flag under which workers run each unit's cancel action instead of its work, and queues a
 * terminator that clears the flag once reached. Start must be called to spawn the workers, and
 * each call spawns another m_num.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class GarbezaWorkSystem
{
    class Unit
    {
        public object m_action; // IEnumerator or Action
        public System.Action m_cancelAction;
        public Unit(object action, System.Action cancelAction)
        {
            m_action = action;
            m_cancelAction = cancelAction;
        }
    }

    private List<Unit> m_workList = new List<Unit>();
    /// <summary>
    /// Number of worker coroutines each Start call launches.
    /// </summary>
    private int m_num;
	private MonoBehaviour m_mono;
	/// <summary>
	/// Enumerator units currently running; Actions finish inline and never count.
	/// </summary>
	private int m_activeCount;
    private bool m_isCancel;

    public int Count { get { return m_workList.Count + m_activeCount; } }

    public GarbezaWorkSystem(MonoBehaviour mono, int num)
    {
        m_mono = mono;
        m_num = num;
    }

    public void Add(IEnumerator enumerator)
    {
        m_workList.Add(new Unit(enumerator, null));
    }
    public void Add(IEnumerator enumerator, System.Action calcelAction)
    {
        m_workList.Add(new Unit(enumerator, calcelAction));
    }
    public void Add(System.Action action)
    {
        m_workList.Add(new Unit(action, null));
    }
    public void Add(System.Action action, System.Action calcelAction)
    {
        m_workList.Add(new Unit(action, calcelAction));
    }
    public void Cancel()
    {
        m_isCancel = true;
    	// The terminator is its own cancel action, so it clears the flag even while cancelling:
    	// units queued before Cancel are cancelled, units added after it run normally, and running
    	// enumerators are not stopped.
    	Add(CancelTerminator, CancelTerminator);
    }
    public void CancelTerminator()
    {
    	m_isCancel = false;
    }

    public void Start()
    {
        for (int i = 0; i < m_num; ++i)
        {
            m_mono.StartCoroutine(MicroThread());
        }
    }

    private IEnumerator MicroThread()
    {
        while (true)
        {
            if (m_workList.Count <= 0)
            {
                // On an empty queue the worker waits one frame; a worker that runs Actions or
                // cancels units does not yield between them, so many can finish in one frame.
                yield return null;
                continue;
            }

            Unit unit = m_workList[0];
            m_workList.RemoveAt(0);

            if (m_isCancel)
            {
                if (unit.m_cancelAction != null)
                    unit.m_cancelAction.Invoke();
                continue;
            }

            if (unit.m_action is IEnumerator)
            {
				m_activeCount++;
                // Yielding the started coroutine keeps this worker busy until the unit finishes.
                yield return m_mono.StartCoroutine((IEnumerator)unit.m_action);
				m_activeCount--;
            }
            else if (unit.m_action is System.Action)
            {
                ((System.Action)unit.m_action)();
            }
        }
    }
}
