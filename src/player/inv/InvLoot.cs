/*
 * Represents one inventory slot that holds at most one kind of loot at a time: a clothes piece, a
 * food, a misc item or a relic index, where null or -1 marks a kind as absent. Every operation
 * checks the kinds in the same order (clothes, then food, then misc item, then relic), so the
 * first one present decides the behaviour. Use equips or removes clothes, consumes stacked food
 * and misc items, and toggles relics. It raises the player's net-write flags for clothes and relic
 * changes. Drop spawns the loot in the world, and Write and Read save and restore the slot as a
 * type tag followed by its payload.
 */
using System.IO;
using Microsoft.Xna.Framework;

namespace CharlieWin.player.inv
{
    public class InvLoot
    {
        /// <summary>
        /// Type tags written first by Write and switched on by Read. Their values are part of the
        /// saved format, so changing one makes saved data read back as a different kind.
        /// </summary>
        public const int DATA_NONE = 0;
        public const int DATA_CLOTHES = 1;
        public const int DATA_FOOD = 2;
        public const int DATA_RELIC = 3;
        public const int DATA_MISC_ITEM = 4;

        public ClothesEdit.clothes.Clothes clothes;
        public FoodEdit.food.Food food;
        public CharlieWin.loot.miscItems.MiscItem miscItem;
        /// <summary>
        /// Relic index, with -1 meaning the slot holds no relic; Draw, Use, Drop and Write all test
        /// relic &gt; -1.
        /// </summary>
        public int relic = -1;
        public float selFrame;
        public float sellFrame;
        /// <summary>
        /// Inventory position of this entry; character stats store it in clothesInvIdx and
        /// relics.index to record which entry is worn or owns an active relic.
        /// </summary>
        public int ID;
        /// <summary>
        /// Stack size for food, misc items and relics. Use and Drop decrement it and clear the item
        /// once it reaches 0 or below. Clothes never use it, and the constructors do not set it.
        /// </summary>
        public int count;
        /// <summary>
        /// Creates an empty entry: every item field stays null and relic stays -1.
        /// </summary>
        public InvLoot(int ID)
        {
            this.ID = ID;
        }
        /// <summary>
        /// Stores a new Clothes built from the argument rather than the argument itself, so this
        /// entry works on its own instance.
        /// </summary>
        public InvLoot(ClothesEdit.clothes.Clothes clothes, int ID)
        {
            this.clothes = new ClothesEdit.clothes.Clothes(clothes);
            this.ID = ID;
        }
        public InvLoot(FoodEdit.food.Food food, int ID)
        {
            this.food = new FoodEdit.food.Food(food);
            this.ID = ID;
        }
        public InvLoot(CharlieWin.loot.miscItems.MiscItem miscItem, int ID)
        {
            this.miscItem = new CharlieWin.loot.miscItems.MiscItem(miscItem);
            this.ID = ID;
        }
        /// <summary>
        /// Overload taking a relic index; a call with two int arguments picks this one over
        /// InvLoot(int ID).
        /// </summary>
        public InvLoot(int relic, int ID)
        {
            this.relic = relic;
            this.ID = ID;
        }

        /// <summary>
        /// Draws the held item at cVec, with tAlpha scaling both its size and a downward offset.
        /// For example, tAlpha 1 draws a food 5 pixels lower at scale 0.4.
        /// </summary>
        internal void Draw(Vector2 cVec, float tAlpha)
        {
            if (this.clothes != null)
            {
                // Each clothes type gets its own offset, scale and frame number. With altImg set,
                // type 1 uses frame 82 instead of 41, and type 2 uses 80 instead of 60. Types
                // other than 0 to 2 draw nothing.
                switch (this.clothes.type)
                {
                    case 0:
                        CharlieWin.clothes.GameClothesDraw.Draw(
                            this.clothes, cVec + new Vector2(0, tAlpha * 25), tAlpha * 0.45f,
                            40, 0,
                            Game1.textures, Game1.clothes);
                        break;
                    case 1:
                        CharlieWin.clothes.GameClothesDraw.Draw(
                            this.clothes, cVec + new Vector2(0, tAlpha * 14), tAlpha * 0.5f,
                            41 + (this.clothes.altImg ? 41 : 0), 0,
                            Game1.textures, Game1.clothes);
                        break;
                    case 2:
                        CharlieWin.clothes.GameClothesDraw.Draw(
                            this.clothes, cVec + new Vector2(0, tAlpha * 14), tAlpha * 0.65f,
                            60 + (this.clothes.altImg ? 20 : 0), 0,
                            Game1.textures, Game1.clothes);
                        break;
                }
            }
            else if (this.food != null)
            {
                CharlieWin.food.GameFoodDraw.DrawFood(
                    cVec + new Vector2(0, tAlpha * 5), tAlpha * 0.4f,
                    this.food, 1f);
            }
            else if (miscItem != null)
            {
                CharlieWin.loot.miscItems.GameMiscItemDraw.Draw(
                    cVec + new Vector2(0, tAlpha * 5),
                    tAlpha * 0.4f, miscItem);
            }
            else if (relic > -1)
            {
                CharlieWin.loot.RelicMgr.DrawRelic(
                    cVec + new Vector2(0, tAlpha * 5), tAlpha * 0.8f,
                    this.relic, 1f);
            }
        }
        /// <summary>
        /// Applies the item to character me on behalf of player p. The first kind present picks the
        /// branch. A relic that is not equippable, or an empty entry, does nothing.
        /// </summary>
        internal void Use(CharlieWin.character.Character me,
            Player p)
        {
            if (this.clothes != null)
            {
                // When GetGoodEnough rejects the clothes nothing changes at all, not even removal
                // of a piece that is already worn.
                if (!me.stats.GetGoodEnough(this.clothes))
                {
                    return;
                }
                // Set before branching, so any equip or removal below is marked for network write.
                p.net.needsNetWriteClothes = true;
                // If this entry is already worn, using it takes it off. Slots are checked in the
                // order 0, 2, 3, 1, and only the first slot holding this ID is cleared.
                if (me.stats.clothesInvIdx[0]
                    == this.ID)
                {
                    if (Game1.map.specialModeMgr.IsAnimatedInvUse())
                    {
                        me.cAnim.SetAnimation("clothes", true);
                    }
                    me.stats.clothes[0] = null;
                    me.stats.clothesInvIdx[0] = -1;
                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,
                        "wear");
                }
                else if (me.stats.clothesInvIdx[2]
                    == this.ID)
                {
                    if (Game1.map.specialModeMgr.IsAnimatedInvUse())
                    {
                        me.cAnim.SetAnimation("clothes", true);
                    }
                    me.stats.clothes[2] = null;
                    me.stats.clothesInvIdx[2] = -1;
                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,
                        "wear");
                }
                else if (me.stats.clothesInvIdx[3]
                    == this.ID)
                {
                    if (Game1.map.specialModeMgr.IsAnimatedInvUse())
                    {
                        me.cAnim.SetAnimation("clothes", true);
                    }
                    me.stats.clothes[3] = null;
                    me.stats.clothesInvIdx[3] = -1;
                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,
                        "wear");
                }
                else if (me.stats.clothesInvIdx[1]
                    == this.ID)
                {
                    if (Game1.map.specialModeMgr.IsAnimatedInvUse())
                    {
                        me.cAnim.SetAnimation("hat", true);
                    }
                    // Removing from slot 1 puts back the player's stored hair for character
                    // indices 0 to 5 when one exists; otherwise the slot is left empty.
                    if (me.defIdx <= 5)
                    {
                        if (Game1.player.hair[me.defIdx] != null)
                        {
                            me.SetClothes(1,
                                Game1.player.hair[me.defIdx], -1);
                        }
                        else
                        {
                            me.stats.clothes[1]
                                = null;
                        }
                    }
                    else
                    {
                        me.stats.clothes[1]
                            = null;
                    }
                    me.stats.clothesInvIdx[1]
                        = -1;
                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,
                        "wear");
                }
                else
                {
                    // Not worn anywhere, so it is put on. WearClothes decides the slot, and the
                    // loop then marks visible every slot that now carries this ID.
                    InvFunc.WearClothes(me, this.clothes, this.ID);
                    for (int n = 0; n < 4; n++)
                    {
                        if (me.stats.clothesInvIdx[n] == this.ID)
                        {
                            me.stats.clothesVis[n] = true;
                        }
                    }
                }
                // hp is clamped after every clothes change so it never exceeds GetMaxHP.
                if (me.hp > me.GetMaxHP())
                {
                    me.hp = me.GetMaxHP();
                }
            }
            else if (this.food != null)
            {
                // The price is added to the food score before eating, then one unit is used. For
                // example, count 2 becomes 1 and the food stays; count 1 becomes 0 and food is set
                // to null.
                p.score_food += (long)this.food.price;
                InvFunc.EatFood(me, this.food);
                this.count--;
                if (this.count <= 0)
                {
                    this.food = null;
                }
                p.UpdateHealthItem();
                p.tut.LevUpClick();
            }
            else if (this.miscItem != null)
            {
                // The item's catalog definition performs the effect. Only a return value of 1
                // consumes one from the stack; any other result leaves the item untouched.
                int sndID = CharlieWin.loot.miscItems.MiscItemCatalog.itemDef[this.miscItem.def].Use(
                    me, p, this.miscItem);
                if (sndID == 1)
                {
                    this.count--;
                    if (this.count <= 0)
                    {
                        this.miscItem = null;
                    }
                }
            }
            else if (this.relic > -1 && CharlieWin.loot.RelicMgr.relicDesc[this.relic].equippable)
            {
                int n;
                int activeMax;
                // Counts active relics across the whole activated array, to compare against the
                // cap below.
                int count = 0;
                for (n = 0; n < me.stats.relics.activated.Length; n++)
                {
                    if (me.stats.relics.activated[n])
                    {
                        count++;
                    }
                }
                // An active relic used from a different entry only moves ownership to this ID;
                // used from the owning entry, it is switched off.
                if (me.stats.relics.activated[this.relic])
                {
                    p.net.needsNetWriteRelics = true;
                    if (me.stats.relics.index[this.relic] == this.ID)
                    {
                        me.stats.relics.activated[this.relic] = false;
                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "gitthump");
                    }
                    else
                    {
                        me.stats.relics.index[this.relic] = this.ID;
                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "hit");
                    }
                }
                else
                {
                    // The cap starts at 2 and each later unlock check overwrites the earlier ones,
                    // so the last set flag wins. For example, unlock[8] and unlock[14] both set
                    // gives 5, and unlock[20] gives 200.
                    activeMax = 2;
                    if (p.levUp.unlock[8]) activeMax = 3;
                    if (p.levUp.unlock[12]) activeMax = 4;
                    if (p.levUp.unlock[14]) activeMax = 5;
                    if (p.levUp.unlock[17]) activeMax = 6;
                    if (p.levUp.unlock[19]) activeMax = 7;
                    if (p.levUp.unlock[20]) activeMax = 200;
                    // Activation happens only while fewer than activeMax relics are active; at the
                    // cap the use changes nothing and plays no sound.
                    if (count < activeMax)
                    {
                        me.stats.relics.activated[this.relic] = !me.stats.relics.activated[this.relic];
                        me.stats.relics.index[this.relic] = this.ID;
                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,
                            "wear");
                        p.net.needsNetWriteRelics = true;
                    }
                }
            }
        }
        /// <summary>
        /// Spawns the item as world loot at the character's location offset by (0, 10, 110), with a
        /// random velocity. Stacked kinds lose one unit per call, while clothes leave the entry
        /// whole.
        /// </summary>
        internal void Drop(CharlieWin.character.Character me)
        {
            Vector3 vec = me.loc;
            vec += new Vector3(0, 10, 110);
            Vector3 velAvg = CharlieWin.Rand.GetRandomVec3(-250, 250, -100, 100, 200, 400);
            if (this.clothes != null)
            {
                // Worn clothes cannot be dropped: they are spawned and cleared only when none of
                // slots 0 to 3 holds this ID.
                if (me.stats.clothesInvIdx[0] != this.ID
                    && me.stats.clothesInvIdx[1] != this.ID
                    && me.stats.clothesInvIdx[2] != this.ID
                    && me.stats.clothesInvIdx[3] != this.ID)
                {
                    Game1.lootMgr.AddLoot(vec, velAvg, this.clothes);
                    this.clothes = null;
                }
            }
            else if (this.food != null)
            {
                Game1.lootMgr.AddLoot(vec, velAvg, this.food);
                this.count--;
                if (this.count <= 0)
                {
                    this.food = null;
                }
            }
            else if (this.miscItem != null)
            {
                Game1.lootMgr.AddLoot(vec, velAvg, this.miscItem);
                this.count--;
                if (this.count <= 0)
                {
                    this.miscItem = null;
                }
            }
            else if (this.relic > -1)
            {
                Game1.lootMgr.AddLoot(vec, velAvg, this.relic);
                this.count--;
                if (this.count <= 0)
                {
                    this.relic = -1;
                }
            }
        }
        /// <summary>
        /// Returns true only for food with zero strength, speed, defense and anarchi and positive
        /// hp; in that case Use consumes one unit first.
        /// </summary>
        internal bool UseHealth(CharlieWin.character.Character me,
            Player p)
        {
            if (this.food != null)
            {
                if (this.food.strength == 0
                    && this.food.speed == 0
                    && this.food.defense == 0
                    && this.food.anarchi == 0
                    && this.food.hp > 0)
                {
                    Use(me, p);
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Same test as UseHealth, but it requires positive mp instead of hp.
        /// </summary>
        internal bool UseMP(CharlieWin.character.Character me,
            Player p)
        {
            if (this.food != null)
            {
                if (this.food.strength == 0
                    && this.food.speed == 0
                    && this.food.defense == 0
                    && this.food.anarchi == 0
                    && this.food.mp > 0)
                {
                    Use(me, p);
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Saves a tag, then a payload. Clothes write master data and attributes with no count.
        /// Food writes count, then the food. Misc items write count, def and flags, then whatever
        /// the def's catalog entry adds. Relics write count and index. An empty entry writes only
        /// the tag.
        /// </summary>
        internal void Write(BinaryWriter writer)
        {
            if (this.clothes != null)
            {
                writer.Write(InvLoot.DATA_CLOTHES);
                this.clothes.WriteMaster(writer);
                this.clothes.attribs.Write(writer);
            }
            else if (this.food != null)
            {
                writer.Write(InvLoot.DATA_FOOD);
                writer.Write(this.count);
                this.food.Write(writer);
            }
            else if (this.miscItem != null)
            {
                writer.Write(InvLoot.DATA_MISC_ITEM);
                writer.Write(this.count);
                writer.Write(this.miscItem.def);
                writer.Write(this.miscItem.flags);
                CharlieWin.loot.miscItems.MiscItemCatalog.itemDef[this.miscItem.def].Write(
                    writer, this.miscItem);
            }
            else if (this.relic > -1)
            {
                writer.Write(InvLoot.DATA_RELIC);
                writer.Write(this.count);
                writer.Write(this.relic);
            }
            else
            {
                writer.Write(InvLoot.DATA_NONE);
            }
        }
        /// <summary>
        /// Reverses Write field for field and clears the other kinds, so only the kind just read
        /// remains. Clothes leave count as it was, and a tag outside the five constants changes
        /// nothing.
        /// </summary>
        internal void Read(BinaryReader reader)
        {
            int data = reader.ReadInt32();
            switch (data)
            {
                case InvLoot.DATA_NONE:
                    this.relic = -1;
                    this.food = null;
                    this.clothes = null;
                    this.miscItem = null;
                    break;
                case InvLoot.DATA_CLOTHES:
                    this.clothes = new ClothesEdit.clothes.Clothes();
                    this.clothes.ReadMaster(reader);
                    this.clothes.attribs.Read(reader);
                    this.relic = -1;
                    this.food = null;
                    this.miscItem = null;
                    break;
                case InvLoot.DATA_MISC_ITEM:
                    // def must be read before the catalog call, since it selects which definition
                    // reads the rest of the payload.
                    this.miscItem = new CharlieWin.loot.miscItems.MiscItem(0, 0);
                    this.count = reader.ReadInt32();
                    this.miscItem.def = reader.ReadInt32();
                    this.miscItem.flags = reader.ReadInt32();
                    CharlieWin.loot.miscItems.MiscItemCatalog.itemDef[this.miscItem.def].Read(
                        reader, this.miscItem);
                    this.relic = -1;
                    this.food = null;
                    this.clothes = null;
                    break;
                case InvLoot.DATA_FOOD:
                    this.food = new FoodEdit.food.Food();
                    this.count = reader.ReadInt32();
                    this.food.Read(reader);
                    this.relic = -1;
                    this.clothes = null;
                    this.miscItem = null;
                    break;
                case InvLoot.DATA_RELIC:
                    this.count = reader.ReadInt32();
                    this.relic = reader.ReadInt32();
                    this.food = null;
                    this.clothes = null;
                    this.miscItem = null;
                    break;
            }
        }
        /// <summary>
        /// For each slot wearing this entry, flips its visibility and calls WearClothes again.
        /// Unworn clothes and other kinds are ignored.
        /// </summary>
        internal void ToggleVis(CharlieWin.character.Character me)
        {
            if (this.clothes != null)
            {
                for (int n = 0; n < 4; n++)
                {
                    if (me.stats.clothesInvIdx[n] == this.ID)
                    {
                        me.stats.clothesVis[n]
                            = !me.stats.clothesVis[n];
                        InvFunc.WearClothes(me, this.clothes, this.ID);
                    }
                }
            }
        }
        /// <summary>
        /// Two misc items match when both are present and share def and flags; count is not
        /// compared.
        /// </summary>
        internal bool CheckMatch(CharlieWin.loot.miscItems.MiscItem miscItem)
        {
            if (miscItem == null)
            {
                return false;
            }
            if (this.miscItem == null)
            {
                return false;
            }
            if (this.miscItem.def == miscItem.def)
            {
                return this.miscItem.flags == miscItem.flags;
            }
            return false;
        }
        /// <summary>
        /// Food matches on every listed field, with the names compared through string Equals. If
        /// the argument is a pure restorer (positive hp or mp and no positive strength, speed,
        /// anarchi or defense), it never matches; for example, hp 20 with all stats 0 returns
        /// false.
        /// </summary>
        internal bool CheckMatch(FoodEdit.food.Food food)
        {
            if (food == null)
            {
                return false;
            }
            if (this.food == null)
            {
                return false;
            }
            if (food.hp > 0 || food.mp > 0)
            {
                if (food.strength <= 0
                    && food.speed <= 0
                    && food.anarchi <= 0
                    && food.defense <= 0)
                {
                    return false;
                }
            }
            return this.food.name.Equals(food.name)
                && this.food.price == food.price
                && this.food.image == food.image
                && this.food.eatenImage == food.eatenImage
                && this.food.anarchi == food.anarchi
                && this.food.defense == food.defense
                && this.food.hp == food.hp
                && this.food.speed == food.speed
                && this.food.strength == food.strength
                && this.food.type == food.type
                && this.food.mp == food.mp;
        }
    }
}
