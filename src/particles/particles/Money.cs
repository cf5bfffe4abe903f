/*
 * Dropped loot (coins, cash, gold, a watch and a ring, chosen by the flags constants) falls under
 * gravity with per-axis wall collision and bounces or settles by type. Once it has been out about
 * half a second, the nearest good-guy character within range pulls it in. Touching one within 90
 * units in X and Y pays size times that character's relic cash multiplier, spawns a MONEYMSG
 * particle showing the amount, and ends the particle. Lifetime is frame, counted down from 30–31,
 * and the last 2 seconds blink.
 */
using System;
using CharlieWin.character;
using CharlieWin.particles;
using CharlieWin.sfx;
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles;

public class Money : BaseParticle
{
  public const int TYPE_NICKEL = 0;
  public const int TYPE_CASH_WAD_1 = 1;
  public const int TYPE_CASH_WAD_2 = 2;
  public const int TYPE_CASH_1 = 3;
  public const int TYPE_CASH_2 = 4;
  public const int TYPE_GOLD = 5;
  public const int TYPE_WATCH = 6;
  public const int TYPE_RING = 7;
  public const int TYPE_DIME = 8;
  public const int TYPE_QUARTER = 9;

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
    p.flags = flags;
    // Owner is forced to -1 whatever the argument is.
    p.owner = -1;
    p.frame = Rand.GetRandomFloat(30f, 31f);
    p.size = size;
    // Coins halve their horizontal launch speed. Bills and wads get a fast random spin, and the
    // watch and ring slower ones.
    switch (p.flags)
    {
      case 0:
      case 9:
      case 8:
        p.traj.X *= 0.5f;
        p.traj.Y *= 0.5f;
        break;
      case 1:
      case 2:
      case 3:
      case 4:
        p.rDir = Rand.GetRandomFloat(-5f, 5f);
        break;
      case 6:
        p.rDir = Rand.GetRandomFloat(-1f, 1f);
        break;
      case 7:
        p.rDir = Rand.GetRandomFloat(-2f, 2f);
        break;
    }
    base.Init(p, loc, traj, size, rotation, flags, owner);
  }

  public override void Update(Particle p)
  {
    float frameTime = Game1.frameTime;
    float frame = p.frame;
    // Highway and brooms modes scroll the world, so loose money slides left at the same speed.
    if (Game1.map.specialModeMgr.IsHighway() || Game1.map.specialModeMgr.IsBrooms())
      p.loc.X -= Game1.frameTime * Game1.map.specialModeMgr.HighwaySpeed();
    float ground = Game1.Map().GetGround(p.loc);
    if (!p.grounded)
    {
      // Gravity is 2400 units per second squared while airborne.
      p.traj.Z -= frameTime * 2400f;
      Vector3 loc = p.loc;
      // Moves one axis at a time, so a wall blocks only the axis that hit it while the other still
      // slides.
      p.loc.X += p.traj.X * frameTime;
      if (Game1.Map().TestCol(p.loc))
      {
        p.loc.X = loc.X;
        // If the reverted position still collides and the floor is lava, the money is removed at
        // once.
        if (Game1.map.specialModeMgr.GetFloorIsLava() && Game1.Map().TestCol(p.loc))
        {
          p.exists = false;
          return;
        }
      }
      p.loc.Y += p.traj.Y * frameTime;
      if (Game1.Map().TestCol(p.loc))
        p.loc.Y = loc.Y;
      p.loc.Z += p.traj.Z * frameTime;
      p.rotation += p.rDir * frameTime;
      switch (p.flags)
      {
        case 0:
        case 5:
        case 8:
        case 9:
          // Coins and gold reflect their full vertical speed. After their first second (frame
          // below 29) horizontal drift stops, but this branch never sets grounded.
          if ((double) p.loc.Z < (double) ground)
          {
            p.traj.Z = -p.traj.Z;
            p.loc.Z = ground;
            if ((double) p.frame < 29.0)
            {
              p.traj.X = p.traj.Y = 0.0f;
              break;
            }
            break;
          }
          break;
        case 3:
        case 4:
          // Bills fall no faster than 400. Each time frame * 2 crosses a whole number, there is a
          // 60% chance of a new sideways drift and tilt; for example, frame 30.52 to 30.49 maps 61
          // to 60.
          if ((double) p.traj.Z < -400.0)
          {
            p.traj.Z = -400f;
            if ((int) ((double) p.frame * 2.0) != (int) ((double) frame * 2.0) && Rand.CoinToss(0.6f))
            {
              p.traj.X = Rand.GetRandomFloat(-600f, 600f);
              p.rDir = Rand.GetRandomFloat(-1f, 1f);
              p.rotation = Rand.GetRandomFloat(-1f, 1f);
            }
          }
          if ((double) p.loc.Z < (double) ground)
          {
            p.loc.Z = ground;
            p.traj = new Vector3();
            p.grounded = true;
            p.rotation = 0.0f;
            break;
          }
          break;
        case 6:
        case 7:
          if ((double) p.loc.Z < (double) ground)
          {
            // Watch and ring keep 20% of their vertical speed on contact and are marked grounded
            // when it is under 100.
            p.traj.Z *= 0.2f;
            p.loc.Z = ground;
            if ((double) p.traj.Z < 100.0)
            {
              p.grounded = true;
              p.traj = new Vector3();
              break;
            }
            break;
          }
          break;
        default:
          // Wads and any other type stop dead on first contact.
          if ((double) p.loc.Z < (double) ground)
          {
            p.loc.Z = ground;
            p.traj = new Vector3();
            p.grounded = true;
            p.rotation = 0.0f;
            break;
          }
          break;
      }
    }
    // Collection and attraction start only once frame drops below 29.5, so fresh drops scatter
    // first.
    if ((double) p.frame < 29.5)
    {
      float nearestDist = 0.0f;
      int nearestIndex = -1;
      // Only the first four character slots are checked.
      for (int i = 0; i < 4; ++i)
      {
        Character character = Game1.character[i];
        if (character.exists && character.team == Character.Team.GoodGuys)
        {
          Vector2 offset = new Vector2(character.loc.X - p.loc.X, character.loc.Y - p.loc.Y);
          if ((double) offset.X > -90.0 && (double) offset.X < 90.0 && (double) offset.Y > -90.0 && (double) offset.Y < 90.0)
          {
            // The pickup test is a 180-unit square around the character in X and Y, ignoring
            // height.
            Sound.PlaySpre(11);
            float cash = p.size * character.stats.relics.GetCashGet();
            // The message particle's size carries the cash amount times 100.
            Game1.pMan.AddParticle(ParticleCatalog.MONEYMSG, p.loc + new Vector3(0.0f, 50f, 50f), new Vector3(), cash * 100f, 0.0f, 90, 0);
            Game1.gamerPlayerMap.GetPlayer(character)?.AddCash(cash);
            // A negative frame makes the countdown below end the particle in this same update, and
            // break stops later characters from also collecting it.
            p.frame = -1f;
            break;
          }
          // Uses Manhattan distance |dx| + |dy|; among characters within 400, the smallest
          // distance wins.
          float dist = ((double) offset.X < 0.0 ? -offset.X : offset.X) + ((double) offset.Y < 0.0 ? -offset.Y : offset.Y);
          if ((double) dist < 400.0)
          {
            if (nearestIndex == -1)
            {
              nearestIndex = i;
              nearestDist = dist;
            }
            else if ((double) dist < (double) nearestDist)
            {
              nearestDist = dist;
              nearestIndex = i;
            }
          }
        }
      }
      if (nearestIndex > -1)
      {
        // Horizontal pull adds 10 times the offset per second, while vertical speed is reset to
        // aim 300 above the character.
        p.traj += (Game1.character[nearestIndex].loc - p.loc) * Game1.frameTime * 10f;
        p.traj.Z = Game1.character[nearestIndex].loc.Z + 300f - p.loc.Z;
        // Resting money is lifted 1 unit and made airborne again, so the physics branch carries it
        // toward the character.
        if (p.grounded || (double) p.loc.Z <= (double) ground + 1.0)
        {
          p.grounded = false;
          p.loc.Z = ground + 1f;
          p.traj.Z = 100f;
        }
      }
    }
    p.frame -= frameTime;
    if ((double) p.frame >= 0.0)
      return;
    p.exists = false;
  }

  public override void Draw(Particle p, float brite)
  {
    // In the last 2 seconds the sprite is skipped whenever int(frame * 5) is even, blinking every
    // 0.2 s.
    if ((double) p.frame < 2.0 && (int) ((double) p.frame * 5.0) % 2 == 0)
      return;
    int slot = 0;
    Vector2 origin = new Vector2(1f, 1f);
    float rotation = 0.0f;
    float shade = 1f;
    switch (p.flags)
    {
      case 0:
      case 8:
      case 9:
        // cos(frame * 9) fakes a coin spin. Its magnitude scales the width, and its sign picks the
        // front (109) or back (110) sprite with brightness from 0.5 to 1.
        float coinSpin = (float) Math.Cos((double) p.frame * 9.0);
        if ((double) coinSpin > 0.0)
        {
          origin.X = coinSpin;
          shade = (float) ((double) coinSpin * 0.5 + 0.5);
          slot = 109;
          // Near face-on (cosine above 0.9) a glow of up to 0.1 strength flashes.
          if ((double) coinSpin > 0.899999976158142)
            Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(p.loc), ((float) ((double) coinSpin - 0.899999976158142) * 1f), ((float) ((double) coinSpin - 0.899999976158142) * 1f), ((float) ((double) coinSpin - 0.899999976158142) * 1f), ScrollManager.cannedDepth[0] * ((float) ((double) coinSpin - 0.899999976158142) * 2f));
        }
        else
        {
          origin.X = (float) (0.0 - (double) coinSpin);
          slot = 110;
          shade = (float) ((0.0 - (double) coinSpin) * 0.5 + 0.5);
        }
        // Nickels draw at 0.75 and dimes at 0.5 of quarter size.
        switch (p.flags)
        {
          case 0:
            origin *= 0.75f;
            break;
          case 8:
            origin *= 0.5f;
            break;
        }
        break;
      case 1:
        slot = 111;
        rotation = p.rotation;
        origin *= 0.7f;
        break;
      case 2:
        slot = 112;
        rotation = p.rotation;
        origin *= 0.7f;
        break;
      case 3:
        slot = 113;
        rotation = p.rotation;
        origin *= 0.7f;
        break;
      case 4:
        slot = 114;
        rotation = p.rotation;
        origin *= 0.7f;
        break;
      case 5:
        // Gold spins the same way but without shading or glow.
        float goldSpin = (float) Math.Cos((double) p.frame * 9.0);
        if ((double) goldSpin > 0.0)
        {
          origin.X = goldSpin;
          slot = 115;
          break;
        }
        origin.X = (float) (0.0 - (double) goldSpin);
        slot = 116;
        break;
      case 6:
        slot = 118;
        break;
      case 7:
        slot = 117;
        break;
    }
    // phase is the fractional part of frame * 2 and falls as frame counts down. From phase 0.2 to
    // 0.1 the scale rises to +0.3, then returns to 0 by phase 0, giving a 0.05-second throb every
    // half second.
    float pulse = p.frame * 2f;
    float phase = pulse - (float) (int) pulse;
    if ((double) phase < 0.100000001490116)
      origin += new Vector2(1f, 1f) * phase * 3f;
    else if ((double) phase < 0.200000002980232)
      origin += new Vector2(1f, 1f) * (0.2f - phase) * 3f;
    this.DrawFromTexture(p.loc, slot, origin, rotation, brite * shade, brite * shade, brite * shade);
  }
}
