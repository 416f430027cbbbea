/*
 * Runs a queue of polled tasks on a MonoBehaviour. AddTask appends a Func<bool> with an optional
 * finish callback, and PlayTask installs a State delegate that Update calls each frame. The
 * current task is polled until it returns true; then its callback runs and the index moves on.
 * After the last task, TaskTerminate calls the all-finish callback, clears the queue and can
 * destroy the component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// タスクプレイヤー.
/// </summary>
public class TaskPlayer : MonoBehaviour
{
    /// <summary>
    /// Stays null until PlayTask, so Update does nothing before then.
    /// </summary>
    private Action State;
    private bool m_IsDestroy;
    private bool m_IsPlayTask;

    /// プロパティ
    public bool IsPlayTask() { return m_IsPlayTask; }

    void Awake()
    {
      // The lists are created here, so AddTask on a component whose Awake has not yet run finds
      // FuncList null.
      TaskAllFinishCallback = null;

      m_IsPlayTask   = false;
      m_IsDestroy    = false;
      FuncList       = new List<Func<bool>>();
      FuncFinishCallbackList = new List<Action>();
    }
    
    void Update()
    {
      if(State == null)
      {
        return;
      }
      State();
    }
    
    private Action TaskAllFinishCallback;
    private int    m_Count;

	// update
	private List<Func<bool>> FuncList;
	private List<Action>     FuncFinishCallbackList;
	
    
    private void TaskTerminate()
    {
		// The all-finish callback runs before the lists are cleared, so any task it adds is wiped
		// straight after.
		if( TaskAllFinishCallback != null )
		{
			TaskAllFinishCallback();
		}
      State     = null;
      m_Count   = 0;
      FuncList.Clear();
      FuncFinishCallbackList.Clear();

      if(m_IsDestroy)
      {
        // Destroy(this) removes only this component; its GameObject stays.
        Destroy(this);
      }
    }

    /// <summary>
    /// Add the task.
    /// </summary>
    /// <param name="TaskFunc">Task func.</param>
	/// <param name="FinishCallback">Finish callback.</param>
	public void AddTask( Func<bool> TaskFunc , Action FinishCallback = null )
    {
      FuncList.Add(TaskFunc);
      FuncFinishCallbackList.Add(FinishCallback);
    }

    /// <summary>
    /// Tasks the func.
    /// </summary>
    /// <param name="TaskFunc">Task func.</param>
	/// <param name="FinishCallback">Finish callback.</param>
	public void SubTask( Func<bool> TaskFunc, Action FinishCallback = null)
    {
      // Only the first matching entry is nulled, not removed, so the task list, the callback list
      // and m_Count stay aligned by index.
      for(int i = 0; i < FuncList.Count; i++)
      {
        if(FuncList[i] == TaskFunc)
        {
			FuncList[i]   = null;
			FuncFinishCallbackList[i] = null;
          	return;
        }
      }
    }

    /// <summary>
    /// Alls the taskList clear.
    /// </summary>
    public void AllClearTask()
    {
      // Clearing goes through TaskTerminate, so it also fires the all-finish callback and may
      // destroy the component.
      TaskTerminate();
    }
    
    /// <summary>
    /// Plaies the task.
    /// </summary>
    public void PlayTask(bool IsDestroy = true, Action taskAllFinishCallback = null)
    {
      m_IsDestroy = IsDestroy;
      TaskAllFinishCallback = taskAllFinishCallback;
      m_IsPlayTask = true;

      State = () =>
      {
        // An empty queue waits instead of finishing, so tasks added later still run.
        if(FuncList.Count == 0)
        {
          return;
        }
        if( ! m_IsPlayTask )
        {
          return;
        }

		// func null skip
		if( FuncList[ m_Count ] == null )
		{
			// A removed slot costs one frame: it is stepped over and, if it was the last, the
			// queue terminates.
			m_Count ++;
			if( FuncList.Count == m_Count )
			{
				TaskTerminate();
			}
			return;
		}

        // The task is called once per frame until it returns true; a task that never does blocks
        // all tasks after it.
        if(FuncList[m_Count]())
        {
        	if( FuncFinishCallbackList[ m_Count ] != null )
        	{
        		FuncFinishCallbackList[ m_Count ]();
        	}

          	m_Count++;
          	if(FuncList.Count == m_Count)
          	{
            	TaskTerminate();
          	}
        }
      };
    }
    
    public void StopTask()
    {
      // Only pauses; m_Count is kept, so a later PlayTask resumes at the same task with fresh
      // flags and callback.
      m_IsPlayTask = false;
    }
    
    public void retryTask()
    {
      // Has the same effect as StopTask and does not reset m_Count.
      m_IsPlayTask = false;
    }
  
}
