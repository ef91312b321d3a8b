using UnityEngine;

/// <summary>
/// Describes a creature kind on its prefab; prefabs are registered as resources under the
/// product's path, e.g. "Book 1/Creatures/Peasant".
/// </summary>
public class CreatureMetadata : MonoBehaviour
{
	public string className;
	public string title;
	public string description;
	public string special = string.Empty;
	public PPSpriteBundle iconSpriteBundle;
	public string iconSprite;
	public int level;
	public int leadership;
	public int maxCreatures;
	public float coolness;

	public Creature creature
	{
		get { return GetComponent<Creature>(); }
	}

	/// <summary>
	/// The prefab's metadata for a class name, or null when no such prefab exists.
	/// </summary>
	public static CreatureMetadata Find(string className)
	{
		GameObject prefab = Resources.Load(Braveland.GameData.ProductsManager.CurrentProduct.Path + "Creatures/" + className) as GameObject;
		return prefab ? prefab.GetComponent<CreatureMetadata>() : null;
	}
}
