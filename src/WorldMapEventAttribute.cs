using System;
using UnityEngine;

/// <summary>
/// Marks a string field that names a coroutine of the map's script taking an event of the given type.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class WorldMapEventAttribute : PropertyAttribute
{
	public WorldMapEventAttribute(Type eventType)
	{}
}
