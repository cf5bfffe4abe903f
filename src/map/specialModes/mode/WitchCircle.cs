/*
 * Spawns eight hovering enemies in slots 4 to 11 and keeps them circling a fixed point. When fewer
 * than six remain, the survivors drop their weapons and fly off, and the mode ends once none is
 * still in the hover animation.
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
    public class WitchCircle : SpecialMode
    {
        public override void Init()
        {
            frame = 0;
            for (int i = 4; i < 12; i++)
            {
                Game1.character[i].Init(GetGoalLoc(i), -1, "babe", Character.Team.BadGuys);
                Game1.character[i].charUpdate.hover = 300;
                Game1.character[i].SetWeapon(Game1.weapons.GetWeapon("broom"), -1, -1, -1);
                Game1.character[i].state = 1;
                Game1.character[i].loc.Z = 800;
                Game1.character[i].cAnim.SetAnimation("hover");
            }

        }
        override internal bool LootDropOk() { return true; }
        public override void Update()
        {
            frame += Game1.frameTime;
            if (frame > (float)Math.PI * 2)
            {
                frame -= (float)Math.PI * 2;
            }


            int count = 0;
            bool isDone = true;
            // Each hovering enemy is pulled toward its moving goal at five times its distance per
            // unit of time, and its hover value is set again on each update.
            for (int i = 4; i < 12; i++)
            {
                if (Game1.character[i].exists)
                {
                    count ++;
                    if (Game1.character[i].cAnim.animName == "hover")
                    {
                        isDone = false;
                        Vector3 targ = GetGoalLoc(i);
                        Game1.character[i].traj = targ - Game1.character[i].loc;
                        Game1.character[i].traj *= 5;
                        Game1.character[i].charUpdate.hover = 300;
                    }
                }
            }
            // count includes every existing enemy in slots 4 to 11, so the release happens once
            // three of the eight are gone.
            if (count < 6)
            {
                for (int i = 4; i < 12; i++)
                {
                    if (Game1.character[i].exists)
                    {
                        if (Game1.character[i].cAnim.animName == "hover")
                        {
                            Game1.character[i].weapon = -1;
                            Game1.character[i].cAnim.SetAnimation("fly");
                            Game1.character[i].charUpdate.hover = -1;
                        }
                    }
                }
            }

            // isDone is computed before the release loop, so the mode ends on the update after the
            // survivors switch to fly.
            if (isDone)
            {
                Kill();
            }
            base.Update();
        }
        Vector3 GetGoalLoc(int i)
        {
            // Slots 4 to 11 give eight angles 45 degrees apart, turned by frame. For example, slot
            // 4 at frame 0 gets angle π and goal (1400, 800, 250). The ellipse radius is 600
            // across and 300 deep.
            float angle = i * (float)Math.PI * 0.25f + frame;
            return new Vector3(2000, 800, 250) + new Vector3((float)Math.Cos((double)angle) * 600, (float)Math.Sin((double)angle) * 300, 0);
        }

    }
}
