/*
 * Stationary coloured beam flash lasting 0.125 s. It grows from nothing to a capped size while
 * fading, tinted by the ChargeColor in flags.
 */
using System;
using MapEdit;

namespace CharlieWin.particles.particles
{
	public class ChargeArc : BaseParticle
	{
		public override void Init (Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc=loc;
			p.traj=traj;
			p.size=size;

			p.owner=owner;
			p.frame=0.125f;

			p.flags=flags;

		    p.rotation = Rand.GetRandomFloat(0.0f, (float)(Math.PI*2));

            // Velocity is cleared so the flash stays where it was spawned, though base.Init still
            // receives the original traj argument.
            p.traj = new Microsoft.Xna.Framework.Vector3();
			p.draw=1;

			base.Init (p, loc, traj, size, rotation, flags, owner );
		}
		
		public override void Update (Particle p)
		{
			base.Update (p);

		}

		public override void Draw (Particle p, float brite)
		{
			// Scale is (2 - frame*16)*0.75, capped at 1.3. At spawn, frame 0.125 gives 0; it
			// reaches the cap near frame 0.017.
			float size=(2.0f-(p.frame*16f));
			size*=0.75f;
			if (size>1.3f) size=1.3f;

			float red=1;
			float green=1;
			float blue=1;

			// Any flags value not listed keeps the white 1, 1, 1 tint.
			switch (p.flags)
			{
				case (int)ChargeColor.green:
					red=0.2f;
					green=1.0f;
					blue=0.2f;
					break;

				case (int)ChargeColor.red:
					red=1.0f;
					green=0.2f;
					blue=0.3f;
					break;

				case (int)ChargeColor.yellow:
					red=1.0f;
					green=1.0f;
					blue=0.0f;
					break;

				case (int)ChargeColor.orange:
					red=1.0f;
					green=0.5f;
					blue=0.0f;
					break;

				case (int)ChargeColor.white:
					red=1.0f;
					green=0.9f;
					blue=0.9f;
					break;
			}

			// Alpha is frame*5, falling from 0.625 to 0 over the lifetime.
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc, 0), (int)ParticleSprites.beam, ScrollManager.cannedDepth[0]*size*new Microsoft.Xna.Framework.Vector2(1f, 1f)*p.size, p.rotation, red, green, blue, p.frame*5f);


		}
	}
}
