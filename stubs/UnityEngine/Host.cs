// Stand-in for Unity (UnityEngine): the frame loop (Host) that drives lifecycle calls, coroutines, invokes and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static event Action Updated;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static bool inFrame;
		static bool inEndOfFrame;
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal sealed class Invocation { public MonoBehaviour owner; public string method; public float at, rate; }

		public static bool quit { get; private set; }
		static bool quitAsked;
		public static void Quit()
		{
			if (inFrame) { quitAsked = true; return; }
			if (quit) return;
			quit = true;
			foreach (var b in behaviours.ToArray()) if (b.live) Call(b, "OnApplicationQuit");
			foreach (var g in objects.ToArray()) if (!g.destroyed && g.transform.parent is null) Object.DestroyImmediate(g);
		}

		public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }
		public static void Step()
		{
			inFrame = true;
			try
			{
				Time.frameCount++;
				Time.time += Time.deltaTime;
				Time.unscaledTime += Time.unscaledDeltaTime;
				var bs = behaviours.ToArray();
				foreach (var b in bs)
					if (b.live && !b.started)
					{
						b.started = true;
						if (Call(b, "Start") is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
					}
				foreach (var b in bs) if (b.live && b.started) Call(b, "FixedUpdate");
				foreach (var b in bs) if (b.live && b.started) Call(b, "Update");
				foreach (var inv in invokes.ToArray())
				{
					if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
					if (Time.time + 1e-4f < inv.at) continue;
					if (inv.rate > 0) inv.at += inv.rate; else invokes.Remove(inv);
					Call(inv.owner, inv.method);
				}
				Tick(false);
				if (Updated != null)
					foreach (Action a in Updated.GetInvocationList())
						try { a(); } catch (Exception e) { Debug.LogException(e); }
				foreach (var b in bs) if (b.live && b.started) Call(b, "LateUpdate");
				inEndOfFrame = true;
				Tick(true);
				inEndOfFrame = false;
				foreach (var p in pendingDestroy.ToArray())
					if (p.Value <= Time.time + 1e-4f) { pendingDestroy.Remove(p); Object.DestroyImmediate(p.Key); }
			}
			finally { inFrame = false; inEndOfFrame = false; }
			if (quitAsked) Quit();
		}

		internal static MethodInfo Method(Type t, string name)
		{
			var key = new KeyValuePair<Type, string>(t, name);
			if (methods.TryGetValue(key, out var m)) return m;
			for (var x = t; m == null && x != null && x != typeof(Object); x = x.BaseType)
				m = x.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return methods[key] = m;
		}

		internal static object Call(Object target, string name)
		{
			var m = Method(target.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(target, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		internal static void Refresh(Behaviour b)
		{
			var go = b.m_GameObject;
			if (go is null || b.destroyed || go.asset) return;
			if (go.activeInHierarchy && !b.awoken) { b.awoken = true; Call(b, "Awake"); if (b.destroyed) return; }
			bool act = go.activeInHierarchy, should = act && b.enabled;
			if (should && !b.live) { b.live = true; Call(b, "OnEnable"); }
			else if (!should && b.live)
			{
				b.live = false;
				if (!act && b is MonoBehaviour mb) mb.StopAllCoroutines();
				Call(b, "OnDisable");
			}
		}

		internal static void Forget(Behaviour b)
		{
			behaviours.Remove(b);
			if (b is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) { Debug.LogError("Coroutine is null"); return null; }
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, root = routine, method = method };
			co.stack.Push(routine);
			coroutines.Add(co);
			Run(co);
			return co;
		}

		static void Run(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { Finish(co); return; }
				var e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
				if (co.done) return;
				if (!more) { co.stack.Pop(); continue; }
				var y = e.Current;
				if (y is IEnumerator ie && !(y is CustomYieldInstruction)) { co.stack.Push(ie); continue; }
				co.wait = y;
				co.notBefore = y is WaitForEndOfFrame && !inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
				if (y is WaitForSeconds ws) co.until = Time.time + ws.m_Seconds;
				return;
			}
		}

		internal static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }

		static void Tick(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
				if (Time.frameCount < co.notBefore || (co.wait is WaitForEndOfFrame) != endOfFrame) continue;
				bool ready;
				switch (co.wait)
				{
					case WaitForSeconds ws: ready = Time.time + 1e-4f >= co.until; break;
					case Coroutine c: ready = c.done; break;
					case CustomYieldInstruction cy: ready = !cy.keepWaiting; break;
					case AsyncOperation op: ready = op.isDone; break;
					default: ready = true; break;
				}
				if (ready) Run(co);
			}
		}
	}
}
