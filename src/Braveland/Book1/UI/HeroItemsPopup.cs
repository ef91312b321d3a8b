/*
 * Runs the third step of the items tutorial when the item list opens while the world map's
 * tutorial flag is set. The coroutine blocks every button and unlocks only one new item. It points
 * an arrow message at that item and waits for a tap. It then re-enables everything, clears the
 * flag and stores the tutorial as completed in the save.
 */
using Braveland.GameData;
using System.Collections;
using UnityEngine;

namespace Braveland.Book1.UI
{
  public class HeroItemsPopup: global::ExtendedItemsPopup
  {
    protected override void OnOpen()
    {
      base.OnOpen();
      if (WorldMap.current.itemsTutorial)
        StartCoroutine(ItemsTutorialCoroutine());
    }

    private IEnumerator ItemsTutorialCoroutine()
    {
      Save save = Save.Current;
      okButton.ShouldReceiveInput = false;
      foreach (HeroItemsPopupItem it in _items)
      {
        it.iconButton.ShouldReceiveInput = false;
        it.itemButton.ShouldReceiveInput = false;
        it.sellButton.ShouldReceiveInput = false;
      }
      for (int i = 0; i < _items.Count; i++)
      {
        HeroItemsPopupItem it = _items[i];
        // Only the first new entry that is not _acceptedItem gets the arrow, and the break stops
        // after it; if none qualifies, the tutorial still ends and is recorded.
        if (it.isNew && _acceptedItem != it)
        {
          it.itemButton.ShouldReceiveInput = true;
          it.iconButton.ShouldReceiveInput = true;
          var pos = it.itemImage.transform.position;
          pos.z -= 5.0f;
          var msg = Instantiate(WorldMap.current.tutorialMessageArrowPrototype, pos, Quaternion.identity);
          // Arrow flags follow the item's side of the origin: an item at x 1.5, y -2 sets both
          // right and down.
          msg.right = pos.x > 0.0f;
          msg.down = pos.y < 0.0f;
          msg.text = BattleTutorialLogic.GetMessage("Tutorial.Items.3");
          while (!it.itemButton.fireAction && !it.iconButton.fireAction)
            yield return null;
          msg.Close();
          it.itemButton.ShouldReceiveInput = false;
          it.iconButton.ShouldReceiveInput = false;
          break;
        }
      }
      okButton.ShouldReceiveInput = true;
      foreach (HeroItemsPopupItem it in _items)
      {
        it.iconButton.ShouldReceiveInput = true;
        it.itemButton.ShouldReceiveInput = true;
        it.sellButton.ShouldReceiveInput = true;
      }
      WorldMap.current.itemsTutorial = false;
      save.Progress.completedTutorials.Add("items");
      save.Store();
    }
  }
}
