// Stand-in only: the host program's handle on the engine (the real engine does this itself). It keeps the live
// objects, wakes them, runs the frame loop, sends the messages, destroys objects and loads the scene again.
//
// A frame (1/60 s of unscaled time): FixedUpdate steps at Time.fixedDeltaTime in scaled time, each followed by the
// physics step; then pending Starts, Update, the animators and audio sources advance, LateUpdate, OnGUI twice (as the
// engine's layout and repaint events); at the end the pending and due Destroys, then a pending scene load.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static bool quit;                                  // set by Application.Quit
		public static int screenWidth = 1280, screenHeight = 720; // Camera.pixelWidth and pixelHeight

		internal static readonly List<GameObject> objects = new List<GameObject>(); // in creation order
		internal static bool building;                            // the scene builder runs, waking waits

		const float FrameTime = 1f / 60f;
		static Action sceneBuilder;
		static bool loadPending;
		static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();

		struct PendingDestroy
		{
			public Object target;
			public double due; // scaled time
		}
		static readonly List<PendingDestroy> destroyQueue = new List<PendingDestroy>();

		// ---- the host's calls ----

		// The scene's builder (build index 0).
		public static void RegisterScene(Action builder) { sceneBuilder = builder; }

		// Runs the builder with waking deferred, then wakes every object active in the hierarchy, in creation order.
		public static void LoadFirstScene()
		{
			BuildScene();
			ProcessDestroys();
		}

		public static void Frame()
		{
			Time.BeginFrame(FrameTime);
			while (Time.FixedStepDue())
			{
				Time.inFixed = true;
				try
				{
					RunPendingStarts();
					Broadcast("FixedUpdate");
					Physics2D.Simulate(Time.fixedDeltaTime);
				}
				finally
				{
					Time.inFixed = false;
				}
				Time.EndFixedStep();
			}
			RunPendingStarts();
			Broadcast("Update");
			AdvanceEngine(Time.unscaledDeltaTime);
			Broadcast("LateUpdate");
			Broadcast("OnGUI");
			Broadcast("OnGUI");
			Input.EndFrame();
			ProcessDestroys();
			if (loadPending)
			{
				loadPending = false;
				UnloadScene();
				BuildScene();
				ProcessDestroys();
			}
		}

		// A fresh world: every object dropped (kept ones too, each woken behaviour gets OnDestroy), time 0,
		// timeScale 1, input cleared, quit cleared, builder cleared, Random seeded again.
		public static void Reset()
		{
			for (int i = objects.Count - 1; i >= 0; i--)
			{
				if (i < objects.Count && !objects[i].destroyed && (object)objects[i].tf.parentT == null) DestroyGameObject(objects[i]);
			}
			foreach (GameObject go in objects) go.destroyed = true;
			objects.Clear();
			pendingStarts.Clear();
			destroyQueue.Clear();
			loadPending = false;
			building = false;
			sceneBuilder = null;
			quit = false;
			Time.Reset();
			Input.Reset();
			Random.Reseed();
			Social.Reset();
			UnityEngine.Advertisements.Advertisement.Reset();
		}

		public static void SetButton(string name, bool held) { Input.SetButton(name, held); }
		public static void SetKey(KeyCode key, bool held) { Input.SetKey(key, held); }

		// The live objects, in creation order (a copy: the world may change while it is walked).
		public static IEnumerable<GameObject> Objects { get { return objects.FindAll(o => !o.destroyed); } }

		// OnApplicationFocus(bool) to every running behaviour.
		public static void SendFocus(bool focus)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && mb.live && !mb.destroyed && go.activeInHierarchy) Call(mb, "OnApplicationFocus", focus);
				}
			}
		}

		// A message to the enabled behaviours of an active object, found by name whatever its access; arg is passed
		// when the method takes one parameter.
		internal static void Send(GameObject go, string message, object arg)
		{
			if (go == null || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.destroyed || !mb.awoken || !mb.enabled) continue;
				if (!go.activeInHierarchy) return;
				Call(mb, message, arg);
			}
		}

		// ---- objects ----

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.destroyed) return null;
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(go.tf is RectTransform)) return ReplaceTransform(go);
				return type.IsInstanceOfType(go.tf) ? go.tf : null;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.components.Add(c);
			// UI components live on a RectTransform.
			if ((type.Namespace == "UnityEngine.UI" || type == typeof(Canvas)) && !(go.tf is RectTransform)) ReplaceTransform(go);
			if (!building)
			{
				Serializer.Fill(c, 0);
				c.filled = true;
				if (go.activeInHierarchy) WakeObject(go);
			}
			return c;
		}

		// Adding a RectTransform replaces the plain Transform in place.
		static RectTransform ReplaceTransform(GameObject go)
		{
			Transform old = go.tf;
			RectTransform rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
			rt.go = go;
			rt.m_LocalPosition = old.m_LocalPosition;
			rt.m_LocalRotation = old.m_LocalRotation;
			rt.m_LocalScale = old.m_LocalScale;
			rt.parentT = old.parentT;
			if ((object)old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			rt.children = old.children;
			foreach (Transform child in rt.children) child.parentT = rt;
			old.children = new List<Transform>();
			rt.awoken = old.awoken;
			rt.filled = old.filled;
			rt.live = old.live;
			go.components[0] = rt;
			go.tf = rt;
			old.destroyed = true;
			return rt;
		}

		internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component) source = ((Component)original).go;
			if ((object)source == null) return original is Material ? new Material((Material)original) : original.CloneAsset();

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root = CloneTree(source, null, map, sources);
			root.objectName = source.objectName + "(Clone)";
			foreach (Component s in sources) Serializer.CopyFields(s, map[s], map, 0);
			root.tf.m_LocalPosition = position;
			root.tf.m_LocalRotation = rotation;
			foreach (Component s in sources)
			{
				Component c = (Component)map[s];
				Serializer.Fill(c, 0);
				c.filled = true;
			}
			if (!building && root.activeInHierarchy) Activate(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject d = new GameObject(s.objectName, s.tf.GetType());
			d.layer = s.layer;
			d.active = s.active;
			map[s] = d;
			map[s.tf] = d.tf;
			sources.Add(s.tf);
			d.tf.parentT = parent;
			if ((object)parent != null) parent.children.Add(d.tf);
			for (int i = 1; i < s.components.Count; i++)
			{
				Component sc = s.components[i];
				if (sc.destroyed) continue;
				Component dc = (Component)Activator.CreateInstance(sc.GetType(), true);
				dc.go = d;
				d.components.Add(dc);
				map[sc] = dc;
				sources.Add(sc);
			}
			foreach (Transform child in s.tf.children.ToArray()) CloneTree(child.go, d.tf, map, sources);
			return d;
		}

		// ---- activation ----

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.destroyed || go.active == value) return;
			bool wasActive = go.activeInHierarchy;
			go.active = value;
			HierarchyChanged(go, wasActive);
		}

		// After SetActive or SetParent: wakes or stops the object and its children if their state changed.
		internal static void HierarchyChanged(GameObject go, bool wasActive)
		{
			if (building || go.destroyed) return;
			bool nowActive = go.activeInHierarchy;
			if (nowActive && !wasActive) Activate(go);
			else if (!nowActive && wasActive) Deactivate(go);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (building || !b.awoken || b.destroyed || (object)b.go == null || !b.go.activeInHierarchy) return;
			if (b.enabled) EnableComponent(b);
			else DisableComponent(b);
		}

		static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			WakeObject(go);
			foreach (Transform child in go.tf.children.ToArray())
			{
				if (child.go.active) Activate(child.go);
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) DisableComponent(c);
			foreach (Transform child in go.tf.children.ToArray())
			{
				if (child.go.active) Deactivate(child.go);
			}
		}

		// Awake on each component not yet woken, in order, then OnEnable.
		static void WakeObject(GameObject go)
		{
			Component[] components = go.components.ToArray();
			foreach (Component c in components)
			{
				if (!go.activeInHierarchy) return;
				if (c.destroyed || c.awoken) continue;
				if (!c.filled)
				{
					Serializer.Fill(c, 0);
					c.filled = true;
				}
				c.awoken = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null) Call(mb, "Awake", null);
			}
			foreach (Component c in components)
			{
				if (!go.activeInHierarchy) return;
				if (!c.destroyed && c.awoken) EnableComponent(c);
			}
		}

		static void EnableComponent(Component c)
		{
			if (c.live) return;
			Behaviour b = c as Behaviour;
			if ((object)b != null && !b.enabled) return;
			c.live = true;
			c.OnEngineEnable();
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null) return;
			if (!mb.started && !mb.startQueued)
			{
				mb.startQueued = true;
				pendingStarts.Add(mb);
			}
			Call(mb, "OnEnable", null);
		}

		static void DisableComponent(Component c)
		{
			if (!c.live) return;
			c.live = false;
			c.OnEngineDisable();
		}

		// ---- the frame ----

		static bool IsPending(GameObject go)
		{
			for (Transform t = go.tf; (object)t != null; t = t.parentT)
			{
				if (t.go.pendingDestroy) return true;
			}
			return false;
		}

		static void RunPendingStarts()
		{
			if (pendingStarts.Count == 0) return;
			foreach (MonoBehaviour mb in pendingStarts.ToArray())
			{
				if (mb.destroyed || mb.started)
				{
					pendingStarts.Remove(mb);
					mb.startQueued = false;
					continue;
				}
				if (!mb.enabled || !mb.go.activeInHierarchy || mb.pendingDestroy || IsPending(mb.go)) continue;
				pendingStarts.Remove(mb);
				mb.startQueued = false;
				mb.started = true;
				Call(mb, "Start", null);
			}
		}

		// A per-frame message to every started, enabled behaviour of an active object (not being destroyed).
		// Objects made during the walk wait for the next frame.
		static void Broadcast(string message)
		{
			int count = objects.Count;
			for (int i = 0; i < count; i++)
			{
				GameObject go = objects[i];
				if (go.destroyed || !go.activeInHierarchy || IsPending(go)) continue;
				List<Component> components = go.components;
				int n = components.Count;
				for (int j = 0; j < n && j < components.Count; j++)
				{
					MonoBehaviour mb = components[j] as MonoBehaviour;
					if ((object)mb == null || !mb.started || !mb.enabled || mb.destroyed || mb.pendingDestroy) continue;
					if (go.destroyed || !go.activeInHierarchy) break;
					Call(mb, message, null);
				}
			}
		}

		// Animators and audio sources run in unscaled time.
		static void AdvanceEngine(float dt)
		{
			int count = objects.Count;
			for (int i = 0; i < count; i++)
			{
				GameObject go = objects[i];
				if (go.destroyed || !go.activeInHierarchy || IsPending(go)) continue;
				List<Component> components = go.components;
				for (int j = 0; j < components.Count; j++)
				{
					Component c = components[j];
					if (!c.live || c.destroyed || c.pendingDestroy) continue;
					Animator animator = c as Animator;
					if ((object)animator != null) animator.Update(dt);
					AudioSource source = c as AudioSource;
					if ((object)source != null) source.Advance(dt);
				}
			}
		}

		// ---- destroying ----

		internal static void ScheduleDestroy(Object target, float seconds)
		{
			if (target == null) return;
			if (seconds <= 0f)
			{
				GameObject go = target as GameObject;
				if ((object)go != null) go.pendingDestroy = true;
				Component c = target as Component;
				if ((object)c != null) c.pendingDestroy = true;
			}
			destroyQueue.Add(new PendingDestroy { target = target, due = seconds <= 0f ? double.NegativeInfinity : Time.timeD + seconds });
		}

		static void ProcessDestroys()
		{
			for (int round = 0; round < 100 && destroyQueue.Count > 0; round++)
			{
				List<Object> due = new List<Object>();
				for (int i = 0; i < destroyQueue.Count; i++)
				{
					if (destroyQueue[i].due <= Time.timeD)
					{
						due.Add(destroyQueue[i].target);
						destroyQueue.RemoveAt(i);
						i--;
					}
				}
				if (due.Count == 0) break;
				foreach (Object target in due) DestroyNow(target);
			}
			objects.RemoveAll(o => o.destroyed);
		}

		static void DestroyNow(Object target)
		{
			if (target.destroyed) return;
			GameObject go = target as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = target as Component;
			if ((object)c != null)
			{
				if (c is Transform) return; // a transform goes with its object only
				DestroyComponent(c);
				c.go.components.Remove(c);
				return;
			}
			target.destroyed = true;
		}

		// Children first; each woken behaviour gets OnDestroy.
		static void DestroyGameObject(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform child in go.tf.children.ToArray()) DestroyGameObject(child.go);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			if ((object)go.tf.parentT != null) go.tf.parentT.children.Remove(go.tf);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && mb.awoken) Call(mb, "OnDestroy", null);
			DisableComponent(c);
			c.destroyed = true;
		}

		// ---- scenes ----

		internal static void RequestLoad() { loadPending = true; }

		// Every root object not kept with DontDestroyOnLoad, latest first.
		static void UnloadScene()
		{
			for (int i = objects.Count - 1; i >= 0; i--)
			{
				if (i >= objects.Count) continue;
				GameObject go = objects[i];
				if (!go.destroyed && (object)go.tf.parentT == null && !go.keep) DestroyGameObject(go);
			}
			objects.RemoveAll(o => o.destroyed);
		}

		static void BuildScene()
		{
			if (sceneBuilder == null) return;
			int first = objects.Count;
			building = true;
			try
			{
				sceneBuilder();
			}
			finally
			{
				building = false;
			}
			List<GameObject> built = objects.GetRange(first, objects.Count - first);
			foreach (GameObject go in built)
			{
				foreach (Component c in go.components)
				{
					if (c.filled) continue;
					Serializer.Fill(c, 0);
					c.filled = true;
				}
			}
			foreach (GameObject go in built)
			{
				if (!go.destroyed && go.activeInHierarchy) WakeObject(go);
			}
		}

		// ---- messages ----

		sealed class Message
		{
			public MethodInfo method;
			public bool takesArgument;
		}

		static readonly Dictionary<Type, Dictionary<string, Message>> messages = new Dictionary<Type, Dictionary<string, Message>>();

		static Message FindMessage(Type type, string name)
		{
			Dictionary<string, Message> byName;
			if (!messages.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, Message>();
				messages[type] = byName;
			}
			Message found;
			if (byName.TryGetValue(name, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int parameters = m.GetParameters().Length;
					if (parameters > 1) continue;
					found = new Message { method = m, takesArgument = parameters == 1 };
					break;
				}
			}
			byName[name] = found;
			return found;
		}

		// An exception in the game's code is printed and the frame goes on, as in the engine.
		static void Call(MonoBehaviour target, string message, object arg)
		{
			Message m = FindMessage(target.GetType(), message);
			if (m == null) return;
			try
			{
				m.method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.takesArgument ? new object[] { arg } : null, null);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Exception in " + target.GetType().Name + "." + message + " on \"" + target.name + "\": " + e);
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get { return 0; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(); }

		// At the end of the frame: every root object not kept is destroyed and the scene is built again.
		public static void LoadScene(int sceneBuildIndex) { Host.RequestLoad(); }
	}
}
