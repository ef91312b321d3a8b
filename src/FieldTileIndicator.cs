/*
 * Marks an indicator as released so FieldTile can reuse its slot, and destroys its GameObject on
 * Finish.
 */
using UnityEngine;

public class FieldTileIndicator : MonoBehaviour
{
	public bool isReleased { get; private set; }

	public PPTextLabel value;

	public void ReleaseAnimation()
	{
		isReleased = true;
	}

	public void Finish()
	{
		Destroy(gameObject);
	}
}
