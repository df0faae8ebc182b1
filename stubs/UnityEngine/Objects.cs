// Stand-in for the engine's object model: Object (names, Instantiate, Destroy, DontDestroyOnLoad, and a destroyed
// object that compares equal to null), GameObject, Component, Behaviour and MonoBehaviour. The work is done by Host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal string objectName = "";
		internal bool destroyed;

		public string name
		{
			get
			{
				Component c = this as Component;
				return (object)c != null && (object)c.go != null ? c.go.objectName : objectName;
			}
			set
			{
				Component c = this as Component;
				if ((object)c != null && (object)c.go != null) c.go.objectName = value;
				else objectName = value;
			}
		}

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Host.Instantiate(original, position, rotation);
		}

		// At the end of the frame.
		public static void Destroy(Object obj) { Host.ScheduleDestroy(obj, 0f); }

		// After t seconds of scaled time, at the end of that frame.
		public static void Destroy(Object obj, float t) { Host.ScheduleDestroy(obj, t); }

		// The object's root survives SceneManager.LoadScene.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).go;
			if (go == null) return;
			go.tf.root.gameObject.keep = true;
		}

		internal Object CloneAsset() { Object copy = (Object)MemberwiseClone(); copy.destroyed = false; return copy; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tf;
		internal bool active = true;
		internal bool keep;           // DontDestroyOnLoad on this root
		internal bool pendingDestroy; // Destroy called, happens at the end of the frame
		int m_Layer;

		public GameObject(string name) : this(name, typeof(Transform)) { }

		internal GameObject(string name, Type transformType)
		{
			objectName = name ?? "";
			Transform t = (Transform)Activator.CreateInstance(transformType, true);
			t.go = this;
			tf = t;
			components.Add(t);
			Host.Register(this);
		}

		public Transform transform { get { return tf; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get { return m_Layer; } set { m_Layer = value; } }

		public bool activeInHierarchy
		{
			get
			{
				for (GameObject g = this; (object)g != null; g = (object)g.tf.parentT == null ? null : g.tf.parentT.go)
				{
					if (!g.active || g.destroyed) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value) { Host.SetActive(this, value); }

		public T AddComponent<T>() where T : Component { return (T)Host.AddComponent(this, typeof(T)); }

		public T GetComponent<T>()
		{
			for (int i = 0; i < components.Count; i++)
			{
				Component c = components[i];
				if (c is T && !c.destroyed) return (T)(object)c;
			}
			return default(T);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;        // woken once its object was first active in the hierarchy
		internal bool filled;        // serialized fields made non-null
		internal bool live;          // enabled as far as the engine is concerned (after OnEnable, before disable)
		internal bool pendingDestroy;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return (object)go == null ? null : go.tf; } }

		public T GetComponent<T>() { return (object)go == null ? default(T) : go.GetComponent<T>(); }

		// Engine-side reactions when the component starts or stops running (sound stops, animator resets...).
		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Host.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal bool startQueued;
	}
}
