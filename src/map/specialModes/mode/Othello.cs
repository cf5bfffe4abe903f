/*
 * Runs a staged fight with two phantom characters and a dark/light flip. In mode 0 frame counts
 * up: the camera pans in, the two phantoms emerge at frames 1 and 3, and at 11 the mode moves to
 * 2. Mode 2 counts frame down from a random 5 to 15 and flips otherlloMode at zero. Both
 * SetGradients and GetMusicFilter cross-fade during the last unit before each flip. When no
 * phantom is left at a flip, mode 1 counts frame up to 5 and then calls specialModeMgr.Init(80).
 */
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.draw;
using MapEdit.map;

namespace CharlieWin.map.specialModes.mode
{
  public class Othello : SpecialMode
  {
    /// <summary>
    /// 0 is the dark side and 1 the light side; GetOthelloMode reports it as 1 or 2.
    /// </summary>
    int otherlloMode;

    //-------------------------------------------------------------
    public override void Init()
    {
      frame = 0;
      mode = 0;
      otherlloMode = 0;

      origVec = MapEdit.ScrollManager.scroll;
      origZoom = MapEdit.ScrollManager.zoom;

      destVec = new Vector2(6703, -141);
      destZoom = -15;

      Game1.map.specialModeMgr.catalog.mode[10].destVec = destVec;
      Game1.map.specialModeMgr.catalog.mode[10].destZoom = destZoom;

      base.Init();
    }


    //-------------------------------------------------------------
    internal override void SetGradients(MapFX mapFx)
    {
      float atten = 1;
      if (this.mode == 0)
        atten = frame;

      float darkAmt = 0;
      float lightAmt = 0;

      // 0 == dark
      // 1 == light
      if (this.mode == 0)
      {
        // The intro grade starts at frame 10 and grows by one per unit after it; at 10.5 it is
        // 0.5.
        atten = frame < 10 ? 0 : frame - 10;
        darkAmt = 1;
      }
      else if (this.mode == 2)
      {
        switch (otherlloMode)
        {
          case 0:
            darkAmt = 1;
            // The last unit before a flip cross-fades: at frame 0.25 in dark, darkAmt is 0.25 and
            // lightAmt 0.75.
            if (frame < 1)
            {
              darkAmt = frame;
              lightAmt = 1 - frame;
            }
            break;
          case 1:
            lightAmt = 1;
            if (frame < 1)
            {
              lightAmt = frame;
              darkAmt = 1 - frame;
            }
            break;
        }
      }
      else if (this.mode == 1)
      {
        switch (otherlloMode)
        {
          case 0:
            darkAmt = 1;
            break;
          case 1:
            lightAmt = 1;
            break;
        }
        // Mode 1 shows the side last flipped to at full strength, fading out over its first unit
        // of frame.
        atten = 1 - frame;
        if (atten < 0) atten = 0;
      }

      darkAmt *= atten;
      lightAmt *= atten;

      mapFx.brite += darkAmt * 0.55f;
      mapFx.sat += darkAmt * -0.65f;
      mapFx.burnR += darkAmt * 1.85f;
      mapFx.burnG += darkAmt * 1.85f;
      mapFx.burnB += darkAmt * 1.85f;

      mapFx.brite += lightAmt * -.125f / 10;
      mapFx.gamma += lightAmt * -0.125f;
      mapFx.sat += lightAmt * -0.15f;
      mapFx.burnR += lightAmt * -0.125f;
      mapFx.burnG += lightAmt * -0.25f;
      mapFx.burnB += lightAmt * -0.25f;
      mapFx.tR += lightAmt * 0.75f;
      mapFx.tB += lightAmt * 0.75f;

      mapFx.sat += Rand.GetRandomFloat(-1, 1) * atten * 0.05f;

      // make the burst
      if (this.mode == 0)
      {
        // Burst envelope over frame: off before 2, ramps up from 2 to 4, holds to 8, ramps down by
        // 10. Scaled by 0.25 plus a random 0 to 0.25, it peaks between 0.25 and 0.5.
        float burstPower = 0;
        if (frame < 2)
        {
          burstPower = 0;
        }
        else if (frame < 4)
        {
          burstPower = (frame - 2) / 2;
        }
        else if (frame < 8)
        {
          burstPower = 1;
        }
        else if (frame < 10)
        {
          burstPower = (10 - frame) / 2;
        }

        burstPower = 0.25f * burstPower + burstPower * Rand.GetRandomFloat(0f, 0.25f);

        if (burstPower > 0)
          FXDraw.SetBurst(new Vector2(.5f, .5f) + Rand.GetRandomVec2(-1, 1, -1, 1) * 0.05f, burstPower);
      }
      else
      {
        // Later modes keep a faint flickering burst whose strength follows the already attenuated
        // side amounts.
        FXDraw.SetBurst(new Vector2(.5f, .5f), 0.1f * darkAmt * Rand.GetRandomFloat(.85f, 1) + 0.1f * lightAmt * Rand.GetRandomFloat(.85f, 1));
      }

      if (this.mode == 1)
      {
        // After the fade, brite and gamma keep climbing with frame until the mode hands off at 5.
        mapFx.brite += frame;
        mapFx.gamma += frame;
      }

      base.SetGradients(mapFx);
    }


    //-------------------------------------------------------------
    public override int GetOthelloMode()
    {
      return 1 + otherlloMode;
    }


    //-------------------------------------------------------------
    internal override bool GetGrindDraw()
    {
      return true;
    }


    //-------------------------------------------------------------
    internal override bool GetCinemaBars()
    {
      return mode == 0;
    }


    //-------------------------------------------------------------
    internal override bool GetHideHUD()
    {
      return mode == 0;
    }


    //-------------------------------------------------------------
    internal override void UpdateScroll()
    {
      if (this.mode == 0)
      {
        if (frame < 3)
        {
          MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg(frame / 3);
          MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg(frame / 3);
        }
        else if (frame < 8)
        {
          MapEdit.ScrollManager.scroll = destVec;
          MapEdit.ScrollManager.zoom = destZoom;
          // Raising origVec.X to at least 6000 makes the return pan end no further left than X
          // 6000.
          if (origVec.X < 6000)
            origVec.X = 6000;
        }
        else if (frame < 11)
        {
          // transition to end portion
          MapEdit.ScrollManager.scroll = origVec + (destVec - origVec) * Trig.GetCosProg((11 - frame) / 3);
          MapEdit.ScrollManager.zoom = origZoom + (destZoom - origZoom) * Trig.GetCosProg((11 - frame) / 3);
        }
      }

      base.UpdateScroll();
    }


    //-------------------------------------------------------------
    public override float GetMusicFilter()
    {
      if (this.mode == 2)
      {
        float darkAmt = 0;

        if (otherlloMode == 0)
        {
          // In dark, frame counts down, so the filter grows as the flip gets close; with frame
          // above 1 it stays at 0.
          if (frame < 1)
            darkAmt = 1 - frame;
        }
        else if (otherlloMode == 1)
        {
          // In light the filter holds at 0.3 and eases back toward 1 over the last unit; at frame
          // 0.5 it returns 0.65.
          darkAmt = 1;
          if (frame < 1)
            darkAmt = frame;
        }

        return 1 - darkAmt * .7f;
      }
      else
        return 1;
    }


    //-------------------------------------------------------------
    public override void Update()
    {
      switch (this.mode)
      {
        case 0:
          float prevFrame = frame;
          frame += Game1.frameTime;
          if (frame > 1 && prevFrame <= 1)
          {
            Game1.character[4].Init(new Vector3(6555, 496, 0), -1, "phantom", Character.Team.BadGuys);
            Game1.character[4].flags = "phantom";
            Game1.character[4].cAnim.SetAnimation("emerge");
            Game1.character[4].face = 0;
          }
          if (frame > 3 && prevFrame <= 3)
          {
            // music
            Music.SetMusic(39);

            Game1.character[5].Init(new Vector3(6876, 835, 0), -1, "darkphantom", Character.Team.BadGuys);
            Game1.character[5].flags = "darkphantom";
            Game1.character[5].cAnim.SetAnimation("emerge2");
            Game1.character[5].face = 0;
          }
          if (frame >= 11)
          {
            // unlock the map moving to the left
            Game1.map.xLim = -1;

            mode = 2;
            // Mode 2 uses frame as a countdown, seeded with a random duration.
            frame = Rand.GetRandomFloat(5, 15);
          }
          break;
        case 2:
          float prev = frame;
          frame -= Game1.frameTime;

          bool hasHim = false;
          // Scans from slot 4 on, where the phantoms were spawned. The phantom matching the
          // current side has bigMode reset to 0.
          for (int i = 4; i < Game1.character.Length; i++)
          {
            if (!Game1.character[i].exists)
              continue;

            switch (Game1.character[i].monsterDef)
            {
              case "phantom":
                hasHim = true;
                if (otherlloMode == 0)
                  Game1.character[i].bigMode = 0;
                break;
              case "darkphantom":
                hasHim = true;
                if (otherlloMode == 1)
                  Game1.character[i].bigMode = 0;
                break;
            }
          }

          // With no phantom left, the countdown is cut to 1 so the last-unit cross-fade still
          // plays before the flip.
          if (!hasHim && frame > 1)
            frame = 1;

          // Plays when frame crosses a multiple of 0.5: in light while above 2, in dark once below
          // 1.
          if (((otherlloMode == 1 && frame > 2) ||
              (otherlloMode == 0 && frame < 1)) && ((int)(prev * 2) != (int)(frame * 2)))
          {
            // spooky sound
            Sound.PlaySnd(Sound.Category.FX, "oldiecreep");
          }

          if (frame <= 0)
          {
            // flip to other segment of othello
            otherlloMode = (otherlloMode + 1) % 2;
            frame = Rand.GetRandomFloat(5, 15);

            // end it
            if (!hasHim)
            {
              mode = 1;
              frame = 0;
            }
          }
          break;
        case 1:
          frame += Game1.frameTime;
          if (frame > 5)
          {
            // Past 5 this is called on each update while this mode stays active.
            Game1.map.specialModeMgr.Init(80);
          }
          break;
      }

      base.Update();
    }
  }
}
