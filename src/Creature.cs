using System;
using UnityEngine;

/// <summary>
/// The visible creature of a stack, a child of the stack's object; its data is read on prefabs
/// too.
/// </summary>
public class Creature : MonoBehaviour
{
	public CreatureAttributes attributes = new CreatureAttributes();
	public CreatureAction defaultAction;
	public CreatureAction[] specialActions;
	public bool isShooter;
	public float moveSpeed;

	/// <summary>
	/// Animation event that starts the actual move; empty means no wait.
	/// </summary>
	public string moveStartEvent;

	public CreatureMetadata metadata
	{
		get { return GetComponent<CreatureMetadata>(); }
	}

	public CreatureStack stack { get; set; }

	public bool isVisible
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	public void SetZ(float z)
	{
		Vector3 p = transform.position;
		p.z = z;
		transform.position = p;
	}

	public IAnimation SetMoving()
	{
		throw new NotImplementedException();
	}

	public void SetIdle()
	{
		throw new NotImplementedException();
	}

	public void Look(bool left)
	{
		throw new NotImplementedException();
	}

	public void MakeInvisible(bool immediate)
	{
		throw new NotImplementedException();
	}
}
