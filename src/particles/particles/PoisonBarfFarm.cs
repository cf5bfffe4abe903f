/*
 * An invisible emitter for a spreading poison cloud lasts 5 time units. It spawns acid cloud
 * particles around its spawn point and repeatedly poisons nearby characters. Both the cloud spread
 * and the affected Y band widen as frame counts down.
 */
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles;

public class PoisonBarfFarm : BaseParticle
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
    // loc is stored 800 units lower in Y; Update adds them back to recover the spawn point as
    // center.
    p.loc.Y -= 800f;
    p.traj = traj;
    p.size = size;
    p.owner = owner;
    p.frame = 5f;
    p.draw = (byte) 1;
    base.Init(p, loc, traj, size, rotation, flags, owner);
  }

  public override void Update(Particle p)
  {
    float frame = p.frame;
    base.Update(p);
    Vector3 center = p.loc + new Vector3(0.0f, 800f, 0.0f);
    // spread runs from 0 at spawn to about 4 as frame counts down.
    float spread = (float) (5.0 - (double) p.frame);
    // Emits a cloud every 0.2 while more than 1 unit of life remains, placed 300–400 above center
    // and spread in Y by up to spread * 50.
    if ((double) p.frame > 1.0 && (int) ((double) frame * 5.0) != (int) ((double) p.frame * 5.0))
      Game1.pMan.AddParticle(ParticleCatalog.ACID_CLOUD, center + Rand.GetRandomVec3(-100f, 100f, spread * -50f, spread * 50f, 300f, 400f), Rand.GetRandomVec3(-50f, 50f, -20f, 20f, -100f, 0.0f), Rand.GetRandomFloat(2f, 3f), 0.0f, 0, 0);
    if ((double) p.frame >= 5.0 || (int) ((double) frame * 10.0) == (int) ((double) p.frame * 10.0))
      return;
    // Every 0.1, characters whose index differs from owner are poisoned inside ±120 in X and ±(100
    // + spread * 5) in Y, with height ignored.
    for (int index = 0; index < Game1.character.Length; ++index)
    {
      if (index != p.owner)
      {
        Vector3 offset = Game1.character[index].loc - center;
        if ((double) offset.X > -120.0 && (double) offset.X < 120.0 && (double) offset.Y > -100.0 - (double) spread * 5.0 && (double) offset.Y < 100.0 + (double) spread * 5.0)
          Game1.character[index].Debuff(ClothesEdit.clothes.ClothesAttribs.AttribSpecial.ATTACK_POISON, 5, p.owner, 1f);
      }
    }
  }

  public override void Draw(Particle p, float brite)
  {
  }
}
