/*
 * Runs a timed barrage that drops heavy smashables across the visible area. TepesNuke lives ten
 * seconds. While frame is between 7 and 9 it fires a screen burst and a quake on every update.
 * Between frames 9 and 6 it places up to one TepesNukeDrop on open ground every third of a second.
 * Each drop shows a pulsing marker, spawns a falling smashable one second in, and removes itself
 * after three seconds.
 */
using Microsoft.Xna.Framework;
using CharlieWin.draw;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using Microsoft.Xna.Framework.Input;

namespace CharlieWin.particles.particles.evilproj
{
    public class TepesNuke:BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 10;
            p.loc = loc;
            p.owner = owner;
            p.traj = new Vector3();

            // Switches the special mode to 53 when GetTrial reports true. The mode check keeps it
            // from re-initialising.
            if (xdktools.GuideStuff.GetTrial() && Game1.map.specialModeMgr.mode != 53)
            {
                Game1.map.specialModeMgr.Init(53);
            }
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float lastFrame = p.frame;
            // This test runs before the decrement, so it checks the previous frame value.
            if (p.frame < 9 && p.frame > 7)
            {
                FXDraw.SetBurst(Rand.GetRandomVec2(0.4f, 0.6f, 0.4f, 0.6f), 0.1f);
                QuakeManager.SetQuake(0.5f);
            }
            p.frame -= Game1.frameTime;
            if (p.frame <= 9 && p.frame > 6)
            {
                // frame*3 changes its integer part every 1/3 s. From 27 down to 18, that gives
                // about nine drop attempts.
                if ((int)(p.frame * 3) != (int)(lastFrame * 3))
                {
                    // The target area is the visible world rectangle widened by 400 on each side,
                    // with its left edge kept at 300 or more.
                    Vector2 tLoc1 = ScrollManager.GetRealLoc(new Vector2(), 1);
                    Vector2 tLoc2 = ScrollManager.GetRealLoc(ScrollManager.screenSize, 1);
                    tLoc1.X -= 400;
                    tLoc2.X += 400;
                    if (tLoc1.X < 300) tLoc1.X = 300;
                    
                    // Makes up to ten random tries. The first point free of collision gets a drop
                    // at ground height, so a tick may place nothing.
                    for (int a = 0; a < 10; a++)
                    {
                        Vector3 testLoc = Rand.GetRandomVec3(tLoc1.X, tLoc2.X, tLoc1.Y, tLoc2.Y, 0, 0);
                        if (!Game1.Map().TestCol(testLoc))
                        {
                            testLoc.Z = Game1.Map().GetGround(testLoc);
                            Game1.pMan.AddParticle(ParticleCatalog.TEPES_NUKE_DROP, testLoc, new Vector3(), 0, 0, 0, p.owner);
                            break;
                        }
                    }
                }
            }

            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            base.Draw(p, brite);
        }
    }
    public class TepesNukeDrop : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 3;
            p.loc = loc;
            p.traj = new Vector3();
            p.owner = owner;

            
            // The drop is stored 800 up the Y axis. The smashable, the bits and the marker all add
            // 800 back, so they appear at the spawn point.
            p.loc.Y -= 800;
            p.draw = 1;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override bool NetCheck(int type, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            return SyncedNetCheck(type, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            float lastFrame = p.frame;
            p.frame -= Game1.frameTime;



            if (lastFrame > 2 && p.frame <= 2)
            {
                // If more than ten smashables of def 5 or 53 exist, each one that is not thrown
                // has a 25% chance of being destroyed before the new one arrives.
                int bigCount=0;
                for(int a=0;a<Game1.sMan.smashable.Length;a++){
                    if(Game1.sMan.smashable[a].exists){
                        if(Game1.sMan.smashable[a].def == 5 || Game1.sMan.smashable[a].def == 53)
                        {
                            bigCount++;
                        }
                    }
                }
                if(bigCount>10){
                    for(int a=0;a<Game1.sMan.smashable.Length;a++){
                    if(Game1.sMan.smashable[a].exists && Game1.sMan.smashable[a].thrown==-1){
                        if(Game1.sMan.smashable[a].def == 5 || Game1.sMan.smashable[a].def == 53)
                        {
                            if(Rand.CoinToss(0.25f)){
                                Game1.sMan.smashable[a].Destroy(-1, false);
                            }
                        }
                    }
                }
                }


                // Chooses def 53 90% of the time and def 5 10% of the time.
                int which = 53;
                if (Rand.CoinToss(0.1f))
                {
                    which = 5;
                }
                int s = Game1.sMan.AddSmashable(p.loc+new Vector3(0,800,0), which, -1);
                for (int a = 0; a < 6; a++)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.SMASH_BIT, p.loc + new Vector3(0, 800, 1800), Rand.GetRandomVec3(-300, 300, -300, 300, -1000, 0), 0, Rand.GetRandomFloat(0,6.28f), Rand.GetRandomInt(280,284), -1);
                }
                // AddSmashable may return -1. Only a real index is lifted 1800 up and given a
                // downward speed of 0 to 1000, so it falls alongside the debris bits spawned at
                // that height.
                if (s > -1)
                {
                    Game1.sMan.smashable[s].thrown = 100;
                    Game1.sMan.smashable[s].loc.Z += 1800;
                    Game1.sMan.smashable[s].traj = new Vector3();
                    Game1.sMan.smashable[s].traj.Z = Rand.GetRandomFloat(-1000, 0);
                }
            }

            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float alpha = 1;
            if (p.frame > (5-0.5f))
            {
                alpha = (5-p.frame) * 2;
            }
            // Fades out over the last half second. For example, frame 0.25 gives alpha 0.5.
            if (p.frame < 0.5f)
            {
                alpha = p.frame * 2;
            }

            // Draws two rings half a cycle apart. Each ring uses the fractional part of frame,
            // scales from 1.25 to 2.5 with it, and fades near the cycle ends. At frame 2.3, ring 0
            // gets 0.3, full fade and scale 1.625; ring 1 gets 0.8, fade 0.8 and scale 2.25.
            for (int a = 0; a < 2; a++)
            {
                float cFrame = p.frame;
                cFrame += a*0.5f;
                while (cFrame > 1)
                {
                    cFrame -= 1;
                }
                float cFade = 1;
                if (cFrame < 0.25f)
                {
                    cFade = cFrame * 4;
                }
                if (cFrame > 0.75f)
                {
                    cFade = (1-cFrame) * 4;
                }
                cFade *= alpha;

                Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc +new Vector3(0,800,0), 0), 145, new Vector2(1,1)*ScrollManager.cannedDepth[0]*(1+cFrame)*1.25f, 0, 1*cFade, 1*cFade, 1*cFade);
            }

            base.Draw(p, brite);
        }
    }
}
