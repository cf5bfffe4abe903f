/*
 * A health or mana pickup sprite sits still for 10 time units. After frame drops below 9.5, any
 * good-guy character in the first four slots within 50 units in X and Y consumes it. Slots 85–87
 * heal and 88–89 restore mana, each spawning a MSG particle whose flags (90 or 91) select the
 * message. Draw shares Money's end-of-life blink and pulse.
 */
using CharlieWin.character;
using CharlieWin.sfx;
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles;

public class Pickup : BaseParticle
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
    p.traj = new Vector3();
    // The sprite slot doubles as the pickup kind; the flags argument is ignored.
    p.flags = Rand.GetRandomInt(85, 90);
    p.owner = -1;
    p.frame = 10f;
    base.Init(p, loc, traj, size, rotation, flags, owner);
  }

  public override void Update(Particle p)
  {
    if ((double) p.frame < 9.5)
    {
      for (int index = 0; index < 4; ++index)
      {
        if (Game1.character[index].exists && Game1.character[index].team == Character.Team.GoodGuys)
        {
          Vector2 offset = new Vector2(Game1.character[index].loc.X - p.loc.X, Game1.character[index].loc.Y - p.loc.Y);
          if ((double) offset.X > -50.0 && (double) offset.X < 50.0 && (double) offset.Y > -50.0 && (double) offset.Y < 50.0)
          {
            p.exists = false;
            Sound.PlaySnd(Sound.Category.FX, "pickup");
            switch (p.flags)
            {
              case 85:
              case 86:
              case 87:
                // Heals 20, capped at the character's maximum HP.
                Game1.character[index].hp += 20f;
                if ((double) Game1.character[index].hp > (double) Game1.character[index].GetMaxHP())
                  Game1.character[index].hp = Game1.character[index].GetMaxHP();
                Game1.pMan.AddParticle(ParticleCatalog.MSG, p.loc + new Vector3(0.0f, 50f, 50f), new Vector3(), 0.0f, 0.0f, 90, 0);
                break;
              case 88:
              case 89:
                // Mana rises by one point, compared as ints, and only while below the maximum.
                if ((int) Game1.character[index].mp < (int) Game1.character[index].GetMaxMP())
                  ++Game1.character[index].mp;
                Game1.pMan.AddParticle(ParticleCatalog.MSG, p.loc + new Vector3(0.0f, 50f, 50f), new Vector3(), 0.0f, 0.0f, 91, 0);
                break;
            }
          }
        }
      }
    }
    base.Update(p);
  }

  public override void Draw(Particle p, float brite)
  {
    // Blinks every 0.2 in the last 2 units of life; the pulse adds up to 0.3 to the scale, peaking
    // once every half unit of frame.
    if ((double) p.frame < 2.0 && (int) ((double) p.frame * 5.0) % 2 == 0)
      return;
    Vector2 origin = new Vector2(1f, 1f);
    float pulse = p.frame * 2f;
    float phase = pulse - (float) (int) pulse;
    if ((double) phase < 0.100000001490116)
      origin += new Vector2(1f, 1f) * phase * 3f;
    else if ((double) phase < 0.200000002980232)
      origin += new Vector2(1f, 1f) * (0.2f - phase) * 3f;
    this.DrawFromTexture(p.loc, p.flags, origin, 0.0f, brite, brite, brite);
  }
}
