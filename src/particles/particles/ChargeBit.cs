/*
 * Coloured spark streak lasting 0.5 s. It is drawn straight from the top half of the SparkGlow
 * cell. The streak narrows and stretches taller as its life runs out, tinted by the ChargeColor in
 * flags.
 */
using MapEdit;

namespace CharlieWin.particles.particles
{
	public class ChargeBit : BaseParticle
	{
		public override void Init (Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc=loc;
			p.traj=traj;
			p.size=size;

			p.owner=owner;
			p.frame=0.5f;

			p.flags=flags;

			p.draw=1;

			p.rotation=(float)Rand.GetRandomFloat(-1.0f, 1f)*0.25f;

			base.Init (p, loc, traj, size, rotation, flags, owner );
		}

		public override void Update (Particle p)
		{
			base.Update (p);

		}


		public override void Draw (Particle p, float brite)
		{
			// Alpha fades in over the first 0.1 s, then fades out with frame, capped at 0.5. For
			// example, frame 0.5 gives 0 and frame 0.45 gives 0.45*0.05*10 = 0.225. From 0.4 down
			// it equals frame.
			float matte=p.frame;
			if (p.frame>0.4f) matte*=(0.5f - p.frame)*10f;
			if (matte>0.5f) matte=0.5f;
			matte*=1f;


			// The cell's source rectangle and origin are read here because the texture is drawn
			// directly, not through the sheet's Draw helper.
			SheetEdit.TextureSheet.XSprite spark= Game1.drawMgr.GetSpritesTexture().cell[(int)ParticleSprites.SparkGlow];

			float red=1.0f;
			float green=1.0f;
			float blue=1.0f;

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
				    red = 1.0f;
				    green = 0.9f;
				    blue = 0.9f;
				    break;

			}

			SpriteTools.sprite.Draw(Game1.drawMgr.GetSpritesTexture().GetTexture(),
				ScrollManager.GetScreenLoc(p.loc, 0), 
				new Microsoft.Xna.Framework.Rectangle( spark.srcRect.X , spark.srcRect.Y, 
					spark.srcRect.Width , spark.srcRect.Height/2

				), 
				new Microsoft.Xna.Framework.Color(red, green, blue, matte*(p.frame>1 ? (2.0f-p.frame): 1.0f))
				, 0, 
				spark.origin - new Microsoft.Xna.Framework.Vector2(spark.srcRect.X , spark.srcRect.Y),
				new Microsoft.Xna.Framework.Vector2(p.frame*0.5f, 2.0f+(p.frame<0.5f ? (0.5f - p.frame)*6:0))*ScrollManager.cannedDepth[0], 
				0, 1);

		}
	}
}
