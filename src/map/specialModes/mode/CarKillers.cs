/*
 * Stages a drive-by: slot 4 becomes a boss car that crosses on a three-second countdown while
 * crowds spawn, then it crashes and the mode ends. Update also pushes the map's left bound forward
 * while that bound is off screen.
 */
using Microsoft.Xna.Framework;
using CharlieWin;
using CharlieWin.sfx;

namespace CharlieWin.map.specialModes.mode
{
    public class CarKillers : SpecialMode
    {
        private const int MIN = 4;
        private const int MAX = 12;

        public override void Init()
        {
            // Slot 4 is hard-wired. frame starts at 3 and Update counts it down to 0, so the event
            // lasts three seconds.
            int i = 4;
            Game1.character[i].Init(new Vector3(4000f, 600f, 0), -1, "duder", CharlieWin.character.Character.Team.BadGuys);
            Game1.character[i].cAnim.SetAnimation("car");
            Game1.character[i].face = 0; // face
            Game1.character[i].ethereal = true;
            Game1.character[i].boss = true;

            mode = 2;
            frame = 3f;

            Sound.PlaySnd(Sound.Category.FX, "cardrive");
        }

        public override void Update()
        {
            // The left limit creeps right at 100 units per second, but only while its screen
            // position is more than 20 pixels past the left edge, and it stops once it is within
            // 2600 of xLim.
            if (Game1.map.xMin < Game1.map.xLim - 2600f)
            {
                if (MapEdit.ScrollManager.GetScreenLoc(new Vector2(Game1.map.xMin, 0), 1).X < -20)
                {
                    Game1.map.xMin += Game1.frameTime * 100;
                }
            }


            float fOld = frame;
            frame -= Game1.frameTime;

            // Fires once each time frame crosses a half-second boundary. Each time there is a 30%
            // chance of a background spawn, split evenly between burning man and running man, plus
            // a separate 20% chance of a foreground running man.
            if ((int)(fOld * 2f) != (int)(frame * 2f))
            {
                if (Rand.CoinToss(0.3f))
                {
                    if (Rand.CoinToss(0.5f))
                    {
                        map.bucket.Bucket.MakeMonster("burningman");
                    }
                    else
                    {
                        map.bucket.Bucket.MakeRunningMan();
                    }
                }

                if (Rand.CoinToss(0.2f))
                {
                    Game1.foreCharMgr.MakeRunningMan();
                }
            }

            // do the car--
            int slot = 4;
            if (Game1.character[slot].exists)
            {
                // The car moves in a straight line with frame: at frame 3 it is at (1050, 702), at
                // 0 at (2850, 552), travelling 600 units per second in x.
                Vector3 newLoc = new Vector3(2850f, 552f, 0) + new Vector3(-600f, 50f, 0f) * frame;

                Game1.character[slot].cAnim.SetAnimation("car");
                Game1.character[slot].face = 1;
                Game1.character[slot].ethereal = true;
                Game1.character[slot].loc = newLoc;

                if (fOld > 2.5f && frame <= 2.5f)
                {
                    Game1.character[slot].charVox.Laugh();
                }
            }
            // The crash sound and crash animation play on the frame the countdown reaches zero,
            // before Kill.
            if (frame <= 0f)
            {
                Sound.PlaySnd(Sound.Category.FX, "carcrash2");
                Game1.character[slot].cAnim.SetAnimation("crash", true);
                Kill();
            }

            base.Update();
        }
    }
}
