// Stand-in for the engine's player loop: the host's API (scenes, prefabs, frames, reset) and the message/coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives the engine stand-in. Register scenes (build order = registration order) and prefabs, then
	/// <c>Application.LoadLevel(0); Host.Frame();</c> builds scene 0 and sends Awake; each later Frame() sends Start to
	/// what is new, Update, steps coroutines, LateUpdate, resumes WaitForEndOfFrame, destroys what Destroy marked, and
	/// finishes a pending level load. Builders run with messages held back: they may AddComponent and set fields freely.
	/// Exceptions thrown by messages and coroutines are printed and kept in <see cref="errors"/>.
	/// </summary>
	public static class Host
	{
		internal static readonly List<GameObject> _live = new List<GameObject>();
		internal static readonly List<Object> _doomed = new List<Object>();
		internal static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
		internal static readonly Dictionary<string, Func<GameObject>> _prefabBuilders = new Dictionary<string, Func<GameObject>>();
		internal static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
		private static readonly List<Coroutine> _routines = new List<Coroutine>();
		private static readonly Dictionary<(Type, string, bool), MethodInfo> _methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static int _suppress;
		internal static int _frame;
		internal static double _time;
		internal static int _pending = -1;
		internal static int _loaded;

		/// <summary>Exceptions thrown by game code that the engine called (they are also printed).</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		/// <summary>Set by Application.Quit: the host ends its run.</summary>
		public static bool quitRequested { get; internal set; }

		/// <summary>Adds a scene to the build order; LoadLevel runs the builder.</summary>
		public static void RegisterScene(string name, Action build)
		{
			_scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		/// <summary>Makes Resources.Load(path) return the asset built (at first load) by Prefab(build).</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			_prefabBuilders[path] = build;
			_prefabs.Remove(path);
		}

		/// <summary>Runs the builder with messages held back and turns its tree into an asset: never messaged, never
		/// found, kept through loads; Instantiate gives live copies.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			GameObject root;
			_suppress++;
			try
			{
				root = build();
			}
			finally
			{
				_suppress--;
			}
			MarkAsset(root.transform);
			return root;
		}

		/// <summary>The live root objects in creation order.</summary>
		public static IEnumerable<GameObject> roots { get { return _live.FindAll(go => go.transform._parent is null); } }

		/// <summary>The children of an object, in order.</summary>
		public static IEnumerable<GameObject> Children(GameObject go) { return go.transform._children.ConvertAll(t => t._gameObject); }

		/// <summary>The data folder (Application.persistentDataPath); setting it makes PlayerPrefs reload from there.</summary>
		public static string dataPath
		{
			get { return Application.persistentDataPath; }
			set
			{
				Application._dataPath = value;
				PlayerPrefs._values = null;
			}
		}

		/// <summary>Screen.width and Screen.height (1024 x 768 after Reset).</summary>
		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		/// <summary>Seeds Random.Range.</summary>
		public static void Seed(int seed)
		{
			Random._rng = new System.Random(seed);
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Frame();
			}
		}

		/// <summary>Start for what is new, Update, coroutines, LateUpdate, WaitForEndOfFrame, pending destroys, pending load.</summary>
		public static void Frame()
		{
			_frame++;
			_time += Time.deltaTime;
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b._started && b._awoken && b._enabled && !b._destroyed && b._gameObject.activeInHierarchy)
				{
					b._started = true;
					Call(b, "Start");
				}
			}
			Tick("Update");
			foreach (Coroutine c in _routines.ToArray())
			{
				if (Alive(c) && !(c._wait is WaitForEndOfFrame) && (c._wait is Coroutine other ? other._done
					: _frame >= c._frame && (!(c._wait is WaitForSeconds) || _time >= c._until)))
				{
					Step(c);
				}
			}
			Tick("LateUpdate");
			foreach (Coroutine c in _routines.ToArray())
			{
				if (Alive(c) && c._wait is WaitForEndOfFrame)
				{
					Step(c);
				}
			}
			while (_doomed.Count > 0)
			{
				Object o = _doomed[0];
				_doomed.RemoveAt(0);
				DestroyNow(o);
			}
			if (_pending >= 0)
			{
				Load();
			}
			_routines.RemoveAll(c => c._done);
		}

		/// <summary>Destroys every live object (OnDestroy sent) and forgets scenes, prefabs, coroutines, time, pending load,
		/// screen size, Social.Active, errors and a quit request. The data folder and the Random seed stay.</summary>
		public static void Reset()
		{
			while (_live.Count > 0)
			{
				// What OnDestroy creates (a singleton brought back) goes too.
				foreach (GameObject go in roots)
				{
					DestroyNow(go);
				}
			}
			_doomed.Clear();
			_routines.Clear();
			_scenes.Clear();
			_prefabBuilders.Clear();
			_prefabs.Clear();
			_suppress = 0;
			_frame = 0;
			_time = 0;
			_pending = -1;
			_loaded = 0;
			SetScreen(1024, 768);
			Social.Active = null;
			errors.Clear();
			quitRequested = false;
		}

		private static void Load()
		{
			int index = _pending;
			_pending = -1;
			foreach (GameObject go in roots)
			{
				if (!go._keep)
				{
					DestroyNow(go);
				}
			}
			_loaded = index;
			_suppress++;
			try
			{
				_scenes[index].Value();
			}
			catch (Exception ex)
			{
				Error(ex);
			}
			finally
			{
				_suppress--;
			}
			foreach (GameObject go in _live.ToArray())
			{
				if (!go._destroyed && go.activeInHierarchy)
				{
					foreach (Component c in go._components.ToArray())
					{
						if (c is MonoBehaviour b)
						{
							Wake(b);
						}
					}
				}
			}
		}

		private static void MarkAsset(Transform t)
		{
			t._gameObject._asset = true;
			_live.Remove(t._gameObject);
			foreach (Transform child in t._children)
			{
				MarkAsset(child);
			}
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject go in _live)
			{
				foreach (Component c in go._components)
				{
					if (c is MonoBehaviour b)
					{
						all.Add(b);
					}
				}
			}
			return all;
		}

		private static void Tick(string message)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b._started && b._enabled && !b._destroyed && b._gameObject.activeInHierarchy)
				{
					Call(b, message);
				}
			}
		}

		internal static bool Messaged(GameObject go)
		{
			return _suppress == 0 && !go._asset && go.activeInHierarchy;
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (!b._awoken)
			{
				b._awoken = true;
				Call(b, "Awake");
			}
		}

		/// <summary>Sends Awake to the not yet awoken behaviours of an active object and its active descendants.</summary>
		internal static void Awaken(GameObject go)
		{
			if (!Messaged(go))
			{
				return;
			}
			foreach (Component c in go._components.ToArray())
			{
				if (c is MonoBehaviour b && !b._destroyed)
				{
					Wake(b);
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				Awaken(child._gameObject);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o._destroyed)
			{
				return;
			}
			if (o is GameObject go)
			{
				Transform parent = go.transform._parent;
				Kill(go);
				if (!(parent is null))
				{
					parent._children.Remove(go.transform);
				}
			}
			else if (o is Component c)
			{
				if (!(c is Transform))
				{
					c._gameObject._components.Remove(c);
					Bury(c);
				}
			}
			else
			{
				o._destroyed = true;
			}
			foreach (Coroutine r in _routines)
			{
				if (r._owner._destroyed)
				{
					r._done = true;
				}
			}
		}

		private static void Kill(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				Bury(c);
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				Kill(child._gameObject);
			}
			go._destroyed = true;
			_live.Remove(go);
		}

		private static void Bury(Component c)
		{
			if (c is MonoBehaviour b && b._awoken)
			{
				Call(b, "OnDestroy");
			}
			c._destroyed = true;
		}

		/// <summary>The method of that name declared on the type or its bases (most derived first), any accessibility,
		/// with no parameter (or one, if allowed).</summary>
		internal static MethodInfo Method(Type type, string name, bool oneArgument)
		{
			MethodInfo found;
			if (_methods.TryGetValue((type, name, oneArgument), out found))
			{
				return found;
			}
			for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= (oneArgument ? 1 : 0))
					{
						found = m;
						break;
					}
				}
			}
			return _methods[(type, name, oneArgument)] = found;
		}

		private static bool Call(MonoBehaviour b, string message)
		{
			MethodInfo m = Method(b.GetType(), message, false);
			if (m != null)
			{
				Invoke(b, m, null);
			}
			return m != null;
		}

		/// <summary>Calls the method; an IEnumerator result runs as a coroutine.</summary>
		private static void Invoke(MonoBehaviour b, MethodInfo m, object argument)
		{
			try
			{
				object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { argument });
				if (result is IEnumerator routine)
				{
					Run(b, routine, null);
				}
			}
			catch (Exception ex)
			{
				Error(ex is TargetInvocationException ? ex.InnerException : ex);
			}
		}

		internal static void Send(GameObject go, string name, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray())
			{
				MethodInfo m = c is MonoBehaviour b ? Method(b.GetType(), name, false) : null;
				if (m != null)
				{
					received = true;
					Invoke((MonoBehaviour)c, m, null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null)
			{
				throw new ArgumentNullException("routine");
			}
			if (owner._gameObject._asset || !owner._gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { _owner = owner, _name = name };
			c._stack.Push(routine);
			_routines.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in _routines)
			{
				if (ReferenceEquals(c._owner, owner) && (name == null || c._name == name))
				{
					c._done = true;
				}
			}
		}

		/// <summary>A coroutine dies with its owner or when the owner's object is inactive.</summary>
		private static bool Alive(Coroutine c)
		{
			if (!c._done && (c._owner._destroyed || !c._owner._gameObject.activeInHierarchy))
			{
				c._done = true;
			}
			return !c._done;
		}

		/// <summary>Runs the routine to its next yield; a yielded IEnumerator runs as a sub-routine.</summary>
		private static void Step(Coroutine c)
		{
			while (!c._done)
			{
				if (c._stack.Count == 0)
				{
					c._done = true;
					return;
				}
				IEnumerator e = c._stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Error(ex);
					c._done = true;
					return;
				}
				if (!more)
				{
					c._stack.Pop();
					continue;
				}
				if (e.Current is IEnumerator sub)
				{
					c._stack.Push(sub);
					continue;
				}
				c._wait = e.Current;
				c._frame = _frame + 1;
				if (c._wait is WaitForSeconds w)
				{
					c._until = _time + w._seconds - 1e-6;
				}
				return;
			}
		}

		private static void Error(Exception ex)
		{
			errors.Add(ex);
			Console.Out.WriteLine("Exception: " + ex);
		}
	}
}
