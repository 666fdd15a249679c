// Stand-in for Unity (UnityEngine): Object, the base of every engine object (destroy, clone, find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{

	public class Object
	{
		static int lastId;
		internal int id = ++lastId;
		string m_Name = "";
		internal bool destroyed;
		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public int GetInstanceID() => id;
		internal Object CloneRaw() { var o = (Object)MemberwiseClone(); o.id = ++lastId; return o; }

		static bool Dead(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj is null || obj.destroyed) return;
			if (t > 0f || Host.inFrame) Host.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else DestroyImmediate(obj);
		}
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		public static void DestroyImmediate(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject go) { go.DestroyTree(); return; }
			if (obj is Component c) { if (!(c is Transform)) c.DestroyComponent(); return; }
			obj.destroyed = true;
		}
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (!(go is null)) go.transform.root.gameObject.dontDestroy = true;
		}

		public static Object Instantiate(Object original) => Clone(original, null, false, null);
		public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, false, new Pose(position, rotation));
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, false, new Pose(position, rotation));
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, new Pose(position, rotation));
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, new Pose(position, rotation));

		internal struct Pose { public Vector3 p; public Quaternion r; public Pose(Vector3 p, Quaternion r) { this.p = p; this.r = r; } }

		static Object Clone(Object original, Transform parent, bool worldStays, Pose? pose)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo is null) { var a = (Object)New(original.GetType()); CopyFields(original, a, null, 0); a.name = original.name + "(Clone)"; return a; }
			var map = new Dictionary<Object, Object>();
			var go = GameObject.CloneTree(srcGo, map);
			foreach (var p in map.ToList())
				if (p.Value is Component c && !(c is Transform))
				{
					CopyFields(p.Key, c, map, 0);
					if (c is Behaviour b) b.awoken = b.live = b.started = false;
				}
			go.name = srcGo.name + "(Clone)";
			var t = go.transform;
			if (pose.HasValue) { t.SetParent(parent, false); t.position = pose.Value.p; t.rotation = pose.Value.r; }
			else if (!(parent is null)) t.SetParent(parent, worldStays);
			go.Register();
			return original is GameObject ? go : map[original];
		}

		// Copies follow Unity's serialization: the stand-in's own fields are all copied, a game type's serialized fields are copied
		// deep (own lists, events, [Serializable] objects; references inside the cloned tree point at the copies), other fields keep their initial values.
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var fields)) return fields;
			var l = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				l.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return fieldCache[type] = l.ToArray();
		}
		static bool Engine(Type t) => t.Assembly == typeof(Object).Assembly;
		static bool SerialType(Type t, bool inner = false)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return !inner && t.GetArrayRank() == 1 && SerialType(t.GetElementType(), true);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return !inner && SerialType(t.GetGenericArguments()[0], true);
			return !t.IsGenericType && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && (t.IsValueType && Engine(t) || t.IsSerializable && !(t.Namespace ?? "").StartsWith("System"));
		}
		static bool Serialized(FieldInfo f) => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerialType(f.FieldType);
		static bool DeepClass(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(YieldInstruction).IsAssignableFrom(t) && SerialType(t)
			|| Engine(t) && t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace ?? "").StartsWith("UnityEngine") && !typeof(Object).IsAssignableFrom(t) && !typeof(YieldInstruction).IsAssignableFrom(t);

		internal static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (Exception e) when (e is MissingMethodException || e is TargetInvocationException)
			{
				if (e is TargetInvocationException) Debug.LogException(e.InnerException);
				var o = RuntimeHelpers.GetUninitializedObject(t);
				if (o is Object u) u.id = ++lastId;
				return o;
			}
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in Fields(src.GetType()))
				if (Engine(f.DeclaringType)) f.SetValue(dst, Dup(f.GetValue(src), map, depth));
				else if (Serialized(f)) f.SetValue(dst, Dup(f.GetValue(src), map, depth) ?? NewSerial(f.FieldType, depth));
		}

		static object Dup(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map != null && map.TryGetValue(o, out var n) ? n : o;
				case Events.UnityEventBase _: return New(v.GetType());
				case Array a:
					var ac = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < ac.Length; i++) ac.SetValue(Dup(a.GetValue(i), map, depth + 1), i);
					return ac;
			}
			var t = v.GetType();
			if (depth > 7 || !t.IsClass || t == typeof(string)) return v;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) l.Add(Dup(e, map, depth + 1));
				return l;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				var d = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)v) d[Dup(e.Key, map, depth + 1)] = Dup(e.Value, map, depth + 1);
				return d;
			}
			if (!DeepClass(t)) return v;
			var c = Engine(t) ? memberwise.Invoke(v, null) : New(t);
			CopyFields(v, c, map, depth + 1);
			return c;
		}

		static object NewSerial(Type t, int depth)
		{
			if (depth > 7 || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return null;
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			var o = New(t);
			Fill(o, depth + 1);
			return o;
		}

		internal static void Fill(object o, int depth = 0)
		{
			foreach (var f in Fields(o.GetType()))
			{
				if (Engine(f.DeclaringType) || !Serialized(f) || f.FieldType.IsValueType) continue;
				var v = f.GetValue(o);
				if (v == null) f.SetValue(o, NewSerial(f.FieldType, depth));
				else if (depth < 7 && DeepClass(f.FieldType) && !(v is IList)) Fill(v, depth + 1);
			}
		}

		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type type)
		{
			var r = new List<Object>();
			foreach (var go in Host.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) r.Add(c);
			}
			return r.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}
}
