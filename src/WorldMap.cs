using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The scene's world map: its nodes, the hero walking between them and the events on the nodes.
/// The walk itself is written by a later issue.
/// </summary>
public class WorldMap : MonoBehaviour
{
	/// <summary>
	/// The hero on the map.
	/// </summary>
	public class Hero : MonoBehaviour
	{
		public Node node;
	}

	/// <summary>
	/// Runs the coroutines that events name (onSelect, onComplete, item scripts), passing the event.
	/// </summary>
	public MonoBehaviour script;

	public Hero hero;

	public PPButtonBase heroMenuButton;

	public HeroPopup heroPopupPrototype;

	public ShopPopup shopPopupPrototype;

	public UnitInfoShortPopup unitInfoShortPopupPrototype;

	public InfoPopup infoPopupPrototype;

	public static WorldMap current { get; private set; }

	/// <summary>
	/// Resumes once the player has tapped a node, with tappedNode set.
	/// </summary>
	public static YieldInstruction WaitForNodeTap
	{
		get { throw new NotImplementedException(); }
	}

	public Node tappedNode { get; private set; }

	/// <summary>
	/// Where the hero goes once the running event has finished.
	/// </summary>
	public Node gotoNode { get; set; }

	public void Refresh()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Moves the hero back to the node he came from.
	/// </summary>
	public void StepBack()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Same as the player tapping the node.
	/// </summary>
	public void TapNode(Node node)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Completes once the player has dismissed the message.
	/// </summary>
	public YieldInstruction ShowMessage(string text)
	{
		throw new NotImplementedException();
	}

	public Popup MakeUnitShortInfo(CreatureMetadata creature)
	{
		UnitInfoShortPopup popup = (UnitInfoShortPopup)Instantiate(unitInfoShortPopupPrototype, new Vector3(0, 0, 10), Quaternion.identity);
		popup.creature = creature;
		popup.gameObject.SetActive(true);
		return popup;
	}

	public InfoPopup MakeInfo(string title, string description, PPSpriteBundle iconSpriteBundle, string iconSprite)
	{
		InfoPopup popup = (InfoPopup)Instantiate(infoPopupPrototype, new Vector3(0, 0, 10), Quaternion.identity);
		popup.title = title;
		popup.description = description;
		popup.iconSpriteBundle = iconSpriteBundle;
		popup.iconSprite = iconSprite;
		popup.gameObject.SetActive(true);
		return popup;
	}

	/// <summary>
	/// Turns node taps, camera moves and the hero menu on or off.
	/// </summary>
	protected void EnableMapControls(bool enabled)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Runs after each event has fired; the map waits for it.
	/// </summary>
	protected virtual IEnumerator OnAfterFireEvent(NodeEvent nodeEvent)
	{
		yield break;
	}

	/// <summary>
	/// Runs after the stored notifications were processed at map start; the map waits for it.
	/// </summary>
	protected virtual IEnumerator OnAfterNotifyEvents()
	{
		yield break;
	}

	private void Awake()
	{
		current = this;
	}

	private void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}
}
