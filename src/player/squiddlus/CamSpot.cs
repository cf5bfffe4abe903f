/*
 * Keeps a static registry of camera spots and a catalog that maps spot or relic keys to reward
 * codes. Init has to run first, because it creates the catalog, freeCatalog and the spot list.
 * SetSpot then registers the spots for a map, and Reset clears them while the catalog stays. Click
 * checks a location against particles, smashables, other characters and the registered spots
 * within a box of about 100 by 110 units. It records a player flag so that each reward is given
 * only once, and returns a reward code or a negative result code. FireGlows spawns glint particles
 * at every registered spot.
 */
#region Using Statements
using ClothesEdit.clothes;
using CharlieWin.particles;
using CharlieWin.smashable;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
#endregion

namespace CharlieWin.player.squiddlus
{
    public class CamSpot
    {
        /// <summary>
        /// Item codes run from 0 to 7, and relic rewards are a relic number plus BASE_RELIC; result
        /// codes are negative, so any return of zero or more is a reward.
        /// </summary>
        public const int ITEM_GOOD_CLOTHES = 0,
            ITEM_GOOD_HAT = 1,
            ITEM_GOOD_GLOVES = 2,
            ITEM_GREAT_CLOTHES = 3,
            ITEM_GREAT_HAT = 4,
            ITEM_GREAT_GLOVES = 5,
            ITEM_CASH = 6,
            ITEM_FOLLOWERS = 7,
            BASE_RELIC = 100,

            // Return Codes
            RESULT_NONE = -1,
            RESULT_ALREADY_GOT = -2,
            RESULT_NO_ROOM = -3;

        /// <summary>
        /// Named relics are stored as code plus 100, and map spots are keyed by map name plus relic
        /// number and hold the raw relic number.
        /// </summary>
        public static Dictionary<string, int> catalog;
        /// <summary>
        /// Relic numbers 0 to 54 that no named relic claims, except that the tatcoupon number stays
        /// listed.
        /// </summary>
        public static List<int> freeCatalog;
        public static List<CamSpotStruct> camSpot;

        public struct CamSpotStruct
        {
            public Vector2 loc;
            public string str;
        }

        /// <summary>
        /// Registers a spot without adding a catalog entry, so Click treats it as reward code 0 and
        /// never blocks it for lack of space.
        /// </summary>
        public static void SetSpot(string str, Vector2 spot)
        {
            CamSpotStruct c = new CamSpotStruct();
            c.str = str;
            c.loc = spot;
            camSpot.Add(c);
        }

        public static void SetSpot(int relic, Vector2 spot)
        {
            CamSpotStruct c = new CamSpotStruct();
            // The key joins the current map name and the relic number, so relic 12 on a map named
            // docks becomes "docks12".
            c.str = Game1.map.GetMapName() + relic;
            c.loc = spot;
            // Dictionary.Add throws on a duplicate key, so a spot registered again, for example
            // when the map reloads, keeps its first entry.
            if (!catalog.ContainsKey(c.str))
                AddLoot(c.str, relic);
            camSpot.Add(c);
        }

        public static void Reset()
        {
            camSpot.Clear();
        }

        public static void Init()
        {
            catalog = new Dictionary<string, int>();
            AddRelic("streetcar", 7);
            AddRelic("key", 8);
            AddRelic("cross", 2);
            AddRelic("metalcross", 14);
            AddRelic("bottlecap", 6);
            AddRelic("tatcoupon", 31);
            AddRelic("syringe", 20);
            AddRelic("drumkey", 4);
            AddRelic("gem", 18);
            AddRelic("dishplush", 21);
            AddRelic("tooth", 10);
            AddRelic("bandaid", 33);
            AddRelic("coffee", 19);
            AddRelic("tape", 25);
            AddRelic("spork", 29);
            AddRelic("icepack", 38);
            AddRelic("battery", 22);
            AddRelic("brain", 36);
            AddRelic("liver", 37);
            AddRelic("eye", 15);
            AddRelic("heart", 17);
            AddRelic("charliebutton", 41);
            AddRelic("lesterbutton", 42);
            AddRelic("tommybutton", 43);
            AddRelic("rexbutton", 44);
            AddRelic("kellybutton", 45);
            AddRelic("hammer", 39);

            freeCatalog = new List<int>();
            for (int i = 0; i < 55; i++)
                freeCatalog.Add(i);
            foreach (KeyValuePair<string, int> kvp in catalog)
                switch (kvp.Key)
                {
                    case "tatcoupon":
                        break;

                    default:
                        // Every catalog entry at this point is a named relic, so subtracting
                        // BASE_RELIC gives its relic number: key is 108, so 8 is removed.
                        freeCatalog.Remove(kvp.Value - BASE_RELIC);
                        break;
                }

            camSpot = new List<CamSpotStruct>();
        }

        private static void AddLoot(string str, int item)
        {
            catalog.Add(str, item);
        }

        private static void AddRelic(string str, int relic)
        {
            catalog.Add(str, relic + BASE_RELIC);
        }

        public static int Click(Player p, Vector2 loc, bool hasSpace)
        {
            int retCode = -1;
            int break2Idx = -1;
            // gID is the caller's own character index, which the character loop skips so a player
            // cannot earn a relic from themselves.
            int gID = Game1.gamerPlayerMap.GetPlayerGamer(p).ID;


            // Items
            for (int i = 0; i < Game1.pMan.particle.Length; i++)
            {
                if (!Game1.pMan.particle[i].exists)
                    continue;

                // The on-screen point is X and Y minus the height Z, which is the same box test
                // used for characters and spots.
                Vector2 diff = new Vector2(Game1.pMan.particle[i].loc.X, Game1.pMan.particle[i].loc.Y - Game1.pMan.particle[i].loc.Z) - loc;
                if (!(diff.X > -100 && diff.X < 100 && diff.Y > -110 && diff.Y < 110))
                    continue;

                switch (Game1.pMan.particle[i].type)
                {
                    case ParticleCatalog.WEAPON:
                        if (Game1.pMan.particle[i].flags > -1)
                            string.Concat(Game1.weapons.catalog[Game1.pMan.particle[i].flags].name);
                        break;
                    case ParticleCatalog.SNAPPABLE:
                        // A snappable particle carries its relic number in flags; when several
                        // targets match, the last one found wins.
                        break2Idx = Game1.pMan.particle[i].flags;
                        break;
                }
            }

            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
            {
                Smashable s = Game1.sMan.smashable[i];
                if (!s.exists)
                    continue;

                if (s.def == 45)
                {
                    Vector2 diff = new Vector2(s.loc.X, s.loc.Y - s.loc.Z) - loc;
                    // This smashable type is tested at a fixed offset from its position before the
                    // box check.
                    diff += new Vector2(213, -108);
                    if (diff.X > -100 && diff.X < 100 && diff.Y > -110 && diff.Y < 110)
                        break2Idx = 22;
                }
            }

            // Characters
            for (int i = 0; i < 4; i++)
            {
                if (!Game1.character[i].exists)
                    continue;

                Vector2 diff = new Vector2(Game1.character[i].loc.X, Game1.character[i].loc.Y - Game1.character[i].loc.Z) - loc;
                // Characters are tested 80 units above their feet, and defIdx 0 to 4 maps to relic
                // numbers 41 to 45.
                diff += new Vector2(0, -80);
                if (!(diff.X > -100 && diff.X < 100 && diff.Y > -110 && diff.Y < 110))
                    continue;

                if (i == gID)
                    continue;

                switch (Game1.character[i].defIdx)
                {
                    case 0: //manics
                        break2Idx = 41;
                        break;
                    case 1: //button
                        break2Idx = 42;
                        break;
                    case 2: //collar
                        break2Idx = 43;
                        break;
                    case 3: //chaos
                        break2Idx = 44;
                        break;
                    case 4: //army
                        break2Idx = 45;
                        break;
                }
            }

            if (break2Idx > -1)
            {
                // Relics are flagged as "*" plus the number, so defIdx 1 gives "*42", and a first
                // claim returns 142.
                string str = "*" + break2Idx;
                if (p.GetFlag(str))
                    retCode = RESULT_ALREADY_GOT;
                else
                {
                    if (!hasSpace)
                        return RESULT_NO_ROOM;

                    p.SetFlag(str);
                    return BASE_RELIC + break2Idx;
                }
            }

            // With no spots registered, the call returns RESULT_NONE.
            if (camSpot.Count < 1)
                return RESULT_NONE;

            // Every matching spot with room is flagged, and the last new one decides the result;
            // an already-got or no-room result stays only if no spot is new.
            foreach (CamSpotStruct c in camSpot)
            {
                Vector2 diff = c.loc - loc;
                if (diff.X > -100 && diff.X < 100 && diff.Y > -110 && diff.Y < 110)
                {
                    if (p.GetFlag(c.str))
                    {
                        // This only upgrades RESULT_NONE, so it never hides a no-room code or a
                        // reward found earlier.
                        if (retCode == RESULT_NONE)
                            retCode = RESULT_ALREADY_GOT;
                        continue;
                    }

                    // Cash and follower rewards need no inventory space, and neither do spots that
                    // have no catalog entry.
                    if (!hasSpace && catalog.ContainsKey(c.str) && catalog[c.str] != ITEM_CASH && catalog[c.str] != ITEM_FOLLOWERS)
                    {
                        if (retCode < 0)
                            retCode = RESULT_NO_ROOM;
                        continue;
                    }

                    p.SetFlag(c.str);
                    // Spots without a catalog entry return 0.
                    retCode = (catalog.ContainsKey(c.str) ? catalog[c.str] : 0);
                }
            }

            return retCode;
        }

        internal static void FireGlows()
        {
            foreach (CamSpotStruct c in camSpot)
            {
                CamSpotStruct c2 = c;
                // Y is raised by 1000 and Z is set to 1000, so Y minus Z lands exactly on the
                // spot's screen position.
                Game1.pMan.AddParticle(ParticleCatalog.TREASURE_GLINT, new Vector3(c2.loc.X, c2.loc.Y + 1000, 1000), default(Vector3), 1.5f, 0, 0, -1);
                for (int j = 0; j < 3; j++)
                {
                    int b = Game1.pMan.AddParticle(ParticleCatalog.GLINT, new Vector3(c2.loc.X, c2.loc.Y + 1000, 1000) + Rand.GetRandomVec3(-50, 50, 0, 0, -50, 50), default(Vector3), 2, 0, 0, -1);
                    // AddParticle returns -1 when nothing was added; otherwise a random start
                    // frame stops the three glints from animating in step.
                    if (b > -1)
                        Game1.pMan.particle[b].frame += Rand.GetRandomFloat(0, 0.25f);
                }
            }
        }
    }
}
