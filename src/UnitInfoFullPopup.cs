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
		if(creature == null)
		{
			return;
		}

		base.OnConfigure();

		// attrs gets only Mechanics effects and attrs2 all effects; comparing them colours each
		// stat as buff, debuff or mixed.
		CreatureAttributes attrs = new CreatureAttributes();
		attrs.Assign(this.creature.creature.attributes);
		
		CreatureAttributes attrs2 = new CreatureAttributes();
		attrs2.Assign(attrs);

		CreatureStack stack = null;

		Transform t = creature.transform.parent;
		if(t)
		{
			if((stack = t.GetComponent<CreatureStack>()) != null)
			{
				{
					stack.ApplyEffectsToAttributes(attrs, CreatureStackEffectType.Mechanics);
					stack.ApplyEffectsToAttributes(attrs2, CreatureStackEffectType.All);
				}

				ConfigureEffects(stack);
			}
		}

		ActionDamage dam = new ActionDamage();
 		CreatureAction action = creature.creature.defaultAction;
		if(action)
		{
			dam = creature.creature.defaultAction.GetDamageDisplayInfo();
		}
		// ActionDamage is assigned before both ModifyDamage calls so the two results can be
		// compared.
		ActionDamage dam2 = dam;

		ModifyDamage(ref dam, attrs, stack, action, CreatureStackEffectType.Mechanics);
		ModifyDamage(ref dam2, attrs2, stack, action, CreatureStackEffectType.All);

		ModifyDefense(attrs);
		ModifyDefense(attrs2);

		if(dam.minValue != dam2.minValue || dam.maxValue != dam2.maxValue)
		{
			// Buff
			if(dam2.minValue >= dam.minValue && dam2.maxValue >= dam.maxValue)
			{
				_damageText.color = _buffColor;
			}
			// debuff
			else if(dam2.minValue <= dam.minValue && dam2.maxValue <= dam.maxValue)
			{
				_damageText.color = _debuffColor;
			}
			// mixed
			else
			{
				_damageText.color = _mixedColor;
			}
		}

		// The zero test uses the Mechanics-only value while the shown numbers come from the
		// all-effects value.
		if(dam.maxValue <= 0)
		{
			_damageText.text = "0";
		}
		else if(dam2.maxValue == dam2.minValue)
		{
			_damageText.text = dam2.maxValue.ToString();
		}
		else
		{
			_damageText.text = dam2.minValue.ToString() + "-" + dam2.maxValue.ToString();
		}

		SetAttribute(_hpText, attrs.maxHitPoints, attrs2.maxHitPoints, attrs2.maxHitPoints.ToString());
		SetAttribute(_physDefText, attrs.physicalDefense, attrs2.physicalDefense, attrs2.physicalDefense.ToString() + "%");
		SetAttribute(_magDefText, attrs.magicalDefense, attrs2.magicalDefense, attrs2.magicalDefense.ToString() + "%");
		SetAttribute(_speedText, attrs.speed, attrs2.speed, attrs2.speed.ToString());
		SetAttribute(_initiativeText, attrs.initiative, attrs2.initiative, attrs2.initiative.ToString());
	}

	private void ConfigureEffects(CreatureStack stack)
	{
		if(!stack.hasEffects)
		{
			return;
		}

		// Count of effects with description
		int effectsCount = 0;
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

		// Walks effects from the end, so the newest three with descriptions are shown.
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
			// Icons follow the popup's opacity so they fade with it.
			effect.opacityController.opacityController = this.opacityController;
			effect.icon.spriteBundle = description.iconBundle;
			effect.icon.startSprite = description.iconSprite;
			if(description.iconScale != 0)
			{
				effect.icon.startScale = new Vector2(description.iconScale, description.iconScale);;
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
		UnitInfoFullPopupEffect effect = (UnitInfoFullPopupEffect)button.ComponentReference;

		if(isReady)
		{
			// The tooltip text is built on first tap and cached on the effect.
			if(effect.message == null)
			{
				CreatureStackEffectDescription message = effect.description;
				
				if(string.IsNullOrEmpty(message.title))
				{
					effect.message = message.text ?? string.Empty;
				}
				else if(string.IsNullOrEmpty(message.text))
				{
					effect.message = message.title ?? string.Empty;
				}
				else
				{
					effect.message = string.Format("{0}. {1}", message.title, message.text);
				}
			}

			if(!string.IsNullOrEmpty(effect.message))
			{
				Vector3 position = effect.transform.position;
				position.z -= 3f;
				position.y += 20f;

				ShowTooltip(position, effect.message);
			}
		}
	}

	private void ModifyDefense(CreatureAttributes attrs)
	{
		if(attrs.defenseFactor != 1d)
		{
			// Defence is floored and clamped at 0, e.g. 25 with factor 0.5 gives 12.
			attrs.physicalDefense = Mathf.Max(0, Mathf.FloorToInt(attrs.physicalDefense * attrs.defenseFactor));
			attrs.magicalDefense = Mathf.Max(0, Mathf.FloorToInt(attrs.magicalDefense * attrs.defenseFactor));
		}
	}

	/// <summary>
	/// Order matters: effects change the base range and multiplier first, then the multiplier is
	/// applied, then effects adjust the final values.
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
			
			// Effect multipliers are merged into the attribute factor, e.g. 1.5 from attributes
			// and 2 from effects gives 3.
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
			// The factor floors, e.g. 1.5 times 5 gives 7.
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

	/// <summary>
	/// The coroutine is stopped before closing the tooltip so it cannot open another one after the
	/// popup closes.
	/// </summary>
	protected override void OnClose()
	{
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
			// Any new touch closes the open tooltip; a button firing in the same frame can then
			// open a fresh one.
			if(_tooltip)
			{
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
				if(button.fireAction)
				{
					Vector3 position = button.transform.position;
					position.z -= 3f;
					position.y += 20f;

					// The button Tag is used as the localization key for the tooltip text.
					ShowTooltip(position, PPTech.Localization.GetMessage(button.Tag));

					break;
				}
			}

			yield return null;
		}
	}

	private void ShowTooltip(Vector3 position, string text)
	{
		// Only one tooltip exists at a time; the old one fades out on its own.
		if(_tooltip)
		{
			_tooltip.Close();
		}

		_tooltip = Instantiate(_tooltipPrototype, position, Quaternion.identity);
		_tooltip.text = text;
		_tooltip.gameObject.SetActive(true);
	}
}
