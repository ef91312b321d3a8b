// Stand-in for the engine's MonoBehaviour and coroutine types; the scheduling itself lives in Host.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Receives Awake, Start, Update, LateUpdate and OnDestroy by name, whatever their accessibility.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _started;

		/// <summary>Runs the routine up to its first yield before returning.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Host.Run(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		/// <summary>Finds the method by name on the runtime type, then its bases, private ones included.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Host.Method(GetType(), methodName, true);
			IEnumerator routine = m == null ? null : m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Host.Run(this, routine, methodName);
		}

		/// <summary>Stops the routines this behaviour started under that name.</summary>
		public void StopCoroutine(string methodName)
		{
			Host.Stop(this, methodName);
		}
	}

	public class YieldInstruction
	{
	}

	/// <summary>Yielding it waits until the routine has finished.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal string _name;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _wait;
		internal int _frame;
		internal double _until;
		internal bool _done;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>Always done; yielding it waits one frame.</summary>
	public class AsyncOperation : YieldInstruction
	{
	}
}
