/*
 * Runs the battle's help mode as a coroutine. It enables help clicks on every alive creature,
 * shows the help icon buttons, then checks each frame for one of three events. Pressing the help
 * button again ends the mode. Clicking a creature opens its full unit info, and pressing an icon
 * opens an info popup built by ConfigureHelp. The coroutine waits until that popup is destroyed
 * and then leaves, so one run shows at most one popup. On leaving, creatures and icons are
 * switched off and the help button is unselected.
 */
using System.Collections;
using UnityEngine;
using PPTech;

public class HelpState : BattleStateBase
{
	bool _finish;

	public override IEnumerator Logic()
	{
		// The one shared instance is reused, so the flag must be reset on every run.
		_finish = false;
		scene.ShowIndication();
		for (int i = 0; i < scene.aliveCreatures.Count; ++i)
		{
			scene.aliveCreatures[i].SetHelpEnabled(true);
		}
		for (int i = 0; i < scene.helpIconButtons.Length; ++i)
		{
			PPButtonBase b = scene.helpIconButtons[i];
			// Icon 3 is shown only when the current player has a special button.
			if (b.Index == 3 && !scene.currentPlayer.hasSpecialButton)
			{
				continue;
			}
			b.GetComponent<PPOpacityController>().opacity = 1f;
			b.IsEnabled = true;
		}
		while (!_finish)
		{
			yield return null;

			if (scene.helpButton.fireAction)
			{
				_finish = true;
				break;
			}

			CreatureMetadata creature = null;
			for (int i = 0; i < scene.aliveCreatures.Count; ++i)
			{
				if (scene.aliveCreatures[i].CheckHelpClicked())
				{
					creature = scene.aliveCreatures[i].creature.metadata;
					break;
				}
			}
            
			if (creature != null)
			{
				UnitInfoFullPopup popup = scene.ShowUnitInfoFull(creature);
				// A destroyed popup converts to false, so this waits until the popup is closed.
				while (popup)
				{
					yield return null;
				}
				// Some of indicators might be removed by user click buttons during wait
				break;
			}


			PPButtonBase helpButton = null;
			for (int i = 0; i < scene.helpIconButtons.Length; ++i)
			{
				if (scene.helpIconButtons[i].fireAction)
				{
					helpButton = scene.helpIconButtons[i];
					break;
				}
			}
			if (helpButton != null)
			{
				string title;
				string text;
				PPSpriteBundle bundle;
				string sprite;
				ConfigureHelp(helpButton, out title, out text, out bundle, out sprite);
				InfoPopup popup = scene.ShowInfo(title, text, bundle, sprite);
				while (popup)
				{
					yield return null;
				}
				// Some of indicators might be removed by user click buttons during wait
				break;
			}
		}
		for (int i = 0; i < scene.aliveCreatures.Count; ++i)
		{
			scene.aliveCreatures[i].SetHelpEnabled(false);
		}
		// Every icon is hidden here, including icon 3 even when it was skipped.
		for (int i = 0; i < scene.helpIconButtons.Length; ++i)
		{
			PPButtonBase b = scene.helpIconButtons[i];
			b.GetComponent<PPOpacityController>().opacity = 0f;
			b.IsEnabled = false;
		}
		scene.HideIndication();
		scene.helpButton.isSelected = false;
	}

	public static readonly HelpState instance = new HelpState();

	/// <summary>
	/// Maps an icon index to a localization path, a bundle and a sprite; title and text are read
	/// from the path plus ".Title" and ".Text". Icon 0 picks the no-ability, locked or action
	/// entry, icon 5 asks the rage button, and any other index returns null strings.
	/// </summary>
	void ConfigureHelp(PPButtonBase button, out string title, out string text, out PPSpriteBundle bundle, out string sprite)
	{
		string path = null;
		bundle = scene.uiSpriteBundle;
		if (button.Index == 0)
		{
			CreatureAction action = scene.specialButton.action;
			if (action == null)
			{
				path = "Popups.NoAbility";
				bundle = scene.abilitiesSpriteBundle;
				sprite = "ability_none";
			}
			else if (action.isLocked)
			{
				path = "Popups.AbilityLocked";
				bundle = scene.abilitiesSpriteBundle;
				sprite = "ability_locked";
			}
			else
			{
				path = "Actions." + action.className;
				bundle = scene.specialButton.action.iconSpriteBundle;
				sprite = scene.specialButton.action.iconSprite;
			}
		}
		else if (button.Index == 1)
		{
			path = "Popups.Wait";
			sprite = "hourglass";
		}
		else if (button.Index == 2)
		{
			path = "Popups.Defense";
			sprite = "shield";
		}
		else if (button.Index == 3)
		{
			path = "Popups.Rage";
			sprite = "flash";
		}
		else if (button.Index == 4)
		{
			path = "Popups.Mana";
			sprite = "magic_button";
		}
		else if (button.Index == 5)
		{
			scene.rageButton.GetHelp(out path, out bundle, out sprite);
		}
		else // Should never be here
		{
			title = null;
			text = null;
			sprite = null;
			return;
		}
		title = Localization.GetMessage(path + ".Title");
		text = Localization.GetMessage(path + ".Text");
	}
}
