/*
 * Represents one magic inventory entry whose ID indexes the character's stats.magic array; the
 * stored spell index is -1 or less when the entry is empty. Draw renders the spell icon, with a
 * coloured marker for each special slot it is assigned to. SetSlot moves the spell into one chosen
 * slot, and IsSlotted reports whether it sits in any of the first four.
 */
using CharlieWin.character;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.player.inv
{
    public class MagicItem
    {
        public float selFrame;
        /// <summary>
        /// Set to 0 on creation and to 0.3 whenever SetSlot assigns the spell.
        /// </summary>
        public float assignFrame;

        public int ID;
        public MagicItem(int ID)
        {
            this.ID = ID;
            this.assignFrame = 0f;
        }

        internal void Draw(Vector2 cVec, float tAlpha, Character me)
        {
            if (me.stats.magic[this.ID] <= -1)
            {
                return;
            }
            Color sColor = new Color(1f, 1f, 1f, 1f);
            // Each slot holding this spell gets a 128-pixel cell from attribsTex, two cells per
            // row; for example, slot 3 uses (896, 512). The last matching slot decides sColor,
            // which tints the icon.
            for (int n = 0; n < 4; n++)
            {
                if (me.stats.specialSlot[n]
                    == me.stats.magic[this.ID])
                {
                    Color c = Color.White;
                    switch (n)
                    {
                        case 2:
                            c = new Color(0f, 1f, 0f, 1f);
                            sColor = new Color(0.25f, 0.5f, 0f, 1f);
                            break;
                        case 3:
                            c = new Color(1f, 0f, 0f, 1f);
                            sColor = new Color(0.4f, 0f, 0f, 1f);
                            break;
                        case 0:
                            c = new Color(0.2f, 0.23f, 1f, 1f);
                            sColor = new Color(0.25f, 0.5f, 1f, 1f);
                            break;
                        case 1:
                            c = new Color(1f, 1f, 0f, 1f);
                            sColor = new Color(1f, 0f, 0f, 1f);
                            break;
                    }
                    CharlieWin.SpriteTools.sprite.Draw(
                        Game1.attribsTex, cVec, new Rectangle(768 + (n % 2) * 128, 384 + (n / 2) * 128, 128, 128), c, 0f,
                        new Vector2(64, 64), tAlpha * 0.6f, SpriteEffects.None, 1f);
                }
            }
            Rectangle q = new Rectangle();
            // The catalog row is defIdx + band * 5, so defIdx 2 in band 1 reads row 7. A spell
            // index out of range leaves q as an empty rectangle.
            int dx = me.defIdx + me.band * 5;
            int sx = me.stats.magic[this.ID];
            if (sx > -1 && sx < CharlieWin.magic.Magic.charSpellCatalog[dx].spell.Length)
            {
                q = CharlieWin.magic.Magic.charSpellCatalog[dx].spell[sx].sRect;
            }
            CharlieWin.SpriteTools.sprite.Draw(
                Game1.attribsTex, cVec, q,
                sColor, 0f,
                new Vector2(64, 64), tAlpha * 0.45f, SpriteEffects.None, 1f);
        }

        internal void SetSlot(int slot, Character me, Player p)
        {
            // Clears every slot holding this spell first, so after assignment it occupies only the
            // chosen slot, whose previous content is overwritten.
            for (int n = 0; n < me.stats.specialSlot.Length; n++)
            {
                if (me.stats.specialSlot[n]
                    == me.stats.magic[this.ID])
                {
                    me.stats.specialSlot[n] = -1;
                }
            }
            if (me.stats.magic[this.ID] > -1)
            {
                this.assignFrame = 0.3f;
                me.stats.specialSlot[slot] = me.stats.magic[this.ID];
                CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,
                    "fire");
                CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,
                    "zelem");
            }
            // Stats are flagged for network write only when NetSession reports host or client,
            // even if nothing was assigned.
            if (CharlieWin.netplay.NetSession.IsHost() || CharlieWin.netplay.NetSession.IsClient())
            {
                p.net.needsNetWriteStats = true;
            }
        }

        internal bool IsSlotted(Character me)
        {
            if (me.stats.magic[this.ID] > -1)
            {
                for (int b = 0; b < 4; b++)
                {
                    if (me.stats.specialSlot[b] == me.stats.magic[this.ID])
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
