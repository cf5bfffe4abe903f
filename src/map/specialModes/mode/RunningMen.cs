/*
 * Spawns running characters for 2 frame units, then removes itself. Each time frame*3 crosses an
 * integer, there is a 40% chance of a background runner and, independently, a 20% chance of a
 * foreground one. That gives about six rolls of each over the mode's life.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using CharlieWin.character;
using CharlieWin.draw;
using CharlieWin.map.bucket;
using CharlieWin.menu;
using CharlieWin.sfx;
using MapEdit;
using MapEdit.map;

namespace CharlieWin.map.specialModes.mode
{
    public class RunningMen : SpecialMode
    {
        public override void Init()
        {
            frame = 0;
            mode = 0;

        }


        public override void Update()
        {

            float oldFrame = frame;
            frame += Game1.frameTime;

            if ((int)(oldFrame * 3) != (int)(frame * 3))
            {
                if (Rand.CoinToss(0.4f))
                    Bucket.MakeRunningMan();

                if (Rand.CoinToss(0.2f))
                    Game1.foreCharMgr.MakeRunningMan();
            }

            if (frame > 2)
            {
                Kill();
            }

            base.Update();
        }
    }
}
