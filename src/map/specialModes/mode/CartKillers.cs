/*
 * Sends a wave of eight ethereal cart riders in slots 4 to 11 leftward through three lanes. Riders
 * loop back to the right edge for the first ten seconds and are then removed, and the mode ends
 * with Kill once none remain. Update also advances the map's left bound while it is off screen,
 * and plays Sound.PlaySpre(8) every frame.
 */
using Microsoft.Xna.Framework;
using CharlieWin;
using CharlieWin.sfx;

namespace CharlieWin.map.specialModes.mode
{
    public class CartKillers : SpecialMode
    {
        private const int MIN = 4;
        private const int MAX = 12;
        
        public override void Init()
        {
            // The lane comes from i % 3: remainder 0 gives lane 6, 1 gives lane 5, and 2 gives
            // lane 8. So slot 4 rides lane 5 at a y between 650 and 758. Starts are staggered 300
            // apart, from xLim + 1400 for slot 4 to xLim + 3500 for slot 11.
            for (int i = MIN; i < MAX; i++)
            {
                int lane = 8; 
                if (i % 3 == 0)
                {
                    lane = 6;
                }
                if (i % 3 == 1)
                {
                    lane = 5;
                }

                Game1.character[i].Init(new Vector3(Game1.map.xLim + 200 + (i * 300), (lane * 128) + Rand.GetRandomFloat(10, 118), 0), -1, "beastie", CharlieWin.character.Character.Team.BadGuys);
                Game1.character[i].cAnim.SetAnimation("cart");
                Game1.character[i].face = 0; // face
                Game1.character[i].ethereal = true;
                Game1.character[i].SetWeapon(Game1.weapons.GetWeapon("cart"), 0, 0, -1);
            }

            mode = 2;
            frame = 0f;
        }

        public override void Update()
        {
            if (Game1.map.xMin < Game1.map.xLim - 2600f)
            {
                if (MapEdit.ScrollManager.GetScreenLoc(new Vector2(Game1.map.xMin, 0), 1).X < -20)
                {
                    Game1.map.xMin += Game1.frameTime * 100;
                }
            }

            // kill stays true only if no rider exists this frame, so the mode ends on the first
            // frame after the last cart is removed.
            bool kill = true;
            frame += Game1.frameTime;

            Sound.PlaySpre(8);

            for (int i = MIN; i < MAX; i++)
            {
                if (Game1.character[i].exists)
                {
                    kill = false;
                    Game1.character[i].cAnim.SetAnimation("cart");
                    Game1.character[i].face = 0; // face
                    Game1.character[i].ethereal = true;
                    Game1.character[i].loc.X -= Game1.frameTime * 800;
                    // Below x 100 a cart wraps to xLim + 200 during the first ten seconds, without
                    // its original stagger. After that it is removed.
                    if (Game1.character[i].loc.X < 100)
                    {
                        if (frame < 10f)
                        {
                            Game1.character[i].loc.X = Game1.map.xLim + 200;
                        }
                        else
                        {
                            Game1.character[i].exists = false;
                        }
                    }
                }
            }

            if (kill)
            {
                Kill();
            }

            base.Update();
        }
    }
}
