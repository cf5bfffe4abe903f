/*
 * Runs a timed fire barrage over the visible area. Volcano lives nine seconds. While frame is
 * between 7 and 9 it bursts, brightens and shakes the screen on each update. Every third of a
 * second between frames 9 and 6, it plays two sounds and tries to place one VolcanoDrop on open
 * ground. Each drop shows a red pulsing marker for three seconds and spews fire upward during its
 * last second.
 */
using Microsoft.Xna.Framework;
using CharlieWin.draw;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using Microsoft.Xna.Framework.Input;

namespace CharlieWin.particles.particles.evilproj
{
    public class Volcano:BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 9;
            p.loc = loc;
            p.owner = owner;
            p.traj = new Vector3();
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float lastFrame = p.frame;
            // frame starts at exactly 9, and this test uses the value from before the decrement.
            // The effects therefore start on the second update.
            if (p.frame < 9 && p.frame > 7)
            {
                FXDraw.SetBurst(Rand.GetRandomVec2(0.4f, 0.6f, 0.4f, 0.6f), 0.2f);
                Game1.camMgr.fxBrite[1].Set();
                QuakeManager.SetQuake(0.5f);
            }
            p.frame-=Game1.frameTime;
            if (p.frame <= 9 && p.frame > 6)
            {
                // The sounds play on every 1/3 s tick, even if the search below finds no free
                // spot.
                if((int)(p.frame*3)!=(int)(lastFrame*3)){
                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "bass");
                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "fire");
                    Vector2 tLoc1 = ScrollManager.GetRealLoc(new Vector2(), 1);
                    Vector2 tLoc2 = ScrollManager.GetRealLoc(ScrollManager.screenSize, 1);
                    tLoc1.X -= 400;
                    tLoc2.X += 400;
                    // Uses the same search as the nuke: the visible area widened by 400 on each
                    // side, left edge at least 300, with at most ten tries.
                    if (tLoc1.X < 300) tLoc1.X = 300;
                    for (int a = 0; a < 10;a++ )
                    {
                        Vector3 testLoc = Rand.GetRandomVec3(tLoc1.X, tLoc2.X, tLoc1.Y, tLoc2.Y, 0, 0);
                        if (!Game1.Map().TestCol(testLoc))
                        {
                            testLoc.Z = Game1.Map().GetGround(testLoc);
                            Game1.pMan.AddParticle(ParticleCatalog.VOLCANO_DROP, testLoc, new Vector3(), 0, 0, 0, p.owner);
                            break;
                        }
                    }
                }
            }

            if(p.frame<=0){
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            base.Draw(p, brite);
        }
    }
    public class VolcanoDrop : BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.frame = 3;
            p.loc = loc;
            p.traj = new Vector3();
            p.owner = owner;


            // The drop is stored 800 up the Y axis. The fire and the marker add 800 back, so they
            // appear at the spawn point.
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

            // Plays the flame sound once, as frame crosses 1.
            if (lastFrame >= 1 && p.frame < 1)
            {
                CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "flame");
            }

            // In the last second, emits one fire particle per 1/30 s boundary. Each starts 30
            // above the ground with an upward Z speed of 500 to 1500.
            if (p.frame < 1 && (int)(p.frame * 30) != (int)(lastFrame * 30))
            {
                Game1.pMan.AddParticle(ParticleCatalog.BAALFIRE, p.loc + new Vector3(0, 800, 30), Rand.GetRandomVec3(-50, 50, -50, 50, 500, 1500), Rand.GetRandomFloat(1, 2), 0, 0, p.owner);
                
            }

            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float alpha = 1;
            if (p.frame > (5 - 0.5f))
            {
                alpha = (5-p.frame) * 2;
            }
            // Fades out over the last half second.
            if (p.frame < 0.5f)
            {
                alpha = p.frame * 2;
            }

            // Draws the same two offset, shrinking rings as the nuke drop, tinted red by the
            // channel values 1, 0.1 and 0.
            for (int a=0;a<2;a++)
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

                Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc + new Vector3(0, 800, 0), 0), 145, new Vector2(1,1)*ScrollManager.cannedDepth[0]*(1+cFrame)*1.25f, 0, 1*cFade, 0.1f*cFade, 0*cFade);
            }

            base.Draw(p, brite);
        }
    }
}
