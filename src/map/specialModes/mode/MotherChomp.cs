/*
 * Runs a short scripted scene using three fixed character slots. One character is spawned and
 * walked to the right. When the scene clock crosses 5, a second character appears beside it and
 * grabs it, and a third is spawned in its place to play a falling animation. Update advances frame
 * only while no map transition is running, and UpdateScroll reads the same frame to pan onto the
 * walking character and then follow it. Once frame passes 15 the mode kills itself.
 */
using Microsoft.Xna.Framework;
using CharlieWin.character;

namespace CharlieWin.map.specialModes.mode
{
  public class MotherChomp : SpecialMode
  {
    /// <summary>
    /// Fixed slots in Game1.character: Init claims the first and hides the other two until the grab
    /// brings them in.
    /// </summary>
    const int SAW_IDX = 4;
    const int MOTHER_IDX = 5;
    const int CHAIR_IDX = 6;

    public override void Init()
    {
      origVec = MapEdit.ScrollManager.scroll;
      origZoom = MapEdit.ScrollManager.zoom;

      Game1.character[SAW_IDX].Init(new Vector3(1400, 800, 0), -1, "sawface", Character.Team.GoodGuys);
      Game1.character[MOTHER_IDX].exists = false;
      Game1.character[CHAIR_IDX].exists = false;
      frame = 0;
      mode = 2;

      base.Init();
    }


    internal override bool GetCinemaBars()
    {
      return true;
    }


    public override int GetCharMove(int ID)
    {
      return 3;
    }


    public override void Update()
    {
      // While a transition runs, the clock stays put and the pan start is re-captured, so the pan
      // in UpdateScroll begins from wherever the transition left the camera.
      if (Game1.map.transMgr.trans != 0)
      {
        origVec = MapEdit.ScrollManager.scroll;
        origZoom = MapEdit.ScrollManager.zoom;
      }
      else
      {
        float prevFrame = frame;

        frame += Game1.frameTime;
        if (frame < 1.9f)
        {
          Game1.character[SAW_IDX].face = 0;
        }
        else if (frame < 5)
        {
          // Steering works by setting key flags, so the character walks right, and also down until
          // its Y reaches 900.
          Game1.character[SAW_IDX].charKeys.keyRight = true;
          if (Game1.character[SAW_IDX].loc.Y < 900)
            Game1.character[SAW_IDX].charKeys.keyDown = true;
        }

        // Comparing against prevFrame makes this block run only on the one update that crosses 5.
        if (prevFrame <= 5 && frame > 5)
        {
          CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "hit");
          Game1.character[MOTHER_IDX].Init(
            Game1.character[SAW_IDX].loc + new Vector3(300, 0, 0), -1,
            "mother", Character.Team.BadGuys);
          Game1.character[MOTHER_IDX].flags = "mother";
          Game1.character[MOTHER_IDX].cAnim.SetAnimation("murder", true);
          Game1.character[MOTHER_IDX].face = 0;
          Game1.character[MOTHER_IDX].grabbing = SAW_IDX;
          Game1.character[SAW_IDX].grabbedBy = MOTHER_IDX;
          Game1.character[SAW_IDX].cAnim.SetAnimation("jhitgrabbed");
          Game1.character[CHAIR_IDX].Init(Game1.character[SAW_IDX].loc, -1, "sawface", Character.Team.GoodGuys);
          Game1.character[CHAIR_IDX].cAnim.SetAnimation("chairfall", true);
          Game1.character[CHAIR_IDX].face = 1;

          // make sure he's already locked if this happened in middle of screen
          if (Game1.map.xMin < 500)
            Game1.map.xMin = 500;
        }

        if (frame > 15)
          Kill();
      }
    }


    internal override bool GetHideHUD()
    {
      return true;
    }


    internal override bool GetGrindDraw()
    {
      return true;
    }


    /// <summary>
    /// At exactly frame 6 both this and GetNoForcedDolls return false.
    /// </summary>
    internal override bool GetForcedDolls()
    {
      if (frame > 6)
        return true;

      return false;
    }


    internal override bool GetNoForcedDolls()
    {
      if (frame < 6)
        return true;

      return false;
    }


    internal override void UpdateScroll()
    {
      if (Game1.map.transMgr.trans == 0)
      {
        // setup final scroll info
        destVec = new Vector2(Game1.character[SAW_IDX].loc.X, Game1.character[SAW_IDX].loc.Y - 150 - Game1.character[SAW_IDX].loc.Z);
        destZoom = -10;
        Game1.map.specialModeMgr.catalog.mode[10].destVec = destVec;
        Game1.map.specialModeMgr.catalog.mode[10].destZoom = destZoom;

        // For the first 2 units of frame the pan progress runs from 0 to 1; after that the camera
        // is pinned to the moving target.
        if (frame < 2)
        {
          MapEdit.ScrollManager.SetSmoothPan(origVec, origZoom, destVec, destZoom,
              frame / 2);
        }
        else if (frame < 5)
        {
          MapEdit.ScrollManager.scroll = destVec;
          MapEdit.ScrollManager.zoom = destZoom;
        }
        else
        {
          MapEdit.ScrollManager.scroll = destVec;
          MapEdit.ScrollManager.zoom = destZoom;
        }
      }
    }
  }
}
