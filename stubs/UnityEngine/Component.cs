// Stand-in for the engine's Component, Behaviour and Transform (position and scale only; rotation is always identity).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }

		public Transform transform { get { return _gameObject.transform; } }

		/// <summary>The GameObject's name.</summary>
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

		/// <summary>Kept for the code's fields that hide it (Loader.camera).</summary>
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return _gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = _gameObject.GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return _gameObject.GetComponentsInChildren<T>();
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			_gameObject.SendMessage(methodName, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		/// <summary>A disabled behaviour gets no Start, Update or LateUpdate.</summary>
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
	}

	public class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _local;
		internal Vector3 _scale = Vector3.one;

		public Vector3 localPosition { get { return _local; } set { _local = value; } }

		public Vector3 localScale { get { return _scale; } set { _scale = value; } }

		public Vector3 lossyScale { get { return _parent is null ? _scale : Mul(_parent.lossyScale, _scale); } }

		public Vector3 position
		{
			get
			{
				if (_parent is null)
				{
					return _local;
				}
				return _parent.position + Mul(_parent.lossyScale, _local);
			}
			set
			{
				_local = _parent is null ? value : Div(value - _parent.position, _parent.lossyScale);
			}
		}

		/// <summary>Setting it keeps the world position and scale.</summary>
		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (ReferenceEquals(value, _parent))
				{
					return;
				}
				Vector3 p = position, s = lossyScale;
				if (!(_parent is null))
				{
					_parent._children.Remove(this);
				}
				_parent = value;
				if (!(value is null))
				{
					value._children.Add(this);
				}
				position = p;
				_scale = value is null ? s : Div(s, value.lossyScale);
				Host.Awaken(_gameObject);
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Vector3 p = position, s = lossyScale;
				return new Matrix4x4 { m00 = s.x, m11 = s.y, m22 = s.z, m03 = p.x, m13 = p.y, m23 = p.z, m33 = 1 };
			}
		}

		/// <summary>
		/// relativeTo is ignored and the offset is added straight to the world position. Unity
		/// turns a Space.Self offset by the transform's rotation only, not its scale, so with
		/// rotation always identity here, Self and World move the object the same way.
		/// </summary>
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
		{
			position = position + new Vector3(x, y, z);
		}

		private static Vector3 Mul(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		private static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}
}
