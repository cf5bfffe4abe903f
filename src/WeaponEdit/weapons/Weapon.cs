/*
 * Holds one weapon's stats and trail ("swish") settings, translates its attack kind into a clothes
 * special-attribute code and a hit-message code, and saves or loads the weapon as a fixed-order
 * binary record. Write and Read must stay mirror images, because the byte stream has no field tags
 * and each value is found only by its position. A weapon loaded by Read keeps the four-element
 * array lengths set up at construction, and those lengths decide how many swish and break values
 * are read.
 */
using System;
using System.IO;
using CharlieWin;

namespace WeaponEdit.weapons
{
    public class Weapon
    {
        /// <summary>
        /// Starts as an empty string so Write never receives null; Write stores it lowercased, so a
        /// save and reload loses any capital letters.
        /// </summary>
        public string name = "";
        public int type;
        public float damage;
        public int idx;
        public int mapAltidx;
        public int attackType;
        public int attackSpecialVal;
        public int ammo;
        public float reach;
        public int flags;
        public int hp;
        public bool thrown;

        /// <summary>
        /// Swish is a struct, so all four elements exist from construction and the constructor and
        /// Read change them in place without allocating anything.
        /// </summary>
        public Swish[] swish = new Swish[4];
        /// <summary>
        /// The -1 defaults last only until a Read, because Read turns any negative value from the
        /// stream into 0.
        /// </summary>
        public int[] breakBit = new[] { -1, -1, -1, -1 };

        public const int TYPE_BAT = 0;
	    public const int TYPE_BOX = 1;
	    public const int TYPE_CHAINSAW = 2;
	    public const int TYPE_GUN = 3;
	    public const int TYPE_SMG = 4;
	    public const int TYPE_SHOTTY = 5;
	    public const int TYPE_RPG = 6;
	    public const int TYPE_DOUBLE = 7; 
	    public const int TYPE_ASSAULT = 8;
        public const int TYPE_FLAMETHROWER = 9;
        public const int TYPE_GLAUNCHER = 10;
        public const int TYPE_RIFLE = 11;
        public const int TYPE_XBOW = 12;

        public const int ATTACK_NORMAL = 0;
        public const int ATTACK_FIRE = 1;
        public const int ATTACK_THUNDER = 2;
        public const int ATTACK_POISON = 3;
        public const int ATTACK_ACID = 4;
        public const int ATTACK_HEALTH_SAP = 5;
        public const int ATTACK_KNOCKBACK = 6;
        public const int ATTACK_PENETRATING = 7;
        public const int ATTACK_WOUNDING = 8;
        public const int ATTACK_CRIPPLE = 9;
        public const int ATTACK_CRITS = 10;
        public const int ATTACK_ICE = 11;

        public const int FLAGS_NONE = 0;
        public const int FLAGS_UPRIGHT = 1;
        public const int FLAGS_ROLLING = 2;

        public const int FLAGS_EXPLODING = 3;
        public const int FLAGS_GRENADE = 4;
        public const int FLAGS_MOLOTOV = 5;
        public const int FLAGS_BLUDGER = 6;
        public const int FLAGS_BOMB = 7;
        public const int FLAGS_CRUSHER = 8;

        /// <summary>
        /// Every swish starts as opaque white at scale 1 with exists left false; these are the
        /// values a swish keeps when Read finds it absent.
        /// </summary>
        public Weapon()
        {
            for (int i = 0; i < swish.Length; ++i)
            {
                swish[i].r = 1.0f;
                swish[i].g = 1.0f;
                swish[i].b = 1.0f;
                swish[i].a = 1.0f;
                swish[i].scale = 1.0f;
            }
        }

        /// <summary>
        /// Maps the weapon's attack kind to the clothes special-attribute code; penetrating and unknown
        /// kinds fall back to normal.
        /// </summary>
        internal int GetAttackType()
        {
            switch (attackType)
            {
                case Weapon.ATTACK_FIRE:
                    {
                        return ClothesEdit.clothes.ClothesAttribs.AttribSpecial.ATTACK_FIRE;
                    }
                case Weapon.ATTACK_ICE:
                    {
                        return ClothesEdit.clothes.ClothesAttribs.AttribSpecial.ATTACK_ICE;
                    }
                case Weapon.ATTACK_THUNDER:
                    {
                        return ClothesEdit.clothes.ClothesAttribs.AttribSpecial.ATTACK_THUNDER;
                    }
                case Weapon.ATTACK_POISON:
                    {
                        return ClothesEdit.clothes.ClothesAttribs.AttribSpecial.ATTACK_POISON;
                    }
                case Weapon.ATTACK_ACID:
                    {
                        return ClothesEdit.clothes.ClothesAttribs.AttribSpecial.ATTACK_ACID;
                    }
                case Weapon.ATTACK_HEALTH_SAP:
                    {
                        return ClothesEdit.clothes.ClothesAttribs.AttribSpecial.HEALTH_SAP;
                    }
                case Weapon.ATTACK_KNOCKBACK:
                    {
                        return ClothesEdit.clothes.ClothesAttribs.AttribSpecial.KNOCKBACK;
                    }
                case Weapon.ATTACK_WOUNDING:
                    {
                        return ClothesEdit.clothes.ClothesAttribs.AttribSpecial.WOUNDING;
                    }
                case Weapon.ATTACK_CRIPPLE:
                    {
                        return ClothesEdit.clothes.ClothesAttribs.AttribSpecial.CRIPPLE;
                    }

                case Weapon.ATTACK_CRITS:
                    {
                        return ClothesEdit.clothes.ClothesAttribs.AttribSpecial.CRITS;
                    }
                default:
                    {
                        return ClothesEdit.clothes.ClothesAttribs.AttribSpecial.NONE;
                    }
            }
        }
	    
        /// <summary>
        /// Only fire, ice, thunder, poison, acid and wounding get their own hit message; every
        /// other kind, e.g. ATTACK_KNOCKBACK or ATTACK_CRITS, falls through to NORMAL.
        /// </summary>
        internal int GetAttackMsg()
        {
            switch (attackType)
            {
                case Weapon.ATTACK_FIRE:
                    {
                        return CharlieWin.particles.particles.HitMsg.FIRE;
                    }
                case Weapon.ATTACK_ICE:
                    {
                        return CharlieWin.particles.particles.HitMsg.ICE;
                    }
                case Weapon.ATTACK_THUNDER:
                    {
                        return CharlieWin.particles.particles.HitMsg.LIGHTNING;
                    }
                case Weapon.ATTACK_POISON:
                    {
                        return CharlieWin.particles.particles.HitMsg.POISON;
                    }
                case Weapon.ATTACK_ACID:
                    {
                        return CharlieWin.particles.particles.HitMsg.ACID;
                    }
                case Weapon.ATTACK_WOUNDING:
                    {
                        return CharlieWin.particles.particles.HitMsg.WOUND;
                    }
                default:
                    {
                        return CharlieWin.particles.particles.HitMsg.NORMAL;
                    }
            }
        }

        /// <summary>
        /// The order here is the file format and must match Read exactly: name, type, damage, idx,
        /// mapAltidx, reach, flags, four swishes, hp, thrown, attackType, attackSpecialVal, four
        /// breakBits, ammo; inserting a field anywhere but the end shifts every later value for
        /// existing files.
        /// </summary>
        internal void Write(BinaryWriter writer)
        {
            // BinaryWriter stores the string with a length prefix, which ReadString in Read
            // consumes.
            writer.Write(name.ToLower());
            writer.Write(type);
            writer.Write(damage);
            writer.Write(idx);
            writer.Write(mapAltidx);

            writer.Write(reach);
            writer.Write(flags);

            for (int i = 0; i < swish.Length; ++i)
            {
                swish[i].Write(writer);
            }

            writer.Write(hp);
            writer.Write(thrown);
            writer.Write(attackType);
            writer.Write(attackSpecialVal);
            for (int i = 0; i < breakBit.Length; ++i)
            {
                writer.Write(breakBit[i]);
            }
            writer.Write(ammo);
        }

        /// <summary>
        /// Reads in exactly the order Write emits; the swish and breakBit loops run to the arrays'
        /// current lengths of four, so they consume four records each.
        /// </summary>
        internal void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            type = reader.ReadInt32();
            damage = reader.ReadSingle();
            idx = reader.ReadInt32();
            mapAltidx = reader.ReadInt32();

            reach = reader.ReadSingle();
            flags = reader.ReadInt32();
            for (int i = 0; i < swish.Length; ++i)
            {
                swish[i].Read(reader);
            }
            hp = reader.ReadInt32();
            thrown = reader.ReadBoolean();
            attackType = reader.ReadInt32();
            attackSpecialVal = reader.ReadInt32();
            for (int i = 0; i < breakBit.Length; ++i)
            {
                breakBit[i] = reader.ReadInt32();

                // Clamps negative break values to 0, so a -1 written from an unloaded weapon comes
                // back as 0.
                if (breakBit[i] < 0)
                {
                    breakBit[i] = 0;
                }
            }
            ammo = reader.ReadInt32();
        }

        /// <summary>
        /// A colour tint and scale record stored as a presence flag, followed by five floats only
        /// when exists is true, so one swish takes 1 byte when absent or 21 bytes (1 + 5 × 4) when
        /// present.
        /// </summary>
        public struct Swish
        {
            public float r;
            public float g;
            public float b;
            public float a;
            public float scale;
            public bool exists;

            internal void Write(BinaryWriter writer)
            {
                writer.Write(exists);
                if (exists)
                {
                    writer.Write(r);
                    writer.Write(g);
                    writer.Write(b);
                    writer.Write(a);
                    writer.Write(scale);
                }
            }

            /// <summary>
            /// When exists is false the colour and scale fields are not read and keep their
            /// previous values, such as the constructor's white at scale 1.
            /// </summary>
            internal void Read(BinaryReader reader)
            {
                exists = reader.ReadBoolean();

                if (exists)
                {
                    r = reader.ReadSingle();
                    g = reader.ReadSingle();
                    b = reader.ReadSingle();
                    a = reader.ReadSingle();
                    scale = reader.ReadSingle();
                }
            }
        }
    }
}
