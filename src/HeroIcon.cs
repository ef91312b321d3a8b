/*
 * Plays the hero notification particle while the player's NotifyHero flag is set and follows
 * changes through NotifyHeroChanged. Start subscribes to the event and OnDestroy unsubscribes.
 */
using UnityEngine;
using Braveland.GameData;

public class HeroIcon : MonoBehaviour
{
	public ParticleReference particle;

	private void Start()
	{
		if (Save.Current.Player.NotifyHero)
			particle.Play();

		Save.Current.Player.NotifyHeroChanged += OnNotifyHeroChanged;
	}

	private void OnDestroy()
	{
		Save.Current.Player.NotifyHeroChanged -= OnNotifyHeroChanged;
	}

	private void OnNotifyHeroChanged(object sender, System.EventArgs e)
	{
		if (Save.Current.Player.NotifyHero)
			particle.Play();
		else
			particle.Stop();
	}
}
