/*
 * Scripts an encounter driven by a mode field and a frame clock. In mode 0 frame counts up: the
 * camera pans through two points and back, music and a laugh start, the actor named "one" is
 * swapped for a spawned monster, characters with defIdx 82 activate, and past 18 the mode switches
 * to 2. Mode 2 keeps characters inside a slanted right boundary every update. Every mode tallies
 * creatures 9 and 10 to fade two colour grades that SetGradients applies. For creature 10,
 * ThreeUpdate positions creatures 13 and 14 around it and drives their animations from its own.
 * ThreeUpdate sets mode 1 once that creature's hp drops below 0.
 */
using System;
using MapEdit;
using MapEdit.map;
using CharlieWin.character;
using CharlieWin.sfx;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.map.specialModes.mode
{
  public class OneMode : SpecialMode
  {
    /// <summary>
    /// Second camera stop for mode 0; catalog mode 10 is also given it as its destination.
    /// </summary>
    Vector2 auxVec;
    float auxZoom;
    /// <summary>
    /// Index into Game1.actorMgr.actor, found by name in Init; if several actors match, the last
    /// one wins.
    /// </summary>
    private int ONE_IDX;

    /// <summary>
    /// UpdateScroll and SetGoalArmsOff feed this target; Update eases armsOff toward it, and
    /// ThreeUpdate scales the result by amt when it places creatures 13 and 14.
    /// </summary>
    public Vector2 goalArmsOff;
    public Vector2 armsOff;
    /// <summary>
    /// Chosen by coin toss whenever creature 10 is idle. When true, creature 13 follows the strong
    /// attack and creature 14 shows its palm; when false, creature 14 runs the strike sequence
    /// instead.
    /// </summary>
    private bool iHand;

    /// <summary>
    /// Fade weights from 0 to 1 for the creature 9 and creature 10 colour grades.
    /// </summary>
    private float twoColor;
    private float threeColor;

    //-------------------------------------------------------------
    internal override bool GetBlockAI()
    {
      return mode == 0;
    }


    //-------------------------------------------------------------
    public override bool CanShowInv(int ID)
    {
      return mode != 0;
    }


    //-------------------------------------------------------------
    public override void Init()
    {
      origVec = ScrollManager.scroll;
      origZoom = ScrollManager.zoom;

      destVec = new Vector2(5505, 277);
      destZoom = -8;
      twoColor = 0;
      threeColor = 0;

      auxVec = new Vector2(5505, 860);
      auxZoom = -10;

      frame = 0;

      Game1.map.specialModeMgr.catalog.mode[10].destVec = auxVec;
      Game1.map.specialModeMgr.catalog.mode[10].destZoom = auxZoom;

      for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
      {
        if (Game1.actorMgr.actor[i].exists && Game1.actorMgr.actor[i].mDef.name == "one")
        {
          ONE_IDX = i;
        }
      }

      Music.SetMusic(-1);

      // Canvas transitions to the left are turned off while this mode runs.
      Game1.map.transMgr.canTransLeft = false;
      mode = 0;

      base.Init();
    }


    //-------------------------------------------------------------
    internal override bool GetCinemaBars()
    {
      if (this.mode == 0)
        return true;
      else if (this.mode == 1)
        return true;

      return false;
    }


    //-------------------------------------------------------------
    public override int GetCharMove(int ID)
    {
      // lets us move during the first segment
      if (this.mode == 0)
        return 3;

      return 0;
    }


    //-------------------------------------------------------------
    internal override void DrawBack()
    {
      if (frame < 5)
      {
        Vector2 v = ScrollManager.GetScreenLoc(new Vector2(5504, 278), 0);
        Game1.map.glowMgr.Add(1, v, 0.5f, 0.5f, 0.5f, 1, -1);
      }

      base.DrawBack();
    }


    //-------------------------------------------------------------
    public override bool IsAnimatedInvUse()
    {
      return mode != 0;
    }


    //-------------------------------------------------------------
    internal override bool GetBucketBlock()
    {
      return this.mode == 0;
    }


    //-------------------------------------------------------------
    internal override void UpdateScroll()
    {
      if (this.mode == 0)
      {
        // Camera timeline in frame units: 0 to 2 ease to destVec, 2 to 7 hold, 7 to 12 ease to
        // auxVec, 12 to 14 hold, 14 to 18 ease back, then rest on origVec. Once Update moves to
        // mode 2 after 18, nothing here sets the camera.
        if (frame < 2)
        {
          // transition to first portion of the mode
          ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame / 2);
          ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 2);
        }
        else if (frame < 7)
        {
          ScrollManager.scroll = destVec;
          ScrollManager.zoom = destZoom;
        }
        else if (frame < 12)
        {
          ScrollManager.scroll = destVec + (auxVec - destVec) * Trig.GetCosProg((frame - 7) / 5);
          ScrollManager.zoom = destZoom + (auxZoom - destZoom) * Trig.GetCosProg((frame - 7) / 5);
        }
        else if (frame < 14)
        {
          ScrollManager.scroll = auxVec;
          ScrollManager.zoom = auxZoom;
        }
        else if (frame < 18)
        {
          // The progress argument falls from 1 at frame 14 to 0 at frame 18, so this leg runs from
          // auxVec back to origVec.
          ScrollManager.scroll = origVec + (auxVec - origVec) * Trig.GetCosProg((18 - frame) / 4);
          ScrollManager.zoom = origZoom + (auxZoom - origZoom) * Trig.GetCosProg((18 - frame) / 4);
        }
        else
        {
          ScrollManager.scroll = origVec;
          ScrollManager.zoom = origZoom;
        }
      }
    }


    //-------------------------------------------------------------
    internal override void DrawFore()
    {
      if (frame < 5)
      {
        Vector2 v = new Vector2(5504, 278);
        Game1.map.glowMgr.Add(1, v, 0.5f, 0.5f, 0.5f, 1, -1);
      }

      base.DrawFore();
    }


    //-------------------------------------------------------------
    public override void Update()
    {
      float prevFrame;

      if (this.mode == 0)
      {
        prevFrame = frame;
        frame += Game1.frameTime;

        // Each threshold test pairs prevFrame with frame so its block fires only on the update
        // that crosses it.
        if (frame > 2 && prevFrame <= 2)
        {
          Music.SetMusic(23);
          Game1.actorMgr.actor[ONE_IDX].SetAnim("sitactivate", Game1.clothes);
          Sound.PlaySnd(Sound.Category.Vox, "onelaugh");
        }

        if (prevFrame < 5 && frame >= 5)
        {
          Game1.actorMgr.actor[ONE_IDX].exists = false;
          // The monster is spawned 466.41 down in Y from the actor it replaces; a result of -1
          // means nothing was made, and the animation setup is skipped.
          int monster = map.bucket.Bucket.MakeMonster("one", Game1.actorMgr.actor[ONE_IDX].loc + new Vector3(0, 466.41f, 0), "one");
          if (monster > -1)
          {
            Game1.character[monster].cAnim.SetAnimation("sitjump");
            Game1.character[monster].face = 0;
          }
        }

        if (prevFrame < 10 && frame >= 10)
        {
          for (int i = 0; i < Game1.character.Length; i++)
          {
            if (Game1.character[i].exists && Game1.character[i].defIdx == 82)
            {
              Game1.character[i].cAnim.SetAnimation("activate", true);
              Game1.character[i].face = 0;
            }
          }
        }

        // Past 18, bossInFrame is cleared on the defIdx 82 characters every update until the mode
        // changes, which happens in the same update.
        if (frame > 18)
        {
          for (int i = 0; i < Game1.character.Length; i++)
          {
            if (Game1.character[i].exists && Game1.character[i].defIdx == 82)
            {
              Game1.character[i].bossInFrame = false;
            }
          }

          mode = 2;
        }
      }
      else if (this.mode == 2)
      {
        // Mode 2 boundary: minX = 7728 - 372 * (Y - 635) / 641, so Y 635 gives 7728 and Y 1276
        // gives 7356, slanting left as Y grows.
        for (int i = 0; i < Game1.character.Length; i++)
        {
          Character c = Game1.character[i];
          if (!c.exists)
            continue;

          // Characters with defIdx 84 are pinned 800 past the boundary, face 0, and move only in Y
          // by their own trajectory.
          if (c.defIdx == 84)
          {
            float x = (Game1.character[i].loc.Y - 635) / 641;
            float minX = 7728 + -372 * x;

            c.loc.X = minX + 800;
            c.face = 0;

            c.loc.Y += Game1.frameTime * c.traj.Y;
          }
          else
          {
            float x = (c.loc.Y - 635) / 641;
            float minX = 7728 + -372 * x;

            // Every other character is pushed back to the boundary if it crosses it, and any Y
            // below 600 jumps to 800.
            if (c.loc.X > minX)
              c.loc.X = minX;

            if (c.loc.Y < 600)
              c.loc.Y = 800;
          }
        }
      }

      // Mode 1 has no branch above, so its frame stays still; only this tally and the fades below
      // run there.
      bool twoIn = false;
      bool threeIn = false;

      for (int i = 0; i < Game1.character.Length; i++)
      {
        if (!Game1.character[i].exists)
          continue;

        if (Game1.character[i].creature == 10)
        {
          threeIn = true;
          // ThreeUpdate runs once per live creature 10, with that creature as the anchor for its
          // arms.
          ThreeUpdate(Game1.character[i]);
        }
        else if (Game1.character[i].creature == 9)
        {
          twoIn = true;
        }
      }

      if (twoIn)
      {
        // Each weight moves by frameTime per update and is clamped, so a full fade in or out takes
        // frame times summing to 1.
        if (twoColor < 1)
        {
          twoColor += Game1.frameTime;
          if (twoColor > 1)
            twoColor = 1;
        }
      }
      else
      {
        if (twoColor > 0)
        {
          twoColor -= Game1.frameTime;
          if (twoColor < 0)
            twoColor = 0;
        }
      }

      if (threeIn)
      {
        if (threeColor < 1)
        {
          threeColor += Game1.frameTime;
          if (threeColor > 1)
            threeColor = 1;
        }
      }
      else
      {
        if (threeColor > 0)
        {
          threeColor -= Game1.frameTime;
          if (threeColor < 0)
            threeColor = 0;
        }
      }

      // Closes frameTime * 10 of the gap each update; with frameTime 0.016, 16% of the distance is
      // covered.
      armsOff += (goalArmsOff - armsOff) * Game1.frameTime * 10;

      base.Update();
    }


    //-------------------------------------------------------------
    internal override bool GetHideHUD()
    {
      if (this.mode == 0)
        return true;
      else if (this.mode == 1)
        return true;

      return false;
    }


    //-------------------------------------------------------------
    internal void SetGoalArmsOff(Vector2 off)
    {
      goalArmsOff = off;
    }


    //-------------------------------------------------------------
    internal override void SetGradients(MapFX mapFx)
    {
      // At full weight, creature 9 lowers gamma by 0.1; creature 10 lowers gamma by 0.15, raises
      // brite by 0.5 and cuts sat by 0.55. The two stack when both are present.
      mapFx.gamma -= twoColor * 0.1f;
      mapFx.brite += twoColor * 0.2f;
      mapFx.bR += twoColor * 0.1f;

      mapFx.gamma -= threeColor * 0.15f;
      mapFx.brite += threeColor * 0.5f;
      mapFx.tR += threeColor * 0.25f;
      mapFx.tB += threeColor * 0.25f;
      mapFx.sat -= threeColor * 0.55f;

      base.SetGradients(mapFx);
    }


    //-------------------------------------------------------------
    private void ThreeUpdate(Character c)
    {
      // Sways with the map's delta: cos on X, half-size sin on Z. Creature 13 uses it at 100 and
      // creature 14 at -150, so they swing opposite each other.
      Vector3 beamVec = new Vector3((float)Math.Cos(Game1.Map().delta),
          0, 0.5f * (float)Math.Sin(Game1.Map().delta));

      if (c.godzillaDieFrame > 0)
      {
        Music.SetMusic(-1);
      }

      // Loops over every slot without an exists check; the branches below match on creature number
      // only.
      for (int j = 0; j < Game1.character.Length; j++)
      {
        if (Game1.character[j].creature == 10)
        {
          Game1.character[j].loc.Z = 0;

          if (Game1.character[j].cAnim.animName == "idle")
          {
            iHand = Rand.CoinToss(0.5f);
          }

          // Once hp is below 0 the mode goes to 1 and "die" is set on each call. After
          // godzillaDieFrame passes 5, creatures 13 and 14 are removed.
          if (Game1.character[j].hp < 0)
          {
            if (mode != 1)
              mode = 1;
            Game1.character[j].cAnim.SetAnimation("die");

            if (Game1.character[j].godzillaDieFrame > 5)
            {
              for (int k = 0; k < Game1.character.Length; k++)
              {
                if (Game1.character[k].exists)
                {
                  if (Game1.character[k].creature == 13)
                    Game1.character[k].exists = false;

                  if (Game1.character[k].creature == 14)
                    Game1.character[k].exists = false;
                }
              }
            }
          }
        }
        else if (Game1.character[j].creature == 13)
        {
          bool strike = false;
          bool slam = false;
          bool slamLand = false;

          Vector2 outVec = new Vector2();

          // animation trip wires to mess with the other guy
          if (c.cAnim.animName == "strong" && iHand)
          {
            // Key windows on the anchor's strong attack: keys 0-1 trigger strike, 2-6 slam, and 5
            // or more slamLand, so keys 5 and 6 set both.
            if (c.cAnim.key >= 0 && c.cAnim.key < 2)
            {
              strike = true;
            }

            if (c.cAnim.key >= 2 && c.cAnim.key < 7)
            {
              slam = true;
            }

            if (c.cAnim.key >= 5)
            {
              slamLand = true;
            }

            // prog is key plus the fraction of the current key played, capped at 1, so key 3
            // halfway through gives 3.5.
            float dur = Game1.charDef[c.defIdx].GetAnimation(c.cAnim.anim).getKeyFrameArray()[c.cAnim.key].duration;
            float prog = c.cAnim.frame / dur;
            if (prog > 1)
              prog = 1;

            prog += c.cAnim.key;

            float max = 500;

            // Reach along X: ramps 0 to 500 over prog 2 to 5, holds to 9, ramps back to 0 by 12.
            // For example, prog 3.5 gives 500 * 1.5 / 3 = 250.
            if (prog >= 2 && prog < 5)
            {
              outVec.X = max * (prog - 2) / 3;
            }
            else if (prog >= 5 && prog < 9)
            {
              outVec.X = max;
            }
            else if (prog >= 9 && prog < 12)
            {
              outVec.X = max * (12 - prog) / 3;
            }
          }

          // Each call advances at most one step of idle, strike, slam, slamland, and only when the
          // current animation matches the step's source.
          switch (Game1.character[j].cAnim.animName)
          {
            case "idle":
              if (strike)
                Game1.character[j].cAnim.SetAnimation("strike");
              break;
            case "strike":
              if (slam)
                Game1.character[j].cAnim.SetAnimation("slam");
              break;
            case "slam":
              if (slamLand)
                Game1.character[j].cAnim.SetAnimation("slamland");
              break;
          }

          // amt shrinks as reach grows; at 250 reach it is 0.5, which halves the sway and the
          // armsOff shift.
          float amt = 1;
          if (outVec.X > 0)
          {
            amt -= outVec.X / 500;
          }
          if (amt < 0) amt = 0;

          // Position is rebuilt from the anchor each call, and traj is zeroed, so nothing else
          // moves this character. Reach then shifts it left by 1.5 times, up to 750.
          Game1.character[j].loc = c.loc + (beamVec * 100 * amt) + new Vector3(-200, -100, 0);

          Game1.character[j].traj = new Vector3();
          Game1.character[j].state = 1;

          Game1.character[j].loc.X -= outVec.X * 1.5f;
          Game1.character[j].loc.Z -= outVec.Y;
          // Entry and death counters lower the arm along Z by 300 per unit of their value.
          if (c.godzillaInFrame > 0)
            Game1.character[j].loc.Z -= c.godzillaInFrame * 300;
          if (c.godzillaDieFrame > 0)
            Game1.character[j].loc.Z -= c.godzillaDieFrame * 300;

          Game1.character[j].loc.X += armsOff.X * amt;
          Game1.character[j].loc.Z -= armsOff.Y * amt;
        }
        else if (Game1.character[j].creature == 14)
        {
          bool strike = false;
          bool slam = false;
          bool slamLand = false;
          bool palmAttack = false;

          Vector2 outVec = new Vector2();

          // animation trip wires to mess with the other guy
          if (c.cAnim.animName == "special" && c.cAnim.key >= 13 && c.cAnim.key < 20)
          {
            palmAttack = true;
          }

          if (c.cAnim.animName == "strong")
          {
            if (iHand)
            {
              palmAttack = true;
            }
            else
            {
              if (c.cAnim.key >= 0 && c.cAnim.key < 2)
              {
                strike = true;
              }

              if (c.cAnim.key >= 2 && c.cAnim.key < 7)
              {
                slam = true;
              }

              if (c.cAnim.key >= 5)
              {
                slamLand = true;
              }

              float dur = Game1.charDef[c.defIdx].GetAnimation(c.cAnim.anim).getKeyFrameArray()[c.cAnim.key].duration;
              float prog = c.cAnim.frame / dur;
              if (prog > 1)
                prog = 1;

              prog += c.cAnim.key;

              float max = 500;

              if (prog >= 2 && prog < 5)
              {
                outVec.X = max * (prog - 2) / 3;
              }
              else if (prog >= 5 && prog < 9)
              {
                outVec.X = max;
              }
              else if (prog >= 9 && prog < 12)
              {
                outVec.X = max * (12 - prog) / 3;
              }
            }
          }

          switch (Game1.character[j].cAnim.animName)
          {
            case "idle":
              if (palmAttack)
                Game1.character[j].cAnim.SetAnimation("bare");
              if (strike)
                Game1.character[j].cAnim.SetAnimation("strike");
              break;
            case "bare":
              // Leaves the palm pose as soon as neither trigger holds.
              if (!palmAttack)
                Game1.character[j].cAnim.SetAnimation("bareout");
              break;
            case "strike":
              if (slam)
                Game1.character[j].cAnim.SetAnimation("slam");
              break;
            case "slam":
              if (slamLand)
                Game1.character[j].cAnim.SetAnimation("slamland");
              break;
          }

          float amt = 1;
          if (outVec.X > 0)
          {
            amt -= outVec.X / 500;
          }
          if (amt < 0) amt = 0;

          // Same placement as creature 13 but mirrored along the beam and offset to (-100, 100).
          Game1.character[j].loc = c.loc + (beamVec * -150 * amt) + new Vector3(-100, 100, 0);

          Game1.character[j].loc.X -= outVec.X * 1.5f;
          Game1.character[j].loc.Z -= outVec.Y;
          Game1.character[j].traj = new Vector3();
          Game1.character[j].state = 1;

          if (c.godzillaInFrame > 0)
            Game1.character[j].loc.Z -= c.godzillaInFrame * 300;
          if (c.godzillaDieFrame > 0)
            Game1.character[j].loc.Z -= c.godzillaDieFrame * 300;

          Game1.character[j].loc.X += armsOff.X * amt;
          Game1.character[j].loc.Z -= armsOff.Y * amt;
        }
      }
    }
  }
}
