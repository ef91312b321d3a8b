/// <summary>
/// Adds its bonus to the attributes of the stack that picks the loot for the rest of the battle,
/// as a spell's bonus does.
/// </summary>
public class LootBonusEffect : LootEffect
{
	public CreatureAttributes bonus = new CreatureAttributes();

	public override void Apply(ActionBase action, CreatureStack target, int count, AnimationSequence animationSequence)
	{
		target.effects.Add(new Spell.SpellEffect() { bonus = bonus, type = CreatureStackEffectType.Temporary });
		target.RefreshIndication();
	}
}
