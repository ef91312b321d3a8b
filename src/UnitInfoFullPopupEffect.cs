/*
 * Holds the button, icon and opacity controller of one effect icon, plus its runtime description
 * and cached tooltip message.
 */
using UnityEngine;
using System;

public class UnitInfoFullPopupEffect : MonoBehaviour
{
	public PPButtonBase button;
	public PPSprite icon;
	public PPOpacityController opacityController;

	[NonSerialized]
	public CreatureStackEffectDescription description;

	[NonSerialized]
	public string message;
}
