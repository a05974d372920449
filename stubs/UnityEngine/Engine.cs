// Stand-in for the Unity engine's player loop: the host (example/) calls Engine to load the scene, run frames
// and pass input. Messages (Awake, Start, FixedUpdate, Update, LateUpdate, OnDestroy) are found by name,
// coroutines run between them, Destroy takes effect at the end of the frame, Instantiate clones hierarchies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float DeltaTime = 0.02f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool loading;
		internal static int frameCount;
		static int levelToLoad = -1;

		/// <summary>Raised when the host restarts the program in-process; stand-ins clear their static state.</summary>
		public static event Action Resetting;
		/// <summary>Builds the scene of a level; registered by the host and called by Application.LoadLevel.</summary>
		public static Action<int> sceneLoader;
		public static bool quitRequested;
		/// <summary>Exceptions thrown by scripts: logged and the frame goes on, as in Unity.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		/// <summary>Ends every object, coroutine and static state, as a program exit does; the next run starts anew.</summary>
		public static void Reset(string persistentDataPath)
		{
			// OnDestroy handlers may make new objects (a singleton's getter); those go too.
			for (int i = 0; i < 5 && objects.Count > 0; i++)
				foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
			objects.Clear();
			kept.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			posted.Clear();
			exceptions.Clear();
			frameCount = 0;
			levelToLoad = -1;
			quitRequested = false;
			Input.Clear();
			Application.openedURLs.Clear();
			UnityEngine.Analytics.Analytics.events.Clear();
			PlayerPrefs.Unload();
			Application.persistentDataPath = persistentDataPath;
			Resetting?.Invoke();
		}

		/// <summary>Builds a scene with Awake held back until every object and reference is in place.</summary>
		public static void LoadScene(Action build)
		{
			int first = objects.Count;
			loading = true;
			try { build(); }
			finally { loading = false; }
			foreach (GameObject go in objects.Skip(first).ToArray())
				if (go.activeInHierarchy) Activate(go);
		}

		/// <summary>For the host: the first component of type T on an active object that matches.</summary>
		public static T Find<T>(Func<T, bool> match) where T : Component
		{
			return objects.ToArray().Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).FirstOrDefault(match);
		}

		static readonly List<Action> posted = new List<Action>();

		/// <summary>For the host: runs an input event (a tap, a contact) in the next frame, after the scripts' Update, as the event system does.</summary>
		public static void Post(Action inputEvent) { posted.Add(inputEvent); }

		internal static void RequestLoad(int level) { levelToLoad = level; }

		public static void Step()
		{
			frameCount++;
			foreach (MonoBehaviour mb in Live())
			{
				if (mb.started || !mb.enabled || mb.pendingDestroy || !mb.gameObject.activeInHierarchy) continue;
				mb.started = true;
				Call(mb, "Start", null);
			}
			// FixedUpdate is sent exactly once per frame here. Unity sends it as many times as
			// whole fixed timesteps have passed, which can be none or several in one frame.
			Broadcast("FixedUpdate");
			Resume(c => c.waiting is WaitForFixedUpdate && c.frame < frameCount);
			Broadcast("Update");
			foreach (Action inputEvent in posted.ToArray()) inputEvent();
			posted.Clear();
			// Anything else yielded (null included) waits one frame, as in Unity.
			Resume(c => c.frame < frameCount && (c.waiting is WaitForSeconds ? Time.time >= c.resumeAt - 1e-4f
				: !(c.waiting is YieldInstruction)));
			Resume(c => c.waiting is Coroutine child && child.done);
			Broadcast("LateUpdate");
			Resume(c => c.waiting is WaitForEndOfFrame);
			// Destruction happens here only after the WaitForEndOfFrame coroutines have resumed.
			// Unity destroys objects before rendering, so its end-of-frame coroutines no longer
			// see objects destroyed in that frame.
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			if (levelToLoad >= 0)
			{
				int level = levelToLoad;
				levelToLoad = -1;
				foreach (GameObject go in objects.Where(g => g.transform.parent == null && !kept.Contains(g)).ToArray()) DestroyNow(go);
				sceneLoader?.Invoke(level);
			}
			Input.Clear();
		}

		public static void Run(float seconds)
		{
			for (int i = 0; i < Mathf.RoundToInt(seconds / DeltaTime); i++) Step();
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return objects.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray());
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Live())
				if (mb.started && mb.enabled && !mb.destroyed && !mb.pendingDestroy && mb.gameObject.activeInHierarchy)
					Call(mb, message, null);
		}

		static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[(type, name)] = found;
		}

		internal static object Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
		}

		internal static void LogException(Exception e)
		{
			exceptions.Add(e);
			Console.Error.WriteLine(e);
		}

		// ---- activation and destruction

		internal static void Wake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			c.OnEngineAwake();
			// OnEnable and OnDisable are never sent, neither here nor on deactivation. Unity sends
			// OnEnable right after Awake and again on every later activation.
			if (c is MonoBehaviour mb) Call(mb, "Awake", null);
		}

		internal static void Activate(GameObject go)
		{
			if (loading) return;
			foreach (Component c in go.components.ToArray()) if (go.activeInHierarchy) Wake(c);
			foreach (Transform child in go.transform)
				if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				c.OnEngineDisable();
				if (c is MonoBehaviour mb) StopCoroutines(mb, null);
			}
			foreach (Transform child in go.transform)
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		internal static void QueueDestroy(Object obj)
		{
			// Destroying a Transform is ignored here without any message; Unity logs an error for
			// it.
			if (!obj || obj is Transform) return;
			if (obj is GameObject go) foreach (Transform t in Descendants(go.transform)) Mark(t.gameObject);
			else obj.pendingDestroy = true;
			destroyQueue.Add(obj);
		}

		static void Mark(GameObject go)
		{
			go.pendingDestroy = true;
			foreach (Component c in go.components) c.pendingDestroy = true;
		}

		static IEnumerable<Transform> Descendants(Transform t)
		{
			yield return t;
			foreach (Transform child in t.children.ToArray())
				foreach (Transform d in Descendants(child)) yield return d;
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform t in Descendants(go.transform).Reverse())
				{
					foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c);
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				kept.Remove(go);
			}
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb, null);
				if (c.awoken) Call(mb, "OnDestroy", null);
			}
			c.destroyed = true;
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, routine = routine, name = name };
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && (name == null || c.name == name)) Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		static void Advance(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext()) { Finish(c); return; }
			}
			catch (Exception e) { LogException(e); Finish(c); return; }
			c.waiting = c.routine.Current;
			c.frame = frameCount;
			if (c.waiting is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
		}

		static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || !ready(c)) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				Advance(c);
			}
		}

		// ---- Instantiate

		internal static Object Clone(Object original)
		{
			if (original is Component comp) return ((GameObject)Clone(comp.gameObject)).GetComponent(comp.GetType());
			var source = (GameObject)original;
			var map = new Dictionary<Object, Object>();
			bool wasLoading = loading;
			loading = true;
			GameObject clone;
			try
			{
				clone = CloneTree(source, map);
				clone.name = source.name + "(Clone)";
				foreach (var pair in map)
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
			}
			finally { loading = wasLoading; }
			if (clone.activeInHierarchy) Activate(clone);
			return clone;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
			go.activeSelfFlag = source.activeSelfFlag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			((RectTransform)go.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform)
			{
				GameObject childClone = CloneTree(child.gameObject, map);
				childClone.transform.parentTransform = go.transform;
				go.transform.children.Add(childClone.transform);
			}
			return go;
		}

		static bool BuiltIn(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

		/// <summary>The fields Unity serializes: public ones not [NonSerialized] and [SerializeField] ones; every one of a built-in component's.</summary>
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (f.IsPublic || BuiltIn(t) || f.IsDefined(typeof(SerializeField), false)) yield return f;
				}
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _: return value;
				case Array array:
					Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
					return copy;
				case IList list when value.GetType().IsGenericType:
					var newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) newList.Add(CopyValue(item, map));
					return newList;
			}
			Type type = value.GetType();
			if (type.IsValueType || !type.IsSerializable || type.IsGenericType) return value;
			object instance = Activator.CreateInstance(type, true);
			CopyFields(value, instance, map);
			return instance;
		}

		/// <summary>AddComponent fills null serialized lists, arrays and [Serializable] classes with empty ones, as Unity's serializer does.</summary>
		internal static void FillSerialized(Component c)
		{
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				Type t = f.FieldType;
				if (f.GetValue(c) != null || typeof(Object).IsAssignableFrom(t) || t == typeof(string) || t.IsValueType) continue;
				if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (t.IsSerializable && !t.IsAbstract && !t.IsGenericType) f.SetValue(c, Activator.CreateInstance(t, true));
			}
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal object waiting;
		internal float resumeAt;
		internal int frame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			return Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName, null), methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }
	}
}
