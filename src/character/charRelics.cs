/*
 * Holds relic state for one character as 100 on/off slots, each with a stored index, and turns the
 * active slots into gameplay modifiers. Most getters start from a neutral value, 1 for multipliers
 * and 0 for bonuses, and add small fixed amounts for each active slot; a few just report one slot.
 * State moves in three ways: Write and Read for binary saves, CopyFrom between instances, and
 * NetWrite and NetRead, which bit-pack the flags through a shared pool.
 */
using CharlieWin.netplay;

namespace CharlieWin.character
{
    public class CharRelics
    {
        private const int MAX_RELICS = 100;

        /// <summary>
        /// activated and index are parallel arrays of MAX_RELICS entries. index matters only for
        /// active slots, since the network form sends it only for those.
        /// </summary>
        public bool[] activated;
        public int[] index;

        public CharRelics()
        {
            activated = new bool[MAX_RELICS];
            index = new int[MAX_RELICS];
        }

        /// <summary>
        /// Counts the modifiers to show: a base of three, plus one for each stat getter that
        /// differs from its neutral value. For example, with slots 3 and 6 active, food power is
        /// 1.1 and cash is 1.05, so the count is 5.
        /// </summary>
        public int GetTotalMods()
        {
            int count = 3;
            if (GetMoveSpeed() != 1.0f)
                count++;
            if (GetWound() > 0)
                count++;
            if (GetCrit() > 0)
                count++;
            if (GetPiercing() > 0)
                count++;
            if (GetKnockback() > 0)
                count++;
            if (GetRegen() > 0)
                count++;
            if (GetLeech() > 0)
                count++;
            if (GetAttack() != 1)
                count++;
            if (GetDefense() != 1)
                count++;
            if (GetEnergy() != 1)
                count++;
            if (GetFoodPower() != 1)
                count++;
            if (GetCashGet() != 1)
                count++;
            if (GetLootFind() != 1)
                count++;
            if (GetRareLoot() != 1)
                count++;
            if (GetJumpHeight() != 1.0f)
                count++;
            return count;
        }

        /// <summary>
        /// Slots 7, 24, 19 and 0 each add 5%, and slot 14 takes off 1%. With slots 7, 0 and 14
        /// active the result is 1 + 0.05 + 0.05 - 0.01 = 1.09.
        /// </summary>
        public float GetMoveSpeed()
        {
            return 1.0f + (activated[7] ? 0.05f : 0) + (activated[24] ? 0.05f : 0) + (activated[19] ? 0.05f : 0) + (activated[0] ? 0.05f : 0) + (activated[14] ? -0.01f : 0);
        }

        public bool GetPoisonGrab()
        {
            return activated[20];
        }

        public bool GetGlitched()
        {
            return activated[40];
        }

        public bool GetShockingThrow()
        {
            return activated[22];
        }

        public bool GetFireBullets()
        {
            return activated[27];
        }

        public float GetWound()
        {
            if (!activated[11])
                return 0;
            return 0.05f;
        }

        public bool GetBreakdown()
        {
            return activated[39];
        }

        public float GetCrit()
        {
            if (!activated[25])
                return 0;
            return 0.05f;
        }

        public float GetJumpHeight()
        {
            return 1.0f + (activated[30] ? 0.05f : 0) + (activated[26] ? 0.05f : 0);
        }

        public float GetPiercing()
        {
            return 0;
        }

        public float GetKnockback()
        {
            return 0;
        }

        public float GetRegen()
        {
            return (activated[17] ? 0.05f : 0) + (activated[18] ? 0.05f : 0);
        }

        /// <summary>
        /// This multiplier falls as slots 38 and 42 become active: 0.95 with one and 0.9 with both.
        /// </summary>
        public float GetCooldown()
        {
            return 1.0f - ((activated[38] ? 0.05f : 0) + (activated[42] ? 0.05f : 0));
        }

        public float GetLeech()
        {
            if (!activated[10])
                return 0;
            return 0.05f;
        }

        /// <summary>
        /// Gives the combo count needed for a team-up: 20, or 18 with slot 43 active.
        /// </summary>
        public int GetTeamupComboReq()
        {
            return 20 - (activated[43] ? 2 : 0);
        }

        public bool GetGoldenTicket()
        {
            return activated[49];
        }

        public bool GetScale()
        {
            return activated[53];
        }

        /// <summary>
        /// True only when all five of slots 15, 36, 37, 10 and 17 are active; the overload that
        /// takes an argument reports a single slot.
        /// </summary>
        public bool GetSmockula()
        {
            return (activated[15] && activated[36] && activated[37] && activated[10] && activated[17]);
        }

        public bool GetSmockula(int rIdx)
        {
            return activated[rIdx];
        }

        /// <summary>
        /// Returns 1, or 0.85 when slot 54 is active, so this slot lowers the value rather than
        /// raising it.
        /// </summary>
        public float GetVampireDamage()
        {
            return 1 - (activated[54] ? 0.15f : 0f);
        }

        public bool GetPlague()
        {
            return activated[52];
        }

        public float GetBludgeonDamage()
        {
            return 1.0f + (activated[41] ? 0.05f : 0f);
        }

        public bool GetDestroyBarricades()
        {
            return activated[44];
        }

        public float GetOverdriveSpeed()
        {
            return 1.0f + (activated[45] ? 0.25f : 0) + (activated[46] ? 0.15f : 0);
        }

        public float GetLockonRange()
        {
            return 1.0f + (activated[48] ? 0.15f : 0);
        }

        public float GetCurseChance()
        {
            return 0.0f + (activated[47] ? 0.1f : 0);
        }

        public bool GetAcidWeapons()
        {
            return activated[50];
        }

        /// <summary>
        /// Several slots trade a 10% gain here for 1% off another stat. For example, slot 1 adds
        /// 0.1 here and takes 0.01 from GetDefense, and slot 5 adds 0.1 here and takes 0.01 from
        /// GetEnergy.
        /// </summary>
        public float GetAttack()
        {
            return (1.0f + (activated[0] ? -0.01f : 0) + (activated[1] ? 0.1f : 0) + (activated[4] ? -0.01f : 0) + (activated[5] ? 0.1f : 0) + (activated[8] ? -0.01f : 0)
                + (activated[13] ? 0.1f : 0) + (activated[11] ? -0.01f : 0) + (activated[16] ? -0.01f : 0));
        }

        public float GetDefense()
        {
            return 1.0f + (activated[7] ? -0.01f : 0) + (activated[19] ? -0.01f : 0) + (activated[2] ? 0.1f : 0) + (activated[1] ? -0.01f : 0) + (activated[12] ? -0.01f : 0) + (activated[14] ? 0.1f : 0);
        }

        public float GetEnergy()
        {
            // Slot 36 gives the largest single bonus here, +50%, while slots 4 and 12 each add
            // 15%.
            return 1.0f + (activated[4] ? 0.15f : 0) + (activated[36] ? 0.5f : 0) + (activated[5] ? -0.01f : 0) + (activated[13] ? -0.01f : 0) + (activated[12] ? 0.15f : 0);
        }

        public float GetFoodPower()
        {
            return 1.0f + (activated[3] ? 0.1f : 0) + (activated[29] ? 0.1f : 0);
        }

        public float GetCashGet()
        {
            return 1.0f + (activated[6] ? 0.05f : 0) + (activated[2] ? -0.01f : 0);
        }

        public float GetWoundResist()
        {
            return 0.0f + (activated[33] ? 0.5f : 0);
        }

        public float GetAcidResist()
        {
            return 0.0f + (activated[32] ? 0.5f : 0);
        }

        public float GetWeaponSturdiness()
        {
            return 0.0f + (activated[34] ? 0.5f : 0);
        }

        public bool GetRainbow()
        {
            return activated[35];
        }

        public bool GetMagnifyingGlass()
        {
            return activated[51];
        }

        public bool GetNoDrunkenness()
        {
            return activated[37];
        }

        public float GetLootFind()
        {
            return 1.0f + (activated[8] ? 0.25f : 0f) + (activated[28] ? 0.25f : 0f) + (activated[23] ? 0.5f : 0f);
        }

        public float GetRareLoot()
        {
            return 1.0f + (activated[21] ? 0.5f : 0) + (activated[9] ? 0.25f : 0) + (activated[15] ? 0.25f : 0) + (activated[16] ? 0.5f : 0);
        }

        /// <summary>
        /// Writes all 100 slots as a bool followed by an Int32 each, 500 bytes in all. Read must
        /// consume them in the same order and count.
        /// </summary>
        internal void Write(System.IO.BinaryWriter writer)
        {
            for (int i = 0; i < MAX_RELICS; i++)
            {
                writer.Write(activated[i]);
                writer.Write(index[i]);
            }
        }

        internal void Read(System.IO.BinaryReader reader)
        {
            for (int i = 0; i < MAX_RELICS; i++)
            {
                activated[i] = reader.ReadBoolean();
                index[i] = reader.ReadInt32();
            }
        }

        internal bool GetMartyrdom()
        {
            return false;
        }

        /// <summary>
        /// Copies element by element into this instance's own arrays, so the two objects do not
        /// share storage afterwards.
        /// </summary>
        internal void CopyFrom(CharRelics charItems)
        {
            for (int i = 0; i < MAX_RELICS; i++)
            {
                this.activated[i] = charItems.activated[i];
                this.index[i] = charItems.index[i];
            }
        }

        /// <summary>
        /// Writes a leading byte 7, then the 100 flags packed eight to a pool entry across entries
        /// 0 to 12, which hold 104 bits; slot 13, for example, lands in entry 1, bit 5. After that
        /// comes one index byte for each active slot, in slot order.
        /// </summary>
        internal void NetWrite(Microsoft.Xna.Framework.Net.PacketWriter writer)
        {
            writer.Write((byte)7);
            for (int i = 0; i < MAX_RELICS; i++)
            {
                // boolPool is shared session state, so its contents are overwritten here and must
                // be written out before anything else reuses it.
                NetSession.netGame.boolPool[i / 8].val[i % 8] = activated[i];
            }
            for (int i = 0; i <= 12; i++)
            {
                NetSession.netGame.boolPool[i].Write(writer);
            }
            for (int i = 0; i < MAX_RELICS; i++)
            {
                if(activated[i])
                    NetPacker.WriteByte(writer, index[i]);
            }
        }

        /// <summary>
        /// Starts at the packed flags, so the leading byte written by NetWrite has to be read
        /// before this is called. The flags are unpacked before the index loop because they decide
        /// which slots carry an index byte.
        /// </summary>
        internal void NetRead(Microsoft.Xna.Framework.Net.PacketReader reader)
        {
            for (int i = 0; i <= 12; i++)
            {
                NetSession.netGame.boolPool[i].Read(reader);
            }
            for (int i = 0; i < MAX_RELICS; i++)
            {
                activated[i] = NetSession.netGame.boolPool[i / 8].val[i % 8];
            }

            for (int i = 0; i < MAX_RELICS; i++)
            {
                // The index of an inactive slot is left as it was, not reset.
                if (activated[i])
                    index[i] = NetPacker.ReadByte(reader);
            }
        }
    }
}
