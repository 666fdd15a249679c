// Stand-in for Unity (UnityEngine): coroutine handles and the yield instructions that the frame loop understands.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int notBefore;
		internal float until;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float end;
		public WaitForSecondsRealtime(float time) { end = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup + 1e-4f < end;
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> check;
		bool finished;
		public AsyncOperation() { }
		internal AsyncOperation(Func<bool> isDone) { check = isDone; }
		public bool isDone { get { if (!finished && (check == null || check())) finished = true; return finished; } }
		public float progress => isDone ? 1f : 0f;
		/// <summary>
		/// This is ignored here, where in Unity false holds a scene load at progress 0.9 with
		/// isDone false.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
	}
}
