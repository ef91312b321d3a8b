/*
 * Shows one level-up choice: the next level, the leadership gain and two offered attributes.
 * Opening plays the requested sound and wires both attribute buttons. A tap applies the choice,
 * stores the save and closes the popup, and destruction releases the sound.
 */
using Braveland.Book1.GameData;
using Braveland.GameData;
using UnityEngine;

namespace Braveland.Book1.UI
{
  public class LevelUpPopup: Popup
  {
    public LevelUpPopupAttribute ability1;
    public LevelUpPopupAttribute ability2;
    public TextMesh level;
    public TextMesh leadership;

    [PPSoundAlias]
    public string sound;

    private PPSound _sound;

    protected override void OnConfigure()
    {
      base.OnConfigure();
      var player = GameData.Player.Current;
      level.text = (player.Level + 1).ToString();
      // The gain is the difference between consecutive level-table rows: 12 at the next level and
      // 10 now shows "+2".
      leadership.text = Braveland.GameData.Tables.Attributes[(int) PlayerAttribute.Leadership].GetLocalizedTitle() + " +" + (player.LevelTable[player.Level + 1].Leadership - player.LevelTable[player.Level].Leadership);
      PlayerAttribute attr1, attr2;
      // Without exactly two attributes, the increments are never set and no sound is requested.
      if (player.GetAttributesToLevelUp(player.Level, out attr1, out attr2) != 2)
      {
        Debug.LogError("No more attributes available!");
        return;
      }
      // An attribute trailing the other by more than 3 levels gets a double step: with levels 1
      // and 5, the first gets increment 2, the second 1.
      int increment1 = (player.AttributeLevels[attr2] - player.AttributeLevels[attr1] > 3) ? 2 : 1;
      int increment2 = (player.AttributeLevels[attr1] - player.AttributeLevels[attr2] > 3) ? 2 : 1;
      ability1.Configure(player, attr1, increment1);
      ability2.Configure(player, attr2, increment2);
      _sound = PPSoundManager.current.RequestSound(sound);
    }

    protected override void OnOpen()
    {
      base.OnOpen();
      PPSoundManager.current.PlaySound(_sound);
      ability1.GetComponent<PPButtonBase>().Tap = OnAbilityTap;
      ability2.GetComponent<PPButtonBase>().Tap = OnAbilityTap;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      PPSoundManager.current.ReleaseSound(_sound);
    }

    private void OnAbilityTap(PPButtonBase button)
    {
      var attr = button.GetComponent<LevelUpPopupAttribute>();
      // Clearing both handlers first keeps a second tap from levelling up again before the popup
      // closes.
      ability1.GetComponent<PPButtonBase>().Tap = null;
      ability2.GetComponent<PPButtonBase>().Tap = null;
      GameData.Player.Current.LevelUp(attr.attribute, attr.increment);
      Save.Current.Store();
      Close(button);
    }
  }
}
