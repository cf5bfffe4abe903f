/*
 * A thrown poison blade moves like the nail but with gravity of 2500 and a POISON_SWING trail,
 * drawn green from slot 95. While owned it aims along its velocity and checks hits, and a hit
 * clears the owner and pops it upward. A ground bounce cuts its remaining life to 0.5.
 */
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles;

public class PoisonBlade : BaseParticle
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
    p.rotation = Rand.GetRandomFloat(0.0f, 6.28f);
    p.flags = 95;
    p.owner = owner;
    p.frame = 5f;
    p.rDir = Rand.GetRandomFloat(-1f, 1f) * 10f;
    base.Init(p, loc, traj, size, rotation, flags, owner);
  }

  public override void Update(Particle p)
  {
    float frame = p.frame;
    base.Update(p);
    p.rotation += p.rDir * Game1.frameTime;
    p.traj.Z -= Game1.frameTime * 2500f;
    float ground = Game1.Map().GetGround(p.loc);
    // Spawns one trail particle each time frame * 60 crosses a whole number.
    if ((int) ((double) frame * 60.0) != (int) ((double) p.frame * 60.0))
      Game1.pMan.AddParticle(ParticleCatalog.POISON_SWING, p.loc, new Vector3(), 1f, p.rotation, owner: p.owner);
    // Bounce reflects half the vertical speed and keeps 40% of the horizontal.
    if ((double) p.loc.Z < (double) ground && (double) p.traj.Z < 0.0)
    {
      if ((double) p.frame > 0.5)
        p.frame = 0.5f;
      p.traj.Z *= -0.5f;
      p.traj.X *= 0.4f;
    }
    if (p.owner > -1)
    {
      p.rotation = Trig.GetAngle(new Vector2(), new Vector2(p.traj.X, -p.traj.Z));
      if (!HitManager.CheckHit(p))
        return;
      // Unlike Nail, an ownerless blade keeps its remaining life instead of being capped at 0.2.
      p.owner = -1;
      p.traj.X = -p.traj.X * 0.1f;
      p.traj.Z = 500f;
    }
    else
      p.rotation += p.rDir * Game1.frameTime;
  }

  public override void Draw(Particle p, float brite)
  {
    // In the last 0.5 the sprite is skipped whenever int(frame * 60) is even.
    if ((double) p.frame < 0.5 && (int) ((double) p.frame * 60.0) % 2 == 0)
      return;
    Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 0.2f) * ScrollManager.cannedDepth[0] * 0.8f, p.rotation, 0.1f, brite, 0.1f);
  }
}
