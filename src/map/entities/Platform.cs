/*
 * Moves up to four platforms along looping node paths, pausing at each node. Characters and
 * resting smashables are carried along, and a map segment is dragged with each platform so the map
 * geometry follows it. InitPlatform and then SetPlatformNode for every node must come before
 * Update, which reads all nodes. A platform linked to a switch smashable is stopped while that
 * switch's definition has liftable 7 and runs at 8. GetPlatformZ and Land answer footprint
 * queries, and NetWrite/NetRead copy each platform's progress, pause, active flag and switch link.
 */
using Microsoft.Xna.Framework;
using CharlieWin.netplay;
using Microsoft.Xna.Framework.Net;
using CharlieWin.sfx;
using SmashEdit.smashables;

namespace CharlieWin.map.entities
{
    public class Platform
    {
        public bool exists;
        public int ID;
        /// <summary>
        /// Path nodes in travel order. The last node connects back to the first.
        /// </summary>
        Vector3[] loc;
        /// <summary>
        /// The integer part is the current node and the fraction is the distance toward the next
        /// node. For example, 1.25 is a quarter of the way from node 1 to node 2.
        /// </summary>
        float prog;
        /// <summary>
        /// Pause left at the current node. The platform moves only once this reaches 0 or less.
        /// </summary>
        float wait;
        public Vector2 size;
        /// <summary>
        /// Index of the layer-1 map segment repositioned at the end of every Update.
        /// </summary>
        public int segIdx;
        public Vector3 mapLoc;
        public bool active;
        public int switchLink = -1;

        public Platform(int ID)
        {
            this.ID = ID;
            exists = false;
        }

        /// <summary>
        /// size is the node count, not a dimension. Nodes stay at Vector3.Zero until AddNode sets
        /// them, and the platform starts paused at node 0.
        /// </summary>
        public void Init(int size, Vector2 platSize, int segIdx)
        {
            loc = new Vector3[size];
            prog = 0;
            wait = 1;
            exists = true;

            this.size = platSize;
            this.segIdx = segIdx;
            active = true;
            switchLink = -1;
        }

        public void AddNode(int i, Vector3 loc)
        {
            this.loc[i] = loc;
        }

        public void Update()
        {

            // A linked switch overrides active each frame. Any other liftable value leaves active
            // as it was.
            if (switchLink > -1)
            {
                switch (Game1.sMan.catalog.smash[Game1.sMan.smashable[switchLink].def].liftable)
                {
                    case 7:
                        {
                            active = false;
                        } break;
                    case 8:
                        {
                            active = true;
                        } break;
                    default: break;
                }
            }

            // The pause counts down only while active, so a platform switched off waits at its
            // node indefinitely. Riders are held at the platform's height.
            if (wait > 0)
            {
                if (active) 
                    wait -= Game1.frameTime;
                int i = (int)prog;
                mapLoc = loc[i];

                for (int j = 0; j < Game1.character.Length; j++)
                {
                    if (Game1.character[j].exists && Game1.character[j].platform == ID)
                    {
                        Game1.character[j].loc.Z = mapLoc.Z;
                    }
                }
            }
            else
            {

                int i = (int)prog;
                // The modulo wraps the last node back to node 0, closing the loop.
                int j = (i + 1) % loc.Length;

                float dist = (loc[j] - loc[i]).Length();

                float oldProg = prog;
                // Dividing by segment length keeps the speed at 300 map units per unit of
                // frameTime on every segment. For example, dist 600 and frameTime 0.02 add 0.01 to
                // prog.
                if (active)
                    prog += Game1.frameTime * (300 / dist);


                Vector3 oldLoc = mapLoc;

                mapLoc = loc[i] + (loc[j] - loc[i]) * (prog - (int)prog);

                // On passing a node, any overshoot is dropped and the platform snaps to that node
                // and pauses again. Example with 3 nodes: prog 2.98 becomes 3.02, so i=2 and j=0;
                // prog is cut to 3, wrapped to 0, and mapLoc becomes loc[0].
                if ((int)prog != (int)oldProg)
                {
                    prog = (int)prog;
                    wait = 1;
                    if (prog >= loc.Length)
                        prog = 0;
                    mapLoc = loc[j];



                }

                for (int o = 0; o < Game1.character.Length; o++)
                {
                    if (!Game1.character[o].exists)
                        continue;

                    // Riders move by the same delta as the platform, and their Z is forced to its
                    // top.
                    if (Game1.character[o].platform == ID) //on top of 
                    {
                        Game1.character[o].loc += (mapLoc - oldLoc);
                        Game1.character[o].loc.Z = mapLoc.Z; //force on plat Z

                    }
                    else //side land
                    {
                        float range = 50;
                        // This catches a character whose position, or a point 50 to either side,
                        // lies in this platform's footprint while the platform top is above them.
                        // A character whose Z lies between the old and new platform heights is
                        // skipped. Otherwise the character is pushed to whichever side of the
                        // centre they are on, 50 beyond the edge. A character exactly at the
                        // centre X is not moved.
                        if ((Game1.map.platformMgr.Land(Game1.character[o].loc) == ID ||
                             Game1.map.platformMgr.Land(Game1.character[o].loc + new Vector3(-range, 0, 0)) == ID ||
                             Game1.map.platformMgr.Land(Game1.character[o].loc + new Vector3(range, 0, 0)) == ID)
                            && mapLoc.Z > Game1.character[o].loc.Z && !(Game1.character[o].loc.Z > oldLoc.Z && Game1.character[o].loc.Z <= mapLoc.Z))
                        {
                            if (Game1.character[o].loc.X > mapLoc.X)
                                Game1.character[o].loc.X = mapLoc.X + size.X / 2 + range;
                            if (Game1.character[o].loc.X < mapLoc.X)
                                Game1.character[o].loc.X = mapLoc.X - size.X / 2 - range;
                        }
                    }
                }

                // Smashables move with the platform only if they sit exactly at its old height,
                // are not carried, and lie inside its old footprint, which is centred in X and
                // extends from the platform Y by size.Y.
                for (int k = 0; k < Game1.sMan.smashable.Length; k++)
                {
                    if (Game1.sMan.smashable[k].exists && Game1.sMan.smashable[k].loc.Z == oldLoc.Z && Game1.sMan.smashable[k].carried == -1
                        && Game1.sMan.smashable[k].loc.X > oldLoc.X - size.X / 2 && Game1.sMan.smashable[k].loc.X < oldLoc.X + size.X / 2
                        && Game1.sMan.smashable[k].loc.Y > oldLoc.Y && Game1.sMan.smashable[k].loc.Y < oldLoc.Y + size.Y)
                        Game1.sMan.smashable[k].loc += (mapLoc - oldLoc);
                }
            }

            // Copying the position into the map segment makes the drawn and colliding map geometry
            // follow the platform.
            Game1.Map().layer[1].seg[segIdx].loc.X = mapLoc.X;
            Game1.Map().layer[1].seg[segIdx].loc.Y = mapLoc.Y;
            Game1.Map().layer[1].seg[segIdx].height = mapLoc.Z;
        }

        internal void Clear()
        {
            exists = false;
        }

        /// <summary>
        /// Uses the same ordinal search as ActorLinkMgr.GetSwitchSmashIdx. If there are no more
        /// than p switches, switchLink stays -1.
        /// </summary>
        internal void SetSwitchLink(int p)
        {
            int count = 0;

            switchLink = -1;
            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                if (Game1.sMan.smashable[i].exists && Game1.sMan.smashable[i].loc.X >= 0 && Game1.sMan.smashable[i].loc.X < Game1.Map().xSize * 1280)
                {
                    switch (Game1.sMan.catalog.smash[Game1.sMan.smashable[i].def].liftable)
                    {
                        case 7:
                        case 8:
                            {
                                if (count == p)
                                {
                                    switchLink = i;
                                    return;
                                }
                                count++;
                            } break;
                        default: break;
                    }
                }
        }

        /// <summary>
        /// Field order must match NetRead. switchLink is sent as a signed byte so that -1 survives.
        /// </summary>
        internal void NetWrite(PacketWriter writer)
        {
            writer.Write(prog);
            NetPacker.WriteSmallFloat(writer, wait);
            NetPacker.WriteBoolean(writer, active);
            NetPacker.WriteSByte(writer, switchLink);
        }

        internal void NetRead(PacketReader reader)
        {
            prog = reader.ReadSingle();
            wait = NetPacker.ReadSmallFloat(reader);
            active = NetPacker.ReadBoolean(reader);
            switchLink = NetPacker.ReadSByte(reader);

            // Clamps progress from the packet to a valid node. The check is skipped if Init has
            // not yet allocated nodes.
            if (loc != null && !(prog >= 0 && prog < loc.Length))
                prog = 0;
            // Only the upper bound is checked. Any negative value is already ignored by Update's
            // test for greater than -1.
            if (switchLink >= Game1.sMan.smashable.Length)
                switchLink = -1;
        }
    }

    public class PlatformMgr
    {
        public Platform[] platform;
        /// <summary>
        /// Set by InitPlatform and cleared by Clear. It lets GetPlatformZ, Land and NetWrite return
        /// early on maps without platforms.
        /// </summary>
        bool platforms;

        public PlatformMgr()
        {
            platform = new Platform[4];
            for (int i = 0; i < platform.Length; i++)
                platform[i] = new Platform(i);
        }

        public void Update()
        {
            for (int i = 0; i < platform.Length; i++)
            {
                if (platform[i].exists)
                    platform[i].Update();
            }
        }

        public void Clear()
        {
            platforms = false;
            for (int i = 0; i < platform.Length; i++)
                platform[i].Clear();
        }

        public void InitPlatform(int idx, int size, Vector2 platSize, int segIdx)
        {
            platform[idx].Init(size, platSize, segIdx);
            platforms = true;
        }

        public void SetPlatformNode(int idx, int node, Vector3 loc)
        {
            platform[idx].AddNode(node, loc);
        }

        /// <summary>
        /// The footprint is centred on mapLoc.X, with an exclusive X range, and runs from mapLoc.Y
        /// (inclusive) to mapLoc.Y + size.Y. The first match in array order wins, and -1 means
        /// none.
        /// </summary>
        internal float GetPlatformZ(Vector3 loc)
        {
            if (!platforms)
                return -1;

            for (int j = 0; j < platform.Length; j++)
                if (platform[j].exists && loc.X > platform[j].mapLoc.X - platform[j].size.X / 2
                   && loc.X < platform[j].mapLoc.X + platform[j].size.X / 2
                   && loc.Y >= platform[j].mapLoc.Y
                   && loc.Y < platform[j].mapLoc.Y + platform[j].size.Y)
                {
                    return platform[j].mapLoc.Z; // platform
                }
            return -1;
        }

        /// <summary>
        /// Returns the array index, which equals the platform's ID because the constructor assigns
        /// IDs by slot.
        /// </summary>
        internal int Land(Vector3 loc)
        {
            if (!platforms)
                return -1;

            for (int j = 0; j < platform.Length; j++)
                if (platform[j].exists && loc.X > platform[j].mapLoc.X - platform[j].size.X / 2
                   && loc.X < platform[j].mapLoc.X + platform[j].size.X / 2
                   && loc.Y >= platform[j].mapLoc.Y
                   && loc.Y < platform[j].mapLoc.Y + platform[j].size.Y)
                {
                    return j; // platform
                }
            return -1;
        }

        /// <summary>
        /// Returns false and writes nothing when no platform was initialised. Otherwise it writes
        /// the type tag, the count, and one record per existing platform in array order.
        /// </summary>
        internal bool NetWrite(PacketWriter writer)
        {
            int count = 0;
            if (platforms)
            {
                for (int i = 0; i < platform.Length; i++)
                {
                    if (platform[i].exists)
                        count++;
                }

                 writer.Write(NetGame.DATA_PLATFORMS);
                 NetPacker.WriteByte(writer, count);

                for (int i = 0; i < platform.Length; i++)
                {
                    if (platform[i].exists)
                        platform[i].NetWrite(writer);
                }

                return true;
            }
            else return false;
        }

        /// <summary>
        /// The type tag must already be consumed. Records fill slots 0 to count-1 in arrival order,
        /// and the remaining slots are marked as not existing.
        /// </summary>
        internal void NetRead(PacketReader reader)
        {
            int count = NetPacker.ReadByte(reader);

            for (int i = 0; i < platform.Length; i++)
            {
                
                if (i < count)
                    platform[i].NetRead(reader);
                else platform[i].exists = false;
            }
        }
    }
}
