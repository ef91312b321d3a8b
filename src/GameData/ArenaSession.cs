/*
 * Runs a ten-wave arena mode as one static session. StartNew or Continue creates it and stores it
 * in Current, and Stop clears it. Wave, score and state live in the session's Save variables,
 * together with the generated shop offers under "shop" and the enemy stacks under "enemies", so
 * Store followed by Continue rebuilds the same wave. FillShopItems and GenerateEnemyArmy read the
 * Shops and Waves tables by wave index and record their random picks. Win advances the wave and
 * drops both lists so the next calls generate fresh ones.
 */
using UnityEngine;
using System.Collections.Generic;
using RalteNex;

namespace GameData
{
    public sealed class ArenaSession
    {
        /// <summary>
        /// Waves holds one entry per wave, so this also bounds the Wave index; Win ends the run
        /// once Wave reaches WaveCount - 1.
        /// </summary>
        public const int WaveCount = 10;
        public const int GoldBonusPerRank = 50;
        /// <summary>
        /// Passed to the Save constructor and also shapes the wave 0 shop: the first SlotCount
        /// creatures form the pool and SlotCount - 2 of them are offered.
        /// </summary>
        const int SlotCount = 5;
        const int MaxStars = 25;
        const int StartGold = 1500;
        const string GoldBonusKey = "Arena.GoldBonus";
        const string RecordKey = "Arena.Record";
        const string IsAvailableKey = "Arena.IsAvailable";
        const string SaveName = "Arena";
        /// <summary>
        /// Scales every wave's GoldFactor; at 1.0 the table values apply unchanged.
        /// </summary>
        const float MasterGoldFactor = 1.0f;

        /// <summary>
        /// Shared session exposed through Current; set by StartNew and Continue, cleared by Stop.
        /// </summary>
        static ArenaSession current;
        /// <summary>
        /// Scratch lists that are cleared and refilled on each call, so generating a wave reuses
        /// them rather than creating new lists each time.
        /// </summary>
        List<CreatureMetadata> availableCreatures;
        List<CreatureMetadata> helperCreatures;
        List<PlayerArmy> helperArmy;
        List<CreatureShopItem> availableCreatureItems;
        List<CreatureShopItem> helperCreatureItems;
        List<CreatureAbilityShopItem> availableAbilityItems;
        List<SpellShopItem> availableSpellItems;

        /// <summary>
        /// Row n holds n + 1 entries, covering one to seven units.
        /// </summary>
        public static readonly int[][] UnitPlacement = new int[][]
        {
            new int[]{0},           new int[]{1,2},         new int[]{3,0,4},
            new int[]{3,1,2,4},     new int[]{3,1,0,2,4},   new int[]{5,3,1,2,4,6},
            new int[]{5,3,1,0,2,4,6}
        };

        static readonly string[] Arenas = new string[]
        {
            "arena_battle_1", "arena_battle_2", "arena_battle_3", 
            "arena_battle_4", "arena_battle_5", "arena_battle_6"
        };
        
        /// <summary>
        /// Indexed by Wave. Count is the number of enemy stacks drawn and MaxLevel filters the
        /// creature pool. MaxStars caps the sum of stack levels, and zero means no cap, as in the
        /// first three entries. MinShooters and MinMelee steer the shooter mix, and each stack's
        /// troop leadership is drawn from MinLeadership to MaxLeadership.
        /// </summary>
        static readonly WaveInfo[] Waves = new WaveInfo[]
        {
            new WaveInfo {
                Count = 2,
                MaxLevel = 2,
                GoldFactor = 2,
                MinLeadership = 150,
                MaxLeadership = 200,
            },
            new WaveInfo {
                Count = 3,
                MaxLevel = 2,
                MinShooters = 1,
                MinMelee = 1,
                GoldFactor = 2,
                MinLeadership = 150,
                MaxLeadership = 200,
            },
            new WaveInfo {
                Count = 3,
                MaxLevel = 3,
                MinShooters = 1,
                MinMelee = 1,
                GoldFactor = 2,
                MinLeadership = 200,
                MaxLeadership = 250,
            },
            new WaveInfo {
                Count = 4,
                MaxLevel = 3,
                MaxStars = 10,
                MinShooters = 2,
                MinMelee = 2,
                GoldFactor = 2,
                MinLeadership = 200,
                MaxLeadership = 250,
            },
            new WaveInfo {
                Count = 4,
                MaxLevel = 4,
                MaxStars = (12),
                MinShooters = 2,
                MinMelee = 2,
                GoldFactor = 2,
                MinLeadership = 250,
                MaxLeadership = 300,
            },
            new WaveInfo {
                Count = 4,
                MaxLevel = 4,
                MaxStars = (14),
                MinShooters = 2,
                MinMelee = 2,
                GoldFactor = 1.9f,
                MinLeadership = 300,
                MaxLeadership = 400,
            },
            new WaveInfo {
                Count = 5,
                MaxLevel = 5,
                MaxStars = (16),
                MinShooters = 2,
                MinMelee = 3,
                GoldFactor = 1.8f,
                MinLeadership = 300,
                MaxLeadership = 400,
            },
            new WaveInfo {
                Count = 5,
                MaxLevel = 5,
                MaxStars = (17),
                MinShooters = 2,
                MinMelee = 3,
                GoldFactor = 1.6f,
                MinLeadership = 400,
                MaxLeadership = 500,
            },
            new WaveInfo {
                Count = 5,
                MaxLevel = 5,
                MaxStars = (18),
                MinShooters = 3,
                MinMelee = 3,
                GoldFactor = 1.4f,
                MinLeadership = 550,
                MaxLeadership = 650,
            },
            new WaveInfo {
                Count = 5,
                MaxLevel = 5,
                MaxStars = (20),
                MinShooters = 3,
                MinMelee = 3,
                GoldFactor = 1.4f,
                MinLeadership = 750,
                MaxLeadership = 900,
            },
        };

        /// <summary>
        /// Indexed by Wave for the shop shown at that wave. Entry 0 is empty because FillShopItems
        /// builds the wave 0 shop on its own path. SpellsSelection limits spells to that many
        /// leading entries of the spell array, and MaxLevel filters new creature types.
        /// </summary>
        static readonly ShopInfo[] Shops = new ShopInfo[]
        {
            new ShopInfo { },
            new ShopInfo {
                Units = 2,
                MaxLevel = 2,
                Abilities = 1,
            },
            new ShopInfo {
                Units = 2,
                MaxLevel = 3,
                Spells = 1,
                SpellsSelection = 2,
            },
            new ShopInfo {
                Units = 2,
                MaxLevel = 4,
                Abilities = 1,
            },
            new ShopInfo {
                Units = 2,
                MaxLevel = 5,
                Spells = 1,
                SpellsSelection = 3,
            },
            new ShopInfo {
                Units = 2,
                MaxLevel = 5,
                Abilities = 1,
            },
            new ShopInfo {
                Units = 2,
                MaxLevel = 5,
                Spells = 1,
                SpellsSelection = 4,
            },
            new ShopInfo {
                Units = 2,
                MaxLevel = 5,
                Abilities = 1,
            },
            new ShopInfo {
                Units = 2,
                MaxLevel = 5,
                Spells = 1,
                SpellsSelection = 5,
            },
            new ShopInfo {
                Units = 3,
                MaxLevel = 5,
            }
        };

        private struct ShopInfo
        {
            public int Units;
            public int MaxLevel;
            public int Abilities;
            public int Spells;
            public int SpellsSelection;
        }

        private struct WaveInfo
        {
            public int Count;
            public int MaxLevel;
            public int MaxStars;
            public int MinShooters;
            public int MinMelee;
            public int MinLeadership;
            public int MaxLeadership;
            public float GoldFactor;
        }

        public static ArenaSession Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Best result, clamped to zero or more on both read and write, and saved to PlayerPrefs at
        /// once.
        /// </summary>
        public static int Record
        {
            get
            {
                return Mathf.Max(PlayerPrefs.GetInt(RecordKey, 0), 0); 
            }
            set
            {
                PlayerPrefs.SetInt(RecordKey, Mathf.Max(value, 0));
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Reads go through CheckAvailable. The setter also updates the cached arenaEnabled, so
        /// later checks return the new value without reading PlayerPrefs.
        /// </summary>
        public static bool IsAvailable
        {
            get
            {
                bool notify;
                return CheckAvailable(out notify);
            }
            set
            {
                arenaEnabled = value ? 1 : 0;
                PlayerPrefs.SetInt(IsAvailableKey, arenaEnabled);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Stored as an int in the Save variables, so it persists through Store and Continue along
        /// with Wave and Score.
        /// </summary>
        public ArenaSessionState State
        {
            get
            {
                return (ArenaSessionState)Save.Variables.Data.Int("state");
            }
            private set
            {
                Save.Variables.Data["state"] = (int)value;
            }
        }

        public Save Save { get; private set; }

        public List<PlayerArmy> EnemyArmy { get; private set; }

        public int Wave
        {
            get
            {
                return Save.Variables.Data.Int("wave");
            }
            private set
            {
                Save.Variables.Data["wave"] = value;
            }
        }

        public int Score
        {
            get
            {
                return Save.Variables.Data.Int("score");
            }
            private set
            {
                Save.Variables.Data["score"] = value;
            }
        }

        /// <summary>
        /// Example: at Wave 5 the entry holds 1.9, giving 1.9 * 1.0 = 1.9.
        /// </summary>
        public float GoldFactor
        {
            get
            {
                return Waves[Wave].GoldFactor * MasterGoldFactor;
            }
        }

        /// <summary>
        /// True once the first wave has been won or the whole run is won; Stop uses it to decide
        /// whether to overwrite the stored run.
        /// </summary>
        public bool IsAdvanced
        {
            get
            {
                return State == ArenaSessionState.Won || Wave > 0;
            }
        }

        /// <summary>
        /// Cached availability: -1 until the first check or set, then 0 or 1 for the rest of the
        /// process.
        /// </summary>
        static int arenaEnabled = -1;

        /// <summary>
        /// Once arenaEnabled is set, by an earlier call or by the setter, it is returned with
        /// notify false. Otherwise a stored positive pref wins. Failing that, save slots 0 to 2 are
        /// scanned, and the mode unlocks if any save reads false at nodes/7/events/Battle/enabled,
        /// where a missing value counts as true. Example: with no pref (-1) and slot 1 reading
        /// false, the result is true, notify is true and 1 is written.
        /// </summary>
        public static bool CheckAvailable(out bool notify)
        {
            notify = false;
            if (arenaEnabled >= 0) {
                return arenaEnabled > 0;
            }
            var pref = PlayerPrefs.GetInt(IsAvailableKey, -1);
            // Starts at 0 so a scan that finds nothing leaves the mode locked; a stored 0 does not
            // short-circuit, so the scan repeats on each launch until a save qualifies.
            arenaEnabled = pref > 0 ? 1 : 0;
            if (pref > 0) {
                return true;
            }
            for (var i = 0; i < 3; ++i) {
                var save = Save.PeekSaveAtSlot(i);
                if (save == null) {
                    continue;
                }
                var n = !save.WorldMap.data.Dictionary("nodes").Dictionary("7").Dictionary("events").Dictionary("Battle").Bool("enabled", true);
                if (n) {
                    arenaEnabled = 1;
                    // notify is raised only when no pref had ever been stored, so the unlock is
                    // reported once.
                    notify = pref < 0;
                    break;
                }
            }
            // Writes only when no pref existed or the result differs from it, which here means a
            // stored 0 turning into 1.
            if (pref < 0 || arenaEnabled != pref) {
                PlayerPrefs.SetInt(IsAvailableKey, arenaEnabled);
                PlayerPrefs.Save();
            }
            return arenaEnabled > 0;
        }

        /// <summary>
        /// Builds an empty run with StartGold, adding the pending bonus when newRun is true.
        /// Example: a stored bonus of 150 gives 1650 gold, and the key is then removed.
        /// </summary>
        private ArenaSession(bool newRun)
        {
            Save = new Save(true, SlotCount, MaxStars);
            Save.FromElementary(null);
            var gold = StartGold;
            // The gold bonus is used once, by a new run. It is removed as soon as it is added to
            // the starting gold, so a later run does not receive it again.
            if (newRun) {
                gold += Mathf.Max(0, PlayerPrefs.GetInt(GoldBonusKey, 0));
                PlayerPrefs.DeleteKey(GoldBonusKey);
            }
            Save.Player.SetGold(gold);
            Wave = 0;
            // The capacity equals the length of the longest UnitPlacement row; the largest entry
            // in Waves draws 5 stacks.
            EnemyArmy = new List<PlayerArmy>(7);
        }

        /// <summary>
        /// Replaces any stored arena data with null until Store is called for this run. Errors from
        /// the save are swallowed, so starting a run does not fail on them.
        /// </summary>
        public static ArenaSession StartNew()
        {
            current = new ArenaSession(true);
            try {
                SaveManager.current.Save(SaveName, null);
            }
            catch {}
            return current;
        }

        /// <summary>
        /// Returns null when nothing is stored or loading throws, so callers must handle a missing
        /// run.
        /// </summary>
        public static ArenaSession Continue()
        {
            try {
                var data = SaveManager.current.Load(SaveName);
                if (data == null) {
                    return null;
                }
                // The constructor resets Wave, and FromElementary then replaces it and the gold with
                // the stored values; the pending gold bonus stays for the next new run.
                current = new ArenaSession(false);
                current.Save.FromElementary(data);
                return current;
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Current is cleared in every case. With deleteSave, the stored run is overwritten with
        /// null unless the ending session is still on wave 0 without a win. With no current
        /// session, the overwrite happens whenever deleteSave is true.
        /// </summary>
        public static void Stop(bool deleteSave)
        {
            var battle = current;
            current = null;
            if (!deleteSave) {
                return;
            }
            if (battle != null && !battle.IsAdvanced) {
                return;
            }
            try {
                SaveManager.current.Save(SaveName, null);
            }
            catch {}
        }

        /// <summary>
        /// Values of zero or less delete the key, so the constructor adds nothing; a positive bonus
        /// is consumed by the next StartNew.
        /// </summary>
        public static void SetGoldBonus(int gold)
        {
            if (gold <= 0) {
                PlayerPrefs.DeleteKey(GoldBonusKey);
            }
            else {
                PlayerPrefs.SetInt(GoldBonusKey, Mathf.Max(0, gold));
            }
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Unlike StartNew and Stop, errors from SaveManager are not caught here.
        /// </summary>
        public void Store()
        {
            SaveManager.current.Save(SaveName, Save.ToElementary());
        }

        /// <summary>
        /// Only the first result of a wave counts: once State is not None, later calls change
        /// nothing.
        /// </summary>
        public void Lose(int score)
        {
            if (State != ArenaSessionState.None) {
                return;
            }
            Score += score;
            State = ArenaSessionState.Lost;
        }

        /// <summary>
        /// Returns true when the run is over. Example: a win at Wave 9, the last index, sets Won. A
        /// win at Wave 4 moves to Wave 5 and drops the stored shop and enemies, so FillShopItems
        /// and GenerateEnemyArmy generate new ones instead of reloading the old.
        /// </summary>
        public bool Win(int score)
        {
            if (State != ArenaSessionState.None) {
                return true;
            }
            Score += score;
            if (Wave >= WaveCount - 1) {
                State = ArenaSessionState.Won;
                return true;
            }
            ++Wave;
            Save.Variables.Data.Remove("shop");
            Save.Variables.Data.Remove("enemies");
            return false;
        }

        /// <summary>
        /// Clears the static mission fields so the battle runs without a campaign node. The start
        /// is logged only for the first wave, and one of the six arena scenes is picked at random.
        /// </summary>
        public void StartBattle()
        {
            BattleScene.missionNode = null;
            BattleScene.missionEvent = null;
            BattleScene.checkpoint = null;
            if (Wave == 0) {
                StatisticsManager.current.LogSurvivalStart();
            }
            var battle = Arenas[Random.Range(0, Arenas.Length)];
            BattleScene.StartBattle(battle);
        }

        /// <summary>
        /// After wave 0, the player's leadership is cut to 70 percent, rounded, when computing
        /// troop amounts; for example, 200 becomes 140. Stored offers are rebuilt if present.
        /// Otherwise a new list is put in the Save before filling, so every offer written to it is
        /// kept for a reload.
        /// </summary>
        public void FillShopItems(List<ShopItem> shopItems, CreatureShopItem[] creatures, CreatureAbilityShopItem[] abilities, SpellShopItem[] spells)
        {
            var leadership = Wave == 0 ? Save.Player.GetAttributeValue(PlayerAttribute.Leadership) : Mathf.RoundToInt(Save.Player.GetAttributeValue(PlayerAttribute.Leadership) * 0.7f);
            if (CheckStoredShopItems(shopItems, creatures, abilities, spells, leadership)) {
                return;
            }
            var items = new ElementaryList();
            Save.Variables.Data["shop"] = items;
            if (availableCreatureItems == null) {
                availableCreatureItems = new List<CreatureShopItem>(Save.Player.SlotCount);
            }
            // Wave 0 draws from the first five creatures only and offers up to three distinct ones
            // at random; AddCreature may skip one whose leadership exceeds the budget.
            if (Wave == 0) {
                availableCreatureItems.Clear();
                for (var i = 0; i < Mathf.Min(creatures.Length, SlotCount); ++i) {
                    availableCreatureItems.Add(creatures[i]);
                }
                for (var n = Mathf.Min(availableCreatureItems.Count, SlotCount - 2); n > 0; --n) {
                    var i = Random.Range(0, availableCreatureItems.Count);
                    AddCreature(shopItems, items, availableCreatureItems[i], leadership);
                    availableCreatureItems.RemoveAt(i);
                }
                return;
            }
            // FillCreatures relies on availableCreatureItems having been allocated above.
            FillCreatures(shopItems, items, creatures, leadership);
            FillAbilities(shopItems, items, abilities);
            FillSpells(shopItems, items, spells);
        }

        /// <summary>
        /// Builds the enemy stacks for the current wave, or rebuilds them from the stored enemies
        /// list. New stacks are drawn at random from creatures up to the wave's MaxLevel, with
        /// repeats allowed. CapStars and CapMinimums then adjust them before troop counts are set.
        /// </summary>
        public void GenerateEnemyArmy(CreatureMetadata[] creatures)
        {
            EnemyArmy.Clear();
            if (CheckStoredEnemies(creatures)) {
                return;
            }
            var items = new ElementaryList();
            Save.Variables.Data["enemies"] = items;
            var waveInfo = Waves[Wave];
            if (availableCreatures == null) {
                availableCreatures = new List<CreatureMetadata>(creatures.Length);
            }
            availableCreatures.Clear();
            for (var i = 0; i < creatures.Length; ++i) {
                var creature = creatures[i];
                if (creature == null || creature.level > waveInfo.MaxLevel) {
                    continue;
                }
                availableCreatures.Add(creature);
            }
            // The empty enemies list is already stored, so later calls for this wave also return
            // no enemies.
            if (availableCreatures.Count == 0) {
                return;
            }
            for (var i = 0; i < waveInfo.Count; ++i) {
                EnemyArmy.Add(new PlayerArmy {
                    Creature = availableCreatures[Random.Range(0, availableCreatures.Count)]
                });
            }
            CapStars();
            CapMinimums();
            // Iterates backward so RemoveAt does not skip the next stack, and each stack draws its
            // own leadership. Example: wave 0 draws from 150 to 200. A draw of 180 for a creature
            // with leadership 40 gives 180 / 40 = 4 troops, while a creature costing more than the
            // draw gets 0 and is dropped.
            for (var i = EnemyArmy.Count - 1; i >= 0; --i) {
                var leadership = 0;
                if (Waves[Wave].MinLeadership > 0) {
                    if (Waves[Wave].MaxLeadership >= Waves[Wave].MinLeadership) {
                        leadership = Random.Range(Waves[Wave].MinLeadership, Waves[Wave].MaxLeadership + 1);
                    }
                    else {
                        leadership = Waves[Wave].MinLeadership;
                    }
                }
                // Falls back to the player's leadership when the wave sets no positive range.
                if (leadership <= 0) {
                    leadership = Save.Player.GetAttributeValue(PlayerAttribute.Leadership);
                }
                var playerArmy = EnemyArmy[i];
                playerArmy.Count = leadership / playerArmy.Creature.leadership;
                if (playerArmy.Count == 0) {
                    EnemyArmy.RemoveAt(i);
                }
            }
            // Only stacks that survived are stored, by class name and count, for
            // CheckStoredEnemies.
            for (var i = 0; i < EnemyArmy.Count; ++i) {
                items.Add(new ElementaryDictionary(2)
                {
                    { "name", EnemyArmy[i].Creature.className },
                    { "count", EnemyArmy[i].Count },
                });
            }
        }

        /// <summary>
        /// Returns true whenever a stored list exists, even an empty one, so nothing new is
        /// generated. Type 1 entries are creatures, 2 are abilities and 3 are spells, as written by
        /// AddCreature, FillAbilities and FillSpells. Entries without a name are skipped.
        /// </summary>
        bool CheckStoredShopItems(List<ShopItem> shopItems, CreatureShopItem[] creatures, CreatureAbilityShopItem[] abilities, SpellShopItem[] spells, int leadership)
        {
            var items = Save.Variables.Data.List("shop");
            if (items == null) {
                return false;
            }
            for (var i = 0; i < items.Count; ++i) {
                var item = items.Dictionary(i);
                var name = item.String("name");
                if (string.IsNullOrEmpty(name)) {
                    continue;
                }
                if (item.Int("type") == 1) {
                    for (var i2 = 0; i2 < creatures.Length; ++i2) {
                        if (creatures[i2].creature.className == name) {
                            // The amount is recomputed from the current leadership, and a creature
                            // the player can no longer afford is left out.
                            if (leadership >= creatures[i2].creature.leadership) {
                                creatures[i2].startAmount = leadership / creatures[i2].creature.leadership;
                                shopItems.Add(creatures[i2]);
                            }
                            break;
                        }
                    }
                }
                else if (item.Int("type") == 2) {
                    // There is no break here, so every ability with this flag name is added; the
                    // spell loop below works the same way.
                    for (var i2 = 0; i2 < abilities.Length; ++i2) {
                        if (abilities[i2].flagName == name) {
                            shopItems.Add(abilities[i2]);
                        }
                    }
                }
                else if (item.Int("type") == 3) {
                    for (var i2 = 0; i2 < spells.Length; ++i2) {
                        if (spells[i2].spell.className == name) {
                            shopItems.Add(spells[i2]);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Stored entries with an unknown name or a count of zero or less are dropped, but the list
        /// still counts as present.
        /// </summary>
        bool CheckStoredEnemies(CreatureMetadata[] creatures)
        {
            var items = Save.Variables.Data.List("enemies");
            if (items == null) {
                return false;
            }
            for (var i = 0; i < items.Count; ++i) {
                var item = items.Dictionary(i);
                var name = item.String("name");
                if (string.IsNullOrEmpty(name)) {
                    continue;
                }
                for (var i2 = 0; i2 < creatures.Length; ++i2) {
                    if (creatures[i2].className == name) {
                        var count = item.Int("count");
                        if (count > 0) {
                            EnemyArmy.Add(new PlayerArmy() {
                                Creature = creatures[i2],
                                Count = count
                            });
                        }
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fills Shops[Wave].Units creature offers in two passes, and takeFirst reserves one offer
        /// for a new type when the player has a free slot. Example: with 5 slots, 3 stacks and
        /// Units 2, remainingSlots is 2, takeFirst is 1 and availableAsNew is min(1, 3) = 1. One
        /// offer restocks a held creature and one is a new type. With all slots full, both offers
        /// may restock held creatures.
        /// </summary>
        void FillCreatures(List<ShopItem> shopItems, ElementaryList data, CreatureShopItem[] creatures, int leadership)
        {
            if (Shops[Wave].Units <= 0) {
                return;
            }
            var player = Save.Player;
            if (helperCreatureItems == null) {
                helperCreatureItems = new List<CreatureShopItem>(3);
            }
            helperCreatureItems.Clear();
            var need = Shops[Wave].Units;
            var remainingSlots = Mathf.Max(0, player.SlotCount - player.AvailableArmy.Count);
            var takeFirst = Mathf.Min(1, remainingSlots);
            // Offer held creature type first
            var availableAsNew = Mathf.Min(need - takeFirst, player.AvailableArmy.Count);
            if (availableAsNew > 0) {
                availableCreatureItems.Clear();
                for (var i = 0; i < player.AvailableArmy.Count; ++i) {
                    var army = player.AvailableArmy[i];
                    // Stacks already at maxCreatures are not offered for restocking.
                    if (army.Count >= army.Creature.maxCreatures) {
                        continue;
                    }
                    for (var i2 = 0; i2 < creatures.Length; ++i2) {
                        if (creatures[i2].creature.className == army.Creature.className) {
                            availableCreatureItems.Add(creatures[i2]);
                            break;
                        }
                    }
                }
                while (availableAsNew > 0 && availableCreatureItems.Count > 0) {
                    var i = Random.Range(0, availableCreatureItems.Count);
                    var item = availableCreatureItems[i];
                    availableCreatureItems.RemoveAt(i);
                    helperCreatureItems.Add(item);
                    AddCreature(shopItems, data, item, leadership);
                    --availableAsNew;
                    // need drops even when AddCreature skips the item for lack of leadership.
                    --need;
                }
            }
            // Offer new creature type
            if (need <= 0) {
                return;
            }
            // This pass excludes types above the shop's MaxLevel, those offered in the first pass,
            // and held types already at maxCreatures; held types below that limit stay eligible.
            availableCreatureItems.Clear();
            for (var i = 0; i < creatures.Length; ++i) {
                if (Shops[Wave].MaxLevel > 0 && creatures[i].creature.level > Shops[Wave].MaxLevel) {
                    continue;
                }
                if (helperCreatureItems.Contains(creatures[i])) {
                    continue;
                }
                var check = true;
                for (var i2 = 0; i2 < player.AvailableArmy.Count; ++i2) {
                    var army = player.AvailableArmy[i2];
                    if (army.Creature.className == creatures[i].creature.className && army.Count >= army.Creature.maxCreatures) {
                        check = false;
                        break;
                    }
                }
                if (!check) {
                    continue;
                }
                availableCreatureItems.Add(creatures[i]);
            }
            for (; need > 0 && availableCreatureItems.Count > 0; --need) {
                var i = Random.Range(0, availableCreatureItems.Count);
                var item = availableCreatureItems[i];
                availableCreatureItems.RemoveAt(i);
                helperCreatureItems.Add(item);
                AddCreature(shopItems, data, item, leadership);
            }
        }

        /// <summary>
        /// Offers up to Shops[Wave].Abilities abilities. A candidate's save flag must not yet equal
        /// its flagValue, and it must belong to a creature in the player's army.
        /// </summary>
        void FillAbilities(List<ShopItem> shopItems, ElementaryList data, CreatureAbilityShopItem[] abilities)
        {
            var amount = Shops[Wave].Abilities;
            if (amount <= 0) {
                return;
            }
            if (availableAbilityItems == null) {
                availableAbilityItems = new List<CreatureAbilityShopItem>(1);
            }
            availableAbilityItems.Clear();
            for (var i = 0; i < abilities.Length; ++i) {
                var item = abilities[i];
                var flagValue = Save.Variables.Data.Bool(item.flagName);
                if (flagValue == item.flagValue) {
                    continue;
                }
                var found = false;
                var player = Save.Player;
                for (var i2 = 0; i2 < player.AvailableArmy.Count; ++i2) {
                    if (item.creature.metadata.className == player.AvailableArmy[i2].Creature.className) {
                        found = true;
                        break;
                    }
                }
                if (found) {
                    availableAbilityItems.Add(item);
                }
            }
            for (; amount > 0 && availableAbilityItems.Count > 0; --amount) {
                var i = Random.Range(0, availableAbilityItems.Count);
                shopItems.Add(availableAbilityItems[i]);
                data.Add(new ElementaryDictionary(2)
                {
                    { "type", 2 },
                    { "name", availableAbilityItems[i].flagName }
                });
                availableAbilityItems.RemoveAt(i);
            }
        }

        /// <summary>
        /// Considers only the first SpellsSelection entries of spells and skips any the player
        /// already has; null spell slots are ignored. Example: with SpellsSelection 3 and the
        /// player owning spells[1], spells[0] and spells[2] remain to draw from.
        /// </summary>
        void FillSpells(List<ShopItem> shopItems, ElementaryList data, SpellShopItem[] spells)
        {
            var amount = Shops[Wave].Spells;
            if (amount <= 0) {
                return;
            }
            if (availableSpellItems == null) {
                availableSpellItems = new List<SpellShopItem>(5);
            }
            availableSpellItems.Clear();
            for (var i = 0; i < spells.Length; ++i) {
                if (i >= Shops[Wave].SpellsSelection) {
                    break;
                }
                var item = spells[i];
                var found = false;
                var player = Save.Player;
                for (var i2 = 0; i2 < player.Spells.Length; ++i2) {
                    if (player.Spells[i2] != null && player.Spells[i2].Spell.className == item.spell.className) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    availableSpellItems.Add(item);
                }
            }
            for (; amount > 0 && availableSpellItems.Count > 0; --amount) {
                var i = Random.Range(0, availableSpellItems.Count);
                shopItems.Add(availableSpellItems[i]);
                data.Add(new ElementaryDictionary(2)
                {
                    { "type", 3 },
                    { "name", availableSpellItems[i].spell.className }
                });
                availableSpellItems.RemoveAt(i);
            }
        }

        /// <summary>
        /// Lowers stack levels until their sum fits the wave's MaxStars. Each round swaps a random
        /// stack above level 1 for a lower-level creature from the pool. If no stack can be
        /// lowered, it stops with the sum still above the cap. Example: MaxStars 10 with levels 3,
        /// 3, 3, 2 sums to 11; swapping one level 3 stack for level 1 or 2 brings it to 9 or 10.
        /// </summary>
        void CapStars()
        {
            if (Waves[Wave].MaxStars <= 0) {
                return;
            }
            int stars = 0;
            for (var i = 0; i < EnemyArmy.Count; ++i) {
                stars += EnemyArmy[i].Creature.level;
            }
            if (stars <= Waves[Wave].MaxStars) {
                return;
            }
            if (helperCreatures == null) {
                helperCreatures = new List<CreatureMetadata>(availableCreatures.Capacity);
            }
            if (helperArmy == null) {
                helperArmy = new List<PlayerArmy>(EnemyArmy.Capacity);
            }
            while (stars > Waves[Wave].MaxStars) {
                var changed = false;
                helperArmy.Clear();
                for (var i = 0; i < EnemyArmy.Count; ++i) {
                    if (EnemyArmy[i].Creature.level > 1) {
                        helperArmy.Add(EnemyArmy[i]);
                    }
                }
                while (helperArmy.Count > 0) {
                    var i = Random.Range(0, helperArmy.Count);
                    var playerArmy = helperArmy[i];
                    helperArmy.RemoveAt(i);
                    helperCreatures.Clear();
                    for (var i2 = 0; i2 < availableCreatures.Count; ++i2) {
                        if (availableCreatures[i2].level < playerArmy.Creature.level) {
                            helperCreatures.Add(availableCreatures[i2]);
                        }
                    }
                    if (helperCreatures.Count > 0) {
                        var prev = playerArmy.Creature.level;
                        playerArmy.Creature = helperCreatures[Random.Range(0, helperCreatures.Count)];
                        stars += playerArmy.Creature.level - prev;
                        changed = true;
                        break;
                    }
                }
                if (!changed) {
                    break;
                }
            }
        }

        /// <summary>
        /// Moves the number of shooter stacks into the range MinShooters to maxShooters.
        /// maxShooters leaves room for MinMelee non-shooters but never falls below MinShooters.
        /// Example: wave 3 has 4 stacks, MinShooters 2 and MinMelee 2, so exactly 2 shooters are
        /// wanted; with 3 shooters, one random shooter stack is swapped for a non-shooter.
        /// </summary>
        void CapMinimums()
        {
            if (Waves[Wave].MinMelee <= 0 && Waves[Wave].MinShooters <= 0) {
                return;
            }
            var minShooters = Waves[Wave].MinShooters;
            var maxShooters = Mathf.Max(EnemyArmy.Count - Waves[Wave].MinMelee, minShooters);
            var shooters = 0;
            for (var i = 0; i < EnemyArmy.Count; ++i) {
                if (EnemyArmy[i].Creature.creature.isShooter) {
                    ++shooters;
                }
            }
            if (shooters >= minShooters && shooters <= maxShooters) {
                return;
            }
            // The target is random within the range, so a count outside it can land anywhere
            // inside, not only at the nearest bound.
            var wantedShooters = Random.Range(minShooters, maxShooters + 1);
            bool removeShooters;
            int stepsLeft;
            if (shooters > wantedShooters) {
                removeShooters = true;
                stepsLeft = shooters - wantedShooters;
            }
            else {
                removeShooters = false;
                stepsLeft = wantedShooters - shooters;
            }
            if (helperCreatures == null) {
                helperCreatures = new List<CreatureMetadata>(availableCreatures.Capacity);
            }
            if (helperArmy == null) {
                helperArmy = new List<PlayerArmy>(EnemyArmy.Capacity);
            }
            int stars = 0;
            for (var i = 0; i < EnemyArmy.Count; ++i) {
                stars += EnemyArmy[i].Creature.level;
            }
            helperArmy.Clear();
            for (var i = 0; i < EnemyArmy.Count; ++i) {
                // Candidates are the stacks of the kind that must change: shooters when removing,
                // non-shooters when adding.
                if (EnemyArmy[i].Creature.creature.isShooter == removeShooters) {
                    helperArmy.Add(EnemyArmy[i]);
                }
            }
            while (stepsLeft > 0 && helperArmy.Count > 0) {
                var i = Random.Range(0, helperArmy.Count);
                var playerArmy = helperArmy[i];
                helperArmy.RemoveAt(i);
                // This is the highest level allowed for the replacement. With a star cap, it is
                // the room left under the cap plus this stack's own level, never below 1;
                // otherwise it is the wave's MaxLevel. Example: MaxStars 10, a sum of 9 and a
                // stack level of 2 give 10 - 9 + 2 = 3.
                var level = Waves[Wave].MaxStars > 0 ? Mathf.Max(Waves[Wave].MaxStars - stars + playerArmy.Creature.level, 1) : Waves[Wave].MaxLevel;
                var maxLevel = 0;
                helperCreatures.Clear();
                for (var i2 = 0; i2 < availableCreatures.Count; ++i2) {
                    var x = availableCreatures[i2];
                    // Keeps only creatures of the opposite kind at the highest level found within
                    // the limit, so the replacement is as strong as the limit allows.
                    if (x.creature.isShooter != removeShooters && x.level <= level) {
                        if (x.level > maxLevel) {
                            maxLevel = x.level;
                            helperCreatures.Clear();
                        }
                        helperCreatures.Add(x);
                    }
                }
                // The stack was already removed from the candidates, so skipping it still lets the
                // loop end.
                if (helperCreatures.Count == 0) {
                    continue;
                }
                stars -= playerArmy.Creature.level;
                playerArmy.Creature = helperCreatures[Random.Range(0, helperCreatures.Count)];
                stars += playerArmy.Creature.level;
                --stepsLeft;
            }
        }

        /// <summary>
        /// Skips creatures whose single-troop leadership exceeds the budget. Otherwise the amount
        /// is the whole number that fits, e.g. 140 / 30 = 4, and the offer is recorded as type 1 by
        /// class name.
        /// </summary>
        void AddCreature(List<ShopItem> items, ElementaryList data, CreatureShopItem item, int maxLeadership)
        {
            if (item.creature.leadership > maxLeadership) {
                return;
            }
            item.startAmount = maxLeadership / (int)item.creature.leadership;
            items.Add(item);
            data.Add(new ElementaryDictionary(2)
            {
                { "type", 1 },
                { "name", item.creature.className }
            });
        }

        /// <summary>
        /// Creates a GameObject with the given name, adds a T component and points it at the shop
        /// container.
        /// </summary>
        static T CreateShopItem<T>(string name, IShopItemsContainer shop) where T : ShopItem
        {
            var go = new GameObject(name);
            var item = go.AddComponent<T>();
            item.shop = shop;
            return item;
        }
    }
}
