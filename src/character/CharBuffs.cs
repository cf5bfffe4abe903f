/*
 * Tracks timed status effects on one character. A fixed array of Buff slots, indexed by the public
 * type constants, holds for each effect the time left, a per-tick power and a damage reservoir.
 * SetBuff starts or refreshes a slot. Update runs once per frame: it counts every live slot down,
 * applies damage ticks, scripts special deaths and raises the public boolean flags, which other
 * code reads for that frame only. A damage-over-time slot runs until its reservoir is spent, and
 * CheckResetBuff may then restart it on a weakened ordinary enemy. SetKill credits special kills
 * to a player's achievement. The three Net methods send up to three active slots:
 * SetupNetWriteBool then WriteNetWriteBool on one side, ReadNetWriteBool with the same flag set on
 * the other.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CharlieWin.netplay;
using CharlieWin.sfx;

namespace CharlieWin.character
{
    public class CharBuffs
    {
        /// <summary>
        /// One slot per effect type. time counts down in Update, power scales each damage tick, and
        /// powerReservoir is the total damage still owed; a slot is live only while time is above
        /// zero.
        /// </summary>
        private struct Buff
        {
            public float time, power, powerReservoir;
        }
        Buff[] buff;

        /// <summary>
        /// Must cover every type constant from 0 to 20, because SetBuff and Update index the array
        /// directly with them.
        /// </summary>
        const int TOTAL_BUFFS = 21;
        /// <summary>
        /// Effects travel in NetBool slots 4, 5 and 6. BUFF_MAX_IDX is the exclusive end, so at
        /// most three active effects are sent per packet.
        /// </summary>
        const int BUFF_WRITE_IDX = 4;
        const int BUFF_MAX_IDX = BUFF_WRITE_IDX + 3;

        /// <summary>
        /// Kill kinds passed to SetKill to choose which achievement counter is advanced.
        /// </summary>
        const int KILL_BURN = 0;
        const int KILL_ZAP = 1;
        const int KILL_POISON = 2;
        const int KILL_MELT = 3;
        const int KILL_SHATTER = 9;
        const int KILL_EXPLODE = 10;

        /// <summary>
        /// Slot indices into buff, and also the type argument of SetBuff.
        /// </summary>
        public const int DEBUFF_FIRE = 0;
        public const int DEBUFF_LIGHTNING = 1;
        public const int DEBUFF_POISON = 2;
        public const int DEBUFF_ACID = 3;
        public const int DEBUFF_WOUND = 4;
        public const int DEBUFF_CRIPPLE = 5;
        public const int BUFF_DEFENSE = 6;
        public const int BUFF_ATTACK = 7;
        public const int BUFF_SPEED = 8;
        public const int DEBUFF_ICE = 9;
        public const int DEBUFF_DARKFIRE = 10;
        public const int BUFF_DRUNK = 11;
        public const int BUFF_SPLODING = 12;
        public const int BUFF_GIANT = 13;
        public const int DEBUFF_EYE_FROZEN = 14;
        public const int DEBUFF_HIT_SELF = 15;
        public const int DEBUFF_DRUGS = 16;
        public const int BUFF_DOUBLE = 17;
        public const int BUFF_ELECTROSHIELD = 18;
        public const int BUFF_JAMMIN = 19;
        public const int DEBUFF_CURSED = 20;

        /// <summary>
        /// Owning character; its hp, state, animation and ID drive every branch below.
        /// </summary>
        public Character c;

        /// <summary>
        /// Per-frame flags. Update sets them all false first and raises them again from the live
        /// slots, so they mean something only after Update has run for the current frame.
        /// </summary>
        public bool fire, lightning, poison, acid, wound, ice, defense, attack, speed;
        /// <summary>
        /// Web time left. SetWeb sets it to 5 and Update reduces it by frame time; Update's flag
        /// reset does not clear it.
        /// </summary>
        public float web;
        public bool stunned, darkFire, drunk, drunkBuff, iceBuff;
        /// <summary>
        /// Giant scale from 0 to 1, eased in and out by the BUFF_GIANT slot.
        /// </summary>
        public float giant;
        public bool sploder;
        public bool eyeFrozen, eyeDrop;
        public bool hitSelf;
        public bool drugs;
        public bool doub;
        public bool electroShield;
        /// <summary>
        /// Fractional part of the jammin time while that buff is shown, otherwise -1.
        /// </summary>
        public float jamminBuff;
        public bool jammin;
        public bool cursed;

        /// <summary>
        /// Allocates one slot per type constant. Clear then puts the persistent values, such as
        /// jamminBuff, into their start state.
        /// </summary>
        public CharBuffs(Character c)
        {
            this.c = c;
            this.buff = new Buff[TOTAL_BUFFS];
            Clear();
        }

        /// <summary>
        /// Zeroes every slot and every persistent value, ending all effects at once. Update calls
        /// it for executed characters and for fallen player characters.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < buff.Length; i++)
            {
                buff[i].time = 0;
                buff[i].power = 0;
                buff[i].powerReservoir = 0;
            }
            fire = lightning = poison = acid = wound = defense = attack = speed = ice = darkFire = drunk = drunkBuff = false;
            stunned = false;
            iceBuff = false;
            sploder = false;
            giant = 0;
            web = 0;
            eyeFrozen = eyeDrop = false;
            hitSelf = false;
            drugs = false;
            doub = false;
            electroShield = false;
            // -1 marks "no jammin phase", the same sentinel Update uses.
            jamminBuff = -1;
            jammin = false;
            cursed = false;
        }

        /// <summary>
        /// Starts or refreshes one effect. The damage types (fire, darkfire, ice, acid, lightning,
        /// poison, wound) restart at time 20, keep the larger of the old and new power plus a small
        /// bonus, and add the new power to the reservoir. Plain timed buffs just take the power as
        /// their duration.
        /// </summary>
        public void SetBuff(int type, float power)
        {
            // Clients do not apply effects to characters with ID 4 or above; those slots arrive
            // through ReadNetWriteBool instead.
            if (NetSession.IsClient() && c.ID >= 4) return;

            // Incoming power is halved, then varied by ±10%: a power of 10 becomes 5, then
            // anything from 4.5 to 5.5. This scaled value is also the duration for the timed buffs
            // below.
            power *= 0.5f;
            power *= Rand.GetRandomFloat(0.9f, 1.1f);

            switch (type)
            {
                case DEBUFF_ICE:
                    // A slot that has run out starts again from zero power, so stale power from an
                    // earlier effect does not carry over.
                    if (buff[type].time <= 0)
                        buff[type].power = 0;
                    buff[type].time = 20;
                    // Example: old power 4 and new power 5 gives 5, then 5 + 0.25 = 5.25. The
                    // reservoir grows by 5 whatever the old power was.
                    if (buff[type].power < power)
                        buff[type].power = power;
                    buff[type].power += power * 0.05f;
                    buff[type].powerReservoir += power;
                    break;
                case DEBUFF_CURSED:
                    // Curse duration is the scaled power itself.
                    buff[type].time = power;
                    break;
                case DEBUFF_FIRE:
                    if (buff[type].time <= 0)
                        buff[type].power = 0;
                    buff[type].time = 20;
                    if (buff[type].power < power)
                        buff[type].power = power;
                    buff[type].power += power * 0.05f;
                    buff[type].powerReservoir += power;
                    break;
                case DEBUFF_DARKFIRE:
                    if (buff[type].time <= 0)
                        buff[type].power = 0;
                    buff[type].time = 20;
                    if (buff[type].power < power)
                        buff[type].power = power;
                    buff[type].power += power * 0.05f;
                    buff[type].powerReservoir += power;
                    break;
                case DEBUFF_ACID:
                    if (buff[type].time <= 0)
                        buff[type].power = 0;
                    buff[type].time = 20;
                    // Relic acid resistance applies only to characters with ID below 4. It scales
                    // power before the comparison, so it lowers both the power and the reservoir
                    // gain.
                    if (c.ID < 4)
                        power *= 1 - c.stats.relics.GetAcidResist();
                    if (buff[type].power < power)
                        buff[type].power = power;
                    buff[type].power += power * 0.1f;
                    buff[type].powerReservoir += power;
                    break;
                case DEBUFF_LIGHTNING:
                    if (buff[type].time <= 0)
                        buff[type].power = 0;
                    // The sound plays on every application, including refreshes.
                    Sound.PlaySnd(Sound.Category.FX, "zelem");
                    buff[type].time = 20;
                    if (buff[type].power < power)
                        buff[type].power = power;
                    buff[type].power += power * 0.015f;
                    buff[type].powerReservoir += power;
                    break;
                case DEBUFF_POISON:
                    if (buff[type].time <= 0)
                        buff[type].power = 0;
                    buff[type].time = 20;
                    if (buff[type].power < power)
                        buff[type].power = power;
                    // Poison gets the largest stacking bonus, 20% of the new power per
                    // application.
                    buff[type].power += power * 0.2f;
                    buff[type].powerReservoir += power;
                    break;
                case DEBUFF_WOUND:
                    // Creature type 11 ignores wound entirely.
                    if (c.creature != 11)
                    {
                        if (buff[type].time <= 0)
                            buff[type].power = 0;
                        Sound.PlaySpre(20);
                        buff[type].time = 20;
                        if (c.ID < 4)
                            power *= 1 - c.stats.relics.GetWoundResist();
                        if (buff[type].power < power)
                            buff[type].power = power;
                        buff[type].power += power * 0.1f;
                        buff[type].powerReservoir += power;
                    }
                    break;
                case DEBUFF_CRIPPLE:
                    if (buff[type].time <= 0)
                        buff[type].power = 0;
                    Sound.PlaySnd(Sound.Category.FX, "crunch");
                    // Ranks subtract from the cripple strength, and the subtractions add up. A
                    // scaled power of 2.5 leaves 0.5 on a miniboss; on a boss it goes below zero
                    // and the hit is ignored.
                    float cripple = power;
                    if (c.elite) cripple--;
                    if (c.miniboss) cripple -= 2;
                    if (c.boss) cripple -= 3;
                    if (cripple > 0)
                    {
                        // Stun strength accumulates over hits but is capped at 5. Time 5 is a
                        // marker that Update keeps pinning while the stun lasts.
                        buff[type].time = 5;
                        buff[type].power += cripple;
                        if (buff[type].power > 5) buff[type].power = 5;
                    }
                    break;
                case BUFF_DEFENSE:
                    buff[type].time = power;
                    break;
                case DEBUFF_DRUGS:
                    buff[type].time = power;
                    break;
                case BUFF_DOUBLE:
                    buff[type].time = power;
                    break;
                case DEBUFF_EYE_FROZEN:
                    buff[type].time = power;
                    // Each eye-frozen tick deals twice the awesome attack of the last attacker, so
                    // lastHitBy must index a valid entry of Game1.character here.
                    buff[type].power = Game1.character[c.lastHitBy].stats.GetAwesomeAttack() * 2;
                    break;
                case BUFF_ATTACK:
                    buff[type].time = power;
                    break;
                case BUFF_SPEED:
                    buff[type].time = power;
                    break;
                case BUFF_SPLODING:
                    buff[type].time = power;
                    break;
                case BUFF_GIANT:
                    buff[type].time = power;
                    break;
                case DEBUFF_HIT_SELF:
                    buff[type].time = power;
                    break;
                case BUFF_DRUNK:
                    // A fresh drunk buff starts at 16 and a refresh at 15. Update acts only once
                    // time is below 15, so a new one takes about one time unit to kick in.
                    if (buff[type].time <= 0)
                        buff[type].time = 16;
                    else
                        buff[type].time = 15;
                    break;
                case BUFF_JAMMIN:
                    if (buff[type].time <= 0)
                        buff[type].time = 16;
                    else
                        buff[type].time = 15;
                    break;
                case BUFF_ELECTROSHIELD:
                    buff[type].time = power;
                    break;
            }
        }

        /// <summary>
        /// True when the character is dead (hp below zero) while still burning with more than one
        /// unit of fire time left.
        /// </summary>
        public bool GetFlamingDeath()
        {
            if (c.hp < 0 && buff[DEBUFF_FIRE].time > 1)
                return true;
            return false;
        }

        public void SetWeb()
        {
            web = 5;
        }

        /// <summary>
        /// Per-frame step. It clears every flag, applies the global resets, then walks all slots in
        /// index order. Frame time is subtracted from each live slot before its case runs, so each
        /// case compares the new time with prevTime to detect boundaries.
        /// </summary>
        public void Update()
        {
            fire = false;
            acid = false;
            lightning = false;
            poison = false;
            wound = false;
            stunned = false;
            speed = false;
            attack = false;
            defense = false;
            darkFire = false;
            ice = false;
            drunk = false;
            drunkBuff = false;
            iceBuff = false;
            eyeFrozen = false;
            eyeDrop = false;
            hitSelf = false;
            drugs = false;
            doub = false;
            sploder = false;
            electroShield = false;
            jamminBuff = -1;
            jammin = false;
            cursed = false;

            // Counts down only while positive, so web can end slightly below zero.
            if (web > 0)
                web -= Game1.frameTime;

            // A player character (ID below 4) that has died and is in its "hitland" animation
            // loses all effects.
            if (c.ID < 4 && c.hp < 0 && c.cAnim.animName == "hitland")
                Clear();

            // Being shock-thrown while airborne shows the lightning effect even without a
            // lightning slot.
            if (c.charUpdate.shockThrownBy > -1 && c.state == Character.STATE_AIR)
                lightning = true;

            // Executed characters lose every effect, so the loop below finds no live slots for
            // them this frame.
            if (c.executed > -1)
                Clear();

            for (int i = 0; i < buff.Length; i++)
            {
                // Slots already at or below zero at the start of the frame are skipped, so no case
                // runs on them.
                if (buff[i].time <= 0) continue;

                float prevTime = buff[i].time;
                buff[i].time -= Game1.frameTime;

                // prevHp lets the damage cases detect the exact tick that takes hp to 1 or below.
                float prevHp = c.hp;
                // Damage is shown at a random height between 30 and half the character's height,
                // measured above the ground at its location.
                float hitHeight = Rand.GetRandomFloat(30, c.height / 2);

                switch (i)
                {
                    #region electro shield
                    case BUFF_ELECTROSHIELD:
                        electroShield = true;
                        break;
                    #endregion
                    #region double
                    case BUFF_DOUBLE:
                        doub = true;
                        break;
                    #endregion
                    #region eye frozen
                    case DEBUFF_EYE_FROZEN:
                        eyeFrozen = true;
                        // The integer parts of time*2 differ whenever the countdown crosses a
                        // multiple of 0.5. Example: prevTime 10.52 minus a frame time of 0.03
                        // gives 10.49; 21 versus 20 triggers a tick.
                        if ((int)(buff[i].time * 2) != (int)(prevTime * 2))
                        {
                            eyeDrop = true;
                            if (c.hp > 1 && c.state == Character.STATE_GROUND)
                                c.cAnim.SetAnimation("hit");
                            Sound.PlaySnd(Sound.Category.FX, "poison");
                            // Eye-frozen damage never kills. No tick runs at 1 hp or less, and hp
                            // is clamped back up to 1 after each tick.
                            if (c.hp > 1)
                            {
                                c.Damage(buff[i].power, 11, hitHeight + Game1.Map().GetGround(c.loc));
                                if (c.hp < 1)
                                    c.hp = 1;
                            }
                        }
                        break;
                    #endregion
                    #region drugs
                    case DEBUFF_DRUGS:
                        drugs = true;
                        // Each crossing of a whole time unit throws the character into the air,
                        // provided it is grounded, alive and not grabbed. The throw uses a random
                        // sideways speed and facing and is credited to the last attacker.
                        if ((int)buff[i].time != (int)prevTime && c.state == Character.STATE_GROUND && c.hp > 0 && c.grabbedBy < 0)
                        {
                            c.state = Character.STATE_AIR;
                            c.traj.Z = 1000;
                            c.traj.X = Rand.GetRandomFloat(-1000, 1000);
                            c.traj.Y = Rand.GetRandomFloat(-200, 200);
                            c.cAnim.SetAnimation("jhit", true);
                            c.face = Rand.GetRandomInt(0, 2);
                            c.charUpdate.thrown = true;
                            c.charUpdate.thrownBy = c.lastHitBy;
                        }
                        break;
                    #endregion
                    #region exploding
                    case BUFF_SPLODING:
                        // A multiple of 1/60 is crossed almost every frame, so this works as a
                        // per-frame visibility pulse; the same test drives the other effect flags
                        // below.
                        if ((int)(buff[i].time * 60) != (int)(prevTime * 60))
                            sploder = true;
                        // The frame that takes time to zero or below detonates once. Zeroing the
                        // slot lets the skip at the top of the loop stop any repeat.
                        if (buff[i].time <= 0)
                        {
                            c.charUpdate.Splode();
                            buff[i].power = 0;
                            buff[i].time = 0;
                        }
                        break;
                    #endregion
                    #region gaint
                    case BUFF_GIANT:
                        // During the last half unit the scale shrinks with time: 0.25 left gives
                        // 0.5. Otherwise it grows by frame time up to 1.
                        if (buff[i].time < 0.5f)
                            giant = buff[i].time * 2;
                        else
                        {
                            if (giant < 1)
                                giant += Game1.frameTime;
                            if (giant > 1)
                                giant = 1;
                        }
                        break;
                    #endregion
                    #region hit self
                    case DEBUFF_HIT_SELF:
                        hitSelf = true;
                        break;
                    #endregion
                    #region buffs
                    case BUFF_DEFENSE:
                        defense = true;
                        break;
                    case BUFF_SPEED:
                        speed = true;
                        break;
                    case BUFF_ATTACK:
                        attack = true;
                        break;
                    case BUFF_DRUNK:
                        // Drunk effects start only once time drops below 15; see the 16/15 start
                        // values in SetBuff.
                        if (buff[i].time < 15)
                        {
                            if ((int)(buff[i].time * 60) != (int)(prevTime * 60))
                                drunk = true;
                            drunkBuff = true;
                        }
                        break;
                    case BUFF_JAMMIN:
                        if (buff[i].time < 15)
                        {
                            // Fractional part of the time (12.3 gives about 0.3), which gives a
                            // phase that repeats every unit.
                            jamminBuff = buff[i].time - (int)buff[i].time;
                            if ((int)(buff[i].time * 60) != (int)(prevTime * 60))
                                jammin = true;
                        }
                        break;
                    #endregion
                    #region fire
                    case DEBUFF_FIRE:
                        // A fire slot with no reservoir left does nothing, though its time still
                        // counts down.
                        if (buff[i].powerReservoir <= 0)
                            break;
                        // While the reservoir lasts, time never falls below 10, so fire ends by
                        // running dry, not by timing out.
                        if (buff[i].time < 10)
                            buff[i].time = 20;
                        if ((int)(buff[i].time * 2) != (int)(prevTime * 2))
                        {
                            // Each half-unit tick deals half the power and drains the same amount
                            // from the reservoir. With power 6, each tick deals 3: a reservoir of
                            // 5 goes to 2, then to -1, which ends the slot.
                            if (c.hp > 1)
                            {
                                Sound.PlaySpre(4);
                                c.Damage(buff[i].power * 0.5f, 1, hitHeight + Game1.Map().GetGround(c.loc));
                                buff[i].powerReservoir -= buff[i].power * 0.5f;
                                if (buff[i].powerReservoir < 0)
                                {
                                    buff[i].time = 0;
                                    buff[i].powerReservoir = 0;
                                    // On a weak ordinary enemy, CheckResetBuff may restart the
                                    // fire at once at full strength.
                                    CheckResetBuff(i);
                                }
                            }
                            else
                            {
                                // A character already at 1 hp or less is put back to 2 hp if it is
                                // idle or running and its dyingFrame is at or below zero.
                                if (c.dyingFrame <= 0 && (c.cAnim.animName == "idle" || c.cAnim.animName == "run"))
                                {
                                    c.hp = 2;
                                }
                            }

                            // The tick that took hp from above 1 to 1 or below becomes a scripted
                            // death, with hp held at 2. A grounded character that can show
                            // "skinless" dies burned, with hp -1 and a burn kill credited. A giant
                            // that cannot show it plays "die" if on the ground. Anyone else
                            // survives at 2 hp.
                            if (c.hp <= 1 && prevHp > 1)
                            {
                                if (c.dyingFrame <= 0)
                                {
                                    c.hp = 2;
                                    if (c.cAnim.canSkinless)
                                    {
                                        if (c.state == Character.STATE_GROUND)
                                        {
                                            c.draw.bones = 1;
                                            if (c.cAnim.animName != "skinless")
                                            {
                                                c.cAnim.SetAnimation("skinless");
                                                Sound.PlaySnd(Sound.Category.FX, "burned");
                                            }
                                            c.hp = -1;
                                            buff[i].time = 20;
                                            fire = true;
                                            SetKill(KILL_BURN);
                                        }
                                    }
                                    else
                                    {
                                        if (c.giant && c.state == Character.STATE_GROUND && c.cAnim.animName != "die")
                                        {
                                            c.cAnim.SetAnimation("die");
                                            c.hp = -1;
                                        }
                                    }
                                }
                            }
                        }
                        // The fire flag pulses almost every frame while the slot burns, including
                        // after a burn death, because time was set back to 20.
                        if ((int)(buff[i].time * 60) != (int)(prevTime * 60))
                            fire = true;
                        break;
                    #endregion
                    #region darkfire
                    // Follows the fire rules, but passes 11 to Damage, raises darkFire, and skips
                    // the damage for executed characters while still draining the reservoir.
                    case DEBUFF_DARKFIRE:
                        if (buff[i].powerReservoir <= 0)
                            break;
                        if (buff[i].time < 10)
                            buff[i].time = 20;
                        if ((int)(buff[i].time * 2) != (int)(prevTime * 2))
                        {
                            if (c.hp > 1)
                            {
                                Sound.PlaySpre(4);
                                if (c.executed <= -1)
                                    c.Damage(buff[i].power * 0.5f, 11, hitHeight + Game1.Map().GetGround(c.loc));
                                buff[i].powerReservoir -= buff[i].power * 0.5f;
                                if (buff[i].powerReservoir < 0)
                                {
                                    buff[i].time = 0;
                                    buff[i].powerReservoir = 0;
                                    CheckResetBuff(i);
                                }
                            }
                            else
                            {
                                if (c.dyingFrame <= 0 && (c.cAnim.animName == "idle" || c.cAnim.animName == "run"))
                                {
                                    c.hp = 2;
                                }
                            }

                            if (c.hp <= 1 && prevHp > 1)
                            {
                                if (c.dyingFrame <= 0)
                                {
                                    c.hp = 2;
                                    if (c.cAnim.canSkinless)
                                    {
                                        if (c.state == Character.STATE_GROUND)
                                        {
                                            c.draw.bones = 1;
                                            if (c.cAnim.animName != "skinless")
                                            {
                                                c.cAnim.SetAnimation("skinless");
                                                Sound.PlaySnd(Sound.Category.FX, "burned");
                                            }
                                            c.hp = -1;
                                            buff[i].time = 20;
                                            darkFire = true;
                                            SetKill(KILL_BURN);
                                        }
                                    }
                                    else
                                    {
                                        if (c.giant && c.state == Character.STATE_GROUND && c.cAnim.animName != "die")
                                        {
                                            c.cAnim.SetAnimation("die");
                                            c.hp = -1;
                                        }
                                    }
                                }
                            }
                        }
                        if ((int)(buff[i].time * 60) != (int)(prevTime * 60))
                            darkFire = true;
                        break;
                    #endregion
                    #region lightning
                    case DEBUFF_LIGHTNING:
                        // Lightning checks the time just decremented instead of the reservoir, so
                        // it skips the frame on which it expires. Otherwise it follows fire, with
                        // 0.7 of power per tick.
                        if (buff[i].time <= 0)
                            break;
                        if (buff[i].time < 10)
                            buff[i].time = 20;
                        if ((int)(buff[i].time * 2) != (int)(prevTime * 2))
                        {
                            if (c.hp > 1)
                            {
                                Sound.PlaySnd(Sound.Category.FX, "zelem");
                                c.Damage(buff[i].power * 0.7f, 2, hitHeight + Game1.Map().GetGround(c.loc));
                                buff[i].powerReservoir -= buff[i].power * 0.7f;
                                if (buff[i].powerReservoir < 0)
                                {
                                    buff[i].time = 0;
                                    buff[i].powerReservoir = 0;
                                    CheckResetBuff(i);
                                }
                            }
                            else
                            {
                                if (c.dyingFrame <= 0 && (c.cAnim.animName == "idle" || c.cAnim.animName == "run"))
                                {
                                    c.hp = 2;
                                }
                            }

                            if (c.hp <= 1 && prevHp > 1)
                            {
                                if (c.dyingFrame <= 0)
                                {
                                    c.hp = 2;
                                    // A character that cannot show "zapped" ends the lightning
                                    // slot at the killing tick. Only a giant on the ground then
                                    // dies; anyone else stays at 2 hp.
                                    if (!c.cAnim.canZapped)
                                    {
                                        buff[i].time = 0;
                                        if (c.giant && c.state == Character.STATE_GROUND && c.cAnim.animName != "die")
                                        {
                                            c.cAnim.SetAnimation("die");
                                            c.hp = -1;
                                        }
                                    }
                                    else if (c.state == Character.STATE_GROUND)
                                    {
                                        c.draw.bones = 1;
                                        if (c.cAnim.animName != "zapped")
                                        {
                                            c.cAnim.SetAnimation("zapped");
                                            Sound.PlaySnd(Sound.Category.FX, "zapped");
                                        }
                                        c.hp = -1;
                                        // Holding time at 20 keeps the slot live after the zap
                                        // death, so the lightning flag keeps pulsing.
                                        buff[i].time = 20;
                                        lightning = true;
                                        SetKill(KILL_ZAP);
                                    }
                                }
                            }
                        }
                        if ((int)(buff[i].time * 60) != (int)(prevTime * 60))
                            lightning = true;
                        break;
                    #endregion
                    #region acid
                    case DEBUFF_ACID:
                        // Acid follows the fire pattern with 0.45 of power per tick. Its death
                        // uses the "skinless" animation with bones 0 and credits a melt kill.
                        if (buff[i].time <= 0)
                            break;
                        if (buff[i].time < 10)
                            buff[i].time = 20;
                        if ((int)(buff[i].time * 2) != (int)(prevTime * 2))
                        {
                            if (c.hp > 1)
                            {
                                Sound.PlaySpre(3);
                                c.Damage(buff[i].power * 0.45f, 4, hitHeight + Game1.Map().GetGround(c.loc));
                                buff[i].powerReservoir -= buff[i].power * 0.45f;
                                if (buff[i].powerReservoir < 0)
                                {
                                    buff[i].time = 0;
                                    buff[i].powerReservoir = 0;
                                    CheckResetBuff(i);
                                }
                            }
                            else
                            {
                                if (c.dyingFrame <= 0 && (c.cAnim.animName == "idle" || c.cAnim.animName == "run"))
                                {
                                    c.hp = 2;
                                }
                            }

                            if (c.hp <= 1 && prevHp > 1)
                            {
                                if (c.dyingFrame <= 0)
                                {
                                    c.hp = 2;
                                    if (c.cAnim.canSkinless)
                                    {
                                        if (c.state == Character.STATE_GROUND)
                                        {
                                            c.draw.bones = 0;
                                            if (c.cAnim.animName != "skinless")
                                            {
                                                c.cAnim.SetAnimation("skinless");
                                                Sound.PlaySnd(Sound.Category.FX, "skinless");
                                            }
                                            c.hp = -1;
                                            buff[i].time = 20;
                                            acid = true;
                                            SetKill(KILL_MELT);
                                        }
                                    }
                                    else
                                    {
                                        if (c.giant && c.state == Character.STATE_GROUND && c.cAnim.animName != "die")
                                        {
                                            c.cAnim.SetAnimation("die");
                                            c.hp = -1;
                                        }
                                    }
                                }
                            }
                        }
                        if ((int)(buff[i].time * 60) != (int)(prevTime * 60))
                            acid = true;
                        break;
                    #endregion
                    #region ice
                    case DEBUFF_ICE:
                        // Ice deals 0.45 of power per tick. Its killing tick sets hp to 0 and
                        // keeps the slot running without an animation change, and iceBuff stays
                        // raised for the whole life of the slot.
                        if (buff[i].time <= 0)
                            break;
                        if (buff[i].time < 10)
                            buff[i].time = 20;
                        if ((int)(buff[i].time * 2) != (int)(prevTime * 2))
                        {
                            if (c.hp > 1)
                            {
                                Sound.PlaySpre(5);
                                c.Damage(buff[i].power * 0.45f, 10, hitHeight + Game1.Map().GetGround(c.loc));
                                buff[i].powerReservoir -= buff[i].power * 0.45f;
                                if (buff[i].powerReservoir < 0)
                                {
                                    buff[i].time = 0;
                                    buff[i].powerReservoir = 0;
                                    CheckResetBuff(i);
                                }
                            }
                            else
                            {
                                if (c.dyingFrame <= 0 && (c.cAnim.animName == "idle" || c.cAnim.animName == "run"))
                                {
                                    c.hp = 2;
                                }
                            }

                            if (c.hp <= 1 && prevHp > 1)
                            {
                                if (c.dyingFrame <= 0)
                                {
                                    c.hp = 0;
                                    buff[i].time = 20;
                                    ice = true;
                                }
                            }
                        }
                        if ((int)(buff[i].time * 60) != (int)(prevTime * 60))
                            ice = true;
                        iceBuff = true;
                        break;
                    #endregion
                    #region poison
                    case DEBUFF_POISON:
                        // Poison deals 0.3 of power per tick. A grounded character that can show
                        // "guts" dies in that animation and earns a poison kill.
                        if (buff[i].time <= 0)
                            break;
                        if (buff[i].time < 10)
                            buff[i].time = 20;
                        if ((int)(buff[i].time * 2) != (int)(prevTime * 2))
                        {
                            if (c.hp > 1)
                            {
                                Sound.PlaySpre(5);
                                c.Damage(buff[i].power * 0.3f, 3, hitHeight + Game1.Map().GetGround(c.loc));
                                buff[i].powerReservoir -= buff[i].power * 0.3f;
                                if (buff[i].powerReservoir < 0)
                                {
                                    buff[i].time = 0;
                                    buff[i].powerReservoir = 0;
                                    CheckResetBuff(i);
                                }
                            }
                            else
                            {
                                if (c.dyingFrame <= 0 && (c.cAnim.animName == "idle" || c.cAnim.animName == "run"))
                                {
                                    c.hp = 2;
                                }
                            }

                            if (c.hp <= 1 && prevHp > 1)
                            {
                                if (c.dyingFrame <= 0)
                                {
                                    c.hp = 2;
                                    if (c.cAnim.canGuts)
                                    {
                                        if (c.state == Character.STATE_GROUND)
                                        {
                                            c.draw.bones = 0;
                                            // hp is set to -1 only when switching into "guts"; if
                                            // that animation is already playing, hp stays at 2.
                                            if (c.cAnim.animName != "guts")
                                            {
                                                c.cAnim.SetAnimation("guts");
                                                c.hp = -1;
                                            }
                                            buff[i].time = 20;
                                            poison = true;
                                            SetKill(KILL_POISON);
                                        }
                                    }
                                    else
                                    {
                                        if (c.giant && c.state == Character.STATE_GROUND && c.cAnim.animName != "die")
                                        {
                                            c.cAnim.SetAnimation("die");
                                            c.hp = -1;
                                        }
                                    }
                                }
                            }
                        }

                        if ((int)(buff[i].time * 60) != (int)(prevTime * 60))
                            poison = true;
                        break;
                    #endregion
                    #region curse
                    case DEBUFF_CURSED:
                        if ((int)(buff[i].time * 60) != (int)(prevTime * 60))
                            cursed = true;
                        // In its last time unit, a curse kills a grounded, guts-capable character
                        // still above 1 hp and shows the poison effect. This runs before the
                        // player check below.
                        if (buff[i].time < 1 && c.cAnim.canGuts && c.hp > 1 && c.state == Character.STATE_GROUND)
                        {
                            c.draw.bones = 0;
                            if (c.cAnim.animName != "guts")
                            {
                                c.cAnim.SetAnimation("guts");
                                c.hp = -1;
                            }
                            buff[i].time = 20;
                            poison = true;
                            c.hp = -1;
                        }
                        // Characters with ID below 4 never keep a curse: the slot and the flag are
                        // cleared in the same frame.
                        if (c.ID < 4)
                        {
                            buff[i].time = 0;
                            buff[i].powerReservoir = 0;
                            buff[i].power = 0;
                            cursed = false;
                        }
                        break;
                    #endregion
                    #region wound
                    case DEBUFF_WOUND:
                        // Wound depends on power, not on the reservoir or time. Power decays on
                        // every tick, so wound always wears off.
                        if (buff[i].power <= 0)
                            break;
                        if (buff[i].time < 10)
                            buff[i].time = 20;
                        if ((int)(buff[i].time * 2) != (int)(prevTime * 2))
                        {
                            // Wound never kills: hp is clamped to at least 1 after the tick.
                            // Running out of reservoir zeroes time, which ends the slot next
                            // frame.
                            if (c.hp > 1)
                            {
                                Sound.PlaySnd(Sound.Category.FX, "chunk");
                                c.Damage(buff[i].power * 0.4f, 5, hitHeight + Game1.Map().GetGround(c.loc));
                                buff[i].powerReservoir -= buff[i].power * 0.4f;
                                if (buff[i].powerReservoir < 0)
                                {
                                    buff[i].time = 0;
                                }
                                if (c.hp < 1)
                                    c.hp = 1;
                            }
                            else if (c.cAnim.animName == "bittenrun")
                            {
                                // A character at 1 hp or less in "bittenrun" takes a fixed 5
                                // damage and is knocked into the air instead.
                                c.Damage(5, c.grabbedBy, 100);
                                c.cAnim.SetAnimation("jhit");
                                c.traj.Z = 100;
                                c.state = Character.STATE_AIR;
                            }
                            // Power loses 20%, then another 0.1, per tick: 5 becomes 3.9. At zero
                            // or below, the check at the top ends the effect.
                            buff[i].power -= buff[i].power * 0.2f;
                            buff[i].power -= 0.1f;
                        }
                        // The wound flag pulses on each tenth of a time unit.
                        if ((int)(buff[i].time * 10) != (int)(prevTime * 10))
                            wound = true;
                        break;
                    #endregion
                    #region stunned
                    // Stun (cripple) pins time at 5 so it never expires on its own; power, not
                    // time, measures how long it lasts.
                    case DEBUFF_CRIPPLE:
                        if (buff[i].time <= 0)
                            break;
                        buff[i].time = 5;
                        if (c.cAnim.canStunned)
                        {
                            stunned = true;
                            // An idle or running character is switched into "stunned". Only while
                            // that animation plays does power, capped at 3, count down by frame
                            // time; at zero the stun ends (time -1) and the character returns to
                            // idle. In any other animation the stun waits.
                            switch (c.cAnim.animName)
                            {
                                case "idle":
                                case "run":
                                    c.cAnim.SetAnimation("stunned", true);
                                    break;
                                case "stunned":
                                    if (buff[i].power > 3)
                                        buff[i].power = 3;
                                    buff[i].power -= Game1.frameTime;
                                    if (buff[i].power <= 0)
                                    {
                                        buff[i].time = -1;
                                        stunned = false;
                                        c.cAnim.SetAnimation("idle", true);
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // Characters that cannot be stunned drop the effect at once.
                            buff[i].time = -1;
                        }
                        break;
                    #endregion
                }
            }
        }

        /// <summary>
        /// Credits a special kill to the player whose character (index 0 to 3) last hit this one.
        /// Nothing happens for other attackers or when no player matches. The KILL constant picks
        /// which counter of achievement 11 is advanced.
        /// </summary>
        public void SetKill(int b)
        {
            if (c.lastHitBy > -1 && c.lastHitBy < 4)
            {
                Player pl = Game1.gamerPlayerMap.GetPlayer(Game1.character[c.lastHitBy]);

                if (pl != null)
                {
                    switch (b)
                    {
                        case KILL_BURN:
                            ((CharlieWin.xdktools.achievements.achieves.BurnElectrocuteMeltPoison)pl.achievements.achievement[11]).Burn();
                            break;
                        case KILL_ZAP:
                            ((CharlieWin.xdktools.achievements.achieves.BurnElectrocuteMeltPoison)pl.achievements.achievement[11]).Zap();
                            break;
                        case KILL_POISON:
                            ((CharlieWin.xdktools.achievements.achieves.BurnElectrocuteMeltPoison)pl.achievements.achievement[11]).Poison();
                            break;
                        case KILL_MELT:
                            ((CharlieWin.xdktools.achievements.achieves.BurnElectrocuteMeltPoison)pl.achievements.achievement[11]).Melt();
                            break;
                        case KILL_SHATTER:
                            ((CharlieWin.xdktools.achievements.achieves.BurnElectrocuteMeltPoison)pl.achievements.achievement[11]).Shatter();
                            break;
                        case KILL_EXPLODE:
                            ((CharlieWin.xdktools.achievements.achieves.BurnElectrocuteMeltPoison)pl.achievements.achievement[11]).Explode();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Restarts a just-finished effect on an ordinary enemy (not boss, miniboss, elite or on
        /// the Renegade team) that is below one fifth of its max HP. Example with max HP 100 and hp
        /// 15: time becomes 100 and the reservoir 100, and power becomes 20 only if it was below 2.
        /// </summary>
        private void CheckResetBuff(int i)
        {
            if (!c.boss && !c.miniboss && !c.elite && c.team != Character.Team.Renegade)
            {
                if (c.hp < c.GetMaxHP() / 5f)
                {
                    buff[i].time = 100;
                    buff[i].powerReservoir = c.GetMaxHP();
                    float newPower = c.GetMaxHP() / 5f;
                    if (buff[i].power < 2)
                        buff[i].power = newPower;
                }
            }
        }

        /// <summary>
        /// True when any flag with a visible effect is raised this frame. Defense, attack, speed,
        /// stunned, web and giant do not count.
        /// </summary>
        internal bool IsEffect()
        {
            return (fire || lightning || poison || acid || wound || darkFire || ice || sploder || eyeDrop || electroShield || jammin || cursed);
        }

        /// <summary>
        /// Marks one NetBool slot per active effect, up to three, in array order. Slots 4 to 6 are
        /// cleared first so unused ones read false.
        /// </summary>
        internal void SetupNetWriteBool(NetBool netBool)
        {
            for (int i = BUFF_WRITE_IDX; i < BUFF_MAX_IDX; i++)
                netBool.val[i] = false;

            int a = 0;
            for (int i = 0; i < buff.Length; i++)
            {
                if (buff[i].time > 0)
                {
                    netBool.val[a + BUFF_WRITE_IDX] = true;
                    a++;
                    if (a >= 3)
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one record per active effect, in the same order and with the same three-entry
        /// limit as SetupNetWriteBool, so the array must not change between the two calls. Power
        /// and reservoir are truncated to whole numbers: 5.7 becomes 5.
        /// </summary>
        internal void WriteNetWriteBool(PacketWriter writer)
        {
            int a = 0;
            for (int i = 0; i < buff.Length; i++)
            {
                if (buff[i].time > 0)
                {
                    NetPacker.WriteByte(writer, i);
                    NetPacker.WriteSmallFloat(writer, buff[i].time);
                    NetPacker.WriteSmallInt(writer, (int)buff[i].power);
                    NetPacker.WriteSmallInt(writer, (int)buff[i].powerReservoir);
                    a++;
                    if (a >= 3)
                        break;
                }
            }
        }
        /// <summary>
        /// Reads one record per raised flag. On clients every slot's time is zeroed first, so
        /// effects missing from the packet end here.
        /// </summary>
        internal void ReadNetWriteBool(NetBool netBool, PacketReader reader)
        {
            if (NetSession.IsClient())
            {
                for (int i = 0; i < buff.Length; i++)
                    buff[i].time = 0;
            }
            for (int i = BUFF_WRITE_IDX; i < BUFF_MAX_IDX; i++)
            {
                if (netBool.val[i])
                {
                    int buffIdx = NetPacker.ReadByte(reader);
                    var time = NetPacker.ReadSmallFloat(reader);
                    var power = NetPacker.ReadSmallInt(reader);
                    var powerReservoir = NetPacker.ReadSmallInt(reader);
                    // An out-of-range index is still fully read, which keeps the stream aligned,
                    // but it is not stored.
                    if (buffIdx >= 0 && buffIdx < buff.Length)
                    {
                        buff[buffIdx].time = time;
                        buff[buffIdx].power = power;
                        buff[buffIdx].powerReservoir = powerReservoir;
                    }
                }
            }
        }
    }
}
