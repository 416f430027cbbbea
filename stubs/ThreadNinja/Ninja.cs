// Stand-in for the Thread Ninja coroutine plug-in (CielaSpike): StartCoroutineAsync runs a coroutine on a worker thread until it yields JumpToUnity.
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace CielaSpike
{
	public static class Ninja
	{
		// Yielded by a coroutine: go on with the next step on the frame loop.
		public static readonly object JumpToUnity = new object();
	}

	public static class NinjaExtensions
	{
		// Starts the routine on a worker thread; the returned Coroutine can be yielded.
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			return behaviour.StartCoroutine(Drive(routine));
		}

		// While in background mode each step of the routine runs on a Task and the driver
		// yields null until it completes; in foreground mode steps run here, on the frame loop.
		// Any other value the routine yields is handed to the engine to wait on.
		private static IEnumerator Drive(IEnumerator routine)
		{
			bool background = true;
			while (true)
			{
				bool more;
				if (background)
				{
					Task<bool> step = Task.Run(() => routine.MoveNext());
					while (!step.IsCompleted)
					{
						yield return null;
					}
					more = step.GetAwaiter().GetResult();
				}
				else
				{
					more = routine.MoveNext();
				}
				if (!more)
				{
					yield break;
				}
				object current = routine.Current;
				if (current == Ninja.JumpToUnity)
				{
					background = false;
				}
				else if (current != null || !background)
				{
					yield return current;
				}
			}
		}
	}
}
