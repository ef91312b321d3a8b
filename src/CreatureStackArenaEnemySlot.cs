/*
 * Places one arena enemy stack at a marker in the scene. Configure maps the marker's slot number
 * to an entry in the session's enemy army through the placement table for that army's size. It
 * destroys the marker when there is no session, no matching entry, or an empty entry.
 * ConfigureStack must run after a successful Configure: it clones the creature prefab, removes the
 * builder from the clone, removes the marker and sets the stack size.
 */
using System.Collections.Generic;
using Braveland.GameData;
using UnityEngine;

public class CreatureStackArenaEnemySlot : CreatureStackBuilderBase
{
    public int slotNumber;

    CreatureMetadata _creatureData;

    int _creatureCount;

    public override bool Configure()
    {
        ArenaSession session = ArenaSession.Current;

        if (session == null)
        {
            Destroy(this.gameObject);
            return false;
        }

        List<PlayerArmy> army = session.EnemyArmy;
        int slotIndex = this.slotNumber;
        // For army sizes the placement table covers, the slot number is looked up in the row for
        // that size and its position becomes the army index. For other sizes, including an empty
        // army, the slot number is used directly as the index.
        if (army.Count > 0 && army.Count <= Tables.UnitPlacement.Length)
        {
            slotIndex = -1;
            int[] placement = Tables.UnitPlacement[army.Count - 1];
            for (int i = 0; i < placement.Length; ++i)
            {
                if (placement[i] == this.slotNumber)
                {
                    slotIndex = i;
                    break;
                }
            }
        }

        if ((slotIndex < 0) || (slotIndex >= army.Count))
        {
            Destroy(this.gameObject);
            return false;
        }

        PlayerArmy mapArmy = army[slotIndex];
        if ((mapArmy == null) || (mapArmy.Creature == null) || (mapArmy.Count <= 0))
        {
            Destroy(this.gameObject);
            return false;
        }

        this._creatureData = mapArmy.Creature;
        // The stack size is capped at the creature's maxCreatures.
        this._creatureCount = Mathf.Min(mapArmy.Creature.maxCreatures, mapArmy.Count);

        return true;
    }

    public override Creature ConfigureStack(CreatureStack stack)
    {
        GameObject creatureGO = Object.Instantiate(this._creatureData.gameObject);
        creatureGO.name = this._creatureData.className;

        // The clone's own builder component is removed so that it is not treated as another
        // placement marker.
        CreatureStackBuilderBase builder = creatureGO.GetComponent<CreatureStackBuilderBase>();
        if (builder != null)
        {
            Destroy(builder);
        }

        Destroy(this.gameObject);

        stack.count = this._creatureCount;

        return creatureGO.GetComponent<Creature>();
    }

    /// <summary>
    /// Draws a red cube in the editor to mark the slot's position.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.red;
        Gizmos.DrawCube(Vector3.zero, 50 * Vector3.one);
    }
}
