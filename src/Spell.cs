using UnityEngine;

/// <summary>
/// A spell prefab, copied per battle under the player; prefabs are registered as resources under
/// the product's path, e.g. "Book 1/Spells/FireArrow". className is authored, so it stays the
/// same on copies.
/// </summary>
public class Spell : ActionBase
{
	public string className;
	public int rageCost;

	public static Spell Find(string className)
	{
		GameObject prefab = Resources.Load(Braveland.GameData.ProductsManager.CurrentProduct.Path + "Spells/" + className) as GameObject;
		return prefab ? prefab.GetComponent<Spell>() : null;
	}

	public void SetPlayer(BattlePlayer player)
	{
		this.player = player;
	}

	/// <summary>
	/// Called once per battle, after SetPlayer.
	/// </summary>
	public virtual void Initialize()
	{
	}
}
