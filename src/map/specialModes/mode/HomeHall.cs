/*
 * Draws each existing player's icon over the hall, one 1280-wide section apart, and turns on home
 * doors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

using MapEdit.map;
using CharlieWin.particles;
using CharlieWin.character;
using CharlieWin.netplay;
using CharlieWin.draw;
using CharlieWin.sfx;

using CharlieWin.map.bucket;
using CharlieWin.debug;

namespace CharlieWin.map.specialModes.mode {
    public class HomeHall : SpecialMode {
        public override void Init() {
            base.Init();
        }
        internal override void DrawFore() {
            SpriteTools.BeginAlpha();

            for (int i=0;i<4;i++) {
                Character c = Game1.character[i];
                if (c.exists) {
                    Player p = Game1.gamerPlayerMap.GetPlayer(c);
                    if (p != null) {
                        // Example: player 0's icon sits at map X 1920 and player 3's at X 5760,
                        // both at Y 300.
                        p.DrawIcon(MapEdit.ScrollManager.GetScreenLoc(new Vector2(i * 1280 + 1280+640, 300), 0), c, 1f, false);
                    }
                }
            }

            SpriteTools.End();

            base.DrawFore();
        }
        internal override bool GetHomeDoors() { return true; }
    }
}
