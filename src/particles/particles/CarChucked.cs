/*
 * Thrown smashable piece with strong gravity, a random spin rate and a 5 s life. Movement is left
 * to the base Update. It is drawn from the smashables sheet and blinks before it expires.
 */
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	public class CarChucked : BaseParticle
	{
		public override void Init (Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc=loc;
			p.traj=traj;
			p.size=size;

			p.rotation=Rand.GetRandomFloat(0f, MathHelper.Pi*2.0f);
			// flags is used as a cell index into the smashables texture.
			p.flags=Rand.GetRandomInt(31,33);
			p.owner=owner;
			p.frame=5.0f;//time.

			p.grounded=false;

			p.rDir=Rand.GetRandomFloat(-10.00f, 1.00f);
			
			base.Init (p, loc, traj, size, rotation, flags, owner );
		}
		
		public override void Update (Particle p)
		{
			p.traj.Z-=Game1.frameTime*1000;

			base.Update (p);
		}


		public override void Draw (Particle p, float brite)
		{
			int i=p.flags;

			if (i<0) return;

			// If the cell lookup throws, for example on an index past the sheet, Draw returns and
			// nothing is drawn.
			try
			{
				SheetEdit.TextureSheet.XSprite s=Game1.drawMgr.GetSmashablesTexture().cell[i];
			}
			catch {return;}
			// During the last 0.5 s the piece is skipped whenever int(frame*60) is even, so it
			// flickers out.
			if (p.frame<0.5f && ((int)(p.frame*60))% 2 == 0) return;//Blink out

			float rotation=0;

			// Only airborne pieces show their rotation; grounded ones are drawn upright.
			if (p.grounded==false)
			{
				rotation=p.rotation;
			}

			if (float.IsNaN( rotation ) )
			{
				rotation = 0;
			}

			Game1.drawMgr.GetSmashablesTexture().Draw(ScrollManager.GetScreenLoc(p.loc, 0), 
				i, new Microsoft.Xna.Framework.Vector2(1,1)*0.8f*ScrollManager.cannedDepth[0], 
				rotation, brite, brite, brite, 1);
		}


	}
}
