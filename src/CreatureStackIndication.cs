/*
 * Drives the badge shown beside a creature stack in battle. The count text and health bar are
 * filled from a stack, the background is mirrored to either side of this object with a red or blue
 * animation, and an arrow effect sprite is chosen from an effect indication. The methods are
 * independent of one another. SetEffect caches the last indication so that a repeated value does
 * not replay the effect sprite.
 */
using UnityEngine;

public class CreatureStackIndication : MonoBehaviour {

    public PPTextMesh creatureCountText;
    public PPOpacityController creatureCountOpacity;
    public PPOpacityController bossOpacity;
    public PPSprite background;
    public PPSprite effect;
    public CreatureHealthBar healthBar;
    public CreatureDamageIndicator damageIndicator;
    public PPTextLabel order;
    public PPOpacityController helpVisual;
    public PPButtonBase helpButton;

    private CreatureStackEffectIndication _effectIndication;

    public void SetCreatureInfo(CreatureStack stack) {
		creatureCountText.textMesh.text = stack.count.ToString();
        // The cast keeps the division in floating point, so the bar gets a fraction: for example,
        // 30 hit points out of a maxHitPoints of 40 gives 0.75.
        healthBar.value = (float) stack.hitPoints / stack.GetEffectiveAttributes().maxHitPoints;
	}

    public void SetRightSide(bool rightSide) {
		Transform t = background.transform;
		Vector3 p = t.position, p_me = transform.position;
        // The background keeps its horizontal distance d from this object, and only its side
        // changes: with this object at x=100 and the background at 130, d=30 gives x=70 for the
        // right side and 130 for the left.
        float d = Mathf.Abs(p.x - p_me.x);
        p.x = rightSide ? p_me.x - d : p_me.x + d;
        t.position = p;
        background.Play(rightSide ? "fight_units_red" : "fight_units_blue");
    }

    public void SetEffect(CreatureStackEffectIndication indication) {
        if (_effectIndication == indication)
            return;

        _effectIndication = indication;
        switch (indication) {
            case CreatureStackEffectIndication.Positive:
                effect.Play("arrow_green");
                break;

            case CreatureStackEffectIndication.Negative:
                effect.Play("arrow_red");
                break;

            case CreatureStackEffectIndication.Both:
                effect.Play("arrow_double");
                break;

            // Any other indication plays an empty animation name.
            default:
                effect.Play(string.Empty);
                break;
        }
    }
}
