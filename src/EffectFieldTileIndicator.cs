/*
 * Sets a tile indicator's two sprites: an up or down arrow, and an icon for the attribute type.
 * Any unlisted type plays an empty animation name on the icon.
 */
using UnityEngine;
using PPTech;

public class EffectFieldTileIndicator : FieldTileIndicator {

    [SerializeField] protected PPSprite _arrowSprite;
    [SerializeField] protected PPSprite _iconSprite;

    public void Configure(bool up, EffectFieldTileIndicatorType type) {
        _arrowSprite.Play(up ? "arrow_up" : "arrow_down");
        switch (type) {

            case EffectFieldTileIndicatorType.Damage:
                _iconSprite.Play("attr_damage");
                break;

            case EffectFieldTileIndicatorType.Defense:
                _iconSprite.Play("attr_defense");
                break;

            case EffectFieldTileIndicatorType.Initiative:
                _iconSprite.Play("attr_initiative");
                break;

            case EffectFieldTileIndicatorType.Speed:
                _iconSprite.Play("attr_speed");
                break;

            default:
                _iconSprite.Play(string.Empty);
                break;
        }
    }

}
