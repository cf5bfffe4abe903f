/*
 * A purple flying skull trails soul-fire particles, and an owned skull that hits something bursts
 * into ten of them. Past an edge line in X that shifts with Y, its drawn position, glows and
 * emissions sink by a drop that grows with the square of the distance past the line. Update and
 * Draw each compute the same drop from loc.
 */
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles;

public class OneSkull : BaseParticle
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
    p.owner = owner;
    p.frame = 5f;
    p.draw = (byte) 1;
    base.Init(p, loc, traj, size, rotation, flags, owner);
  }

  public override void Update(Particle p)
  {
    float frame = p.frame;
    p.rotation += Game1.frameTime;
    base.Update(p);
    // The edge line is X = 7728 at Y 635 and moves 372 left by Y 1276. For example, 100 units past
    // it gives fall 2 and drop 4, and 500 units gives drop 100.
    float depthRatio = (float) (((double) p.loc.Y - 635.0) / 641.0);
    float pastEdge = p.loc.X - (float) (7728.0 + -372.0 * (double) depthRatio);
    float fall = (double) pastEdge < 0.0 ? 0.0f : pastEdge * 0.02f;
    float drop = fall * fall;
    // Only owned skulls can hit; a hit clears exists and bursts ten soul fires at the sunken
    // position.
    if (p.owner > -1 && HitManager.CheckHit(p))
    {
      p.exists = false;
      for (int index = 0; index < 10; ++index)
        Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE, p.loc + new Vector3(0.0f, 0.0f, -drop), Rand.GetRandomVec3(50f));
    }
    // Trail emission happens when frame * 50 crosses a whole number, picking at random between a
    // rising puff and one placed behind the skull.
    if ((int) ((double) frame * 50.0) == (int) ((double) p.frame * 50.0))
      return;
    if (Rand.CoinToss(0.5f))
      Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE, p.loc + new Vector3(0.0f, 0.0f, -drop), Rand.GetRandomVec3(-50f, 50f, -50f, 50f, 0.0f, 100f), Rand.GetRandomFloat(0.5f, 2f));
    else
      Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE, p.loc + new Vector3(0.0f, 0.0f, -drop) - p.traj * 0.1f + Rand.GetRandomVec3(-10f, 10f, -10f, 10f, 10f, 30f), Rand.GetRandomVec3(-50f, 50f, -50f, 50f, 0.0f, 200f), Rand.GetRandomFloat(0.5f, 1f));
  }

  public override void Draw(Particle p, float brite)
  {
    int slot;
    // int(frame * 10) % 4 cycles through slots 92, 93, 94, 93 as frame counts down.
    switch ((int) ((double) p.frame * 10.0) % 4)
    {
      default:
        slot = 92;
        break;
      case 1:
      case 3:
        slot = 93;
        break;
      case 2:
        slot = 94;
        break;
    }
    float depthRatio = (float) (((double) p.loc.Y - 635.0) / 641.0);
    float pastEdge = p.loc.X - (float) (7728.0 + -372.0 * (double) depthRatio);
    float fall = (double) pastEdge < 0.0 ? 0.0f : pastEdge * 0.02f;
    float drop = fall * fall;
    // The sprite is flipped horizontally while moving right.
    this.DrawFromTexture(p.loc + new Vector3(0.0f, 0.0f, -drop), slot, new Vector2(1f, 1f) * 0.75f, 0.0f, 0.5f, 0.1f, 0.5f, 0.5f, effects: ((double) p.traj.X > 0.0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None));
    // The ground glow at Z 0 shows only while the skull has not sunk; the glow on the skull itself
    // always shows.
    if ((double) drop <= 0.0)
      Game1.map.glowMgr.Add(0, ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, 0.0f), 1f), 0.1f, 0.01f, 0.1f, (float) (0.400000005960464 * (double) p.size));
    Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(p.loc + new Vector3(0.0f, 0.0f, -drop), 1f), 0.1f, 0.01f, 0.1f, (float) (0.300000011920929 * (double) p.size));
  }
}
