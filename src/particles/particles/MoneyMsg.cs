/*
 * A floating amount readout rises 100 units per second in Z for one unit of life and prints its
 * size as an integer price. It flickers and starts vertically stretched. It is hidden in
 * video-record mode or when the debug camera hides the HUD.
 */
using CharlieWin.particles;
using CharlieWin.text;
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles;

public class MoneyMsg : BaseParticle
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
    p.traj = new Vector3(0.0f, 0.0f, 100f);
    p.flags = flags;
    p.frame = 1f;
    p.size = size;
    base.Init(p, loc, traj, size, rotation, flags, owner);
  }

  public override void Draw(Particle p, float brite)
  {
    if (CharlieWin.debug.DebugMgr.vidRecordMode || CharlieWin.debug.DebugCam.hideHud)
      return;
    // Red and blue switch between 0.7 and 1.0 every 0.05, while green stays 1.
    float flash = (float) ((int) ((double) p.frame * 20.0) % 2 * 0.300000011920929 + 0.699999988079071);
    float stretch = 1f;
    // Vertical stretch is 3 at frame 1 and settles to 1 by frame 0.9.
    if ((double) p.frame > 0.899999976158142)
      stretch += (float) (((double) p.frame - 0.899999976158142) * 20.0);
    CharlieWin.text.Text.DrawPrice((int) p.size, ScrollManager.GetScreenLoc(p.loc), new Color(flash, 1f, flash, 1f), new Vector2(1f, stretch) * ScrollManager.cannedDepth[0] * 0.8f);
  }
}
