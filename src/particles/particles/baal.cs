/*
 * Fire particles that set the camera's fire brightness when created and cast two glows, on the
 * ground and at the flame, each draw. BaalAFlame is a growing flame that slows down in steps,
 * while BaalFire skims the floor and turns into a FIRE particle when it hits something.
 */
using CharlieWin.sfx;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles
{
	/// <summary>
	/// Blast flame that also starts a camera quake.
	/// </summary>
	public class BaalAFlame : BaseParticle
	{
        override public void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
			Game1.camMgr.fxBrite[director.CamMgr.FIRE].Set();
			QuakeManager.SetQuake(0.5f);

			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0, 6.28f);
			p.flags = Rand.GetRandomInt(52, 56);
			p.owner = owner;
			p.frame = 0.5f;
			p.draw = (int)Particle.DRAW.SPRITE;

			Game1.camMgr.fxBrite[director.CamMgr.FIRE].Set();
			
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        override public void Update(Particle p)
        {
			p.rotation += Game1.frameTime;
			float frameOld = p.frame;
            
			base.Update(p);

			// Speed halves each time frame crosses 0.4, 0.3 and 0.1, leaving an eighth of the
			// starting speed at the end.
			if (frameOld > 0.4f && p.frame <= 0.4f)
				p.traj /= 2;
			if (frameOld > 0.3f && p.frame <= 0.3f)
				p.traj /= 2;
			if (frameOld > 0.1f && p.frame <= 0.1f)
				p.traj /= 2;
        }

        override public void Draw(Particle p, float brite)
        {
			float size = 3;

			// Below 0.25 the flame swells further: frame 0.2 gives size 3+(0.25+0.2)*3 = 4.35.
			if (p.frame < 0.25f)
				size += (0.25f + p.frame) * 3;

			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
				new Vector2(1, 1) * p.size * (0.7f - p.frame) * size * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, p.frame * 3);

			// Glow strength scales with p.size; the ground glow is twice as strong as the one at
			// the flame.
			Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1f), 0.1f, 0.07f, 0, 0.4f * p.size, -1);
			Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1f), 0.1f, 0.07f, 0, 0.2f * p.size, -1);
        }
	}

	/// <summary>
	/// Fire that hugs the floor and turns into a FIRE particle on impact.
	/// </summary>
	public class BaalFire : BaseParticle
	{
        override public void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0, 6.28f);
			p.flags = Rand.GetRandomInt(52, 56);
			p.owner = owner;
			p.frame = 0.5f;
			p.draw = (int)Particle.DRAW.SPRITE;

			Game1.camMgr.fxBrite[director.CamMgr.FIRE].Set();

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        override public void Update(Particle p)
        {
			p.rotation += Game1.frameTime;

			// The floor sits 30 above the ground; falling under it snaps Z up and gives a random
			// upward kick of 0 to 500.
			float floor = Game1.Map().GetGround(p.loc) + 30;

			if (p.loc.Z < floor)
			{
				p.loc.Z = floor;
				p.traj.Z = Rand.GetRandomFloat(0, 500);
			}

			// Hits count only while frame is above 0.25, so only in the early part of its life;
			// the hit runs before base.Update in the same call.
			if (p.frame > 0.25f && HitManager.CheckHit(p))
			{
				p.exists = false;
				Game1.pMan.AddParticle(ParticleCatalog.FIRE, p.loc, p.traj * 0.1f, 0.5f, 0, 0, p.owner);
			}
			
			base.Update(p);
        }

        override public void Draw(Particle p, float brite)
        {
			// Same growth-as-frame-falls scale as BaalAFlame, without the late swell.
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
				new Vector2(1, 1) * p.size * (0.7f - p.frame) * 3 * MapEdit.ScrollManager.cannedDepth[0], p.rotation, 1, 1, 1, p.frame * 2);

			Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1f), 0.1f, 0.07f, 0, 0.4f * p.size, -1);
			Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1f), 0.1f, 0.07f, 0, 0.2f * p.size, -1);
        }
	}
}
