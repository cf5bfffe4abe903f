/*
 * A short-lived glow that slows sharply once its frame crosses below 1, and is not drawn while any
 * of characters 0–3 has an active defib.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.pickups;

public class HeartGlow : BaseParticle
{
	public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
	{
		p.loc = loc;
		p.traj = traj;
		p.draw = 1;
		p.size = size;
		p.rDir = Rand.GetRandomFloat(-1f, 1f);
		p.frame = Rand.GetRandomFloat(1.2f, 1.4f);
		base.Init(p, loc, traj, size, rotation, flags, owner);
	}

	public override void Update(Particle p)
	{
		float frame = p.frame;
		base.Update(p);
		// Comparing against the frame saved before base.Update catches the crossing once, so the
		// trajectory is cut to a tenth a single time.
		if (p.frame < 1f && frame >= 1f)
		{
			p.traj *= 0.1f;
		}
	}

	public override void Draw(Particle p, float brite)
	{
		for (int i = 0; i < 4; i++)
		{
			if (Game1.character[i].exists && Game1.character[i].charDefib.active)
			{
				return;
			}
		}
		// p.frame sits where the heart pickups pass their alpha.
		DrawFromTexture(p.loc, 97, p.size * new Vector2(1f, 1f), 0f, 1f, 0f, 0f, p.frame);
		base.Draw(p, brite);
	}
}
