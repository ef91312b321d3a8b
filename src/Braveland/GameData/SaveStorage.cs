/*
 * Abstract named store of JSON values: subclasses implement Read and Write and may override the
 * setup and teardown hooks.
 */
using System;
using LitJson;

namespace Braveland.GameData
{
	public abstract class SaveStorage : IDisposable
	{
		public abstract JValue Read(string name);

		public abstract void Write(string name, JValue data);

		public virtual void Initialize()
		{}

		public virtual void Dispose()
		{}
	}
}
