/*
 * Turns a smashable prop into a carried item whose flags hold the prop type, used both to draw its
 * icon and to spawn it again. Use places the prop one unit beside the character, through the
 * network call on a client and directly otherwise. It then saves the home scene when GetHome
 * returns a value above -1, and returns 1 (DESTROY).
 */
namespace CharlieWin.loot.miscItems.miscItemDefs {
    using CharlieWin.character;
    using CharlieWin.map.specialModes.mode;
    using CharlieWin.netplay;
    using CharlieWin.player;
    using Microsoft.Xna.Framework;

    public class BreakDown : MiscItemDef
    {
        public BreakDown()
        {
            price = 0.25f;
            SetString(new string[] { CharlieText.item_prop, CharlieText.item_prop_1 });
            usable = true;
        }

        public override void DrawItem(Vector2 loc, float scale, MiscItem miscItem)
        {
            if (miscItem != null)
            {
                Game1.sMan.DrawSmashIcon(loc, miscItem.flags, 150f * scale);
            }
        }

        public override int Use(Character me, Player p, MiscItem miscItem)
        {
            if (NetSession.IsClient())
            {
                // Face 1 places the prop at +X and any other face at -X; for example, loc (10, 0,
                // 5) facing 1 gives (11, 0, 5).
                Game1.sMan.AddNetSmashable(me.loc + ((me.face == 1) ? new Vector3(1f, 0f, 0f) : new Vector3(-1f, 0f, 0f)), miscItem.flags);
            }
            else
            {
                Game1.sMan.AddSmashable(me.loc + ((me.face == 1) ? new Vector3(1f, 0f, 0f) : new Vector3(-1f, 0f, 0f)), miscItem.flags, true, -1);
            }
            if (Game1.map.specialModeMgr.GetHome() > -1)
            {
                ((Home)Game1.map.specialModeMgr.catalog.mode[0x54]).SaveScene();
            }
            return 1;
        }
    }
}
