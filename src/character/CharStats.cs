/*
 * Tracks one character's raw stats, equipped clothes, tattoos, granted magic, button-slot
 * assignments and relics, and turns them into combat values such as attack factors, max HP, crit
 * and cooldown. Many getters start from the raw stat array or a base constant, add the attributes
 * of each non-null equipped item, then fold in a relic value, so changing equipment shifts every
 * derived value at once. Only characters created with an ID below 4 get tattoo, magic, slot and
 * relic arrays; for other owners those stay null, and several methods check me.ID before touching
 * them. Tattoo changes made through ClearTattoos, AddTattoo and SetTattoo raise the player's
 * needsNetWriteStats flag, and the state is serialized both to a BinaryWriter and to network
 * PacketWriters, each in a fixed field order its reader must follow. The static level tables must
 * be filled by PopulateLevelFac before XP values are computed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using System.IO;
using CharlieWin.netplay;
using ClothesEdit.clothes;
using MonsterEdit.monsters;

namespace CharlieWin.character
{
    /// <summary>
    /// Built once per Character; the ID given to the constructor decides whether the player-only
    /// arrays exist, while later methods test the owner's me.ID instead.
    /// </summary>
    public class CharStats
    {
        /// <summary>
        /// Equipped items by slot 0 to 3; entries start null, which means an empty slot, and every
        /// attribute scan below skips nulls.
        /// </summary>
        public ClothesEdit.clothes.Clothes[] clothes = new ClothesEdit.clothes.Clothes[4];
        public ClothesEdit.clothes.Clothes hair = new ClothesEdit.clothes.Clothes();
        /// <summary>
        /// Inventory item index per equipped item, -1 when none; SetClothes stores into it by the
        /// item's type, the network code by slot.
        /// </summary>
        public int[] clothesInvIdx = new int[] { -1, -1, -1, -1 };
        /// <summary>
        /// Per-slot visibility flags; they are saved, copied and sent but not read by any
        /// calculation here.
        /// </summary>
        public bool[] clothesVis = new bool[] { true, true, true, true };
        /// <summary>
        /// Owning character; an ID below 4 enables tattoos, magic and clothes bonuses, and only
        /// GetStat checks it for null.
        /// </summary>
        private Character me;

        //any individual clothes item
        public const int CLOTHES_SHIRT = 0;
        /// <summary>
        /// Slot 1 is the one NetReadClothes refills from the player's hair when a remote update
        /// empties it.
        /// </summary>
        public const int CLOTHES_HAT = 1;

        //character stats
        public const int STAT_STRENGTH = 0;
        public const int STAT_SPEED = 1;
        public const int STAT_DEFENSE = 2;
        public const int STAT_ANARCHI = 3;
        public const int STAT_HP = 4;
        public const int STAT_MP = 5;

        //character status
        public int[] stat = new int[6];

        /// <summary>
        /// Each base is the divisor in GetStatFac and the offset in GetGoodEnough, so a raw stat of
        /// 0 gives a factor of exactly 1.
        /// </summary>
        private const float STRENGTH_BASE = 100;
        private const float SPEED_BASE = 100;
        private const float DEFENSE_BASE = 100;
        private const float AWESOME_BASE = 100;

        /// <summary>
        /// Indexed by STAT_STRENGTH through STAT_ANARCHI only; with four entries, GetStatFac
        /// accepts indices 0 to 3, and AWESOME_BASE sits at the STAT_ANARCHI index.
        /// </summary>
        private float[] statBase = new float[] { STRENGTH_BASE, SPEED_BASE, DEFENSE_BASE, AWESOME_BASE };

        /// <summary>
        /// Created only in the constructor branch for IDs below 4, so it stays null otherwise;
        /// Reset is the one method here that checks it for null.
        /// </summary>
        public CharRelics relics;

        /// <summary>
        /// Indices into the tattoo array; the magic id a tattoo unlocks is its index plus one, as
        /// AddTattoo and HasMagic assume, while upper arm's index 0 doubles as the always-present
        /// magic id 0.
        /// </summary>
        public const int TATTOO_UPPER_ARM = 0;
        public const int TATTOO_WRIST = 1;
        public const int TATTOO_BELLY = 2;
        public const int TATTOO_ELBOW = 3;
        public const int TATTOO_CHEST = 4;
        public const int TATTOO_FIST = 5;
        public const int TATTOO_BACK = 6;

        public const string STR_TATTOO_BELLY = "tattoo_belly";
        public const string STR_TATTOO_BELLYFLIP = "tattoo_bellyflip";
        public const string STR_TATTOO_CHEST = "tattoo_chest";
        public const string STR_TATTOO_BACK = "tattoo_back";
        public const string STR_TATTOO_ELBOW = "tattoo_elbow";
        public const string STR_TATTOO_FIST = "tattoo_fist";
        public const string STR_TATTOO_UPPERARM = "tattoo_upperarm";
        public const string STR_TATTOO_WRIST = "tattoo_wrist";

        //specific character info
        public bool[] tattoo;

        /// <summary>
        /// Indices into specialSlot. Only the first four are sent by NetWriteStats; COUNTER and
        /// TEAMUP travel only through Write, Read and CopyFrom. COMBO_MAGIC is both a magic id and
        /// the last index of magic.
        /// </summary>
        public const int SPECIAL_SLOT_X = 0;
        public const int SPECIAL_SLOT_Y = 1;
        public const int SPECIAL_SLOT_A = 2;
        public const int SPECIAL_SLOT_B = 3;
        public const int SPECIAL_SLOT_COUNTER = 4;
        public const int SPECIAL_SLOT_TEAMUP = 5;
        public const int COMBO_MAGIC = 8;

        /// <summary>
        /// magic lists granted magic ids with -1 for a free entry; specialSlot maps each button
        /// slot to a magic id with -1 for unassigned. Both exist only for IDs below 4.
        /// </summary>
        public int[] magic;
        public int[] specialSlot;

        //these are used by monsters
        public int monsterFire = 0;
        public int monsterLightning = 0;
        public int monsterPoison = 0;
        public int monsterAcid = 0;
        public int monsterFrost = 0;
        public int monsterDarkfire = 0;

        /// <summary>
        /// Shared 100-entry tables filled by PopulateLevelFac, which must run before
        /// GetLevelXPValue reads them; level is this instance's own level, used by GetVal and set
        /// for monsters by SetFromMonsterDef.
        /// </summary>
        public static float[] levelFac;
        public static float[] levelHPFac;
        public static int[] levelUp;
        public int level = 1;

        /// <summary>
        /// levelFac doubles every 4 levels (2^(i/4)) and levelHPFac grows as 2^(0.22 i); levelUp
        /// holds a running XP total where each step is round(5 * 2^(i/4)) * 20. Trace: i=0 gives
        /// 5*20 = 100; i=1 gives round(5.95) = 6, so 120 and a total of 220; i=2 gives 7, so 140
        /// and a total of 360.
        /// </summary>
        public static void PopulateLevelFac()
        {
            levelFac = new float[100];
            levelHPFac = new float[100];
            for (int i = 0; i < levelFac.Length; i++)
            {
                levelFac[i] = (float)(Math.Pow(2, ((float)i) * .25));
            }
            for (int i = 0; i < levelHPFac.Length; i++)
            {
                levelHPFac[i] = (float)(Math.Pow(2, ((float)i) * .22));
            }

            levelUp = new int[100];
            for (int i = 0; i < levelUp.Length; i++)
            {
                double k = (float)(Math.Pow(2, ((float)i) * .25)) * 5;
                k = Math.Round(k);
                levelUp[i] = (int)(k * 20);
                // The running sum makes levelUp[i] the total of all steps up to i rather than the
                // step itself.
                if (i > 0)
                    levelUp[i] += levelUp[i - 1];
            }
        }

        /// <summary>
        /// Returns the victim level's step from levelUp divided by 20, which is the rounded 5 *
        /// 2^(level/4), then halves it once if the killer outlevels the victim and again if by two
        /// or more. Example: victim level 4 gives 200/20 = 10; a killer at level 6 gets 10/2 = 5,
        /// then 5/2 = 2 by integer division.
        /// </summary>
        public static int GetLevelXPValue(int myLevel, int victimLevel)
        {
            int victimLevelClamp = victimLevel;
            // Victim levels above 59 use level 59's value; the halving checks below still compare
            // against the unclamped level.
            if (victimLevelClamp > 59)
                victimLevelClamp = 59;

            int baseXP = levelUp[victimLevelClamp];

            // Level 0 has no previous entry, so its step is the first total itself, 100.
            if (victimLevelClamp > 0)
                baseXP = levelUp[victimLevelClamp] - levelUp[victimLevelClamp - 1];

            baseXP /= 20;

            if (myLevel > victimLevel)
                baseXP /= 2;
            if (myLevel > victimLevel + 1)
                baseXP /= 2;
            if (baseXP < 1)
                baseXP = 1;

            return baseXP;
        }

        /// <summary>
        /// Maps a magic id to whether the owner may use it. Ids 0 and COMBO_MAGIC are always
        /// available to player characters, ids 1 to 7 need the tattoo at id - 1, and non-player
        /// owners have none. Example: id 3 checks tattoo[2], the belly tattoo.
        /// </summary>
        public bool HasMagic(int i)
        {
            if (me.ID >= 4)
                return false;

            if (i == COMBO_MAGIC)
                return true;

            if (i == TATTOO_UPPER_ARM)
                return true;

            // Ids 9 and up are rejected before the tattoo lookup, which has only 7 entries.
            if (i > 7)
                return false;

            return tattoo[i - 1];
        }

        /// <summary>
        /// Player IDs below 4 get relics, 7 tattoo flags, 9 magic entries and 6 special slots;
        /// other owners keep those fields null. Clothes, stats and visibility arrays exist for
        /// every owner.
        /// </summary>
        public CharStats(Character c, int ID)
        {
            me = c;

            if (ID < 4)
            {
                relics = new CharRelics();
                tattoo = new bool[7];

                specialSlot = new int[6];
                magic = new int[9];
                for (int i = 0; i < magic.Length; i++)
                {
                    magic[i] = -1;
                }

                // Starting loadout: magic ids 0 and 8 are always granted, slot X holds id 0 and
                // TEAMUP holds the combo magic. COUNTER is not assigned and keeps the array
                // default 0. ClearTattoos repeats this same layout.
                magic[TATTOO_UPPER_ARM] = TATTOO_UPPER_ARM;
                magic[COMBO_MAGIC] = COMBO_MAGIC;

                specialSlot[0] = TATTOO_UPPER_ARM;
                specialSlot[1] = -1;
                specialSlot[2] = -1;
                specialSlot[3] = -1;
                specialSlot[5] = COMBO_MAGIC;
            }
        }

        /// <summary>
        /// Finds the Player owning this character through Game1.gamerPlayerMap and returns five
        /// times its squiddlus level; a character with no mapped player gets 0.
        /// </summary>
        public int GetLevdStatMax()
        {
            Player p = Game1.gamerPlayerMap.GetPlayer(me);

            if (p != null)
                return GetLevdStatMax(p.squiddlus.level);

            return 0;
        }

        public static int GetLevdStatMax(int level)
        {
            // Example: level 10 allows 50.
            return level * 5;
        }

        /// <summary>
        /// Softly maps a value onto the curve level^1.25: within 1 of the curve the curve value is
        /// returned, above it the result climbs toward the next level's value, below it falls
        /// toward the previous level's, never reaching either. Example at level 1: curve 1, next
        /// 2^1.25 ≈ 2.378; i = 3 gives delta 2, factor 1 - 1/3, result ≈ 1.92.
        /// </summary>
        public float GetVal(float i)
        {
            double pow = 1.25d;

            float levStat = (float)Math.Pow(level, pow);
            float delta = i - levStat;

            if (delta < 1 && delta > -1)
                return levStat;

            if (delta > 0)
            {
                // At delta = 1 the factor is 0.5, halfway to the next level's value.
                return levStat + (1 - (1 / (delta + 1))) * ((float)Math.Pow(level + 1, pow) - levStat);
            }
            if (delta < 0)
            {
                // For delta of -1 or less the factor -1 - 1/(delta - 1) runs from -0.5 at delta =
                // -1 toward -1 as delta falls.
                return levStat + (-1 - (1 / (delta - 1))) * (levStat - (float)Math.Pow(level - 1, pow));
            }

            // Reached only when delta is NaN, since every other value falls into a branch above.
            return levStat;
        }

        /// <summary>
        /// Removes every tattoo and restores the constructor's starting magic and special-slot
        /// layout, then flags the player so its stats are resent. Slot COUNTER keeps whatever it
        /// held. Needs a player-owned instance, since it writes the tattoo and magic arrays.
        /// </summary>
        public void ClearTattoos(Player p)
        {
            for (int i = 0; i < tattoo.Length; i++)
            {
                tattoo[i] = false;
            }

            for (int i = 0; i < magic.Length; i++)
            {
                magic[i] = -1;
            }

            magic[TATTOO_UPPER_ARM] = TATTOO_UPPER_ARM;
            magic[COMBO_MAGIC] = COMBO_MAGIC;

            specialSlot[0] = TATTOO_UPPER_ARM;
            specialSlot[1] = -1;
            specialSlot[2] = -1;
            specialSlot[3] = -1;
            specialSlot[5] = COMBO_MAGIC;

            p.net.needsNetWriteStats = true;
        }

        /// <summary>
        /// Grants tattoo i and registers its magic id i + 1: the id goes into the first free magic
        /// entry and, if a button slot is unassigned, into the first such slot as well. Example on
        /// a fresh character: AddTattoo(2) stores 3 in magic[1] and specialSlot[1].
        /// </summary>
        public void AddTattoo(int i, Player p)
        {
            tattoo[i] = true;

            p.net.needsNetWriteStats = true;

            for (int j = 0; j < magic.Length; j++)
            {
                // Entries fill from the front, so meeting the id before any free entry means it is
                // already granted and nothing is added.
                if (magic[j] == (i + 1))
                    break;

                if (magic[j] == -1)
                {
                    magic[j] = i + 1;

                    // When no special slot is -1, the magic is granted but left off every button.
                    for (int k = 0; k < specialSlot.Length; k++)
                    {
                        if (specialSlot[k] == -1)
                        {
                            specialSlot[k] = magic[j];
                            break;
                        }
                    }
                    // Only the first free magic entry is filled; with none free, the tattoo flag
                    // is set but no magic id is recorded.
                    break;
                }
            }
        }

        /// <summary>
        /// Copies tattoo, stat, inventory-index, visibility, magic and special-slot values element
        /// by element into this instance's existing arrays, then the relics; equipped clothes,
        /// level and monster fields are not copied. Both instances need the player-only arrays.
        /// </summary>
        public void CopyFrom(CharStats src)
        {
            for (int i = 0; i < tattoo.Length; i++)
            {
                tattoo[i] = src.tattoo[i];
            }

            for (int i = 0; i < stat.Length; i++)
            {
                stat[i] = src.stat[i];
            }

            for (int i = 0; i < clothesInvIdx.Length; i++)
            {
                clothesInvIdx[i] = src.clothesInvIdx[i];
            }

            for (int i = 0; i < clothesVis.Length; i++)
            {
                clothesVis[i] = src.clothesVis[i];
            }

            for (int i = 0; i < magic.Length; i++)
            {
                magic[i] = src.magic[i];
            }

            for (int i = 0; i < specialSlot.Length; i++)
            {
                specialSlot[i] = src.specialSlot[i];
            }

            relics.CopyFrom(src.relics);
        }

        /// <summary>
        /// Binary layout with no length prefixes: 7 tattoo bools, 6 special-slot ints, 9 magic
        /// ints, 6 stat ints, 4 inventory ints, 4 visibility bools, then the relics' own data. Read
        /// must consume the same order and counts, so resizing any array changes the format.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            for (int i = 0; i < tattoo.Length; i++)
            {
                writer.Write(tattoo[i]);
            }
            for (int i = 0; i < specialSlot.Length; i++)
            {
                writer.Write(specialSlot[i]);
            }
            for (int i = 0; i < magic.Length; i++)
            {
                writer.Write(magic[i]);
            }
            for (int i = 0; i < stat.Length; i++)
            {
                writer.Write(stat[i]);
            }
            for (int i = 0; i < clothesInvIdx.Length; i++)
            {
                writer.Write(clothesInvIdx[i]);
            }
            for (int i = 0; i < clothesVis.Length; i++)
            {
                writer.Write(clothesVis[i]);
            }

            relics.Write(writer);
        }

        /// <summary>
        /// Reads back in Write's exact order into the existing arrays, whose lengths decide how
        /// many values are taken.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            for (int i = 0; i < tattoo.Length; i++)
            {
                tattoo[i] = reader.ReadBoolean();
            }
            for (int i = 0; i < specialSlot.Length; i++)
            {
                specialSlot[i] = reader.ReadInt32();
            }
            for (int i = 0; i < magic.Length; i++)
            {
                magic[i] = reader.ReadInt32();
            }
            for (int i = 0; i < stat.Length; i++)
            {
                stat[i] = reader.ReadInt32();
            }
            for (int i = 0; i < clothesInvIdx.Length; i++)
            {
                clothesInvIdx[i] = reader.ReadInt32();
            }
            for (int i = 0; i < clothesVis.Length; i++)
            {
                clothesVis[i] = reader.ReadBoolean();
            }

            relics.Read(reader);
        }

        /// <summary>
        /// Non-player owners always report no tattoo, since they have no tattoo array.
        /// </summary>
        public bool GetTattoo(int ID)
        {
            if (me.ID >= 4)
                return false;

            return tattoo[ID];
        }

        /// <summary>
        /// The resend flag is raised before the owner check, so a non-player owner still marks the
        /// player while nothing changes. Unlike AddTattoo, this leaves magic and special slots
        /// alone.
        /// </summary>
        public void SetTattoo(int ID, bool val, Player p)
        {
            p.net.needsNetWriteStats = true;

            if (me.ID >= 4)
                return;

            tattoo[ID] = val;
        }

        /// <summary>
        /// Strength factor alone; GetStatFac gives (100 + stat) / 100, so strength 50 makes 1.5.
        /// </summary>
        public float GetBluntAttack()
        {
            return GetStatFac(STAT_STRENGTH);
        }

        /// <summary>
        /// Mean of the strength and speed factors: 1.5 and 1.1 give 1.3.
        /// </summary>
        public float GetSpeedAttack()
        {
            return (GetStatFac(STAT_STRENGTH) + GetStatFac(STAT_SPEED)) / 2f;
        }

        /// <summary>
        /// Weights the anarchi factor twice as much as strength: strength 1.0 and anarchi 1.6 give
        /// (1.0 + 3.2) / 3 = 1.4.
        /// </summary>
        public float GetAwesomeAttack()
        {
            return (GetStatFac(STAT_STRENGTH) + GetStatFac(STAT_ANARCHI) * 2f) / 3f;
        }

        public float GetAwesomeMagic()
        {
            return GetStatFac(STAT_ANARCHI);
        }

        /// <summary>
        /// A defense factor of 1, meaning no defense, gives 300 HP; each 100 defense adds 100 HP.
        /// </summary>
        public float GetMaxHP()
        {
            return GetStatFac(STAT_DEFENSE) * 100f + 200f;
        }

        /// <summary>
        /// Anarchi 0 gives 110 MP; each 100 anarchi adds 10 MP.
        /// </summary>
        public float GetMaxMP()
        {
            return 100 + GetStatFac(STAT_ANARCHI) * 10f;
        }

        /// <summary>
        /// Uses the boosted stats rather than factors: defense 40, speed 20 and anarchi 20 give (40
        /// + 5 + 5) / 100 = 0.5.
        /// </summary>
        public float GetDefense()
        {
            return (GetStat(STAT_DEFENSE) + GetStat(STAT_SPEED) / 4f + GetStat(STAT_ANARCHI) / 4f) / 100f;
        }

        /// <summary>
        /// Includes clothes and relic bonuses through GetStat; idx must be 0 to 3 because statBase
        /// has four entries.
        /// </summary>
        public float GetStatFac(int idx)
        {
            return (statBase[idx] + GetStat(idx)) / statBase[idx];
        }

        /// <summary>
        /// Scales how far the speed factor sits from 1: speed factor 1.5 with fac 0.5 gives 1.25,
        /// and fac 0 always gives 1.
        /// </summary>
        public float GetSpeedAdjust(float fac)
        {
            float speedFac = GetStatFac(1);
            return (speedFac - 1) * fac + 1;
        }

        /// <summary>
        /// Starts at 1 and adds power / 100 for every special attribute of type 17 on equipped
        /// clothes; two such attributes of power 20 give 1.4.
        /// </summary>
        public float GetFoodPower()
        {
            float ret = 1;

            for (int j = 0; j < this.clothes.Length; j++)
            {
                if (this.clothes[j] == null)
                    continue;

                for (int i = 0; i < this.clothes[j].attribs.attribSpecial.Length; i++)
                {
                    if (this.clothes[j].attribs.attribSpecial[i].type == 17)
                    {
                        ret += this.clothes[j].attribs.attribSpecial[i].power / 100f;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Raw stat plus, for player owners, the matching attribute of every equipped item; anarchi
        /// is then multiplied by the relics' energy, so its clothes bonus is scaled too. Example:
        /// raw strength 10 with items giving 5 and 7 returns 22.
        /// </summary>
        public float GetStat(int idx)
        {
            float retval = stat[idx];

            // With no owner or a non-player owner, only the raw stat is returned, without clothes
            // or relics.
            if (me == null)
                return retval;

            if (me.ID >= 4)
                return retval;

            for (int i = 0; i < clothes.Length; i++)
            {
                ClothesEdit.clothes.Clothes c = clothes[i];

                if (c == null)
                    continue;

                // HP and MP have no case, so clothes never change them.
                switch(idx)
                {
                    case STAT_STRENGTH:
                        retval += c.attribs.strength;
                        break;

                    case STAT_SPEED:
                        retval += c.attribs.speed;
                        break;

                    case STAT_DEFENSE:
                        retval += c.attribs.defense;
                        break;

                    case STAT_ANARCHI:
                        retval += c.attribs.awesome;
                        break;
                }
            }

            // Example: raw anarchi 20 plus 10 from clothes, with energy 1.5, returns 45.
            if (idx == STAT_ANARCHI)
                retval *= relics.GetEnergy();

            return retval;
        }

        /// <summary>
        /// Equips a copy of the given item in slot idx, records its catalog index, applies band
        /// effects and stores itemID in clothesInvIdx under the item's type. A null item leaves the
        /// slot untouched.
        /// </summary>
        internal void SetClothes(int idx, ClothesEdit.clothes.Clothes clothes, int itemID)
        {
            if (clothes != null)
            {
                this.clothes[idx] = new ClothesEdit.clothes.Clothes(clothes);
                this.clothes[idx].clothesCatalogIdx = Game1.clothes.GetClothesIdx(clothes);
                CharlieWin.player.BandManager.ApplyBand(idx, clothes,me,this);
                clothesInvIdx[this.clothes[idx].type] = itemID;
            }
        }

        /// <summary>
        /// Empties every clothes slot, zeroes raw stats and deactivates relics when present;
        /// tattoos, magic, special slots, inventory indices and level stay as they are.
        /// </summary>
        internal void Reset()
        {
            for (int i = 0; i < clothes.Length; i++)
            {
                clothes[i] = null;
            }

            for (int i = 0; i < stat.Length; i++)
            {
                stat[i] = 0;
            }

            if (relics != null)
            {
                for (int i = 0; i < relics.activated.Length; i++)
                {
                    relics.activated[i] = false;
                }
            }
        }

        /// <summary>
        /// Loads a monster's levelled stats, elemental defenses and level. Speed comes from the
        /// plain speed field, and STAT_MP is not set here.
        /// </summary>
        internal void SetFromMonsterDef(MonsterDef monsterDef)
        {
            stat[STAT_HP] = monsterDef.mhpLevd;
            stat[STAT_ANARCHI] = monsterDef.awesomeLevd;
            stat[STAT_DEFENSE] = monsterDef.defenseLevd;
            stat[STAT_STRENGTH] = monsterDef.strengthLevd;
            stat[STAT_SPEED] = monsterDef.speed;
            monsterPoison = monsterDef.defensePoisonLevd;
            monsterFire = monsterDef.defenseFireLevd;
            monsterLightning = monsterDef.defenseLightningLevd;
            monsterAcid = monsterDef.defenseAcidLevd;
            monsterFrost = monsterDef.defenseFrostLevd;
            monsterDarkfire = monsterDef.defenseDarkFireLevd;
            level = monsterDef.level;
        }


        /// <summary>
        /// Base 0.05 plus 0.05 per power point of each type-14 attribute, with the relics' value
        /// added on top. Example: power 2 gives 0.15 before relics.
        /// </summary>
        internal float GetCrit()
        {
            float ret = .05f;

            for (int i = 0; i < this.clothes.Length; i++)
            {
                if (this.clothes[i] == null)
                    continue;

                ClothesAttribs attribs = this.clothes[i].attribs;

                for (int j = 0; j < attribs.attribSpecial.Length; j++)
                {
                    int type = attribs.attribSpecial[j].type;
                    if (type == 14)
                    {
                        ret += attribs.attribSpecial[j].power * .05f;
                    }
                }
            }

            return ret + relics.GetCrit();
        }

        /// <summary>
        /// Each type-11 attribute lowers the factor by power percent, additively across items; the
        /// relics' factor then multiplies the total. Powers 10 and 15 give 0.75 times the relic
        /// value. The sum is not clamped, so powers totalling 100 or more reach zero or below.
        /// </summary>
        internal float GetCooldown()
        {
            //multiplicative
            float ret = 1f;

            for (int i = 0; i < this.clothes.Length; i++)
            {
                if (this.clothes[i] == null)
                    continue;

                ClothesAttribs attribs = this.clothes[i].attribs;

                for (int j = 0; j < attribs.attribSpecial.Length; j++)
                {
                    int type = attribs.attribSpecial[j].type;
                    if (type == 11)
                    {
                        ret -= attribs.attribSpecial[j].power * .01f;
                    }
                }
            }

            return ret * relics.GetCooldown();
        }

        /// <summary>
        /// Clothes are not consulted: the result is always 0.05 plus the relics' piercing.
        /// </summary>
        internal float GetPiercing()
        {
            float ret = .05f;

            return ret + relics.GetPiercing();
        }

        /// <summary>
        /// Starts at 1, adds 0.1 per power point of type-10 attributes, then adds the relics'
        /// value; power 3 gives 1.3 plus relics.
        /// </summary>
        internal float GetKnockback()
        {
            float ret = 1f;

            for (int i = 0; i < this.clothes.Length; i++)
            {
                if (this.clothes[i] == null)
                    continue;

                ClothesAttribs attribs = this.clothes[i].attribs;

                for (int j = 0; j < attribs.attribSpecial.Length; j++)
                {
                    int type = attribs.attribSpecial[j].type;
                    if (type == 10)
                    {
                        ret += attribs.attribSpecial[j].power * .1f;
                    }
                }
            }

            return ret + relics.GetKnockback();
        }

        /// <summary>
        /// Starts at 0, adds power / 100 for type-9 attributes, then the relics' value; power 5
        /// gives 0.05 plus relics.
        /// </summary>
        internal float GetLeech()
        {
            float ret = 0;

            for (int i = 0; i < this.clothes.Length; i++)
            {
                if (this.clothes[i] == null)
                    continue;

                ClothesAttribs attribs = this.clothes[i].attribs;

                for (int j = 0; j < attribs.attribSpecial.Length; j++)
                {
                    int type = attribs.attribSpecial[j].type;
                    if (type == 9)
                    {
                        ret += attribs.attribSpecial[j].power * .01f;
                    }
                }
            }

            return ret + relics.GetLeech();
        }

        /// <summary>
        /// Checks an item's stat requirements: types 18 to 21 demand strength, speed, defense and
        /// anarchi respectively, compared as base 100 plus the owner's raw stat, without clothes or
        /// relic bonuses. Example: a type-18 power of 150 needs raw strength of at least 50. Any
        /// unmet requirement fails, and other types are ignored.
        /// </summary>
        internal bool GetGoodEnough(ClothesEdit.clothes.Clothes clothes)
        {
            for (int i = 0; i < clothes.attribs.attribSpecial.Length; i++)
            {
                switch (clothes.attribs.attribSpecial[i].type)
                {
                    case 18:

                        // Reads the raw value through me.stats rather than this instance's own
                        // stat field.
                        if (me.stats.stat[STAT_STRENGTH] + statBase[0] < clothes.attribs.attribSpecial[i].power)
                        {
                            return false;
                        }
                        break;

                    case 19:

                        if (me.stats.stat[STAT_SPEED] + statBase[1] < clothes.attribs.attribSpecial[i].power)
                        {
                            return false;
                        }
                        break;

                    case 20:

                        if (me.stats.stat[STAT_DEFENSE] + statBase[2] < clothes.attribs.attribSpecial[i].power)
                        {
                            return false;
                        }
                        break;

                    case 21:

                        if (me.stats.stat[STAT_ANARCHI] + statBase[3] < clothes.attribs.attribSpecial[i].power)
                        {
                            return false;
                        }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares a candidate item with what is equipped in the slot matching its type, on one
        /// stat per type: 0 defense, 1 awesome, 2 strength, 3 speed. An empty slot compares against
        /// zero, and any other type yields 0.
        /// </summary>
        internal int GetFirstStatUp(ClothesEdit.clothes.Clothes clothes)
        {
            int delta = 0;

            switch (clothes.type)
            {
                case 0:
                    delta = (this.clothes[0] != null) ? clothes.attribs.defense - this.clothes[0].attribs.defense 
                        : clothes.attribs.defense;
                    break;

                case 2:
                    delta = (this.clothes[2] != null) ? clothes.attribs.strength - this.clothes[2].attribs.strength 
                        : clothes.attribs.strength;
                    break;

                case 1:
                    delta = (this.clothes[1] != null) ? clothes.attribs.awesome - this.clothes[1].attribs.awesome 
                        : clothes.attribs.awesome;
                    break;

                case 3:
                    delta = (this.clothes[3] != null) ? clothes.attribs.speed - this.clothes[3].attribs.speed 
                        : clothes.attribs.speed;
                    break;
            }

            // Only the sign is returned: 1 if better, -1 if worse, 0 if equal.
            if (delta > 0)
                delta = 1;

            if (delta < 0)
                delta = -1;

            return delta;
        }

        /// <summary>
        /// Relics travel in their own packet; NetWriteStats does not include them.
        /// </summary>
        internal void NetWriteRelics(PacketWriter writer)
        {
            relics.NetWrite(writer);
        }

        internal void NetReadRelics(PacketReader reader)
        {
            relics.NetRead(reader);
        }

        /// <summary>
        /// Network stats packet: tag 5, six stats in small-int form, tattoo flags packed through
        /// the shared charBool buffer, the first four special slots and all nine magic ids as
        /// signed bytes. NetReadStats reads the same sequence starting after the tag, so the tag is
        /// consumed before it is called.
        /// </summary>
        internal void NetWriteStats(PacketWriter writer)
        {
            writer.Write((byte)5);

            for (int i = 0; i < stat.Length; i++)
            {
                NetPacker.WriteSmallInt(writer, stat[i]);
            }

            for (int i = 0; i < (tattoo.Length); i++)
            {
                // charBool is one buffer shared by every packet method here; only as many entries
                // as there are tattoos are set, and the rest keep earlier values.
                NetSession.netGame.charBool.val[i] = tattoo[i];
            }

            NetSession.netGame.charBool.Write(writer);

            // Length minus 2 leaves out COUNTER and TEAMUP, which the receiver keeps from its own
            // state.
            for (int i = 0; i < (specialSlot.Length - 2); i++)
            {
                NetPacker.WriteSByte(writer, specialSlot[i]);
            }

            for (int i = 0; i < (magic.Length); i++)
            {
                // The ids this class stores stay between -1 and 8, so each fits a signed byte.
                NetPacker.WriteSByte(writer, (short)magic[i]);
            }

        }

        /// <summary>
        /// Mirror of NetWriteStats; tattoo flags are decoded into charBool first and then copied
        /// out, so the buffer holds them only until its next use.
        /// </summary>
        internal void NetReadStats(PacketReader reader)
        {
            for (int i = 0; i < stat.Length; i++)
            {
                stat[i] = NetPacker.ReadSmallInt(reader);
            }

            NetSession.netGame.charBool.Read(reader);

            for (int i = 0; i < (tattoo.Length); i++)
            {
                tattoo[i] = NetSession.netGame.charBool.val[i];
            }

            for (int i = 0; i < (specialSlot.Length - 2); i++)
            {
                specialSlot[i] = NetPacker.ReadSByte(reader);
            }

            for (int i = 0; i < (magic.Length); i++)
            {
                magic[i] = NetPacker.ReadSByte(reader);
            }
        }

        /// <summary>
        /// Clothes packet: tag 2, visibility flags, tattoo flags, then for each slot either 255 for
        /// empty or the catalog index, the inventory index and the item's own network data. Both
        /// flag sets pass through the same charBool buffer, so each is written before the buffer is
        /// refilled.
        /// </summary>
        internal void NetWriteClothes(PacketWriter writer)
        {
            writer.Write((byte)2);

            for (int i = 0; i < (clothesVis.Length); i++)
                NetSession.netGame.charBool.val[i] = clothesVis[i];

            NetSession.netGame.charBool.Write(writer);

            for (int i = 0; i < (tattoo.Length); i++)
                NetSession.netGame.charBool.val[i] = tattoo[i];

            NetSession.netGame.charBool.Write(writer);

            for (int i = 0; i < (clothes.Length); i++)
            {
                // 255 marks an empty slot, so catalog indices must stay below 255 to be sent as
                // one byte.
                if (clothes[i] == null)
                    NetPacker.WriteByte(writer, (short)255);
                else
                {
                    NetPacker.WriteByte(writer, (short)clothes[i].clothesCatalogIdx);
                    NetPacker.WriteByte(writer, (short)clothesInvIdx[i]);
                    clothes[i].NetWrite(writer);
                }
            }
        }

        /// <summary>
        /// Applies a received clothes packet slot by slot: the empty marker clears the slot, a new
        /// catalog index builds a fresh item from the catalog and applies band effects, and a
        /// matching index keeps the item and its inventory index while NetRead refreshes its data.
        /// </summary>
        internal void NetReadClothes(PacketReader reader)
        {
            NetSession.netGame.charBool.Read(reader);
            for (int i = 0; i < (clothesVis.Length); i++)
                clothesVis[i] = NetSession.netGame.charBool.val[i];
            NetSession.netGame.charBool.Read(reader);
            for (int i = 0; i < (tattoo.Length); i++)
                tattoo[i] = NetSession.netGame.charBool.val[i];

            for (int i = 0; i < (clothes.Length); i++)
            {
                int catalogIdx = NetPacker.ReadByte(reader);

                if (catalogIdx == 255)
                {
                    if (clothes[i] != null)
                    {
                        clothes[i] = null;

                        // When slot 1 is emptied on a character whose defIdx is 5 or less, the
                        // matching hair from Game1.player is equipped again through the owning
                        // character.
                        if (i == 1)
                            if (me.defIdx <= 5)
                                if (Game1.player.hair[me.defIdx] != null)
                                    me.SetClothes(1, Game1.player.hair[me.defIdx], -1);
                    }
                    clothesInvIdx[i] = -1;
                }
                else
                {
                    // The inventory byte follows the catalog byte only for non-empty slots,
                    // matching the writer.
                    int inventoryIdx = NetPacker.ReadByte(reader);

                    if (clothes[i] == null)
                    {
                        clothes[i] = new Clothes(Game1.clothes.GetClothes(catalogIdx));
                        clothes[i].clothesCatalogIdx = catalogIdx;
                        // Here NetRead runs before ApplyBand, while for a replaced item below
                        // ApplyBand runs first.
                        clothes[i].NetRead(reader);
                        clothesInvIdx[i] =inventoryIdx;
                        CharlieWin.player.BandManager.ApplyBand(i, clothes[i], me,this);
                    }
                    else
                    {
                        if (clothes[i].clothesCatalogIdx != catalogIdx)
                        {
                            clothes[i] = new Clothes(Game1.clothes.GetClothes(catalogIdx));
                            clothes[i].clothesCatalogIdx = catalogIdx;
                            clothesInvIdx[i] = inventoryIdx;
                            CharlieWin.player.BandManager.ApplyBand(i, clothes[i], me, this);
                        }
                        // A false result from NetRead empties the slot, whether or not the item
                        // was just replaced.
                        if (!clothes[i].NetRead(reader))
                            clothes[i] = null;
                    }
                }
            }
        }

        internal bool GetGlitched()
        {
            return relics.GetGlitched();
        }

        /// <summary>
        /// Sums the power of every type-22 special attribute over equipped items; the getters below
        /// use the same scan with their own type number and return 0 when nothing matches.
        /// </summary>
        internal int GetMultiplier()
        {
            int count = 0;
            for (int j = 0; j < this.clothes.Length; j++)
            {
                if (this.clothes[j] == null)
                    continue;

                for (int i = 0; i < this.clothes[j].attribs.attribSpecial.Length; i++)
                {
                    if (this.clothes[j].attribs.attribSpecial[i].type == 22)
                    {
                        count += this.clothes[j].attribs.attribSpecial[i].power;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same scan as GetMultiplier, summing type 24.
        /// </summary>
        internal int GetShockwave()
        {
            int count = 0;
            for (int j = 0; j < this.clothes.Length; j++)
            {
                if (this.clothes[j] == null)
                    continue;

                for (int i = 0; i < this.clothes[j].attribs.attribSpecial.Length; i++)
                {
                    if (this.clothes[j].attribs.attribSpecial[i].type == 24)
                    {
                        count += this.clothes[j].attribs.attribSpecial[i].power;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same scan, summing type 25.
        /// </summary>
        internal int GetShockwaveFall()
        {
            int count = 0;
            for (int j = 0; j < this.clothes.Length; j++)
            {
                if (this.clothes[j] == null)
                    continue;

                for (int i = 0; i < this.clothes[j].attribs.attribSpecial.Length; i++)
                {
                    if (this.clothes[j].attribs.attribSpecial[i].type == 25)
                    {
                        count += this.clothes[j].attribs.attribSpecial[i].power;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same scan, summing type 26.
        /// </summary>
        internal int GetShockwaveCounter()
        {
            int count = 0;
            for (int j = 0; j < this.clothes.Length; j++)
            {
                if (this.clothes[j] == null)
                    continue;

                for (int i = 0; i < this.clothes[j].attribs.attribSpecial.Length; i++)
                {
                    if (this.clothes[j].attribs.attribSpecial[i].type == 26)
                    {
                        count += this.clothes[j].attribs.attribSpecial[i].power;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same scan, summing type 27.
        /// </summary>
        internal int GetStasis()
        {
            int count = 0;
            for (int j = 0; j < this.clothes.Length; j++)
            {
                if (this.clothes[j] == null)
                    continue;

                for (int i = 0; i < this.clothes[j].attribs.attribSpecial.Length; i++)
                {
                    if (this.clothes[j].attribs.attribSpecial[i].type == 27)
                    {
                        count += this.clothes[j].attribs.attribSpecial[i].power;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same scan, summing type 28.
        /// </summary>
        internal int GetDUpper()
        {
            int count = 0;
            for (int j = 0; j < this.clothes.Length; j++)
            {
                if (this.clothes[j] == null)
                    continue;

                for (int i = 0; i < this.clothes[j].attribs.attribSpecial.Length; i++)
                {
                    if (this.clothes[j].attribs.attribSpecial[i].type == 28)
                    {
                        count += this.clothes[j].attribs.attribSpecial[i].power;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same scan, summing type 29.
        /// </summary>
        internal int GetDKick()
        {
            int count = 0;
            for (int j = 0; j < this.clothes.Length; j++)
            {
                if (this.clothes[j] == null)
                    continue;

                for (int i = 0; i < this.clothes[j].attribs.attribSpecial.Length; i++)
                {
                    if (this.clothes[j].attribs.attribSpecial[i].type == 29)
                    {
                        count += this.clothes[j].attribs.attribSpecial[i].power;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same scan, summing type 31.
        /// </summary>
        internal int GetBruiser()
        {
            int count = 0;
            for (int j = 0; j < this.clothes.Length; j++)
            {
                if (this.clothes[j] == null)
                    continue;

                for (int i = 0; i < this.clothes[j].attribs.attribSpecial.Length; i++)
                {
                    if (this.clothes[j].attribs.attribSpecial[i].type == 31)
                    {
                        count += this.clothes[j].attribs.attribSpecial[i].power;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same scan, summing type 30.
        /// </summary>
        internal int GetBlink()
        {
            int count = 0;
            for (int j = 0; j < this.clothes.Length; j++)
            {
                if (this.clothes[j] == null)
                    continue;

                for (int i = 0; i < this.clothes[j].attribs.attribSpecial.Length; i++)
                {
                    if (this.clothes[j].attribs.attribSpecial[i].type == 30)
                    {
                        count += this.clothes[j].attribs.attribSpecial[i].power;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same scan, summing type 23.
        /// </summary>
        internal int GetHitCooldown()
        {
            int count = 0;
            for (int j = 0; j < this.clothes.Length; j++)
            {
                if (this.clothes[j] == null)
                    continue;

                for (int i = 0; i < this.clothes[j].attribs.attribSpecial.Length; i++)
                {
                    if (this.clothes[j].attribs.attribSpecial[i].type == 23)
                    {
                        count += this.clothes[j].attribs.attribSpecial[i].power;
                    }
                }
            }
            return count;
        }


    }
}
