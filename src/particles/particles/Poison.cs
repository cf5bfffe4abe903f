/*
 * A green puff sprite, picked at random from slots starting at 119, drifts and spins for 0.8 time
 * units. It grows from scale 0.1 to 0.25 by frame 0.5 and holds alpha 0.5 until frame 0.25, then
 * fades. It expires sooner when more than 100 particles are alive.
 */
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles;

public class Poison : BaseParticle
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
    p.flags = Rand.GetRandomInt(119, 121);
    p.owner = owner;
    p.frame = 0.8f;
    p.draw = (byte) 0;
    base.Init(p, loc, traj, size, rotation, flags, owner);
  }

  public override void Update(Particle p)
  {
    if (Game1.pMan.totalParticles > 100)
      p.frame -= Game1.frameTime;
    p.rotation += Game1.frameTime;
    base.Update(p);
  }

  public override void Draw(Particle p, float brite)
  {
    float grow = 1f - p.frame;
    if ((double) grow > 0.5)
      grow = 0.5f;
    float scale = (float) ((double) grow * 0.5);
    float alpha = p.frame * 2f;
    if ((double) alpha > 0.5)
      alpha = 0.5f;
    // The tint keeps red and blue at 0.1 with green at 1.
    Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * p.size * scale * ScrollManager.cannedDepth[0], 0.0f, 0.1f, 1f, 0.1f, alpha);
  }
}
