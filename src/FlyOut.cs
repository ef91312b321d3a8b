using UnityEngine;

/// <summary>
/// A rising number over a tile; it moves only while enabled, which FieldTile uses to space
/// flyouts out.
/// </summary>
public class FlyOut : MonoBehaviour
{
	public PPOpacityController opacityController;
	public PPTextMesh text;
	public float speed;

	/// <summary>
	/// The flyout is gone once it has risen this far.
	/// </summary>
	public float distance;

	public float travelled { get; private set; }

	void Update()
	{
		float step = speed * Time.deltaTime;
		Vector3 p = transform.position;
		p.y += step;
		transform.position = p;
		travelled += step;
		if (travelled >= distance)
		{
			Destroy(gameObject);
		}
	}
}
