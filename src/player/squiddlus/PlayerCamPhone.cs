/*
 * Runs a per-player camera-phone overlay as a timed mode machine. Update opens or closes the phone
 * from input, ramps the overlay alpha, and steps through framing, snapping and a result screen
 * before returning to framing. When a shot resolves, CamSpot.Click's result code decides whether a
 * relic, a generated clothing item or nothing goes into the player's inventory. Prepare crops the
 * framed part of the main render target into the viewfinder with crosshairs. Draw places and tilts
 * the phone beside the character and draws the overlay for the current mode. Activate must run
 * before framing so that shootVec starts at a sensible screen point.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.particles;

namespace CharlieWin.player.squiddlus
{
    /// <summary>
    /// One instance belongs to one Player, and the mode, frame and alpha are shared between Update,
    /// Draw and Prepare.
    /// </summary>
    public class PlayerCamPhone
    {
        /// <summary>
        /// Mode values stored in the mode field. VIEW leads to SNAP, then DONE, then one of the
        /// result modes, then RESET, and RESET returns to VIEW.
        /// </summary>
        public const int MODE_VIEW = 0;
        public const int MODE_SNAP = 1;
        public const int MODE_DONE = 2;
        public const int MODE_SUCCESS = 3;
        public const int MODE_FAIL = 4;
        public const int MODE_RESET = 5;
        public const int MODE_SUCCESS_ALREADY_GOT = 6;
        public const int MODE_SUCCESS_NO_ROOM = 7;
        public const int MODE_SUCCESS_CASH = 8;
        public const int MODE_SUCCESS_FOLLOWERS = 9;

        /// <summary>
        /// The owning player, used to reach its inventory, network flag, tutorial and sibling
        /// panels.
        /// </summary>
        private Player p;
        public bool active;
        /// <summary>
        /// Runs from 0 (hidden) to 1 (fully open). Update changes it at 10 per second, so a full
        /// open or close takes about 0.1 s.
        /// </summary>
        public float alpha;

        /// <summary>
        /// Screen-space centre of the viewfinder crop. It is clamped in VIEW mode and read by
        /// Prepare.
        /// </summary>
        private Vector2 shootVec;
        /// <summary>
        /// World position of the shot, captured at snap time so that later scrolling does not move
        /// the photo target.
        /// </summary>
        private Vector2 realPictureVec;
        /// <summary>
        /// Inventory index of the item the shot awarded, or -1 if none was added.
        /// </summary>
        private int camInv;

        private int mode;
        /// <summary>
        /// Seconds spent in the current mode. It is reset or wrapped at each transition, and Draw
        /// treats a negative value in VIEW as a fade-in from black.
        /// </summary>
        private float frame;

        public PlayerCamPhone(Player p)
        {
            this.p = p;
        }

        /// <summary>
        /// True only while the phone is open and framing, the only mode in which Prepare draws the
        /// live viewfinder.
        /// </summary>
        public bool GetRTargPrepare()
        {
            if (active)
            {
                return mode == MODE_VIEW;
            }
            return false;
        }

        /// <summary>
        /// Called once per game frame. It forces the phone closed outside game state 2, handles the
        /// close inputs while it is open and advances the mode machine. While it is closed, it
        /// listens for the open input and fades the alpha out.
        /// </summary>
        internal void Update(Character me)
        {
            if (GameStateManager.gameState != 2)
            {
                active = false; p.net.needsNetWriteStatus = true;
            }
            else if (active)
            {
                p.net.needsNetWriteStatus = true;
                // Any one of these keys closes the phone, as does the special-mode manager
                // refusing to show the inventory.
                if (
                    me.charKeys.keyGrab ||
                    me.charKeys.keySpecialB ||
                    me.charKeys.keyCamPhone
                    || !Game1.map.specialModeMgr.CanShowInv(me)
                    )
                {
                    Sound. PlaySnd(Sound.Category.FX, "phoneclick");
                    p.net.needsNetWriteStatus = true;
                    active = false;

                    // The "phoneout" animation is set only if "phone" is the current animation, so
                    // a character in another animation keeps it.
                    if (Game1.map.specialModeMgr.IsAnimatedInvUse())
                    {
                        if (me.cAnim.animName == "phone")
                        {
                            me.cAnim.SetAnimation("phoneout");
                        }
                    }
                    Sound.PlaySnd(Sound.Category.FX, "throw");
                }
                // Mode steps are skipped until the alpha reaches 1, so the machine waits during
                // the open ramp. It also waits after a snap sets the alpha to 0.91.
                if (alpha < 1f) { alpha += Game1.frameTime * 10f; if (alpha > 1f) { alpha = 1f; } }
                else switch (this.mode)
                {
                    case MODE_VIEW:
                        // Moves the aim at 500 screen pixels per second along the move input.
                        this.shootVec += me.charKeys.keyMove * Game1.frameTime * 500f;
                        MapEdit.ScrollManager.GetScreenLoc(me.loc);
                        // Keeps the crop centre at least 100 px from the left and right edges and
                        // 170 px from the top and bottom. That keeps the 200x340 frame
                        // (half-extents 100 and 170) inside the screen at the largest crop
                        // multiplier.
                        if (this.shootVec.X < 100) { this.shootVec.X = 100; }
                        if (this.shootVec.X > MapEdit.ScrollManager.screenSize.X - 100) { this.shootVec.X = MapEdit.ScrollManager.screenSize.X - 100; }
                        if (this.shootVec.Y < 170) { this.shootVec.Y = 170; }
                        if (this.shootVec.Y > MapEdit.ScrollManager.screenSize.Y - 170) { this.shootVec.Y = MapEdit.ScrollManager.screenSize.Y - 170; }
                        // Wraps every 2 s. Prepare uses frame*PI, so the viewfinder jitter makes
                        // one full circle per wrap.
                        this.frame += Game1.frameTime;
                        if (this.frame > 2) { this.frame -= 2; }
                        // Any one of these five inputs takes the photo.
                        if (
                            me.charKeys.keyAttack ||
                            me.charKeys.keyJump ||
                            me.charKeys.keySpecialX ||
                            me.charKeys.keySpecialA ||
                            me.charKeys.keyStrong
                            )
                        {
                            Sound.PlaySnd(Sound.Category.FX, "phonecam");
                            this.mode = MODE_SNAP;
                            // Setting alpha below 1 pauses the mode steps for a few frames while
                            // Update ramps it back up. During those frames Draw shows its black
                            // panel instead of the white snap flash.
                            this.alpha = 0.91f;
                            this.frame = 0;
                            // Converts the clamped screen aim to a world point at the first canned
                            // depth layer. That point is what CamSpot.Click tests.
                            realPictureVec = MapEdit.ScrollManager.GetRealLoc(this.shootVec, MapEdit.ScrollManager.cannedDepth[0]);
                        }
                        break;
                    case MODE_SNAP:
                        this.frame += Game1.frameTime;
                        // The white snap flash lasts 0.1 s before the shot is resolved.
                        if (this.frame > 0.1f) { this.frame = 0; this.mode = MODE_DONE; }
                        break;
                    case MODE_DONE:
                        this.frame += Game1.frameTime;
                        // The result is resolved after the 0.5 s slide-out animation that Prepare
                        // draws in DONE mode.
                        if (this.frame > 0.5f)
                        {
                            frame = 0;
                            // Inventory space is checked before the click, so CamSpot.Click can
                            // report -3 itself when there is no room.
                            bool spaceFound = p.inv.HasSpace();
                            int capRes = CamSpot.Click(p, realPictureVec, spaceFound);
                            camInv = -1;
                            // Codes above 100 encode a relic index. For example, 104 gives a Loot
                            // with relic 4.
                            if (capRes > 100)
                            {
                                CharlieWin.loot.Loot l = new CharlieWin.loot.Loot();
                                l.relic = capRes - 100;
                                camInv = p.inv.AddLoot(l);
                            }
                            else
                            {
                                // Codes 6 and 7 add nothing to the inventory; they only switch to
                                // the cash or followers result below.
                                if (capRes == 6 || capRes == 7)
                                {
                                }
                                else
                                    if (capRes >= 0)
                                    {
                                        // Clothing is generated one level above the current map
                                        // level. With map level 2, codes 0 to 2 give level 3 at
                                        // boost 1.
                                        int giveLevel = Game1.Map().level + 1;
                                        int giveRarity = 0;
                                        int giveBoost = 1;
                                        ClothesEdit.clothes.Clothes c;
                                        switch (capRes)
                                        {
                                            case 0: giveRarity = 0; c = Game1.clothes.GetRandomClothes(giveRarity, false, giveLevel); break;
                                            case 1: giveRarity = 1; c = Game1.clothes.GetRandomClothes(giveRarity, false, giveLevel); break;
                                            case 2: giveRarity = 2; c = Game1.clothes.GetRandomClothes(giveRarity, false, giveLevel); break;
                                            // Codes 3, 4 and anything in the default branch (5, or
                                            // 8 to 100) add another level and boost. So with map
                                            // level 2, code 3 gives a level-4 item of rarity 0 at
                                            // boost 2.
                                            case 3: giveLevel++; giveBoost++; giveRarity = 0; c = Game1.clothes.GetRandomClothes(giveRarity, false, giveLevel); break;
                                            case 4: giveLevel++; giveBoost++; giveRarity = 1; c = Game1.clothes.GetRandomClothes(giveRarity, false, giveLevel); break;
                                            default: giveLevel++; giveBoost++; giveRarity = 2; c = Game1.clothes.GetRandomClothes(giveRarity, false, giveLevel); break;
                                        }
                                        // A 25% chance of one extra boost point, so boost ends at
                                        // 1 to 3.
                                        if (Rand.CoinToss(0.25f)) { giveBoost++; }
                                        c.attribs.Randomize(giveLevel, giveRarity, giveBoost);
                                        c.SetRandomColor();
                                        camInv = p.inv.AddItem(c);
                                    }
                                    else if (capRes == -3) { camInv = -1; }
                            }
                            // The mode picked here depends only on the result code and camInv. Any
                            // code not listed, including relics and clothing, lands in the default
                            // branch.
                            switch (capRes)
                            {
                                case -2: this.mode = MODE_SUCCESS_ALREADY_GOT; break;
                                case -1: this.mode = MODE_RESET; break;
                                case 6: this.mode = MODE_SUCCESS_CASH;
                                    // The cash particle's value scales with the level factor for
                                    // the current map level, times 5.
                                    float cashPartVal = CharlieWin.character.CharStats.levelFac[Game1.Map().level];
                                    Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, new Vector3(), new Vector3(), cashPartVal * 5, 0, 4, me.ID);
                                    break;
                                case 7: this.mode = MODE_SUCCESS_FOLLOWERS;
                                    Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, new Vector3(), new Vector3(), CharStats.GetLevelXPValue(0, Game1.Map().level), 0, 2, me.ID);
                                    break;
                                case -3: this.mode = MODE_SUCCESS_NO_ROOM;
                                    break;
                                // SUCCESS is chosen only when an item was actually stored, which
                                // keeps camInv a valid index for Draw's invLoot lookup. Codes
                                // below -3 also reach this branch with camInv -1 and show the
                                // no-room result.
                                default: if (camInv > -1) { this.mode = MODE_SUCCESS; p.tut.ShowInvVis(); }
                                    else { this.mode = MODE_SUCCESS_NO_ROOM; }
                                    break;
                            }
                        }
                        break;
                    case MODE_SUCCESS:
                    case MODE_FAIL:
                    case MODE_SUCCESS_ALREADY_GOT:
                    case MODE_SUCCESS_NO_ROOM:
                    case MODE_SUCCESS_CASH:
                    case MODE_SUCCESS_FOLLOWERS:
                        this.frame += Game1.frameTime;
                        // Every result screen stays up for 2 s before RESET.
                        if (this.frame > 2)
                        {
                            this.mode = MODE_RESET;
                            this.frame = 0;
                        }
                        break;
                    case MODE_RESET:
                        this.frame += Game1.frameTime;
                        if (this.frame > 0.25f)
                        {
                            // A frame of -0.25 makes Draw fade a black panel from opaque to clear
                            // over the first 0.25 s of framing (colour alpha -frame*4).
                            this.mode = MODE_VIEW; this.frame = -0.25f;
                        }
                        break;
                }
            }
            else
            {
                // Opening requires the phone input, the player's TryShowInv, permission from the
                // special-mode manager and a charTeamup state of 0. All four are checked in that
                // order, and TryShowInv runs before the other two checks.
                if (me.charKeys.keyCamPhone && p.TryShowInv(me) 
                    && Game1.map.specialModeMgr. CanShowInv(me)
                    && me.charTeamup.state == 0)
                {
                    p.net.needsNetWriteStatus = true;
                    Activate(me);

                    if (me.state == 0
                    && Game1.map.specialModeMgr.IsAnimatedInvUse())
                    {
                        me.cAnim.SetAnimation("phone");
                    }
                    Sound.PlaySnd(Sound.Category.FX, "swing");
                    Sound.PlaySnd(Sound.Category.FX, "phoneclick");
                }
                // While closed, the alpha fades to 0 at the same rate it ramps up.
                if (alpha > 0) { alpha -= Game1.frameTime * 10f; if (alpha < 0) { alpha = 0; } }
            }
        }

        /// <summary>
        /// Closes the other player panels so that only the phone is open, then starts framing from
        /// a default aim.
        /// </summary>
        internal void Activate(Character me)
        {
            p.squiddlus.active = false;
            p.levUp.active = false;
            p.email.active = false;
            p.inv.active = false;
            this.active = true;
            shootVec = MapEdit.ScrollManager.GetScreenLoc(me.loc);
            // The default aim is 240 px ahead of the character in the facing direction and 60 px
            // above its screen position.
            shootVec += new Vector2((me.face == 1 ? 1f : -1f) * 240, -60);
            this.mode = MODE_VIEW;
            // With the magnifying-glass relic, CamSpot glows are fired each time the phone opens.
            if(me.stats.relics.GetMagnifyingGlass())
            {
                CamSpot.FireGlows();
            }
            // Clears the inventory nudge so the phone's draw position, which adds nudgeVec, starts
            // unshifted.
            p.inv.nudgeVec = new Vector2();
            p.inv.nudgeGoalVec = new Vector2();
        }

        /// <summary>
        /// Expects a sprite batch to be open on entry. It ends and reopens batches itself and
        /// leaves an alpha batch open on return.
        /// </summary>
        internal void Draw(Character me)
        {
            // Nothing is drawn once fully faded, and the inventory drawVec is not updated either.
            if (alpha <= 0) { return; }
            float faceMult = me.face > 0 ? 1 : -1f;
            float a = alpha;
            // The sine bump makes the scale overshoot during the ramp. At alpha 0.5, a is
            // 0.5+0.4=0.9, and at alpha 1 it is about 1.0.
            a += (float)Math.Sin(alpha * 3.14f) * 0.4f;
            // b is the rotation: it tilts by (1-a) while opening, with a 0.01 lean toward the
            // facing side once open.
            float b = (1f - a) * faceMult;
            a *= 0.8f;
            b += (0.01f) * faceMult;
            // The phone sits 200*a world units in front of the character and 100 above, projected
            // with depth argument 1.
            Vector2 drawVec = MapEdit.ScrollManager.GetScreenLoc(me.loc + new Vector3(200f * a * faceMult, -100, 0), 1);
            float zoomMult = 0.8f;
            a *= zoomMult;
            drawVec.X += 70f * a * faceMult;
            // The zoom input enlarges the phone by up to 0.35 per unit and pulls it back toward
            // the character.
            float zoom = me.charKeys.keyZoom * 0.35f;
            if(zoom > 0)
            {
                a += zoom;
                drawVec.X -= 30f * a * faceMult * zoom;
            }
            drawVec += p.inv.nudgeVec;
            // Leaves the inventory's draw position offset from the phone, so it follows the
            // phone's placement and nudge.
            this.p.inv.drawVec = drawVec + new Vector2(-200f, -100f);
            if (Game1.player.heroCount > 2)
            {
                p.DrawIcon(drawVec + new Vector2(11 , -191) * a, me, 0.9f * a);
            }
            Game1.textures["squiddlus"].Draw(drawVec + new Vector2(11, 11) * a, 3, new Vector2(1, 1) * a * 1.0125f, b, 0, 0, 0, 0.3f);
            // Mode content appears only when fully open or while closing. During the open ramp,
            // including the brief post-snap dip, a black panel is drawn instead.
            if (!active || alpha >= 1f)
            {
                switch (this.mode)
                {
                    case MODE_VIEW:
                        Game1.camPhoneRender.Draw(me.ID, drawVec, b, a, 0);
                        // A negative frame exists only right after RESET, which produces the fade
                        // from black.
                        if(this.frame < 0)
                        {
                            SpriteTools.sprite.Draw(Game1.nullTex, drawVec, new Rectangle(0, 0, 1, 1), new Color(0,0,0,-this.frame * 4f), b, new Vector2(0.5f, 0.5f), new Vector2(200, 340) * a, SpriteEffects.None, 1.0f);
                        }
                        break;
                    case MODE_DONE:
                        Game1.camPhoneRender.Draw(me.ID, drawVec, b, a, 0);
                        break;
                    case MODE_SUCCESS:
                        Game1.camPhoneRender.Draw(me.ID, drawVec, b, a, 0);
                        SpriteTools.sprite.Draw(Game1.nullTex, drawVec, new Rectangle(0, 0, 1, 1),
                            new Color(0, 1, 0, 0.5f), b, new Vector2(0.5f, 0.5f),
                            new Vector2(200, 340) * a, SpriteEffects.None, 1.0f);
                        // Safe to index only because SUCCESS is set just when camInv > -1.
                        p.inv.invLoot[camInv].Draw(drawVec + new Vector2(0, -10) * zoomMult, 1f * zoomMult);
                        for (int i = 0; i < Game1.camPhoneRender.gotStr.Length; i++)
                        {
                            CharlieWin.text.Text.DrawText(Game1.camPhoneRender.gotStr[i], drawVec + new Vector2(0, 50 + i * 40) * zoomMult * a, new Color(1f, 1f, 1f, 1f), 0.85f * zoomMult * a, 1);
                        }
                        break;

                    case MODE_SUCCESS_CASH:
                        Game1.camPhoneRender.Draw(me.ID, drawVec, b, a, 0);
                        SpriteTools.sprite.Draw(Game1.nullTex, drawVec, new Rectangle(0, 0, 1, 1),
                            new Color(0, 1, 0, 0.5f), b, new Vector2(0.5f, 0.5f),
                            new Vector2(200, 340) * a, SpriteEffects.None, 1.0f);
                        for (int i = 0; i < Game1.camPhoneRender.cashStr.Length; i++)
                        {
                            CharlieWin.text.Text.DrawText(Game1.camPhoneRender.cashStr[i], drawVec + new Vector2(0, -50 + i * 40) * zoomMult * a, new Color(1f, 1f, 1f, 1f), 0.85f * zoomMult * a, 1);
                        }
                        break;
                    case MODE_SUCCESS_FOLLOWERS:
                        Game1.camPhoneRender.Draw(me.ID, drawVec, b, a, 0);
                        SpriteTools.sprite.Draw(Game1.nullTex, drawVec, new Rectangle(0, 0, 1, 1),
                            new Color(0, 1, 0, 0.5f), b, new Vector2(0.5f, 0.5f),
                            new Vector2(200, 340) * a, SpriteEffects.None, 1.0f);
                        for (int i = 0; i < Game1.camPhoneRender.followersStr.Length; i++)
                        {
                            CharlieWin.text.Text.DrawText(Game1.camPhoneRender.followersStr[i], drawVec + new Vector2(0, -50 + i * 40) * zoomMult * a, new Color(1f, 1f, 1f, 1f), (i == 0 ? 0.85f : 0.85f) * zoomMult * a, 1, 130f * zoomMult);
                        }
                        break;
                    case MODE_SUCCESS_ALREADY_GOT:
                        Game1.camPhoneRender.Draw(me.ID, drawVec, b, a, 0);

                        SpriteTools.sprite.Draw(Game1.nullTex, drawVec, new Rectangle(0, 0, 1, 1), new Color(0.5f, 0.5f, 0, 0.75f), b, new Vector2(0.5f, 0.5f), new Vector2(200, 340) * a, SpriteEffects.None, 1.0f);
                        for (int i = 0; i < Game1.camPhoneRender.alreadyGotStr.Length; i++)
                        {
                            CharlieWin.text.Text.DrawText(Game1.camPhoneRender.alreadyGotStr[i], drawVec + new Vector2(0, -50 + i * 40) * zoomMult * a, new Color(1f, 1f, 1f, 1f), 0.85f * zoomMult * a, 1);
                        }
                        break;
                    case MODE_SUCCESS_NO_ROOM:
                        Game1.camPhoneRender.Draw(me.ID, drawVec, b, a, 0);
                        SpriteTools.sprite.Draw(Game1.nullTex, drawVec, new Rectangle(0, 0, 1, 1), new Color(0.5f, 0.5f, 0, 0.75f), b, new Vector2(0.5f, 0.5f), new Vector2(200, 340) * a, SpriteEffects.None, 1.0f);
                        for (int i = 0; i < Game1.camPhoneRender.noInvRoomStr.Length; i++)
                        {
                            CharlieWin.text.Text.DrawText(Game1.camPhoneRender.noInvRoomStr[i], drawVec + new Vector2(0, -50 + i * 40) * zoomMult * a, new Color(1f, 1f, 1f, 1f), 0.85f * zoomMult * a, 1);
                        }
                        break;
                    case MODE_FAIL:
                        Game1.camPhoneRender.Draw(me.ID, drawVec, b, a, 0);
                        SpriteTools.sprite.Draw(Game1.nullTex, drawVec, new Rectangle(0, 0, 1, 1),
                            new Color(1, 0, 0, 0.5f), b, new Vector2(0.5f, 0.5f),
                            new Vector2(200, 340) * a, SpriteEffects.None, 1.0f);
                        break;
                    case MODE_RESET:
                        SpriteTools.sprite.Draw(Game1.nullTex, drawVec, new Rectangle(0, 0, 1, 1), new Color(0f, 0f, 0f, 1f), b, new Vector2(0.5f, 0.5f), new Vector2(200, 340) * a, SpriteEffects.None, 1.0f);
                        // The black panel is drawn first, and the render is then drawn over it
                        // with its last argument growing at frame*4.
                        Game1.camPhoneRender.Draw(me.ID, drawVec, b, a, this.frame * 4f);
                        break;
                    case MODE_SNAP:
                        SpriteTools.sprite.Draw(Game1.nullTex, drawVec, new Rectangle(0, 0, 1, 1), new Color(1f, 1f, 1f, 1f), b, new Vector2(0.5f, 0.5f), new Vector2(200, 340) * a, SpriteEffects.None, 1.0f);
                        break;
                }
            }
            else
            {
                // The black panel drawn while alpha is still ramping up.
                SpriteTools.sprite.Draw(Game1.nullTex, drawVec, new Rectangle(0, 0, 1, 1), new Color(0f, 0f, 0f, 1f), b, new Vector2(0.5f, 0.5f), new Vector2(200, 340) * a, SpriteEffects.None, 1.0f);
            }
            // The hint icon fades out as zoom rises, before the phone frame itself is drawn on
            // top.
            DrawMag(zoom, drawVec, a);
            // The phone frame needs a premultiplied-alpha batch, so the current batch is ended and
            // an alpha batch is restored afterwards.
            SpriteTools.End();
            SpriteTools.BeginPMAlpha();
            Game1.textures["squiddlus"].Draw(drawVec, 3, new Vector2(1f, 1f) * a, b);

            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }

        /// <summary>
        /// Draws an attribute icon and a button prompt side by side, 265*tAlpha below the given
        /// point.
        /// </summary>
        internal static void DrawMag(float zoom, Vector2 loc, float tAlpha)
        {
            // Fully visible at zoom 0 and gone at 0.25 or above. For example, zoom 0.1 gives fade
            // 0.6.
            float fade = 1f - zoom / 0.25f;
            if (fade > 0)
            {
                SpriteTools.sprite.Draw(Game1.attribsTex, loc + new Vector2(0, 265) * tAlpha + new Vector2(-20 * tAlpha, 0), new Rectangle(64, 576, 64, 64), new Color(1, 1, 1, fade), 0, new Vector2(32, 32), 1.1f * tAlpha, SpriteEffects.None, 1.0f);
                melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.AnarChi, loc + new Vector2(0, 265) * tAlpha + new Vector2(20 * tAlpha, 0), new Color(1, 1, 1, fade), 0, new Vector2(32, 32), 1.1f * tAlpha, SpriteEffects.None, 1.0f);
            }
        }

        /// <summary>
        /// Draws the viewfinder contents by sampling mainTarg around shootVec. It draws into
        /// whatever target and batch the caller has set up.
        /// </summary>
        internal void Prepare(Character me, RenderTarget2D mainTarg)
        {
            Vector2 aimVec = new Vector2(0,0) + new Vector2(50, 85);
            Vector2 pieceVec = this.shootVec;
            float partCamSizeX = 200;
            float partCamSizeY = 340;
            float mult = 1;
            // The horizontal distance from the character to the aim decides how much of the screen
            // the crop covers.
            float distFac = this.shootVec.X - MapEdit.ScrollManager.GetScreenLoc(me.loc).X;
            if (distFac < 0) { distFac = -distFac; }
            // At the default 240 px distance, mult is 0.55, giving a 110x187 crop drawn at scale
            // 0.5/0.55. Because the scale is 0.5/mult, the output is always 100x170 whatever the
            // clamp picks.
            mult = (distFac / 800f) + 0.25f;
            if (mult < 0.3f) { mult = 0.3f; }
            if (mult > 0.9f) { mult = 0.9f; }
            partCamSizeX *= mult;
            partCamSizeY *= mult;
            switch (this.mode)
            {
                case MODE_VIEW:
                    // Wobbles the image 2 px around aimVec, the centre of the 100x170 output.
                    Vector2 PreShootVec = aimVec + new Vector2((float)Math.Cos(this.frame * (float)Math.PI), (float)Math.Sin(this.frame * (float)Math.PI)) * 2;
                    SpriteTools.sprite.Draw(mainTarg, PreShootVec, 
                        new Rectangle((int)(pieceVec.X - partCamSizeX / 2),
                         (int)(pieceVec.Y - partCamSizeY / 2), (int)partCamSizeX, (int)partCamSizeY),
                         Color.White, 0, new Vector2(partCamSizeX, partCamSizeY) / 2, 0.5f / mult, SpriteEffects.None, 1.0f);

                    // Crosshair: two vertical bars 70 px apart with short ticks turning inward at
                    // their top and bottom ends.
                    Color cross = new Color(1, 1, 1, 0.5f);
                    SpriteTools.sprite.Draw(Game1.nullTex, aimVec + new Vector2(-35, 0), new Rectangle(0,0,1, 1), cross, 0, new Vector2(0.5f, 0.5f), 
                        new Vector2(2, 50), SpriteEffects.None, 1.0f);
                    SpriteTools.sprite.Draw(Game1.nullTex, aimVec + new Vector2(35, 0), new Rectangle(0,0,1, 1), cross, 0, new Vector2(0.5f, 0.5f),
                        new Vector2(2, 50), SpriteEffects.None, 1.0f);

                    SpriteTools.sprite.Draw(Game1.nullTex, aimVec + new Vector2(-35, -25), new Rectangle(0, 0, 1, 1), cross, 0, new Vector2(0, 0.5f), 
                        new Vector2(10, 2), SpriteEffects.None, 1.0f);
                    SpriteTools.sprite.Draw(Game1.nullTex, aimVec + new Vector2(35, -25), new Rectangle(0, 0, 1, 1), cross, 0, new Vector2(1, 0.5f),
                        new Vector2(10, 2), SpriteEffects.None, 1.0f);

                    SpriteTools.sprite.Draw(Game1.nullTex, aimVec + new Vector2(-35, 25), new Rectangle(0, 0, 1, 1), cross, 0, new Vector2(0, 0.5f),
                        new Vector2(10, 2), SpriteEffects.None, 1.0f);
                    SpriteTools.sprite.Draw(Game1.nullTex, aimVec + new Vector2(35, 25), new Rectangle(0, 0, 1, 1), cross, 0, new Vector2(1, 0.5f),
                        new Vector2(10, 2), SpriteEffects.None, 1.0f);
                    break;
                case MODE_DONE:
                    Vector2 shootVec = aimVec + new Vector2((float)Math.Cos(this.frame * (float)Math.PI), (float)Math.Sin(this.frame * (float)Math.PI)) * 2;
                    SpriteTools.sprite.Draw(mainTarg, shootVec,
                        new Rectangle((int)(pieceVec.X - partCamSizeX / 2),
                         (int)(pieceVec.Y - partCamSizeY / 2), (int)partCamSizeX, (int)partCamSizeY),
                        new Color(0.3f, 0.3f, 0.3f, 1), 0, new Vector2(partCamSizeX, partCamSizeY) / 2, 0.5f / mult, SpriteEffects.None, 1.0f);

                    // A darkened copy stays in place while a full-brightness copy slides up at 700
                    // px per second. By the end of DONE's 0.5 s, it has moved 350 px.
                    SpriteTools.sprite.Draw(mainTarg, shootVec - new Vector2(0, this.frame * 700),
                        new Rectangle((int)(pieceVec.X - partCamSizeX / 2),
                         (int)(pieceVec.Y - partCamSizeY / 2), (int)partCamSizeX, (int)partCamSizeY),
                        Color.White, 0, new Vector2(partCamSizeX, partCamSizeY) / 2, 0.5f / mult, SpriteEffects.None, 1.0f);

                    // A white bar starts at the bottom edge of the output (85 below centre) and
                    // rises with the sliding copy.
                    SpriteTools.sprite.Draw(Game1.nullTex, aimVec + new Vector2(0, 85 - this.frame * 700), new Rectangle(0, 0, 1, 1),
                        new Color(1f, 1f, 1f, 1f), 0, new Vector2(0.5f, 0.5f),
                        new Vector2(100, 5), SpriteEffects.None, 1.0f);
                    break;
                // The snap flash is drawn in Draw, so Prepare draws nothing here; modes not listed
                // draw nothing at all.
                case MODE_SNAP:
                    break;
            }
        }
    }
}
