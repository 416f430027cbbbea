// Stand-in for the Unity engine: an operation that completes off the frame; a coroutine may wait on it.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool finished;

		public AsyncOperation()
		{
		}

		internal AsyncOperation(bool done)
		{
			finished = done;
		}

		public virtual bool isDone
		{
			get { return finished; }
		}

		// For subclasses (the networking stand-in): marks the operation done.
		protected void SetDone()
		{
			finished = true;
		}
	}
}
