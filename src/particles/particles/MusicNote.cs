/*
 * A randomly chosen music-note sprite drifts and spins for 0.8 time units. On the update where
 * frame crosses 0.4 it picks a fresh random drift and spin. It grows as it ages and fades at the
 * end.
 */
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles;

public class MusicNote : BaseParticle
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
    // flags holds the sprite slot here; the flags argument is discarded.
    p.flags = Rand.GetRandomInt(163, 166);
    p.owner = owner;
    p.frame = 0.8f;
    p.draw = (byte) 0;
    p.rotation = Rand.GetRandomFloat(-1f, 1f);
    p.rDir = Rand.GetRandomFloat(-5f, 5f);
    base.Init(p, loc, traj, size, rotation, flags, owner);
  }

  public override void Update(Particle p)
  {
    float frame = p.frame;
    if (Game1.pMan.totalParticles > 100)
      p.frame -= Game1.frameTime;
    p.rotation += p.rDir * Game1.frameTime;
    base.Update(p);
    // Compares frame before and after this update so the re-roll fires once.
    if ((double) p.frame < 0.400000005960464 && (double) frame >= 0.400000005960464)
    {
      p.traj = Rand.GetRandomVec3(-50f, 50f, 0.0f, 0.0f, -150f, 350f);
      p.rDir = Rand.GetRandomFloat(-5f, 5f);
    }
  }

  public override void Draw(Particle p, float brite)
  {
    // Scale is (1 - frame) * 0.5 capped at 0.25: 0.1 at spawn, full by frame 0.5. Alpha is frame *
    // 2 capped at 0.5, so fading starts only below frame 0.25.
    float grow = 1f - p.frame;
    if ((double) grow > 0.5)
      grow = 0.5f;
    float scale = (float) ((double) grow * 0.5);
    float alpha = p.frame * 2f;
    if ((double) alpha > 0.5)
      alpha = 0.5f;
    Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(1f, 1f) * p.size * scale * ScrollManager.cannedDepth[0], 0.0f, 1f, 1f, 1f, alpha);
  }
}
