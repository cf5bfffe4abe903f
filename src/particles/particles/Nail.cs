/*
 * A thrown spinning nail falls under gravity of 500 and leaves woosh trail particles. While it has
 * an owner it points along its velocity and tests hits through HitManager. A hit makes it
 * ownerless and sends it upward, after which its remaining life is cut to 0.2.
 */
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles;

public class Nail : BaseParticle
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
    p.flags = flags;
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
    p.traj.Z -= Game1.frameTime * 500f;
    float ground = Game1.Map().GetGround(p.loc);
    // Spawns one trail particle each time frame * 60 crosses a whole number.
    if ((int) ((double) frame * 60.0) != (int) ((double) p.frame * 60.0))
      Game1.pMan.AddParticle(ParticleCatalog.WOOSH, p.loc, p.traj * 0.1f, 1f, p.rotation, owner: p.owner);
    // Ground bounce leaves at most 0.5 of life, reflects half the vertical speed and keeps 40% of
    // the horizontal.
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
      // After a hit the nail stops testing hits (owner -1), rebounds at a tenth of its horizontal
      // speed and pops upward at 500.
      p.owner = -1;
      p.traj.X = -p.traj.X * 0.1f;
      p.traj.Z = 500f;
    }
    else
    {
      p.rotation += p.rDir * Game1.frameTime;
      // Ownerless nails live at most 0.2 longer.
      if ((double) p.frame <= 0.200000002980232)
        return;
      p.frame = 0.2f;
    }
  }

  public override void Draw(Particle p, float brite)
  {
    // In the last 0.5 the sprite is skipped whenever int(frame * 60) is even.
    if ((double) p.frame < 0.5 && (int) ((double) p.frame * 60.0) % 2 == 0)
      return;
    Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc), 95, new Vector2(1f, 0.2f) * ScrollManager.cannedDepth[0] * 0.4f, p.rotation, brite, brite, brite);
  }
}
