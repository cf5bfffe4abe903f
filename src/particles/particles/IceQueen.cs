/*
 * Short tall sprite, picked at random from the sheet at spawn, that brightens quickly and then
 * dims.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;
using CharlieWin.debug;
using CharlieWin.sfx;

namespace CharlieWin.particles.particles {
	public class IceQueen : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.owner=owner;
			p.frame=1;
			p.flags=Rand.GetRandomInt(27,31);
			p.draw = 1;
			p.rotation=0;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p) {
			base.Update(p);
		}
		
		public override void Draw(Particle p, float brite) {
			// In the first 0.1 of life, flip rises from 0 to 1. It then falls back to 0 as frame
			// goes from 0.9 to 0. It is used for all three colour channels. Alpha is frame*4.
			float flip = (p.frame > 0.9f ) ? (1.0f - p.frame) * 10 : p.frame / 0.9f;
			DrawFromTexture(p.loc, p.flags, new Vector2(1,10)*p.size, p.rotation, flip, flip, flip, p.frame *4);
		}
	}
}
