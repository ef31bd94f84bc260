// Stand-in for the Unity engine: objects, components, the behaviour life cycle and the scene host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
		internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = Engine.Clone(source);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return original is GameObject ? (Object)copy : copy.GetComponent(original.GetType());
		}
		public static void Destroy(Object obj) { if (obj != null) Engine.destroyQueue.Add(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			// In this stub, an object that is not a root marks its whole root as kept. Unity
			// applies DontDestroyOnLoad only to root objects and warns for any other.
			go.transform.root.gameObject.keep = true;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool keep, prefab;
		bool _active = true;

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Type t = types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform);
			AddComponent(t);
			foreach (Type c in types) if (c != t) AddComponent(c);
			Engine.all.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public T GetComponent<T>() { foreach (Component c in components) if (c is T t) return t; return default(T); }
		public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b && !Engine.building && activeInHierarchy) Engine.Activate(b);
			return c;
		}

		public void SetActive(bool value)
		{
			if (value == _active) return;
			List<Behaviour> before = Engine.Live(this);
			_active = value;
			Engine.Switch(this, before);
		}

		public static GameObject Find(string name)
		{
			for (int i = Engine.all.Count - 1; i >= 0; i--)
				if (Engine.all[i].name == name && !Engine.all[i].prefab && Engine.all[i].activeInHierarchy) return Engine.all[i];
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public new string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool awoken, started;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (!Engine.building && awoken && gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Pending { target = this, method = methodName, time = Time.time + time }); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(p => p.target == this && p.method == methodName); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
		Transform _parent;
		internal List<Transform> children = new List<Transform>();

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public Vector3 position
		{
			// The world position here only sums the parents' local positions and ignores their
			// rotation and scale, unlike Unity, which applies the full parent transform.
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}
		/// <summary>
		/// In this stub, rotation is just the local rotation, without the parents' rotations that
		/// Unity composes into it.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public int childCount { get { return children.Count; } }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			List<Behaviour> before = Engine.Live(gameObject);
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) position = world;
			Engine.Switch(gameObject, before);
		}
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }
		public IEnumerable<Transform> Tree() { yield return this; foreach (Transform c in children.ToList()) foreach (Transform t in c.Tree()) yield return t; }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public static class Debug
	{
		static string _last;
		/// <summary>Prints to the console; a message repeated at once is collapsed, as the console's Collapse does.</summary>
		public static void Log(object message)
		{
			string text = message + "";
			// A message equal to the one printed just before is not printed again, whereas Unity
			// logs every call.
			if (text != _last) Console.WriteLine(text);
			_last = text;
		}
	}

	/// <summary>The player's side of the stand-in: scenes, frames, input and the life cycle.</summary>
	public static class Engine
	{
		internal class Pending { public MonoBehaviour target; public string method; public float time; }
		internal static List<GameObject> all = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Pending> invokes = new List<Pending>();
		internal static bool building;
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, List<Object>> resources = new Dictionary<string, List<Object>>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static HashSet<string> reported = new HashSet<string>();
		internal static string pendingScene;
		public static string scene { get; private set; }
		public static bool quit;
		public static Vector3 mousePosition;
		public static bool mouseDown;
		public static KeyCode keyDown = KeyCode.None;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterResource(string path, Object obj)
		{
			if (!resources.ContainsKey(path)) resources[path] = new List<Object>();
			resources[path].Add(obj);
		}
		internal static Object[] Resources(string path, Type type)
		{
			return resources.ContainsKey(path) ? resources[path].Where(type.IsInstanceOfType).ToArray() : new Object[0];
		}

		/// <summary>Keeps a built object out of the scene: a prefab is never found and never runs.</summary>
		public static GameObject Prefab(GameObject go)
		{
			foreach (Transform t in go.transform.Tree()) { t.gameObject.prefab = true; all.Remove(t.gameObject); }
			return go;
		}

		public static IEnumerable<GameObject> Roots() { return all.Where(g => g.transform.parent == null).ToList(); }

		public static void LoadLevel(string name)
		{
			foreach (GameObject root in Roots()) if (!root.keep) DestroyNow(root);
			invokes.RemoveAll(p => p.target.destroyed);
			scene = name;
			building = true;
			int first = all.Count;
			try { scenes[name](); } finally { building = false; }
			foreach (GameObject go in all.Skip(first).ToList()) Awaken(go);
		}

		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			List<Behaviour> live = all.ToList().SelectMany(g => g.components.OfType<Behaviour>()).ToList();
			foreach (Behaviour b in live)
				if (!b.destroyed && !b.started && b.enabled && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
			foreach (Behaviour b in live)
				if (!b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, "Update");
			foreach (Pending p in invokes.Where(p => p.time <= Time.time).OrderBy(p => p.time).ToList())
			{
				invokes.Remove(p);
				if (!p.target.destroyed) Call(p.target, p.method);
			}
			foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
			destroyQueue.Clear();
			keyDown = KeyCode.None;
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadLevel(s); }
		}

		/// <summary>
		/// No OnDestroy is called here, unlike Unity, which calls it on destroyed scripts that were
		/// awoken.
		/// </summary>
		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				if (go.activeInHierarchy) go.SetActive(false);
				foreach (Transform t in go.transform.Tree().ToList())
				{
					all.Remove(t.gameObject);
					t.gameObject.destroyed = true;
					foreach (Component c in t.gameObject.components) c.destroyed = true;
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			}
			else if (o is Component c)
			{
				if (c is Behaviour b && b.enabled && b.awoken && c.gameObject.activeInHierarchy) Call(b, "OnDisable");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
		}

		internal static List<Behaviour> Live(GameObject go)
		{
			return go.transform.Tree().Where(t => t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.components.OfType<Behaviour>()).Where(b => b.enabled && b.awoken).ToList();
		}

		internal static void Switch(GameObject go, List<Behaviour> before)
		{
			if (building || go.prefab) return;
			foreach (Behaviour b in before) if (!b.gameObject.activeInHierarchy) Call(b, "OnDisable");
			if (go.activeInHierarchy)
				foreach (Transform t in go.transform.Tree())
					if (t.gameObject.activeInHierarchy)
						foreach (Behaviour b in t.gameObject.components.OfType<Behaviour>().ToList())
							if (!before.Contains(b)) Activate(b);
		}

		internal static void Activate(Behaviour b)
		{
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		static void Awaken(GameObject go)
		{
			if (go.activeInHierarchy && !go.destroyed)
				foreach (Behaviour b in go.components.OfType<Behaviour>().ToList()) if (!b.awoken) Activate(b);
		}

		/// <summary>Calls a script's method by name, whatever its visibility; an exception is printed, as Unity's console does.</summary>
		internal static void Call(Behaviour b, string method)
		{
			string key = b.GetType().FullName + "." + method;
			if (!methods.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = b.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[key] = m;
			}
			if (m == null) return;
			try { m.Invoke(b, null); }
			catch (TargetInvocationException e)
			{
				string report = e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace.Split(new[] { "  at (wrapper" }, StringSplitOptions.None)[0].TrimEnd();
				// Each distinct exception report is printed only once in this stub, whereas Unity
				// logs an exception each time it is thrown.
				if (reported.Add(report)) Console.WriteLine(report);
			}
		}

		internal static GameObject Clone(GameObject source)
		{
			var map = new Dictionary<object, object>();
			building = true;
			GameObject copy;
			try { copy = CopyTree(source, null, map); }
			finally { building = false; }
			copy.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			foreach (Transform t in copy.transform.Tree()) Awaken(t.gameObject);
			return copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name, source.transform.GetType());
			go.SetActive(source.activeSelf);
			Transform from = source.transform, to = go.transform;
			to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
			if (from is RectTransform r) ((RectTransform)to).sizeDelta = r.sizeDelta;
			if (parent != null) to.SetParent(parent, false);
			map[source] = go; map[from] = to;
			foreach (Component c in source.components.Skip(1)) map[c] = go.AddComponent(c.GetType());
			foreach (Transform child in from.children) CopyTree(child.gameObject, to, map);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			// Every instance field is copied, private and non-serialized ones included. Unity's
			// Instantiate copies only serialized fields and leaves the rest as a newly created
			// script has them.
			for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			// A UnityEvent becomes a new empty one here, so its listeners are lost. Unity's clone
			// keeps the persistent listeners set in the Inspector.
			if (value is Events.UnityEvent) return Activator.CreateInstance(value.GetType());
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}
}
