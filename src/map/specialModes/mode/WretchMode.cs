/*
 * Plays a ten-unit camera sequence around the wretch. UpdateScroll eases the camera to a fixed
 * spot, lifts it along a curve, then eases back. Update swaps the wretch actor for a live monster
 * at frame 2 and ends the mode after frame 10. Each UpdateScroll call copies the current target
 * into catalog mode 10. Init must run first, because it records the starting camera, finds the
 * actor and blocks left transitions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using CharlieWin.map.bucket;
using MapEdit.map;
using MapEdit;
using CharlieWin.character;

namespace CharlieWin.map.specialModes.mode
{
    public class WretchMode : SpecialMode
    {
        Vector2 auxVec;
        float auxZoom;
        override internal bool GetBlockAI() { return true; }
        public override bool CanShowInv(int ID) { return false; }
        /// <summary>
        /// Index of the last existing actor named wretch, found in Init.
        /// </summary>
        int WRETCH_IDX;
        public override void Init()
        {
            origVec = ScrollManager.scroll;
            origZoom = ScrollManager.zoom;

            destVec = new Vector2(5176, 500);
            destZoom = -8;
            frame = 0;

            Game1.map.specialModeMgr.catalog.mode[10].destVec = auxVec;
            Game1.map.specialModeMgr.catalog.mode[10].destZoom = auxZoom;
            for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
            {
                if (Game1.actorMgr.actor[i].exists)
                {
                    if (Game1.actorMgr.actor[i].mDef.name == "wretch" )
                    {
                        WRETCH_IDX = i;
                    }
                }
            }
            sfx.Music.SetMusic(-1);


            Game1.map.transMgr.canTransLeft = false;

            base.Init();
        }
        override internal bool GetCinemaBars() { return true; }
        public override int GetCharMove(int ID) { return 3; }
        public override bool IsAnimatedInvUse() { return false; }
        override internal bool GetBucketBlock() { return true; }
        override internal void UpdateScroll()
        {
            
            if (frame < 2)
            {
                ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame / 2);
                ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 2);
            }
            else
            {
                if (frame < 8)
                {
                    // From frame 2 to 8, the camera climbs 70 units per unit of time, and until
                    // frame 7 a sine hump adds up to 300 more. For example, frame 4.5 gives 500 -
                    // 175 - 300 = 25.
                    destVec.Y = 500 - (frame - 2) * 70;
                    if (frame < 7) { destVec.Y -= (float)Math.Sin((frame - 2) / 5 * Math.PI) * 300; }
                    ScrollManager.scroll = destVec;
                    ScrollManager.zoom = destZoom;
                }
                else
                {
                    if (frame < 10)
                    {
                        // Eases back from the last target set before frame 8, with progress going
                        // from 1 at frame 8 to 0 at frame 10.
                        ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((10 - frame) / 2);
                        ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((10 - frame) / 2);
                    }
                    else
                    {
                        ScrollManager.scroll = origVec;
                        ScrollManager.zoom = origZoom;
                    }
                }
            }
            Game1.map.specialModeMgr.catalog.mode[10].destVec = destVec;
            Game1.map.specialModeMgr.catalog.mode[10].destZoom = destZoom;

        }
        public override void Update()
        {
            float oldFrame = frame;
            frame += Game1.frameTime;

            if (frame > 2)
            {
                // Only the update that crosses frame 2 passes this check, so the spawn runs once.
                if (oldFrame <= 2)
                {
                    sfx.Music.SetMusic(5);
                    int over = Bucket.MakeMonster("wretch", Game1.actorMgr.actor[WRETCH_IDX].loc, "wretch");
                    // A result of -1 means no monster was made; the actor is hidden either way.
                    if (over > -1)
                    {
                        Game1.character[over].state = 0;
                        Game1.character[over].cAnim.SetAnimation("activate");
                        Game1.character[over].face = 0;
                    }
                    Game1.actorMgr.actor[WRETCH_IDX].exists = false;
                }
                
            }
        

            if (frame > 10)
            {
                for (int i = 0; i < Game1.character.Length; i++)
                {
                    if (Game1.character[i].exists && Game1.character[i].defIdx == 77)
                    {
                        Game1.character[i].bossInFrame = false;

                    }
                }
                Kill();
            }
            base.Update();
        }
        override internal bool GetHideHUD() { return true; }
    }
}
