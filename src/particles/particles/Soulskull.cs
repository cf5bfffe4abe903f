/*
 * Runs a long-lived skull projectile: it emits soul-fire embers as it moves, bursts into ten
 * embers when it registers a hit, and animates through three sprites with green glows.
 */
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles
{
	public class Soulskull : BaseParticle
	{
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0f, 6.28f);
			p.owner = owner;
			// A frame of 5 gives a long life. The trail in Update depends on frame changing during
			// base.Update.
			p.frame = 5f;
			p.draw = (int)Particle.DRAW.SPRITE;
			Game1.camMgr.fxBrite[2].Set();
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}

		public override void Update(Particle p)
		{
			float prevFrame = p.frame;
			p.rotation += Game1.frameTime;
			base.Update(p);
			// On a hit the skull is removed and scatters 10 unowned SOUL_FIRE embers.
			if (p.owner > -1 && HitManager.CheckHit(p))
			{
				p.exists = false;
				for (int i = 0; i < 10; i++)
				{
					Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE, p.loc, Rand.GetRandomVec3(50f), 1f, 0f, 0, -1);
				}
			}
			// Each time frame crosses a 0.02 step, one ember is emitted. Half the time it spawns
			// at the skull with a lift of up to 100. Otherwise it spawns slightly behind the
			// skull, along -traj*0.1, raised 10 to 30, with a lift of up to 200.
			if (!((int)(prevFrame * 50f) == (int)(p.frame * 50f)))
			{
				if (Rand.CoinToss(0.5f))
				{
					Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE, p.loc, Rand.GetRandomVec3(-50f, 50f, -50f, 50f, 0f, 100f), Rand.GetRandomFloat(0.5f, 2f), 0f, 0, -1);
					return;
				}
				Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE, p.loc - p.traj * 0.1f + Rand.GetRandomVec3(-10f, 10f, -10f, 10f, 10f, 30f), Rand.GetRandomVec3(-50f, 50f, -50f, 50f, 0f, 200f), Rand.GetRandomFloat(0.5f, 1f), 0f, 0, -1);
			}
		}

		public override void Draw(Particle p, float brite)
		{
			int sprite = 92;
			// Each 0.1 of frame advances the sprite cycle 92, 93, 94, 93, which gives a ping-pong
			// animation.
			switch ((int)(p.frame * 10f) % 4)
			{
			case 0:
				sprite = 92;
				break;
			case 1:
				sprite = 93;
				break;
			case 2:
				sprite = 94;
				break;
			case 3:
				sprite = 93;
				break;
			}
			// The sprite is flipped when the skull moves toward +X.
			DrawFromTexture(p.loc, sprite, new Vector2(1f, 1f), 0f, 0.15f, 1f, 0.15f, 1f, (p.traj.X > 0f) ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
			Game1.map.glowMgr.Add(MapEdit.glows.GlowMgr.GLOW_FLOOR, ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, 0f), 1f), 0.1f, 0.01f, 0.1f, 0.4f * p.size);
			Game1.map.glowMgr.Add(MapEdit.glows.GlowMgr.GLOW_NORMAL, ScrollManager.GetScreenLoc(p.loc, 1f), 0.1f, 0.01f, 0.1f, 0.3f * p.size);
		}
	}
}
