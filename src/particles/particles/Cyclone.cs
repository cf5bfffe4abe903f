/*
 * Four-second whirlwind tied to its owner character, which plays a wind sound on creation. For its
 * first 1.5 s it slides out in the owner's facing direction, then holds still and throws up smoke.
 * Every update it pulls nearby WEAPON and SMOKE_SMASH particles and body parts into an orbit
 * around itself. It runs HitManager.CheckHit at each captured object's position, so those objects
 * deal its hits. Draw is empty, so it is seen only through the smoke and what it carries.
 */
using System;
using MapEdit;
using Game1= CharlieWin.Game1;
using CharlieWin.character;

namespace CharlieWin.particles.particles
{
	public class Cyclone : BaseParticle
	{
		public override void Init (Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			
			p.owner=owner;
			p.frame=4.0f;//time.
			p.draw=1;
			CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "windblast");

			base.Init (p, loc, traj, size, rotation, flags, owner );
		}
		
		public override void Update (Particle p)
		{
			float oldFrame=p.frame;
			Microsoft.Xna.Framework.Vector3 oldLoc=p.loc;

			// Snap to ground height before the base update.
			p.loc.Z=Game1.Map().GetGround(p.loc);
			base.Update (p);


			// While frame is above 2.5, the position is the owner's plus (5-frame)*200 in the
			// facing direction. Frame 4 gives 200 units and frame 2.5 gives 500. After that, the
			// location from before base.Update is restored, so the cyclone stays put.
			if (p.frame>2.5f) p.loc=Game1.character[p.owner].loc + 
				new Microsoft.Xna.Framework.Vector3( Game1.character[p.owner].face==Character.FACE_RIGHT ? 
				1.0f : -1.0f, 0, 0) *(5.0f - p.frame)*200;
			else
				p.loc=oldLoc;


			// A smoke puff spawns whenever frame*60 crosses to a new integer, placed at a random X
			// offset within ±550 and Y offset within ±250.
			if (! ((int)(oldFrame*60)==(int)(p.frame*60)) ) Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, p.loc+Rand.GetRandomVec3(-550,550, -250, 250,0,0),
				new Microsoft.Xna.Framework.Vector3(), Rand.GetRandomFloat(0, 2), 0, 0, p.owner );

			// One counter is shared by both loops. Each captured WEAPON particle and body part
			// adds 1, and once it reaches 10 only SMOKE_SMASH particles are still pulled.
			// SMOKE_SMASH particles never count.
			int puffThrowThreshold=0;

			//Throw Blood
			for(int c=0; c<Game1.pMan.particle.Length; c++)
			{
				// A candidate must be within 1500 on X and be a WEAPON or SMOKE_SMASH particle. It
				// must also be the cyclone owner's, ownerless or grounded, and it passes only a
				// 50% coin toss each update.
				if (Game1.pMan.particle[c].exists && Game1.pMan.particle[c].loc.X>p.loc.X-1500 && Game1.pMan.particle[c].loc.X<p.loc.X+1500 &&
					(Game1.pMan.particle[c].type==ParticleCatalog.WEAPON || Game1.pMan.particle[c].type==ParticleCatalog.SMOKE_SMASH) && //Blood?
					(Game1.pMan.particle[c].owner==p.owner || Game1.pMan.particle[c].owner==-1 || Game1.pMan.particle[c].grounded) && //Not someone's thrust blood.
					Rand.CoinToss(0.5f))
				{
					if (Game1.pMan.particle[c].type==ParticleCatalog.WEAPON)
						puffThrowThreshold++;

					if (puffThrowThreshold<10 || Game1.pMan.particle[c].type==ParticleCatalog.SMOKE_SMASH)
					{
						Microsoft.Xna.Framework.Vector3 target=p.loc;

						// Orbit height is 100 + ((c*127)%10)*50, giving 100 to 550; for example,
						// c=3 gives 381%10 = 1, so 150. The X radius is twice the height and the Y
						// radius equals it. The phase frame*10 + c*13 gives each index its own
						// angle.
						target.Z=100+( ((c*127)%10)*50);
						target.X+= (float)Math.Cos( p.frame*10 +c*13)*(target.Z*2);
						target.Y+= (float)Math.Sin( p.frame*10 +c*13)*(target.Z);

						// The cyclone is moved to the captured particle, checked for hits, then
						// moved back. This happens only when frame*30 changes.
						if (!((int)(oldFrame*30)==(int)(p.frame*30)))//Slow it down on capture to reduce chances of multi-hit.
						{
							Microsoft.Xna.Framework.Vector3 swapLoc=p.loc;
							p.loc=Game1.pMan.particle[c].loc;
							HitManager.CheckHit(p);
							p.loc=swapLoc;
						}
					
						// Clearing ownership lets the particle keep qualifying on later updates.
						// Its velocity is set to the offset to its target times a random 1 to 4.
						Game1.pMan.particle[c].owner=-1;
						Game1.pMan.particle[c].traj=(((target-Game1.pMan.particle[c].loc))*Rand.GetRandomFloat(1,4));
						Game1.pMan.particle[c].grounded=false;
					
						// In the last 0.2 s the pull is cut to a twentieth, releasing what was
						// caught.
						if (p.frame<0.2f)
						{
							Game1.pMan.particle[c].traj/=20f;
						}
					}
					
				}
			}

			//Throw Bodies
			for(int c=0; c<Game1.pMan.bodyPartMgr.bodyPart.Length; c++)
			{
				// Totem body parts are never pulled; otherwise the filter matches the particle
				// loop's.
				if (Game1.pMan.bodyPartMgr.bodyPart[c].exists && Game1.pMan.bodyPartMgr.bodyPart[c].loc.X>p.loc.X-1500 && Game1.pMan.bodyPartMgr.bodyPart[c].loc.X<p.loc.X+1500 &&
					 !Game1.pMan.bodyPartMgr.bodyPart[c].totem &&
					(Game1.pMan.bodyPartMgr.bodyPart[c].owner==p.owner || Game1.pMan.bodyPartMgr.bodyPart[c].owner==-1|| Game1.pMan.bodyPartMgr.bodyPart[c].grounded) &&
					Rand.CoinToss(0.5f))
				{
					puffThrowThreshold++;
					
					if (puffThrowThreshold<10)
					{
						Microsoft.Xna.Framework.Vector3 target=p.loc;
						
						target.Z=100+( ((c*127)%10)*50);
						target.X+= (float)Math.Cos( p.frame*10 +c*13)*(target.Z*2);
						target.Y+= (float)Math.Sin( p.frame*10 +c*13)*(target.Z);
						
						Game1.pMan.bodyPartMgr.bodyPart[c].owner=-1;

						if (!((int)(oldFrame*30)==(int)(p.frame*30)))//Slow it down on capture to reduce chances of multi-hit.
						{
							Microsoft.Xna.Framework.Vector3 swapLoc=p.loc;
							p.loc=Game1.pMan.bodyPartMgr.bodyPart[c].loc;
							HitManager.CheckHit(p);
							p.loc=swapLoc;
						}

						Game1.pMan.bodyPartMgr.bodyPart[c].traj=(((target-Game1.pMan.bodyPartMgr.bodyPart[c].loc)*Rand.GetRandomFloat(1,4)));
						Game1.pMan.bodyPartMgr.bodyPart[c].grounded=false;

						// Captured body parts are lifted to at least height 50.
						if (Game1.pMan.bodyPartMgr.bodyPart[c].loc.Z<50) Game1.pMan.bodyPartMgr.bodyPart[c].loc.Z=50;
						
						if (p.frame<0.2f)
						{
							Game1.pMan.bodyPartMgr.bodyPart[c].traj/=20f;
						}
					}
					
				}
			}

		}

		public override void Draw (Particle p, float brite)
		{
		}

	}
}
