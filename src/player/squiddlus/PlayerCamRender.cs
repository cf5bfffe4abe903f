/*
 * Keeps one 200x340 off-screen render target per character slot and fills it with the phone panel
 * that character's player has up: level-up first, then email, then camera phone. Prepare paints
 * the targets, and Draw and BasicDraw copy a target to the screen inside the caller's sprite
 * batch. Active reports whether any slot shows a fully opaque panel or a camera frame to prepare.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CharlieWin.text;
using CharlieWin.character;
using CharlieWin.sfx;

namespace CharlieWin.player.squiddlus
{
    public class PlayerCamRender
    {
        /// <summary>
        /// Indexed by character ID. Prepare skips any character whose ID is not below the array
        /// length.
        /// </summary>
        RenderTarget2D[] rTarg;
        
        /// <summary>
        /// Two-part texts, built once in the constructor and read through these public fields.
        /// </summary>
        public StringBuilder[] alreadyGotStr;
        public StringBuilder[] noInvRoomStr;
        public StringBuilder[] gotStr;
        public StringBuilder[] cashStr;
        public StringBuilder[] followersStr;

        public PlayerCamRender(GraphicsDevice gd)
        {
            this.rTarg = new RenderTarget2D[4];
            for (int a = 0; a < 4; a++)
            {
                rTarg[a] = new RenderTarget2D(gd, 200, 340);
            }

            alreadyGotStr = new StringBuilder[] { new StringBuilder(CharlieText.pc_already_got_1), new StringBuilder(CharlieText.pc_already_got_2) };
            noInvRoomStr = new StringBuilder[] { new StringBuilder(CharlieText.pc_no_room_1), new StringBuilder(CharlieText.pc_no_room_2) };
            gotStr = new StringBuilder[] { new StringBuilder(CharlieText.pc_got_1), new StringBuilder(CharlieText.pc_got_2) };
            cashStr = new StringBuilder[] { new StringBuilder(CharlieText.pc_cash_1), new StringBuilder(CharlieText.pc_cash_2) };
            followersStr = new StringBuilder[] { new StringBuilder(CharlieText.pc_followers_1), new StringBuilder(CharlieText.pc_followers_2) };
        }

        public void Prepare(GraphicsDevice gd, RenderTarget2D mainTarg)
        {
            // The if/else chain renders one panel per target: level-up wins over email, which wins
            // over the camera phone. When no panel qualifies, the target keeps whatever was drawn
            // into it last.
            for (int a = 0; a < 4; a++)
            {
                Character me = Game1.character[a];

                if (me.exists && me.ID < rTarg.Length)
                {
                    Player p = Game1.gamerPlayerMap.GetPlayer(me);
                    if (p == null) continue;

                    if (p.levUp.alpha > 0 && p.levUp.active)
                    {
                        gd.SetRenderTarget(rTarg[me.ID]);
                        SpriteTools.BeginAlpha();
                        p.levUp.Prepare(me, mainTarg);
                        SpriteTools.End();
                    }
                    else if (p.email.alpha > 0 && p.email.active)
                    {
                        gd.SetRenderTarget(rTarg[me.ID]);
                        SpriteTools.BeginAlpha();
                        p.email.Prepare(mainTarg);
                        SpriteTools.End();
                    }
                    else if (p.camPhone.alpha > 0 && p.camPhone.GetRTargPrepare())
                    {
                        gd.SetRenderTarget(rTarg[me.ID]);
                        SpriteTools.BeginOpaque();
                        p.camPhone.Prepare(me, mainTarg);
                        SpriteTools.End();
                    }
                }
            }
        }

        /// <summary>
        /// The thresholds differ from Prepare's. Level-up and email count only once alpha reaches
        /// 1, while Prepare renders them at any alpha above 0. The loop returns at the first slot
        /// that matches.
        /// </summary>
        internal bool Active()
        {
            for (int a = 0; a < 4; a++)
            {
                if (Game1.character[a].exists)
                {
                    Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[a]);

                    // Checks for null here, as Prepare does.
                    if ( p!=null && ( (p.camPhone.GetRTargPrepare()) || ((p.levUp.active) && (p.levUp.alpha >= 1)) || ((p.email.active) && (p.email.alpha >= 1)) ) )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the top-left 100x170 quarter of the target at double scale, cropped from the top
        /// by scroll: scroll 0.5 gives source y 85 and height 85. It ends the caller's batch, draws
        /// two half-transparent copies rotated 0.015 either side of r, and leaves an alpha batch
        /// open for the caller to end.
        /// </summary>
        public void Draw(int ID, Vector2 loc, float r, float scale, float scroll)
        {
            SpriteTools.End();

            SpriteTools.BeginOpaque();
            SpriteTools.sprite.Draw(rTarg[ID], loc,
                new Rectangle(0, (int)(scroll * 170), 100, 170 - (int)(scroll * 170)), new Color(0.8f, 0.8f, 0.8f, 0.5f),
                r - 0.015f, new Vector2(50, 85), scale * 2, SpriteEffects.None, 1);
            SpriteTools.End();

            SpriteTools.BeginAlpha();
            SpriteTools.sprite.Draw(rTarg[ID], loc,
                new Rectangle(0, (int)(scroll * 170), 100, 170 - (int)(scroll * 170)), new Color(0.8f, 0.8f, 0.8f, 0.5f),
                r + 0.015f, new Vector2(50, 85), scale * 2, SpriteEffects.None, 1);
        }
        /// <summary>
        /// Draws the whole target about its centre in an opaque batch, then reopens an alpha batch.
        /// The caller must have a batch open on entry, since the first step ends it.
        /// </summary>
        public void BasicDraw(int ID, Vector2 loc, float r, float scale, float scroll)
        {
            SpriteTools.End();

            SpriteTools.BeginOpaque();
            SpriteTools.sprite.Draw(rTarg[ID], loc,
                new Rectangle(0, 0, 200, 340), new Color(1f, 1f, 1f, 1f),
                r, new Vector2(100, 170), scale, SpriteEffects.None, 1);
            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }
    }
}
