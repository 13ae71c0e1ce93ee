// Stand-in for the Unity engine (namespace UnityEngine). Unity is not here: this file lets the project's
// code run on plain .NET. It does for real what the code relies on (objects and components, the
// MonoBehaviour messages, frames with a fixed time step, scene switches, PlayerPrefs in a file, TextAsset
// resources, HTTP through WWW, transform and box geometry for taps) and draws, plays and simulates nothing:
// renderers, audio, animation, particles and GUI keep the state the code sets and reads.
// The host example and the tests drive it through PlayerLoop (frames, scenes, settings).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// ------------------------------------------------------------------
	// The player loop: frames, messages, destruction, scenes
	// ------------------------------------------------------------------

	/// <summary>The stand-in's own driver: what Unity's player does around the game's code.</summary>
	public static class PlayerLoop
	{
		/// <summary>Builds the objects of a scene when it loads (scenes are not written: the host or a test
		/// puts here what a scene would hold). Keyed by scene name.</summary>
		public static readonly Dictionary<string, Action> SceneContents = new Dictionary<string, Action>();

		/// <summary>Where PlayerPrefs and persistentDataPath live; from UNITY_DATA_DIR, else "PlayerData" beside the build.</summary>
		public static string DataFolder = Environment.GetEnvironmentVariable("UNITY_DATA_DIR") ??
			Path.Combine(AppContext.BaseDirectory, "PlayerData");

		public static bool HasQuit { get; internal set; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static string pendingLevel;
		internal static readonly List<string> pendingAdditive = new List<string>();
		internal static int pendingDelay;
		internal static int loadingFramesLeft;
		internal static readonly List<string> levelNames = new List<string>();

		/// <summary>Drops every object without messages and starts a fresh player: time 0, no scene, PlayerPrefs
		/// read anew from the data folder.</summary>
		public static void Reset(string dataFolder = null)
		{
			if (dataFolder != null) DataFolder = dataFolder;
			foreach (GameObject go in objects.ToArray()) go.MarkDestroyed();
			objects.Clear();
			destroyQueue.Clear();
			pendingLevel = null;
			pendingAdditive.Clear();
			pendingDelay = loadingFramesLeft = 0;
			HasQuit = false;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
			Application.loadedLevelName = string.Empty;
			Application.loadedLevel = -1;
		}

		/// <summary>Makes `name` the current scene and builds its contents, as the player does for the first scene.</summary>
		public static void LoadFirstScene(string name)
		{
			SwitchScene(name);
		}

		/// <summary>Runs frames until the program quits or maxFrames frames have run (0: no limit).</summary>
		public static int Run(int maxFrames)
		{
			int n = 0;
			while (!HasQuit && (maxFrames <= 0 || n < maxFrames))
			{
				Frame();
				n++;
			}
			return n;
		}

		/// <summary>One frame: Start for new behaviours, FixedUpdate, Update, LateUpdate, OnGUI, then the
		/// destructions and scene loads asked for during the frame.</summary>
		public static void Frame()
		{
			if (HasQuit) return;
			Time.Advance();
			bool loadingThisFrame = loadingFramesLeft > 0;
			if (loadingFramesLeft > 0) loadingFramesLeft--;

			foreach (MonoBehaviour b in LiveBehaviours())
			{
				if (!b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
			// FixedUpdate runs exactly once per frame here, whatever fixedDeltaTime is. Unity
			// calls it zero, one or several times a frame so that fixed steps keep pace with
			// elapsed time.
			Broadcast("FixedUpdate");
			Broadcast("Update");
			Broadcast("LateUpdate");
			// OnGUI gets one Repaint event per frame and nothing else. Unity calls OnGUI several
			// times a frame, with a Layout event and one for each input event, so OnGUI code that
			// reacts to MouseDown never runs here.
			Event.current = new Event { type = EventType.Repaint };
			Broadcast("OnGUI");
			Input.EndFrame();
			EndOfFrame();
			if (!loadingThisFrame && loadingFramesLeft == 0 && pendingLevel == null && pendingAdditive.Count == 0)
				Application.isLoadingLevel = false;
		}

		internal static void EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
			if (pendingDelay > 0)
			{
				pendingDelay--;
				return;
			}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				SwitchScene(level);
			}
			if (pendingAdditive.Count > 0)
			{
				string[] levels = pendingAdditive.ToArray();
				pendingAdditive.Clear();
				foreach (string level in levels) BuildScene(level);
				AsyncOperation.FinishAll();
			}
		}

		static void SwitchScene(string name)
		{
			// Every enabled behaviour is disabled (the persistent ones too: Unity tells them the scene goes),
			// the scene's objects are destroyed, the new scene is built and the persistent ones enabled again.
			List<MonoBehaviour> all = LiveBehaviours();
			foreach (MonoBehaviour b in all)
				if (b.isActiveAndEnabled) Send(b, "OnDisable");
			foreach (GameObject go in objects.ToArray())
				if (!go.dontDestroy && !go.destroyed && go.transform.parent == null) DestroyNow(go, false);
			Application.loadedLevelName = name;
			if (!levelNames.Contains(name)) levelNames.Add(name);
			Application.loadedLevel = levelNames.IndexOf(name);
			Application.isLoadingLevel = true;
			loadingFramesLeft = 1;
			foreach (MonoBehaviour b in all)
				if (!b.destroyed && b.isActiveAndEnabled) Send(b, "OnEnable");
			// No OnLevelWasLoaded message follows the build of the new scene, unlike Unity, which
			// sends it to the active behaviours once a level has loaded.
			BuildScene(name);
			AsyncOperation.FinishAll();
		}

		static void BuildScene(string name)
		{
			Action build;
			if (SceneContents.TryGetValue(name, out build) && build != null) build();
		}

		internal static void DestroyNow(Object o, bool sendDisable = true)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject, sendDisable);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c, sendDisable);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
				go.destroyed = true;
				return;
			}
			Component comp = o as Component;
			if (comp != null)
			{
				DestroyComponent(comp, sendDisable);
				comp.gameObject.components.Remove(comp);
				return;
			}
			o.destroyed = true;
		}

		static void DestroyComponent(Component c, bool sendDisable)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awoken)
			{
				if (sendDisable && b.isActiveAndEnabled) Send(b, "OnDisable");
				Send(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		internal static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed) continue;
				foreach (Component c in go.components)
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !b.destroyed) list.Add(b);
				}
			}
			return list;
		}

		internal static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour b in LiveBehaviours())
			{
				if (b.destroyed || !b.isActiveAndEnabled) continue;
				if (!b.started && message != "OnApplicationPause" && message != "OnApplicationQuit") continue;
				Send(b, message, args);
			}
		}

		/// <summary>Sends the application-pause message to every behaviour, as the device does when the app goes
		/// to the background (true) or comes back (false).</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in LiveBehaviours())
				if (b.isActiveAndEnabled) Send(b, "OnApplicationPause", paused);
		}

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		static MethodInfo FindMessage(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!messageCache.TryGetValue(type, out byName)) messageCache[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (byName.TryGetValue(name, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name);
				if (found != null) break;
			}
			byName[name] = found;
			return found;
		}

		/// <summary>Calls a message on one behaviour, whatever its access; an exception is logged and the loop goes on,
		/// as in Unity.</summary>
		internal static void Send(MonoBehaviour b, string message, params object[] args)
		{
			MethodInfo m = FindMessage(b.GetType(), message);
			if (m == null) return;
			if (b.messagesSeen.Add(message)) Debug.Log("[player] " + b.GetType().Name + " on " + b.name + ": first " + message);
			try
			{
				m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		internal static void Quit()
		{
			foreach (MonoBehaviour b in LiveBehaviours())
				if (b.isActiveAndEnabled) Send(b, "OnApplicationQuit");
			// Quit itself does not call PlayerPrefs.Save, unlike Unity, which writes PlayerPrefs
			// to disk when the application quits. Here it only sends OnApplicationQuit and stops
			// the loop, so values set since the last Save stay in memory.
			HasQuit = true;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}
	}

	// ------------------------------------------------------------------
	// Objects and components
	// ------------------------------------------------------------------

	public class Object
	{
		internal bool destroyed;
		string objName = string.Empty;

		public virtual string name
		{
			get { return objName; }
			set { objName = value; }
		}

		internal void MarkDestroyed()
		{
			destroyed = true;
			GameObject go = this as GameObject;
			if (go != null) foreach (Component c in go.components) c.destroyed = true;
		}

		/// <summary>
		/// The id is the runtime's identity hash, which two live objects can share. Unity's
		/// instance ids are unique among loaded objects.
		/// </summary>
		public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object o)
		{
			Object other = o as Object;
			if (ReferenceEquals(o, null)) return IsNull(this);
			return other != null && this == other;
		}

		public override int GetHashCode() { return GetInstanceID(); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object o)
		{
			if (!IsNull(o) && !PlayerLoop.destroyQueue.Contains(o)) PlayerLoop.destroyQueue.Add(o);
		}

		/// <summary>
		/// The delay is ignored, so the object goes at the end of this frame. Unity waits the given
		/// number of seconds first.
		/// </summary>
		public static void Destroy(Object o, float t) { Destroy(o); }

		public static void DestroyImmediate(Object o) { PlayerLoop.DestroyNow(o); }

		public static void DontDestroyOnLoad(Object o)
		{
			if (IsNull(o)) return;
			GameObject go = o as GameObject ?? ((Component)o).gameObject;
			while (go.transform.parent != null) go = go.transform.parent.gameObject;
			go.dontDestroy = true;
		}

		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			// The clone is placed under the original's parent. Unity's Instantiate without a
			// parent argument puts the clone at the root of the scene.
			if (go != null) return go.Clone(go.transform.parent);
			Component c = original as Component;
			if (c != null)
			{
				GameObject copy = c.gameObject.Clone(c.transform.parent);
				return copy.components[c.gameObject.components.IndexOf(c)];
			}
			Object o = (Object)original.MemberwiseClone();
			o.name = original.name + "(Clone)";
			return o;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : (o as Component)?.transform;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return o;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		/// <summary>Live objects of the type (components or GameObjects), in an array of that type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in PlayerLoop.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			foreach (Object asset in Resources.loaded)
				if (!asset.destroyed && type.IsInstanceOfType(asset) && !found.Contains(asset)) found.Add(asset);
			Array typed = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
			return (Object[])typed;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }

		/// <summary>
		/// This runs the same search as FindObjectsOfType, so inactive objects are left out.
		/// Unity's FindObjectsOfTypeAll and FindObjectsOfTypeIncludingAssets also return inactive
		/// objects and assets that are not in the scene.
		/// </summary>
		public static Object[] FindObjectsOfTypeAll(Type type) { return FindObjectsOfType(type); }

		public static Object[] FindObjectsOfTypeIncludingAssets(Type type) { return FindObjectsOfType(type); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroy;
		bool activeSelfFlag = true;
		Transform trans;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			trans = new Transform();
			trans.gameObject = this;
			components.Add(trans);
			PlayerLoop.objects.Add(this);
		}

		public GameObject(string name, params Type[] componentTypes) : this(name)
		{
			foreach (Type t in componentTypes) AddComponent(t);
		}

		public Transform transform { get { return trans; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy
		{
			get { return activeSelfFlag && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfFlag) return;
			List<MonoBehaviour> before = Behaviours(true).Where(b => b.isActiveAndEnabled).ToList();
			activeSelfFlag = value;
			if (!value)
			{
				foreach (MonoBehaviour b in before) PlayerLoop.Send(b, "OnDisable");
			}
			else
			{
				foreach (MonoBehaviour b in Behaviours(true))
				{
					if (!b.isActiveAndEnabled) continue;
					b.Wake();
					if (!before.Contains(b)) PlayerLoop.Send(b, "OnEnable");
				}
			}
		}

		public void SetActiveRecursively(bool value)
		{
			foreach (Transform child in trans.children.ToArray()) child.gameObject.SetActiveRecursively(value);
			SetActive(value);
		}

		List<MonoBehaviour> Behaviours(bool inChildren)
		{
			List<MonoBehaviour> list = components.OfType<MonoBehaviour>().ToList();
			if (inChildren)
				foreach (Transform child in trans.children) list.AddRange(child.gameObject.Behaviours(true));
			return list;
		}

		public Component AddComponent(Type type)
		{
			Component c;
			if (type == typeof(Transform)) return trans;
			c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && activeInHierarchy)
			{
				b.Wake();
				if (b.enabled) PlayerLoop.Send(b, "OnEnable");
			}
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds a component by its class name, looked up in the loaded assemblies.</summary>
		public Component AddComponent(string className)
		{
			Type t = PlayerLoop.FindType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no class named " + className);
				return null;
			}
			return AddComponent(t);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(string className)
		{
			foreach (Component c in components)
				if (!c.destroyed && (c.GetType().Name == className || c.GetType().FullName == className)) return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponents<T>() where T : Component { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}

		public Component GetComponentInChildren(Type type)
		{
			foreach (GameObject go in SelfAndDescendants(false))
			{
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in SelfAndDescendants(includeInactive)) list.AddRange(go.GetComponents<T>());
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			foreach (GameObject go in SelfAndDescendants(includeInactive)) list.AddRange(go.GetComponents(type));
			return list.ToArray();
		}

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in trans.children.ToArray())
				foreach (GameObject go in child.gameObject.SelfAndDescendants(includeInactive))
					yield return go;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		/// <summary>Finds a live, active object by name, or by a path "a/b" from a root object.</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in PlayerLoop.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				if (parts.Length == 1) return go;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.parent;
					if (t == null || t.name != parts[i]) { match = false; break; }
				}
				if (match && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			// Any tag string is accepted: a tag that is not defined just finds nothing and gives
			// null. Unity throws for a tag that is not defined in the tag manager.
			return PlayerLoop.objects.FirstOrDefault(go => !go.destroyed && go.activeInHierarchy && go.tag == tag);
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name + "(Clone)");
			copy.activeSelfFlag = activeSelfFlag;
			copy.tag = tag;
			copy.layer = layer;
			copy.trans.localPosition = trans.localPosition;
			copy.trans.localRotation = trans.localRotation;
			copy.trans.localScale = trans.localScale;
			if (parent != null) copy.trans.SetParentKeepLocal(parent);
			Dictionary<object, object> map = new Dictionary<object, object>();
			map[this] = copy;
			map[trans] = copy.trans;
			CopyComponentsInto(copy, map);
			copy.FixReferences(map);
			copy.WakeTree();
			return copy;
		}

		void CopyComponentsInto(GameObject copy, Dictionary<object, object> map)
		{
			foreach (Component c in components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = c.CloneInto(copy);
				map[c] = cc;
			}
			foreach (Transform child in trans.children.ToArray())
			{
				GameObject cg = new GameObject(child.gameObject.name);
				cg.activeSelfFlag = child.gameObject.activeSelfFlag;
				cg.tag = child.gameObject.tag;
				cg.trans.localPosition = child.localPosition;
				cg.trans.localRotation = child.localRotation;
				cg.trans.localScale = child.localScale;
				cg.trans.SetParentKeepLocal(copy.trans);
				map[child.gameObject] = cg;
				map[child] = cg.trans;
				child.gameObject.CopyComponentsInto(cg, map);
			}
		}

		void FixReferences(Dictionary<object, object> map)
		{
			foreach (GameObject go in SelfAndDescendants(true))
				foreach (Component c in go.components)
					if (!(c is Transform)) c.RemapFields(map);
		}

		void WakeTree()
		{
			foreach (GameObject go in SelfAndDescendants(false))
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
				{
					if (b.awoken) continue;
					b.Wake();
					if (b.enabled) PlayerLoop.Send(b, "OnEnable");
				}
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject
		{
			get { return go; }
			internal set { go = value; }
		}

		public Transform transform { get { return go.transform; } }

		public override string name
		{
			get { return go != null ? go.name : base.name; }
			set { if (go != null) go.name = value; else base.name = value; }
		}

		public string tag { get { return go.tag; } set { go.tag = value; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(string className) { return go.GetComponent(className); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

		public Renderer renderer { get { return go.renderer; } }
		public Collider collider { get { return go.collider; } }
		public AudioSource audio { get { return go.audio; } }
		public Animation animation { get { return go.animation; } }
		public Camera camera { get { return go.camera; } }
		public ParticleSystem particleSystem { get { return go.particleSystem; } }

		internal Component CloneInto(GameObject target)
		{
			Component copy = (Component)MemberwiseClone();
			copy.go = target;
			copy.destroyed = false;
			copy.OnCloned(this);
			target.components.Add(copy);
			return copy;
		}

		/// <summary>Lets a component copy what a shallow copy would share (lists, child state).</summary>
		internal virtual void OnCloned(Component original) { }

		internal void RemapFields(Dictionary<object, object> map)
		{
			for (Type t = GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsValueType || f.Name == "go") continue;
					object v = f.GetValue(this);
					object mapped;
					if (v != null && map.TryGetValue(v, out mapped)) f.SetValue(this, mapped);
				}
			}
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value == isEnabled) return;
				bool wasActive = isActiveAndEnabled;
				isEnabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b == null) return;
				if (wasActive && !isActiveAndEnabled) PlayerLoop.Send(b, "OnDisable");
				else if (!wasActive && isActiveAndEnabled)
				{
					b.Wake();
					PlayerLoop.Send(b, "OnEnable");
				}
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && go != null && !destroyed && go.activeInHierarchy; } }

	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal HashSet<string> messagesSeen = new HashSet<string>();

		public bool useGUILayout = true;

		internal void Wake()
		{
			if (awoken) return;
			awoken = true;
			PlayerLoop.Send(this, "Awake");
		}

		internal override void OnCloned(Component original)
		{
			awoken = false;
			started = false;
			messagesSeen = new HashSet<string>();
		}

		public static void print(object message) { Debug.Log(message); }
	}

	// ------------------------------------------------------------------
	// Transform and math
	// ------------------------------------------------------------------

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal override void OnCloned(Component original) { }

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// Only world position and rotation are kept across a reparent. Unity also adjusts
				// localScale so that the world scale stays as it was.
				Vector3 pos = position;
				Quaternion rot = rotation;
				SetParentKeepLocal(value);
				position = pos;
				rotation = rot;
			}
		}

		internal void SetParentKeepLocal(Transform value)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = value;
			if (value != null)
			{
				value.children.Add(this);
				gameObject.dontDestroy = false;
			}
		}

		public void SetParent(Transform p) { parent = p; }

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public int childCount { get { return children.Count; } }

		public int GetChildCount() { return children.Count; }

		public Transform GetChild(int index) { return children[index]; }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string path) { return Find(path); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 lossyScale
		{
			get
			{
				Vector3 p = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
				return Vector3.Scale(p, localScale);
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Translate(Vector3 delta) { Translate(delta, Space.Self); }

		public void Translate(Vector3 delta, Space relativeTo)
		{
			position += relativeTo == Space.World ? delta : rotation * delta;
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void RotateAroundLocal(Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
		}

		public void LookAt(Transform target) { LookAt(target.position); }

		public void LookAt(Transform target, Vector3 worldUp)
		{
			Vector3 dir = target.position - position;
			if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 one { get { return new Vector2(1, 1); } }
		public static Vector2 up { get { return new Vector2(0, 1); } }
		public static Vector2 right { get { return new Vector2(1, 0); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }

		public Vector2 normalized
		{
			get { float m = magnitude; return m > 1e-5f ? new Vector2(x / m, y / m) : zero; }
		}

		public void Normalize() { this = normalized; }

		public float this[int i]
		{
			get { return i == 0 ? x : y; }
			set { if (i == 0) x = value; else y = value; }
		}

		public void Set(float newX, float newY) { x = newX; y = newY; }

		public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
		public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

		public override bool Equals(object o) { return o is Vector2 && this == (Vector2)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }

		public Vector3 normalized
		{
			get { float m = magnitude; return m > 1e-5f ? this / m : zero; }
		}

		public void Normalize() { this = normalized; }

		public float this[int i]
		{
			get { return i == 0 ? x : i == 1 ? y : z; }
			set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
		}

		public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }

		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 Normalize(Vector3 v) { return v.normalized; }
		public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
		public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }

		public static float Angle(Vector3 from, Vector3 to)
		{
			float d = from.magnitude * to.magnitude;
			if (d < 1e-10f) return 0;
			return (float)(Math.Acos(Mathf.Clamp(Dot(from, to) / d, -1, 1)) * Mathf.Rad2Deg);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta)
		{
			Vector3 d = target - current;
			float m = d.magnitude;
			if (m <= maxDelta || m == 0) return target;
			return current + d / m * maxDelta;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			double half = angle * Mathf.Deg2Rad / 2;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		/// <summary>Unity's order: Z, then X, then Y.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross(up, f).normalized;
			if (r.sqrMagnitude < 1e-10f) r = Vector3.right;
			Vector3 u = Vector3.Cross(f, r);
			float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0)
			{
				float s = (float)Math.Sqrt(trace + 1) * 2;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return q;
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
			// This is a normalised linear blend, not a spherical one. It matches Unity's Slerp at
			// t 0 and t 1, but in between it turns at an uneven angular speed.
			Quaternion q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
			float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = Math.Min(Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w), 1f);
			return (float)(Math.Acos(dot) * 2 * Mathf.Rad2Deg);
		}

		public Vector3 eulerAngles
		{
			get
			{
				// Inverse of Euler(): Y, X, Z order.
				double sinX = 2 * (w * x - y * z);
				double ex, ey, ez;
				if (Math.Abs(sinX) >= 0.99999)
				{
					ex = Math.PI / 2 * Math.Sign(sinX);
					ey = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
					ez = 0;
				}
				else
				{
					ex = Math.Asin(sinX);
					ey = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
					ez = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				}
				return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
			}
			set { this = Euler(value); }
		}

		static float Wrap(double radians)
		{
			float d = (float)(radians * Mathf.Rad2Deg) % 360f;
			return d < 0 ? d + 360f : d;
		}

		public void SetEulerAngles(float x, float y, float z) { this = Euler(x, y, z); }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(p.x, p.y, p.z);
		}

		/// <summary>
		/// The components are compared exactly. Unity's Quaternion equality treats rotations whose
		/// dot product is very near 1 as equal, so two rotations that differ by rounding compare
		/// unequal here.
		/// </summary>
		public static bool operator ==(Quaternion a, Quaternion b) { return a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
		public override bool Equals(object o) { return o is Quaternion && this == (Quaternion)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode() ^ w.GetHashCode(); }
	}

	public struct Matrix4x4
	{
		public Vector3 translation;
		public Quaternion rotation;
		public Vector3 scale;

		public static Matrix4x4 identity { get { return TRS(Vector3.zero, Quaternion.identity, Vector3.one); } }

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 m;
			m.translation = pos;
			m.rotation = q;
			m.scale = s;
			return m;
		}

		public Vector3 MultiplyPoint(Vector3 p) { return translation + rotation * Vector3.Scale(scale, p); }
		public Vector3 MultiplyPoint3x4(Vector3 p) { return MultiplyPoint(p); }
		public Vector3 MultiplyVector(Vector3 v) { return rotation * Vector3.Scale(scale, v); }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color blue { get { return new Color(0, 0, 1, 1); } }
		public static Color yellow { get { return new Color(1, 0.92f, 0.016f, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }
		public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
		public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
		public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
		public static bool operator !=(Color a, Color b) { return !(a == b); }
		public override bool Equals(object o) { return o is Color && this == (Color)o; }
		public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
		public static implicit operator Color32(Color c)
		{
			return new Color32((byte)(Mathf.Clamp01(c.r) * 255), (byte)(Mathf.Clamp01(c.g) * 255), (byte)(Mathf.Clamp01(c.b) * 255), (byte)(Mathf.Clamp01(c.a) * 255));
		}
	}

	/// <summary>A rectangle from (x, y) with y growing downwards, as GUI rectangles are.</summary>
	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public float xMin { get { return x; } set { width += x - value; x = value; } }
		public float yMin { get { return y; } set { height += y - value; y = value; } }
		public float xMax { get { return x + width; } set { width = value - x; } }
		public float yMax { get { return y + height; } set { height = value - y; } }
		public float left { get { return x; } }
		public float right { get { return x + width; } }
		public float top { get { return y; } }
		public float bottom { get { return y + height; } }
		public Vector2 center { get { return new Vector2(x + width / 2, y + height / 2); } }
		public Vector2 position { get { return new Vector2(x, y); } }
		public Vector2 size { get { return new Vector2(width, height); } }

		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public bool Contains(Vector3 p) { return Contains((Vector2)p); }

		public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }
		public override bool Equals(object o) { return o is Rect && this == (Rect)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ width.GetHashCode() ^ height.GetHashCode(); }
		public override string ToString() { return "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")"; }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Contains(Vector3 p)
		{
			return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Epsilon = float.Epsilon;

		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Exp(float p) { return (float)Math.Exp(p); }
		public static float Log(float f) { return (float)Math.Log(f); }
		public static float Log(float f, float p) { return (float)Math.Log(f, p); }
		public static float Log10(float f) { return (float)Math.Log10(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		/// <summary>
		/// An empty array throws from Linq's Min here, and the same holds for the params Max below.
		/// Unity's Mathf.Min and Mathf.Max return 0 when given no values.
		/// </summary>
		public static float Min(params float[] values) { return values.Min(); }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Max(params float[] values) { return values.Max(); }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Sign(float f) { return f >= 0 ? 1f : -1f; }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float LerpAngle(float a, float b, float t)
		{
			float d = Repeat(b - a, 360f);
			if (d > 180f) d -= 360f;
			return a + d * Clamp01(t);
		}
		public static float Repeat(float t, float length) { return t - Floor(t / length) * length; }
		public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Abs(t - length); }
		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Abs(target - current) <= maxDelta) return target;
			return current + Sign(target - current) * maxDelta;
		}
		public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = t * t * (3f - 2f * t); return from + (to - from) * t; }
		public static bool Approximately(float a, float b) { return Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), 1.1e-44f); }
		public static float InverseLerp(float a, float b, float v) { return a != b ? Clamp01((v - a) / (b - a)) : 0f; }
	}

	/// <summary>Unity's random numbers, from one seeded generator so runs repeat.</summary>
	public static class Random
	{
		/// <summary>
		/// The generator is seeded with 1 when the program starts, so every run draws the same
		/// numbers. Unity seeds its generator differently at startup unless seed is set.
		/// </summary>
		static System.Random rng = new System.Random(1);

		public static int seed { set { rng = new System.Random(value); } }

		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

		/// <summary>Integer range, max excluded (as in Unity); min when the range is empty.</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

		public static float value { get { return (float)rng.NextDouble(); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(rng.NextDouble());
				return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
			}
		}
	}

	// ------------------------------------------------------------------
	// Time, application, device
	// ------------------------------------------------------------------

	public static class Time
	{
		/// <summary>The fixed step of every frame (seconds).</summary>
		public const float Step = 0.02f;

		public static float deltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = Step;
		public static float time { get; private set; }
		public static float fixedTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		/// <summary>
		/// This is never reset on a scene load, so it always equals time. Unity restarts
		/// timeSinceLevelLoad at 0 once a level has loaded.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			deltaTime = 0;
			fixedDeltaTime = Step;
			time = fixedTime = realtimeSinceStartup = 0;
			timeScale = 1f;
			frameCount = 0;
		}

		internal static void Advance()
		{
			frameCount++;
			// The value comes from the frame count, not from a clock as in Unity: frame 50 gives
			// 50 × 0.02 = 1 second, however long those frames really took.
			realtimeSinceStartup = frameCount * Step;
			// The step is always 0.02 times timeScale, for example 0.01 at timeScale 0.5. Unity
			// measures how long each frame took.
			deltaTime = Step * timeScale;
			time += deltaTime;
			fixedTime += deltaTime;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor,
		IPhonePlayer, Android, LinuxPlayer
	}

	public class AsyncOperation
	{
		static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

		public bool isDone { get; private set; }
		/// <summary>
		/// Progress is only ever 0 or 1. Unity reports intermediate values and stops at 0.9 while a
		/// scene waits for activation.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		/// <summary>
		/// This flag is kept but never read, so the scene activates anyway. Unity holds a scene
		/// load at 0.9 while allowSceneActivation is false.
		/// </summary>
		public bool allowSceneActivation = true;
		public int priority;

		internal AsyncOperation() { pending.Add(this); }

		internal static void FinishAll()
		{
			foreach (AsyncOperation op in pending) op.isDone = true;
			pending.Clear();
		}
	}

	public static class Application
	{
		/// <summary>
		/// These are fixed values: the code always sees an Android player outside the editor,
		/// whatever machine runs it.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static int loadedLevel { get; internal set; } = -1;
		public static bool isLoadingLevel { get; internal set; }
		public static bool isLoadingLevelAdditive { get { return PlayerLoop.pendingAdditive.Count > 0; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string persistentDataPath { get { return PlayerLoop.DataFolder; } }
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }
		public static int targetFrameRate = 30;
		public static bool runInBackground;
		public static string unityVersion { get { return "stand-in"; } }

		/// <summary>The addresses the game asked the device to open, newest last (nothing is opened).</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		public static void LoadLevel(string name)
		{
			PlayerLoop.pendingLevel = name;
			PlayerLoop.pendingDelay = 0;
			isLoadingLevel = true;
		}

		public static void LoadLevel(int index)
		{
			// Indices count scenes in the order they were first loaded here, not in Unity's
			// build-settings order. An unknown index loads a scene named "Scene" followed by the
			// number, where Unity refuses the load with an error.
			LoadLevel(index >= 0 && index < PlayerLoop.levelNames.Count ? PlayerLoop.levelNames[index] : "Scene" + index);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			LoadLevel(name);
			PlayerLoop.pendingDelay = 1;
			return new AsyncOperation();
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			LoadLevel(index);
			PlayerLoop.pendingDelay = 1;
			return new AsyncOperation();
		}

		public static void LoadLevelAdditive(string name)
		{
			// Every additive load asked for in a frame is built at its end (names joined by a line break).
			PlayerLoop.pendingAdditive.Add(name);
			isLoadingLevel = true;
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			LoadLevelAdditive(name);
			return new AsyncOperation();
		}

		/// <summary>Scenes are not written: every scene loads (empty, or with what PlayerLoop.SceneContents builds).</summary>
		public static bool CanStreamedLevelBeLoaded(string name) { return true; }

		/// <summary>
		/// Any name or index gives true. Unity gives false for a scene that is not in the build.
		/// </summary>
		public static bool CanStreamedLevelBeLoaded(int index) { return true; }

		public static void Quit() { PlayerLoop.Quit(); }

		public static void OpenURL(string url)
		{
			// Nothing is opened here. Unity hands the address to the device, which opens it in a
			// browser or app.
			Debug.Log("OpenURL: " + url);
			OpenedUrls.Add(url);
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// These are fixed strings, the same on every run. Unity reports the real device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "standin-device-0001"; } }
		public static string operatingSystem { get { return "Android OS (stand-in)"; } }
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string deviceName { get { return "standin"; } }
		public static int systemMemorySize = 2048;
		public static int graphicsMemorySize = 512;
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceName { get { return "none"; } }
		public static string graphicsDeviceVersion { get { return "none"; } }
		public static string processorType { get { return "stand-in CPU"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	public static class Caching
	{
		public static long spaceFree { get { return 1L << 30; } }
		public static long spaceOccupied { get { return 0; } }
		public static bool CleanCache() { return true; }
		public static bool IsVersionCached(string url, int version) { return false; }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is a fixed 800 by 480 held in plain fields that a test can set. Unity reports
		/// the real display through read-only properties.
		/// </summary>
		public static int width = 800;
		public static int height = 480;
		public static float dpi = 240f;
		public static bool sleepTimeout;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class Debug
	{
		/// <summary>
		/// This is always false. Unity gives true in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
		public static void Break() { }
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawRay(Vector3 a, Vector3 d) { }
		public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
	}

	/// <summary>A real key/value store, kept in memory and written to PlayerPrefs.txt in the data folder on Save
	/// (and on quit); read back from there when the player starts.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(PlayerLoop.DataFolder, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null) Reload();
				return values;
			}
		}

		internal static void Reload()
		{
			values = new Dictionary<string, string>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		public static void Save()
		{
			Directory.CreateDirectory(PlayerLoop.DataFolder);
			File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue)
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int i;
			return Values.TryGetValue(key, out v) && int.TryParse(v, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out i) ? i : defaultValue;
		}

		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v;
			float f;
			return Values.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
	}

	// ------------------------------------------------------------------
	// Input: set by the host example or a test, as a player's finger would
	// ------------------------------------------------------------------

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public enum KeyCode { None, Escape, Menu, Space, Return, Mouse0, Mouse1, Mouse2 }

	public static class Input
	{
		static readonly bool[] buttons = new bool[3];
		static readonly List<Touch> touchList = new List<Touch>();

		public static Vector3 mousePosition;
		public static Vector3 acceleration;
		public static bool multiTouchEnabled = true;

		/// <summary>Presses or releases a mouse button (0 left, 1 right), as a finger on the screen does in Unity.</summary>
		public static void SetMouseButton(int button, bool down) { buttons[button] = down; }

		public static bool GetMouseButton(int button) { return buttons[button]; }
		/// <summary>
		/// This is true on every frame the button is held, not only on the frame it went down as in
		/// Unity. A held press therefore reads as a new press each frame.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return buttons[button]; }
		/// <summary>
		/// This is always false, as are the key queries below: releases and keys are never
		/// reported, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }

		/// <summary>Sets the touches the screen reports this frame.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			touchList.Clear();
			touchList.AddRange(touches);
		}

		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		internal static void EndFrame()
		{
			// A touch that ended or was cancelled is gone the next frame; the others stay where the finger is.
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; i++)
			{
				Touch t = touchList[i];
				if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				touchList[i] = t;
			}
		}

		internal static void Reset()
		{
			touchList.Clear();
			buttons[0] = buttons[1] = buttons[2] = false;
			mousePosition = Vector3.zero;
			acceleration = Vector3.zero;
		}
	}

	// ------------------------------------------------------------------
	// Assets: resources, textures, materials, meshes, audio clips, bundles, WWW
	// ------------------------------------------------------------------

	public class TextAsset : Object
	{
		public string text { get; internal set; } = string.Empty;
		public byte[] bytes { get; internal set; } = new byte[0];
	}

	public static class Resources
	{
		internal static readonly List<Object> loaded = new List<Object>();
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", "" };

		/// <summary>The folder that holds the shipped resources (src/Resources, copied beside the build).</summary>
		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		/// <summary>A TextAsset is read from the resources folder (null when there is no such file); any other asset
		/// is missing art and loads as a blank placeholder of the asked type, named after its path.</summary>
		public static Object Load(string path, Type type)
		{
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				foreach (string ext in textExtensions)
				{
					string file = Path.Combine(Folder, path + ext);
					if (File.Exists(file))
					{
						byte[] data = File.ReadAllBytes(file);
						TextAsset asset = new TextAsset { text = System.Text.Encoding.UTF8.GetString(data), bytes = data };
						asset.name = Path.GetFileName(path);
						return asset;
					}
				}
				if (type == typeof(TextAsset)) return null;
				// An untyped load of what is not a text is taken as a prefab.
				type = typeof(GameObject);
			}
			// A path with no text file never gives null here; it yields a placeholder. Unity's
			// Resources.Load returns null when no asset exists at the path. A prefab also loads
			// here as an inactive, persistent object in the scene, not as an asset outside it.
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
			{
				GameObject go = new GameObject(Path.GetFileName(path));
				go.SetActive(false);
				go.dontDestroy = true;
				return type == typeof(GameObject) ? (Object)go : go.AddComponent(type);
			}
			Object placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = Path.GetFileName(path);
			loaded.Add(placeholder);
			return placeholder;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfTypeAll(type); }

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			AsyncOperation.FinishAll();
			return op;
		}

		public static void UnloadAsset(Object asset) { loaded.Remove(asset); }
	}

	public class Texture : Object
	{
		public int width = 1;
		public int height = 1;
		public TextureWrapMode wrapMode;
		public FilterMode filterMode;
	}

	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8, ARGB4444, RGB24, RGBA32, ARGB32 }

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>
		/// Any non-empty bytes count as success: nothing is decoded and width and height stay as
		/// they were. Unity decodes PNG or JPG data, resizes the texture and returns false for
		/// bytes it cannot read.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public void Apply() { }
		/// <summary>
		/// This always gives clear, and SetPixel stores nothing. In Unity GetPixel returns the
		/// stored pixel colour.
		/// </summary>
		public Color GetPixel(int x, int y) { return Color.clear; }
		public void SetPixel(int x, int y, Color c) { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// This always gives a new shader, even for a name that exists nowhere. Unity returns null
		/// for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Shader shader;
		public int renderQueue;

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
			foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
			foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
			foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value;
			foreach (var kv in source.scales) scales[kv.Key] = kv.Value;
		}
		public Material(Shader shader) { this.shader = shader; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public bool HasProperty(string prop) { return colors.ContainsKey(prop) || floats.ContainsKey(prop) || textures.ContainsKey(prop) || prop == "_Color" || prop == "_MainTex" || prop == "_TintColor"; }
		public void SetColor(string prop, Color c) { colors[prop] = c; }
		public Color GetColor(string prop) { Color c; return colors.TryGetValue(prop, out c) ? c : Color.white; }
		public void SetFloat(string prop, float f) { floats[prop] = f; }
		public float GetFloat(string prop) { float f; return floats.TryGetValue(prop, out f) ? f : 0f; }
		public void SetTexture(string prop, Texture t) { textures[prop] = t; }
		public Texture GetTexture(string prop) { Texture t; return textures.TryGetValue(prop, out t) ? t : null; }
		public void SetTextureOffset(string prop, Vector2 o) { offsets[prop] = o; }
		public Vector2 GetTextureOffset(string prop) { Vector2 o; return offsets.TryGetValue(prop, out o) ? o : Vector2.zero; }
		public void SetTextureScale(string prop, Vector2 s) { scales[prop] = s; }
		public Vector2 GetTextureScale(string prop) { Vector2 s; return scales.TryGetValue(prop, out s) ? s : Vector2.one; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		/// <summary>
		/// Normals are left as they were. Unity's Clear empties them along with the other arrays.
		/// </summary>
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
		/// <summary>
		/// Nothing is computed here: bounds keep whatever the code set. Unity recalculates them
		/// from the vertices.
		/// </summary>
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
		public void MarkDynamic() { }
	}

	public class AudioClip : Object
	{
		public float length;
		public int samples;
		public int frequency = 44100;
		public int channels = 1;
		public bool isReadyToPlay = true;
	}

	public class AssetBundle : Object
	{
		public Object mainAsset;
		public Object Load(string name) { return Resources.Load(name); }
		public Object Load(string name, Type type) { return Resources.Load(name, type); }
		public void Unload(bool unloadAllLoadedObjects) { }
		public bool Contains(string name) { return false; }
	}

	/// <summary>A real HTTP request to this machine (an outside address fails as unreachable); the body arrives on
	/// another thread and is seen through isDone.</summary>
	public class WWW : IDisposable
	{
		static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly System.Threading.Tasks.Task task;
		byte[] body = new byte[0];
		string failure;

		public string url { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

		public WWW(string url) : this(url, (byte[])null, (Hashtable)null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, (Hashtable)null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			task = System.Threading.Tasks.Task.Run(() => Fetch(postData, headers));
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers == null ? null : new Hashtable(headers)) { }

		void Fetch(byte[] postData, Hashtable headers)
		{
			try
			{
				// Only this machine is reached; an outside address fails as an unreachable host would.
				if (!new Uri(url).IsLoopback)
				{
					failure = "Could not resolve host: " + new Uri(url).Host;
					return;
				}
				System.Net.Http.HttpRequestMessage req = new System.Net.Http.HttpRequestMessage(
					postData == null ? System.Net.Http.HttpMethod.Get : System.Net.Http.HttpMethod.Post, url);
				if (postData != null)
				{
					req.Content = new System.Net.Http.ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (DictionaryEntry h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString()) && req.Content != null)
						{
							req.Content.Headers.Remove(h.Key.ToString());
							req.Content.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString());
						}
				System.Net.Http.HttpResponseMessage resp = client.Send(req);
				body = resp.Content.ReadAsByteArrayAsync().Result;
				Dictionary<string, string> hs = new Dictionary<string, string>();
				hs["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
				foreach (var h in resp.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				foreach (var h in resp.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				responseHeaders = hs;
				if (!resp.IsSuccessStatusCode) failure = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e)
			{
				failure = (e.InnerException ?? e).Message;
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? body : new byte[0]; } }
		public string text { get { return isDone ? System.Text.Encoding.UTF8.GetString(body) : string.Empty; } }
		/// <summary>
		/// This returns a blank 1×1 texture, not the downloaded image that Unity would decode.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(); } }
		public AudioClip audioClip { get { return new AudioClip { name = url }; } }
		public AssetBundle assetBundle { get { return isDone && failure == null ? new AssetBundle { name = url } : null; } }

		/// <summary>Blocks until the response is in (for callers that must wait).</summary>
		public void WaitUntilDone() { task.Wait(); }

		/// <summary>
		/// This downloads anew every time and ignores the version. Unity serves a cached bundle of
		/// that version when it has one.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }

		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<string> fields = new List<string>();
		public Dictionary<string, string> headers = new Dictionary<string, string>();

		public void AddField(string name, string value) { fields.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value)); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
		public byte[] data { get { return System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
	}

	// ------------------------------------------------------------------
	// Components that keep the state the code sets: rendering, audio, animation, particles, physics
	// ------------------------------------------------------------------

	public class Renderer : Component
	{
		Material[] mats = { new Material() };
		public bool enabled = true;
		public bool castShadows;
		public bool receiveShadows;
		public int sortingOrder;

		internal override void OnCloned(Component original)
		{
			mats = (Material[])mats.Clone();
		}

		public Material material
		{
			get
			{
				if (mats.Length == 0) mats = new[] { new Material() };
				return mats[0];
			}
			set
			{
				if (mats.Length == 0) mats = new Material[1];
				mats[0] = value;
			}
		}

		/// <summary>
		/// material and sharedMaterial are the same object here. Unity's material gives the
		/// renderer its own copy on first access. Because Instantiate copies the array but not the
		/// materials, setting a clone's material colour here also changes the original's.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return mats; } set { mats = value ?? new Material[0]; } }
		public Material[] sharedMaterials { get { return mats; } set { mats = value ?? new Material[0]; } }
		/// <summary>
		/// This is a box sized by lossyScale around the object's position. Unity derives renderer
		/// bounds from the mesh.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh = new Mesh();
	}

	public class LineRenderer : Renderer
	{
		public int positionCount;
		public bool useWorldSpace = true;
		readonly Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();

		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 p) { positions[index] = p; }
		public Vector3 GetPosition(int index) { Vector3 p; return positions.TryGetValue(index, out p) ? p : Vector3.zero; }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}

	public class MeshFilter : Component
	{
		Mesh shared = new Mesh();

		internal override void OnCloned(Component original) { }

		/// <summary>
		/// mesh and sharedMesh are the same object here. Unity's mesh gives the filter its own copy
		/// on first access.
		/// </summary>
		public Mesh mesh { get { return shared; } set { shared = value; } }
		public Mesh sharedMesh { get { return shared; } set { shared = value; } }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool isStopped { get { return !isPlaying; } }
		public bool loop = true;
		public bool playOnAwake = true;
		public float duration = 1f;
		public float time;
		public float startSize = 1f;
		public float startSpeed = 1f;
		public float startLifetime = 1f;
		public float emissionRate = 10f;
		public float playbackSpeed = 1f;
		public Color startColor = Color.white;
		public bool enableEmission = true;
		/// <summary>
		/// This is always 0, and Emit adds nothing. In Unity the count reflects the particles that
		/// are alive.
		/// </summary>
		public int particleCount { get { return 0; } }

		public void Play() { isPlaying = true; }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Stop(bool withChildren) { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void Clear() { }
		public void Emit(int count) { }
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return isPlaying; }
		public void Simulate(float t) { time += t; }
	}

	public class AudioListener : Behaviour
	{
		public bool active { get { return enabled; } set { enabled = value; } }
		public static float volume = 1f;
		public static bool pause;
	}

	/// <summary>Plays nothing: keeps clip, volume, pitch, loop and whether it is playing; its time runs with the
	/// frames (isPlaying ends when a non-looping clip of known length is over).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float panLevel;
		public float pan;
		public int priority = 128;
		public bool ignoreListenerVolume;
		public bool ignoreListenerPause;
		float startedAt = -1f;
		float pausedTime;

		public bool isPlaying
		{
			get
			{
				if (startedAt < 0) return false;
				if (loop || clip == null || clip.length <= 0) return true;
				return time < clip.length;
			}
		}

		public float time
		{
			get { return startedAt < 0 ? pausedTime : (Time.time - startedAt) * pitch; }
			set
			{
				if (startedAt < 0) pausedTime = value;
				else startedAt = Time.time - value / (pitch == 0 ? 1 : pitch);
			}
		}

		public int timeSamples
		{
			get { return (int)(time * (clip != null ? clip.frequency : 44100)); }
			set { time = value / (float)(clip != null ? clip.frequency : 44100); }
		}

		public void Play() { startedAt = Time.time - pausedTime; pausedTime = 0; }
		/// <summary>
		/// The delay is ignored and the sound starts at once. Unity waits the given number of
		/// samples before playing.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void Stop() { startedAt = -1f; pausedTime = 0; }
		public void Pause() { pausedTime = time; startedAt = -1f; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public float frameRate = 30f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name;
		public float time;
		public float speed = 1f;
		public float length = 1f;
		public float weight = 1f;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationClip clip;
		public int layer;
		public float normalizedTime
		{
			get { return length > 0 ? time / length : 0; }
			set { time = value * length; }
		}
	}

	/// <summary>Keeps named states and which one plays; Play rewinds it. Nothing is animated.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		internal override void OnCloned(Component original) { }

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

		public void AddClip(AnimationClip c, string name)
		{
			RemoveClip(name);
			states.Add(new AnimationState { name = name, clip = c, length = c != null ? c.length : 1f, wrapMode = c != null ? c.wrapMode : WrapMode.Default });
		}

		public void RemoveClip(string name) { states.RemoveAll(s => s.name == name); }

		public int GetClipCount() { return states.Count; }

		public bool isPlaying { get { return states.Any(s => s.enabled); } }

		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in states) o.enabled = false;
			s.enabled = true;
			s.time = 0;
			return true;
		}

		public bool Play(string name, PlayMode mode) { return Play(name); }

		/// <summary>
		/// Both CrossFade calls switch to the state at once with no fade. Below, PlayQueued starts
		/// its state immediately instead of after the current one, as Unity does.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public AnimationState PlayQueued(string name) { Play(name); return this[name]; }

		public void Stop() { foreach (AnimationState s in states) s.enabled = false; }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.enabled = false; }
		public void Sample() { }

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				Camera c = go != null ? go.GetComponent<Camera>() : null;
				// With no camera tagged MainCamera, this returns any camera it can find. Unity's
				// Camera.main gives null in that case.
				return c ?? (Camera)Object.FindObjectOfType(typeof(Camera));
			}
		}

		/// <summary>
		/// Cameras start orthographic here. A new camera in Unity is perspective.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public Color backgroundColor = Color.black;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);

		public float aspect { get { return Screen.height == 0 ? 1f : Screen.width / (float)Screen.height; } }
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }

		/// <summary>The ray from the camera through a screen pixel (origin bottom-left), orthographic or perspective.</summary>
		public Ray ScreenPointToRay(Vector3 screen)
		{
			Vector3 view = new Vector3(screen.x / Screen.width, screen.y / Screen.height, 0);
			return ViewportPointToRay(view);
		}

		public Ray ViewportPointToRay(Vector3 view)
		{
			Transform t = transform;
			float halfH = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			float halfW = halfH * aspect;
			float sx = (view.x * 2 - 1) * halfW, sy = (view.y * 2 - 1) * halfH;
			if (orthographic)
				return new Ray(t.position + t.right * sx + t.up * sy, t.forward);
			return new Ray(t.position, (t.forward + t.right * sx + t.up * sy).normalized);
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			Ray r = ScreenPointToRay(screen);
			return r.origin + r.direction * screen.z;
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 v = WorldToViewportPoint(world);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (world - t.position);
			float halfH = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * Math.Max(local.z, 1e-5f);
			float halfW = halfH * aspect;
			return new Vector3((local.x / halfW + 1) / 2, (local.y / halfH + 1) / 2, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 view)
		{
			Ray r = ViewportPointToRay(view);
			return r.origin + r.direction * view.z;
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.GetComponent<Rigidbody>() : null; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>Where the ray enters this collider, if it does.</summary>
		internal virtual bool Intersect(Ray ray, out float distance) { distance = 0; return false; }
	}

	/// <summary>A box in the object's local space (center, size), tested against rays after the object's transform.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override bool Intersect(Ray ray, out float distance)
		{
			distance = 0;
			Transform t = transform;
			Quaternion inv = Quaternion.Inverse(t.rotation);
			Vector3 s = t.lossyScale;
			Vector3 o = inv * (ray.origin - t.position);
			Vector3 d = inv * ray.direction;
			Vector3 min = Vector3.Scale(center - size * 0.5f, s);
			Vector3 max = Vector3.Scale(center + size * 0.5f, s);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float lo = Math.Min(min[i], max[i]), hi = Math.Max(min[i], max[i]);
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo || o[i] > hi) return false;
					continue;
				}
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmax < 0) return false;
			distance = Math.Max(tmin, 0);
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		/// <summary>
		/// Velocity changes at once by the whole f/mass, and nothing ever moves the body or applies
		/// gravity. Unity's default force mode applies f/mass over one fixed step, for example f
		/// 10, mass 1, step 0.02 gives 0.2.
		/// </summary>
		public void AddForce(Vector3 f) { velocity += f / mass; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		/// <summary>The nearest enabled collider on a live, active object that the ray enters within distance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = float.PositiveInfinity)
		{
			hit = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
			{
				float d;
				if (c.enabled && c.Intersect(ray, out d) && d <= distance && d < best)
				{
					best = d;
					// The hit normal stays zero. Unity fills it with the surface normal at the hit
					// point.
					hit.collider = c;
					hit.distance = d;
					hit.point = ray.GetPoint(d);
				}
			}
			return hit.collider != null;
		}

		/// <summary>
		/// The layer mask is ignored, so colliders on every layer are hit. Unity only hits
		/// colliders on the layers in the mask.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { return Raycast(ray, out hit, distance); }

		public static bool Raycast(Ray ray, float distance = float.PositiveInfinity) { RaycastHit hit; return Raycast(ray, out hit, distance); }

		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
			{
				float d;
				if (c.enabled && c.Intersect(ray, out d) && d <= distance)
					hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}

	// ------------------------------------------------------------------
	// Immediate-mode GUI: nothing is drawn; calls return "not pressed" and the values they were given
	// ------------------------------------------------------------------

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, repaint = 7, layout = 8 }

	public class Event
	{
		public static Event current = new Event();
		public EventType type = EventType.Repaint;
		public Vector2 mousePosition;
		public void Use() { }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.white;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class Font : Object { }

	public class GUIStyle
	{
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState();
		public GUIStyleState onActive = new GUIStyleState();
		public GUIStyleState onHover = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public RectOffset margin = new RectOffset();
		public RectOffset border = new RectOffset();
		public RectOffset overflow = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public bool richText;
		public bool stretchWidth;
		public bool stretchHeight;
		public float fixedWidth;
		public float fixedHeight;
		public Vector2 contentOffset;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			// The states and offsets are shared with the source style, so changing padding on a
			// copy changes the original too. Unity's copy constructor gives the new style its own.
			normal = other.normal; active = other.active; hover = other.hover; focused = other.focused;
			onNormal = other.onNormal; onActive = other.onActive; onHover = other.onHover;
			padding = other.padding; margin = other.margin; border = other.border; overflow = other.overflow;
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			wordWrap = other.wordWrap; richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
			fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; contentOffset = other.contentOffset;
		}

		public static GUIStyle none { get { return new GUIStyle(); } }

		/// <summary>A style named in the current skin.</summary>
		public static implicit operator GUIStyle(string styleName)
		{
			return GUI.skin.FindStyle(styleName) ?? new GUIStyle { name = styleName };
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle toggle = new GUIStyle();
		public GUIStyle textField = new GUIStyle();
		public GUIStyle textArea = new GUIStyle();
		public GUIStyle window = new GUIStyle();
		public GUIStyle verticalScrollbar = new GUIStyle();
		public GUIStyle verticalScrollbarThumb = new GUIStyle();
		public GUIStyle horizontalScrollbar = new GUIStyle();
		public GUIStyle horizontalScrollbarThumb = new GUIStyle();
		public GUIStyle verticalSlider = new GUIStyle();
		public GUIStyle verticalSliderThumb = new GUIStyle();
		public GUIStyle horizontalSlider = new GUIStyle();
		public GUIStyle horizontalSliderThumb = new GUIStyle();
		public Font font;
		public GUIStyle[] customStyles = new GUIStyle[0];

		/// <summary>A built-in or custom style by name; null when the skin has none of that name.</summary>
		public GUIStyle FindStyle(string styleName)
		{
			foreach (FieldInfo f in GetType().GetFields())
			{
				if (f.FieldType == typeof(GUIStyle) && string.Equals(f.Name, styleName, StringComparison.OrdinalIgnoreCase))
					return (GUIStyle)f.GetValue(this);
			}
			return customStyles.FirstOrDefault(st => st.name == styleName);
		}
	}

	public class GUIContent
	{
		public string text;
		public Texture image;
		public string tooltip;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static bool changed;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void Label(Rect r, string text) { }
		public static void Label(Rect r, string text, GUIStyle style) { }
		public static void Label(Rect r, Texture image) { }
		public static void Box(Rect r, string text) { }
		public static void Box(Rect r, string text, GUIStyle style) { }
		public static void Box(Rect r, GUIContent content, GUIStyle style) { }
		/// <summary>
		/// This always returns false. No click reaches the GUI here, so code behind a GUI button
		/// never runs; Unity returns true on the frame of a click.
		/// </summary>
		public static bool Button(Rect r, string text) { return false; }
		public static bool Button(Rect r, string text, GUIStyle style) { return false; }
		public static bool Button(Rect r, Texture image) { return false; }
		public static bool Button(Rect r, Texture image, GUIStyle style) { return false; }
		public static void DrawTexture(Rect r, Texture image) { }
		public static string TextField(Rect r, string text) { return text; }
		public static bool Toggle(Rect r, bool value, string text) { return value; }
		/// <summary>
		/// The window function is never called, so nothing inside a GUI.Window runs. Unity calls it
		/// during OnGUI, and GUILayout.Window below does call it here.
		/// </summary>
		public static Rect Window(int id, Rect r, WindowFunction func, string title) { return r; }
		public static void DragWindow() { }
		public static void DragWindow(Rect r) { }
		public static void BeginGroup(Rect r) { }
		public static void EndGroup() { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float w) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float h) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxWidth(float w) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxHeight(float h) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool e) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool e) { return new GUILayoutOption(); }

		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect r) { }
		public static void BeginArea(Rect r, string text) { }
		public static void BeginArea(Rect r, GUIStyle style) { }
		public static void BeginArea(Rect r, string text, GUIStyle style) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] options) { return pos; }
		public static Vector2 BeginScrollView(Vector2 pos, GUIStyle style, params GUILayoutOption[] options) { return pos; }
		public static Vector2 BeginScrollView(Vector2 pos, bool alwaysH, bool alwaysV, params GUILayoutOption[] options) { return pos; }
		public static void EndScrollView() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Label(Texture image, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return selected; }
		public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options) { return selected; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
		public static Rect Window(int id, Rect r, GUI.WindowFunction func, string title, params GUILayoutOption[] options)
		{
			func(id);
			return r;
		}
	}

	public static class GUILayoutUtility
	{
		public static Rect GetLastRect() { return new Rect(0, 0, 1, 1); }
		public static Rect GetRect(float w, float h) { return new Rect(0, 0, w, h); }
	}

	// ------------------------------------------------------------------
	// Attributes the scripts carry
	// ------------------------------------------------------------------

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
}
