/*
 * Keeps a fixed pool of 128 smashable objects and the catalog of their definitions, which the
 * constructor loads. New smashables take the first free slot. UpdateSmashes, run each frame,
 * updates every live one and on the host raises needsNetUpdate on a timer; DoSmash destroys those
 * that contain a point. A queue of pending network spawns and whole-pool map-init read and write
 * routines support networked play, and DrawSmashIcon draws a catalog entry scaled to a given size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using SmashEdit.smashables;
using SheetEdit;
using System.Collections.Generic;

namespace CharlieWin.smashable
{
    public class SmashManager
    {
        public const int SMASH_TOTAL = 128;

        public Smashable[] smashable;
        public SmashCatalog catalog;

        /// <summary>
        /// Host countdown to the next periodic sync request.
        /// </summary>
        public float netUpdateFrame;
        public bool needsNetUpdate;

        public List<NetSmash> netSendSmash;

        public struct NetSmash
        {
            public Vector3 loc;
            public int def;
        }

		public SmashManager()
		{
            catalog = new SmashCatalog();
            catalog.Read("smashable/master.zsx");
			smashable = new Smashable[SMASH_TOTAL];
			for (int i = 0; i < smashable.Length; i++)
				smashable[i] = new Smashable(i);
            netSendSmash = new List<NetSmash>();
		}
		
		public int AddSmashable(Vector3 loc, int def, int mapSmashIdx)
		{
			return AddSmashable(loc, def, false, mapSmashIdx, false);
		}

        /// <summary>
        /// Only queues the location and definition; no smashable is added to the pool here.
        /// </summary>
        public void AddNetSmashable(Vector3 loc, int def)
        {
            NetSmash s = new NetSmash();
            s.loc = loc;
            s.def = def;

            netSendSmash.Add(s);
        }

        public int AddSmashable(Vector3 loc, int def, bool playerSpawned, int mapSmashIdx)
        {
            return AddSmashable(loc, def, playerSpawned, mapSmashIdx, false);
        }
		
		/// <summary>
		/// Takes the first slot whose exists flag is false and returns its index, or -1 when all
		/// 128 are in use, so callers must handle -1.
		/// </summary>
		public int AddSmashable(Vector3 loc, int def, bool playerSpawned, int mapSmashIdx, bool netInduced)
		{
			for (int i = 0; i < smashable.Length; i++)
				if (!smashable[i].exists) {
					smashable[i].Init(loc, def, playerSpawned, mapSmashIdx, netInduced);
					return i;
				}
			return -1;
		}

        public void UpdateSmashes()
        {
            if (netplay.NetSession.IsHost())
            {
                netUpdateFrame -= Game1.frameTime;

                // These transition values force a sync check on this update.
                switch (Game1.map.transMgr.trans)
                {
                    case 2:
                    case 4:
                    case 7:
                    case 9:
                    case 12:
                    case 13:
                    case 14:
                        netUpdateFrame = -1f;
                        break;
                }

                // When the timer runs out it restarts at 10 whether or not a request is raised.
                // The request is skipped if any character from index 4 up exists, is on the
                // BadGuys team and is aggrod, so the next chance comes a full period later.
                if (netUpdateFrame < 0)
                {
                    bool onlyServants = false;

                    for (int i = 4; i < Game1.character.Length; i++)
                    {
                        if (Game1.character[i].exists &&
                            Game1.character[i].team == CharlieWin.character.Character.Team.BadGuys &&
                            Game1.character[i].aggrod)
                            onlyServants = true;
                    }

                    netUpdateFrame = 10;

                    if (!onlyServants)
                        needsNetUpdate = true;
                }
            }

            for (int i = 0; i < smashable.Length; i++)
                if (smashable[i].exists)
                    smashable[i].Update();
        }

        /// <param name="v">World loc</param>
        internal void DoSmash(Vector3 v)
        {
            // Tests the point against each live smashable's box, loc plus or minus size on X and Y
            // with strict bounds and Z ignored, so size acts as a half-extent. Every hit is
            // destroyed and plays two sounds, so overlapping smashables all break at once.
            for (int i = 0; i < smashable.Length; i++)
                if (smashable[i].exists && v.X > smashable[i].loc.X - smashable[i].size.X &&
                    v.X < smashable[i].loc.X + smashable[i].size.X &&
                    v.Y > smashable[i].loc.Y - smashable[i].size.Y &&
                    v.Y < smashable[i].loc.Y + smashable[i].size.Y)
                {
                    smashable[i].Destroy(-1, false);
                    sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "carcrash");
                    sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "bass");
                } 
        }

        internal void DrawSmashIcon(Vector2 loc, int def, float size)
        {
            // Images below 0x40 come from the first sheet and the rest from the second, with the
            // cell taken modulo 0x40; image 0x45 is cell 5 of the second sheet.
            int smashIdx = catalog.smash[def].image;
            SheetEdit.TextureSheet.XTexture texture = smashIdx < 0x40 ? Game1.drawMgr.GetSmashablesTexture() : Game1.drawMgr.GetSmashables2Texture();
            Rectangle rect = texture.cell[smashIdx % 0x40].srcRect;
            Vector2 origin = texture.cell[smashIdx % 0x40].origin;
            // The scale makes the larger side of the cell equal size: a 32×16 cell drawn at size
            // 48 gets scale 1.5. The origin's offset from the cell centre is scaled and added to
            // loc, so the cell's centre lands on loc.
            int dim = rect.Width > rect.Height ? rect.Width : rect.Height;
            size *= 1f/dim;
            origin -= new Vector2(rect.Center.X, rect.Center.Y);
            origin *= size;
            loc += origin;
            catalog.smash[def].Draw(loc, size, Game1.drawMgr.GetSmashablesTexture(), 
                Game1.drawMgr.GetSmashables2Texture(), 0f, 1f);
        }

        /// <summary>
        /// Reads every slot in pool order, so both sides need the same pool size and must match
        /// WriteSmashableMapInit's order.
        /// </summary>
        internal void ReadSmashableMapInit(PacketReader reader)
        {
            for (int i = 0; i < smashable.Length; i++)
                smashable[i].NetReadMapInit(reader);
        }

        internal void WriteSmashableMapInit(PacketWriter writer)
        {
            for (int i = 0; i < smashable.Length; i++)
                smashable[i].NetWriteMapInit(writer);

            // Schedules the next periodic sync check after 1 rather than the usual 10 once the map
            // init is sent.
            netUpdateFrame = 1f;
        }
    }
}
