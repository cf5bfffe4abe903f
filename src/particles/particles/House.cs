/*
 * Thrown object, drawn spinning from cell 10 of the "sasquatch" sheet, that falls under gravity of
 * 3500. While owner is 0 or more, each update temporarily moves p.loc to 32 points on a circle of
 * radius 350 around the particle and calls HitManager.CheckHit at each one. The first hit sets
 * owner to -1 so no further checks run, then reverses and damps X and launches the object up at
 * 500. Draw shows it only while p.grounded is false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;
using MapEdit;
using CharlieWin.debug;
using CharlieWin.sfx;
using CharlieWin.character;

namespace CharlieWin.particles.particles {
	public class House : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=rotation;
			p.flags=flags;
			p.owner=owner;
			p.frame=5;
			
			
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p) {
			base.Update(p);
			
			p.traj.Z-=Game1.frameTime*3500;
			
			if (p.owner <= -1){
				return;
			}
			
			Vector3 saveLoc=p.loc;
			
			// The sample angle is i/32 of a full turn, offset in X and Z with Y unchanged. For
			// example, i = 8 gives π/2, an offset of (0, 0, 350).
			for (int i=0;i<32;i++){
			
				float angleI=((float)i)/32;
				angleI*=MathHelper.TwoPi;
				
				
				p.loc=saveLoc+new Vector3((float)Math.Cos(angleI), 0, (float)Math.Sin(angleI))*350;
				
				
				if (HitManager.CheckHit(p)){
					// With owner set to -1, the early return above skips probing from now on, so
					// each throw hits at most once.
					p.owner=-1;
					p.traj.X=-p.traj.X*0.1f;
					p.traj.Z=500;
					break;
				}
				
				
			}
			
			// CheckHit reads p.loc, so the real location must be restored after the probe loop,
			// whether or not anything was hit.
			p.loc=saveLoc;
			
		}
		
		public override void Draw(Particle p, float brite) {
			float angle = 0;
			
			SheetEdit.TextureSheet.XSprite sprite = Game1.textures["sasquatch"].cell[10];
			// The angle follows p.frame, so the sprite turns at five times the rate frame changes.
			angle = (p.frame)*5;
			
			Vector3 loc=p.loc;
			float scaleScale=0.75f;
			if (!p.grounded){
				SpriteTools.sprite.Draw(Game1.textures["sasquatch"].GetTexture(),
					ScrollManager.GetScreenLoc(loc, 0),
					sprite.srcRect,
					new Color(brite,brite,brite,1),
					angle,
					new Vector2((float)sprite.srcRect.Center.X,(float)sprite.srcRect.Center.Y)-new Vector2((float)sprite.srcRect.X,(float)sprite.srcRect.Y),
					scaleScale*ScrollManager.cannedDepth[0]*2, SpriteEffects.None, 1);
			}
		}
	}
}
