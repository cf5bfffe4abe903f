/*
 * Holds the stats and four special-attribute slots of one clothing item, and rolls, prices, copies
 * and serializes them. Randomize clears the item, rolls rarity, base stats and specials for the
 * given item type, adds a stat requirement above level 2, then prices the result with MakePrice.
 * MakePrice sums weighted stats and special powers, lets some specials multiply the running total,
 * then applies Math.Pow. Write/Read handle a binary stream and NetWrite/NetRead a network packet;
 * each pair must keep the same field order. Every method shares the attribSpecial array by slot
 * index, with AttribSpecial.NONE marking a free slot.
 */
using System;
using CharlieWin.netplay;
using System.Text;
using Microsoft.Xna.Framework.Net;

namespace ClothesEdit.clothes
{
    public class ClothesAttribs
    {
        /// <summary>
        /// Randomize compares its text against literal item names, and Write, NetWrite and the copy
        /// constructor call ToString() on it. It must be non-null before those run, but the default
        /// constructor leaves it null.
        /// </summary>
        public StringBuilder name;
        /// <summary>
        /// No method here copies, clears or serializes this field.
        /// </summary>
        public StringBuilder drawName;
        public int strength;
        public int speed;
        public int awesome;
        public int defense;
        /// <summary>
        /// Set by Randomize from MakePrice(1) minus a small amount, and written as a full float by
        /// both Write and NetWrite.
        /// </summary>
        public float price;
        public int level;
        /// <summary>
        /// Copied by the copy constructor but not written by Write or NetWrite, so it does not
        /// survive a save or network round trip.
        /// </summary>
        public int yOffset;
        /// <summary>
        /// One of the RARITY_ constants below. Randomize caps it at RARITY_SUPER_EPIC and adds it
        /// as a flat bonus to the item's main stat.
        /// </summary>
        public int rarity;
        public const int RARITY_NONE = 0;
        public const int RARITY_RARE = 1;
        public const int RARITY_SUPER_RARE = 2;
        public const int RARITY_EPIC = 3;
        public const int RARITY_SUPER_EPIC = 4;
        private const bool NEW_ATTRIBS = false;

        /// <summary>
        /// Four slots in both constructors and in Clear. Randomize puts each optional special into
        /// the first slot whose type is NONE.
        /// </summary>
        public AttribSpecial[] attribSpecial;

        public ClothesAttribs()
        {
            attribSpecial = new AttribSpecial[4];
            level = 1;
            rarity = RARITY_NONE;
            // Elements of a new struct array already start at type 0, which equals NONE; this loop
            // sets it explicitly.
            for (int i = 0; i < attribSpecial.Length; i++)
            {
                attribSpecial[i].type = AttribSpecial.NONE;
            }
        }

        /// <summary>
        /// Builds an independent copy: name gets its own StringBuilder and attribSpecial its own
        /// array, so editing the copy leaves the source unchanged. drawName is not copied and stays
        /// null. The source's name must be non-null and its attribSpecial must have at least four
        /// entries.
        /// </summary>
        public ClothesAttribs(ClothesAttribs clothesAttribs)
        {
            name = new StringBuilder(clothesAttribs.name.ToString());
            strength = clothesAttribs.strength;
            speed = clothesAttribs.speed;
            defense = clothesAttribs.defense;
            awesome = clothesAttribs.awesome;
            level = clothesAttribs.level;
            yOffset = clothesAttribs.yOffset;

            attribSpecial = new AttribSpecial[4];
            for (int i = 0; i < attribSpecial.Length; i++)
            {
                attribSpecial[i].type = clothesAttribs.attribSpecial[i].type;
                attribSpecial[i].power = clothesAttribs.attribSpecial[i].power;
            }
            price = clothesAttribs.price;
            rarity = clothesAttribs.rarity;
        }

        /// <summary>
        /// The order here defines the binary layout and must match Read exactly: name, strength,
        /// speed, defense, awesome, level, rarity, then type and power for each slot, then price.
        /// Defense comes before awesome, unlike the field declarations.
        /// </summary>
        internal void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(name.ToString());
            writer.Write(strength);
            writer.Write(speed);
            writer.Write(defense);
            writer.Write(awesome);
            writer.Write(level);
            writer.Write(rarity);
            for (int i = 0; i < attribSpecial.Length; i++)
            {
                writer.Write(attribSpecial[i].type);
                writer.Write(attribSpecial[i].power);
            }
            writer.Write(price);
        }

        /// <summary>
        /// Reads into the existing attribSpecial array, so it must already exist with the same
        /// length Write used; both constructors give four. drawName and yOffset are left as they
        /// were.
        /// </summary>
        internal void Read(System.IO.BinaryReader reader)
        {
            name = new StringBuilder(reader.ReadString());
            strength = reader.ReadInt32();
            speed = reader.ReadInt32();
            defense = reader.ReadInt32();
            awesome = reader.ReadInt32();
            level = reader.ReadInt32();
            rarity = reader.ReadInt32();

            for (int i = 0; i < attribSpecial.Length; i++)
            {
                attribSpecial[i].type = reader.ReadInt32();
                attribSpecial[i].power =  reader.ReadInt32();
                // A negative type code from the stream is clamped to NONE, so the slot counts as
                // free. Codes above the known range are kept as they are.
                if (attribSpecial[i].type < AttribSpecial.NONE)
                {
                    attribSpecial[i].type = AttribSpecial.NONE;
                }
            }
            price = reader.ReadSingle();
        }

        /// <summary>
        /// Compact counterpart of Write for network packets: stats go through NetPacker's
        /// small-int, byte and sbyte helpers instead of full Int32 values, so each value must fit
        /// what its helper takes. The order must match NetRead.
        /// </summary>
        internal void NetWrite(PacketWriter writer)
        {
            writer.Write(name.ToString());
            NetPacker.WriteSmallInt(writer, strength);
            NetPacker.WriteSmallInt(writer, speed);
            NetPacker.WriteSmallInt(writer, defense);
            NetPacker.WriteSmallInt(writer, awesome);
            NetPacker.WriteByte(writer, level);
            NetPacker.WriteByte(writer, rarity);
            for (int i = 0; i < attribSpecial.Length; i++)
            {
                NetPacker.WriteSByte(writer, attribSpecial[i].type);
                NetPacker.WriteSmallInt(writer, attribSpecial[i].power);
            }
            writer.Write(price);
        }

        /// <summary>
        /// Uses the same field order as NetWrite. Like Read, it fills the existing attribSpecial
        /// array and clamps negative type codes to NONE.
        /// </summary>
        internal void NetRead(PacketReader reader)
        {
            name = new StringBuilder(reader.ReadString());
            strength = NetPacker.ReadSmallInt(reader);
            speed = NetPacker.ReadSmallInt(reader);
            defense = NetPacker.ReadSmallInt(reader);
            awesome = NetPacker.ReadSmallInt(reader);
            level = NetPacker.ReadByte(reader);
            rarity = NetPacker.ReadByte(reader);

            for (int i = 0; i < attribSpecial.Length; i++)
            {
                attribSpecial[i].type = NetPacker.ReadSByte(reader);
                attribSpecial[i].power = NetPacker.ReadSmallInt(reader);
                if (attribSpecial[i].type < AttribSpecial.NONE)
                {
                    attribSpecial[i].type = AttribSpecial.NONE;
                }
            }
            price = reader.ReadSingle();
        }

        /// <summary>
        /// Example: strength 10 and defense 2 give 6; one ATTACK_FIRE of power 3 adds 3 * 10 = 30,
        /// for 36. Then 36^1.1 is about 51.5, which becomes 51 with seg 1. seg must be positive,
        /// since the last step divides by it.
        /// </summary>
        internal float MakePrice(int seg)
        {
            float retflt = 0;
            // All weights come from mult. Each base stat point is worth 0.5, f2 = 10 per power
            // point for attack and on-hit specials, and specFac = 20 for CRIPPLE and CRITS.
            // Elemental defense adds its power unscaled.
            float mult = 0.5f;

            retflt += (strength) * mult;
            retflt += (speed) * mult;
            retflt += (defense) * mult;
            retflt += (awesome) * mult;

            float f2 = mult * 20;
            float specFac = mult * 40;

            // Multiplying cases scale only the total gathered so far, so slot order matters: a
            // MULTIPLIER in slot 0 scales just the base stats, while one in slot 3 also scales the
            // specials before it. Types with no case, such as NONE, ATTACK_SOUL_FIRE, the REQ_
            // codes, STASIS, SHOCKWAVE_COUNTER and DUPPER, add nothing.
            for (int i = 0; i < attribSpecial.Length; i++)
            {
                switch (attribSpecial[i].type)
                {
                    // 1 - 4, 15 (attack)
                    case AttribSpecial.ATTACK_FIRE:
                    case AttribSpecial.ATTACK_THUNDER:
                    case AttribSpecial.ATTACK_POISON:
                    case AttribSpecial.ATTACK_ACID:
                    case AttribSpecial.ATTACK_ICE:
                        retflt += attribSpecial[i].power * f2;
                        break;

                    // 13, 14 (cripple and crits)
                    case AttribSpecial.CRIPPLE:
                    case AttribSpecial.CRITS:
                        retflt += attribSpecial[i].power * specFac;
                        break;

                    // 5 - 8 (defense)
                    case AttribSpecial.DEFENSE_FIRE:
                    case AttribSpecial.DEFENSE_THUNDER:
                    case AttribSpecial.DEFENSE_POISON:
                    case AttribSpecial.DEFENSE_ACID:
                        retflt += attribSpecial[i].power;
                        break;

                    // 9 - 12
                    case AttribSpecial.HEALTH_SAP:
                    case AttribSpecial.KNOCKBACK:
                    case AttribSpecial.COOLDOWN:
                    case AttribSpecial.WOUNDING:
                        retflt += attribSpecial[i].power * f2;
                        break;

                    // 22 (multiplier)
                    case AttribSpecial.MULTIPLIER:
                        retflt *= 1.25f;
                        break;

                    // 29 - 31 (DKick, Blink, Bruiser)
                    case AttribSpecial.DKICK:
                    case AttribSpecial.BLINK:
                    case AttribSpecial.BRUISER:
                        retflt *= 1.25f;
                        break;

                    // 24 (Shockwave)
                    case AttribSpecial.SHOCKWAVE:
                        retflt *= 1.25f;
                        break;

                    // 23 (hit cooldown)
                    case AttribSpecial.HIT_COOLDOWN:
                        retflt += 1;
                        break;

                    // 25 (Shockwave Fall)
                    case AttribSpecial.SHOCKWAVE_FALL:
                        retflt *= 1.25f;
                        break;
                }
            }
            // Math.Pow with a fractional exponent returns NaN for a negative base, so this expects
            // a non-negative total. The exponent makes price grow slightly faster than the summed
            // stats.
            retflt = (float)Math.Pow(retflt, 1.1);
            // Scaling by seg, truncating to int and dividing back rounds down to a multiple of
            // 1/seg: with seg 4, 51.52 becomes 206 / 4 = 51.5.
            retflt *= seg;
            int ret = (int)retflt;
            return (float)ret / seg;
        }

        /// <summary>
        /// Resets base stats, price and all four special slots. name, drawName, level, rarity and
        /// yOffset keep their values, and Randomize relies on name surviving for its name checks.
        /// </summary>
        internal void Clear()
        {
            strength = 0;
            speed = 0;
            awesome = 0;
            defense = 0;
            price = 0;
            attribSpecial = new AttribSpecial[4];
            for (int i = 0; i < attribSpecial.Length; i++)
            {
                attribSpecial[i].type = AttribSpecial.NONE;
            }
        }

        /// <summary>
        /// Starts from RARITY_NONE; the upgrade tosses in the three-argument overload can still
        /// raise it.
        /// </summary>
        internal void Randomize(int level, int type)
        {
            Randomize(level, type, RARITY_NONE);
        }

        /// <summary>
        /// Replaces stats and specials with a fresh roll for a level and a Clothes type code. The
        /// level parameter shadows the field, and this.level is not changed. The rarity parameter
        /// is the starting rarity; it is raised by up to two tosses and stored in the field only
        /// near the end. CharStats.levelFac needs entries at level and level + 1.
        /// </summary>
        internal void Randomize(int level, int type, int rarity)
        {
            // Clearing first sets every slot to NONE, which the free-slot searches below depend
            // on.
            Clear();
            if (CharlieWin.Rand.CoinToss(0.1f))
            {
                rarity++;
            }
            if (CharlieWin.Rand.CoinToss(0.1f))
            {
                rarity++;
            }

            // Caps rarity at RARITY_SUPER_EPIC: starting at 3 with both tosses hit gives 5, which
            // becomes 4.
            if (rarity > 4)
            {
                rarity = 4;
            }

            // f and f2 bound the random stat rolls: the lower bound is this level's factor and the
            // upper bound is the next level's.
            float f = CharlieWin.character.CharStats.levelFac[level];
            float f2 = CharlieWin.character.CharStats.levelFac[level + 1];

            switch (type)
            {
                case Clothes.TYPE_CLOTHES:
                    // Each threshold reached raises the upper bound by 10 percent, compounding:
                    // level 25 gives f2 * 1.21, and level 40 and above gives f2 * 1.4641.
                    if (level >= 10)
                    {
                        f2 *= 1.1f;
                    }
                    if (level >= 20)
                    {
                        f2 *= 1.1f;
                    }
                    if (level >= 30)
                    {
                        f2 *= 1.1f;
                    }
                    if (level >= 40)
                    {
                        f2 *= 1.1f;
                    }
                    // The main stat is a roll between f and f2 times 7, truncated, plus rarity.
                    // Defense uses a factor of 2 and gets no rarity bonus.
                    strength = (int)(CharlieWin.Rand.GetRandomFloat(f, f2) * 7) + rarity;
                    defense = (int)(CharlieWin.Rand.GetRandomFloat(f, f2) * 2);

                    // Records slot 0's attack element so that a second element roll matching it
                    // can be dropped; -1 means no element yet.
                    int specType = -1;

                    if (rarity > RARITY_NONE)
                    {
                        // Rare and above always gets an elemental attack in slot 0 from the FIRE
                        // to ACID range. Above level 3 it is sometimes replaced by one from the
                        // ICE to SOUL_FIRE range.
                        attribSpecial[0].type = CharlieWin.Rand.GetRandomInt(AttribSpecial.ATTACK_FIRE, AttribSpecial.ATTACK_ACID + 1);
                        if (CharlieWin.Rand.CoinToss(0.1f) && level > 3)
                        {
                            attribSpecial[0].type = CharlieWin.Rand.GetRandomInt(AttribSpecial.ATTACK_ICE, AttribSpecial.ATTACK_SOUL_FIRE + 1);
                        }
                        attribSpecial[0].power = 1 + CharlieWin.Rand.GetRandomInt(0, level);
                        specType = attribSpecial[0].type;
                    }
                    // These named items get a fixed extra special: in slot 0 for a plain item, or
                    // in slot 1 when slot 0 already holds the rarity element.
                    if (name.ToString() == "Honey Badger Claws")
                    {
                        int idx = 0;
                        if (rarity > RARITY_NONE)
                        {
                            idx = 1;
                        }
                        attribSpecial[idx].type = AttribSpecial.WOUNDING;
                        attribSpecial[idx].power = 1 + CharlieWin.Rand.GetRandomInt(0, level);
                    }
                    if (name.ToString() == "Bear Hands")
                    {
                        int idx = 0;
                        if (rarity > RARITY_NONE)
                        {
                            idx = 1;
                        }
                        attribSpecial[idx].type = AttribSpecial.KNOCKBACK;                            
                        // Power scales with the natural log of level: at level 10, ln 10 * 5 is
                        // about 11.5, so the upper argument is 12. At level 1 the log is 0, so it
                        // is 1.
                        attribSpecial[idx].power = CharlieWin.Rand.GetRandomInt(1, 1 + (int)(Math.Log((double)level) * 5.0));
                    }

                    // Super rare and above may add a second element in the first free slot, with
                    // power bounded by the truncated factor f instead of level. If the roll equals
                    // specType, the slot is emptied again; its type goes back to NONE while its
                    // power stays set.
                    if (rarity > RARITY_RARE)
                    {
                        if (CharlieWin.Rand.CoinToss(0.5f) && level > 3)
                        {
                            for (int i = 0; i < attribSpecial.Length; i++)
                            {
                                if (attribSpecial[i].type == AttribSpecial.NONE)
                                {
                                    attribSpecial[i].type = CharlieWin.Rand.GetRandomInt(AttribSpecial.ATTACK_FIRE, AttribSpecial.ATTACK_ACID + 1);
                                    if (CharlieWin.Rand.CoinToss(0.1f) && level > 3)
                                    {
                                        attribSpecial[i].type = CharlieWin.Rand.GetRandomInt(AttribSpecial.ATTACK_ICE, AttribSpecial.ATTACK_SOUL_FIRE + 1);
                                    }
                                    attribSpecial[i].power = 1 + CharlieWin.Rand.GetRandomInt(0, (int)f);
                                    if (attribSpecial[i].type == specType)
                                    {
                                        attribSpecial[i].type = AttribSpecial.NONE;
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    // Each optional special below goes into the first free slot and is dropped
                    // when all four slots are full.
                    if (CharlieWin.Rand.CoinToss(0.35f) && level > 3)
                    {
                        for (int i = 0; i < attribSpecial.Length; i++)
                        {
                            if (attribSpecial[i].type == AttribSpecial.NONE)
                            {
                                attribSpecial[i].type = AttribSpecial.MULTIPLIER;
                                attribSpecial[i].power = 1;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Runs when the multiplier is not added, including when the toss hit but
                        // level is 3 or less; its result is not used.
                        CharlieWin.Rand.CoinToss(0.35f);
                    }

                    if (CharlieWin.Rand.CoinToss(0.35f) && level > 5)
                    {
                        for (int i = 0; i < attribSpecial.Length; i++)
                        {
                            if (attribSpecial[i].type == AttribSpecial.NONE)
                            {
                                attribSpecial[i].type = AttribSpecial.SHOCKWAVE;
                                attribSpecial[i].power = 1;
                                break;
                            }
                        }
                    }

                    if (CharlieWin.Rand.CoinToss(0.35f) && level > 7)
                    {
                        for (int i = 0; i < attribSpecial.Length; i++)
                        {
                            if (attribSpecial[i].type == AttribSpecial.NONE)
                            {
                                attribSpecial[i].type = AttribSpecial.STASIS;
                                attribSpecial[i].power = 1;
                                break;
                            }
                        }
                    }

                    break;

                // Hats roll awesome as the main stat. From rare up, HatBlip fills slot 0. From
                // super rare up, HatBlip may also fill slot 1, and it leaves slot 1 empty when its
                // roll repeats slot 0's type.
                case Clothes.TYPE_HAT:
                    awesome = (int)(CharlieWin.Rand.GetRandomFloat(f, f2) * 7) + rarity;
                    defense = (int)(CharlieWin.Rand.GetRandomFloat(f, f2) * 2);
                    if (rarity > RARITY_NONE)
                    {
                        int spec = HatBlip(0, rarity, level, -1);
                        if (rarity > RARITY_RARE)
                        {
                            HatBlip(1, rarity, level, spec);
                        }
                    }
                    if (CharlieWin.Rand.CoinToss(0.35f) && level > 7)
                    {
                        for (int i = 0; i < attribSpecial.Length; i++)
                        {
                            if (attribSpecial[i].type == AttribSpecial.NONE)
                            {
                                attribSpecial[i].type = AttribSpecial.DUPPER;
                                attribSpecial[i].power = 1;
                                break;
                            }
                        }
                    }
                    CharlieWin.Rand.CoinToss(0.35f);
                    break;

                // Gloves roll defense as the main stat. From rare up, slot 0 gets an elemental
                // defense; from super rare up, HatBlip adds a non-elemental special in slot 1 with
                // no duplicate check.
                case Clothes.TYPE_GLOVES:
                    defense = (int)(CharlieWin.Rand.GetRandomFloat(f, f2) * 7) + rarity;
                    if (rarity > RARITY_NONE)
                    {
                        attribSpecial[0].type = CharlieWin.Rand.GetRandomInt(AttribSpecial.DEFENSE_FIRE, AttribSpecial.DEFENSE_ACID + 1);
                        attribSpecial[0].power = 1 + CharlieWin.Rand.GetRandomInt(0, (int)f);
                        if (rarity > RARITY_RARE)
                        {
                            HatBlip(1, rarity, level, -1);
                        }
                    }

                    if (CharlieWin.Rand.CoinToss(0.25f) && level > 2)
                    {
                        for (int i = 0; i < attribSpecial.Length; i++)
                        {
                            if (attribSpecial[i].type == AttribSpecial.NONE)
                            {
                                attribSpecial[i].type = AttribSpecial.HIT_COOLDOWN;
                                attribSpecial[i].power = 1;
                                break;
                            }
                        }
                    }
                    if (CharlieWin.Rand.CoinToss(0.25f) && level > 4)
                    {
                        for (int i = 0; i < attribSpecial.Length; i++)
                        {
                            if (attribSpecial[i].type == AttribSpecial.NONE)
                            {
                                attribSpecial[i].type = AttribSpecial.SHOCKWAVE_FALL;
                                attribSpecial[i].power = 1;
                                break;
                            }
                        }
                    }
                    if (CharlieWin.Rand.CoinToss(0.25f) && level > 8)
                    {
                        for (int i = 0; i < attribSpecial.Length; i++)
                        {
                            if (attribSpecial[i].type == AttribSpecial.NONE)
                            {
                                attribSpecial[i].type = AttribSpecial.SHOCKWAVE_COUNTER;
                                attribSpecial[i].power = 1;
                                break;
                            }
                        }
                    }
                    CharlieWin.Rand.CoinToss(0.35f);
                    break;

                // Shoes get a fixed speed of 7 per level, with no randomness, rarity bonus or
                // specials: level 5 gives 35.
                case Clothes.TYPE_SHOES:
                    speed = 7 * level;
                    break;
            }

            // Above level 2, every item gets a requirement in the slot after the last filled one.
            // With [FIRE, MULTIPLIER, NONE, NONE] the scan stops at 1 and uses slot 2. With all
            // four full, it reuses slot 3 and overwrites that special. With all empty, it ends at
            // 0 and moves to slot 1, leaving slot 0 free.
            if (level > 2)
            {
                int idx = attribSpecial.Length - 1;
                while (idx > 0 && attribSpecial[idx].type == AttribSpecial.NONE)
                {
                    idx--;
                }
                if (idx < attribSpecial.Length - 1)
                {
                    idx++;
                }

                // There is no case for TYPE_SHOES, so for shoes the chosen slot keeps type NONE
                // but still gets the power set below.
                switch (type)
                {
                    case Clothes.TYPE_HAT:
                        if (CharlieWin.Rand.CoinToss(0.5f))
                        {
                            attribSpecial[idx].type = AttribSpecial.REQ_ANARCHI;
                        }
                        else
                        {
                            attribSpecial[idx].type = AttribSpecial.REQ_DEFENSE;
                        }
                        break;

                    case Clothes.TYPE_CLOTHES:
                        if (CharlieWin.Rand.CoinToss(0.5f))
                        {
                            attribSpecial[idx].type = AttribSpecial.REQ_STRENGTH;
                        }
                        else
                        {
                            attribSpecial[idx].type = AttribSpecial.REQ_SPEED;
                        }
                        break;

                    case Clothes.TYPE_GLOVES:
                        if (CharlieWin.Rand.CoinToss(0.5f))
                        {
                            attribSpecial[idx].type = AttribSpecial.REQ_DEFENSE;
                        }
                        else
                        {
                            attribSpecial[idx].type = AttribSpecial.REQ_STRENGTH;
                        }
                        break;
                }
                // The value is the level's stat maximum from CharStats plus a roll from 60, with a
                // floor of 101.
                attribSpecial[idx].power = CharlieWin.character.CharStats.GetLevdStatMax(level) + CharlieWin.Rand.GetRandomInt(60, 100);
                if (attribSpecial[idx].power < 101)
                {
                    attribSpecial[idx].power = 101;
                }
            }

            // Raises any active special left at power 0 to 1 before pricing.
            for (int i = 0; i < attribSpecial.Length; i++)
            {
                if (attribSpecial[i].type != AttribSpecial.NONE && attribSpecial[i].power == 0)
                {
                    attribSpecial[i].power = 1;
                }
            }
            // Pricing before the rarity field is set makes no difference, because MakePrice never
            // reads rarity. The subtraction puts the price just below the rounded value: 51
            // becomes 50.95 or 50.99.
            price = MakePrice(1);
            this.rarity = rarity;
            if (CharlieWin.Rand.CoinToss(0.5f))
            {
                price = price - 0.05f;
            }
            else
            {
                price = price - 0.01f;
            }
        }

        /// <summary>
        /// Writes one random special, drawn starting at HEALTH_SAP and skipping WOUNDING, into slot
        /// idx and returns its type. It returns -1 without touching the slot when the roll equals
        /// compare. Any draw at or above WOUNDING is shifted up one: 12 becomes CRIPPLE (13) and 13
        /// becomes CRITS (14).
        /// </summary>
        private int HatBlip(int idx, int rarity, int level, int compare)
        {
            int spec = CharlieWin.Rand.GetRandomInt(AttribSpecial.HEALTH_SAP, AttribSpecial.CRITS);
            if (spec >= AttribSpecial.WOUNDING)
            {
                spec++;
            }
            if (spec == compare)
            {
                return -1;
            }

            float f = CharlieWin.character.CharStats.levelFac[level];

            attribSpecial[idx].type = spec;
            attribSpecial[idx].power = 1 + CharlieWin.Rand.GetRandomInt(0, level);

            // CRITS, CRIPPLE and KNOCKBACK replace the level-based power with a log-of-level roll,
            // using factors 3, 4 and 5: at level 20, ln 20 * 3 is about 8.99, giving an upper
            // argument of 9 for CRITS.
            switch (spec)
            {
                case AttribSpecial.CRITS:
                    attribSpecial[idx].power = CharlieWin.Rand.GetRandomInt(1, 1 + (int)(Math.Log((double)level) * 3.0));
                    break;
                case AttribSpecial.CRIPPLE:
                    attribSpecial[idx].power = CharlieWin.Rand.GetRandomInt(1, 1 + (int)(Math.Log((double)level) * 4.0));
                    break;
                case AttribSpecial.KNOCKBACK:
                    attribSpecial[idx].power = CharlieWin.Rand.GetRandomInt(1, 1 + (int)(Math.Log((double)level) * 5.0));
                    break;
            }
           
            return attribSpecial[idx].type;
        }

        /// <summary>
        /// Adds one point to strength when CoinToss(0.1f) returns true; the two methods below do
        /// the same for awesome and defense.
        /// </summary>
        private void StrengthBlip()
        {
            if (CharlieWin.Rand.CoinToss(0.1f))
            {
                strength++;
            }
        }

        private void AwesomeBlip()
        {
            if (CharlieWin.Rand.CoinToss(0.1f))
            {
                awesome++;
            }
        }

        private void DefenseBlip()
        {
            if (CharlieWin.Rand.CoinToss(0.1f))
            {
                defense++;
            }
        }

        /// <summary>
        /// Holds one slot's special: a type code below plus a power, which for REQ_ codes is the
        /// value Randomize derives from the level's stat maximum. As a struct, array elements are
        /// edited in place through attribSpecial[i]. The codes are saved by Write and NetWrite and
        /// drawn as numeric ranges in Randomize and HatBlip, so renumbering them changes saved data
        /// and the rolls.
        /// </summary>
        public struct AttribSpecial
        {
            /// <summary>
            /// 0 marks a free slot and is also a new struct's default, so fresh arrays start with
            /// every slot free.
            /// </summary>
            public const int NONE = 0;

            public const int ATTACK_FIRE = 1;
            public const int ATTACK_THUNDER = 2;
            public const int ATTACK_POISON = 3;
            public const int ATTACK_ACID = 4;

            public const int DEFENSE_FIRE = 5;
            public const int DEFENSE_THUNDER = 6;
            public const int DEFENSE_POISON = 7;
            public const int DEFENSE_ACID = 8;

            public const int HEALTH_SAP = 9;
            public const int KNOCKBACK = 10;
            public const int COOLDOWN = 11;
            public const int WOUNDING = 12;
            public const int CRIPPLE = 13;
            public const int CRITS = 14;

            public const int ATTACK_ICE = 15;
            public const int ATTACK_SOUL_FIRE = 16;

            public const int HEALTH_BOOST = 17;
            public const int REQ_STRENGTH = 18;
            public const int REQ_SPEED = 19;
            public const int REQ_DEFENSE = 20;
            public const int REQ_ANARCHI = 21;

            public const int MULTIPLIER = 22;
            public const int HIT_COOLDOWN = 23;
            public const int SHOCKWAVE = 24;
            public const int SHOCKWAVE_FALL = 25;
            public const int SHOCKWAVE_COUNTER = 26;
            public const int STASIS = 27;

            public const int DUPPER = 28;
            public const int DKICK = 29;
            public const int BLINK = 30;
            public const int BRUISER = 31;

            public int type;
            public int power;
        }
    }
}
