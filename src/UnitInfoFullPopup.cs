/*
 * Extends the short unit popup with computed stats, effect icons and tooltips. OnConfigure copies
 * the creature's base attributes, applies the parent CreatureStack's effects to them, runs damage
 * and defence through the same modifiers for both copies, and colours each shown value by
 * comparing the two results. ConfigureEffects places up to three tappable effect icons. OnOpen
 * starts CheckTooltips, which each frame closes the open tooltip on a new touch and opens one for
 * a fired attribute button; OnClose stops it and closes the tooltip, and ShowTooltip keeps at most
 * one open.
 */
using PPTech;
using UnityEngine;
using System.Collections;

/// <summary>
/// Detailed information about a unit
/// </summary>
public class UnitInfoFullPopup : UnitInfoShortPopup
{
	[SerializeField]
	private Color _debuffColor;

	[SerializeField]
	private Color _buffColor;

	[SerializeField]
	private Color _mixedColor;

	[SerializeField]
	private PPTextMesh _damageText;

	[SerializeField]
	private PPTextMesh _hpText;

	[SerializeField]
	private PPTextMesh _physDefText;

	[SerializeField]
	private PPTextMesh _magDefText;

	[SerializeField]
	private PPTextMesh _speedText;

	[SerializeField]
	private PPTextMesh _initiativeText;

	[SerializeField]
	private PPButtonBase[] _attributeButtons;

	[SerializeField]
	private Tooltip _tooltipPrototype;

	[SerializeField]
	private Transform _effectsContainer;

	[SerializeField]
	private float _effectsSpacing;

	[SerializeField]
	private PPTextMesh _effectsTitle;

	[SerializeField]
	private UnitInfoFullPopupEffect _effectsPrototype;

	private Tooltip _tooltip;

	protected override void OnConfigure()
	{
		// With no creature neither the base configuration nor any stats are set.
		if(creature == null)
		{
			return;
		}

		base.OnConfigure();

		// mechanicsAttrs gets only Mechanics effects and allAttrs all effects; comparing them
		// colours each stat as buff, debuff or mixed.
		CreatureAttributes mechanicsAttrs = new CreatureAttributes();
		mechanicsAttrs.Assign(this.creature.creature.attributes);
		
		CreatureAttributes allAttrs = new CreatureAttributes();
		allAttrs.Assign(mechanicsAttrs);

		CreatureStack stack = null;

		// The stack is looked for on the creature's parent; without one, no effects change the
		// stats and no icons appear.
		Transform t = creature.transform.parent;
		if(t)
		{
			if((stack = t.GetComponent<CreatureStack>()) != null)
			{
				{
					stack.ApplyEffectsToAttributes(mechanicsAttrs, CreatureStackEffectType.Mechanics);
					stack.ApplyEffectsToAttributes(allAttrs, CreatureStackEffectType.All);
				}

				ConfigureEffects(stack);
			}
		}

		// Without a default action the damage starts from a default ActionDamage.
		ActionDamage mechanicsDamage = new ActionDamage();
 		CreatureAction action = creature.creature.defaultAction;
		if(action)
		{
			mechanicsDamage = creature.creature.defaultAction.GetDamageDisplayInfo();
		}
		ActionDamage allDamage = mechanicsDamage;

		ModifyDamage(ref mechanicsDamage, mechanicsAttrs, stack, action, CreatureStackEffectType.Mechanics);
		ModifyDamage(ref allDamage, allAttrs, stack, action, CreatureStackEffectType.All);

		ModifyDefense(mechanicsAttrs);
		ModifyDefense(allAttrs);

		// Colour changes only when the ranges differ; e.g. 4-6 against all-effects 5-6 is a buff,
		// while 4-6 against 5-5 is mixed.
		if(mechanicsDamage.minValue != allDamage.minValue || mechanicsDamage.maxValue != allDamage.maxValue)
		{
			// Buff
			if(allDamage.minValue >= mechanicsDamage.minValue && allDamage.maxValue >= mechanicsDamage.maxValue)
			{
				_damageText.color = _buffColor;
			}
			// debuff
			else if(allDamage.minValue <= mechanicsDamage.minValue && allDamage.maxValue <= mechanicsDamage.maxValue)
			{
				_damageText.color = _debuffColor;
			}
			// mixed
			else
			{
				_damageText.color = _mixedColor;
			}
		}

		// Zero is shown whenever the Mechanics-only maximum is zero or less, whatever the
		// all-effects range.
		if(mechanicsDamage.maxValue <= 0)
		{
			_damageText.text = "0";
		}
		else if(allDamage.maxValue == allDamage.minValue)
		{
			_damageText.text = allDamage.maxValue.ToString();
		}
		else
		{
			_damageText.text = allDamage.minValue.ToString() + "-" + allDamage.maxValue.ToString();
		}

		// SetAttribute compares the Mechanics-only and all-effects values; equal values leave the
		// label colour untouched.
		SetAttribute(_hpText, mechanicsAttrs.maxHitPoints, allAttrs.maxHitPoints, allAttrs.maxHitPoints.ToString());
		SetAttribute(_physDefText, mechanicsAttrs.physicalDefense, allAttrs.physicalDefense, allAttrs.physicalDefense.ToString() + "%");
		SetAttribute(_magDefText, mechanicsAttrs.magicalDefense, allAttrs.magicalDefense, allAttrs.magicalDefense.ToString() + "%");
		SetAttribute(_speedText, mechanicsAttrs.speed, allAttrs.speed, allAttrs.speed.ToString());
		SetAttribute(_initiativeText, mechanicsAttrs.initiative, allAttrs.initiative, allAttrs.initiative.ToString());
	}

	private void ConfigureEffects(CreatureStack stack)
	{
		if(!stack.hasEffects)
		{
			return;
		}

		// Count of effects with description
		int effectsCount = 0;
		// First pass only counts describable effects, to size the row before placing icons.
		for(int i = stack.effects.Count - 1; i >= 0; i--)
		{
			if(stack.effects[i].hasDescription)
			{
				effectsCount++;
			}
		}

		// At most three effect icons are shown, centred by shifting the first icon left; three
		// icons start at -1 spacing.
		effectsCount = Mathf.Min(effectsCount, 3);
		if(effectsCount == 0)
		{
			return;
		}

		_effectsTitle.opacity = 1f;

		Vector3 position = Vector3.zero;
		position.x -= 0.5f * _effectsSpacing * (effectsCount - 1);

		// Walks from the end of the list, so the last describable effects get the icons;
		// effectsCount counts down and stops after the capped number.
		for(int i = stack.effects.Count - 1; i >= 0; i--)
		{
			if(!stack.effects[i].hasDescription)
			{
				continue;
			}
			
			CreatureStackEffectDescription description = stack.effects[i].GetDescription();

			UnitInfoFullPopupEffect effect = GameObject.Instantiate(_effectsPrototype);
			effect.transform.parent = _effectsContainer;
			effect.transform.localPosition = position;
			position.x += _effectsSpacing;
			
			effect.description = description;
			// Icons fade together with the popup.
			effect.opacityController.opacityController = this.opacityController;
			effect.icon.spriteBundle = description.iconBundle;
			effect.icon.startSprite = description.iconSprite;
			if(description.iconScale != 0)
			{
				effect.icon.startScale = new Vector2(description.iconScale, description.iconScale);
			}
			
			effect.button.Tap = OnButtonEffect;

			effectsCount--;
			if(effectsCount == 0)
			{
				break;
			}
		}
	}

	private void OnButtonEffect(PPButtonBase button)
	{
		// The button's ComponentReference is cast to UnitInfoFullPopupEffect; the cast throws if
		// it refers to anything else.
		UnitInfoFullPopupEffect effect = (UnitInfoFullPopupEffect)button.ComponentReference;

		if(isReady)
		{
			// The message is built once and cached on the effect; with both parts it reads "title.
			// text".
			if(effect.message == null)
			{
				CreatureStackEffectDescription description = effect.description;
				
				if(string.IsNullOrEmpty(description.title))
				{
					effect.message = description.text ?? string.Empty;
				}
				else if(string.IsNullOrEmpty(description.text))
				{
					effect.message = description.title ?? string.Empty;
				}
				else
				{
					effect.message = string.Format("{0}. {1}", description.title, description.text);
				}
			}

			if(!string.IsNullOrEmpty(effect.message))
			{
				// The tooltip appears 20 units above the icon and 3 units nearer on z.
				Vector3 position = effect.transform.position;
				position.z -= 3f;
				position.y += 20f;

				ShowTooltip(position, effect.message);
			}
		}
	}

	private void ModifyDefense(CreatureAttributes attrs)
	{
		// For example physicalDefense 40 with factor 0.75 gives 30; negative results are clamped
		// to 0.
		if(attrs.defenseFactor != 1d)
		{
			attrs.physicalDefense = Mathf.Max(0, Mathf.FloorToInt(attrs.physicalDefense * attrs.defenseFactor));
			attrs.magicalDefense = Mathf.Max(0, Mathf.FloorToInt(attrs.magicalDefense * attrs.defenseFactor));
		}
	}

	/// <summary>
	/// Three stages in order: effects adjust a damage input and its factor, the combined
	/// attrs.damageFactor scales both ends with flooring, then effects adjust the final values;
	/// e.g. 5-8 with factor 1.5 becomes 7-12 before the last stage.
	/// </summary>
	private void ModifyDamage(ref ActionDamage dam, CreatureAttributes attrs, CreatureStack stack, ActionBase action, CreatureStackEffectType effectTypes)
	{
		// Modify stack value
		if(stack && action && stack.effects != null)
		{		
			DamageInput input = dam.CreateDamageInput(1f);
			
			for(int i = 0; i < stack.effects.Count; i++)
			{
				if((stack.effects[i].type & effectTypes) != 0)
				{
					stack.effects[i].AffectDealtDamage(action, null, ref input);
				}
			}

			dam.minValue = input.minValue;
			dam.maxValue = input.maxValue;
			
			// A factor of 1 on attrs is replaced and any other is multiplied, so the two factors
			// combine by product.
			if(input.damageFactor != 1)
			{
				if(attrs.damageFactor == 1)
				{
					attrs.damageFactor = input.damageFactor;
				}
				else
				{
					attrs.damageFactor *= input.damageFactor;
				}
			}
		}
		
		// Modify by attributes
		if(attrs.damageFactor != 1d)
		{
			dam.minValue = Mathf.FloorToInt(attrs.damageFactor * dam.minValue);
			dam.maxValue = Mathf.FloorToInt(attrs.damageFactor * dam.maxValue);
		}
		
		// Modify value
		if(stack && action && stack.effects != null)
		{				
			for(int i = 0; i < stack.effects.Count; i++)
			{
				if((stack.effects[i].type & effectTypes) != 0)
				{
					stack.effects[i].AffectDealtDamageValue(action, null, false, ref dam.minValue);
					stack.effects[i].AffectDealtDamageValue(action, null, false, ref dam.maxValue);
				}
			}
		}
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		StartCoroutine("CheckTooltips");
	}

	protected override void OnClose()
	{
		// Stopped first so the coroutine can't open a new tooltip while closing.
		StopCoroutine("CheckTooltips");
		if(_tooltip)
		{
			_tooltip.Close();
			_tooltip = null;
		}

		base.OnClose();
	}

	private void SetAttribute(PPTextMesh label, int oldValue, int curValue, string text)
	{
		if(curValue > oldValue)
		{
			label.color = _buffColor;
		}
		else if(curValue < oldValue)
		{
			label.color = _debuffColor;
		}

		label.text = text;
	}

	private System.Collections.IEnumerator CheckTooltips()
	{
		for(;;)
		{
			if(_tooltip)
			{
				// Any touch that begins closes the tooltip; an attribute button fired in the same
				// frame can open a new one below.
				var touches = touchLayer.Touches;
				for(int i = 0; i < touches.Count; i++)
				{
					if(touches[i].State == PPTouchState.Began)
					{
						_tooltip.Close();
						_tooltip = null;
						break;
					}
				}
			}

			for(int i = 0; i < _attributeButtons.Length; i++)
			{
				var button = _attributeButtons[i];
				// Only the first fired button per frame is handled, and its Tag is used as the
				// localisation key.
				if(button.fireAction)
				{
					Vector3 position = button.transform.position;
					position.z -= 3f;
					position.y += 20f;

					ShowTooltip(position, PPTech.Localization.GetMessage(button.Tag));

					break;
				}
			}

			yield return null;
		}
	}

	private void ShowTooltip(Vector3 position, string text)
	{
		// The old tooltip fades out on its own while _tooltip moves to the new one.
		if(_tooltip)
		{
			_tooltip.Close();
		}

		_tooltip = Instantiate(_tooltipPrototype, position, Quaternion.identity);
		_tooltip.text = text;
		// Text is set before activation because Tooltip.Configure reads it from Start.
		_tooltip.gameObject.SetActive(true);
	}
}
