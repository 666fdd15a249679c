// Stand-in for Unity (UnityEngine): GameObject, its components, activation and lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform m_Transform;
		internal bool dontDestroy, asset, dying;
		bool m_Active = true;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_Active;
		public bool activeInHierarchy => !asset && !destroyed && m_Active && (m_Transform.m_Parent is null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);
		public bool GetActive() => m_Active;
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { AttachTransform(new Transform()); }
		public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
		internal GameObject(string name, bool asset)
		{
			this.name = name; this.asset = asset;
			if (!asset) Host.objects.Add(this);
		}
		internal static GameObject Asset(string name) { var g = new GameObject(name, true); g.AttachTransform(new RectTransform()); return g; }
		internal void AttachTransform(Transform t) { t.m_GameObject = this; m_Transform = t; components.Insert(0, t); }

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_Transform;
			if (type == typeof(RectTransform)) return m_Transform as RectTransform ?? m_Transform.ToRect();
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && GetComponent(t) is null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			Fill(c);
			c.m_GameObject = this;
			components.Add(c);
			if (c is Behaviour b && !asset && !dying) { Host.behaviours.Add(b); Host.Refresh(b); }
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var ch in m_Transform.children.ToArray()) foreach (var g in ch.m_GameObject.Tree(includeInactive)) yield return g;
		}
		internal IEnumerable<Component> Below(Type type, bool includeInactive) => Tree(includeInactive).SelectMany(g => g.GetComponents(type));
		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive) => Below(type, includeInactive).FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) => Below(type, includeInactive).ToArray();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Below(typeof(T), includeInactive).Cast<T>().ToArray();
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		IEnumerable<Component> Above(Type type, bool includeInactive)
		{
			for (var t = m_Transform; !(t is null); t = t.m_Parent)
				if (includeInactive || t.m_GameObject.activeInHierarchy) foreach (var c in t.m_GameObject.GetComponents(type)) yield return c;
		}
		public Component GetComponentInParent(Type type) => Above(type, false).FirstOrDefault();
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive) => Above(typeof(T), includeInactive).Cast<T>().ToArray();

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			RefreshTree();
		}
		internal void RefreshTree()
		{
			foreach (var b in Tree(true).SelectMany(g => g.components.OfType<Behaviour>()).ToArray()) Host.Refresh(b);
		}
		public bool CompareTag(string t) => tag == t;


		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var p = name.TrimStart('/'); var i = p.IndexOf('/');
				foreach (var g in Host.objects) if (g.m_Transform.m_Parent is null && g.name == p.Substring(0, i) && g.activeInHierarchy)
					{ var t = g.m_Transform.Find(p.Substring(i + 1)); if (!(t is null) && t.gameObject.activeInHierarchy) return t.gameObject; }
				return null;
			}
			return Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) => Host.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

		internal void DestroyTree()
		{
			dying = true;
			foreach (var ch in m_Transform.children.ToArray()) ch.m_GameObject.DestroyTree();
			for (Component c; !((c = components.LastOrDefault(x => !(x is Transform))) is null); ) c.DestroyComponent();
			m_Transform.m_Parent?.children.Remove(m_Transform);
			m_Transform.destroyed = true;
			Host.objects.Remove(this);
			destroyed = true;
		}

		internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, m_Active = src.m_Active };
			map[src] = go;
			foreach (var c in src.components)
			{
				var n = c is Transform ? (Component)c.CloneRaw() : (Component)New(c.GetType());
				n.m_GameObject = go;
				if (n is Transform t) { t.children = new List<Transform>(); t.m_Parent = null; go.m_Transform = t; }
				go.components.Add(n);
				map[c] = n;
			}
			foreach (var ch in src.m_Transform.children)
			{
				var cg = CloneTree(ch.m_GameObject, map);
				cg.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.children.Add(cg.m_Transform);
			}
			return go;
		}
		internal void Register()
		{
			foreach (var g in Tree(true).ToArray()) foreach (var b in g.components.OfType<Behaviour>()) Host.behaviours.Add(b);
			RefreshTree();
		}
	}
}
