/*
 * Holds the list of weapon definitions, saves and loads it as a count followed by each weapon, and
 * answers questions about a weapon index. The lookups share one index scheme: 2176 and above
 * counts as a crate, 2048 to 2175 goes to Game1.pMan.bodyPartMgr or gets false, negatives and
 * indices past the list get false or 0, and the rest read the catalog entry. GetRandomGun and
 * GetRandomHardware turn a random number into a weapon name, then into an index through
 * Game1.weapons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CharlieWin;
using CharlieWin.character;

namespace WeaponEdit.weapons
{
    public class WeaponCatalog
    {
        /// <summary>
        /// A weapon's position in this list is its index in every lookup below, so inserting or
        /// removing entries shifts the meaning of each index after the change.
        /// </summary>
        public List<Weapon> catalog;
        public WeaponCatalog()
        {
            catalog = new List<Weapon>();
        }

        /// <summary>
        /// Failures are passed on to the caller after the file is closed. OpenOrCreate does not
        /// truncate, so a shorter catalog leaves old trailing bytes after the new data.
        /// </summary>
        public void Write(string p)
        {
            BinaryWriter writer = null;
            try
            {
                writer = new BinaryWriter(File.Open(p, FileMode.OpenOrCreate, FileAccess.Write));
                writer.Write(catalog.Count);
                foreach (Weapon w in catalog)
                {
                    w.Write(writer);

                }
                writer.Close();
            }
            catch
            {
                // Disposing the writer also closes the file before the exception is rethrown;
                // writer is still null only if opening the file failed.
                if (writer != null)
                    ((IDisposable)writer).Dispose();
                throw;
            }
        }

        /// <summary>
        /// Clears the list first, so afterwards it holds only the file's weapons: an int count,
        /// then that many weapons, each read by Weapon.Read.
        /// </summary>
        public void Read(string p)
        {
            BinaryReader reader = new BinaryReader(File.Open(p, FileMode.Open, FileAccess.Read));
            catalog.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Weapon w = new Weapon();
                w.Read(reader);
                catalog.Add(w);
            }
            reader.Close();
        }

        /// <summary>
        /// Indices 2176 and up count as boxes before any other test, and 2048 to 2175 ask
        /// bodyPartMgr, so neither range depends on the catalog. Within the catalog, type 1 means a
        /// box. IsCrate gives the same answers.
        /// </summary>
        public bool IsBox(int idx)
        {
            //crates
            if (idx >= 2176)
                return true;
            if (idx >= 2048)
            {
                return Game1.pMan.bodyPartMgr.IsCrate(idx);
            }

            if (idx < 0)
                return false;

            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 1);
        }

        /// <summary>
        /// Returns 0 for crates, negatives and indices past the list; 2048 to 2175 take their reach
        /// from bodyPartMgr.
        /// </summary>
        public float GetReach(int idx)
        {

            //crates
            if (idx >= 2176)
                return 0;


            if (idx >= 2048)
            {
                return Game1.pMan.bodyPartMgr.GetReach(idx);
            }

            if (idx < 0)
                return 0;

            if (idx >= catalog.Count)
                return 0;
            return catalog[idx].reach;
        }

        /// <summary>
        /// Upright and rolling (IsRolling) come from flags values 1 and 2, not from type; body-part
        /// and crate indices are never either.
        /// </summary>
        public bool IsUpright(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;

            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].flags == 1);
        }

        /// <summary>
        /// Cases 0 to 10 cover eleven names, and a g with no case leaves w at 0. Each name becomes
        /// an index through Game1.weapons.GetWeapon, and the result is returned unchecked.
        /// </summary>
        public int GetRandomGun()
        {
            int g = Rand.GetRandomInt(0, 11);
            int w = 0;
            switch (g)
            {
                case 0:
                    w = Game1.weapons.GetWeapon("pistol");
                    break;
                case 1:
                    w = Game1.weapons.GetWeapon("smg");
                    break;
                case 2:
                    w = Game1.weapons.GetWeapon("shotty");
                    break;
                case 3:
                    w = Game1.weapons.GetWeapon("rpg");
                    break;
                case 4:
                    w = Game1.weapons.GetWeapon("assault");
                    break;
                case 5:
                    w = Game1.weapons.GetWeapon("flamethrower");
                    break;
                case 6:
                    w = Game1.weapons.GetWeapon("mp5k");
                    break;
                case 7:
                    w = Game1.weapons.GetWeapon("ak47");
                    break;
                case 8:
                    w = Game1.weapons.GetWeapon("xbow");
                    break;
                case 9:
                    w = Game1.weapons.GetWeapon("rifle");
                    break;
                case 10:
                    w = Game1.weapons.GetWeapon("flaregun");
                    break;

            }
            return w;
        }

        public bool IsRolling(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].flags == 2);

        }

        /// <summary>
        /// Type 2; body-part and crate indices never count.
        /// </summary>
        internal bool IsChainsaw(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type ==2);
        }

        /// <summary>
        /// Unlike most predicates this also needs the character: a c.weapon below 0 gives false
        /// whatever idx is. For catalog types 3, 4, 5, 6, 8, 9, 11 and 12, the answer is whether
        /// c.weapammo is below 0; the type comes from idx, the ammo from c.
        /// </summary>
        internal bool IsEmptyGun(Character c, int idx)
        {
            if (idx >= 2176)
                return false;
            if (c.weapon < 0)
                return false;
            if (idx < 0)
                return false;
            if (idx >= 2048)
            {
                return false;
            }
            if (idx >= catalog.Count)
                return false;


            switch (catalog[idx].type)
            {

                case 3:

                case 4:

                case 5:

                case 12:

                case 6:

                case 11:
                case 8:
                case 9:
                    return (c.weapammo < 0);
            }
            return false;

        }

        /// <summary>
        /// Reads the entry's thrown field directly; the index ranges work as in the other
        /// predicates.
        /// </summary>
        internal bool IsThrown(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].thrown);
        }

        /// <summary>
        /// Types counted as using ammo: 3, 4, 5, 6, 8, 9, 10, 11 and 12. Every other type, and
        /// every index outside the catalog, gives false.
        /// </summary>
        internal bool IsGunThatUsesAmmo(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return ((catalog[idx].type == 3) || (catalog[idx].type == 4) || (catalog[idx].type == 5) || (catalog[idx].type == 6) || (catalog[idx].type == 12) || (catalog[idx].type == 10) || (catalog[idx].type == 9) || (catalog[idx].type == 8) || (catalog[idx].type == 11) );
        }


        /// <summary>
        /// The single-type tests map type codes as follows: IsGun 3, IsShotty 5, IsXbow 12, IsRifle
        /// 11, IsFlamethrower 9, IsAssault 8, IsGlauncher 10, IsSMG 4, IsRPG 6. Each gives false
        /// outside 0 to Count - 1.
        /// </summary>
        internal bool IsGun(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 3);
        }

        internal bool IsShotty(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 5);
        }

        internal bool IsXbow(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 12);
        }

        internal bool IsRifle(int idx)
        {          
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 11);

        }

        internal bool IsFlamethrower(int idx)
        {          
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 9);

        }

        internal bool IsAssault(int idx)
        {          
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 8);

        }

        internal bool IsGlauncher(int idx)
        {          
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 10);

        }

        internal bool IsSMG(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 4);
        }

        internal bool IsRPG(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }
            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 6);
        }

        /// <summary>
        /// Type 0 is the bat family, and indices 2048 to 2175 defer to bodyPartMgr.IsBat. IsBladed
        /// and IsBludgeon split type 0 by attackType: 8 is bladed, anything else is bludgeon.
        /// </summary>
        internal bool IsBat(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return Game1.pMan.bodyPartMgr.IsBat(idx);
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 0);
        }

        internal bool IsBladed(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                // Body-part indices get the IsBat answer here and in IsBludgeon alike, so one body
                // part can test true for both.
                return Game1.pMan.bodyPartMgr.IsBat(idx);
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;

            if (catalog[idx].type == 0)
                return (catalog[idx].attackType == 8);

            return false;

        }

        internal bool IsBludgeon(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return Game1.pMan.bodyPartMgr.IsBat(idx);
            }

            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;

            if (catalog[idx].type == 0)
                return (catalog[idx].attackType != 8);

            return false;

        }

        /// <summary>
        /// Works from c.weapon instead of an index argument. Type 0 is always true; types 3, 4, 5,
        /// 6, 8, 9, 11 and 12 are true only while c.weapammo is below 0.
        /// </summary>
        internal bool IsBatOrEmptyGun(Character c)
        {
            if (c.weapon < 0)
                return false;
            if (c.weapon >= 2176)
                return false;
            if (c.weapon >= 2048)
            {
                return Game1.pMan.bodyPartMgr.IsBat(c.weapon);
            }
            if (c.weapon >= catalog.Count)
                return false;

            switch (catalog[c.weapon].type)
            {
                case 0:
                    return true;
                case 3:
                case 4:
                case 5:
                case 6:
                case 12:
                case 11:
                case 9:
                case 8:
                    return (c.weapammo < 0);
            }
            return false;
        }

        internal bool IsCrate(int idx)
        {
            //crates
            if (idx >= 2176)
                return true;
            if (idx >= 2048)
            {
                return Game1.pMan.bodyPartMgr.IsCrate(idx);
            }
            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 1);
        }
        /// <summary>
        /// Type 7; body-part and crate indices are never double.
        /// </summary>
        internal bool IsDouble(int idx)
        {
            if (idx >= 2176)
                return false;
            if (idx >= 2048)
            {
                return false;
            }
            if (idx < 0)
                return false;
            if (idx >= catalog.Count)
                return false;
            return (catalog[idx].type == 7);
        }
        /// <summary>
        /// Linear search by exact, case-sensitive name; returns the first match's position, or -1
        /// when nothing matches or the list is empty.
        /// </summary>
        internal int GetWeapon(string p)
        {
            for (int i = 0; i < catalog.Count; i++)
            {
                if (catalog[i].name == p)
                {
                    return i;
                        
                }

                
            }
            return -1;
        }

        /// <summary>
        /// Cases 0 to 11 cover twelve values and nailgun fills three of them, so when g is spread
        /// evenly nailgun comes up three times as often as any other single name. A g outside the
        /// cases leaves w at 0.
        /// </summary>
        internal int GetRandomHardware()
        {
            int g = Rand.GetRandomInt(0, 12);
            int w = 0;
            switch (g)
            {
                case 0:
                    w = Game1.weapons.GetWeapon("pipe");
                    break;
                case 1:
                    w = Game1.weapons.GetWeapon("hammer");
                    break;
                case 2:
                    w = Game1.weapons.GetWeapon("maul");
                    break;
                case 3:
                    w = Game1.weapons.GetWeapon("fireaxe");
                    break;
                case 4:
                    w = Game1.weapons.GetWeapon("chainsaw");
                    break;
                case 5:
                    w = Game1.weapons.GetWeapon("wrench");
                    break;
                case 6:
                    w = Game1.weapons.GetWeapon("wrench2");
                    break;
                case 7:
                    w = Game1.weapons.GetWeapon("circlesaw");
                    break;
                case 8:
                    w = Game1.weapons.GetWeapon("nailgun");
                    break;
                case 9:
                    w = Game1.weapons.GetWeapon("nailgun");
                    break;

                case 10:
                    w = Game1.weapons.GetWeapon("nailgun");
                    break;
                case 11:
                    w = Game1.weapons.GetWeapon("flaregun");
                    break;
            }
            return w;
        }
    }
}
