// Stand-in for the Unity engine: runs coroutines the way the frame loop resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	internal static class Coroutines
	{
		internal enum Phase { Update, EndOfFrame }

		internal static readonly List<Coroutine> running = new List<Coroutine>();
		internal static bool inEndOfFrame;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			running.Add(c);
			if (routine == null) c.done = true;
			else Resume(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in running)
			{
				if (c.owner == owner && c.routine == routine) c.done = true;
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running)
			{
				if (ReferenceEquals(c.owner, owner)) c.done = true;
			}
		}

		// Runs the coroutine to its next yield and records what it waits on.
		static void Resume(Coroutine c)
		{
			while (!c.done)
			{
				bool more;
				try
				{
					more = c.routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (!more)
				{
					Finish(c);
					return;
				}
				object y = c.routine.Current;
				c.wait = y;
				if (y is IEnumerator)
				{
					Coroutine child = Start(c.owner, (IEnumerator)y);
					if (child.done) continue;
					c.wait = child;
					child.waiters.Add(c);
					return;
				}
				Coroutine other = y as Coroutine;
				if (other != null)
				{
					if (other.done) continue;
					other.waiters.Add(c);
					return;
				}
				WaitForSeconds seconds = y as WaitForSeconds;
				if (seconds != null) c.readyTime = Time.time + seconds.seconds;
				if (y is WaitForEndOfFrame) c.readyFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				else c.readyFrame = Time.frameCount + 1;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			foreach (Coroutine w in c.waiters.ToArray())
			{
				if (!w.done && w.wait == c) Resume(w);
			}
			c.waiters.Clear();
		}

		// Resumes the coroutines whose wait ends in this phase of the frame.
		internal static void Run(Phase phase)
		{
			inEndOfFrame = phase == Phase.EndOfFrame;
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) continue;
				if (!Object.Alive(c.owner) || c.owner.go == null || !c.owner.go.activeInHierarchy)
				{
					c.done = true;
					continue;
				}
				if (Ready(c, phase)) Resume(c);
			}
			inEndOfFrame = false;
			if (phase == Phase.EndOfFrame) running.RemoveAll(x => x.done);
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			object y = c.wait;
			if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame && Time.frameCount >= c.readyFrame;
			if (phase != Phase.Update) return false;
			if (Time.frameCount < c.readyFrame && !(y is Coroutine)) return false;
			if (y is Coroutine) return ((Coroutine)y).done;
			if (y is WaitForSeconds) return Time.time >= c.readyTime;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			// Any other yielded value, WaitForFixedUpdate among them, resumes in the next frame's
			// Update pass; Unity resumes a WaitForFixedUpdate after the physics step instead.
			return true;
		}

		internal static void Reset()
		{
			running.Clear();
			inEndOfFrame = false;
		}
	}
}
