/*
 * Holds a player's persistent progress (gold, XP and level, creature stacks and the equipped army
 * slots, spells, owned and equipped items, attribute bonuses and play time) and converts it to and
 * from a LitJson object for saving. Subclasses supply the level, attribute, difficulty, item-slot
 * and dungeon tables through Configure, and they implement attribute values and battle creation.
 * Mutators raise change events and set dirty flags, so ArmyPower and State are rebuilt lazily on
 * their next read. DoFromElementary rebuilds everything from a save, and NewGame resets it to a
 * fresh start.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using LitJson;
using GooglePlayGames;

namespace Braveland.GameData
{
    /// <summary>
    /// A subclass must call Configure before using equipment, state, levels, NewGame or
    /// serialization, because ItemSlots, LevelTable, AttributeBonuses and the equipped-item array
    /// stay null until then.
    /// </summary>
    public abstract class Player
    {
        public event EventHandler GoldChanged;
        public event EventHandler XPChanged;
        public event EventHandler LevelChanged;
        /// <summary>
        /// Raised only by the NotifyHero setter, and only when the value actually flips.
        /// </summary>
        public event EventHandler NotifyHeroChanged;
        /// <summary>
        /// Raised by SetEquippedArmy when any slot changes, and by AddCreatures when a stack that
        /// is already equipped grows.
        /// </summary>
        public event EventHandler EquippedArmyChanged;

        public DifficultyInfo[] DifficultyTable { get; private set; }
        public DungeonInfo[] DungeonTable { get; private set; }
        public LevelInfo[] LevelTable { get; private set; }

        /// <summary>
        /// Fixed at construction; it is the length of the slots array and the bound for every slot
        /// index check.
        /// </summary>
        public int SlotCount { get; private set; }
        /// <summary>
        /// Stamped with the current time on each serialization; it is MinValue after NewGame or
        /// when the saved date is missing or unparsable.
        /// </summary>
        public System.DateTime DateSaved { get; private set; }

        public int Gold { get { return gold; } protected set { gold = value; } }
        public int XP { get; private set; }
        public int Level { get; private set; }
        public List<PlayerArmy> AvailableArmy { get; private set; }
        public PlayerSpell[] Spells { get; private set; }
        public List<PlayerItem> Items { get; private set; }
        public PlayerAttribute[] Attributes { get; private set; }
        public PlayerAttributes AttributeBonuses { get; private set; }
        public PlayerItemSlot[] ItemSlots { get; private set; }
        /// <summary>
        /// Written to the save only when true.
        /// </summary>
        public bool GhostMode { get; set; }
        public bool NotifyHero
        {
            get { return notifyHero; }
            set
            {
                // The early return keeps redundant sets from raising NotifyHeroChanged.
                if (notifyHero == value)
                    return;
                notifyHero = value;
                if (NotifyHeroChanged != null)
                    NotifyHeroChanged(this, EventArgs.Empty);
            }
        }

        public virtual int MaxStars { get { return maxStars; } }

        public virtual float ArmyPower
        {
            get
            {
                // The power is cached for the leadership it was counted with; anything that changes
                // slots or counts of equipped stacks must set slotsDirty or this returns a stale total.
                int leadership = GetAttributeValue(PlayerAttribute.Leadership);
                if (slotsDirty || leadership != armyLeadership)
                {
                    armyLeadership = leadership;
                    armyPower = 0;
                    for (int i = 0; i < SlotCount; i++)
                    {
                        PlayerArmy playerArmy = slots[i];
                        if (playerArmy == null)
                            continue;
                        // Each stack is capped on its own by the full leadership, not by a shared
                        // pool. With leadership 100, creature leadership 15 and count 10, integer
                        // division gives 6 and min(6, 10) = 6, so the stack adds 6 * coolness *
                        // 15.
                        int creatures = Mathf.Min(leadership / playerArmy.Creature.leadership, playerArmy.Count);
                        armyPower += (float)creatures * playerArmy.Creature.coolness * playerArmy.Creature.leadership;
                    }
                    slotsDirty = false;
                }
                return armyPower;
            }
        }
        /// <summary>
        /// Set whenever the equipped items are changed, cleared by NewGame or reloaded from a save.
        /// </summary>
        protected bool equippedItemsDirty = true;
        private bool slotsDirty = true;
        /// <summary>
        /// Callers get the same dictionary instance every time, and the next rebuild clears and
        /// refills it, so holding on to it across equipment changes gives stale or changed
        /// contents.
        /// </summary>
        public Dictionary<string, object> State
        {
            get { return stateDirty ? LoadStateInternal() : state; }
        }
        private Dictionary<string, object> state = new Dictionary<string, object>();
        private bool stateDirty = true;
        /// <summary>
        /// Parallel to ItemSlots: index i holds the item worn in ItemSlots[i]. Configure sizes it.
        /// </summary>
        private Item[] equippedItems;
        private bool notifyHero;

        /// <summary>
        /// Holds references to entries of AvailableArmy, compared by identity. SetEquippedArmy
        /// keeps any one stack in at most one slot.
        /// </summary>
        private PlayerArmy[] slots;

        /// <summary>
        /// armyPower and armyLeadership form the ArmyPower cache, which is valid only for the
        /// leadership it was computed with.
        /// </summary>
        private float armyPower;
        private int armyLeadership;
        private int maxStars;

        /// <summary>
        /// Whole seconds played; playDelta carries the leftover fraction of a second between
        /// AdvancePlayTime calls.
        /// </summary>
        private int playSeconds;
        private float playDelta;
        private int gold;

        public TimeSpan PlayTime
        {
            get
            {
                // For 3725 seconds: sec = 5, then 62 minutes gives min = 2, then 1 hour, so the
                // result is 1:02:05. Hours above 23 roll over into days inside TimeSpan.
                int seconds = playSeconds;
                int sec = seconds % 60;
                seconds /= 60;
                int min = seconds % 60;
                seconds /= 60;
                return new TimeSpan(seconds, min, sec);
            }
        }

        /// <summary>
        /// Virtual default of one half, which subclasses can override.
        /// </summary>
        public virtual float ItemsSellFactor
        {
            get { return 0.5f; }
        }

        /// <summary>
        /// Only sizes the arrays here; the tables, item slots and AttributeBonuses come later from
        /// Configure. spellCount fixes how many spells can ever be held.
        /// </summary>
        public Player(int slotCount, int maxStars, int spellCount)
        {
            this.SlotCount = slotCount;
            this.maxStars = maxStars;
            this.slots = new PlayerArmy[SlotCount];
            this.AvailableArmy = new System.Collections.Generic.List<PlayerArmy>();
            this.Spells = new PlayerSpell[spellCount];
            this.Items = new System.Collections.Generic.List<PlayerItem>();
        }

        public void AdvancePlayTime(float delta)
        {
            playDelta += delta;
            // The strict comparison means an accumulated value of exactly 1.0 waits for more time.
            // For example, 0.6 + 0.6 = 1.2 adds one second and leaves 0.2.
            while (playDelta > 1)
            {
                playDelta -= 1;
                playSeconds++;
            }
        }

        protected void RefreshState()
        {
            // Only marks the state stale; the rebuild happens on the next State read.
            stateDirty = true;
        }

        protected virtual void LoadState(Dictionary<string, object> state)
        {
            // load the state from equipped items
            for (int i = 0; i < ItemSlots.Length; i++)
            {
                // Reads equipment through Save.Current.Player rather than through this instance.
                Item item = Save.Current.Player.GetEquippedItem(ItemSlots[i]);
                if (!item || PPTech.PPText.IsNullOrWhiteSpace(item.stateTag))
                    continue;
                // Only the presence of the key matters; every item with a non-blank stateTag
                // contributes a key, and overrides can add more keys after this loop.
                state[item.stateTag] = Utilities.DummyValue;
            }
        }

        private Dictionary<string, object> LoadStateInternal()
        {
            // The flag is cleared before the rebuild, and the same dictionary is cleared and
            // refilled instead of being replaced.
            stateDirty = false;
            state.Clear();
            LoadState(state);
            return state;
        }
        public abstract BattlePlayer CreateBattlePlayer(GameObject gameObject);
        public abstract int GetAttributeValue(PlayerAttribute attr);

        public Item GetEquippedItem(PlayerItemSlot slot)
        {
            // A slot that is not in ItemSlots yields null instead of throwing.
            int index = System.Array.IndexOf(ItemSlots, slot);
            return index < 0 ? null : equippedItems[index];
        }

        public void SetEquippedItem(PlayerItemSlot slot, Item item)
        {
            int index = System.Array.IndexOf(ItemSlots, slot);
            // A slot this player does not have is ignored, so no achievement is reported for it.
            if (index < 0)
                return;
            equippedItems[index] = item;
            equippedItemsDirty = true;
            // Marks State stale so that the state tags of the new item and the removed item are
            // recomputed.
            RefreshState();
            if (item != null)
            {
                // Achievement: Equipped!
                AchievementManager.ReportAchievement("equipped_1");
            }

            // Progress is counted over all item slots after the change, so unequipping (item null)
            // still reports progress for the items that remain.
            int topClassItems = 0;
            int itemCount = 0;
            foreach (Item i in this.equippedItems)
            {
                if (i == null)
                    continue;
                ++itemCount;
                if (i.isTopClass)
                    ++topClassItems;
            }

            if (itemCount > 0)
            {
                // With 6 slots and 3 items equipped, the reported progress is 0.5; filling every
                // slot reports 1.
                AchievementManager.ReportAchievement("equipped_2", itemCount >= this.equippedItems.Length ? 1f : (float)itemCount / (float)this.equippedItems.Length);
            }

            if (topClassItems > 0)
            {
                AchievementManager.ReportAchievement("equipped_3", topClassItems >= this.equippedItems.Length ? 1f : (float)topClassItems / (float)this.equippedItems.Length);
            }
        }

        public PlayerArmy GetEquippedArmy(int slot)
        {
            if (slot < 0 || slot >= SlotCount)
                return null;
            return slots[slot];
        }

        public void SetEquippedArmy(int slot, PlayerArmy army)
        {
            if (slot < 0 || slot >= SlotCount)
                return;

            bool changed = false;
            if (army != null)
            {
                // Equipping a stack that already sits in another slot moves it: putting the stack
                // from slot 2 into slot 0 empties slot 2. A null army just clears the target slot.
                for (int i = 0; i < SlotCount; i++)
                {
                    if (i != slot && slots[i] == army)
                    {
                        slots[i] = null;
                        changed = true;
                    }
                }
            }
            if (slots[slot] != army)
            {
                slots[slot] = army;
                changed = true;
            }

            // Both the cache invalidation and the event happen only when some slot actually
            // changed.
            if (changed)
            {
                slotsDirty = true;
                if (EquippedArmyChanged != null)
                    EquippedArmyChanged(this, EventArgs.Empty);
            }
        }

        public bool IsArmyEquipped(PlayerArmy army)
        {
            if (army == null)
                return false;
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i] == army)
                    return true;
            }
            return false;
        }

        public int GetAttributeItemBonus(PlayerAttribute playerAttribute)
        {
            int bonus = 0;
            // Sums every matching bonus across all equipped items, so two entries for the same
            // attribute on one item both count.
            for (int i = 0; i < ItemSlots.Length; i++)
            {
                Item item = GetEquippedItem(ItemSlots[i]);
                if (item == null || item.attributeBonuses == null)
                    continue;

                foreach (var attrBonus in item.attributeBonuses)
                {
                    if (attrBonus.attribute == playerAttribute)
                        bonus += attrBonus.value;
                }
            }
            return bonus;
        }

        public void AddXP(int amount)
        {
            // Zero or negative amounts are ignored. This does not level up; ShouldLevelUp and
            // BeginLevelUp handle that separately.
            if (amount <= 0)
                return;
            XP += amount;
            if (XPChanged != null)
                XPChanged(this, EventArgs.Empty);
        }

        public void SetGold(int amount)
        {
            // A negative amount is rejected without notice; the event fires only when the value
            // really changes.
            if (amount < 0)
                return;
            if (Gold != amount)
            {
                Gold = amount;
                if (GoldChanged != null)
                    GoldChanged(this, EventArgs.Empty);
            }
        }

        public void AddGold(int amount)
        {
            if (amount <= 0)
                return;
            Gold += amount;
            if (GoldChanged != null)
                GoldChanged(this, EventArgs.Empty);
        }

        public bool SpendGold(int amount)
        {
            // A non-positive amount counts as a success without touching gold; a failed spend
            // leaves gold unchanged.
            if (amount <= 0)
                return true;
            if (Gold < amount)
                return false;
            Gold -= amount;
            if (GoldChanged != null)
                GoldChanged(this, EventArgs.Empty);
            return true;
        }

        public bool AddSpell(Spell spell)
        {
            if (!spell)
                return false;
            for (int i = 0; i < Spells.Length; i++)
            {
                // A spell already known by className returns true without taking a new slot, but
                // the learn achievement is still reported.
                if (Spells[i] != null && Spells[i].Spell && Spells[i].Spell.className == spell.className)
                {
                    AchievementHelper.LearnSpell(spell);
                    return true;
                }
            }

            // Otherwise the spell takes the first empty slot; false means all slots are full.
            for (int i = 0; i < Spells.Length; i++)
            {
                if (Spells[i] == null)
                {
                    Spells[i] = new PlayerSpell() { Spell = spell };
                    AchievementHelper.LearnSpell(spell);
                    return true;
                }
            }
            return false;
        }

        public int ShouldLevelUp()
        {
            // The new level is the first index at or after Level whose XP threshold is still above
            // the current XP. With thresholds [0, 100, 250, 500], Level 1 and XP 300, the search
            // stops at index 3, so it returns 2. XP past every threshold targets the last index.
            int level = LevelTable.Length - 1;
            for (int i = Level; i < LevelTable.Length; i++)
            {
                if (XP < LevelTable[i].XP)
                {
                    level = i;
                    break;
                }
            }
            if (level <= Level)
                return 0;
            return level - Level;
        }

        protected bool BeginLevelUp()
        {
            // Advances a single level and returns false at the top of the table. The caller loops
            // and then calls EndLevelUp once, so listeners see the final level.
            if (Level >= LevelTable.Length - 1)
                return false;
            Level++;
            return true;
        }

        protected void EndLevelUp()
        {
            if (XPChanged != null)
                XPChanged(this, EventArgs.Empty);
            if (LevelChanged != null)
                LevelChanged(this, EventArgs.Empty);
        }

        public virtual void NewGame()
        {
            // Depends on Configure having run, because AttributeBonuses and equippedItems are used
            // below. A new game starts at level 1.
            Gold = 0;
            XP = 0;
            Level = 1;
            for (int i = 0; i < SlotCount; i++)
            {
                slots[i] = null;
            }
            slotsDirty = true;
            for (int i = 0; i < Spells.Length; i++)
            {
                Spells[i] = null;
            }
            AttributeBonuses.Clear();
            AvailableArmy.Clear();
            GhostMode = false;
            Items.Clear();
            for (int i = 0; i < equippedItems.Length; i++)
            {
                equippedItems[i] = null;
            }
            equippedItemsDirty = true;
            RefreshState();
            DateSaved = System.DateTime.MinValue;
            NotifyHero = false;
        }

        public JValue ToElementary()
        {
            return DoToElementary();
        }

        public void FromElementary(JValue data)
        {
            DoFromElementary(data.Object());
            if (data == null)
                NewGame();
        }

        protected virtual JObject DoToElementary()
        {
            DateSaved = System.DateTime.Now;
            JArray availableArmy = new JArray(AvailableArmy.Count);
            // Has one entry per slot: -1 for an empty slot, otherwise an index into the
            // availableArmy array written here.
            JArray selectedArmy = new JArray(SlotCount);
            for (int i = 0; i < SlotCount; i++)
                selectedArmy.Add((JValue)(-1));
            foreach (PlayerArmy pa in AvailableArmy)
            {
                if (pa == null || pa.Creature == null)
                    continue;
                availableArmy.Add(new JObject()
                {
                    { "creature", (JValue)pa.Creature.className },
                    { "count", (JValue)pa.Count },
                });
                // The index refers to the written array, which skips stacks without a creature.
                // For AvailableArmy [A, B with no creature, C] with C in slot 1, the output is
                // availableArmy [A, C] and selectedArmy[1] = 1.
                int index = System.Array.IndexOf(slots, pa);
                if (index >= 0)
                    selectedArmy[index] = (JValue)(availableArmy.Count - 1);
            }


            // Spells keep their positions, with null for empty slots. The date is written in UTC
            // to the minute, in the same format DoFromElementary parses.
            JObject json = new JObject()
            {
                { "playTime", (JValue)playSeconds },
                { "notifyHero", (JValue)NotifyHero },
                { "gold", (JValue)Gold },
                { "xp", (JValue)XP },
                { "level", (JValue)Level },
                { "availableArmy", availableArmy },
                { "selectedArmy", selectedArmy },
                { "spells", new JArray(Spells.Length).AddArray(Spells, x => x != null && x.Spell != null ? JString.String(x.Spell.className) : null ) },
                { "attributeBonuses", AttributeBonuses.ToElementary() },
                { "dateSaved", (JValue)DateSaved.ToUniversalTime().ToString("yyyy-MM-dd HH:mm") },
            };
            if (GhostMode)
                json["ghostMode"] = (JValue)true;
            JArray items = new JArray(Items.Count);
            foreach (PlayerItem pi in Items)
            {
                if (pi == null || pi.Item == null)
                    continue;
                var item = new JObject()
                {
                    { "name", (JValue)pi.Item.className },
                };
                if (pi.IsNew)
                    item["isNew"] = (JValue)true;
                items.Add(item);
            }
            json["items"] = items;

            // save the equipped items
            var equippedItems = new JObject();
            for (int i = 0; i < this.equippedItems.Length; i++)
            {
                if (this.equippedItems[i] == null)
                    continue;
                // Keys are the lower-cased slot names, which DoFromElementary looks up the same
                // way.
                equippedItems[this.ItemSlots[i].ToString().ToLowerInvariant()] = (JValue)this.equippedItems[i].className;
            }
            json["equippedItems"] = equippedItems;

            return json;
        }

        protected virtual void DoFromElementary(JObject data)
        {
            // Any fraction of a second that has not been counted yet is dropped on load.
            playDelta = 0f;
            playSeconds = data.Int("playTime");

            NotifyHero = data.Bool("notifyHero");
            Gold = data.Int("gold");
            XP = data.Int("xp");
            Level = data.Int("level");
            GhostMode = data.Bool("ghostMode");

            bool dateOkay = false;
            string strDate = data.String("dateSaved");
            if (!string.IsNullOrEmpty(strDate))
            {
                System.DateTime date;
                // The stored time is read as UTC and converted to local time; anything else falls
                // back to MinValue below.
                if (System.DateTime.TryParseExact(strDate, "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out date))
                {
                    DateSaved = date.ToLocalTime();
                    dateOkay = true;
                }
            }
            if (!dateOkay)
            {
                DateSaved = System.DateTime.MinValue;
            }

            AvailableArmy.Clear();
            for (int i = 0; i < SlotCount; i++)
                slots[i] = null;
            slotsDirty = true;
            JArray jsSlots = data.Array("availableArmy");
            JArray selectedArmy = data.Array("selectedArmy");
            // Handles the format that has availableArmy plus selectedArmy indices; the else branch
            // reads the format where each entry of a "slots" array holds a creature and count
            // directly.
            if (jsSlots != null || selectedArmy != null)
            {
                for (int i = 0; i < jsSlots.Count(); i++)
                {
                    JValue item = jsSlots[i];
                    if (item == null)
                        continue;
                    // Unknown creatures are dropped, but matching below uses the saved index i, so
                    // a dropped entry does not shift the slots of later ones.
                    CreatureMetadata creature = CreatureMetadata.Find(item.String("creature"));
                    if (creature == null)
                        continue;
                    PlayerArmy playerArmy = new PlayerArmy()
                    {
                        Creature = creature,
                        Count = item.Int("count"),
                    };
                    AvailableArmy.Add(playerArmy);
                    // Stacks with no creatures stay available but are never put into a slot.
                    if (playerArmy.Count > 0)
                    {
                        // Scans from the highest slot down and stops at the first match, so if
                        // several slots list the same index only the highest one receives the
                        // stack.
                        for (int j = Mathf.Min(SlotCount, selectedArmy.Count()) - 1; j >= 0; j--)
                        {
                            if (selectedArmy.Int(j) == i)
                            {
                                slots[j] = playerArmy;
                                break;
                            }
                        }
                    }
                }
            }
            else if ((jsSlots = data.Array("slots")) != null)
            {
                // In this format each slot entry becomes its own new stack, which is both
                // available and equipped in that slot.
                for (int i = 0; i < SlotCount; i++)
                {
                    var item = i < jsSlots.Count ? jsSlots[i] : null;
                    CreatureMetadata creature = item == null ? null : CreatureMetadata.Find(item.String("creature"));
                    if (creature == null)
                    {
                        slots[i] = null;
                        continue;
                    }
                    AvailableArmy.Add(new PlayerArmy()
                    {
                        Creature = creature,
                        Count = item.Int("count"),
                    });
                    slots[i] = AvailableArmy[AvailableArmy.Count - 1];
                }
            }


            for (int i = 0; i < Spells.Length; i++)
            {
                Spells[i] = null;
            }
            var spells = data.Array("spells");
            if (spells != null)
            {
                for (int i = 0; i < Spells.Length; i++)
                {
                    // Saved entries beyond the spell slot count are ignored, and positions are
                    // kept as saved.
                    JValue item = i < spells.Count ? spells[i] : null;
                    if (item == null)
                        continue;
                    Spells[i] = new PlayerSpell() { Spell = Spell.Find(item.String()) };
                }
            }

            AttributeBonuses.FromElementary(data.Object("attributeBonuses"));

            Items.Clear();
            var items = data.Array("items");
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item == null)
                        continue;
                    string name = item.String("name");
                    if (string.IsNullOrEmpty(name))
                        continue;
                    // Items whose names are not found are dropped from the inventory.
                    UnityEngine.Object prefab = Item.Find(name);
                    if (prefab == null)
                        continue;
                    Items.Add(new PlayerItem()
                    {
                        Item = (Item)prefab,
                        IsNew = item.Bool("isNew"),
                    });
                }
            }

            // load the equipped items
            var equippedItems = data.Object("equippedItems");
            for (int i = 0; i < this.equippedItems.Length; i++)
            {
                string id = equippedItems.String(this.ItemSlots[i].ToString().ToLowerInvariant());

                if (string.IsNullOrEmpty(id))
                {
                    this.equippedItems[i] = null;
                    continue;
                }

                Item equippedItem = null;
                foreach (var item in this.Items)
                    if (item.Item.className == id)
                    {
                        equippedItem = item.Item;
                        break;
                    }

                // An equipped item is restored only if an owned item has that className and fits
                // this slot; otherwise the slot is left empty.
                if (equippedItem == null || equippedItem.slot != this.ItemSlots[i])
                    this.equippedItems[i] = null;
                else
                    this.equippedItems[i] = equippedItem;
            }
            equippedItemsDirty = true;

            // Marks State stale so that it is rebuilt from the newly loaded equipment.
            RefreshState();
        }

        public bool AddCreatures(CreatureMetadata creature, int count)
        {
            foreach (var playerArmy in AvailableArmy)
            {
                // Matching is by className: the count is added to the existing stack, and the
                // method returns true whether or not that stack is equipped.
                if (playerArmy != null && playerArmy.Creature != null && playerArmy.Creature.className == creature.className)
                {
                    playerArmy.Count += count;
                    if (Array.IndexOf(slots, playerArmy) >= 0)
                    {
                        slotsDirty = true;
                        if (EquippedArmyChanged != null)
                            EquippedArmyChanged(this, EventArgs.Empty);
                    }
                    return true;
                }
            }
            // A new stack always joins AvailableArmy; the checks below only decide whether it is
            // also equipped.
            PlayerArmy pa = new PlayerArmy() { Creature = creature, Count = count };
            AvailableArmy.Add(pa);
            // A stack with no usable creatures after the creature's maxCreatures cap is kept
            // available but not equipped.
            if (Mathf.Min(pa.Count, creature.maxCreatures) <= 0)
                return false;

            // Check if we've reached star limit
            int stars = 0;
            for (int i = 0; i < SlotCount; i++)
            {
                var playerArmy = GetEquippedArmy(i);
                if (playerArmy == null || playerArmy.Creature == null)
                    continue;
                stars += playerArmy.Creature.level;
            }
            // Stars are the sum of the levels of the equipped creatures. With MaxStars 10,
            // equipped levels 3 + 4 and a new creature of level 4, 11 > 10, so it is not equipped.
            if (stars + creature.level > MaxStars)
                return false;

            // Takes the first empty slot and returns false if every slot is filled.
            for (int i = 0; i < SlotCount; i++)
            {
                if (slots[i] == null)
                {
                    SetEquippedArmy(i, pa);
                    return true;
                }
            }
            return false;
        }

        public int GetSlotIndexAtPosition(int position)
        {
            // The mapping assumes an odd slot count. With an even count it logs and returns the
            // position unchanged.
            if ((SlotCount % 2) == 0)
            {
                Debug.LogError("Slot count should be even");
                return position;
            }
            int mid = SlotCount / 2;
            if (position == mid)
                return 0;
            int dist = Mathf.Abs(position - mid);
            // Slot 0 is the middle position, and later slots alternate outward, left before right.
            // With 5 slots (mid 2), positions 2, 1, 3, 0, 4 map to slots 0, 1, 2, 3, 4.
            int index = dist * 2 - 1;
            if (position > mid)
                index++;
            return index;
        }

        protected void Configure(PlayerAttribute[] attrs, LevelInfo[] levels, DifficultyInfo[] difficulties, PlayerItemSlot[] itemSlots, DungeonInfo[] dungeons)
        {
            this.LevelTable = levels;
            this.Attributes = attrs;
            // The bonuses object is built with this player.
            AttributeBonuses = new PlayerAttributes(this);

            DifficultyTable = difficulties;
            ItemSlots = itemSlots;

            DungeonTable = dungeons;

            // Sized from itemSlots, so the order of ItemSlots defines equipped indices. Calling
            // Configure again drops every equipped item.
            equippedItems = new Item[itemSlots.Length];
        }
    }

    /// <summary>
    /// A mutable stack shared by AvailableArmy and the slots array, which compares stacks by
    /// reference, so it must be edited in place rather than replaced.
    /// </summary>
    public class PlayerArmy
    {
        public CreatureMetadata Creature;
        public int Count;
    }

    public class PlayerSpell
    {
        public Spell Spell;
    }

    public class PlayerItem
    {
        public Item Item;
        public bool IsNew;
    }
}
