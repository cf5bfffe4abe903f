/*
 * Five-second ice storm centred on the spawn location. Init stores loc 800 units lower in Y, and
 * both Update and Draw add the 800 back to get the centre. Each spawn plays the windblast sound.
 * Update emits light drifting ice throughout, and heavier falling ice from frame 4 down to 1. In
 * that window it also applies an ice debuff about ten times per second to characters in an 800 ×
 * 600 box. Draw shows two pulsing wind rings that fade in and out over the first and last half
 * second.
 */
using CharlieWin;
using CharlieWin.netplay;
using MapEdit;
using SheetEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CharlieWin.particles.particles
{
	public class BlizzardFarm : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.loc.Y -= 800;
			p.traj = traj;
			p.size = size;
			p.owner = owner;
			p.frame = 5;
			p.draw = 1;

			sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "windblast");

			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		public override void Update(Particle p)
		{
			float lastTime = p.frame;
			base.Update(p);

			Vector3 myLoc = p.loc + new Vector3(0,800,0);

			// About sixty times per second, while more than 0.1 s remains, two slow ICE_SMASH
			// particles spawn 600 units up around the centre.
			if(p.frame > 0.1f && (int)(lastTime*60) != (int)(p.frame*60))
				for(int a = 0; a < 2; a++)
			{
				Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, myLoc + Rand.GetRandomVec3(-300, 300,-200,200, 600,600),
				                       Rand.GetRandomVec3(-50, 50,-20,20, -200,0), Rand.GetRandomFloat(4, 6), 0f, 0, 0);
			}

			// Everything below runs only in the middle three seconds of life, from frame 4 down to
			// 1.
			if(p.frame < 4 && p.frame > 1) {} else return;

			// In that window, four fast-falling small ice particles spawn per 1/60 s tick.
			if((int)(lastTime*60) != (int)(p.frame*60))
				for(int a = 0; a < 4; a++)
			{
				Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, myLoc + Rand.GetRandomVec3(-350, 350,-250,250, 500,600),
				                       Rand.GetRandomVec3(-20, 80,-20,20, -2000,-900), Rand.GetRandomFloat(0.1f, 0.2f), 0f, 0, 0);
			}

			// Damage is applied only on updates where frame × 10 changes, which is about ten per
			// second.
			if((int)(lastTime*10) == (int)(p.frame*10)) return;




				// With an owner, only characters on another team are hit. In ring mode, every
				// character except the owner is hit. The box is |dx| < 400 and |dy| < 300 around
				// the centre, and Z is ignored.
				if(p.owner > -1) {
					for(int b = 0; b < Game1.character.Length; b++){
						if(Game1.character[b].team != Game1.character[p.owner].team || (Game1.map.specialModeMgr.IsRingMode() && b != p.owner))
						{
							Vector3 diff = Game1.character[b].loc - myLoc;
							if(diff.X > -400 && diff.X < 400 && diff.Y > -300 && diff.Y < 300) {
								Game1.character[b].Debuff(ClothesEdit.clothes.ClothesAttribs.AttribSpecial.ATTACK_ICE, 5, p.owner, 1);

							}
						}
					}
				} else {
					// An ownerless storm debuffs every character in the box, passing −1 as the
					// source.
					for(int b = 0; b < Game1.character.Length; b++){
						Vector3 diff = Game1.character[b].loc - myLoc;
						if(diff.X > -400 && diff.X < 400 && diff.Y > -300 && diff.Y < 300) {
							Game1.character[b].Debuff(ClothesEdit.clothes.ClothesAttribs.AttribSpecial.ATTACK_ICE, 5, p.owner, 1);

						}
					}
				}

		}

		public override void Draw(Particle p, float brite)
		{
			// mod fades the effect in over the first half second and out over the last. For
			// example, frame 4.8 gives 0.4, and frame 0.2 also gives 0.4.
			float mod = 1.0f;
			if(p.frame > 4.5f) mod = (5-p.frame)*2;
			if(p.frame < 0.5f) mod = p.frame * 2;


			for(int a = 0; a < 2; a++)
                {
                    // Each ring uses frame plus a half-cycle offset, reduced into (0, 1] by the
                    // loop. Brightness ramps up over the first quarter and down over the last
                    // quarter, and scale grows from 2× to 4×. For example, at frame 3.1, ring 0
                    // gets wind 0.1, which gives brightness 0.4 and scale 2.2. Ring 1 gets wind
                    // 0.6, which gives full brightness.
                    float wind = p.frame;
                    wind += a * 0.5f;
                    while(wind > 1) { wind -= 1; }
                    float bright = 1;
                    if(wind < 0.25f) bright = wind * 4;
                    if(wind > 0.75f) bright = (1-wind)*4;
                    bright *= mod;
			Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc + new Vector3(0,800,0)), 145, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * (1+wind) * 2.0f,
				0f, 1f*bright, 1f*bright, 1f*bright, 1);
                }
		}

	}
}
