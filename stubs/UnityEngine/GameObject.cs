// Stand-in for the engine's GameObject: a named, activatable node holding components, with a Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _active = true;
		internal bool _asset;
		internal bool _keep;
		private readonly Transform _transform;

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			Attach(_transform);
			Host._live.Add(this);
		}

		public Transform transform { get { return _transform; } }

		public int layer { get; set; }

		public bool activeInHierarchy { get { return _active && (_transform._parent is null || _transform._parent._gameObject.activeInHierarchy); } }

		/// <summary>Activation sends Awake to the components that have not had it.</summary>
		public void SetActive(bool value)
		{
			_active = value;
			if (value)
			{
				Host.Awaken(this);
			}
		}

		internal void Attach(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			if (c is MonoBehaviour b && Host.Messaged(this))
			{
				Host.Wake(b);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			Collect(found, false);
			return found.ToArray();
		}

		/// <summary>This object and its descendants in hierarchy order; inactive objects are skipped.</summary>
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			if (activeInHierarchy)
			{
				Collect(found, true);
			}
			return found.ToArray();
		}

		private void Collect<T>(List<T> found, bool deep)
		{
			foreach (Component c in _components)
			{
				if (c is T t)
				{
					found.Add(t);
				}
			}
			if (deep)
			{
				foreach (Transform child in _transform._children)
				{
					if (child._gameObject._active)
					{
						child._gameObject.Collect(found, true);
					}
				}
			}
		}

		/// <summary>Calls the named method (any accessibility, no parameter) on every MonoBehaviour of this object.</summary>
		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Host.Send(this, methodName, options);
		}
	}
}
