/*
 * Runs a timed camera cutscene that turns listed actors into live monsters one at a time. frame
 * advances in Update and drives both the camera path in UpdateScroll and the conversions. The
 * camera eases to destVec/destZoom and holds there; once frame reaches 3, one matching actor is
 * converted and frame is rewound into the hold. When no matching actor remains, the camera eases
 * back to the position saved by Init, and the mode kills itself past frame 5. The host sends the
 * destination so clients follow the same path.
 */
using System;

using Microsoft.Xna.Framework;
using CharlieWin.netplay;
using Microsoft.Xna.Framework.Net;
using MonsterEdit.monsters;
using CharlieWin.character;
using CharlieWin.map.bucket;
using MapEdit;

namespace CharlieWin.map.specialModes.mode
{
    public class ActorActivator : SpecialMode
    {

        /// <summary>
        /// Records the current camera as the point to return to and restarts the timeline before
        /// the base init runs.
        /// </summary>
        public override void Init()
        {            
            origVec = ScrollManager.scroll;
            origZoom = ScrollManager.zoom;
            frame = 0f;
            slowActivate = false;
            base.Init();
        }

        /// <summary>
        /// Set once a boss is converted; it slows the hold phase and pins the rewind to exactly 2.
        /// </summary>
        bool slowActivate;

        internal override bool GetCinemaBars()
        {
            return true;
        }

        /// <summary>
        /// The destination zoom is written negated, and ClientNetReceive negates it again, so both
        /// sides end with the same destZoom.
        /// </summary>
        internal override bool HostNetSend(PacketWriter writer)
        {
            NetPacker.WriteVec2(writer, destVec);
            NetPacker.WriteSmallFloat(writer, -destZoom);
            return base.HostNetSend(writer);
        }

        internal override void ClientNetReceive(PacketReader reader)
        {
            destVec = NetPacker.ReadVec2(reader);
            destZoom = -NetPacker.ReadSmallFloat(reader);
            base.ClientNetReceive(reader);
        }

        /// <summary>
        /// Only during the return phase (frame 3 to 5): origVec moves halfway toward gScroll on
        /// each call. The map's two far corners are then projected with scroll temporarily set to
        /// origVec, and origVec.X is shifted so neither map edge leaves a gap on screen. With
        /// cannedDepth[0] of 2 and the left edge projecting to screen x 40, origVec.X grows by 20.
        /// </summary>
        internal override void UpdateEndScroll(Vector2 gScroll)
        {
            if (frame >= 3f && frame < 5f)
            {
                origVec = (origVec + gScroll) / 2f;
                Vector2 og = ScrollManager.scroll;
                ScrollManager.scroll = origVec;
                float startX = Game1.Map().xSize * 1280f, endX = 0;
                Vector2 startScrn = ScrollManager.GetScreenLoc(new Vector2(endX, -Game1.map.specialModeMgr.GetCeilingHeight()), 0);
                Vector2 endScrn = ScrollManager.GetScreenLoc(new Vector2(startX, Game1.Map().ySize * 1280f), 0);
                // Scroll is restored right after projecting, so this check does not move the live
                // camera.
                ScrollManager.scroll = og;
                if (startScrn.X > 0f)
                    origVec.X += startScrn.X / ScrollManager.cannedDepth[0];
                if(endScrn.X < ScrollManager.screenSize.X)
                    origVec.X -= (ScrollManager.screenSize.X - endScrn.X) / ScrollManager.cannedDepth[0];
            }
        }

        /// <summary>
        /// Catalog entry 10 is given the same destination on every call.
        /// </summary>
        internal override void UpdateScroll()
        {
            Game1.map.specialModeMgr.catalog.mode[10].destVec = destVec;
            Game1.map.specialModeMgr.catalog.mode[10].destZoom = destZoom;
            // From frame 0 to 2 the camera eases from the saved camera to the destination using
            // Trig.GetCosProg(frame / 2). From 2 to 3 it holds at the destination. From 3 to 5 it
            // eases back, with the progress mirrored as (5 - frame) / 2. Past 5 the saved camera
            // is restored.
            if (frame < 2f)
            {
                Math.Cos(frame * 1.57);
                ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg(frame / 2f);
                ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg(frame / 2f);
                ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 2f);
            }
            else if (frame < 3f)
            {
                ScrollManager.scroll.X = destVec.X;
                ScrollManager.scroll.Y = destVec.Y;
                ScrollManager.zoom = destZoom;
            }
            else if (frame < 5f)
            {
                Math.Cos((5f - frame) * 1.57);
                ScrollManager.scroll.X = origVec.X + (destVec.X - origVec.X) * Trig.GetCosProg((5f - frame) / 2f);
                ScrollManager.scroll.Y = origVec.Y + (destVec.Y - origVec.Y) * Trig.GetCosProg((5f - frame) / 2f);
                ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((5f - frame) / 2f);
            }
            else
            {
                ScrollManager.scroll.X = origVec.X;
                ScrollManager.scroll.Y = origVec.Y;
                ScrollManager.zoom = origZoom;
            }
        }        

        internal override bool GetHideCharMarkers()
        {
            return true;
        }

        public override void Update()
        {
            int ID;
            int texVar;
            frame += Game1.frameTime * 1.8f;
            // Normal speed is 1.8 per unit of frameTime. After a boss conversion, 1.4 is taken
            // back during the hold, leaving 0.4, so the hold lasts 4.5 times as long.
            if(slowActivate && frame > 2f && frame < 3f)
            {
                frame -= Game1.frameTime * 1.4f;
            }
            // At frame 3 the first existing actor whose definition name is one of the five listed
            // is made into a monster at its location. The actor is removed even when MakeMonster
            // returns -1. The inner break only leaves the switch, so exists is what stops the
            // outer loop after one conversion.
            if (frame >= 3f)
            {
                bool exists = false;
                for (int a = 0; a < Game1.actorMgr.actor.Length; a++)
                {
                    if (Game1.actorMgr.actor[a].exists)
                    {
                        ID = -1;
                        switch (Game1.actorMgr.actor[a].mDef.name)
                        {
                            case "ninja":
                            case "zombie":
                            case "linus":
                            case "babe":
                            case "idol":

                                texVar = Game1.actorMgr.actor[a].texVar;
                                ID = Bucket.MakeMonster(Game1.actorMgr.actor[a].mDef.name, Game1.actorMgr.actor[a].loc, null, false);
                                if (ID > -1)
                                {
                                    if (Game1.character[ID].cAnim.CheckAnim("activate") > -1)
                                    {
                                        Game1.character[ID].cAnim.SetAnimation("activate", true);
                                    }
                                    // The monster's face is set to 1 minus the actor's face. It
                                    // keeps the actor's texture variant, and its texture is
                                    // reloaded from the monster definition.
                                    Game1.character[ID].face = 1 - Game1.actorMgr.actor[a].face;
                                    Game1.character[ID].state = 0;
                                    Game1.character[ID].texVar = texVar;
                                    MonsterDef m = Game1.monsterMgr.GetMonsterDef(Game1.character[ID].monsterDef);
                                    if (m != null)
                                        Game1.character[ID].draw.xTex = Game1.textures[m.tex[texVar]];
                                    if (Game1.character[ID].boss)
                                    {
                                        Game1.character[ID].flags = Game1.character[ID].monsterDef;
                                        slowActivate = true;
                                    }
                                }
                                Game1.actorMgr.actor[a].exists = false;
                                exists = true;
                                break;
                        }
                    }
                    if (exists)
                        break;
                }

                // Any conversion rewinds frame into the hold at a random 2.2 to 2.6, or to exactly
                // 2 for a boss, so the camera stays on target between conversions. Once none is
                // left, frame keeps rising and the camera returns.
                if (exists)
                {
                    frame = Rand.GetRandomFloat(2.2f, 2.6f);
                    if (slowActivate)
                        frame = 2f;
                }
            }
            if (frame > 5f)
                Kill();
            base.Update();
        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        /// <summary>
        /// Characters get move code 3 until frame 3, then 0.
        /// </summary>
        public override int GetCharMove(int ID)
        {
            if (frame < 3f)
                return 3;
            else 
                return 0;
        }
    }
}
