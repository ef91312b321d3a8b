// Stand-in for the engine's Object: identity, "null" once destroyed, Instantiate (deep copy of the tree), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661, SYSLIB0050
	public class Object
	{
		private static int _nextId;
		private int _id = ++_nextId;
		private string _name = "";
		internal bool _destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public int GetInstanceID()
		{
			return _id;
		}

		private static bool IsNull(Object o)
		{
			return o is null || o._destroyed;
		}

		/// <summary>False for null and for destroyed objects.</summary>
		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, default(Vector3));
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, false, default(Vector3));
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, true, position);
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj) && !Host._doomed.Contains(obj))
			{
				Host._doomed.Add(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			Host.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!(go is null))
			{
				go._keep = true;
			}
		}

		/// <summary>The first live active object of this type or a subclass, or null.</summary>
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host._live)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go._components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}

		private static Object Clone(Object original, bool place, Vector3 position)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject root = original as GameObject ?? (original as Component)?.gameObject;
			if (root is null)
			{
				// A shallow copy: arrays, lists and other reference fields stay shared with the
				// original, while Unity gives the copy its own serialized data.
				Object copy = (Object)original.MemberwiseClone();
				copy._id = ++_nextId;
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone;
			Host._suppress++;
			try
			{
				clone = CloneTree(root, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Behaviour b)
					{
						((Behaviour)pair.Value)._enabled = b._enabled;
					}
					if (pair.Key is Component c && !(c is Transform))
					{
						CopyFields(c, pair.Value, map, 0);
					}
				}
			}
			finally
			{
				Host._suppress--;
			}
			clone.name = root.name + "(Clone)";
			// The rotation argument is ignored, unlike Unity, which gives the clone that rotation.
			clone.transform.position = place ? position : root.transform.position;
			Host.Awaken(clone);
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go._active = source._active;
			go.layer = source.layer;
			Transform t = go.transform;
			t._local = source.transform._local;
			t._scale = source.transform._scale;
			if (!(parent is null))
			{
				t._parent = parent;
				parent._children.Add(t);
			}
			map[source] = go;
			map[source.transform] = t;
			foreach (Component c in source._components)
			{
				if (!(c is Transform))
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					go.Attach(copy);
					map[c] = copy;
				}
			}
			foreach (Transform child in source.transform._children)
			{
				CloneTree(child._gameObject, t, map);
			}
			return go;
		}

		/// <summary>Copies serialized fields: public ones without [NonSerialized] and [SerializeField] ones (all fields
		/// of the stand-ins' own types), remapping references into the cloned tree.</summary>
		private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool own = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || own || f.IsDefined(typeof(SerializeField), false)) && Serial(f.FieldType))
					{
						f.SetValue(target, Copy(f.GetValue(source), f.FieldType, map, depth));
					}
				}
			}
		}

		private static bool Serial(Type t)
		{
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serial(t.GetElementType());
			}
			if (t.IsGenericType)
			{
				return t.GetGenericTypeDefinition() == typeof(List<>) && Serial(t.GetGenericArguments()[0]);
			}
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && t.Namespace == "UnityEngine"
				|| (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		private static object Copy(object value, Type t, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a plain serializable class stays null in the clone here, while
			// Unity's serializer gives the clone a new instance.
			if (value == null || t.IsValueType || t == typeof(string))
			{
				return value;
			}
			if (value is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				Array a = (Array)value, n = Array.CreateInstance(e, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					n.SetValue(Copy(a.GetValue(i), e, map, depth), i);
				}
				return n;
			}
			if (value is IList list)
			{
				Type e = t.GetGenericArguments()[0];
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object x in list)
				{
					n.Add(Copy(x, e, map, depth));
				}
				return n;
			}
			if (depth > 7)
			{
				return null;
			}
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(value, copy, map, depth + 1);
			return copy;
		}
	}
}
