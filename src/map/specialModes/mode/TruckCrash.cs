/*
 * Stages a crash scene. Init clears the game, loads a fixed map, drops each present player from a
 * set height and spawns a falling enemy in slot 4. Update then runs a four-unit timer that spawns
 * fireballs and ends the mode. During the first half unit, DrawFore adds a burst effect and a
 * white additive flash that fade out together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using MapEdit.map;
using MapEdit;
using CharlieWin.character;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode
{
    public class TruckCrash : SpecialMode
    {
        override internal bool GetBlockAI() { return true;}

        public override void Init()
        {
            frame = 0;
            // Clearing and loading come before the characters are placed, so the positions below
            // apply to the newly read map.
            Game1.Clear();
            Game1.map.Read("map/data/cartland.zax");
            Game1.player.LeftMapInit();
            Game1.map.transMgr.Clear();

            for (int i = 0; i < 4; i++)
            {
                if (Game1.character[i].exists)
                {
                    switch (i)
                    {
                        // Each player starts at a different height, from 2000 to 3500.
                        case 0: Game1.character[i].loc = new Vector3(545, 800, 2000); break;
                        case 1: Game1.character[i].loc = new Vector3(960, 970, 2500); break;
                        case 2: Game1.character[i].loc = new Vector3(1270, 850, 3000); break;
                        case 3: Game1.character[i].loc = new Vector3(1500, 960, 3500); break;
                    }
                    Game1.character[i].cAnim.SetAnimation("jfall");
                    Game1.character[i].state = 1;
                    Game1.character[i].traj = new Vector3(100, 0, 0);
                }
            }
            Game1.character[4].Init(new Vector3(1000, 800, 5000), -1, "truckerp", Character.Team.BadGuys);
            // Health is set between 1 and 1.5 times the maximum.
            Game1.character[4].hp = Game1.character[4].GetMaxHP() * Rand.GetRandomFloat(1, 1.5f);
            Game1.character[4].flags = "truckasite";
            Game1.character[4].state = 1;
            Game1.character[4].traj = new Vector3(300, 0, 1500);
            Game1.character[4].cAnim.SetAnimation("jfall");



            base.Init();
        }
        public override bool CanShowInv(int ID) { return false; }
        public override bool IsAnimatedInvUse() { return false; }
        override internal bool GetBucketBlock() { return true; }
        override internal void DrawBack()
        {
            Game1.map.mapBack.Draw(2, 1);

        }
        public override void Update()
        {
            float oldFrame = frame;
            frame += Game1.frameTime;

            // Fires each time frame * 10 crosses a whole number, which gives one fireball per
            // tenth of a unit of frame.
            if (((int)(oldFrame * 10) != (int)(frame * 10)))
            {
                Game1.pMan.AddParticle(ParticleCatalog.FIREBALL, Rand.GetRandomVec3(0, 2000, 1000, 2000, 2000, 3000), Rand.GetRandomVec3(0, 500, 0, 0, -2000, 0), 1, 0, 0, 0);

            }


            if (frame > 4)
            {
                Kill();
            }
            base.Update();
        }
        /// <summary>
        /// Returns 3 for every character for the whole mode.
        /// </summary>
        public override int GetCharMove(int ID) { return 3; }
        override internal void DrawFore()
        {
            if (frame < 0.5f)
            {
                // Burst strength falls from 1 at frame 0 to 0 at frame 0.5.
                CharlieWin.draw.FXDraw.SetBurst(Rand.GetRandomVec2(0.49f, 0.51f, 0.49f, 0.51f), (0.5f - frame) * 2);
                SpriteTools.BeginAdditive();


                // cl runs from 2 at frame 0 to 0 at frame 0.5. Color clamps it to 1, so the flash
                // stays full white until frame 0.25 and then fades.
                float cl = (0.5f - frame) * 4;

                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(cl, cl, cl, 1f));
                SpriteTools.End();
            }
        }

        override internal bool GetHideHUD() { return true; }
    }
}
