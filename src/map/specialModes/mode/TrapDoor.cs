/*
 * Scripts a fifteen-unit trap-door sequence on the current map, timed by frame. Init records the
 * camera and looks up the mortighost and props actors by name. The camera then eases to a fixed
 * view over two units, holds, and eases back. Meanwhile Update animates the ghost at 1, moves
 * party slots 0 to 3 and the return camera point near (3300, 800) at 5, and drops the trap and
 * then the party between 8 and 8.2 with a black transition to moat1. The mode ends at 15. From
 * 8.2, GetNoFloor reports no floor and the view slides.
 */
using CharlieWin.sfx;
using Microsoft.Xna.Framework;
using CharlieWin;
using CharlieWin.character;
using CharlieWin.draw;
using CharlieWin.map.specialModes.guitar;
using MapEdit;

namespace CharlieWin.map.specialModes.mode
{
    public class TrapDoor : SpecialMode
    {
        /// <summary>
        /// Actor indices found by name in Init. With several matches the last one wins; without a
        /// match, TRAP_IDX stays 1 and MORT_IDX stays 0.
        /// </summary>
        private int TRAP_IDX = 1;
        private int MORT_IDX;
        
        internal override bool GetBlockAI()
        {
            return true;
        }
        
        public override bool CanShowInv(int ID)
        {
            return false;
        }
        
        public override void Init()
        {
            origVec = ScrollManager.scroll;
            origZoom = ScrollManager.zoom;
            
            destVec = new Vector2(600, 400);
            destZoom = -8;

            frame = 0;
            
            for (var i = 0; i < Game1.actorMgr.actor.Length; i++)
            {
                if (Game1.actorMgr.actor[i].exists == true)
                {
                    if (Game1.actorMgr.actor[i].mDef.name == "mortighost")
                    {
                        MORT_IDX = i;
                    }
                    if (Game1.actorMgr.actor[i].mDef.name == "props")
                    {
                        TRAP_IDX = i;
                    }
                }
            }
            
            base.Init();
        }

        internal override void DrawBack()
        {
            Game1.map.mapBack.Draw(0, 1);
        }

        public override bool IsAnimatedInvUse()
        {
            return false;
        }

        internal override bool GetBucketBlock()
        {
            return true;
        }

        /// <summary>
        /// Eases between the recorded and target cameras using GetCosProg of a 0-to-1 progress: in
        /// over frames 0-2, held over 2-6, out over 6-8. Because Update moves origVec at frame 5,
        /// the ease-out ends on the new point near the party, not where the camera started.
        /// </summary>
        internal override void UpdateScroll()
        {
            if (frame < 2)
            {
                ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame / 2);
                ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 2);
            }
            else if (frame < 6)
            {
                ScrollManager.scroll = destVec;
                ScrollManager.zoom = destZoom;
            }
            else if (frame < 8)
            {
                ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((8 - frame) / 2);
                ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((8 - frame) / 2);
            }
            else
            {
                ScrollManager.scroll = origVec;
                ScrollManager.zoom = origZoom;
                
                // After the drop, scroll Y grows by 20 per unit; for example, it is 40 higher at
                // frame 10.2.
                if (frame > 8.2f)
                {
                    ScrollManager.scroll.Y += (frame - 8.2f) * 20;
                }
            }
        }
        
        internal override bool GetNoFloor(Character c)
        {
            return frame > 8.2f;
        }

        public override int GetCharMove(int ID)
        {
            // Switches from 1 to 3 at frame 5, the same moment Update moves the party.
            if (frame < 5f)
            {
                return 1;
            }
            return 3;
        }

        public override void Update()
        {
            var old = frame;
            
            frame += Game1.frameTime;

            // Each event fires once, on the update that crosses its time, using the frame value
            // from before the step.
            if (frame > 1 && old <= 1)
            {
                Game1.actorMgr.actor[MORT_IDX].SetAnim("controlsmove", Game1.clothes);
            }
            
            if (frame > 8 && old <= 8)
            {
                Game1.actorMgr.actor[TRAP_IDX].SetAnim("drop", Game1.clothes);
                Sound.PlaySnd(Sound.Category.FX, "oldjail");
            }

            if (frame > 8.2f && old <= 8.2f)
            {
                // Every existing party member gets trajectory (0, 0, 500), the jhit animation and
                // state 1, at the same instant GetNoFloor turns true.
                for (var i = 0; i < 4; i++)
                {
                    if (Game1.character[i].exists == true)
                    {
                        Game1.character[i].traj = new Vector3(0, 0, 500);
                        Game1.character[i].cAnim.SetAnimation("jhit", true);
                        Game1.character[i].state = 1;
                        Game1.character[i].charVox.Growl();
                    }
                }
            }
            
            if (old <= 5 && frame > 5)
            {
                origVec = new Vector2(3300, 800);
                origZoom = -9;
                for (var i = 0; i < 4; i++)
                {
                    if (Game1.character[i].exists == true)
                    {
                        // Each party member is placed at (3300, 800) plus a random offset scaled
                        // by 100, so the camera's new return point lands on them.
                        Game1.character[i].loc = new Vector3(3300, 800, 0) + Rand.GetRandomVec3(-1, 1, -1, 1, 0, 0) * 100;
                    }
                }
            }

            if (old < 8.2f && frame >= 8.2f)
            {
                Game1.map.transMgr.DoBlackTrans("moat1");
            }
            
            if (frame > 15)
            {
                Kill();
            }
            
            base.Update();
        }
        
        internal override bool GetHideHUD()
        {
            return true;
        }
    }
}
