// Stand-in for Unity (UnityEngine): Object, the base of every engine object (destroy, clone, find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{

	public class Object
	{
		static int lastId;
		int id = ++lastId;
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
			if (srcGo is null) { var a = original.CloneRaw(); a.name = original.name + "(Clone)"; return a; }
			var map = new Dictionary<Object, Object>();
			var go = GameObject.CloneTree(srcGo, map);
			foreach (var c in map.Values.OfType<Component>().ToList()) Remap(c, map);
			go.name = srcGo.name + "(Clone)";
			var t = go.transform;
			if (pose.HasValue) { t.SetParent(parent, false); t.position = pose.Value.p; t.rotation = pose.Value.r; }
			else if (!(parent is null)) t.SetParent(parent, worldStays);
			go.Register();
			return original is GameObject ? go : map[original];
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			if (c is Transform) return;
			if (!fieldCache.TryGetValue(c.GetType(), out var fields))
			{
				var l = new List<FieldInfo>();
				for (var t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
					l.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType())
							|| f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0])));
				fieldCache[c.GetType()] = fields = l.ToArray();
			}
			foreach (var f in fields)
			{
				var v = f.GetValue(c);
				if (v is Object o) { if (map.TryGetValue(o, out var n)) f.SetValue(c, n); }
				else if (v is Array arr && arr.Cast<object>().Any(e => e is Object eo && map.ContainsKey(eo)))
				{
					var copy = (Array)arr.Clone();
					for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is Object eo && map.TryGetValue(eo, out var n)) copy.SetValue(n, i);
					f.SetValue(c, copy);
				}
				else if (v is IList list && !(v is Array))
				{
					var copy = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var n) ? n : e);
					f.SetValue(c, copy);
				}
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
