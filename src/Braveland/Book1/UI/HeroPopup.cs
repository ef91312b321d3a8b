/*
 * Replaces the hero popup's normal start with the second step of the items tutorial when the world
 * map flag is set. If no suitable new item exists, the tutorial is marked done and the base start
 * runs. Otherwise all controls are locked and only the slot button matching the item is unlocked
 * under an arrow message. Its tap opens the items popup for that slot, and then controls return
 * and the base start runs.
 */
using Braveland.GameData;
using System.Collections;
using UnityEngine;

namespace Braveland.Book1.UI
{
  public class HeroPopup: global::HeroPopup
  {
    public const string TutorialId = "items";

    protected override void StartLogic()
    {
      if (WorldMap.current.itemsTutorial)
        StartCoroutine(ItemsTutorialCoroutine());
      else
        base.StartLogic();
    }

    private IEnumerator ItemsTutorialCoroutine()
    {
      GameData.Player player = GameData.Player.Current;
      Save save = Save.Current;
      // A new item counts only if it differs from what is equipped in its slot, so a new item
      // already worn is skipped.
      var itemInfo = player.Items.Find(x => x.IsNew && player.GetEquippedItem(x.Item.slot) != x.Item);
      if (itemInfo == null)
      {
        WorldMap.current.itemsTutorial = false;
        save.Progress.completedTutorials.Add(TutorialId);
        base.StartLogic();
        yield break;
      }
      Item item = itemInfo.Item;
      okButton.ShouldReceiveInput = false;
      armyButton.ShouldReceiveInput = false;
      foreach (var slotButton in _slots)
        slotButton.button.ShouldReceiveInput = false;
      _locked = true;
      for (int i = 0; i < _slots.Count; i++)
      {
        if (_slots[i].slot != item.slot)
          continue;
        var b = _slots[i].button;
        b.ShouldReceiveInput = true;
        var pos = b.transform.position;
        pos.z -= 5.0f;
        var msg = Instantiate(WorldMap.current.tutorialMessageArrowPrototype, pos, Quaternion.identity);
        msg.right = pos.x > 0.0f;
        msg.text = BattleTutorialLogic.GetMessage("Tutorial.Items.2");
        while (!b.fireAction)
          yield return null;
        msg.Close();
        pos = transform.position;
        pos.z -= 5.0f;
        var popup = (HeroItemsPopup) Instantiate(itemsPopupPrototype, pos, Quaternion.identity);
        popup.slot = item.slot;
        popup.gameObject.SetActive(true);
        // Started without yielding, so controls are restored and the base start runs while the
        // items popup is still open.
        StartCoroutine(WaitForItems(popup));
        b.ShouldReceiveInput = false;
        break;
      }
      okButton.ShouldReceiveInput = true;
      armyButton.ShouldReceiveInput = true;
      foreach (var slotButton in _slots)
        slotButton.button.ShouldReceiveInput = true;
      _locked = false;
      base.StartLogic();
    }
  }
}
