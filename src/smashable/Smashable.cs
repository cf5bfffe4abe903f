/*
 * Models one breakable map object. It can take hits, burn, be carried or thrown, draw itself with
 * a shadow and glows, and break into particles, loot or a follow-on object. Each instance holds
 * its own state: position, velocity, hp, carried and thrown owners, and timers. Nearly every
 * method also reads the shared definition Game1.sMan.catalog.smash[def], so def must be a valid
 * index before Update, Draw, Hit or Destroy run. Init fills the state, Hit lowers hp or steps def,
 * and Update moves thrown objects, counts timers down and emits particles, calling Destroy when
 * burning drops hp below zero. Networked copies sync through needsNetSend, NetWrite/NetRead and
 * NetWriteMapInit/NetReadMapInit; on clients, changes only apply when they arrive with netInduced
 * set.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using SmashEdit.smashables;
using CharlieWin.sfx;
using CharlieWin.character;
using CharlieWin.particles;
using MapEdit;
using CharlieWin.debug;
using FoodEdit.food;
using CharlieWin.loot.miscItems;
using CharlieWin.netplay;

#endregion

namespace CharlieWin.smashable
{
    /// <summary>
    /// Instances are built with only an index and stay inert until Init sets exists. The same
    /// object is reused when Destroy re-initialises it as a child definition or when NetRead swaps
    /// its definition.
    /// </summary>
    public class Smashable
    {
        public const string SMASHABLES = "smashables";
        /// <summary>
        /// Multiplies definition sizes, spawn offsets and draw size. Init gives size = definition
        /// size × 2 × 0.8, so a definition 100 wide becomes 160. Fire particles in Update use
        /// SCALE², which is 0.64.
        /// </summary>
        public const float SCALE = 0.8f;
        ///thrown == THROWN_DISARMED means it no longer hurts anyone
        public const int THROWN_DISARMED = 100;
        /// <summary>
        /// World position with Z as height; Update compares Z against Game1.Map().GetGround and
        /// snaps it to the ground on landing.
        /// </summary>
        public Vector3 loc;
        /// <summary>
        /// Index into the definition catalog. Hit on liftable 7 or 8 definitions adds or subtracts
        /// 1, so neighbouring catalog entries act as successive switch states.
        /// </summary>
        public int def;
        /// <summary>
        /// Starts at the definition hp in Init. Hit and burning lower it, and only the burning path
        /// in Update calls Destroy when it goes below zero.
        /// </summary>
        public float hp;
        public bool exists;
        public float switchEtherealFrame;
        /// <summary>
        /// Collision extent derived in Init. HitHazard uses 35% of its X on each side of loc.X as
        /// the centre band of a hazard.
        /// </summary>
        public Vector3 size;
        /// <summary>
        /// Seconds of hit flash. Landing sets it to 0.3 and Update counts it down to 0. It is
        /// passed to the definition's Draw, and particle types 10, 12 and 21 are held back while it
        /// is above zero.
        /// </summary>
        public float hitFrame;
        /// <summary>
        /// Cycles through (0, 1] as frameTime accumulates. Its wrap sets animTick for
        /// once-per-second burn damage, and it drives the sprite and orbit animations in Draw.
        /// </summary>
        public float frame;
        ///index in the smashable manager list
        public int ID;
        ///used to track if being carried
        public int carried;
        ///used to track if thrown
        public int thrown;
        /// <summary>
        /// Velocity in units per second; Update multiplies it by frameTime and pulls Z down by 2500
        /// per second each frame while thrown.
        /// </summary>
        public Vector3 traj;
        /// is it in the screen?
        private bool inScreen;
        /// last character to hit smashable
        private int lastHitBy;
        /// was this spawned by a player?
        private bool playerSpawned;
        /// <summary>
        /// Grow-in amount for player-spawned objects: 1 at spawn, falling 10 per second, so the
        /// draw scale (1 − spawnInFrame) reaches full size in about 0.1 s.
        /// </summary>
        public float spawnInFrame;
        /// ID that the smash came from originally
        public int mapSmashIdx;
        /// needs to send a network update
        public bool needsNetSend;
        ///cooldown before a switch can be hit again
        public float etherealFrame;

        #region Constructor

        /// <summary>
        /// Only the index is stored. carried and thrown default to 0 rather than -1 until Init
        /// runs, so Init must come before Update or Draw.
        /// </summary>
        public Smashable(int ID)
        {
            this.ID = ID;
        }

        #endregion

        /// <summary>
        /// val is the damage and hitter is a character index or -1. Switch definitions (liftable 7
        /// or 8) change def; every other definition loses hp. The object is never destroyed here,
        /// because callers decide that from hp.
        /// </summary>
        public void Hit(float val, int hitter)
        {
            // The bounds check guards the Game1.character lookups; a hitter of -1 skips both
            // adjustments below.
            if (hitter > -1 && hitter < 16)
            {
                // Hits from creature type 7 are dropped entirely: no sound, no damage and no
                // lastHitBy update.
                if (Game1.character[hitter].creature == 7)
                {
                    return;
                }
                // For the first four characters with a positive stats multiplier, the hitter's
                // slow is halved and the damage scaled to 60%, so val 50 becomes 30.
                if (hitter < 4 && (Game1.character[hitter].stats.GetMultiplier() > 0))
                {
                    Game1.character[hitter].slow /= 2f;
                    val *= .6f;
                }
            }

            // The sound plays before the doll check below, so a doll hit on a switch is heard even
            // though nothing changes.
            Sound.PlaySnd(Sound.Category.FX, "hit");

            //Liftable of 7 is increment on hit, 8 is decremnt
            if (Game1.sMan.catalog.smash[def].liftable == 7)
            {
                // A doll hitter returns before def changes and before lastHitBy is recorded.
                if (hitter > -1 && hitFrame < 16 && (Game1.character[hitter].doll))
                {
                    return;
                }

                ///avoid sending an extra hit signal
                if (etherealFrame <= 0 && !NetSession.IsClient())
                {
                    // Moves to the next catalog entry without calling Init, so hp and size keep
                    // their old values. etherealFrame 1 blocks another toggle for one second while
                    // Update subtracts frameTime. Clients skip this step and receive the new def
                    // through NetRead.
                    def += 1;
                    etherealFrame = 1;

                    ///tell host someone did something
                    if (NetSession.IsHost())
                    {
                        // The host marks the object so the new def goes out in the next NetWrite.
                        needsNetSend = true;
                    }
                }
            }
            else if (Game1.sMan.catalog.smash[def].liftable == 8)
            {
                if (hitter > -1 && hitFrame < 16 && (Game1.character[hitter].doll))
                {
                    return;
                }

                ///avoid sending an extra hit signal
                if (etherealFrame <= 0 && !NetSession.IsClient())
                {
                    // Mirror of the increment branch, stepping to the previous catalog entry, with
                    // the same one-second lockout.
                    def -= 1;
                    etherealFrame = 1;

                    ///tell host someone did something
                    if (NetSession.IsHost())
                    {
                        needsNetSend = true;
                    }
                }
            }
            ///otherwise, we lower health (by 1 on the first hit)
            else
            {
                // The first hit on an undamaged object costs exactly 1 whatever val is. With
                // definition hp 30 and val 40, hp goes to 29; a second hit of 40 takes it to -11.
                if (hp == Game1.sMan.catalog.smash[def].hp)
                {
                    hp -= 1;
                }
                else
                {
                    hp -= val;
                }
            }

            // Recorded for both switch toggles and damage. Update's burn damage requires it to be
            // above -1 and credits it as the destroyer.
            lastHitBy = hitter;
        }

        /// <summary>
        /// Per-frame step, in order: network flag, switch lockout, thrown flight and landing,
        /// timers, then in-screen particle emission. Several branches call Destroy and return at
        /// once, skipping the later steps for that frame.
        /// </summary>
        public void Update()
        {
            // A carried or thrown object is marked for sending every frame so its position stays
            // in sync.
            if (thrown > -1 || carried > -1)
            {
                needsNetSend = true;
            }

            ///make switch temporarly unhittable
            if (etherealFrame > 0)
            {
                // The lockout may go below zero; Hit only tests for <= 0, so no clamp is needed.
                etherealFrame -= Game1.frameTime;
            }

            //if being thrown, move position
            if (thrown > -1)
            {
                // X is resolved on its own so a wall can cancel horizontal movement while Y and Z
                // still advance.
                Vector3 prevLoc = loc;
                loc.X += (traj.X * Game1.frameTime);

                ///if hit X we don't move on X
                if (traj.X > 0 && Game1.Map().TestCol(loc + new Vector3(Game1.sMan.catalog.smash[def].size.X / 2, 0f, 0f)))
                {
                    // The probe point is half the definition width ahead of the centre. If it
                    // still collides after X is restored, the object is already touching a wall
                    // and breaks with destroyer -1, ending the update.
                    loc.X = prevLoc.X;
                    ///if we're next to a wall, don't move at all, otherwise we can land in a wall
                    if (Game1.Map().TestCol(loc + new Vector3(Game1.sMan.catalog.smash[def].size.X / 2, 0f, 0f)))
                    {
                        ///destroy smashable when hitting wall
                        Destroy(-1, false);
                        return;
                    }
                }
                if (traj.X < 0 && Game1.Map().TestCol(loc + new Vector3(-Game1.sMan.catalog.smash[def].size.X / 2, 0f, 0f)))
                {
                    // Same as the rightward case, probing half a width to the left.
                    loc.X = prevLoc.X;
                    ///if we're next to a wall, don't move at all, otherwise we can land in a wall
                    if (Game1.Map().TestCol(loc + new Vector3(-Game1.sMan.catalog.smash[def].size.X / 2, 0f, 0f)))
                    {
                        ///destroy smashable when hitting wall
                        Destroy(-1, false);
                        return;
                    }
                }

                // Y and Z are not collision-tested; the ground check below is the only vertical
                // limit.
                loc.Y += (traj.Y * Game1.frameTime);
                loc.Z += (traj.Z * Game1.frameTime);

                ///smashes can expereince gravity
                traj.Z -= Game1.frameTime * 2500f;

                // Ground is sampled after moving, so the landing test uses the new position.
                float ground = Game1.Map().GetGround(loc);
                // While thrown holds a thrower index below THROWN_DISARMED, a temporary weapon
                // particle owned by the thrower is placed 80 above loc each frame. HitManager
                // tests hits against it, and it is cleared the same frame.
                if (thrown < THROWN_DISARMED)
                {
                    int p = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, loc + new Vector3(0f, 0f, 80f), traj, (float)0, (float)0, 58, thrown);
                    if (p > -1)
                    {
                        // The probe particle's hp is set to THROWN_DISARMED.
                        Game1.pMan.particle[p].hp = THROWN_DISARMED;
                        if (HitManager.CheckHit(Game1.pMan.particle[p]))
                        {
                            // On a hit, X speed halves and Z gains 200. From (800, 0, -100) this
                            // gives (400, 0, 100); Z is now positive, so X flips to -100 and the
                            // object is disarmed. From Z -300, Z becomes -100 and the object stays
                            // armed for later frames.
                            traj.X *= 0.5f;
                            traj.Z += 200f;

                            ///after bouncing upward, push back and disarm
                            if (traj.Z > 0)
                            {
                                if (traj.X > 0)
                                {
                                    traj.X = -100f;
                                }
                                else if (traj.X < 0)
                                {
                                    traj.X = 100f;
                                }

                                thrown = THROWN_DISARMED;
                            }

                            QuakeManager.SetQuake(0.4f);

                            // Any spawn entry of type 19 makes the object break on its first hit.
                            // The destroyer is the current thrown value, which may already be
                            // THROWN_DISARMED if the bounce above disarmed it.
                            SmashDef sDef = Game1.sMan.catalog.smash[def];
                            for (int n = 0; n < sDef.totalSpawns; n++)
                            {
                                int type = sDef.spawn[n].type;
                                if (type == 19)
                                {
                                    Destroy(thrown, false);
                                    Game1.pMan.particle[p].exists = false;
                                    return;
                                }
                            }//for int n
                            // The achievement check runs only for throwers 0–3 and definitions 10,
                            // 11, 12 and 16.
                            if (thrown > -1 && thrown < 4)
                            {
                                switch (def)
                                {
                                    case 10:
                                    case 11:
                                    case 12:
                                    case 16:
                                        {
                                            ///look for an ethereal character stomped by a crate thrown by us
                                            for (int i = 4; i < Game1.character.Length; i++)
                                            {
                                                // Scans characters from index 4 up for an ethereal
                                                // one last hit by this thrower whose current
                                                // animation is "stomped".
                                                if (Game1.character[i].exists && Game1.character[i].ethereal && Game1.character[i].lastHitBy == thrown && Game1.character[i].cAnim.animName == "stomped")
                                                {
                                                    // The null-conditional skips the unlock when no
                                                    // player is mapped to the throwing character.
                                                    Game1.gamerPlayerMap.GetPlayer(Game1.character[thrown])?.achievements.achievement[6].Unlock(false);
                                                }
                                            }
                                        }
                                        break;
                                }//switch def
                            }//if thrown < player
                        }//if CheckHit

                        //kill particle
                        Game1.pMan.particle[p].exists = false;
                    }//if particle p > -1
                }//if thrown < disarmed
                // Landing happens once loc.Z drops below the ground sampled this frame.
                if (loc.Z < ground)
                {
                    // Any spawn entry of type 20 makes the landing explode.
                    bool needNuke = false;
                    SmashDef sDef = Game1.sMan.catalog.smash[def];
                    for (int n = 0; n < sDef.totalSpawns; n++)
                    {
                        int type = sDef.spawn[n].type;
                        if (type == 20)
                        {
                            needNuke = true;
                        }
                    }//for int n
                    if (needNuke)
                    {
                        QuakeManager.SetQuake(.5f);
                        Sound.PlaySnd(Sound.Category.FX, "carcrash");
                        Sound.PlaySnd(Sound.Category.FX, "bass");

                        // thrown is first set to THROWN_DISARMED. It is then replaced by the index
                        // of the last existing boss not on GoodGuys. With no such boss it stays
                        // disarmed, and the damaging explosion below is skipped, though the sounds
                        // and quake still play.
                        thrown = THROWN_DISARMED;

                        //figure out who threw it
                        for (int i = 4; i < Game1.character.Length; i++)
                        {
                            if (Game1.character[i].exists && Game1.character[i].boss && Game1.character[i].team != Character.Team.GoodGuys)
                            {
                                thrown = i;
                            }//if boss exists
                        }//for character

                        //make explosion that really hurts
                        if (thrown > -1 && thrown != THROWN_DISARMED)
                        {
                            // The hit particle is attributed to the boss so MakeExplodeHurt treats
                            // that boss as the source; the particle is removed right after.
                            int p = Game1.pMan.AddParticle(ParticleCatalog.HIT, loc + new Vector3(0f, 0f, 200f), new Vector3(traj.X * 3, 0f, 0f), (float)1, (float)1, 88, thrown);
                            if (p > -1)
                            {
                                HitManager.MakeExplodeHurt(Game1.character[thrown], Game1.pMan.particle[p], false, false);
                                Game1.pMan.particle[p].exists = false;
                            }

                            //visualize the explosion
                            Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, loc, Vector3.Zero, 3f, 0f, 0, -1);
                        }////if thrown
                    }////if need nuke

                    //land at ground level
                    loc.Z = ground;
                    // Ends the flight. traj is left as it was, but movement only runs while thrown
                    // is above -1.
                    thrown = -1;

                    // Starts the 0.3-second landing flash that also holds back the 10, 12 and 21
                    // particle types.
                    hitFrame = .3f;

                    //smoke ring where it lands
                    Game1.pMan.MakeSmokeRing(loc, 100f);
                }//if loc.Z < ground
            }//if thrown
            //animate
            if (hitFrame > 0)
            {
                // Clamped so the draw code and the hitFrame <= 0 checks never see a negative
                // value.
                hitFrame -= Game1.frameTime;
                if (hitFrame < 0)
                {
                    hitFrame = 0;
                }
            }
            //animate spawn in
            if (spawnInFrame > 0)
            {
                // Counts down ten times faster than real time.
                spawnInFrame -= Game1.frameTime * 10;
                if (spawnInFrame < 0)
                {
                    spawnInFrame = 0;
                }
            }

            //track animation for particles
            float oldFrame = frame;
            // Set when frame wraps, which happens about once per second of accumulated frameTime.
            bool animTick = false;
            frame += Game1.frameTime;
            // Subtracting 1 instead of resetting keeps the leftover time, so the tick rate does
            // not drift.
            if (frame > 1)
            {
                frame -= 1f;
                animTick = true;
            }

            //create particles
            if (inScreen && carried < 0 && ((int)(oldFrame * 30) != (int)(frame * 30)))
            {
                // Emission runs when frame × 30 crosses an integer, about 30 times a second. It
                // also needs inScreen, which is set by the most recent CheckInScreen call, and an
                // object that is not being carried.
                SmashDef sDef = Game1.sMan.catalog.smash[def];
                for (int n = 0; n < sDef.totalSpawns; n++)
                {
                    switch (sDef.spawn[n].type)
                    {
                        // Acid clouds: a 70% chance of a small cloud and 30% of a large one,
                        // spawned 150–350 above loc.
                        case 12:
                            if (hitFrame <= 0)
                            {
                                if (Rand.CoinToss(0.7f))
                                {
                                    Game1.pMan.AddParticle(ParticleCatalog.ACID_MINI_CLOUD, (loc + Rand.GetRandomVec3(-150, 150, 150, 350, 250, 300)), Rand.GetRandomVec3(-50, 50, -50, 50, 100, 200), Rand.GetRandomFloat(0.25f, 1f), Rand.GetRandomFloat(0f, 6.28f), 0, -1);
                                }
                                else
                                {
                                    Game1.pMan.AddParticle(ParticleCatalog.ACID_CLOUD, (loc + Rand.GetRandomVec3(-150, 150, 150, 350, 250, 300)), Rand.GetRandomVec3(-50, 50, -50, 50, 0, 100), Rand.GetRandomFloat(0.5f, 2f), Rand.GetRandomFloat(0f, 6.28f), 0, -1);
                                }
                            }
                            break;
                        case 2:
                        case 3:
                            // Fire and smoke show only once the object is damaged past the
                            // threshold given by idx: idx 3 below full hp, idx 2 below 20, idx 1
                            // below 10. Any other idx never shows.
                            if (hp >= sDef.hp || !((sDef.spawn[n].idx == 3 && hp < sDef.hp) || (sDef.spawn[n].idx == 2 && hp < 20) || (sDef.spawn[n].idx == 1 && hp < 10)))
                            {
                                break;
                            }

                            // The fire size factor is SCALE², 0.64; smoke uses SCALE, 0.8. sizeMod
                            // stays 1 in both cases.
                            float fireSize = SCALE * SCALE;
                            float sizeMod = 1f;
                            int fire = ParticleCatalog.FIRE_SMASH;
                            if (sDef.spawn[n].type == 3)
                            {
                                fire = ParticleCatalog.SMOKE_SMASH;
                                fireSize = SCALE;
                                sizeMod = 1f;
                            }

                            // Particle size is (rotation × 2 + 1) × factor, so rotation 0.5 gives
                            // fire 2 × 0.64 = 1.28 and smoke 1.6.
                            Game1.pMan.AddParticle(fire, (loc + ((sDef.spawn[n].loc + Rand.GetRandomVec3(sDef.spawn[n].locRange.X, sDef.spawn[n].locRange.Y, sDef.spawn[n].locRange.Z)) * SCALE)), ((sDef.spawn[n].traj + Rand.GetRandomVec3(sDef.spawn[n].trajRange.X, sDef.spawn[n].trajRange.Y, sDef.spawn[n].trajRange.Z)) * SCALE) * sizeMod, ((sDef.spawn[n].rotation * 2f + 1f) * fireSize) * sizeMod, Rand.GetRandomFloat(0f, 6.28f), 0, -1);
                            //burn smashable
                            if (sDef.spawn[n].type == 2 && animTick && lastHitBy > -1 && carried < 0)
                            {
                                // Burn damage applies only to type 2, once per animTick, after
                                // someone has hit the object and while it is not carried. Under
                                // idx 3 each tick removes a fifth of definition hp: from 99 with
                                // definition hp 100 it runs 79, 59, 39, 19, -1, so it breaks on
                                // the fifth tick.
                                if (sDef.spawn[n].idx == 3)
                                {
                                    hp -= (sDef.hp / 5f);
                                }
                                else
                                {
                                    // Other fire levels lose 1 per tick, so hp 9 from
                                    // TryCatchesFire breaks after 10 ticks, about 10 seconds.
                                    hp -= 1;
                                }

                                //check for destruction
                                if (hp < 0)
                                {
                                    // Destroy uses the same hp < 0 rule as damage from hits. It is
                                    // called inside the spawn loop, and the update ends right
                                    // after it.
                                    Destroy(lastHitBy, false);
                                    return;
                                }
                            }//if animTick
                            break;
                        // Small fire lifted 5 in Y and 35 in Z above the spawn point, held back
                        // during the hit flash.
                        case 10:
                            if (hitFrame <= 0)
                                Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, loc + new Vector3(0f, 5f, 35f) + ((sDef.spawn[n].loc + Rand.GetRandomVec3(sDef.spawn[n].locRange.X, sDef.spawn[n].locRange.Y, sDef.spawn[n].locRange.Z)) * SCALE), (sDef.spawn[n].traj + Rand.GetRandomVec3(sDef.spawn[n].trajRange.X, sDef.spawn[n].trajRange.Y, sDef.spawn[n].trajRange.Z)) * SCALE, .1f, Rand.GetRandomFloat(0f, 6.28f), 0, -1);
                            break;
                        // Fire with fixed random ranges; the spawn entry's own range fields are
                        // not used for this type.
                        case 21:
                            if (hitFrame <= 0)
                                Game1.pMan.AddParticle(ParticleCatalog.FIRE, (loc + ((sDef.spawn[n].loc + Rand.GetRandomVec3(-40, 40, 0, 80, -20, 20)))), (sDef.spawn[n].traj + Rand.GetRandomVec3(-30, 60, 0, 30, 0, 600)) * SCALE, Rand.GetRandomFloat(.1f, .5f), Rand.GetRandomFloat(0f, 6.28f), 0, -1);
                            break;
                    }//switch
                }//for int n...
            }
        }

        /// <summary>
        /// A missing object is written as -1 with no location; NetReadMapInit reads in the same
        /// order.
        /// </summary>
        public void NetWriteMapInit(PacketWriter writer)
        {
            if (exists)
            {
                NetPacker.WriteSmallInt(writer, def);
                NetPacker.WriteVec3(writer, loc);
            }
            else
            {
                NetPacker.WriteSmallInt(writer, -1);
            }
        }

        internal void NetReadMapInit(PacketReader reader)
        {
            // A def of -1 means no location follows in the stream.
            def = NetPacker.ReadSmallInt(reader);
            if (def > -1)
            {
                loc = NetPacker.ReadVec3(reader);
                // An out-of-range def is dropped only after loc is read, so the stream stays
                // aligned for the next object.
                if (def < Game1.sMan.catalog.smash.Length)
                {
                    // netInduced true lets Init run on clients; mapSmashIdx -1 means this copy has
                    // no map slot to record as cleared.
                    Init(loc, def, false, -1, true);
                }
                else
                {
                    def = -1;
                    exists = false;
                }
            }
            else
            {
                exists = false;
            }
        }

        /// <summary>
        /// Without dataOnly, a 27 header byte and the ID are written first. The body is the exists
        /// flag, then loc, def, carried and traj, in the order NetRead reads them. hp and thrown
        /// are not sent.
        /// </summary>
        public void NetWrite(PacketWriter writer, bool dataOnly)
        {
            if (!dataOnly)
            {
                NetPacker.WriteByte(writer, 27);
                NetPacker.WriteByte(writer, ID);
            }
            writer.Write(exists);
            if (exists)
            {
                NetPacker.WriteVec3(writer, loc);
                NetPacker.WriteSmallInt(writer, def);
                NetPacker.WriteSmallInt(writer, carried);
                NetPacker.WriteVec3(writer, traj);
            }
        }

        public void NetRead(PacketReader reader)
        {
            // This is the sender's exists flag. If the sender no longer has the object, it is
            // destroyed here with netInduced so that break effects also run on this side.
            bool oldExists = reader.ReadBoolean();
            if (exists && !oldExists)
            {
                Destroy(-1, true);
            }

            // A non-existing object carries no further fields in the packet.
            if (!oldExists)
            {
                return;
            }
            int oldDef = def;
            loc = NetPacker.ReadVec3(reader);
            int netDef = NetPacker.ReadSmallInt(reader);
            carried = NetPacker.ReadSmallInt(reader);
            traj = NetPacker.ReadVec3(reader);

            // All fields are read before validation to keep the stream aligned. A bad def leaves
            // loc, carried and traj applied but def unchanged.
            if (netDef < 0 || netDef >= Game1.sMan.catalog.smash.Length)
            {
                return;
            }
            def = netDef;

            // Init resets carried, thrown and traj, so for a newly created object the carried and
            // traj values just read are replaced.
            if (!exists)
            {
                Init(loc, def, false, -1, true);
                return;
            }

            // With an unchanged def, only the position, carried and traj values already set needed
            // updating.
            if (oldDef == def)
            {
                return;
            }
            int newDef = def;

            if (oldDef <= -1 || oldDef >= Game1.sMan.catalog.smash.Length)
            {
                return;
            }

            // If the old definition breaks into a child (spawn type 7 or 14), the break is
            // replayed locally. The object is set back to the old def, destroyed for its effects,
            // then set to the received def. On a client, Destroy's own child Init returns early
            // because it is not net-induced, so the third Init is what sets the new def.
            SmashDef sDef = Game1.sMan.catalog.smash[oldDef];
            bool foundChange = false;
            // The loop stops after the first matching entry, so the break plays once.
            for (int n = 0; n < sDef.spawn.Length; n++)
            {
                int type = sDef.spawn[n].type;
                if (type == 7 || type == 14)
                {
                    Init(loc, oldDef, false, -1, true);
                    Destroy(-1, true);
                    Init(loc, newDef, false, -1, true);
                    foundChange = true;
                }

                if (foundChange)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// brite is forwarded to the overload, where &lt;= 0 turns off the glows and flares.
        /// </summary>
        public void Draw(float brite)
        {
            Vector3 ScreenLocationIsWrong = this.loc;
            ///sway smashables on surf levels
            if (Game1.map.specialModeMgr.IsSurf())
            {
                // In surf mode the drawn X sways up to 50 either way. ID offsets the phase so
                // neighbouring objects move out of step. Only the drawing position changes; loc
                // stays put.
                ScreenLocationIsWrong.X += ((float)Math.Sin(this.ID + Game1.map.Map().delta * 2f)) * 50f;
            }
            Draw(brite, MapEdit.ScrollManager.GetScreenLoc(ScreenLocationIsWrong, 1f));
        }

        ///hurts or pushes a character touching a hazard spawn
        public void HitHazard(Character c)
        {
            // Spawn entries are checked in order. The first one of type 13 or 12 handles the
            // character and returns, so later entries are ignored.
            SmashDef sDef = Game1.sMan.catalog.smash[def];
            for (int n = 0; n < sDef.totalSpawns; n++)
            {
                switch (sDef.spawn[n].type)
                {
                    case 13:
                        //don't hit charlie above, like hitting an entire stack of crates with a very tall Charlie
                        if (c.loc.Z < 50 && c.traj.Z < 0)
                        {
                            // Type 13 acts only on a low, falling character. It lifts the
                            // character to 60 and launches it at 1000 upward.
                            c.loc.Z = 60;
                            bool charlieExplode = false;
                            c.traj.Z = 1000;
                            // The buff strength is the level factor × 10, doubled for ordinary
                            // enemies (index 4 and up, not boss, miniboss or elite).
                            float newHp = CharStats.levelFac[Game1.Map().level] * 10;
                            Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SPRAY, c.loc, Vector3.Zero, 10f, (float)0, 0, c.ID);
                            // A healthy ordinary enemy gets an X speed equal to its offset from
                            // the object, pulling it toward the centre: 40 to the left gives +40.
                            // At hp 1 or less it either explodes, if its animation allows, or gets
                            // hp 0, and is thrown to ±500 along its current direction.
                            if (c.ID >= 4 && !c.boss && !c.miniboss && !c.elite)
                            {
                                newHp *= 2;
                                if (c.hp > 1)
                                {
                                    c.traj.X = loc.X - c.loc.X;
                                }
                                else
                                {
                                    if (c.cAnim.canFSplode)
                                    {
                                        charlieExplode = true;
                                    }
                                    else
                                    {
                                        c.hp = 0;
                                    }
                                    if (c.traj.X < 0)
                                    {
                                        c.traj.X = -500;
                                    }
                                    else
                                    {
                                        c.traj.X = 500;
                                    }
                                }
                            }
                            else if (c.ID < 4)
                            {
                                // Players within 300 pixels of a screen edge are pushed inward at
                                // 700. Any remaining X speed below 300 in size becomes +300, which
                                // leaves ±700 unchanged.
                                Vector2 where = MapEdit.ScrollManager.GetScreenLoc(c.loc, 0);
                                if (where.X < 300)
                                {
                                    c.traj.X = 700;
                                }
                                else if (where.X > MapEdit.ScrollManager.screenSize.X - 300)
                                {
                                    c.traj.X = -700;
                                }

                                if (c.traj.X > -300 && c.traj.X < 300)
                                {
                                    c.traj.X = 300;
                                }
                            }
                            else
                            {
                                // Bosses and other special enemies just get a minimum push of
                                // +300.
                                if (c.traj.X > -300 && c.traj.X < 300)
                                {
                                    c.traj.X = 300;
                                }
                            }
                            // A character already in the "fsploded" animation takes the explode
                            // path again.
                            if (c.cAnim.animName == "fsploded")
                            {
                                charlieExplode = true;
                            }

                            if (charlieExplode)
                            {
                                // hp -1, no bones drawn and ethereal take the exploded character
                                // out of play.
                                c.hp = -1;
                                c.cAnim.SetAnimation("fsploded");
                                c.draw.bones = 0;
                                c.ethereal = true;
                            }
                            else
                            {
                                c.cAnim.SetAnimation("jhit", true);
                            }
                            // Both outcomes apply buff 4 at the strength computed above.
                            c.buffs.SetBuff(4, newHp);
                        }//c> 50
                        return;
                    // Type 12 splits the object into a centre band of ±35% of size.X; with size.X
                    // 200 the band is 70 to each side of loc.X. Low characters outside the band
                    // are pushed away at 300 and lifted to at least 500 upward. Inside the band
                    // they are launched as with type 13.
                    case 12:
                        //don't hit charlie above, like hitting an entire stack of crates with a very tall Charlie
                        if (c.loc.Z < 50)
                        {
                            if (c.loc.X < loc.X - (size.X * .35f))
                            {
                                c.traj.X = -300;
                                if (c.traj.Z < 500)
                                {
                                    c.traj.Z = 500;
                                }
                            }
                            else if (c.loc.X > loc.X + (size.X * .35f))
                            {
                                c.traj.X = 300;
                                if (c.traj.Z < 500)
                                {
                                    c.traj.Z = 500;
                                }
                            }
                            else
                            {
                                // A character already "skinless" is held at height 50 with all
                                // velocity cleared.
                                if (c.cAnim.animName == "skinless")
                                {
                                    c.loc.Z = 50;
                                    ///stop if in the middle
                                    c.traj.X = c.traj.Y = c.traj.Z = 0;
                                }
                                else if (c.loc.Z < 50)
                                {
                                    c.loc.Z = 60;
                                    c.cAnim.SetAnimation("jhit", true);
                                    c.traj.Z = 1000;
                                    float smokeHp = CharStats.levelFac[Game1.Map().level] * 10;
                                    // Ordinary enemies with hp above 2 are pulled toward the
                                    // centre; at hp 2 or less they become skinless with hp 0 and
                                    // are stopped in place.
                                    if (c.ID >= 4 && !c.boss && !c.miniboss && !c.elite)
                                    {
                                        smokeHp *= 2;
                                        if (c.hp > 2)
                                        {
                                            c.traj.X = loc.X - c.loc.X;
                                        }
                                        else
                                        {
                                            c.cAnim.SetAnimation("skinless", true);
                                            c.hp = 0;
                                            ///stop if in the middle
                                            c.loc.Z = 50;
                                            c.traj.X = c.traj.Y = c.traj.Z = 0;
                                        }
                                    }
                                    else
                                    {
                                        if (c.traj.X > -300 && c.traj.X < 300)
                                        {
                                            c.traj.X = 300;
                                        }
                                    }

                                    // Any character launched from the centre gets buff 3 with the
                                    // level-scaled strength.
                                    c.buffs.SetBuff(3, smokeHp);
                                }//< 50
                            }
                        }//< 50
                        return;
                }//switch
            }//for int n
        }//public void HitHazard

        /// <summary>
        /// Draws the shadow first so the sprite covers it, then the definition sprite, then
        /// per-spawn glows and effects.
        /// </summary>
        public void
            Draw(float brite, Vector2 dloc)
        {
            DrawGroundShadow();

            SmashDef sDef = Game1.sMan.catalog.smash[def];
            //adjust for big smashables rising up from ground
            if (sDef.liftable == 4 || sDef.liftable == 5)
            {
                // Liftable 4 and 5 definitions are raised by their Y offset at the current zoom.
                dloc.Y -= sDef.offset.Y * ScrollManager.GetSize(1f) * SCALE;
            }

            float sizeMod = 1;
            if (spawnInFrame > 0)
            {
                // A spawnInFrame of 0.6 gives 40% size; the factor reaches 1 when the grow-in
                // finishes.
                sizeMod *= (1f - spawnInFrame);
            }

            // hitFrame is passed so the definition's Draw can show the hit flash.
            sDef.Draw(dloc, ScrollManager.GetSize(1f) * SCALE * sizeMod, Game1.drawMgr.GetSmashablesTexture(), Game1.drawMgr.GetSmashables2Texture(), hitFrame, brite);

            ///rest of this stuff is only for glows and effects
            if (brite <= 0)
            {
                return;
            }

            for (int n = 0; n < sDef.totalSpawns; n++)
            {
                switch (sDef.spawn[n].type)
                {
                    // The sprite index cycles through 61–68. frame × 50 sets the speed, and n
                    // offsets the phase of each entry. It also calls Sound.PlaySpre(17) on every
                    // drawn frame.
                    case 13:
                        Sound.PlaySpre(17);
                        int spr = ((int)(frame * 50 + n) % 8) + 61;
                        Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(loc + Game1.sMan.catalog.smash[def].spawn[n].loc * SCALE * sizeMod, 0) - (sDef.offset * ScrollManager.GetSize(1f) * SCALE) * sizeMod, spr, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 1.7f, 0f, 1, 1, 1, 1);
                        break;
                    // Two fixed-colour glows: one at the spawn point and a wider one at the
                    // object's base.
                    case 22:
                        Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(loc + sDef.spawn[n].loc, 0), 0.3f, 0.25f, 0.2f, 1.5f, -1f);
                        Game1.map.glowMgr.Add(0, ScrollManager.GetScreenLoc(loc, 0), 0.2f, 0.19f, 0.18f, 0.25f, -1f);
                        break;
                    case 21:
                        // The brightness flickers randomly between 0.5 and 1 on each draw.
                        float brightness = Rand.GetRandomFloat(.5f, 1f);
                        if (brightness > 0)
                        {
                            Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(loc + sDef.spawn[n].loc, 0), 0.3f * brightness, 0.25f * brightness, 0.06f * brightness, 1f, -1f);
                            Game1.map.glowMgr.Add(0, ScrollManager.GetScreenLoc(loc, 0), 0.3f * brightness, 0.25f * brightness, 0.1f * brightness, 0.25f, -1f);
                        }
                        break;
                    case 15:
                        // A glint particle is added on every draw.
                        Vector3 boom = loc + (sDef.spawn[n].loc + Rand.GetRandomVec3(sDef.spawn[n].locRange.X, sDef.spawn[n].locRange.Y, sDef.spawn[n].locRange.Z)) * SCALE * sizeMod;
                        Game1.pMan.AddParticle(ParticleCatalog.TREASURE_GLINT, boom, Vector3.Zero, Rand.GetRandomFloat(0.1f, 1f), 0f, 0, 0);

                        float heightAboveGround = loc.Z - Game1.Map().GetGround(loc);
                        float tempBrightness = 1f;
                        // Glows fade linearly with height: full strength on the ground and gone at
                        // 1000 above. At 250 above, tempBrightness is 0.75.
                        if (heightAboveGround > 0)
                        {
                            tempBrightness = (1000f - heightAboveGround) / 1000f;
                        }
                        if (tempBrightness > 0)
                        {
                            //light from lightning on the ground below
                            Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(loc + sDef.spawn[n].loc, 0), 0.3f * tempBrightness, 0.3f * tempBrightness, 0.06f * tempBrightness, 1f, -1f);
                            // A second glow is placed 1600 above the ground and rotated a quarter
                            // turn, separate from the glow at the spawn point.
                            Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(new Vector3(loc.X, loc.Y, Game1.Map().GetGround(loc) + 1600), 0), 1f * tempBrightness, 0.5f * tempBrightness, 0.1f * tempBrightness, 1f, (float)(Math.PI / 2));

                            //lense flare from lightning around cloud area
                            Game1.lensFlareDraw.AddLensFlare(ScrollManager.GetScreenLoc(loc + sDef.spawn[n].loc, 0), 1f * tempBrightness, 1f * tempBrightness, 0.1f * tempBrightness, 1f);
                            Game1.lensFlareDraw.AddLensFlare(ScrollManager.GetScreenLoc(loc + sDef.spawn[n].loc + new Vector3(0f, 0f, 400), 0), 1f * tempBrightness, 0.9f * tempBrightness, 0.1f * tempBrightness, 1f);
                            Game1.lensFlareDraw.AddLensFlare(ScrollManager.GetScreenLoc(loc + sDef.spawn[n].loc + new Vector3(0f, 0f, 800), 0), 1f * tempBrightness, 0.4f * tempBrightness, 0.1f * tempBrightness, 1f);
                        }
                        break;
                    case 8:
                        //orbit eagles eye
                        Vector2 first = ScrollManager.GetScreenLoc(loc, 1f);
                        Vector2 second = ScrollManager.GetScreenLoc(loc + ((Game1.sMan.catalog.smash[def].spawn[n].loc) * SCALE * sizeMod), 1f);
                        // Four glows spaced a quarter turn apart (1.57 rad) orbit twice per frame
                        // cycle. Even indices are red and odd indices blue. The inner ring is
                        // 400×100 around the spawn point and the outer ring 600×150 around the
                        // base.
                        for (int i = 0; i < 4; i++)
                        {
                            Vector2 angle = new Vector2((float)Math.Cos(i * 1.57f + frame * 6.28f * 2f), (float)Math.Sin(i * 1.57f + frame * 6.28f * 2f));
                            Vector2 glowLoc = second + angle * new Vector2(400, 100) * ScrollManager.GetSize(1f);
                            Game1.map.glowMgr.Add(1, glowLoc, (i % 2 == 0) ? 0.2f : 0f, 0f, (i % 2 == 1) ? 0.2f : 0f, 1f, -1f);
                            glowLoc = first + angle * new Vector2(600, 150) * ScrollManager.cannedDepth[0];
                            Game1.map.glowMgr.Add(0, glowLoc, (i % 2 == 0) ? 0.1f : 0f, 0f, (i % 2 == 1) ? 0.1f : 0f, 1f, -1f);
                        }
                        //lens flare over Eye
                        float slowFrame = (float)Math.Cos(frame * 6.28f * 2f);
                        // The flare's red and blue shift in opposite directions as the cosine
                        // swings, both staying in 0–1.
                        Game1.lensFlareDraw.AddLensFlare(second, slowFrame * .5f + 0.5f, 0.5f, (1f - slowFrame) * 0.5f + 0.5f, 1f);
                        break;
                    case 2:
                        // Uses the same idx damage thresholds as fire emission in Update, so the
                        // glow appears only while fire is shown.
                        if (hp >= sDef.hp || !((sDef.spawn[n].idx == 3 && hp < sDef.hp) || (sDef.spawn[n].idx == 2 && hp < 20) || (sDef.spawn[n].idx == 1 && hp < 10)))
                        {
                            break;
                        }

                        float brite2 = Rand.GetRandomFloat(1f, 2f);
                        Game1.map.glowMgr.Add(0, ScrollManager.GetScreenLoc(new Vector3(loc.X, loc.Y, Game1.Map().GetGround(loc)) + (new Vector3(Game1.sMan.catalog.smash[def].spawn[n].loc.X, Game1.sMan.catalog.smash[def].spawn[n].loc.Y, 0f) * SCALE), 1f), 0.1f * brite2, 0.07f * brite2, 0f * brite2, .2f, -1f);
                        Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(loc + (Game1.sMan.catalog.smash[def].spawn[n].loc) * SCALE, 1f), 0.1f * brite2, 0.07f * brite2, 0f * brite2, 0.4f, -1f);
                        break;
                    case 10:
                        // Only a type 10 entry in the second-to-last slot draws this glow, so
                        // other type 10 entries add no light.
                        if (n == sDef.totalSpawns - 2)
                        {
                            float brite1 = Rand.GetRandomFloat(1f, 2f);
                            Game1.map.glowMgr.Add(0, ScrollManager.GetScreenLoc(new Vector3(loc.X, loc.Y, Game1.Map().GetGround(loc)) + (new Vector3(Game1.sMan.catalog.smash[def].spawn[n].loc.X, Game1.sMan.catalog.smash[def].spawn[n].loc.Y, 0f) * SCALE), 1f), 0.1f * brite1, 0.07f * brite1, 0f * brite1, .2f, -1f);
                            Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(loc + (Game1.sMan.catalog.smash[def].spawn[n].loc) * SCALE + new Vector3(0f, 0f, 30f), 1f), 0.1f * brite1, 0.07f * brite1, 0f * brite1, .4f, -1f);
                        }
                        break;
                }//switch
            }//for n
        }

        /// <summary>
        /// No shadow is drawn while carried, for definitions narrower than 70, or in surf mode.
        /// </summary>
        public void DrawGroundShadow()
        {
            if (carried > -1)
            {
                return;
            }

            SmashDef sDef = Game1.sMan.catalog.smash[def];
            Vector3 size = sDef.size;
            if (size.X < 70 || Game1.map.specialModeMgr.IsSurf())
            {
                return;
            }
            Vector3 across = loc;

            if (thrown > -1)
            {
                // While thrown, the shadow stays on the ground under the object rather than
                // following its height.
                across.Z = Game1.Map().GetGround(this.loc);
            }

            Vector2 dloc = ScrollManager.GetScreenLoc(across, 1f);
            ///adjust for big smashables rising up from ground
            if (sDef.liftable == 4 || sDef.liftable == 5)
            {
                dloc.Y -= sDef.offset.Y * MapEdit.ScrollManager.GetSize(1f) * SCALE;
            }
            float angle = Game1.sMan.catalog.smash[def].shadowAngle;
            int i = 77;

            var sprites = Game1.drawMgr.GetSpritesTexture();
            Texture2D spritesTex = sprites.GetTexture();
            Vector2 spriteOrigin = sprites.GetSpriteOrigin(i);
            Rectangle spriteRect = sprites.GetSpriteRect(i);
            // The sprite origin is made relative to its source rectangle, because Draw measures
            // the origin from the rectangle's corner.
            spriteOrigin.X -= spriteRect.X;
            spriteOrigin.Y -= spriteRect.Y;


            float amt = 1f;
            float ground = Game1.Map().GetGround(loc);
            //fade shadow if smash is above ground
            if (loc.Z > ground)
            {
                // The shadow fades with height: full at ground level and 0 at 500 above. At 100
                // above, amt is 0.8, giving alpha 0.32.
                amt = (500f - (loc.Z - ground)) / 500f;
            }

            Color color = new Color(0f, 0f, 0f, amt * 0.4f);
            // Scale comes from the definition size, not the doubled size field: width divided by
            // 95 and depth by 40.
            Vector2 scale = new Vector2(size.X / 95f, size.Y / 40f) * ScrollManager.GetSize(1f);
            SpriteTools.sprite.Draw(spritesTex, dloc, spriteRect, color, angle, spriteOrigin, scale, SpriteEffects.None, 1f);
        }

        ///<summary>
        /// Set smashable's data and attributes.
        /// </summary>
        public void Init(Vector3 loc, int def, bool playerSpawned, int mapSmashIdx, bool netInduced)
        {
            // The host flags a send even for a local Init, so new objects reach clients.
            if (NetSession.IsHost())
            {
                needsNetSend = true;
            }

            // A client ignores local Inits; its objects are created only through network reads.
            if (NetSession.IsClient() && !netInduced)
            {
                return;
            }

            // Resets flight and carry state, so a reused object starts at rest and unowned.
            this.loc = loc;
            exists = true;
            this.def = def;
            carried = -1;
            thrown = -1;
            traj = Vector3.Zero;
            this.mapSmashIdx = mapSmashIdx;

            SmashDef sDef = Game1.sMan.catalog.smash[def];
            hp = sDef.hp;
            hitFrame = 0f;
            // Definition size × 2 × 0.8, so a definition 100 wide gives 160.
            size = sDef.size * 2f * SCALE;
            //hardcode this for now - otherwise if doors or walls scale there alot of bad building issues with them
            size.Z = 250;
            // lastHitBy -1 means burning does nothing until a hit or TryCatchesFire sets an
            // attacker.
            lastHitBy = -1;

            this.playerSpawned = playerSpawned;
            if (this.playerSpawned)
            {
                // A non-player Init leaves spawnInFrame as it was.
                spawnInFrame = 1f;
            }
        }//public void Init

        /// <summary>
        /// destroyer is a character index, -1 or a thrown value, and is credited on damaging
        /// particles and loot. netInduced marks destruction that came from the network.
        /// </summary>
        public void Destroy(int destroyer, bool netInduced)
        {
            // A client cannot break objects on its own unless the mode allows client smashing.
            if (NetSession.IsClient() && !Game1.map.specialModeMgr.ClientCanSmash() && !netInduced)
            {
                return;
            }

            // When clients cannot smash, the host sends the removal so clients mirror it.
            if (NetSession.IsHost() && !Game1.map.specialModeMgr.ClientCanSmash())
            {
                needsNetSend = true;
            }

            // On a client, transition states 0, 1 and 6 fall through to full destruction. In other
            // states, when client smashing is off, the object is only hidden, with no effects or
            // loot.
            if (NetSession.IsClient())
            {
                switch (Game1.map.transMgr.trans)
                {
                    case 0:
                    case 1:
                    case 6:
                        //do nothing
                        break;
                    default:
                        if (!Game1.map.specialModeMgr.ClientCanSmash())
                        {
                            exists = false;
                            return;
                        }
                        break;
                }//switch
            }

            exists = false;

            QuakeManager.SetQuake(.3f);

            SmashDef sDef = Game1.sMan.catalog.smash[def];
            int smashHatchChild = -1;///a smash can turn into another smash when destroyed
            bool hasHome = false;
            //need to flag scene saving for screen
            if (Game1.map.specialModeMgr.GetHome() > -1)
            {
                ((CharlieWin.map.specialModes.mode.Home)Game1.map.specialModeMgr.catalog.mode[84]).SaveScene();
            }
            // Each spawn entry repeats count times. Position and velocity are randomised on each
            // repetition; position is scaled by SCALE, velocity is not.
            for (int n = 0; n < sDef.totalSpawns; n++)
            {
                for (int i = 0; i < sDef.spawn[n].count; i++)
                {
                    Vector3 where = loc + (sDef.spawn[n].loc + Rand.GetRandomVec3(sDef.spawn[n].locRange.X, sDef.spawn[n].locRange.Y, sDef.spawn[n].locRange.Z)) * SCALE;
                    Vector3 traj = sDef.spawn[n].traj + Rand.GetRandomVec3(sDef.spawn[n].trajRange.X, sDef.spawn[n].trajRange.Y, sDef.spawn[n].trajRange.Z);
                    switch (sDef.spawn[n].type)
                    {
                        // Player-spawned objects drop no medkit, and only non-clients add the
                        // loot.
                        case 17:
                            ///Unless the smash was spawned by a player, spawn a medkit.
                            if (!playerSpawned)
                            {
                                Food f = Game1.food.GetMedkit();
                                f.SetLevel(Game1.Map().level);
                                if (!NetSession.IsClient())
                                {
                                    Game1.lootMgr.AddLoot(where, Vector3.Zero, f);
                                }
                            }
                            break;
                        // The weapon particle takes its hp and ammo from the weapon catalog entry.
                        case 11:
                            if (!playerSpawned)
                            {
                                int p = -1;
                                int gun = Game1.weapons.GetRandomGun();
                                p = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, where, traj, (float)0, (float)0, gun, -1);
                                if (p > -1)
                                {
                                    Game1.pMan.particle[p].hp = Game1.weapons.catalog[gun].hp;
                                    Game1.pMan.particle[p].ammo = Game1.weapons.catalog[gun].ammo;
                                }
                            }
                            break;
                        case 23:
                            if (!playerSpawned)
                            {
                                int p = -1;
                                int gun = Game1.weapons.GetRandomHardware();
                                p = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, where, traj, (float)0, (float)0, gun, -1);
                                if (p > -1)
                                {
                                    Game1.pMan.particle[p].hp = Game1.weapons.catalog[gun].hp;
                                    Game1.pMan.particle[p].ammo = Game1.weapons.catalog[gun].ammo;
                                }
                            }
                            break;
                        // A 50% drop, then a 50/50 choice, so hardware and guns each come out 25%
                        // of the time.
                        case 24:
                            if (!playerSpawned)
                            {
                                if (Rand.CoinToss(0.5f))
                                {
                                    int p = -1;
                                    int gun = Rand.CoinToss(0.5f) ? Game1.weapons.GetRandomHardware() : Game1.weapons.GetRandomGun();
                                    p = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, where, traj, (float)0, (float)0, gun, -1);
                                    if (p > -1)
                                    {
                                        Game1.pMan.particle[p].hp = Game1.weapons.catalog[gun].hp;
                                        Game1.pMan.particle[p].ammo = Game1.weapons.catalog[gun].ammo;
                                    }
                                }
                            }
                            break;
                        // A fixed weapon given by idx, spawned even for player-spawned objects.
                        case 1:
                            int t = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, where, traj, (float)0, sDef.spawn[n].rotation, sDef.spawn[n].idx, -1);
                            if (t > -1)
                            {
                                Game1.pMan.particle[t].hp = Game1.weapons.catalog[sDef.spawn[n].idx].hp;
                                Game1.pMan.particle[t].ammo = Game1.weapons.catalog[sDef.spawn[n].idx].ammo;
                            }
                            break;
                        // 20 fire particles per repetition, credited to the destroyer.
                        case 21:
                            for (int j = 0; j < 20; j++)
                            {
                                Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, loc + (sDef.spawn[n].loc + Rand.GetRandomVec3(-50, 50, 0, 50, 0, 50) + Rand.GetRandomVec3(sDef.spawn[n].locRange.X, sDef.spawn[n].locRange.Y, sDef.spawn[n].locRange.Z)) * SCALE, Rand.GetRandomVec3(-200, 200, 0, 0, -200, 200), Rand.GetRandomFloat(0.1f, 1f) * SCALE, 0f, 0, destroyer);
                            }
                            break;
                        case 15:
                            for (int j = 0; j < 20; j++)
                            {
                                Vector3 boom = loc + (sDef.spawn[n].loc + Rand.GetRandomVec3(sDef.spawn[n].locRange.X, sDef.spawn[n].locRange.Y, sDef.spawn[n].locRange.Z)) * SCALE;
                                Game1.pMan.AddParticle(ParticleCatalog.TREASURE_GLINT, boom, Rand.GetRandomVec3(-100, 100, 0, 0, -100, 100), 1.6f, 0f, 0, destroyer);
                            }
                            //need extra one for extra big spark for damage
                            Game1.pMan.AddParticle(ParticleCatalog.TREASURE_GLINT, (loc + (sDef.spawn[n].loc * SCALE)), Rand.GetRandomVec3(-100, 100, 0, 0, -100, 100), 5f, 0f, 0, destroyer);
                            break;
                        // A crate-type entry. Player-spawned objects skip it; otherwise it sets
                        // slowTime and the "crate" map flag.
                        case 16:
                            //don't spawn items if a player spawned it
                            if (playerSpawned)
                            {
                                break;
                            }
                            Game1.slowTime = 1;

                            ///set map flags to know the crate has been smashed
                            Game1.map.mapScript.SetFlag("crate");

                            //clothes are only spawned by the host or offline
                            if (!NetSession.IsClient())
                            {
                                for (int c = 0; c < 4; c++)
                                {
                                    // Each of the four player slots gets clothes if that player
                                    // exists, or with a 10% chance if not. Each drop has 1 or 2
                                    // pieces and a 50% chance of one level higher.
                                    if (Game1.character[c].exists || Rand.CoinToss(0.1f))
                                    {
                                        int level = Game1.Map().level;
                                        int amt = 0;
                                        amt += 1;
                                        if (Rand.CoinToss(0.5f))
                                        {
                                            amt++;
                                        }
                                        if (Rand.CoinToss(0.5f))
                                        {
                                            level++;
                                        }
                                        Game1.lootMgr.AddRandomClothes(loc + sDef.spawn[n].loc, level, amt);
                                    }
                                }
                            }

                            // The money budget is level × 5 plus 0–5. The loop makes at most five
                            // pickups (count 0 to 4) and stops once the budget reaches zero or
                            // below.
                            float amount = ((Game1.Map().level * 5) + Rand.GetRandomFloat(0, 5));
                            int count = 0;
                            do
                            {
                                int item = 9;
                                float dollars = 0.25f;
                                // The checks run in order, and each true one overwrites the last,
                                // so smaller values are more likely. With a budget of 12 the 10, 5
                                // and 1 checks apply, and a success on the 1 check gives 1.
                                if (amount >= 1)
                                {
                                    item = Rand.GetRandomInt(1, 5);
                                    dollars = 1f;

                                    if (amount > 25 && Rand.CoinToss(0.5f))
                                    {
                                        item = 7;
                                        dollars = Rand.GetRandomInt(20, 30);
                                    }
                                    if (amount > 15 && Rand.CoinToss(0.5f))
                                    {
                                        item = 6;
                                        dollars = Rand.GetRandomInt(10, 20);
                                    }
                                    if (amount > 20 && Rand.CoinToss(0.5f))
                                    {
                                        item = Rand.GetRandomInt(1, 5);
                                        dollars = 20f;
                                    }
                                    if (amount > 10 && Rand.CoinToss(0.5f))
                                    {
                                        item = Rand.GetRandomInt(1, 5);
                                        dollars = 10f;
                                    }
                                    if (amount > 5 && Rand.CoinToss(0.5f))
                                    {
                                        item = Rand.GetRandomInt(1, 5);
                                        dollars = 5f;
                                    }
                                    if (amount > 1 && Rand.CoinToss(0.5f))
                                    {
                                        item = Rand.GetRandomInt(1, 5);
                                        dollars = 1f;
                                    }
                                }
                                else
                                {
                                    // A budget under 1 gives 0.25, with a 50% chance of switching
                                    // to 0.1 when above 0.1.
                                    if (amount > 0.25f && Rand.CoinToss(0.95f))
                                    {
                                        item = 9;
                                        dollars = 0.25f;
                                    }
                                    if (amount > 0.1f && Rand.CoinToss(0.5f))
                                    {
                                        item = 8;
                                        dollars = 0.1f;
                                    }
                                }
                                Game1.pMan.AddParticle(ParticleCatalog.MONEY, loc + sDef.spawn[n].loc, Rand.GetRandomVec3(-300, 300, -300, 300, 300, 900), dollars, 0f, item, 0);
                                count++;
                                // A pickup can exceed what remains: a budget of 3 paying 5 leaves
                                // -2 and ends the loop.
                                amount -= dollars;
                            }
                            while ((amount > 0) && (count <= 4));
                            break;
                        case 2:
                            Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, where, traj, ((sDef.spawn[n].rotation * 2f + 1f)) * SCALE, 0, sDef.spawn[n].idx, destroyer);
                            break;
                        // This spawn type sets hasHome, which plays the "brainsplode" sound after
                        // the loop; the particle angle comes from X against Y − Z of its velocity.
                        case 9:
                            hasHome = true;
                            Game1.pMan.AddParticle(ParticleCatalog.POISON_SWING, where, traj * 3f, ((sDef.spawn[n].rotation * 2f + 2f)) * SCALE, Trig.GetAngle(Vector2.Zero, new Vector2(traj.X, (traj.Y - traj.Z))), sDef.spawn[n].idx, destroyer);
                            Game1.pMan.AddCamSplat(0, 4);
                            Game1.pMan.AddFloorBlood(new Vector2(loc.X, loc.Y) + Rand.GetRandomVec2(-100, 100, -80, 80), 4, 0);
                            break;
                        case 3:
                            Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, where, traj, ((sDef.spawn[n].rotation * 2f + 1f)) * SCALE, 0, sDef.spawn[n].idx, destroyer);
                            break;
                        case 5:
                            Game1.pMan.AddParticle(ParticleCatalog.FIREBALL, where, traj, ((sDef.spawn[n].rotation * 2f + 1f)), 0f, sDef.spawn[n].idx, destroyer);
                            break;
                        case 0:
                            Game1.pMan.AddParticle(ParticleCatalog.SMASH_BIT, where, traj, (float)0, sDef.spawn[n].rotation, sDef.spawn[n].idx, destroyer);
                            break;
                        case 6:
                            Sound.PlaySnd(Sound.Category.FX, "boom");
                            Game1.pMan.MakeExplode(where);

                            // In surf mode a player destroyer takes level-scaled damage and is
                            // knocked upward. Otherwise a grenade particle owned by the map hazard
                            // character is used as the explosion source and then removed.
                            if (Game1.map.specialModeMgr.IsSurf())
                            {
                                if (destroyer > -1 && destroyer < 4)
                                {
                                    Game1.character[destroyer].Damage(CharStats.levelFac[Game1.Map().level] * 10f, Game1.map.gameCharHazard, 1, 50f);
                                    Game1.character[destroyer].cAnim.SetAnimation("jhit");
                                    Game1.character[destroyer].loc.Z += 10;
                                    Game1.character[destroyer].traj = new Vector3(0, 0, 500);
                                }
                            }
                            else
                            {
                                int p = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, where, Vector3.Zero, (float)0, (float)0, Game1.weapons.GetWeapon("grenade"), -1);
                                if (p > -1)
                                {
                                    HitManager.MakeExplodeHurt(Game1.map.gameCharHazard, Game1.pMan.particle[p]);
                                    Game1.pMan.particle[p].exists = false;
                                }
                            }
                            break;
                        case 18:
                            Sound.PlaySnd(Sound.Category.FX, "boom");
                            Game1.pMan.MakeAcidBomb(where);

                            Game1.pMan.AddParticle(ParticleCatalog.ACID_RAIN_FARM, new Vector3(where.X, where.Y, Game1.Map().GetGround(where)), Vector3.Zero, 1, 0f, 0, -1);//for hissing sound
                            // A grenade particle serves as the acid blast source and is removed
                            // right after.
                            int p2 = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, where, Vector3.Zero, (float)0, (float)0, Game1.weapons.GetWeapon("grenade"), -1);
                            if (p2 > -1)
                            {
                                HitManager.MakeExplodeHurt(Game1.map.gameCharHazard, Game1.pMan.particle[p2], false, true);
                                Game1.pMan.particle[p2].exists = false;
                            }
                            break;
                        case 7:
                            // Type 7 always sets the child definition; type 14 sets it with 25%
                            // per repetition. A later entry overwrites an earlier one.
                            smashHatchChild = sDef.spawn[n].idx;
                            break;
                        case 14:
                            if (Rand.CoinToss(0.25f))
                            {
                                smashHatchChild = sDef.spawn[n].idx;
                            }
                            break;
                    }//switch
                }//for count for spawn
            }//for n for spawns

            ///play a gross sound if brains were spawned
            if (hasHome)
            {
                Sound.PlaySnd(Sound.Category.FX, "brainsplode");
            }

            //spawn the smash this one breaks down into
            if (smashHatchChild > -1)
            {
                // The object comes back as the child definition with the same map slot, skipping
                // the map clear and all loot. netInduced false means a client's Init returns early
                // here.
                Init(loc, smashHatchChild, false, mapSmashIdx, false);
            }
            else
            {
                // Records the map slot as cleared so the object is not placed again.
                Game1.map.mapClearCatalog.AddSmashClear(mapSmashIdx);

                // A player destroyer with the breakdown relic drops an item tied to this
                // definition, unless the mode disables breakdowns.
                if (!Game1.map.specialModeMgr.NoBreakdowns() && destroyer > -1 && destroyer < 4 && Game1.character[destroyer].stats.relics.GetBreakdown())
                {
                    Game1.lootMgr.AddLoot(loc + new Vector3(0f, 0f, 50f), Rand.GetRandomVec3(-50f, 50f, -50f, 50f, 500f, 600f), new MiscItem(0, def));
                }
                // Enemy destroyers, and modes that disallow loot, stop here; a destroyer of -1
                // still reaches the loot roll.
                if (destroyer >= 4 || !Game1.map.specialModeMgr.LootDropOk())
                {
                    return;
                }
                // Loot odds: 25% money batch, then 75% × 10% = 7.5% random item, then 75% × 90% ×
                // 1% ≈ 0.68% food, and the rest a 0.05 coin. The extra coins in the batch roll on
                // their own.
                if (Rand.CoinToss(0.25f))
                {
                    Game1.pMan.AddParticle(ParticleCatalog.MONEY, loc + new Vector3(0f, 0f, 20f), Rand.GetRandomVec3(-50, 50, -50, 50, 300, 400), (float)0.05, (float)0, 0, 0);
                    if (Rand.CoinToss(0.64f))
                    {
                        Game1.pMan.AddParticle(ParticleCatalog.MONEY, loc + new Vector3(0f, 0f, 20f), Rand.GetRandomVec3(-50, 50, -50, 50, 300, 400), (float)0.1, (float)0, 8, 0);
                    }
                    if (Rand.CoinToss(0.32f))
                    {
                        Game1.pMan.AddParticle(ParticleCatalog.MONEY, loc + new Vector3(0f, 0f, 20f), Rand.GetRandomVec3(-50, 50, -50, 50, 300, 400), (float)0.25, (float)0, 9, 0);
                    }
                    if (Rand.CoinToss(0.16f))
                    {
                        Game1.pMan.AddParticle(ParticleCatalog.MONEY, loc + new Vector3(0f, 0f, 20f), Rand.GetRandomVec3(-50, 50, -50, 50, 300, 400), (float)1, (float)0, 3, 0);
                    }
                    if (Rand.CoinToss(0.08f))
                    {
                        Game1.pMan.AddParticle(ParticleCatalog.MONEY, (loc + new Vector3(0f, 0f, 20f)), Rand.GetRandomVec3(-50, 50, -50, 50, 300, 400), (float)5, (float)0, 4, 0);
                    }
                }
                else if (Rand.CoinToss(0.1f))
                {
                    Game1.lootMgr.AddRandomItem(loc + new Vector3(0f, 0f, 20f));
                }
                else if (Rand.CoinToss(0.01f))
                {
                    Game1.lootMgr.AddLoot(loc + new Vector3(0f, 0f, 20f), Rand.GetRandomVec3(-50, 50, -50, 50, 300, 400), Game1.food.GetRandomFood());
                }
                else
                {
                    Game1.pMan.AddParticle(ParticleCatalog.MONEY, loc + new Vector3(0f, 0f, 20f), Rand.GetRandomVec3(-50, 50, -50, 50, 300, 400), (float)0.05, (float)0, 0, 0);
                }
            }
        }


        ///<summary>
        ///Gets the Y used for depth sorting; smashables with liftable 3 always sort at 0.
        ///</summary>
        internal float GetY()
        {
            SmashDef sDef = Game1.sMan.catalog.smash[def];
            if (sDef.liftable == 3)
            {
                return 0;
            }
            else
            {
                return loc.Y;
            }
        }

        internal bool CheckInScreen()
        {
            // Only the horizontal screen position is tested.
            Vector2 dloc = ScrollManager.GetScreenLoc(this.loc, 0);
            float cd = ScrollManager.cannedDepth[0];
            // The depth factor is clamped to at least 0.5 so far objects keep a margin. With width
            // 100 and depth 0.3 the margin is 50, so the object counts as on screen between -50
            // and screen width + 50.
            if (cd < 0.5f)
            {
                cd = 0.5f;
            }
            SmashDef sDef = Game1.sMan.catalog.smash[def];
            float adjustX = (sDef.size.X * cd);
            if (DebugMgr.vidRecordMode || DebugCam.hideHud)
            {
                // Recording and hidden-HUD modes widen the margin by 300 on each side.
                adjustX += 300;
            }
            // The result is also stored for Update, which emits particles only for on-screen
            // objects.
            inScreen = false;
            if (dloc.X > 0 - adjustX && dloc.X < ScrollManager.screenSize.X + adjustX)
            {
                inScreen = true;
            }
            return inScreen;
        }

        internal bool TryCatchesFire(int hitBy)
        {
            // The first type 2 entry with idx 1, 2 or 3 decides. Its idx lowers hp just under the
            // threshold Update uses for fire: 9 for idx 1, 19 for idx 2, and a random value from
            // 25% of full to full − 1 for idx 3. That starts burning credited to hitBy.
            SmashDef sDef = Game1.sMan.catalog.smash[def];
            for (int n = 0; n < sDef.totalSpawns; n++)
            {
                if (sDef.spawn[n].type != 2)
                {
                    continue;
                }

                switch (sDef.spawn[n].idx)
                {
                    case 3:
                        // An object already below the threshold returns true but keeps its hp and
                        // current lastHitBy.
                        if (hp >= sDef.hp)
                        {
                            hp = Rand.GetRandomFloat(sDef.hp * 0.25f, sDef.hp - 1);
                            lastHitBy = hitBy;
                        }
                        return true;
                    case 1:
                        if (hp >= 10)
                        {
                            hp = 9;
                            lastHitBy = hitBy;
                        }
                        return true;
                    case 2:
                        if (hp >= 20)
                        {
                            hp = 19;
                            lastHitBy = hitBy;
                        }
                        return true;
                }//switch
            }//for n

            // False means the definition has no fire entry with idx 1–3, so it cannot burn.
            return false;
        }
    }//class
}
