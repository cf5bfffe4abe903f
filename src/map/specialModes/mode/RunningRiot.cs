/*
 * Spawns running characters in recurring bursts and never ends itself. While frame is above 18,
 * each third-of-a-unit crossing has a 40% chance of a background runner and a 20% chance of a
 * foreground one. When frame passes 20, it is set back by 10 to 20, so a quiet gap follows.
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
    public class RunningRiot : SpecialMode
    {
        public override void Init()
        {
            // Starting at 18 makes the first burst begin right away.
            frame = 18;
            mode = 0;

        }


        public override void Update()
        {

            float oldFrame = frame;
            frame += Game1.frameTime;

            if (frame > 18)
            {
                if ((int)(oldFrame * 3) != (int)(frame * 3))
                {
                    if (Rand.CoinToss(0.4f))
                        Bucket.MakeRunningMan();

                    if (Rand.CoinToss(0.2f))
                        Game1.foreCharMgr.MakeRunningMan();
                }


                if (frame > 20)
                {
                    // For example, 20.01 minus 15 gives 5.01, which leaves about 13 quiet units
                    // before frame reaches 18 again.
                    frame -= Rand.GetRandomFloat(10, 20);
                }
            }

            base.Update();
        }
    }
}
