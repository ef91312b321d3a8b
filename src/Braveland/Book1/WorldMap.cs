/*
 * After events fire or are notified, the map first handles pending level-ups and may then start
 * the items tutorial. The tutorial runs only when tutorials are enabled, "items" is not yet
 * completed and a new item exists. It sets the flag that the hero popups check, points at the hero
 * menu button and waits for all popups to close.
 */
using System.Collections;
using Braveland.Book1.GameData;
using Braveland.GameData;
using UnityEngine;

namespace Braveland.Book1
{
  public class WorldMap: global::WorldMap
  {
    public BattleTutorialMessageArrow tutorialMessageArrowPrototype;
    public UI.LevelUpPopup levelUpPopup;

    public bool itemsTutorial { get; set; }
    /// <summary>
    /// Hides the base accessor with a cast, so it assumes the current map is this subclass.
    /// </summary>
    public new static WorldMap current { get { return (WorldMap) global::WorldMap.current; } }

    protected override IEnumerator OnAfterFireEvent(NodeEvent nodeEvent)
    {
      return OnAfterNotifyEvents();
    }

    protected override IEnumerator OnAfterNotifyEvents()
    {
      Save save = Save.Current;
      GameData.Player player = GameData.Player.Current;
      // Shows one level-up popup at a time while the XP allows another level, with the map's
      // controls off until the last one has closed.
      if (player.ShouldLevelUp() > 0)
      {
        EnableMapControls(false);
        while (player.ShouldLevelUp() > 0)
        {
          var popup = Instantiate(levelUpPopup, new Vector3(0.0f, 0.0f, 10.0f), Quaternion.identity);
          popup.gameObject.SetActive(true);
          // A destroyed Unity object compares as false, so this waits until the popup has been
          // destroyed.
          while (popup)
            yield return null;
        }
        EnableMapControls(true);
      }
      if (save.Progress.disableTutorial == false && save.Progress.completedTutorials.Contains("items") == false)
      {
        if (player.Items.Exists(x => x.IsNew))
          yield return StartCoroutine(ItemsTutorialCoroutine());
      }
    }

    private IEnumerator ItemsTutorialCoroutine()
    {
      itemsTutorial = true;
      EnableMapControls(false);
      var pos = heroMenuButton.transform.position;
      pos.z -= 5.0f;
      var msg = Instantiate(tutorialMessageArrowPrototype, pos, Quaternion.identity);
      msg.text = BattleTutorialLogic.GetMessage("Tutorial.Items.1");
      heroMenuButton.ShouldReceiveInput = true;
      while (!heroMenuButton.fireAction)
        yield return null;
      heroMenuButton.ShouldReceiveInput = false;
      msg.Close();
      var popup = Instantiate(heroPopupPrototype, new Vector3(0.0f, 0.0f, 20.0f), Quaternion.identity);
      popup.gameObject.SetActive(true);
      // Waits on the global popup count, so the hero popup and any items popup opened from it must
      // all close before map controls return.
      while (Popup.popupsCount > 0)
        yield return null;
      EnableMapControls(true);
    }
  }
}
