using Braveland.GameData;
using LitJson;
using UnityEngine;

/// <summary>
/// A map location, joined by roads to its links. Whether it is enabled is kept in the save, with the
/// scene's value as default.
/// </summary>
public class Node : MonoBehaviour
{
	public Node[] links = new Node[0];

	public PPButtonBase button;

	public PPSprite spot;

	[SerializeField]
	private bool _enabled = true;

	public WorldMap map
	{
		get { return WorldMap.current; }
	}

	public bool isEnabled
	{
		get { return Save.Current.WorldMap.data.Object("nodes").Object(name).Bool("enabled", _enabled); }
		set { Save.Current.WorldMap.SetEnabled(name, value); }
	}
}
