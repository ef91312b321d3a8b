using System.Collections;
using Braveland.GameData;
using UnityEngine;

/// <summary>
/// The book's main menu. Books hook in through ConfigureSpecial (first, before any save is read),
/// EnablePanelSpecial (for each panel shown) and StartSpecial (once the menu is visible).
/// </summary>
public class MainMenuScreen : MonoBehaviour
{
	public PPBackgroundArea background;

	public PPButtonBase settingsButton;

	public MainMenuPanel panel;

	protected virtual void ConfigureSpecial()
	{}

	protected virtual IEnumerator StartSpecial()
	{
		yield break;
	}

	protected virtual void EnablePanelSpecial(MainMenuPanel panel)
	{}

	private IEnumerator Start()
	{
		ConfigureSpecial();
		GlobalSingleton<PPSoundManager>.current.PlayMusic(ProductsManager.CurrentProduct.MusicMenu, true);
		Loader loader = Loader.FinishLoading();
		panel.gameObject.SetActive(true);
		panel.startButton.Tap = OnStartTap;
		panel.exitButton.Tap = delegate { Application.Quit(); };
		EnablePanelSpecial(panel);
		yield return loader.Hide();
		yield return StartCoroutine(StartSpecial());
	}

	/// <summary>
	/// Plays the current slot's story; a slot with nothing stored starts at the opening comics.
	/// </summary>
	private void OnStartTap(PPButtonBase button)
	{
		Loader.LoadLevel(Save.PeekSaveAtSlot(SaveManager.current.currentSlot) == null ? "comics" : "worldmap");
	}
}
