// Stand-in for Unity (UnityEngine): Component and Behaviour, the parts attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.transform;
		public override string name { get { return m_GameObject?.name; } set { if (!(m_GameObject is null)) m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string t) => m_GameObject.CompareTag(t);
		public Component GetComponent(Type t) => m_GameObject.GetComponent(t);
		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(string type) => m_GameObject.GetComponent(type);
		public Component[] GetComponents(Type t) => m_GameObject.GetComponents(t);
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
		public Component GetComponentInChildren(Type t) => m_GameObject.GetComponentInChildren(t);
		public Component GetComponentInChildren(Type t, bool includeInactive) => m_GameObject.GetComponentInChildren(t, includeInactive);
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type t) => m_GameObject.GetComponentsInChildren(t);
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) => m_GameObject.GetComponentsInChildren(t, includeInactive);
		public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type t) => m_GameObject.GetComponentInParent(t);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>() => m_GameObject.GetComponentsInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive) => m_GameObject.GetComponentsInParent<T>(includeInactive);

		internal virtual void DestroyComponent()
		{
			m_GameObject?.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		internal bool awoken, live, started;
		public bool enabled { get { return m_Enabled; } set { if (m_Enabled == value) return; m_Enabled = value; Host.Refresh(this); } }
		public bool isActiveAndEnabled => live;
		internal override void DestroyComponent()
		{
			if (live) { live = false; Host.Call(this, "OnDisable"); }
			if (awoken) Host.Call(this, "OnDestroy");
			Host.Forget(this);
			base.DestroyComponent();
		}
	}
}
