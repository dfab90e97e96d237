// The engine stand-in's own host API and frame loop (not a Unity class): scenes, prefabs, the frame, messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Component> pendingAwake = new List<Component>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, Object> bundles = new Dictionary<string, Object>();
		static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		static int assetDepth;
		static int loadingDepth;
		static bool inFrame;
		static string pendingLevel;
		static bool pendingAdditive;
		internal static Component lastClonedComponent;

		internal static bool BuildingAsset { get { return assetDepth > 0; } }

		// ---------------- the host's API ----------------

		/// <summary>Registers the code that builds a scene's objects; Application.LoadLevel runs it.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!sceneNames.Contains(name))
				sceneNames.Add(name);
			sceneBuilders[name] = build;
		}

		/// <summary>Registers an object Resources.Load returns for this path.</summary>
		public static void RegisterResource(string path, Object obj)
		{
			resources[path] = obj;
		}

		/// <summary>Registers what an asset bundle of this file name holds as its mainAsset.</summary>
		public static void RegisterBundle(string fileName, Object mainAsset)
		{
			bundles[fileName] = mainAsset;
		}

		/// <summary>Builds a prefab: an asset outside the scene whose components never wake until instantiated.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			assetDepth++;
			try
			{
				GameObject go = new GameObject(name);
				if (build != null)
					build(go);
				return go;
			}
			finally
			{
				assetDepth--;
			}
		}

		/// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, OnGUI, end of frame, destroys.</summary>
		public static void Frame()
		{
			WWW.WaitForPending();
			Network.Pump();
			inFrame = true;
			try
			{
				Time.Advance();
				foreach (MonoBehaviour mb in Behaviours())
				{
					if (mb.started || !mb.enabled || !Live(mb))
						continue;
					mb.started = true;
					IEnumerator routine = Call(mb, "Start") as IEnumerator;
					if (routine != null)
						StartCoroutine(mb, routine, "Start");
				}
				// FixedUpdate runs exactly once per frame whenever timeScale is above zero, where
				// Unity runs it zero or more times per frame, as many as fixed timesteps fit into
				// the time that passed.
				if (Time.timeScale > 0f)
					Each("FixedUpdate");
				Each("Update");
				StepCoroutines(false);
				RunInvokes();
				Each("LateUpdate");
				// OnGUI gets one call per frame, where Unity calls it once per GUI event, so at
				// least twice a frame (a layout and a repaint pass).
				Each("OnGUI");
				StepCoroutines(true);
				ProcessDestroys();
				Input.EndFrame();
			}
			finally
			{
				inFrame = false;
			}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadNow(level, pendingAdditive);
			}
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
				Frame();
		}

		/// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
					return true;
				Frame();
			}
			return condition();
		}

		/// <summary>Forgets every object, resource, scene and setting cache, and restarts time: a fresh start of the game.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components)
					c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear();
			toDestroy.Clear();
			pendingAwake.Clear();
			sceneNames.Clear();
			sceneBuilders.Clear();
			resources.Clear();
			bundles.Clear();
			AssetBundle.UnloadAll();
			pendingLevel = null;
			Application.loadedLevelName = string.Empty;
			Application.loadedLevel = -1;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Forget();
			Network.Reset();
			MasterServer.Reset();
			AudioListener.pause = false;
			Application.logCallback = null;
			Random.seed = 0;
		}

		internal static void Quit()
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (Live(mb))
					Call(mb, "OnApplicationQuit");
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.destroyed)
					DestroyNow(go);
			PlayerPrefs.Save();
		}

		// ---------------- scenes ----------------

		internal static void RequestLoad(string name, bool additive)
		{
			if (inFrame)
			{
				pendingLevel = name;
				pendingAdditive = additive;
			}
			else
				LoadNow(name, additive);
		}

		internal static string SceneName(int index)
		{
			return index >= 0 && index < sceneNames.Count ? sceneNames[index] : null;
		}

		internal static bool HasScene(string name)
		{
			return sceneBuilders.ContainsKey(name);
		}

		static void LoadNow(string name, bool additive)
		{
			// The current scene is torn down before the builder is looked up, so a name with no
			// builder leaves an empty scene, where Unity refuses to load a level it does not have
			// and keeps the current one.
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed)
						DestroyNow(go);
				toDestroy.RemoveAll(p => p.Key.destroyed);
				Application.loadedLevelName = name;
				Application.loadedLevel = sceneNames.IndexOf(name);
			}
			Action build;
			loadingDepth++;
			try
			{
				if (sceneBuilders.TryGetValue(name, out build))
					build();
				else
					Debug.LogWarning("Level '" + name + "' has no builder: an empty scene is loaded");
			}
			finally
			{
				loadingDepth--;
			}
			WakePending();
			int index = sceneNames.IndexOf(name);
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					Deliver(go, "OnLevelWasLoaded", index);
		}

		static void WakePending()
		{
			Component[] list = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (Component c in list)
				if (!c.destroyed && !c.awoken && c.gameObject.activeInHierarchy)
					Awaken(c);
		}

		// ---------------- objects ----------------

		internal static void Register(GameObject go)
		{
			if (!go.isAsset)
				objects.Add(go);
		}

		internal static GameObject[] SceneObjects()
		{
			return objects.Where(o => !o.destroyed).ToArray();
		}

		static bool Live(Component c)
		{
			return !c.destroyed && c.gameObject != null && c.gameObject.activeInHierarchy;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour && c.awoken)
							list.Add((MonoBehaviour)c);
			return list;
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.enabled && Live(mb))
					Call(mb, message);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.isAsset)
				return;
			if (loadingDepth > 0)
			{
				pendingAwake.Add(c);
				return;
			}
			if (c.gameObject.activeInHierarchy)
				Awaken(c);
		}

		static void Awaken(Component c)
		{
			c.awoken = true;
			Call(c, "Awake");
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && Live(c))
				Call(c, "OnEnable");
		}

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			if (go.isAsset)
				return;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed)
					continue;
				if (active)
				{
					if (loadingDepth > 0 && !c.awoken)
					{
						if (!pendingAwake.Contains(c))
							pendingAwake.Add(c);
					}
					else if (!c.awoken)
						Awaken(c);
					else if (c is Behaviour && ((Behaviour)c).enabled)
						Call(c, "OnEnable");
				}
				else
				{
					if (c.awoken && c is Behaviour && ((Behaviour)c).enabled)
						Call(c, "OnDisable");
					if (c is MonoBehaviour)
						((MonoBehaviour)c).StopAllCoroutines();
				}
			}
			foreach (Transform child in go.transform.ChildList())
				if (child.gameObject.activeSelf)
					HierarchyActiveChanged(child.gameObject, active);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> p in toDestroy.ToArray())
			{
				if (p.Value > Time.time)
					continue;
				toDestroy.Remove(p);
				DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.ChildList())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					EndComponent(c);
				go.destroyed = true;
				objects.Remove(go);
				if (go.transform.parent != null)
					go.transform.parent.RemoveChild(go.transform);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
					return;
				}
				EndComponent(comp);
				comp.gameObject.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		static void EndComponent(Component c)
		{
			if (c.destroyed)
				return;
			if (c.awoken && c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy)
				Call(c, "OnDisable");
			if (c is MonoBehaviour)
			{
				((MonoBehaviour)c).StopAllCoroutines();
				((MonoBehaviour)c).CancelInvoke();
			}
			if (c.awoken)
				Call(c, "OnDestroy");
			c.destroyed = true;
		}

		// ---------------- instantiating ----------------

		internal static GameObject CloneGameObject(GameObject original, Vector3? position, Quaternion? rotation, Component wanted = null)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> created = new List<Component>();
			int saved = assetDepth;
			assetDepth = 0;
			GameObject root;
			try
			{
				root = CloneTree(original, null, map, created);
			}
			finally
			{
				assetDepth = saved;
			}
			root.name = original.name + "(Clone)";
			root.transform.localPosition = position.HasValue ? position.Value : original.transform.position;
			root.transform.localRotation = rotation.HasValue ? rotation.Value : original.transform.rotation;
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component && !(p.Key is Transform))
					CopyFields(p.Key, p.Value, map);
			lastClonedComponent = wanted != null && map.ContainsKey(wanted) ? (Component)map[wanted] : null;
			foreach (Component c in created)
				ComponentAdded(c);
			return root;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map, List<Component> created)
		{
			GameObject go = new GameObject(original.name);
			go.layer = original.layer;
			go.tag = original.tag;
			go.isStatic = original.isStatic;
			go.activeSelfFlag = original.activeSelfFlag;
			map[original] = go;
			map[original.transform] = go.transform;
			if (parent != null)
			{
				go.transform.SetParentLocal(parent);
				go.transform.localPosition = original.transform.localPosition;
				go.transform.localRotation = original.transform.localRotation;
			}
			go.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				copy.gameObjectRef = go;
				go.components.Add(copy);
				if (c is Behaviour)
					((Behaviour)copy).enabled = ((Behaviour)c).enabled;
				map[c] = copy;
				created.Add(copy);
			}
			foreach (Transform child in original.transform.ChildList())
				CloneTree(child.gameObject, go.transform, map, created);
			return go;
		}

		/// <summary>Copies what Unity would serialize: for the game's own types the public and [SerializeField] fields, for stand-ins every field, their own [Serializable] objects copied, not shared.</summary>
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				bool standIn = IsStandIn(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || f.IsNotSerialized)
						continue;
					if (!standIn && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType)))
						continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, standIn, 0));
				}
			}
		}

		static bool IsStandIn(Type t)
		{
			string asm = t.Assembly.GetName().Name;
			return asm == "UnityEngine" || asm == "Plugins";
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			// Recurses on the element type, so jagged arrays and lists of lists count as
			// serializable and get copied, where Unity's serializer skips such nested containers.
			if (t.IsArray)
				return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			if (t.IsValueType)
				return t.Namespace == "UnityEngine" || t.IsSerializable;
			return t.IsSerializable && !typeof(IDictionary).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool standIn, int depth)
		{
			if (value == null)
				return null;
			Object uo = value as Object;
			if (uo != null)
			{
				Object mapped;
				return map != null && map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || value is string || depth > 7)
				return value;
			if (t.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
					dst.SetValue(CopyValue(src.GetValue(i), map, standIn, depth + 1), i);
				return dst;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object o in src)
					dst.Add(CopyValue(o, map, standIn, depth + 1));
				return dst;
			}
			if ((!standIn || IsStandIn(t)) && t.IsSerializable && !(value is Delegate))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				foreach (FieldInfo f in AllFields(t))
					f.SetValue(copy, f.IsNotSerialized ? f.GetValue(value) : CopyValue(f.GetValue(value), map, standIn, depth + 1));
				return copy;
			}
			return value;
		}

		static IEnumerable<FieldInfo> AllFields(Type t)
		{
			for (; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		// ---------------- messages ----------------

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (!methodCache.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
							list.Add(m);
				found = list.ToArray();
				methodCache[key] = found;
			}
			return found;
		}

		internal static bool HasMethod(Component c, string name)
		{
			return Methods(c.GetType(), name).Length > 0;
		}

		/// <summary>Calls the named method (public or private) with the value, or with none when it takes none; logs what it throws, as Unity does.</summary>
		internal static object Call(Component target, string name, object value = null)
		{
			MethodInfo[] methods = Methods(target.GetType(), name);
			if (methods.Length == 0)
				return null;
			MethodInfo m = methods[0];
			foreach (MethodInfo candidate in methods)
			{
				ParameterInfo[] ps = candidate.GetParameters();
				if (value != null && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
				{
					m = candidate;
					break;
				}
				if (value == null && ps.Length == 0)
					m = candidate;
			}
			ParameterInfo[] parameters = m.GetParameters();
			object[] args;
			if (parameters.Length == 0)
				args = new object[0];
			else if (value != null && parameters[0].ParameterType.IsInstanceOfType(value))
				args = new object[] { value };
			else if (value == null)
				args = new object[] { parameters[0].ParameterType.IsValueType ? Activator.CreateInstance(parameters[0].ParameterType) : null };
			else
			{
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the argument does not fit");
				return null;
			}
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		/// <summary>SendMessage's delivery: every component of the object that has the method, disabled ones too; coroutine methods are started.</summary>
		internal static bool Deliver(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !HasMethod(c, name))
					continue;
				received = true;
				IEnumerator routine = Call(c, name, value) as IEnumerator;
				if (routine != null && c is MonoBehaviour)
					StartCoroutine((MonoBehaviour)c, routine, name);
			}
			return received;
		}

		/// <summary>A message the engine sends to every script of the scene (network and master-server events).</summary>
		internal static void SendToAll(string name, object value)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					Deliver(go, name, value);
		}

		internal static bool TypeNamed(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
				if (t.Name == name || t.FullName == name)
					return true;
			return false;
		}

		// ---------------- coroutines and Invoke ----------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!Live(owner))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, methodName);
			owner.coroutines.Add(co);
			co.Step();
			return co;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in Behaviours())
				foreach (Coroutine co in mb.coroutines.ToArray())
				{
					if (co.done || !Live(mb))
						continue;
					if (co.Ready(endOfFrame))
						co.Step();
				}
		}

		internal class InvokeTimer
		{
			public readonly string method;
			public readonly float due;

			public InvokeTimer(string method, float due)
			{
				this.method = method;
				this.due = due;
			}
		}

		static void RunInvokes()
		{
			foreach (MonoBehaviour mb in Behaviours())
				foreach (InvokeTimer timer in mb.invokes.ToArray())
				{
					if (timer.due > Time.time || !Live(mb) || !mb.invokes.Contains(timer))
						continue;
					mb.invokes.Remove(timer);
					Call(mb, timer.method);
				}
		}
	}
}
