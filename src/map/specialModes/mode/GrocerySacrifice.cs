/*
 * Plays a scripted cutscene with three actors, a totem, an idol and a clerk, driven by one shared
 * clock, `frame`, and then starts special mode 36. Init saves the camera's scroll and zoom, places
 * the actors in character slots 8, 9 and 10 with their AI set to 0, and sets the first camera
 * target. Each tick, Update advances the clock, fires one-shot animation cues, opens short
 * slow-time windows, retargets the camera on the clerk and hands the idol and totem their AI back
 * after 15. UpdateScroll and SetGradients read the same clock to ease the camera in and back out,
 * shake it and tint the screen.
 */
using System;

namespace CharlieWin.map.specialModes.mode
{
    public class GrocerySacrifice : SpecialMode
    {
        /// <summary>
        /// Character slots the cutscene takes over; Init overwrites whatever was in slots 8, 9 and
        /// 10.
        /// </summary>
        private const int IDOL = 8;
        private const int TOTEM_IDX = 9;
        private const int SACRIFICE_IDX = 10;
        public override void Init()
        {
            mode = 0;
            frame = 0;
            // The starting view is kept so UpdateScroll can ease back to it from frame 10 and snap
            // to it after 20.
            origVec = MapEdit.ScrollManager.scroll;
            origZoom = MapEdit.ScrollManager.zoom;
            
            // Provisional target: while the clock is below 10, Update replaces X and Y with the
            // clerk's position every tick, and it rewrites the zoom between 5 and 10.
            destVec = new Microsoft.Xna.Framework.Vector2(7000, 800);
            destZoom = -14;

            Game1.character[TOTEM_IDX].Init(new Microsoft.Xna.Framework.Vector3(4540, 214, 0), -1, "totem", character.Character.Team.BadGuys);
            Game1.character[TOTEM_IDX].face = 0;
            // An aiDef of 0 holds the figures still until Update gives them their monster-defined
            // AI after frame 15.
            Game1.character[TOTEM_IDX].charAI.aiDef = 0;
            Game1.character[TOTEM_IDX].flags = "totem";
            Game1.character[IDOL].Init(new Microsoft.Xna.Framework.Vector3(3886, 86, 0), -1, "idol", character.Character.Team.BadGuys);
            Game1.character[IDOL].face = 1;
            Game1.character[IDOL].charAI.aiDef = 0;
            Game1.character[IDOL].flags = "idol";

            Game1.character[SACRIFICE_IDX].Init(new Microsoft.Xna.Framework.Vector3(4178, 203, 0), -1, "runningclerk", character.Character.Team.BadGuys);
            Game1.character[SACRIFICE_IDX].face = 0;
            Game1.character[SACRIFICE_IDX].charAI.aiDef = 0;
            Game1.character[SACRIFICE_IDX].cAnim.SetAnimation("sacrificed");


            base.Init();
        }

        internal override bool GetNoBarriers()
        {
            // Barriers stay lifted while the clock is below 15, the same point where GetCharMove
            // changes value and AI is handed back.
            return frame < 15;
        }
        internal override bool GetHideHUD()
        {
            return true;
        }
        /// <summary>
        /// Returns 3 for every ID until the clock passes 15, then 0.
        /// </summary>
        public override int GetCharMove(int ID)
        {
            if (frame > 15) return 0;
            return 3;
        }
        internal override bool GetCinemaBars()
        {
            return true;
        }
        internal override bool GetNoToasts()
        {
            return true;
        }
        internal override bool GetBlockAI()
        {
            return true;
        }
        public override void Update()
        {
            float prvFrame = frame;
            // The clock runs at normal rate until 10, then three times as fast (frameTime plus 2 ×
            // frameTime), so the 10–20 outro takes about a third as long.
            frame += Game1.frameTime;
            if (frame > 10)
            {
                frame += Game1.frameTime * 2f;
            }
            // Facing is set again every tick so animations cannot turn the actors.
            Game1.character[TOTEM_IDX].face = 0;
            Game1.character[IDOL].face = 1;
            Game1.character[SACRIFICE_IDX].face = 0;
            // Each cue compares the previous and current clock, so it fires once as the threshold
            // is crossed, even when a long tick jumps past the exact value.
            if (frame > 6 && prvFrame <= 6)
            {
                Game1.character[TOTEM_IDX].cAnim.SetAnimation("sacrifice");
            }
            if (frame > 6.35f && prvFrame <= 6.35f)
            {
                Game1.character[SACRIFICE_IDX].cAnim.SetAnimation("sacstabbed");
            }
            if (frame > 7.2f && prvFrame <= 7.2f)
            {
                Game1.character[SACRIFICE_IDX].cAnim.SetAnimation("sacgutted");
                Game1.character[SACRIFICE_IDX].charVox.Scream();
            }
            if (frame > 10 && prvFrame <= 10)
            {
                Game1.character[SACRIFICE_IDX].cAnim.SetAnimation("sacdie");
            }
            // slowTime is cleared every tick and set to 1 only in these two short windows, one
            // just after the stab cue and one just before the gut cue.
            Game1.slowTime = 0;
            if (frame > 6.4f && frame < 6.5f)
            {
                Game1.slowTime = 1;
            }
            if (frame > 6.7f && frame < 7)
            {
                Game1.slowTime = 1;
            }
            // The zoom target rises one unit per clock unit from −14 at frame 5, so at 9.9 it is
            // −9.1; it stops changing at 10, and the outro eases back from about that value.
            if (frame > 5 && frame < 10)
            {
                destZoom = -14 + (frame - 5);
                destVec.Y += (frame - 5) * 200;
            }
            // The camera target follows the clerk: ground X, and Y minus height minus 300. It
            // freezes at 10, so the return ease has a fixed starting point.
            if (frame < 10)
            {
                destVec.X = Game1.character[SACRIFICE_IDX].loc.X;
                destVec.Y = Game1.character[SACRIFICE_IDX].loc.Y - Game1.character[SACRIFICE_IDX].loc.Z - 300;
            }
            // The clerk is pinned to its spawn point at ground height every tick, so its
            // animations cannot move it and the camera target stays steady.
            Game1.character[SACRIFICE_IDX].loc = new Microsoft.Xna.Framework.Vector3(4178, 203, 0);
            Game1.character[SACRIFICE_IDX].face = 0;
            Game1.character[SACRIFICE_IDX].charAI.aiDef = 0;
            Game1.character[SACRIFICE_IDX].loc.Z = Game1.Map().GetGround(Game1.character[SACRIFICE_IDX].loc);
            if (frame > 15)
            {
                // After 15, each figure gets back the AI of its monster definition; the check
                // skips the assignment when it is already set.
                if (Game1.character[IDOL].charAI.aiDef != Game1.monsterMgr.GetMonsterDef(Game1.character[IDOL].monsterDef).ai)
                {
                    Game1.character[IDOL].charAI.aiDef = Game1.monsterMgr.GetMonsterDef(Game1.character[IDOL].monsterDef).ai;
                }
                if (Game1.character[TOTEM_IDX].charAI.aiDef != Game1.monsterMgr.GetMonsterDef(Game1.character[TOTEM_IDX].monsterDef).ai)
                {
                    Game1.character[TOTEM_IDX].charAI.aiDef = Game1.monsterMgr.GetMonsterDef(Game1.character[TOTEM_IDX].monsterDef).ai;
                }
            }
            // At 20 the clerk is removed, foreground characters are cleared and special mode 36
            // starts, while the idol and totem stay with their AI restored.
            if (frame > 20)
            {
                Game1.character[SACRIFICE_IDX].exists = false;
                Game1.foreCharMgr.Clear();
                Game1.map.specialModeMgr.Init(36);
            }
            base.Update();
        }
        internal override bool GetGrindDraw()
        {
            return true;
        }
        internal override void SetGradients(MapEdit.map.MapFX mapFx)
        {
            // adj is a decaying flash for each hit: it starts near 0.15 just after 6.35 and near
            // 0.3 just after 7.2, falls to 0 at the end of its window and is scaled by 5. At frame
            // 7.3, adj = 0.2 × 5 = 1.0, so burnR drops 2, burnG and burnB drop 3, brightness rises
            // 1 and saturation falls 1.
            float adj = 0;
            if (frame > 6.35f && frame < 6.5f)
            {
                adj = 6.5f - frame;
            }
            if (frame > 7.2f && frame < 7.5f)
            {
                adj = 7.5f - frame;
            }
            adj *= 5;
            mapFx.burnR -= adj * 2;
            mapFx.burnG -= adj * 3;
            mapFx.burnB -= adj * 3;
            mapFx.brite += adj;
            mapFx.sat -= adj;

            // adj2 is the overall envelope: it ramps from 0 to 1 over frames 0–5, holds until 10,
            // then falls to 0 at 20. At 15 it is 0.5, giving a burst of 0.0625.
            float adj2 = 1;
            if (frame < 5)
            {
                adj2 = frame / 5;
            }
            if (frame > 10)
            {
                adj2 = (20 - frame) / 10;
            }
            mapFx.burnR -= adj2;
            mapFx.burnG -= adj2 * 2;
            mapFx.burnB -= adj2 * 2;
            draw.FXDraw.SetBurst(new Microsoft.Xna.Framework.Vector2(0.5f, 0.5f), 0.125f * adj2);
            base.SetGradients(mapFx);
        }
        internal override void UpdateScroll()
        {
            // Three phases: ease from the saved view toward the target over 0–5 with GetCosProg of
            // a progress running 0 to 1, hold the target from 5 to 10, then ease back with the
            // progress running 1 to 0 over 10–20.
            if (frame < 5)
            {
                MapEdit.ScrollManager.scroll.X = origVec.X + (((destVec.X - origVec.X) * (Trig.GetCosProg(frame / 5))));
                MapEdit.ScrollManager.scroll.Y = origVec.Y + (((destVec.Y - origVec.Y) * (Trig.GetCosProg(frame / 5))));
                MapEdit.ScrollManager.zoom = origZoom + (((destZoom - origZoom) * (Trig.GetCosProg(frame / 5))));
            }
            else if (frame < 10)
            {
                MapEdit.ScrollManager.scroll.X = destVec.X;
                MapEdit.ScrollManager.scroll.Y = destVec.Y;
                MapEdit.ScrollManager.zoom = destZoom;
            }
            else if (frame < 20)
            {
                MapEdit.ScrollManager.scroll.X = origVec.X + (((destVec.X - origVec.X) * (Trig.GetCosProg((20 - frame) / 10))));
                MapEdit.ScrollManager.scroll.Y = origVec.Y + (((destVec.Y - origVec.Y) * (Trig.GetCosProg((20 - frame) / 10))));
                MapEdit.ScrollManager.zoom = origZoom + (((destZoom - origZoom) * (Trig.GetCosProg((20 - frame) / 10))));
                // An extra zoom dip peaks at frame 15, where sin(π/2) × 5 subtracts 5, and is zero
                // at 10 and 20, so it joins the neighbouring phases smoothly.
                MapEdit.ScrollManager.zoom -= (float)Math.Sin(((frame - 10) / 10f) * Math.PI) * 5;
            }
            else
            {
                MapEdit.ScrollManager.scroll.X = origVec.X;
                MapEdit.ScrollManager.scroll.Y = origVec.Y;
                MapEdit.ScrollManager.zoom = origZoom;
            }
            // The camera shakes by up to 10 units per axis at the stab beat and up to 20 at the
            // gut beat.
            if (frame > 6.4f && frame < 6.5f)
            {
                MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1, 1, -1, 1) * 10;
            }
            if (frame > 6.7f && frame < 6.9f)
            {
                MapEdit.ScrollManager.scroll += Rand.GetRandomVec2(-1, 1, -1, 1) * 20;
            }
            base.UpdateScroll();
        }
    }
}
