/*
 * Starts the ending credits. Init sets the won-game flag, awards achievements based on the
 * playthrough count and changes the music. Update keeps the first four characters alive at full HP
 * and cancels any active defib. It raises character 14 until it is removed at Z 2000, and after 12
 * units of frame it starts the end game and kills itself. SetGradients drains saturation over the
 * first 10 units, then lowers gamma by one per unit after that.
 */
using CharlieWin.map.specialModes;
using CharlieWin.sfx;
using CharlieWin.xdktools.achievements;

namespace CharlieWin.map.specialModes.mode
{
    public class BadCreditsStart: SpecialMode
    {
        const int SMOCKULA=14;

        public override void Init()
        {
            frame=0;
            mode=0;
            Game1.player.SetFlags("***wongame***");
            AchievementAwarder.AwardAll(1);
            // Achievement 1 is always awarded, 18 needs a playthrough count of 1 or more, and 17
            // needs 2 or more.
            if(GameStateManager.playthrough>=1)
                AchievementAwarder.AwardAll(18);
            if(GameStateManager.playthrough>=2)
                AchievementAwarder.AwardAll(17);
            Music.SetMusic(38);
            base.Init();
        }

        public override bool CanShowInv(int ID)
        {
            return false;
        }

        public override void Update()
        {
            frame+=Game1.frameTime;
            for(int a=0; a<4; a++)
            {
                if(Game1.character[a].exists)
                {
                    if(Game1.character[a].dyingFrame>0)
                        Game1.character[a].dyingFrame=0;
                    if(Game1.character[a].hp<Game1.character[a].GetMaxHP())
                        Game1.character[a].hp=Game1.character[a].GetMaxHP();
                    if(Game1.character[a].charDefib.active)
                    {
                        Game1.character[a].charDefib.active=false;
                        Game1.character[a].cAnim.SetAnimation("idle");
                    }
                }
            }
            // Character 14 rises 1000 per unit of frame time, so starting from Z 0 it is removed
            // after about 2 units.
            if(Game1.character[SMOCKULA].exists)
            {
                if(Game1.character[SMOCKULA].loc.Z<2000)
                    Game1.character[SMOCKULA].loc.Z+=Game1.frameTime*1000;
                else
                    Game1.character[SMOCKULA].exists=false;
            }
            if(frame>12)
            {
                Game1.endGame.Init(false);
                Kill();
            }
            base.Update();
        }

        internal override bool GetHideHUD()
        {
            return true;
        }

        internal override bool GetHideCharMarkers()
        {
            return true;
        }

        internal override void SetGradients(MapEdit.map.MapFX mapFx)
        {
            // mod reaches 1 at frame 10 and stays there. At frame 11.5 this takes 1 from
            // saturation and 1.5 from gamma.
            float mod=frame/10;
            if(mod>1)
                mod=1;
            mapFx.sat-=mod;
            if(frame>10)
            {
                float gm=frame-10;
                mapFx.gamma-=gm;
            }
            base.SetGradients(mapFx);
        }
    }
}
