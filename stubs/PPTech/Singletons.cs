// Stand-in for the toolkit's singletons. A destroyed instance reads as null, so current then finds or
// makes a new one.
using UnityEngine;

/// <summary>A plain object made on first use.</summary>
public class GlobalSingleton<T> where T : class, new()
{
	private static T _current;

	public static T current
	{
		get { return _current ?? (_current = new T()); }
	}
}

/// <summary>A component made on demand on a new object kept across scene loads; DoAwake runs first.</summary>
public class GlobalSingletonBehaviour<T> : MonoBehaviour where T : GlobalSingletonBehaviour<T>
{
	private static T _current;

	public static T current
	{
		get
		{
			if (_current == null)
			{
				new GameObject(typeof(T).Name).AddComponent<T>().Register();
			}
			return _current;
		}
	}

	protected virtual void Awake()
	{
		Register();
	}

	/// <summary>Runs once, from Awake or from current; only the first live instance registers.</summary>
	private void Register()
	{
		if (_current != null)
		{
			return;
		}
		_current = (T)this;
		DontDestroyOnLoad(gameObject);
		DoAwake();
	}

	protected virtual void OnDestroy()
	{
		if (ReferenceEquals(_current, this))
		{
			_current = null;
			DoDestroy();
		}
	}

	protected virtual void DoAwake()
	{
	}

	protected virtual void DoDestroy()
	{
	}
}

/// <summary>One per scene: the scene's object registers itself in Awake (or is found on first use).</summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
	private static T _current;

	public static T current
	{
		get
		{
			if (_current == null)
			{
				_current = FindObjectOfType(typeof(T)) as T;
			}
			return _current;
		}
	}

	protected virtual void Awake()
	{
		_current = (T)this;
	}
}

namespace PPTech
{
	/// <summary>One per scene, found or made in the current scene on first use.</summary>
	public class AutoSingletonBehaviour<T> : MonoBehaviour where T : AutoSingletonBehaviour<T>
	{
		private static T _current;

		public static T current
		{
			get
			{
				if (_current == null)
				{
					_current = FindObjectOfType(typeof(T)) as T;
				}
				if (_current == null)
				{
					_current = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return _current;
			}
		}
	}
}
