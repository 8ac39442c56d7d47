// Stand-in only: the API the host and the tests use to drive the engine stand-in (frames, scenes, prefabs, resources),
// and the engine's own frame loop, cloning, destruction and 2D triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// Seconds of one frame at timeScale 1.
		public static float frameStep = 1f / 60f;
		// Every line Debug wrote, for the tests and the host.
		public static readonly List<string> log = new List<string>();
		public static bool echo = true;

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly List<Coroutine> routines = new List<Coroutine>();
		private static readonly List<Invocation> invokes = new List<Invocation>();
		private static HashSet<KeyValuePair<Collider2D, Collider2D>> contacts = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
		private static int building;
		internal static string pendingScene;
		internal static int frameCount;

		private class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float rate;
		}

		// Forgets every object, scene, resource and time: a fresh engine for a test.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			scenes.Clear();
			resources.Clear();
			pendingDestroy.Clear();
			routines.Clear();
			invokes.Clear();
			contacts.Clear();
			log.Clear();
			building = 0;
			pendingScene = null;
			frameCount = 0;
			Time.Reset();
			Random.generator = new System.Random(0);
			Application.loadedLevelName = "";
			Application.quitRequested = false;
		}

		// Objects made inside build() wake (Awake, OnEnable) only once it returns, as a loaded scene's do.
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			if (building == 0) foreach (GameObject go in SceneObjects()) if (go.transform.parent == null && go.activeInHierarchy) Activate(go);
		}

		// Keeps go out of the scene until it is instantiated: a prefab.
		public static T MakePrefab<T>(T obj) where T : Object
		{
			GameObject go = obj as GameObject ?? (obj as Component).gameObject;
			go.isPrefabRoot = true;
			return obj;
		}

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }
		public static void RegisterResource(string name, Object prefab) { resources[name] = prefab; }
		internal static bool HasScene(string name) { return scenes.ContainsKey(name); }

		// A blank sprite: one unit square.
		public static Sprite BlankSprite(string name) { return new Sprite { name = name }; }

		// Loads a scene now: destroys what is not kept across loads and runs the scene's builder.
		public static void LoadScene(string name)
		{
			Action builder;
			if (!scenes.TryGetValue(name, out builder))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.dontDestroyOnLoad && !go.isPrefabRoot && !go.destroyed) DestroyNow(go);
			pendingDestroy.RemoveAll(p => p.Key.destroyed);
			contacts.Clear();
			Application.loadedLevelName = name;
			Time.timeSinceLevelLoad = 0f;
			Build(builder);
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames && !Application.quitRequested; i++) frame();
		}

		// Runs frames until seconds of unscaled time have passed.
		public static void StepSeconds(float seconds) { Step(Mathf.CeilToInt(seconds / frameStep)); }

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed && !go.inPrefab) yield return go;
		}

		private static IEnumerable<MonoBehaviour> behaviours()
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && mb.awoken) yield return mb;
				}
			}
		}

		// Awake, then OnEnable, for a component whose object is active in the scene.
		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || building > 0 || c.destroyed || !c.gameObject.activeInHierarchy) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				callMagic(mb, "Awake");
			}
			if (mb.enabledField && !mb.enableCalled && !mb.destroyed)
			{
				mb.enableCalled = true;
				callMagic(mb, "OnEnable");
			}
		}

		internal static void Activate(GameObject go)
		{
			if (building > 0 || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) Awaken(c);
			foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.activeSelf) Activate(child.gameObject);
		}

		private static void callMagic(MonoBehaviour mb, string name)
		{
			MethodInfo m = Messages.Pick(Messages.Methods(mb.GetType(), name), null, false);
			if (m == null) return;
			object result = Messages.Invoke(mb, m, null);
			if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
		}

		private static void frame()
		{
			frameCount++;
			Time.advance(frameStep);
			foreach (MonoBehaviour mb in behaviours())
			{
				if (mb.started || !running(mb)) continue;
				mb.started = true;
				callMagic(mb, "Start");
			}
			// Bodies move by their velocity once per rendered frame. There is no gravity, fixed
			// timestep, FixedUpdate or collision response, unlike Unity's 2D physics.
			foreach (Rigidbody2D body in all<Rigidbody2D>()) body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
			triggers();
			foreach (MonoBehaviour mb in behaviours()) if (mb.started && running(mb)) callMagic(mb, "Update");
			runInvokes();
			runRoutines(false);
			foreach (MonoBehaviour mb in behaviours()) if (mb.started && running(mb)) callMagic(mb, "LateUpdate");
			runRoutines(true);
			foreach (KeyValuePair<Object, float> p in pendingDestroy.ToArray())
			{
				if (p.Value > Time.time) continue;
				pendingDestroy.Remove(p);
				if (!p.Key.destroyed) DestroyNow(p.Key);
			}
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
		}

		// Enabled, not destroyed, on an active object: what Start, Update and LateUpdate reach.
		private static bool running(MonoBehaviour mb)
		{
			return mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy;
		}

		internal static IEnumerable<T> all<T>() where T : Component
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) if (c is T && !c.destroyed) yield return (T)c;
			}
		}

		// 2D triggers: overlapping enabled colliders, one side with a Rigidbody2D on itself or a parent.
		private static void triggers()
		{
			List<Collider2D> colliders = new List<Collider2D>();
			foreach (Collider2D c in all<Collider2D>()) if (c.enabled) colliders.Add(c);
			HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || (ra != null && ReferenceEquals(ra, rb))) continue;
					if (a.Overlaps(b)) now.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
				}
			}
			foreach (KeyValuePair<Collider2D, Collider2D> p in now)
			{
				string message = contacts.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
				trigger(p.Key, p.Value, message);
				trigger(p.Value, p.Key, message);
			}
			foreach (KeyValuePair<Collider2D, Collider2D> p in contacts)
			{
				if (now.Contains(p)) continue;
				trigger(p.Key, p.Value, "OnTriggerExit2D");
				trigger(p.Value, p.Key, "OnTriggerExit2D");
			}
			contacts = now;
		}

		private static void trigger(Collider2D self, Collider2D other, string message)
		{
			if (self.destroyed || other.destroyed || !self.gameObject.activeInHierarchy) return;
			foreach (Component c in self.gameObject.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed || !mb.awoken) continue;
				MethodInfo m = Messages.Pick(Messages.Methods(mb.GetType(), message), other, true);
				if (m == null) continue;
				object result = Messages.Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { other } : null);
				if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner };
			if (routine == null) { c.done = true; return c; }
			c.stack.Push(routine);
			routines.Add(c);
			advance(c);
			return c;
		}

		// Runs a coroutine to its next yield and notes what it waits for.
		private static void advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex)
				{
					Debug.LogException(ex);
					c.done = true;
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object y = e.Current;
				c.yieldFrame = frameCount;
				c.waitingOn = null;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) { c.kind = 1; c.resumeAt = Time.time + ((WaitForSeconds)y).seconds; }
				else if (y is WaitForEndOfFrame) c.kind = 3;
				else if (y is Coroutine) { c.kind = 4; c.waitingOn = (Coroutine)y; }
				else c.kind = 0;
				return;
			}
		}

		private static void runRoutines(bool endOfFrame)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				bool ready;
				switch (c.kind)
				{
					case 1: ready = Time.time >= c.resumeAt; break;
					case 3: ready = endOfFrame; break;
					case 4: ready = c.waitingOn.done; break;
					// Any other yield, WaitForFixedUpdate included, resumes on the next frame
					// after Update, as yield null does. Unity resumes WaitForFixedUpdate after the
					// physics step.
					default: ready = !endOfFrame && c.yieldFrame < frameCount; break;
				}
				if (ready) advance(c);
			}
			routines.RemoveAll(c => c.done);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Exists(i => i.owner == owner && (method == null || i.method == method));
		}

		private static void runInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.time > Time.time || !invokes.Contains(i)) continue;
				if (i.rate > 0f) i.time += i.rate;
				else invokes.Remove(i);
				Messages.Call(i.owner, i.method);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) destroyComponent(c);
				go.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				destroyComponent(comp);
				comp.gameObject.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		/// <summary>
		/// Only OnDestroy is called here. Unity first calls OnDisable on an enabled behaviour of an
		/// active object that it destroys.
		/// </summary>
		private static void destroyComponent(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken) callMagic(mb, "OnDestroy");
			c.destroyed = true;
			invokes.RemoveAll(i => i.owner == c);
		}

		// Instantiate: a deep copy of the hierarchy; serialized fields copied, references inside the copy remapped.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = copyTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component) copyFields((Component)p.Key, (Component)p.Value, map);
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			copy.transform.localScale = source.transform.localScale;
			Activate(copy);
			return map[original];
		}

		private static GameObject copyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeField = source.activeField;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.attachTo(copy);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = copyTree(child.gameObject, map);
				childCopy.transform.parentField = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		private static bool serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		private static void copyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Transform) return;
			Assembly engine = typeof(Engine).Assembly;
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool own = t.Assembly == engine;
					if (own ? (t == typeof(MonoBehaviour) || f.IsInitOnly) : !serialized(f)) continue;
					object value;
					if (cloneValue(f.GetValue(from), f.FieldType, map, own, out value)) f.SetValue(to, value);
				}
			}
		}

		private static bool cloneValue(object value, Type type, Dictionary<Object, Object> map, bool own, out object result)
		{
			result = value;
			if (value == null || value is string || type.IsPrimitive || type.IsEnum) return true;
			if (own && value is Material)
			{
				result = new Material(((Material)value).shader) { color = ((Material)value).color };
				return true;
			}
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			if (value is ValueType) return true;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object element;
					cloneValue(array.GetValue(i), type.GetElementType(), map, own, out element);
					copy.SetValue(element, i);
				}
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				Type elementType = type.GetGenericArguments()[0];
				foreach (object item in (IList)value)
				{
					object element;
					cloneValue(item, elementType, map, own, out element);
					copy.Add(element);
				}
				result = copy;
				return true;
			}
			if (own && value is IDictionary)
			{
				result = Activator.CreateInstance(value.GetType(), value);
				return true;
			}
			if (!value.GetType().IsSerializable || value is Delegate || value is IDictionary) return false;
			// Such an object is copied with its runtime type, and a null field stays null. Unity's
			// serializer copies it as the field's declared type and fills a null field with a new
			// instance.
			object instance = Activator.CreateInstance(value.GetType(), true);
			for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!serialized(f)) continue;
					object v;
					if (cloneValue(f.GetValue(value), f.FieldType, map, own, out v)) f.SetValue(instance, v);
				}
			}
			result = instance;
			return true;
		}
	}
}
