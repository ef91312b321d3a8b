using UnityEngine;

/// <summary>
/// The visible creature of a stack, a child of the stack's object; its data is read on prefabs
/// too. Its sprite plays the state it is in: idle, move or dead.
/// </summary>
public class Creature : MonoBehaviour, IAnimation
{
	public CreatureAttributes attributes = new CreatureAttributes();
	public CreatureAction defaultAction;
	public CreatureAction[] specialActions;
	public bool isShooter;
	public float moveSpeed;
	public PPSprite sprite;

	/// <summary>
	/// Animation event that starts the actual move; empty means no wait.
	/// </summary>
	public string moveStartEvent;

	bool _visible = true;

	public CreatureMetadata metadata
	{
		get { return GetComponent<CreatureMetadata>(); }
	}

	public CreatureStack stack { get; set; }

	public bool isVisible
	{
		get
		{
			return _visible;
		}
		set
		{
			_visible = value;
			sprite.opacity = value ? 1f : 0f;
		}
	}

	public void SetZ(float z)
	{
		Vector3 p = transform.position;
		p.z = z;
		transform.position = p;
	}

	/// <summary>
	/// Without animation clips the move animation fires its start event at once.
	/// </summary>
	public IAnimation SetMoving()
	{
		sprite.Play("move");
		return this;
	}

	public void SetIdle()
	{
		sprite.Play("idle");
	}

	public void SetDead()
	{
		sprite.Play("dead");
	}

	/// <summary>
	/// Mirrors the sprite to face left or right.
	/// </summary>
	public void Look(bool left)
	{
		Vector2 scale = sprite.scale;
		scale.x = left ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		sprite.scale = scale;
	}

	public void MakeInvisible(bool immediate)
	{
		isVisible = false;
	}

	void IAnimation.Retain()
	{
	}

	void IAnimation.Release()
	{
	}

	string IAnimation.currentEvent
	{
		get { return moveStartEvent; }
	}

	bool IAnimation.isFinished
	{
		get { return true; }
	}
}
