/*
 * A short-lived smoke puff drifts along its trajectory and scrolls left at the highway speed. It
 * fades in, then fades out, and slowly widens as it goes. Flag 15 tints it with green 0.25 and
 * blue 0.9, flag 16 with blue 0.5, and flag 14 sets the draw byte to 1.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles;

public class ModCloud : BaseParticle
{
  public override void Init(
    Particle p,
    Vector3 loc,
    Vector3 traj,
    float size,
    float rotation,
    int flags,
    int owner)
  {
    p.loc = loc;
    p.traj = traj;
    p.size = size;
    // The rotation argument is ignored; each puff gets its own small random tilt.
    p.rotation = Rand.GetRandomFloat(-0.15f, 0.15f);
    p.owner = owner;
    p.frame = 2f;
    if (flags == 14)
      p.draw = (byte) 1;
    else
      p.draw = (byte) 0;
    // ammo holds the texture slot picked at spawn; Draw passes it to DrawFromTexture.
    p.ammo = Rand.GetRandomInt(27, 31);
    p.flags = flags;
    base.Init(p, loc, traj, size, rotation, flags, owner);
  }

  public override void Update(Particle p)
  {
    float frameTime = Game1.frameTime;
    float adjustedTime = Particle.AdjustFrameTime(frameTime, p);
    // With more than 100 live particles, each puff loses an extra frameTime per update, so under
    // load it expires sooner.
    if (Game1.pMan.totalParticles > 100)
      p.frame -= Game1.frameTime;
    p.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;
    p.loc += p.traj * adjustedTime;
    p.frame -= adjustedTime;
    if ((double) p.frame > 0.0)
      return;
    p.exists = false;
  }

  public override void Draw(Particle p, float brite)
  {
    float alpha = 1f;
    // Fades in over the first 0.2 of its 2-unit life; frame 1.9 gives alpha 0.5. Below frame 0.5,
    // alpha is frame * 2.
    if ((double) p.frame > 1.8f)
      alpha = (2f - p.frame) * 5f;
    if ((double) p.frame < 0.5)
      alpha = p.frame * 2f;
    float red = 1f;
    float green = 1f;
    float blue = 1f;
    switch (p.flags)
    {
      case 15:
        green = 0.25f;
        blue = 0.9f;
        break;
      case 16:
        blue = 0.5f;
        break;
    }
    // Scale grows by (2 - frame) * 0.1, from 1.0 at spawn to 1.2 at the end. The second draw
    // reuses that scale, squashed to a 0.1 by 10 streak at a fifth of the alpha.
    this.DrawFromTexture(p.loc, p.ammo, new Vector2(2f, 1f) * p.size * (float) (1.0 + (2.0 - (double) p.frame) * 0.100000001490116), p.rotation, red, green, blue, alpha);
    this.DrawFromTexture(p.loc, p.ammo, new Vector2(2f, 1f) * p.size * (float) (1.0 + (2.0 - (double) p.frame) * 0.100000001490116) * new Vector2(0.1f, 10f), 0.0f, red, green, blue, alpha * 0.2f);
  }
}
