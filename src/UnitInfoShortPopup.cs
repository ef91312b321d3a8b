/*
 * Shows a creature's icon, title, wrapped description, special properties, level stars and first
 * special ability. OnConfigure does nothing until creature is set. The ability slot is shown and
 * enabled only when the first special action exists, and a tap opens an InfoPopup describing
 * either that ability or that it is locked. The OK button closes the popup.
 */
using PPTech;
using UnityEngine;

/// <summary>
/// Short information about a unit
/// </summary>
public class UnitInfoShortPopup : Popup
{
	[SerializeField]
	private PPButtonBase _okButton;

	[SerializeField]
	private PPSprite _creatureIcon;

	[SerializeField]
	private TextMesh _titleText;

	[SerializeField]
	private TextMesh _descriptionText;

	[SerializeField]
	private PPTextMesh _specialText;

	[SerializeField]
	private Transform _stars;

	[SerializeField]
	private float _starsSpacing;

	[SerializeField]
	private GameObject _starPrototype;

	[SerializeField]
	private PPOpacityController _ablilityOpacity;

	[SerializeField]
	private PPButtonBase _abilityButton;

	[SerializeField]
	[PPSpriteProperty("@_abilityBackground")]
	private string _unlockedAbilityBackground;

	[SerializeField]
	private PPSprite _abilityBackground;

	[SerializeField]
	private PPSprite _abilityIcon;

	[SerializeField]
	private InfoPopup _infoPopupPrototype;

	public CreatureMetadata creature
	{
		get;
		set;
	}
	
	protected override void OnConfigure()
	{		
		if(creature == null)
		{
			return;
		}

		Creature cr = creature.creature;

		if(cr.specialActions != null && cr.specialActions.Length > 0 && cr.specialActions[0] != null)
		{
			CreatureAction action = cr.specialActions[0];
			// The action's own lock state is overridden by the first UnlockCreatureSpecialAction
			// on the creature that targets this action.
			bool isLocked = action.isLocked;

			UnlockCreatureSpecialAction[] unlockActions = cr.GetComponents<UnlockCreatureSpecialAction>();
			for(int i = 0; i < unlockActions.Length; i++)
			{
				if(unlockActions[i].action == action)
				{
					isLocked = unlockActions[i].GetIsLocked();
					break;
				}
			}

			_ablilityOpacity.opacity = 1f;
			_abilityButton.IsEnabled = true;
			// A locked ability keeps the default background and icon.
			if(!isLocked)
			{
				_abilityBackground.Play(_unlockedAbilityBackground);
				_abilityIcon.ChangeBundle(action.iconSpriteBundle);
				_abilityIcon.Play(action.iconSprite);
				_abilityButton.Tap = OnHintUnlockedTap;
			}
			else
			{
				_abilityButton.Tap = OnHintLockedTap;
			}
		}

		_creatureIcon.ChangeBundle(creature.iconSpriteBundle);
		_creatureIcon.Play(creature.iconSprite);
		_titleText.text = creature.title.IfWhiteSpace(creature.className);
		_descriptionText.text = PPText.Wrap(creature.description, 35);

		// TrimIndex narrows pos and special_len to the kept part; if that part is empty or a
		// single '-', a localised "no special properties" text is shown at 0.6 opacity; otherwise
		// the untrimmed special string is wrapped.
		string special = creature.special;
		int pos = 0;
		int special_len = special.Length;

		PPText.TrimIndex(special, ref pos, ref special_len);

		if(special_len == 0 || (special_len == 1 && special[pos] == '-'))
		{
			_specialText.text = Localization.GetMessage("Popups.NoSpecialProperties");
			_specialText.opacity = 0.6f;
		}
		else
		{
			_specialText.text = PPText.Wrap(creature.special, 35);
		}

		if(creature.level > 0)
		{
			Vector3 p = _stars.position;
			// Stars are centred on _stars; e.g. level 3 with spacing 20 places them at -20, 0 and
			// +20.
			p.x -= 0.5f * _starsSpacing * (creature.level - 1);

			for(int i = 0; i < creature.level; i++)
			{
				GameObject go = Instantiate(_starPrototype, p, Quaternion.identity);
				go.transform.parent = _stars;
				go.SetActive(true);
				p.x += _starsSpacing;
			}
		}
	}

	private void OnHintUnlockedTap(PPButtonBase button)
	{
		// Only reachable when OnConfigure found a first special action and assigned this handler.
		CreatureAction action = creature.creature.specialActions[0];
		Vector3 position = transform.position;
		position.z -= 5f;
		InfoPopup popup = GameObject.Instantiate<InfoPopup>(_infoPopupPrototype, position, Quaternion.identity);
		// Keys are built from the action's className, as "Actions.<className>.Title" and ".Text".
		popup.title = PPTech.Localization.GetMessage("Actions." + action.className + ".Title");
		popup.description = PPTech.Localization.GetMessage("Actions." + action.className + ".Text");
		popup.iconSpriteBundle = action.iconSpriteBundle;
		popup.iconSprite = action.iconSprite;
		
		popup.gameObject.SetActive(true);
	}

	private void OnHintLockedTap(PPButtonBase button)
	{
		Vector3 position = transform.position;
		// The hint popup is placed 5 units nearer on z than this popup.
		position.z -= 5f;
		InfoPopup popup = GameObject.Instantiate<InfoPopup>(_infoPopupPrototype, position, Quaternion.identity);
		popup.title = PPTech.Localization.GetMessage("Popups.AbilityLocked.Title");
		popup.description = PPTech.Localization.GetMessage("Popups.AbilityLocked.Text");
		// A locked ability uses the slot's current background sprite as the hint icon.
		popup.iconSpriteBundle = _abilityBackground.spriteBundle;
		popup.iconSprite = _abilityBackground.startSprite;
		
		popup.gameObject.SetActive(true);
	}

	protected override void OnOpen()
	{
		// Assigning Tap replaces any earlier handler instead of adding one.
		_okButton.Tap = Close;
	}
}
