/*
 * Makes a fork node that waits for the player to tap one of its branch nodes. On a choice it
 * disables every other branch, shows their visuals and sends the hero to the chosen one. The fork
 * is visible only while it is both active and holding the hero. An optional onSelect script runs
 * after the choice and can delay ShowEffect, which runs at most once per firing because of
 * _effectShown.
 */
using PPTech;
using System.Collections;
using UnityEngine;

public class ForkEvent : NodeEvent
{
	public ForkEventNode[] nodes = null;

	[WorldMapEvent(typeof(ForkEvent))]
	public string onSelect = null;

	public int selectedIndex { get; private set; }

	public bool showEffectManual { get; set; }
	public override bool isAutoActivated { get { return true; } }

	private bool _active = false;
	private bool _hasHero = false;
	private bool _visible = false;
	private bool _effectShown = false;

	public override void SetActive(bool active)
	{
		_active = active;
		this.SetVisible(_hasHero && _active);
	}

	public override void SetHasHero(bool hasHero)
	{
		_hasHero = hasHero;
		this.SetVisible(_hasHero && _active);
	}

	public override string GetSpotSprite()
	{
		return "spot_common";
	}

	public override IEnumerator Fire()
	{
		// wait for proper node visiting
		while (true)
		{
			yield return WorldMap.WaitForNodeTap;

			Node node = this.node.map.tappedNode;

			// A tap on no node, or a fork with no branches, ends the wait with selectedIndex -1.
			if ((node == null) || (this.nodes == null) || (this.nodes.Length == 0))
			{
				this.selectedIndex = -1;
				break;
			}

			this.selectedIndex = -1;

			for (int i = 0; i < this.nodes.Length; ++i)
			{
				if (this.nodes[i].node == node)
				{
					this.selectedIndex = i;
					break;
				}
			}

			// A tap on a node that is not a branch keeps the wait going.
			if (this.selectedIndex >= 0)
				break;
		}

		// The fork disables itself and clears the effect flags before the script starts.
		this.isEnabled = false;
		this._effectShown = false;
		this.showEffectManual = false;

		Coroutine selectScriptRoutine = null;

		if (!string.IsNullOrEmpty(this.onSelect))
			selectScriptRoutine = WorldMap.current.script.StartCoroutine(this.onSelect, this);

		// StartCoroutine runs the script up to its first yield, so by this point the script may
		// have set showEffectManual to call ShowEffect itself later.
		if (!this.showEffectManual)
			this.ShowEffect();

		if (selectScriptRoutine != null)
			yield return selectScriptRoutine;

		// Guarantees the effect after the script finishes even if the script never called it; it
		// does nothing if the effect was already shown.
		this.ShowEffect();
		this.selectedIndex = -1;
	}

	public void ShowEffect()
	{
		if (this._effectShown)
			return;

		this._effectShown = true;

		// With no node chosen (the tap wait ended with none) no branch is closed and the hero stays.
		if ((this.nodes != null) && (this.nodes.Length > 0) && (this.selectedIndex >= 0))
		{
			for (int i = 0; i < this.nodes.Length; ++i)
			{
				if (i == this.selectedIndex)
					continue;

				// Every unchosen branch node is disabled and its visual, if any, is enabled.
				this.nodes[i].node.isEnabled = false;

				if (this.nodes[i].visual)
					this.nodes[i].visual.isEnabled = true;
			}

			this.node.map.gotoNode = this.nodes[this.selectedIndex].node;
		}

		this.node.map.Refresh();
	}

	private void SetVisible(bool visible)
	{
		// Base activation always follows visibility; _visible only tracks the last value.
		base.SetActive(visible);

		if (this._visible == visible)
			return;

		this._visible = visible;
	}
}
