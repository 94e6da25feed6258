// Stand-in for the Unity engine (UnityEngine): MonoBehaviour and its coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			return Begin(Engine.Call(this, methodName, value) as IEnumerator, methodName);
		}

		// Runs the routine to its first yield now; the frame loop resumes it.
		Coroutine Begin(IEnumerator routine, string method)
		{
			if (routine == null || dead)
				return null;
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine, method = method };
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var c in Engine.coroutines)
				if (ReferenceEquals(c.owner, this) && c.method == methodName)
					c.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (var c in Engine.coroutines)
				if (ReferenceEquals(c.owner, this))
					c.done = true;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		object wait;
		int frame;
		double until;

		// Whatever was yielded waits at least until the next frame; WaitForSeconds counts scaled game time.
		internal bool Ready()
		{
			if (Engine.frameCount <= frame)
				return false;
			if (wait is WaitForSeconds)
				return Engine.time + 1e-6 >= until;
			if (wait is Coroutine c)
				return c.done;
			if (wait is WWW w)
				return w.isDone;
			return true;
		}

		internal void Step()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (!more)
			{
				done = true;
				return;
			}
			wait = routine.Current;
			frame = Engine.frameCount;
			if (wait is WaitForSeconds s)
				until = Engine.time + s.seconds;
		}
	}
}
