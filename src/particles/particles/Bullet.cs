/*
 * Projectile whose movement comes from the base Update. It is removed as soon as
 * HitManager.CheckHit reports a hit.
 */
using MapEdit;

namespace CharlieWin.particles.particles
{
	public class Bullet : BaseParticle
	{
		public override void Init (Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=0;

			p.owner=owner;
			// frame starts at one second of time.
			p.frame=1.0f;//time.
			p.draw=0;

			p.flags=flags;
			

			base.Init (p, loc, traj, size, rotation, flags, owner );
		}
		
		public override void Update (Particle p)
		{
			float oldFrame=p.frame;

			p.rotation+=Game1.frameTime;//Spin

			base.Update (p);

			// The hit test runs after base.Update, so it checks the position just moved to.
			if(HitManager.CheckHit (p))p.exists=false; //Something might've hit something.

			float frame= p.frame;
						
		}

		public override void Draw (Particle p, float brite)
		{
			// The sprite cell is re-picked at random each draw, and the image is flipped
			// horizontally when moving toward +X.
			DrawFromTexture(p.loc, Rand.GetRandomInt(47, 52), 
				new Microsoft.Xna.Framework.Vector2(2.0f,0.2f), 0, 1,1,1, 1,
				(p.traj.X>0 ? Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally : Microsoft.Xna.Framework.Graphics.SpriteEffects.None)
			);

		}
	}

}
