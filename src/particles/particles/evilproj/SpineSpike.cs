/*
 * A single spike that stays hidden briefly, shoots out, hits once and retracts. p.frame counts
 * down from a random 2 to 2.5 s. Update calls HitManager.CheckHit once as the frame crosses 2, and
 * Draw ties the spike's stretch and jitter to the same timeline.
 */
using System;
using Microsoft.Xna.Framework;
using CharlieWin.draw;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using Microsoft.Xna.Framework.Input;

namespace CharlieWin.particles.particles.evilproj
{
    public class SpineSpike:BaseParticle
    {
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            // The spike is stored 100 higher than its spawn point. Draw subtracts the 100 again.
            p.loc += new Vector3(0, 0, 100);
            p.traj = new Vector3();
            p.size = 1f*Rand.GetRandomFloat(0.5f, 3f);
            // Stores one of three sprite values in p.flags, which Draw passes to DrawFromTexture.
            switch(Rand.GetRandomInt(0,3)){
                case 0:
                    p.flags = 166;
                    break;
                case 1:
                    p.flags = 167;
                    break;
                case 2:
                    p.flags = 169;
                    break;
            }
            
            p.rotation = Rand.GetRandomFloat(-0.2f, 0.2f) + (float)Math.PI / 2;
            p.frame = Rand.GetRandomFloat(2f, 2.5f);
            p.owner = owner;
            
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }
        public override void Update(Particle p)
        {
            float lastFrame = p.frame;

            p.frame -= Game1.frameTime;

            if (lastFrame > 2 && p.frame <= 2)
            {
                HitManager.CheckHit(p);
            }

            if (p.frame < 0)
            {
                p.exists = false;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float depth = 0;
            // The parity of rotation*10 chooses a flip. For example, rotation 1.5 gives 15, which
            // is odd, so there is no flip. Rotation never changes, so the choice stays fixed.
            bool reverse = (((int)(p.rotation*10))%2==0);
            if (p.frame > 2.12f) return;

            // The X stretch grows from 0 at frame 2.12 to 1.2 at frame 2, holds at 1, then shrinks
            // to 0 over the last 0.1 s.
            if (p.frame > 2)
            {
                depth = (2.12f - p.frame) * 10;
            }
            else if (p.frame > 0.1)
            {
                depth = 1;
            }
            else
            {
                depth = p.frame * 10f;
            }
            float rotNudge = 0;
            // Adds jitter of up to ±0.2 radians. It fades out between frames 2 and 1.9, and fades
            // in between 0.2 and 0.1.
            if (p.frame > 1.9f && p.frame <= 2)
            {
                rotNudge +=  Rand.GetRandomFloat(-1f,1f)*(p.frame-1.9f)*2;
            }
            if (p.frame >= 0.1f && p.frame < 0.2f)
            {
                rotNudge += Rand.GetRandomFloat(-1f,1f) * (0.2f - p.frame) * 2;
            }
            
            DrawFromTexture(p.loc + new Vector3(0, 0, -100), p.flags, new Vector2(depth, 1) * p.size, p.rotation+rotNudge+(reverse?(float)Math.PI:0), 1, 1, 1, 1, reverse?SpriteEffects.FlipVertically:SpriteEffects.None);

            base.Draw(p, brite);
        }
    }
}
