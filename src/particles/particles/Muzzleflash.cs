/*
 * A brief flash sprite from a random slot with random orientation lasts 0.15 time units and turns
 * 1 radian per second.
 */
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles;

public class Muzzleflash : BaseParticle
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
    p.flags = Rand.GetRandomInt(52, 56);
    p.owner = owner;
    p.frame = 0.15f;
    p.draw = (byte) 1;
    base.Init(p, loc, traj, size, rotation, flags, owner);
  }

  public override void Update(Particle p)
  {
    // With more than 100 live particles it loses an extra frameTime each update.
    if (Game1.pMan.totalParticles > 100)
      p.frame -= Game1.frameTime;
    p.rotation += Game1.frameTime;
    base.Update(p);
  }

  public override void Draw(Particle p, float brite)
  {
    // Alpha is frame * 9: 1.35 at spawn, falling to 0.
    Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * p.size * ScrollManager.cannedDepth[0], p.rotation, 1f, 1f, 1f, p.frame * 9f);
  }
}
