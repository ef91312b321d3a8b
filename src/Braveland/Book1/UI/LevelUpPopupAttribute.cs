/*
 * Fills one attribute choice with its title, wrapped description, icon and the total bonus the
 * given increment would add. It keeps the attribute and increment for the level-up tap handler to
 * read.
 */
using Braveland.Book1.GameData;
using Braveland.GameData;
using PPTech;
using UnityEngine;

namespace Braveland.Book1.UI
{
  public class LevelUpPopupAttribute: MonoBehaviour
  {
    public TextMesh title;
    public TextMesh value;
    public PPSprite icon;
    public TextMesh description;

    public PlayerAttribute attribute { get; private set; }
    public int increment { get; private set; }

    public void Configure(GameData.Player player, PlayerAttribute attr, int increment)
    {
      attribute = attr;
      this.increment = increment;
      int tableIndex = (int) attr;
      int addition = 0;
      int attrIdx = System.Array.IndexOf(player.Attributes, attr);
      if (attrIdx >= 0)
      {
        int currentLevel = player.AttributeLevels[attr];
        // Sums the table entries just above the current level: at level 3 with increment 2 it adds
        // entries 4 and 5; an attribute missing from player.Attributes shows "+0".
        for (int i = 1; i <= increment; i++)
          addition += Braveland.Book1.GameData.Tables.AttributeLevels[attrIdx][currentLevel + i];
      }
      title.text = Braveland.GameData.Tables.Attributes[tableIndex].GetLocalizedTitle();
      value.text = "+" + addition;
      description.text = PPText.Wrap(Braveland.GameData.Tables.Attributes[tableIndex].GetLocalizedDescription(), 22);
      icon.Play(Braveland.GameData.Tables.Attributes[tableIndex].Icon);
    }
  }
}
