/*
 * Battle-scene slot builders and a dungeon battle script. Each builder's Configure decides whether
 * its slot is used: it either destroys its own game object and returns false, or stores a creature
 * and a count. ConfigureStack then instantiates the creature prefab, removes any builder on the
 * copy, destroys the slot builder, and sets the stack's count. Both builders map slots through
 * Tables.UnitPlacement, whose entry at count-1 lists slot numbers in placement order for an army
 * of that size. The script scales dungeon experience and gold by the current difficulty.
 */
using System.Collections;
using System.Collections.Generic;
using Braveland.GameData;
using UnityEngine;

public class CreatureStackPlayerSlot : CreatureStackBuilderBase {
    public int slotNumber;

    private CreatureMetadata _creatureData;
    private int _creatureCount, _index;

    public override bool Configure() {
        Player player = Save.Current.Player;
        if (player == null) {
            Destroy(this.gameObject);
            return false;
        }

        PlayerArmy slot;
        // In an arena session, the slot is chosen by ConfigureArena. Outside one, or when
        // ConfigureArena returns false, slotNumber is used directly as the equipped slot index.
        if (ArenaSession.Current == null || !ConfigureArena(out slot)) {
            if (slotNumber < 0 || slotNumber >= player.SlotCount) {
                Destroy(this.gameObject);
                return false;
            }
            slot = player.GetEquippedArmy(slotNumber);
            _index = slotNumber;
        }

        if ((slot == null) || (slot.Creature == null) || (slot.Count <= 0)) {
            Destroy(this.gameObject);
            return false;
        }

        _creatureData = slot.Creature;
        // The count is capped by the creature's maxCreatures: 120 owned with a maximum of 99 gives
        // 99.
        _creatureCount = Mathf.Min(slot.Creature.maxCreatures, slot.Count);
        return true;
    }

    public override Creature ConfigureStack(CreatureStack stack) {
        GameObject prefab = _creatureData.gameObject;
        GameObject instanceObject = Instantiate(prefab);
        instanceObject.name = _creatureData.className; //we don't want to have "(Clone)" signature on instantiated prefab
        CreatureStackBuilderBase instanceBuilder = instanceObject.GetComponent<CreatureStackBuilderBase>();
        // A builder on the copy is removed so that only the creature remains on the new object.
        if (instanceBuilder != null)
            Destroy(instanceBuilder);
        Destroy(this.gameObject); //that is our builder (the last one)
        stack.count = _creatureCount;
        // Records which equipped slot the stack came from.
        stack.originalIndex = _index;
        return instanceObject.GetComponent<Creature>();
    }

    private bool ConfigureArena(out PlayerArmy slot) {
        Player player = Save.Current.Player;
        // Counts the non-empty equipped slots. An army size that has no placement row sends
        // Configure back to the direct slot index.
        int count = 0;
        for (int i = 0; i < player.SlotCount; ++i) {
            PlayerArmy otherSlot = player.GetEquippedArmy(i);
            if ((otherSlot != null) && (otherSlot.Creature != null) && (otherSlot.Count > 0))
                ++count;
        }

        if ((count <= 0) || (count > Tables.UnitPlacement.Length)) {
            slot = null;
            return false;
        }
        // n becomes this slot's position in the placement row, or stays -1 if the slot is not
        // listed.
        int n = -1;
        int[] placement = Tables.UnitPlacement[count - 1];
        for (var i = 0; i < placement.Length; ++i) {
            if (placement[i] == slotNumber) {
                n = i;
                break;
            }
        }

        // Takes the n-th non-empty slot. For example, with non-empty slots at indices 0, 2 and 4
        // and n=1, slot 2 is chosen.
        for (var i = 0; i < player.SlotCount; ++i) {
            PlayerArmy otherSlot = player.GetEquippedArmy(i);
            if ((otherSlot != null) && (otherSlot.Creature != null) && (otherSlot.Count > 0)) {
                if (n == 0) {
                    _index = i;
                    slot = otherSlot;
                    return true;
                }
                --n;
            }
        }

        // If no slot matched, this returns true with a null slot, so Configure destroys the
        // builder instead of falling back.
        slot = null;
        return true;
    }

    private void OnDrawGizmos() {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(Vector3.zero, 50 * Vector3.one);
    }

}

public class DungeonBattleScript : BattleSceneScript {

    public override int priority {
        get { return -1; }
    }

    protected override IEnumerator OnConfigureBattleResult() {
		// The default result is configured at most once.
		if (!BattleResult.isConfigured) {
			SingletonBehaviour<BattleScene>.current.ConfigureBattleResultDefault();
			BattleResult.isConfigured = true;
		}
        int difficulty = Save.Current.Progress.difficulty;
        DifficultyInfo[] adjustments = Save.Current.Player.DifficultyTable;
        // A factor is applied only when it differs from 1, and the result is floored and kept at 0
        // or above: a factor of 1.5 on 101 xp gives 151.
        if (adjustments[difficulty].dungeonXPFactor != 1.0f)
            BattleResult.xp = Mathf.Max(0, Mathf.FloorToInt(adjustments[difficulty].dungeonXPFactor * BattleResult.xp));

        if (adjustments[difficulty].dungeonGoldFactor != 1.0f)
            BattleResult.goldPlus = Mathf.Max(0, Mathf.FloorToInt(adjustments[difficulty].dungeonGoldFactor * BattleResult.goldPlus));
        return null;
    }

    protected override IEnumerator OnWin() {
        GlobalSingletonBehaviour<StatisticsManager>.current.LogDungeonWin(Save.Current.Progress.difficulty, DungeonSession.dungeonIndex);
        return null;
    }

}

public class DungeonEnemySlot : CreatureStackBuilderBase {
    public int slotNumber;

    private CreatureMetadata _creatureData;
    private int _creatureCount;

    public override bool Configure() {
        CreatureMetadata[] enemyArmy = DungeonSession.enemyArmy;
		if (enemyArmy == null) {
			Destroy(this.gameObject);
			return false;
		}

        // When the army size has a placement row, slotNumber is looked up in it. Otherwise
        // slotNumber is the army index itself.
        int index = slotNumber;
        if ((enemyArmy.Length > 0) && (enemyArmy.Length <= Tables.UnitPlacement.Length)) {
            index = -1;
            int[] placement = Tables.UnitPlacement[enemyArmy.Length - 1];
            for (int i = 0; i < placement.Length; ++i) {
                if (placement[i] == slotNumber) {
                    index = i;
                    break;
                }
            }
        }
        if ((index < 0) || (index >= enemyArmy.Length)) {
            Destroy(this.gameObject);
            return false;
        }
        CreatureMetadata creature = enemyArmy[index];
        if (creature == null) {
            Destroy(this.gameObject);
            return false;
        }

        // Integer Random.Range excludes its maximum, so the +1 makes maxLeadership reachable.
        int leadership = Random.Range(DungeonSession.minLeadership, DungeonSession.maxLeadership + 1);
        if (leadership < creature.leadership) {
            Destroy(this.gameObject);
            return false;
        }

        _creatureData = creature;
        // Integer division: a rolled leadership of 250 for a creature with leadership 60 gives 4
        // creatures.
        _creatureCount = leadership / creature.leadership;
        return true;
    }

    public override Creature ConfigureStack(CreatureStack stack) {
        GameObject prefab = _creatureData.gameObject;
        GameObject instanceObject = Instantiate(prefab);
        instanceObject.name = _creatureData.className; //we don't want to have "(Clone)" signature on instantiated prefab
        CreatureStackBuilderBase instanceBuilder = instanceObject.GetComponent<CreatureStackBuilderBase>();
        if (instanceBuilder != null)
            Destroy(instanceBuilder);
        Destroy(this.gameObject); //that is our builder (the last one)
        stack.count = _creatureCount;
        return instanceObject.GetComponent<Creature>();
    }

    /// <summary>
    /// Enemy slots are drawn as red cubes, and player slots as blue ones.
    /// </summary>
    private void OnDrawGizmos() {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.red;
        Gizmos.DrawCube(Vector3.zero, 50 * Vector3.one);
    }

}
