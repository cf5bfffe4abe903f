/*
 * One-second critical-hit marker: a red glow under a crit sprite that pops in with an overshoot
 * and shakes briefly. Nothing is drawn in video record mode or while the debug camera hides the
 * HUD.
 */
using System;
using MapEdit;
using Microsoft.Xna.Framework;
    
namespace CharlieWin.particles.particles
{
    public class Crit : BaseParticle
    {
        public override void Init(Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = new Microsoft.Xna.Framework.Vector3( 0, 0, 100);//Prevent some invalid particles on creation (0 deprecated value)

            p.flags = flags;
           
            p.frame = 1.0f;

            p.rotation = Rand.GetRandomFloat(-0.5f, 0.5f);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Draw(Particle p, float brite)
        {
			if (!debug.DebugMgr.vidRecordMode && !debug.DebugCam.hideHud)
			{
				float thing2=1;

				// thing2 ramps from 0 to 1 over the first 0.2 s, while frame goes from 1 to 0.8.
				if (p.frame>0.8f) thing2=(1-p.frame)*5f;

				float thing=thing2;
				// The sine bump makes the scale overshoot and settle. For example, thing2 0.5
				// becomes 0.5 + 0.7 = 1.2, while 0 and 1 stay unchanged.
				thing+=	(float)Math.Sin(thing*MathHelper.Pi)*0.7f;

				float fadeUp=(1-p.frame)*5;
				if (fadeUp>1) fadeUp=1f;

				float matte=p.frame;
				if (matte<0.5f) matte=0.5f;

				DrawFromTexture(p.loc, (int)ParticleSprites.SparkGlow, new Microsoft.Xna.Framework.Vector2(1,1)*fadeUp*1.5f, 0, matte, 0, 0, p.frame*10);

				Microsoft.Xna.Framework.Vector3 drawLoc=p.loc;
				// For the first 0.2 s the sprite jitters in X and Z. The range is up to
				// (1-frame)*40, at most 8 units.
				if (p.frame>0.8f) drawLoc+=Rand.GetRandomVec3(-1f, 1f, 0,0, -1.0f,1.0f)*(1-p.frame)*40;
				// The colour and alpha of frame*20 stay saturated until frame falls to about 0.05.
				DrawFromTexture(drawLoc, (int)ParticleSprites.crit, new Microsoft.Xna.Framework.Vector2(thing, thing), p.rotation, p.frame*20,p.frame*20,p.frame*20,  p.frame*20);
			}
        }


    }
}
