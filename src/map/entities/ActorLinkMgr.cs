/*
 * Couples switch smashables to actors so that flipping a switch powers an actor on or off, with
 * sparks, sounds and an optional countdown that steps the switch back. ActorLinkMgr keeps a fixed
 * pool of four ActorLink records, and only the first linkCount of them are live. SetLink turns
 * ordinal positions (the nth switch, the nth unpowered actor) into absolute array indices once.
 * After that, Update reads the switch's current definition every frame and moves the actor's flag
 * between off states 5/7 and on states 6/8. NetWrite and NetRead copy the live records, and
 * NetRead drops any whose indices fall outside the current arrays.
 */
using ClothesEdit.character;
using CharlieWin.smashable;
using CharlieWin.netplay;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using MapEdit;
using CharlieWin.sfx;
using SmashEdit.smashables;
using CharlieWin.character;
using CharlieWin.particles;

namespace CharlieWin.map.entities
{
    /// <summary>
    /// One switch-to-actor pairing. switchIdx and actorIdx are absolute indices into
    /// Game1.sMan.smashable and Game1.actorMgr.actor, not the ordinals passed to SetLink.
    /// </summary>
    public class ActorLink
    {
        public int switchIdx;
        public int actorIdx;
        public int ID;

        /// <summary>
        /// When set, Update counts switchTimeFrame down while the switch's definition has liftable
        /// 8, then steps the switch's def back by one. SetSwitchTimeOff sets this flag, and SetLink
        /// clears it.
        /// </summary>
        public bool switchTimeOff;
        public float switchTimeFrame;

        public ActorLink(int ID)
        {
            this.ID = ID;
        }

        /// <summary>
        /// Field order must match NetRead exactly, or every later value in the packet is misread.
        /// </summary>
        internal void NetWrite(PacketWriter writer)
        {
            NetPacker.WriteByte(writer, switchIdx);
            NetPacker.WriteByte(writer, actorIdx);

            NetPacker.WriteBoolean(writer, switchTimeOff);
            NetPacker.WriteSmallFloat(writer, switchTimeFrame);
        }

        internal void NetRead(PacketReader reader)
        {
            switchIdx = NetPacker.ReadByte(reader);
            actorIdx = NetPacker.ReadByte(reader);

            switchTimeOff = NetPacker.ReadBoolean(reader);
            switchTimeFrame = NetPacker.ReadSmallFloat(reader);
        }
    }

    public class ActorLinkMgr
    {
        public ActorLink[] actorLink;
        /// <summary>
        /// Number of leading entries in actorLink that are live. Entries at or beyond it hold stale
        /// values and are ignored.
        /// </summary>
        public int linkCount;

        public ActorLinkMgr()
        {
            actorLink = new ActorLink[4];
            for (int i = 0; i < actorLink.Length; i++)
                actorLink[i] = new ActorLink(i);
        }

        /// <summary>
        /// Only resets the count. The pooled ActorLink objects keep their old values until SetLink
        /// or NetRead overwrites them.
        /// </summary>
        public void Clear()
        {
            linkCount = 0;
        }

        public void NetWrite(PacketWriter writer)
        {
            NetPacker.WriteByte(writer, NetGame.DATA_ACTOR_LINK);

            NetPacker.WriteByte(writer, linkCount);

            for (int i = 0; i < linkCount; i++)
                actorLink[i].NetWrite(writer);
        }

        public void NetRead(PacketReader reader)
        {
            // NetRead starts at the count, so the type byte written by NetWrite must already have
            // been consumed.
            int count = NetPacker.ReadByte(reader);

            linkCount = 0;
            for (int i = 0; i < count; i++)
            {
                // Records past the four slots are still read, into a throwaway object, so the
                // reader stays aligned with the rest of the packet.
                if (linkCount < actorLink.Length)
                {
                    ActorLink link = actorLink[linkCount];
                    link.NetRead(reader);
                    // A record with an out-of-range index does not advance linkCount, so the next
                    // record overwrites its slot.
                    if (link.actorIdx >= 0 && link.actorIdx < Game1.actorMgr.actor.Length
                        && link.switchIdx >= 0 && link.switchIdx < Game1.sMan.smashable.Length)
                        linkCount++;
                }
                else
                    new ActorLink(i).NetRead(reader);
            }
        }

        /// <summary>
        /// Each live link is handled in two steps. First the optional countdown may change the
        /// switch's def. Then the actor's flag is compared with the switch state: liftable 8 turns
        /// the actor on, and liftable 7 turns it off.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < linkCount; i++)
            {
                Actor a = Game1.actorMgr.actor[actorLink[i].actorIdx];
                Smashable s = Game1.sMan.smashable[actorLink[i].switchIdx];
                // sd is fetched before the countdown can decrement s.def, so the switch below
                // still uses this frame's original definition. The actor reacts to the new def on
                // a later frame.
                SmashDef sd = Game1.sMan.catalog.smash[s.def];

                // Kept so the buzzing sound below can detect when the countdown crosses a 0.2
                // step.
                float prevTime = actorLink[i].switchTimeFrame;

                if(actorLink[i].switchTimeOff)
                {
                    
                    // Example: while the switch is not at liftable 8 the timer is rearmed to 5.
                    // Once the switch turns on, the timer drops by frameTime each frame, and
                    // s.def-- runs when it reaches 0 or less.
                    if (sd.liftable == 8)
                    {
                        actorLink[i].switchTimeFrame -= Game1.frameTime;
                        if (actorLink[i].switchTimeFrame <= 0)
                        {
                            s.def--;
                        }
                    }
                    else
                    {
                        actorLink[i].switchTimeFrame = 5f;
                    }
                }
                // 5 and 7 are the unpowered forms of 6 and 8. Only the 7/8 pair gets the heavy
                // effects below.
                switch (a.actorFlag)
                {
                    case 5: //closed, off
                    case 7:
                        {
                            if (sd.liftable == 8)
                            {

                                a.SetAnim("wireson", Game1.clothes);
                                if (a.actorFlag == 5)
                                    a.actorFlag = 6;
                                else if (a.actorFlag == 7)
                                    a.actorFlag = 8;
                                Sound.PlaySnd(Sound.Category.FX, "poweron");
                            }

                        } break;
                    case 6:
                    case 8:
                        {
                            if (sd.liftable == 7)
                            {
                                a.SetAnim("wires", Game1.clothes);
                                if (a.actorFlag == 6)
                                    a.actorFlag = 5;
                                else if (a.actorFlag == 8)
                                    a.actorFlag = 7;
                                Sound.PlaySnd(Sound.Category.FX, "poweroff");
                            }

							// This runs after the power-off check, so an actor switched off this
							// frame already has flag 7 and skips these effects.
							if (a.actorFlag == 8)
							{
								Game1.camMgr.fxBrite[2].Set();
								Game1.pMan.AddParticle(
										ParticleCatalog.ZAP,
										a.loc + Rand.GetRandomVec3(-80f, 80f, -50f, 50f, 50, 200),
										Rand.GetRandomVec3(-1f, 1f, -1f, 1f, 0f, 1f) * 500f,
										Rand.GetRandomFloat(0f, 2f),
										0,
										0,
										-1);
								Game1.pMan.AddParticle(
										ParticleCatalog.SMOKE_SMASH,
										a.loc + Rand.GetRandomVec3(-80f, 80f, 0f, 50f, 200f, 250f),
										Rand.GetRandomVec3(-.01f, .01f, -.01f, .01f, 0f, 1f) * 500f,
										Rand.GetRandomFloat(0f, 2f),
										0, 0, -1);
								Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(a.loc + Rand.GetRandomVec3(-80f, 80f, 0f, 50f, 200f, 250f), 1f),
									 0.1f, 0.1f, 1.0f, Rand.GetRandomFloat(0, 1f), -1.0f);
								QuakeManager.SetQuake(.1f);
								// (int)(t*5) changes every 0.2 of timer. For example, 1.01 to 0.99
								// gives 5 then 4, so the sound plays. An unchanged timer stays
								// silent.
								if ((int)(actorLink[i].switchTimeFrame*5) != (int)(prevTime*5))
									Sound.PlaySnd(Sound.Category.FX, "zelem");
								
							}

                            // Picks a random point up to 1000 either side in X and from -400 to
                            // 500 in Y. A spark appears only where the point is free of collision
                            // and its ground height equals the actor's Z, so sparks stay on the
                            // actor's floor.
                            Vector3 v = a.loc + Rand.GetRandomVec3(-1000,1000,-400,500,0,0);
                            if (!Game1.Map().TestCol(v) && Game1.Map().GetGround(v) == a.loc.Z)
                            {
                                Game1.pMan.AddParticle(
                                    ParticleCatalog.ZAP,
                                    v,
                                    Rand.GetRandomVec3(-1f, 1f, -1f, 1f, 0f, 1f) * 500f,
                                    Rand.GetRandomFloat(0f, 1f),
                                    0,
                                    0,
                                    -1);

                            }

                            // Characters inside the same X/Y box, standing on the ground, with Z
                            // less than 10 above the actor, get a GITZAP particle. Its velocity
                            // points from the actor to the character. This also runs on the frame
                            // an actor is switched off.
                            for (int j = 0; j < Game1.character.Length; j++)
                            {
                                Character c = Game1.character[j];

                                Vector3 dist = c.loc - a.loc;
                                if (c.exists && !c.ethereal && c.hp >= 0 && !c.buffs.lightning &&  c.state == Character.STATE_GROUND && dist.X > -1000 && dist.X < 1000 && dist.Y > -400 && dist.Y < 500 && dist.Z < 10)
                                    Game1.pMan.AddParticle(
                                    ParticleCatalog.GITZAP,
                                    c.loc + new Vector3(0, 0, 50),
                                    c.loc - a.loc,
                                    0,
                                    0,
                                    0,
                                    -1);
                            }
                        }break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Returns the array index of the switchIdx-th existing smashable (counting from 0) that
        /// lies inside the map width and whose definition has liftable 7 or 8, or -1. Example: if
        /// switches sit at indices 3, 9 and 12, switchIdx 1 gives 9.
        /// </summary>
        private int GetSwitchSmashIdx(int switchIdx)
        {
            int count = 0;
            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                if (Game1.sMan.smashable[i].exists && Game1.sMan.smashable[i].loc.X >= 0 && Game1.sMan.smashable[i].loc.X < Game1.Map().xSize * 1280)
                {
                    switch (Game1.sMan.catalog.smash[Game1.sMan.smashable[i].def].liftable)
                    {
                        case 7:
                        case 8:
                            {
                                if (count == switchIdx)
                                    return i;
                                count++;
                            } break;
                    }
                }
            return -1;
        }

        /// <summary>
        /// Counts only existing actors that are currently unpowered (flag 5 or 7). An actor's
        /// ordinal therefore depends on which actors are powered when this runs.
        /// </summary>
        private int GetZapActorIdx(int actorIdx)
        {
            int count = 0;
            for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
                if (Game1.actorMgr.actor[i].exists)
                {
                    switch (Game1.actorMgr.actor[i].actorFlag)
                    {
                        case 5:  // closed
                        case 7:
                            {
                                if (count == actorIdx)
                                    return i;
                                count++;
                            } break;
                    }
                }
            return -1;
        }

        /// <summary>
        /// A link is added only if both ordinals resolve. Indices are stored as absolute positions,
        /// so later changes in switch or actor states do not shift the link.
        /// </summary>
        public void SetLink(int switchIdx, int zapIdx)
        {
            // With all four slots used, further links are dropped silently.
            if (linkCount >= actorLink.Length)
                return;

            int s = GetSwitchSmashIdx(switchIdx);
            if (s > -1)
            {
                int z = GetZapActorIdx(zapIdx);
                if (z > -1)
                {
                    actorLink[linkCount].switchIdx = s;
                    actorLink[linkCount].actorIdx = z;
                    actorLink[linkCount].switchTimeOff = false;
                    actorLink[linkCount].switchTimeFrame = 0;
                    linkCount++;
                }
            }
        }

        /// <summary>
        /// Marks every link that uses the resolved switch. If the ordinal does not resolve, -1
        /// matches no stored index, so nothing changes.
        /// </summary>
        internal void SetSwitchTimeOff(int switchIdx)
        {
            int s = GetSwitchSmashIdx(switchIdx);
            for (int i = 0; i < linkCount; i++)
                if (actorLink[i].switchIdx == s)
                    actorLink[i].switchTimeOff = true;
        }
    }
}
