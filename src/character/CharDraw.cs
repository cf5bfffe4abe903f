/*
 * Draws one game character and its attached visuals: body parts, held weapons and items, bone
 * overlays, tattoos, clothing, shadow, health bar, buff rings and on-screen button prompts. The
 * public Draw taking a Vector3 works out screen position, scale, brightness and an optional tint
 * batch from the character's state and the active special mode, then hands off to the per-part
 * Draw, which walks the current animation frame's parts and picks a texture source by part index
 * range. Red and white hit flashes are one-shot flags raised by SetDrawRed and SetDrawWhite and
 * cleared after a draw. The hpDraw timer is refreshed by SetHPDraw, counted down by Update, and
 * read by GetDrawHPBar and DrawHPBar. Several steps switch the sprite batch blend mode mid-draw
 * and then switch back.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SheetEdit;
using SheetEdit.TextureSheet;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using MapEdit;
using xCharEdit;
using xCharEdit.Character;
using CharlieWin.map.specialModes.mode;
using CharlieWin.loot.miscItems;
using CharlieWin.draw;
using MonsterEdit.monsters;

namespace CharlieWin.character{
    /// <summary>
    /// Holds the per-character drawing state that must survive between frames: flash flags, the
    /// health bar timer, the previous screen position for motion blur, and the body sprite sheet.
    /// </summary>
    public class CharDraw{
        /// <summary>
        /// Values for the bones field; any value other than GOOBONES selects the blackbones sheet
        /// for part indices 192 to 255.
        /// </summary>
        public const int GOOBONES = 0;
        public const int BLACKBONES = 1;
        /// <summary>
        /// Offsets for packed item ids: a foodFullImg or weapon value above or at these bases is
        /// read as a misc item or relic index after subtracting the base, e.g. a weapon of 2050
        /// means body part 2.
        /// </summary>
        public const int MISC_ITEM_BASE = 1024;
        public const int RELIC_BASE = 2048;

        /// <summary>
        /// Character whose fields drive every decision in this class; set once by the constructor.
        /// </summary>
        Character c;

        /// <summary>
        /// Health bar timer: SetHPDraw sets it to 1, Update lowers it by the frame time, and
        /// DrawHPBar uses it for both fade (times 10, capped at 1) and shake (above 0.85).
        /// </summary>
        float hpDraw = 0;

        //graphical crap
        public int bones = 0;

        /// <summary>
        /// Screen-space movement between the last two normal draws; a draw with brite at or below
        /// -1 is pulled back by a tenth of it to leave a trailing copy.
        /// </summary>
        public Vector2 motionBlur;

        /// <summary>
        /// Screen position of the previous normal draw, used only to compute motionBlur.
        /// </summary>
        Vector2 pDrawLoc = new Vector2();
        /// <summary>
        /// Body sprite sheet for part indices below 64; also read for pod sizing, the web overlay
        /// and the drift effect, so it must be set before any of those draws.
        /// </summary>
        public XTexture xTex;

        bool drawRed = false;
        bool drawWhite = false;

        /// <summary>
        /// Set for one draw right after a flash is shown, so a flash requested every frame shows
        /// only on alternate draws instead of staying solid.
        /// </summary>
        bool cantDrawRed = false;
        bool cantDrawWhite = false;

        /// <summary>
        /// Ignored while cantDrawRed is set. Example: frame 1 sets red and Draw shows it, then
        /// clears drawRed and sets cantDrawRed; frame 2's request is dropped and Draw clears
        /// cantDrawRed; frame 3 can flash again.
        /// </summary>
        public void SetDrawRed(){
            if (cantDrawRed)
                return;
            drawRed = true;
        }
        /// <summary>
        /// Same one-frame lockout as SetDrawRed, but cantDrawWhite is also cleared by the blink
        /// branch of Draw that skips the body.
        /// </summary>
        public void SetDrawWhite()
        {
            if (cantDrawWhite)
                return;
            drawWhite = true;
        }

        public CharDraw(Character c)
        {
            this.c = c;
        }

        /// <summary>
        /// Counts the health bar timer down by Game1.frameTime; it can end slightly below zero,
        /// which every reader treats the same as zero.
        /// </summary>
        public void Update(){
            if(hpDraw > 0)
                hpDraw -= Game1.frameTime;
        }

        /// <summary>
        /// Restarts the health bar at full visibility and full shake.
        /// </summary>
        public void SetHPDraw(){
            hpDraw = 1;
        }

        /// <summary>
        /// The bar stays visible for boats, godzilla and bus characters and creature types 8 to 10
        /// even after the timer runs out.
        /// </summary>
        public bool GetDrawHPBar()
        {
            if (hpDraw > 0 || c.isBoat || c.godzilla || c.isBus || c.creature == 8 || c.creature == 9 || c.creature == 10)
                return true;
            return false;
        }

        /// <summary>
        /// Main entry per frame. brite is the brightness (capped at 1 here, may be negative), loc
        /// the world position, anim and key pick the animation key frame, face 1 mirrors the
        /// character, and alpha is the part opacity.
        /// </summary>
        public void Draw(float brite, bool grabberInduced, Vector3 loc , int anim, int key, float f, int face,float alpha)
        {
            // Without a monster definition nothing is drawn, not even the shadow.
            if (c.monsterDef == null)
            {
                return;
            }

            // The shadow is drawn before the grab check, so a character held by another still
            // leaves its shadow in its own draw pass.
            DrawShadow();

            // A held character's body is skipped here; it is drawn instead when the grabber's
            // trigger part calls its Draw with true as the second argument, so it lands in the
            // grabber's hands.
            if (!grabberInduced && c.grabbedBy > -1)
            {
                return;
            }

            // Only the upper end is capped; values at or below -1 are used later to request the
            // motion blur trail.
            if (brite > 1)
                brite = 1;

            // Creature type 5 adds two glows each frame: one 2000 units above the character and
            // one at its position.
            if (c.creature == 5)
            {
                Game1.map.glowMgr.Add(1, ScrollManager.GetScreenLoc(loc + new Vector3(0, 0, 2000), 0), 1f, 0.3f, 1f, 1f, (float)Math.PI * 0.5f);
                Game1.map.glowMgr.Add(0, ScrollManager.GetScreenLoc(loc, 0), 0.5f, 0.1f, 0.5f, 0.7f);
            }
            // Dolls stay hidden unless flashing or freakMode is 2; a doll that is grabbing
            // something is drawn at alpha 0 so its part loop still runs and its trigger parts can
            // draw the grabbed character.
            if (c.doll && !drawRed && !drawWhite && Game1.camMgr.freakMode != 2)
            {
                if (c.grabbing > -1)
                    alpha = 0;
                else
                    return;
            }

            // Death blink: with dyingFrame 1.2, 1.2 * 6 = 7.2 truncates to 7 (odd) and the draw is
            // skipped; at 1.4 it gives 8 and is drawn. IDs below 4 blink only in highway mode, and
            // dolls vanish once dyingFrame passes 1.
            if (c.dyingFrame > 1)
            {
                if (c.doll)
                    return;
                else if (c.ID < 4)
                {
                    if (Game1.map.specialModeMgr.IsHighway() && (int)(c.dyingFrame * 6f) % 2 == 1)
                        return;
                }
                else if ((int)(c.dyingFrame * 6f) % 2 == 1)
                {
                    return;
                }
            }

            // A character sunk below Z -100 on a map with water pits is not drawn.
            if (c.loc.Z < -100 && Game1.Map().waterpits)
                return;

            // Charmed characters are drawn at a fifth of the brightness.
            if (c.charmed)
            {
                brite *= 0.2f;
            }

            // Mode extras are drawn before the body, so leash and rope sit behind it; both are
            // skipped when brite is zero or less.
            if (Game1.map.specialModeMgr.IsFunleashed() && c.ID >= 4 && c.ID < 8 && brite > 0f)
            {
                ( Game1.map.specialModeMgr.catalog.mode[map.specialModes.SpecialModeCatalog.MODE_FUNLEASHED] as Funleashed).DrawLeash(c);
            }
            if (Game1.map.specialModeMgr.IsBirdemic() && c.ID < 4 && brite > 0f)
            {
                (Game1.map.specialModeMgr.catalog.mode[map.specialModes.SpecialModeCatalog.MODE_BIRDEMIC] as map.specialModes.mode.Birdemic).DrawRope(c);
            }

            // Default screen position, replaced below by the godzilla, incline and level-specific
            // rules in that order.
            Vector2 drawLoc = ScrollManager.GetScreenLoc(loc,0);
            // Godzilla characters are pushed down by the entry frame (times 150) while alive or
            // the death frame (times 200) afterward; the wobble is scaled by the same factor, so a
            // 0.5 sine peak moves 75 or 100 units.
            if (c.godzilla)
            {
                Vector2 earthquake = new Vector2();
                if (Game1.map.specialModeMgr.IsSharkShooter())
                {
                    earthquake = new Vector2(
                        (float)Math.Sin(Game1.map.specialModeMgr.catalog.mode[Game1.map.specialModeMgr.mode].frame) * 0.5f,
                        (float)Math.Sin(Game1.map.specialModeMgr.catalog.mode[Game1.map.specialModeMgr.mode].frame * 1.2f) * 0.5f);
                }
                if (c.hp >= 0f)
                    drawLoc = ScrollManager.GetScreenLoc(loc + new Vector3(earthquake.X,earthquake.Y,-c.godzillaInFrame) * 150f, 0);
                else
                    drawLoc = ScrollManager.GetScreenLoc(loc + new Vector3(earthquake.X,earthquake.Y,-c.godzillaDieFrame) * 200f, 0);
            }
            // Incline mode recomputes drawLoc from loc, which discards the godzilla offsets above,
            // then lowers Z by the slope at the character's X.
            if (Game1.map.specialModeMgr.IsIncline())
            {
                Vector3 inclineLoc = loc;
                if (c.godzilla)
                {
                    if (c.godzillaInFrame > 0f)
                    {
                        // During entry a godzilla character slides in from behind along X by 700
                        // units per unit of entry frame, with a strong quake; once entry ends a
                        // weaker quake continues.
                        inclineLoc.X -= c.godzillaInFrame * 700f;

                        QuakeManager.SetQuake(0.8f);
                    }
                    else
                    {
                        QuakeManager.SetQuake(0.2f);
                    }
                }
                inclineLoc.Z -= Game1.map.specialModeMgr.InclineDifY(inclineLoc.X);
                drawLoc = ScrollManager.GetScreenLoc(inclineLoc, 0);
            }
            // Base draw scale is the character size times the depth factor of layer 0, used for
            // every part.
            float scale = c.size * ScrollManager.cannedDepth[0];

            // On levels 6 and 22 while gameState is 0, characters are drawn smaller at their plain
            // position, overriding the offsets above.
            if ((Game1.menu.curLev == 6 || Game1.menu.curLev == 22) && GameStateManager.gameState == 0)
            {
                scale *= 0.7f;
                drawLoc = ScrollManager.GetScreenLoc(loc, 0);
            }

            // Giant buff grows the character by 0.2 per unit and darkens it by 0.1 per unit; while
            // still below 1 the scale jitters. Example: giant 0.5 gives scale + 0.1, then times
            // 0.9 to 1, and brite - 0.05.
            if (c.buffs.giant > 0)
            {
                scale += c.buffs.giant * 0.2f;
                if(c.buffs.giant < 1)
                    scale *= Rand.GetRandomFloat(0.9f,1f);

                brite -= c.buffs.giant * 0.1f;
            }
            // Lightning lowers brightness by a random 0 to 0.4 each frame, giving a flicker.
            if (c.buffs.lightning)
                brite -= Rand.GetRandomFloat(0,0.4f);

            // Fire and dark fire each add a ground glow and one a third of the way up the
            // character, differing only in colour.
            if (c.buffs.fire)
            {
                Game1.map.glowMgr.Add(0,
                    ScrollManager.GetScreenLoc(new Vector3(loc.X,loc.Y,Game1.Map().GetGround(loc)),1),
                    0.1f, 0.07f, 0f, 0.2f, -1f);
                Game1.map.glowMgr.Add(1,
                    ScrollManager.GetScreenLoc(loc + new Vector3(0, 0, c.height / 3f),1),
                    0.1f, 0.07f, 0f, 0.6f, -1f);
            }
            else if (c.buffs.darkFire)
            {
                Game1.map.glowMgr.Add(0,
                    ScrollManager.GetScreenLoc(new Vector3(loc.X, loc.Y, Game1.Map().GetGround(loc)), 1),
                    0.1f, 0.01f, 0.1f, 0.2f, -1f);
                Game1.map.glowMgr.Add(1,
                    ScrollManager.GetScreenLoc(loc + new Vector3(0, 0, c.height / 3f), 1),
                    0.1f, 0.01f, 0.1f, 0.6f, -1f);
            }

            //brite from fever
            if (c.charUpdate.overDrive > 0.25f)
            {
                // Brightness drops as overdrive passes 0.25, by at most 0.9. Example: overDrive
                // 0.75 lowers brite by 0.5.
                float briteF = c.charUpdate.overDrive - 0.25f;
                if (briteF > 0.9f)
                    briteF = 0.9f;
                brite -= briteF;
            }

            // Exactly one tint batch is begun, first match winning: electro shield, overdrive,
            // jammin, red, white, ice, eye frozen, hit self, drugs. The conditions at the two
            // TintDraw.End calls below must be kept in step with this chain when adding a case.
            if (c.buffs.electroShield)
                TintDraw.Begin(0.8f, 0.8f, 1);
            else if (c.charUpdate.overDrive > 0.25f)
            {
                float r = 1;
                float g = 1;
                float b = 1;

                // Overdrive tint colour per defIdx 0 to 4; other characters keep white.
                switch (c.defIdx)
                {
                    case 0://harley
                        r = 0.2f;
                        g = 1;
                        b = 0.2f; break;
                    case 1://jaime
                        r = 1;
                        g = 0.2f;
                        b = 0.3f; break;
                    case 2:
                        r = 1;
                        g = 1;
                        b = 0f;//remy
                        break;
                    case 3://cj
                        r = 1;
                        g = 0.5f;
                        b = 0f;
                        break;
                    case 4://agent p
                        r = 1;
                        g = 0.9f;
                        b = 0.9f;
                        break;
                }

                // Tint strength ramps from 0 to 1 as overDrive goes from 0.25 to 1.25.
                float redI = c.charUpdate.overDrive - 0.25f;
                if (redI > 1)
                    redI = 1;

                float white = 0;
                if (c.charUpdate.overDrive >= 1)
                {
                    // From overDrive 1 a white pulse of 0 to 0.5 runs two cycles per unit.
                    // Example: overDrive 1.0 gives cos 0 = 1, so white 0.5; overDrive 1.25 gives
                    // cos pi = -1, so white 0.
                    white = (float)Math.Cos((c.charUpdate.overDrive - 1) * MathHelper.Pi * 2 * 2) * 0.25f + 0.25f;
                    {
                        // The pulse fades by up to 80 percent over the next unit: at overDrive 1.5
                        // it is multiplied by 1 - 0.5 * 0.8 = 0.6.
                        float fadeout = c.charUpdate.overDrive - 1f;
                        if (fadeout > 1)
                            fadeout = 1;
                        white *= (1f - fadeout * 0.8f);
                    }
                }

                // Components can exceed 1 when the pulse adds to a full tint.
                TintDraw.Begin(r * redI + white, g * redI + white, b * redI +white);
            }
            else if (c.buffs.jamminBuff >= 0 && !c.charmed)
            {
                // Three sines a third of a cycle apart give a hue cycle, each channel between 0
                // and 0.5; jamminBuff below zero means the buff is off.
                TintDraw.Begin(((float)Math.Sin(c.buffs.jamminBuff * MathHelper.Pi * 2) * 0.5f + 0.5f) * 0.5f,
                                ((float)Math.Sin((c.buffs.jamminBuff + 0.33f) * MathHelper.Pi * 2) * 0.5f + 0.5f) * 0.5f,
                                ((float)Math.Sin((c.buffs.jamminBuff + 0.66f) * MathHelper.Pi * 2) * 0.5f + 0.5f) * 0.5f);
            }
            else if (drawRed)
                TintDraw.Begin(1, -1, -1);
            else if (drawWhite)
            {
                // The listed defIdx values get a dark flash instead of a white one.
                switch (c.defIdx)
                {
                    case 18://cop

                    case 66://cop_bcfd
                    case 76://soldier_mech
                    case 77://soldier_defense
                    case 84://engineer_mech
                    case 89://novascan
                    case 93://nova_scan_bruin
                        TintDraw.Begin(0.1f, 0.1f, 0.1f);
                        break;
                    default:
                        TintDraw.Begin(1, 1, 1);
                        break;
                }
            }

            else if (c.buffs.iceBuff)
                TintDraw.Begin(0.1f, 0.1f, 0.5f);
            else if (c.buffs.eyeFrozen)
                TintDraw.Begin(0.5f, 0.5f, 0.5f);
            else if (c.buffs.hitSelf)
                TintDraw.Begin(0.3f, 0, 0.2f);
            else if (c.buffs.drugs)
                TintDraw.Begin(0.3f, 0.3f, 0);

            // Characters dying by flaming death are drawn black.
            if (c.hp < 0f && c.buffs.GetFlamingDeath())
                brite = 0f;

            // Players that are blinking, not slowed, ground sliding and not flashing skip the body
            // entirely on this frame; only the tint batch is closed.
            if (c.ID < 4 && c.stats.GetBlink() > 0 && c.slow <= 0 && c.charUpdate.groundSlideFrame > 0f && !drawWhite)
            {
                cantDrawWhite = false;

                if (c.buffs.electroShield || c.buffs.jamminBuff >= 0f || c.buffs.iceBuff || c.buffs.eyeFrozen || c.buffs.hitSelf || c.buffs.drugs || c.charUpdate.overDrive > 0.25f || drawRed || drawWhite)
                    TintDraw.End();
            }
            else
            {
                // Hands off to the per-part overload with fromChar true, which enables motion blur
                // tracking and key frame blending.
                Draw(brite, grabberInduced, drawLoc, anim, key, f, face, alpha, scale, true);

                if (c.buffs.electroShield || c.buffs.jamminBuff >= 0f || c.buffs.iceBuff || c.buffs.eyeFrozen || c.buffs.hitSelf || c.buffs.drugs || c.charUpdate.overDrive > 0.25f || drawRed || drawWhite)
                    TintDraw.End();

                // A shown flash is consumed and locked out for the next draw; a draw without a
                // flash lifts the lock.
                if (drawRed)
                {
                    drawRed = false;
                    cantDrawRed = true;
                }
                else if (cantDrawRed)
                {
                    cantDrawRed = false;
                }

                if (drawWhite)
                {
                    drawWhite = false;
                    cantDrawWhite = true;
                }
                else
                {
                    cantDrawWhite = false;
                }
            }
        
        }

        /// <summary>
        /// Draws the frame's parts at a screen position and scale. Callers passing fromChar false
        /// skip motion blur bookkeeping and blending toward the next key frame.
        /// </summary>
        public void Draw(float brite, bool grabberInduced, Vector2 drawLoc, int anim, int key, float f, int face, float alpha, float scale, bool fromChar)
        {
            MonsterDef m = Game1.monsterMgr.GetMonsterDef(c.monsterDef);

            //well shit
            if (m == null)
            {
                return;
            }
                

            // The key index is clamped to the last key frame, so an out-of-range key shows the
            // final pose.
            Animation animation = Game1.charDef[c.defIdx].GetAnimation(anim);
            if (key > animation.keyFrame.Length - 1)
                key = animation.keyFrame.Length - 1;
            Frame frame = Game1.charDef[c.defIdx].GetFrame(animation.keyFrame[key].frameRef);

            Rectangle dest = new Rectangle();
            Vector2 origin = new Vector2();
            // Glitch distortion applies to players only.
            bool glitch = false;
            if(c.ID < 4)
                glitch = c.stats.GetGlitched();

            if (fromChar)
            {
                // Normal draws record their movement; a draw with brite at or below -1 is a trail
                // copy shifted back by 10 percent of the last movement and does not update the
                // record.
                if (brite > -1)
                {
                    motionBlur = drawLoc - pDrawLoc;
                    pDrawLoc = drawLoc;
                }
                else
                {
                    drawLoc -= motionBlur * 0.1f;
                }
            }

            // Screen position of part 32 for creatures 8 and 9, used by the subtractive blob after
            // the loop; it stays at the screen origin if that part is absent.
            Vector2 partToAction = new Vector2();
            // Counts weapon parts other than index 7 in this frame, so the second one can be given
            // the off-hand weapon.
            int weapsDrawn = 0;
            // Creature type 7 fades in: alpha follows spawnFrame until it reaches 1.
            if (c.creature == 7 && c.spawnFrame < 1)
            {
                alpha = c.spawnFrame;
            }

            // Part index ranges: below 64 body sheet, 64 to 191 weapon slots (slot = idx - 64),
            // 192 to 255 bones, 1000 plus a code for hands, head, face, shadow, rope and stun
            // stars; trigger parts are handled after the texture choice.
            for (int z = 0; z < frame.parts; z++)
            {
                // Negative indices mark empty part slots.
                if (frame.part[z].idx <= -1)
                {
                    continue;
                }

                int bloodIdx = -1;

                float rotation = frame.part[z].rotation;

                // NaN part positions are written back as 0 into the shared frame data, so the
                // repair persists for every later user of that frame.
                if (float.IsNaN(frame.part[z].location.X))
                    frame.part[z].location.X = 0;
                if (float.IsNaN(frame.part[z].location.Y))
                    frame.part[z].location.Y = 0;

                Vector2 drawFrameLoc = frame.part[z].location * scale + drawLoc;
                Vector2 drawFrameScaling = frame.part[z].scaling * scale;


                // When doFlip is true the sprite is drawn unmirrored (SpriteEffects.None) with its
                // origin as stored; otherwise it is mirrored and each branch below mirrors origin
                // X to dest.Width - origin.X.
                bool doFlip = false;
                if ((face == 0 && frame.part[z].flip == 0) || (face == 1 && frame.part[z].flip == 1))
                    doFlip = true;

                // Facing 1 mirrors the part about the character: rotation is negated and X lands
                // at drawLoc.X - location.X * scale. Example: location.X 10, scale 2 gives
                // drawLoc.X + 20 - 40 = drawLoc.X - 20.
                if (face == 1)//flip rotation
                {
                    rotation = -rotation;//flip rotation
                    drawFrameLoc.X -= frame.part[z].location.X * scale * 2;//move part part width
                }


                // Blends toward the next key frame only when one is queued, the character is not
                // slowed, and Frame.CanLerp allows it for this part.
                if (c.cAnim.nextKey > -1 && c.slow <= 0 && fromChar)//ready to lerp!
                {
                    Frame nextFrame = Game1.charDef[c.defIdx].GetFrame(animation.keyFrame[c.cAnim.nextKey].frameRef);
                    if (
                        Frame.CanLerp(frame, nextFrame, z))
                    {
                        float lerp = c.cAnim.frame / animation.keyFrame[key].duration;

                        // Blend progress moves in half-frame steps: cAnim.frame 1.7 becomes
                        // (int)3.4 / 2 = 1.5, so a key of duration 3 gives 0.5.
                        lerp = (int)(c.cAnim.frame * 2) / 2f / animation.keyFrame[key].duration;

                        Vector2 a = frame.part[z].location;
                        Vector2 b = nextFrame.part[z].location;
                        float ar = frame.part[z].rotation;
                        float br = nextFrame.part[z].rotation;

                        // Raw frame values are used here, so the facing mirror must be reapplied
                        // to both endpoints before blending.
                        if (face == 1)//flip rotation because it's not calced by char
                        {
                            ar = -ar;
                            br = -br;

                            a.X -= frame.part[z].location.X * 2;
                            b.X -= nextFrame.part[z].location.X * 2;
                        }


                        drawFrameLoc = Frame.LerpLoc(a, b, lerp) * scale + drawLoc;
                        rotation = Frame.LerpRotation(ar, br, lerp);
                        drawFrameScaling = Frame.LerpScale(frame.part[z].scaling, nextFrame.part[z].scaling, lerp) * scale;
                    }
                }

                Color col = new Color(brite, brite, brite,alpha);
                // Giant tint lowers green and blue: at giant 1, green 0.6 and blue 0.5.
                if (c.buffs.giant > 0)
                {
                    col = new Color(brite, 1 - c.buffs.giant * 0.4f, 1 - c.buffs.giant * 0.5f,alpha);
                }

                // On the highway a driving character bobs upward by 0 to 5 pixels with driveFrame;
                // hand parts 1018 to 1020 and part 1044 do not bob.
                if (frame.part[z].idx - 1000 < 18 ||
                    frame.part[z].idx - 1000 > 20 && frame.part[z].idx - 1000 != 44)
                    if (Game1.map.specialModeMgr.IsHighway() && c.cAnim.canCar && c.hp >= 0)
                    {
                        drawFrameLoc.Y += (float)Math.Sin(c.driveFrame) * 2.5f - 2.5f;
                    }

                Texture2D tex;

                // These codes map to weapons sheet cells: 1018 to 1020 become 21 to 23, 1034
                // becomes 46, 1044 becomes 55, and face 1037 becomes 23.
                if (frame.part[z].idx - 1000 == 18 ||//hands
                    frame.part[z].idx - 1000 == 19 || 
                    frame.part[z].idx - 1000 == 20 ||
                    frame.part[z].idx - 1000 == 34|| 
                    frame.part[z].idx - 1000 == 37 || frame.part[z].idx - 1000 == 44)//head and face and shadow
                {

                    int p = frame.part[z].idx - 1000 + 3;
                    if (frame.part[z].idx - 1000 == 34)
                        p = 46;
                    if (frame.part[z].idx - 1000 == 44)
                        p = 55;
                    // Fixed size for these parts: 1.1 times scale, times 1.6 for the face, then
                    // times 1.3 unless defIdx is 3.
                    float dead = 1;
                    if (frame.part[z].idx - 1000 == 37)//face
                    {
                        p = 23;
                        dead = 1.6f;
                    }

                    if (c.defIdx != 3)
                    {
                        dead *= 1.3f;
                    }

                    XTexture weapsTex = (Game1.drawMgr.GetWeaponsTexture());
                    tex = weapsTex.GetTexture();
                    dest = (weapsTex.GetSpriteRect(p));
                    origin = weapsTex.GetSpriteOrigin(p);
                    origin.X -= dest.X;
                    origin.Y -= dest.Y;

                    if (!doFlip)//flippin it
                        origin.X = dest.Width - origin.X;

                    // These parts spin with driveFrame, five radians per unit.
                    rotation += c.driveFrame * 5;
                    drawFrameScaling = new Vector2(1.1f, 1.1f) * scale * dead;
                }
                else if (frame.part[z].idx - 1000 == 89 ||
                    frame.part[z].idx - 1000 == 90)
                {
                    // Rope parts convert the part's screen offset back to world units by dividing
                    // by the depth factor, lifted 80 units, and draw the rope from there; they
                    // have no sprite of their own.
                    Vector3 dif = new Vector3(drawFrameLoc.X - drawLoc.X, drawFrameLoc.Y - drawLoc.Y, -80) / ScrollManager.cannedDepth[0];
                    if (frame.part[z].idx - 1000 == 89)
                    {
                        // Part 1089 passes a second argument that grows by 0.0015 per unit of
                        // height above ground, part 1090 passes 1.
                        map.specialModes.mode.Birdemic.DrawRopeActual(c.loc + dif, 32f / 60f + (c.loc.Z - Game1.Map().GetGround(c.loc)) * 0.0015f, ((map.specialModes.mode.Birdemic)Game1.map.specialModeMgr.catalog.mode[map.specialModes.SpecialModeCatalog.MODE_BIRDEMIC]).scrollLimLocY);
                    }
                    else
                    {
                        map.specialModes.mode.Birdemic.DrawRopeActual(c.loc + dif, 1f, ((map.specialModes.mode.Birdemic)Game1.map.specialModeMgr.catalog.mode[map.specialModes.SpecialModeCatalog.MODE_BIRDEMIC]).scrollLimLocY);
                    }

                    tex = null;
                }
                else if (frame.part[z].idx - 1000 == 78)
                {
                    // Part 1078 is drawn as orbiting stun stars at the part position.
                    DrawStunStars(drawFrameLoc);

                    tex = null;
                }
                else if (frame.part[z].idx < 64)//body
                {
                    XTexture t = xTex;

                    tex = t.GetTexture();
                    dest = t.GetSpriteRect(frame.part[z].idx);
                    origin = t.GetSpriteOrigin(frame.part[z].idx);

                    // During lip sync, defIdx 92's mouth (part 9) is swapped for the cell
                    // lipOffset + 1 further along the body sheet.
                    if (Game1.map.specialModeMgr.GetLipSync() && c.defIdx == 92)
                    {
                        int lipOffset = Game1.map.specialModeMgr.GetLipSyncIdx();
                        if(frame.part[z].idx == 9){//mouth
                            dest = t.GetSpriteRect(frame.part[z].idx + lipOffset + 1);
                            origin = t.GetSpriteOrigin(frame.part[z].idx + lipOffset + 1);
                            // Mouth Y scale replaces the part scaling outright: lip sync frame
                            // 0.05 gives 0.5; above 1 it rocks between 1 and 1.05 on the fraction,
                            // e.g. 2.3 gives 1.03.
                            float ydef = Game1.map.specialModeMgr.GetLipSyncFrame() * 10;
                            if (ydef > 1)
                            {
                                float dif = ydef - (int)ydef;
                                if (dif < 0.5f)
                                    ydef = 1 + (dif) * 0.1f;
                                else
                                    ydef = 1 + (1 - dif) * 0.1f;
                            }
                            drawFrameScaling.Y = ydef;
                        }
                    }

                    // Sprite origins are stored in sheet coordinates, so the cell's corner is
                    // subtracted to make them cell-relative.
                    origin.X -= dest.X;
                    origin.Y -= dest.Y;
                    if (!doFlip)//flippin it
                        origin.X = dest.Width - origin.X;
                }
                else if (frame.part[z].idx < 192)//weaps
                {
                    // Primary weapon and its blood by default; the akimbo rules below can swap in
                    // the second weapon.
                    int w = c.weapon;
                    bloodIdx = c.weapBlood;

                    int wIdx = frame.part[z].idx - 64;

                    if (wIdx != 7)
                        weapsDrawn++;

                    // With akimbo, the second counted weapon part shows weapon2. Slot 7 takes no
                    // blood and shows the primary when weapMode is 1 or weapon2 otherwise, unless
                    // that weapon is a relic.
                    if (c.GetCanAkimbo())
                    {
                        if (weapsDrawn == 1 && c.weapon2 > -1)
                        {
                            w = c.weapon2;
                            bloodIdx = c.weapBlood2;
                        }
                        if (c.weapon2 > -1 && wIdx == 7)
                        {
                            bloodIdx = -1;

                            if (c.weapMode == 1)
                            {
                                if (c.weapon < RELIC_BASE)
                                    w = c.weapon;
                            }
                            else
                            {
                                if (c.weapon2 < RELIC_BASE)
                                    w = c.weapon2;
                            }
                        }
                    }

                    // Driving on the highway draws the raw slot index from the weapons sheet
                    // instead of the held weapon.
                    if (c.cAnim.canCar && c.hp >= 0 && Game1.map.specialModeMgr.IsHighway())
                    {
                        XTexture weapsTex = (Game1.drawMgr.GetWeaponsTexture());
                        tex = weapsTex.GetTexture();
                        dest = weapsTex.GetSpriteRect(wIdx);
                        origin = weapsTex.GetSpriteOrigin(wIdx);
                        origin.X -= dest.X;
                        origin.Y -= dest.Y;

                        if (!doFlip)//flippin it
                            origin.X = dest.Width - origin.X;
                    }
                    else if ((Game1.map.specialModeMgr.IsBrooms() ||
                        Game1.map.specialModeMgr.GetBroomDraw(c.ID) || Game1.map.specialModeMgr.GetCartDraw(c.ID) || Game1.map.specialModeMgr.IsBirdemic() ||
                        c.cAnim.animName == "broom" || c.cAnim.animName == "xbow") || c.cAnim.animName == "cart")
                    {
                        XTexture weapsTex = (Game1.drawMgr.GetWeaponsTexture());
                        tex = weapsTex.GetTexture();
                        dest = weapsTex.GetSpriteRect(wIdx);
                        origin = weapsTex.GetSpriteOrigin(wIdx);
                        origin.X -= dest.X;
                        origin.Y -= dest.Y;

                        if (!doFlip)//flippin it
                            origin.X = dest.Width - origin.X;
                    }

                    else if (wIdx == 35 || 
                        wIdx == 36 || wIdx == 37 ||
                        wIdx == 38)
                    {
                        if (c.foodFullImg > RELIC_BASE)//relic
                        {
                            loot.RelicMgr.DrawRelic(drawFrameLoc + new Vector2(0, -20) *
                                ScrollManager.cannedDepth[0], (drawFrameScaling.X + drawFrameScaling.Y) * 0.65f,
                                c.foodFullImg - RELIC_BASE, 1);
                            tex = null;
                        }
                        else if (c.foodFullImg > MISC_ITEM_BASE)//misc item
                        {
                            MiscItemCatalog.itemDef[c.foodFullImg - MISC_ITEM_BASE].DrawItem(drawFrameLoc, (drawFrameScaling.X + drawFrameScaling.Y) / 2f);
                            tex = null;
                        }
                        else
                        {
                            XTexture t = Game1.textures["food"];
                            tex = t.GetTexture();

                            // Slots 35 and 37 show the full food image, slots 36 and 38 the empty
                            // one.
                            switch (wIdx)
                            {
                                case 35:
                                case 37:
                                    wIdx = c.foodFullImg;
                                    if (c.foodFullImg > MISC_ITEM_BASE){
                                        wIdx = c.foodFullImg - MISC_ITEM_BASE;
                                    }
                                    break;
                                case 36:
                                case 38:
                                    wIdx = c.foodEmptyImg;
                                    break;
                            }

                            dest = t.GetSpriteRect(wIdx);
                            origin = t.GetSpriteOrigin(wIdx);
                            origin.X -= dest.X;
                            origin.Y -= dest.Y;
                            bloodIdx = -1;
                            if (!doFlip)//flippin it
                                origin.X = dest.Width - origin.X;
                        }
                    }
                    else if (c.weapon == -1 && wIdx != 7)
                    {
                        tex = null;
                        bloodIdx = -1;
                    }
                    else if (w >= 2176)
                    {
                        bloodIdx = -1;
                        // An off-hand part with no second weapon is skipped.
                        if(wIdx != 7 && (weapsDrawn != 2 || c.weapon2 != -1))
                        {
                            Vector2 loc = drawFrameLoc - drawLoc;
                            loc /= ScrollManager.cannedDepth[0];

                            Game1.sMan.smashable[w - 2176].loc = c.loc + new Vector3(loc.X,0,-loc.Y);
                            Game1.sMan.smashable[w - 2176].Draw(brite, drawFrameLoc);
                        }
                        tex = null;

                    }
                    else if (w >= RELIC_BASE)
                    {
                        bloodIdx = -1;
                        if (wIdx != 7 && (weapsDrawn != 2 || c.weapon2 != -1))
                        {
                            Game1.pMan.bodyPartMgr.bodyPart[w - RELIC_BASE].face = doFlip ? 1 : 0;
                            Game1.pMan.bodyPartMgr.bodyPart[w - RELIC_BASE].rotation = rotation;
                            if (Game1.pMan.bodyPartMgr.bodyPart[w - RELIC_BASE].type == 2 && frame.part[z].idx != 132)
                            {
                                drawFrameScaling *= 1.1f;
                            }
                            Game1.pMan.bodyPartMgr.DrawBodyPart(w - RELIC_BASE, brite, drawFrameLoc, drawFrameScaling);
                        }
                        tex = null;

                    }
                    else if (Game1.textures.ContainsKey("weapons"))
                    {
                        // Maps the slot to the weapon's catalog cell; slots 7, 18 and 19 keep
                        // their raw index.
                        switch (wIdx)
                        {
                            case 14://chain
                            case 58://chaid
                                //chain whiiiiiirl
                                if (c.cAnim.animName != "pickupx")
                                {
                                    // Chains cycle through four cells, from idx + 3 down to idx:
                                    // chainFrame 0.1 gives 0.1 / 1.5 * 32 = 2.13, so cell idx + 3
                                    // - 2 = idx + 1.
                                    float chainIF = c.chainFrame / 1.5f;
                                    chainIF *= 32f;
                                    wIdx = Game1.weapons.catalog[w].idx + 3 - ((int)(chainIF) % 4);//arc in one direction
                                }
                                else
                                {
                                    wIdx = Game1.weapons.catalog[w].idx;//do normal animation for idle
                                }
                                break;
                            default:

                                if (w > -1) wIdx = Game1.weapons.catalog[w].idx;
                                break;
                            case 7:
                                break;
                            case 18:
                            case 19:
                                break;

                        }

                        // Slot 7 draws the weapon's swish layers, each tinted by its colour times
                        // brite and scaled by its own factor; relic weapons draw none.
                        if (wIdx == 7 && w > -1)
                        {
                            // Swishes follow the second weapon unless weapMode is 1.
                            if (c.weapMode != 1 && c.weapon2 > -1)
                                w = c.weapon2;
                            if (w < RELIC_BASE)
                            {
                                //swishes
                                for (int swishIdx = 0; swishIdx < Game1.weapons.catalog[w].swish.Length; swishIdx++)
                                {
                                    if (Game1.weapons.catalog[w].swish[swishIdx].exists)
                                    {
                                        XTexture weapsTex = (Game1.drawMgr.GetWeaponsTexture());
                                        tex = weapsTex.GetTexture();
                                        dest = weapsTex.GetSpriteRect(wIdx);
                                        origin = weapsTex.GetSpriteOrigin(wIdx);
                                        origin.X -= dest.X;
                                        origin.Y -= dest.Y;

                                        if (!doFlip)//flippin it
                                            origin.X = dest.Width - origin.X;
                                        SpriteTools.sprite.Draw(tex, drawFrameLoc, dest, new Color(
                                                Game1.weapons.catalog[w].swish[swishIdx].r * brite,
                                                Game1.weapons.catalog[w].swish[swishIdx].g * brite,
                                                Game1.weapons.catalog[w].swish[swishIdx].b * brite,
                                                Game1.weapons.catalog[w].swish[swishIdx].a), rotation,
                                                origin,
                                                drawFrameScaling * Game1.weapons.catalog[w].swish[swishIdx].scale, doFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                                    }
                                }
                            }
                            tex = null;
                        }
                        else if (weapsDrawn == 2 && c.weapon2 == -1)
                        {
                            tex = null;
                        }
                        else
                        {
                            XTexture weapsTex = (Game1.drawMgr.GetWeaponsTexture());
                            tex = weapsTex.GetTexture();
                            dest = weapsTex.GetSpriteRect(wIdx);
                            origin = weapsTex.GetSpriteOrigin(wIdx);
                            origin.X -= dest.X;
                            origin.Y -= dest.Y;

                            // When Game1.weapons.IsBatOrEmptyGun holds, this weapon is not a bat
                            // and ammo is 0 or less, the sprite is mirrored and its origin moved
                            // by (-43, -22), with 50 more on X for the listed weapon kinds.
                            if (Game1.weapons.IsBatOrEmptyGun(c) && !Game1.weapons.IsBat(w) && c.weapammo <= 0){
                                doFlip = !doFlip;
                                origin += new Vector2(-43, -22);
                                if (Game1.weapons.IsShotty(w) || Game1.weapons.IsAssault(w) || Game1.weapons.IsFlamethrower(w) || Game1.weapons.IsGlauncher(w)){
                                    origin.X -= 50;
                                }
                            }
                            if (!doFlip)//flippin it
                                origin.X = dest.Width - origin.X;
                        }
                    }
                    else
                    {//structure not loaded... rats!
                        tex = null;
                    }
                }
                else if (frame.part[z].idx < 256)
                {//goobones
                    // Bone cell index is the part index minus 192, looked up on whichever bone
                    // sheet bones selects; a missing sheet skips the part.
                    int boneCell = frame.part[z].idx - 192;

                    if (bones == GOOBONES)
                    {
                        if (Game1.textures.ContainsKey("goobones"))
                        {
                            XTexture myT = Game1.textures["goobones"];
                            tex = myT.GetTexture();
                            dest = myT.GetSpriteRect(boneCell);
                            origin = myT.GetSpriteOrigin(boneCell);
                            origin.X -= dest.X;
                            origin.Y -= dest.Y;

                            if (!doFlip)//flippin it
                                origin.X = dest.Width - origin.X;
                        }
                        else
                        {
                            tex = null;
                        }
                    }
                    else
                    {
                        if (Game1.textures.ContainsKey("blackbones"))
                        {
                            XTexture myT = Game1.textures["blackbones"];
                            tex = myT.GetTexture();
                            dest = myT.GetSpriteRect(boneCell);
                            origin = myT.GetSpriteOrigin(boneCell);
                            origin.X -= dest.X;
                            origin.Y -= dest.Y;

                            if (!doFlip)//flippin it
                                origin.X = dest.Width - origin.X;
                        }
                        else
                        {
                            tex = null;
                        }
                    }





                }
                else
                {
                    tex = null;
                }


                // tex is null when a branch drew the part itself or found no sprite. The overlays
                // below reassign tex, dest and origin, so anything that needs the part's own cell
                // must come before them.
                if (tex != null)//only on body parts
                {
                    if (glitch)
                    {
                        // Glitch adds a per-part rotation offset of z radians plus a drift with
                        // delta, and random scaling of 0.5 to 2 across and 0.5 to 1.5 down.
                        rotation += Game1.Map().delta * (z % 4 - 1.5f) + z;
                        drawFrameScaling *= Rand.GetRandomVec2(0.5f, 2, 0.5f, 1.5f);
                    }

                    SpriteTools.sprite.Draw(tex, drawFrameLoc, dest, col, rotation,
                        origin,
                        drawFrameScaling, doFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                    // Creatures 8 and 9 glow on parts 1, 2 and 19 and remember where part 32 is.
                    if (c.creature == 8 || c.creature == 9)
                    {
                        if (frame.part[z].idx == 1 || frame.part[z].idx == 2 ||
                            frame.part[z].idx == 19)
                        {
                            Game1.map.glowMgr.Add(1, drawFrameLoc, 0.5f, 0.5f, 0.5f, 1f, -1);
                        }else if (frame.part[z].idx == 32)
                        {

                            partToAction = drawFrameLoc;
                        }
                    }
                    else if (c.creature == 10)
                    {
                        if (frame.part[z].idx == 48)
                        {
                            // Creature 10's part 48 reports its offset from the character, in
                            // world units, to the one mode.
                            Vector2 dif = drawFrameLoc - drawLoc;
                            dif /= ScrollManager.cannedDepth[0];

                            ((map.specialModes.mode.OneMode)Game1.map.specialModeMgr.catalog.mode[map.specialModes.SpecialModeCatalog.MODE_ONE_MODE]).
                                SetGoalArmsOff(dif);
                        }
                    }
                    // defIdx 77 parts 11 to 16 get an additive copy with random alpha and a glow.
                    // Restarting the batch closes any tint batch begun in the outer Draw, so a
                    // white flash re-begins its dark tint; otherwise plain alpha blending resumes.
                    if (c.defIdx == 77 && frame.part[z].idx >= 11 &&
                       frame.part[z].idx <= 16)
                    {

                        SpriteTools.End();
                        SpriteTools.BeginAdditive();

                        Color col2 = new Color(1f, 1f, 1f, Rand.GetRandomFloat(0.5f, 1f));

                        SpriteTools.sprite.Draw(tex, drawFrameLoc, dest, col2, rotation,
                        origin,
                        drawFrameScaling, doFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                        Game1.map.glowMgr.Add(1, drawFrameLoc, 0.1f, 0.1f, 1f, Rand.GetRandomFloat(0.5f, 1f), -1f);

                        if (drawWhite)
                            TintDraw.Begin(0.1f, 0.1f, 0.1f);
                        else
                        {
                            SpriteTools.End();
                            SpriteTools.BeginAlpha();
                        }
                    }

                    if (c.defIdx == 69 &&
                        frame.part[z].idx == 0 && Game1.map.specialModeMgr.GetOthello() > 0 &&
                        c.defIdx == 69 && c.monsterDef == "darkphantom")
                    {
                        // Drift strength: in Othello state 1 it fades from 1 to 0 as the mode
                        // frame goes 0 to 1; in the other state it rises from 0 and caps at 1.
                        float driftAmount = 0f;

                        float othelloFrame = Game1.map.specialModeMgr.catalog.mode[map.specialModes.SpecialModeCatalog.MODE_OTHELLO].frame;
                        if (Game1.map.specialModeMgr.GetOthello() == 1)
                        {
                            if (othelloFrame < 1)
                                driftAmount = 1 - othelloFrame;
                        }
                        else
                        {
                            driftAmount = othelloFrame;
                            if (driftAmount > 1)
                                driftAmount = 1;
                        }

                        if (driftAmount > 0f)
                        {
                            // Five additive magenta copies of body cell 11 are scattered up to 10
                            // pixels around the part, with the drift strength as alpha.
                            dest = (xTex.GetSpriteRect(11));
                            origin = xTex.GetSpriteOrigin(11);
                            origin.X -= dest.X;
                            origin.Y -= dest.Y;

                            if (!doFlip)//flippin it
                                origin.X = dest.Width - origin.X;

                            SpriteTools.End();
                            SpriteTools.BeginAdditive();
                            for (int u = 0; u < 5; u++)
                            {
                                SpriteTools.sprite.Draw(tex, drawFrameLoc + Rand.GetRandomVec2(-1, 1, -1, 1) * 10, dest, new Color(1f, 0, 1, driftAmount), rotation,
                                origin,
                                drawFrameScaling, doFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                            }

                            SpriteTools.End();
                            SpriteTools.BeginAlpha();
                        }
                    }

                    // Living swarm members of creature type 5 glow at parts 0 to 2 unless escaping
                    // or unlit.
                    if (c.creature == 5 && 
                        brite >= 0f && c.hp > 0 && c.defeatedEscapingMode != 2 && 
                        frame.part[z].idx < 3)//swarm member with light
                    {
                        Game1.map.glowMgr.Add(1,drawFrameLoc, 0.1f, 0.01f, 0.1f, 0.7f, -1f);
                    }

                    //draw blood
                    if (bloodIdx > -1)
                    {
                        // Blood colour by blood index: 0, 1, 5 and 12 red, 4 green, 2 black; any
                        // other index draws no blood.
                        float r = 1;
                        float g = 1;
                        float b = 1;
                        switch (bloodIdx)
                        {
                            case 0:
                            case 1:
                            case 5:
                            case 12:
                                r = 1;
                                g = 0;
                                b = 0;
                                break;
                            case 4:
                                r = 0;
                                g = 1;

                                b = 0;
                                break;
                            case 2:
                                r = 0;
                                g = 0;

                                b = 0;
                                break;
                            default:
                                bloodIdx = -1;
                                break;
                        }
                        
                        if (bloodIdx > -1)
                        {
                            // Blood reuses the weapon cell's rectangle and origin, so gore cells
                            // are read at the same positions as their weapons.
                            SpriteTools.sprite.Draw(Game1.drawMgr.GetWeaponGoreTexture().GetTexture(), drawFrameLoc, dest, new Color(r, g, b, alpha), rotation,
                            origin,
                            drawFrameScaling, doFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                        }
                    }



                    //draw tattoos
                    if (c.ID < 4 && brite > 0)
                    {
                        // Each of the seven tattoo slots maps to its own texture, with a mirrored
                        // belly sheet chosen by facing. A cell matches when its char_ref is defIdx
                        // + 1 and its flags equal the part index.
                        for (int ti = 0; ti < 7; ti++)
                        {
                            if (!c.stats.GetTattoo(ti))
                                continue;
                            // A missing texture key throws, and the empty catch skips that tattoo
                            // slot.
                            try
                            {
                                XTexture t = null;
                                switch (ti)
                                {
                                    case 2:
                                        t = (face == 0) ? Game1.textures["tattoo_belly"] : Game1.textures["tattoo_bellyflip"];
                                        break;
                                    case 6:
                                        t = Game1.textures["tattoo_back"];
                                        break;
                                    case 4:
                                        t = Game1.textures["tattoo_chest"];
                                        break;
                                    case 0:
                                        t = Game1.textures["tattoo_upperarm"];
                                        break;
                                    case 3:
                                        t = Game1.textures["tattoo_elbow"];
                                        break;
                                    case 1:
                                        t = Game1.textures["tattoo_wrist"];
                                        break;
                                    case 5:
                                        t = Game1.textures["tattoo_fist"];
                                        break;
                                }
                                if (t == null)
                                    continue;
                                for (int r = 0; r < t.cell.Length; r++)
                                {
                                    if (t.cell[r] != null && t.cell[r].char_ref == c.defIdx + 1 && t.cell[r].flags == frame.part[z].idx)
                                    {
                                        tex = t.GetTexture();
                                        dest = t.GetSpriteRect(r);
                                        origin = t.GetSpriteOrigin(r);
                                        origin.X -= dest.X;
                                        origin.Y -= dest.Y;

                                        if (!doFlip)//flippin it
                                            origin.X = dest.Width - origin.X;
                                        // Tattoos are drawn at half alpha so the skin shows
                                        // through.
                                        SpriteTools.sprite.Draw(tex, drawFrameLoc, dest, new Color(brite, brite, brite, 0.5f), rotation,
                                                origin,
                                                drawFrameScaling, doFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Each visible clothing slot draws every layer cell matching this character
                    // and part, tinted by the layer colour times brite; errors skip the slot.
                    for (int k = 0; k < c.stats.clothes.Length; k++)
                    {
                        if (c.stats.clothes[k] == null)
                            continue;
                        if(c.stats.clothesVis[k]){
                            try
                            {
                                ClothesEdit.clothes.Clothes clothes = c.stats.clothes[k];
                                for (int h = 0; h < clothes.layer.Count; h++)
                                {
                                    ClothesEdit.clothes.ClothesLayer clothesLayer = clothes.layer[h];
                                    if (clothesLayer == null || !Game1.textures.ContainsKey(clothesLayer.name))
                                        continue;

                                    XTexture t = Game1.textures[clothesLayer.name];

                                    for (int r = 0; r < t.cell.Length; r++)
                                    {
                                        if (t.cell[r] != null && t.cell[r].char_ref == c.defIdx + 1 && t.cell[r].flags == frame.part[z].idx)
                                        {
                                            tex = t.GetTexture();
                                            dest = t.GetSpriteRect(r);
                                            origin = t.GetSpriteOrigin(r);
                                            origin.X -= dest.X;
                                            origin.Y -= dest.Y;

                                            if (!doFlip)//flippin it
                                                origin.X = dest.Width - origin.X;
                                            SpriteTools.sprite.Draw(tex, drawFrameLoc, dest, new Color(clothesLayer.r * brite, clothesLayer.g * brite, clothesLayer.b * brite, clothesLayer.a), rotation,
                                                    origin,
                                                    drawFrameScaling, doFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                                        }
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }else if (k == 1)//draw hair?
                        {
                            try
                            {
                                if (c.defIdx > 5)
                                    continue;

                                int p = c.defIdx + c.band * 5;
                                if (Game1.player.hair[p] == null)
                                    continue;
                                ClothesEdit.clothes.Clothes clothes = Game1.player.hair[p];
                                for (int h = 0; h < clothes.layer.Count; h++)
                                {
                                    ClothesEdit.clothes.ClothesLayer clothesLayer = clothes.layer[h];
                                    if (clothesLayer == null || !Game1.textures.ContainsKey(clothesLayer.name))
                                        continue;

                                    XTexture t = Game1.textures[clothesLayer.name];

                                    for (int r = 0; r < t.cell.Length; r++)
                                    {
                                        if (t.cell[r] != null && t.cell[r].char_ref == c.defIdx + 1 && t.cell[r].flags == frame.part[z].idx)
                                        {
                                            tex = t.GetTexture();
                                            dest = t.GetSpriteRect(r);
                                            origin = t.GetSpriteOrigin(r);
                                            origin.X -= dest.X;
                                            origin.Y -= dest.Y;

                                            if (!doFlip)//flippin it
                                                origin.X = dest.Width - origin.X;
                                            SpriteTools.sprite.Draw(tex, drawFrameLoc, dest, new Color(clothesLayer.r * brite, clothesLayer.g * brite, clothesLayer.b * brite, clothesLayer.a), rotation,
                                                    origin,
                                                    drawFrameScaling, doFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);
                                        }
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }
                    }

                    // The pod is drawn on the part whose position in the frame equals podBit, and
                    // its screen position is saved back as a world location.
                    if (c.canPods && c.charTrigs.podBit == z && tex != null)
                    {
                        float size = scale;
                        // Pod size follows the body cell: a 100 by 50 cell at scale 1 gives 150 /
                        // 150 = 1.
                        size *= ((float)xTex.GetSpriteRect(frame.part[z].idx).Width + xTex.GetSpriteRect(frame.part[z].idx).Height) / 150;
                        // The pod grows in over the first half unit of podFrame; past 1 it bumps
                        // by up to 0.2 twice per unit, peaking when the fraction of podFrame * 2
                        // is 0.1.
                        if (c.charTrigs.podFrame < 0.5f)
                            size *= (c.charTrigs.podFrame * 2);
                        if (c.charTrigs.podFrame > 1)
                        {
                            float ydif = c.charTrigs.podFrame * 2;
                            ydif -= (int)ydif;
                            if (ydif < 0.2f)
                                size += (ydif < 0.1f) ? (ydif * 2) : (0.2f - ydif) * 2;
                        }

                        Game1.drawMgr.GetSpritesTexture().Draw(drawFrameLoc, 162, new Vector2(1, 1) * size, rotation, 1, 1, 1, 1);

                        c.charTrigs.podLoc = ScrollManager.GetRealLoc(drawFrameLoc,0);
                    }

                    // Web covers parts placed above -30 on Y, at alpha up to 0.65.
                    if (c.buffs.web > 0f)
                    {
                        float amount = c.buffs.web;
                        if (amount > 0.65f)
                            amount = 0.65f;

                        if (frame.part[z].location.Y < -30)
                        {
                            float webRot = rotation;
                            if (doFlip)
                                webRot += (float)Math.PI;
                            XSprite rect = Game1.drawMgr.GetSpritesTexture().cell[151];

                            XTexture t = xTex;

                            tex = t.GetTexture();
                            dest = t.GetSpriteRect(frame.part[z].idx);
                            origin = t.GetSpriteOrigin(frame.part[z].idx);
                            origin.X -= dest.X;
                            origin.Y -= dest.Y;

                            if (!doFlip)//flippin it
                                origin.X = dest.Width - origin.X;

                            // The web sprite's origin is placed at the same relative point as the
                            // body cell's origin, and it is stretched to the body cell's size
                            // times 0.8.
                            Vector2 posOffset = origin / new Vector2(dest.Width, dest.Height);
                            posOffset *= new Vector2(rect.srcRect.Width, rect.srcRect.Height);

                            Vector2 scaleMult = new Vector2((float)dest.Width / rect.srcRect.Width, (float)dest.Height / rect.srcRect.Height);

                            SpriteTools.sprite.Draw(Game1.drawMgr.GetSpritesTexture().GetTexture(), drawFrameLoc, rect.srcRect, new Color(1, 1, 1, amount), webRot, posOffset,
                                ScrollManager.cannedDepth[0] * scaleMult * 0.8f, doFlip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 1f);

                        }

                    }
                }

                // Trigger parts run their effect whether or not a sprite was drawn above.
                if (frame.part[z].idx >= Character.TRIGGER_PART_REF)//trigger
                {
                    DrawTrig(frame.part[z].idx, brite, rotation, drawFrameLoc, doFlip);
                }
            }


            //do final adjustments
            switch (c.creature)
            {
                // Creature 9 gets a faint subtractive blob at part 32, creature 10 a full-strength
                // one at its own position; both restore alpha blending.
                case 9:

                    SpriteTools.End();
                    SpriteTools.BeginSubtractive();

                    Game1.drawMgr.GetSpritesTexture().Draw(partToAction, 14, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 10, 0, 1, 1, 1, 0.2f);

                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                case 10:

                    SpriteTools.End();
                    SpriteTools.BeginSubtractive();

                    Game1.drawMgr.GetSpritesTexture().Draw(drawLoc, 14, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 10, 0, 1, 1, 1, 1);

                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                    break;
                default:

                    break;



            }



        }

        void DrawStunStars(Vector2 location)
        {
            // Star orbit size is width * 0.02 clamped to 0.5 to 1; width 40 gives 0.8.
            float size = c.width * 0.02f;
            if (size < 0.5f)
                size = 0.5f;
            if (size > 1f)
                size = 1f;

            for (int i = 0; i < 6; i++)
            {
                // Six stars evenly spaced on an ellipse 150 by 50 units wide, turning with map
                // time, cycling sprite cells 17 to 19.
                float rotation = ((float)i / 6) * MathHelper.Pi * 2 + Game1.Map().delta * 5;


                Game1.drawMgr.GetSpritesTexture().Draw(location + new Vector2((float)Math.Cos(rotation),
                    (float)Math.Sin(rotation)) * ScrollManager.cannedDepth[0] * new Vector2(150, 50) * size,
                    17 + i % 3, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * 0.45f, rotation,
                    1, 1, 1, 1);

            }
        }

        void DrawTrig(int partIdx, float brite, float rotation, Vector2 location, bool flip)
        {
            // Trigger codes are part indices minus Character.TRIGGER_PART_REF.
            switch (partIdx - Character.TRIGGER_PART_REF)
            {
                case 8://shotgun missle
                case 9://missle
                case 10://auto cannon missle
                case 60://missle_big
                case 61://missle_cluster
                case 62://bolt
                case 63:
                case 93:
                case 99:
                case 100:
                case 104:
                    // Missile-type triggers mark where a grabbed character is drawn, through that
                    // character's Draw with the grab flag set, so it follows the grabber's hand.
                    if (c.grabbing > -1 && Game1.character[c.grabbing].exists)
                    {
                        Game1.character[c.grabbing].Draw(brite, true);
                    }
                    break;
                case 23:

                    // Code 23 sets a screen brightness effect and draws a random flash sprite at a
                    // random angle.
                    Game1.camMgr.fxBrite[6].Set();
                    XSprite rect = Game1.drawMgr.GetSpritesTexture().cell[Rand.GetRandomInt(78, 82)];
                    if (float.IsNaN(rotation))
                        rotation = 0f;
                    SpriteTools.sprite.Draw(Game1.drawMgr.GetSpritesTexture().GetTexture(), location, rect.srcRect, new Color(1, 1, 1, 0.8f),
                        Rand.GetRandomFloat(0, 6.28f), rect.origin - new Vector2(rect.srcRect.X, rect.srcRect.Y),
                        ScrollManager.cannedDepth[0] * 2, SpriteEffects.None, 1f);
                    break;
                case 25:
                    // Code 25 draws a random sprite along the part rotation, turned half a turn
                    // when not flipped and randomly mirrored vertically.
                    XSprite rect2 = Game1.drawMgr.GetSpritesTexture().cell[Rand.GetRandomInt(82, 85)];
                    if (float.IsNaN(rotation))
                        rotation = 0f;
                    SpriteTools.sprite.Draw(Game1.drawMgr.GetSpritesTexture().GetTexture(), location, rect2.srcRect, new Color(1, 1, 1, 0.8f),
                        rotation + (flip ? 0 : 3.14f),
                        rect2.origin - new Vector2(rect2.srcRect.X, rect2.srcRect.Y),
                        ScrollManager.cannedDepth[0] * 2, Rand.CoinToss(0.5f)?SpriteEffects.FlipVertically:SpriteEffects.None, 1f);
                    break;
            }
        }

        internal void Init(){
            hpDraw = 0;
        }

        /// <summary>
        /// Large characters (godzilla, bus, creature types 8 to 10) get five bar segments along the
        /// bottom of the screen; others get one bar above the head.
        /// </summary>
        internal void DrawHPBar(){
            if (c.godzilla || c.isBus || c.creature == 8 || c.creature == 9 || c.creature == 10)
            {
                for (int i = 0; i < 5; i++)
                {
                    DrawHPBar(i);
                }
            }
            else
            {
                DrawHPBar(-1);
            }
        }

        /// <summary>
        /// gIdx is the segment number 0 to 4, or -1 for a single bar. Nothing is drawn for hidden
        /// dolls, in recording or hidden-HUD modes, while escaping, or when the mode hides health
        /// bars, except godzilla and bus characters.
        /// </summary>
        internal void DrawHPBar(int gIdx)
        {
            if (!c.doll || Game1.camMgr.freakMode == 2)
                if (!debug.DebugMgr.vidRecordMode && !debug.DebugCam.hideHud && c.defeatedEscapingMode == 0
                    && !(Game1.map.specialModeMgr.GetNoHealthBars() && !c.godzilla && !c.isBus))
                {
                    // Bar alpha is hpDraw times 10, so the bar fades over the last 0.1 of the
                    // timer; permanent-bar characters stay fully opaque.
                    float scale = hpDraw * 10;
                    if (scale > 1)
                        scale = 1;
                    if (scale < 1 && (c.isBoat || c.godzilla || c.isBus || c.creature == 8 ||
                        c.creature == 9 || c.creature == 10))
                    {
                        scale = 1;
                    }


                    float perc = c.hp / c.GetMaxHP();

                    // Anchored 20 units above the character but kept at least 50 pixels above the
                    // screen bottom.
                    Vector2 loc = ScrollManager.GetScreenLoc(c.loc + new Vector3(0, 0, -20), 0);
                    if (loc.Y > ScrollManager.screenSize.Y - 50)
                        loc.Y = ScrollManager.screenSize.Y - 50;

                    if (c.godzilla || c.isBus || c.creature == 8 || c.creature == 9 || c.creature == 10)
                    {
                        // Each segment shows a fifth of the health, centred with segment 2
                        // mid-screen and 150 pixels apart. Example: perc 0.5 fills segment 0
                        // fully, segment 2 by (0.5 - 0.4) * 5 = 0.5, and leaves segment 3 empty.
                        loc = new Vector2(ScrollManager.screenSize.X / 2 + (gIdx - 2) * 150f, ScrollManager.screenSize.Y - 50);
                        perc -= gIdx / 5f;//divde by five
                        perc *= 5f;
                        if (perc < 0)
                            perc = 0;
                        if (perc > 1)
                            perc = 1;
                    }

                    float shakeAmount = 0;
                    float shakePoint = 0.85f;
                    // Above hpDraw 0.85 the bar jitters by up to 40 pixels per unit over that
                    // point (6 pixels at 1) and tilts randomly by up to the same amount in
                    // radians.
                    if (hpDraw > shakePoint)
                    {
                        loc += Rand.GetRandomVec2(-1, 1, -1, 1) * (hpDraw - shakePoint) * 40;
                        shakeAmount = (hpDraw - shakePoint) * Rand.GetRandomFloat(0, 1f);
                    }

                    int drawBox = 35;
                    float hud_scale = 1;
                    float scaleX = 1;

                    // Special characters use frame sprite 37 and a wider bar, split into stacked
                    // coloured bars: 2 by default or for a bus, 3 for minibosses, 4 for bosses.
                    if (c.boss || c.miniboss || c.elite || c.godzilla || c.isBus)
                    {
                        drawBox = 37;

                        if (c.elite)
                        {
                            hud_scale = 1;
                            scaleX = 1.75f;
                        }
                        else if (c.godzilla || c.isBus)
                        {
                            hud_scale = 1.25f;
                            scaleX = 2.25f;
                        }
                        else
                        {
                            hud_scale = 1.25f;
                            scaleX = 2.25f;
                        }

                        int bars = 2;
                        if (c.miniboss)
                            bars = 3;
                        if (c.boss)
                            bars = 4;
                        if (c.isBus)
                            bars = 2;

                        for (int i = 0; i < bars; i++)
                        {

                            float r = 1;
                            float g = 0;
                            float b = 0;
                            switch (i)
                            {
                                case 1:
                                    r = 1; g = 1; b = 0; break;
                                case 2:
                                    r = 0; g = 1; b = 0; break;
                                case 3:
                                    r = 1; g = 0; b = 1; break;
                            }
                            // Each bar covers one slice of health. Example: 4 bars at perc 0.6
                            // give bars 0 and 1 full, bar 2 (0.6 - 0.5) * 4 = 0.4, and bar 3
                            // skipped.
                            float myPerc = (perc - i * (1f / bars))*bars;
                            if (myPerc > 1)
                                myPerc = 1;

                            if (myPerc > 0)
                            {
                                // As a bar shrinks it is moved left by (1 - fraction) * 30 *
                                // scaleX pixels.
                                DrawInterface(loc + new Vector2(0 - (1 - myPerc) * 30 * scaleX, 0), drawBox, new Vector2(0.4f * myPerc, 0.4f) * hud_scale, new Color(r, g, b, scale), shakeAmount);
                            }
                        }
                    }
                    else
                    {
                        DrawInterface(loc + new Vector2(0 - (1 - perc) * 30 * scaleX, 0), drawBox, new Vector2(0.4f * perc, 0.4f) * hud_scale, new Color(1, 0, 0, scale), shakeAmount);
                    }

                    // When a downed character can be stomped below half health, the frame pulses
                    // using the fraction of (10 - downFrame) * 10, and hpDraw is held at 0.5 or
                    // more so the bar stays up.
                    if (c.downFrame > 0 && c.cAnim.canStomp && c.hp < c.GetMaxHP() / 2)//can stomp
                    {
                        float myScale = (10 - c.downFrame)*10;
                        myScale -= (int)myScale;
                        myScale *= 0.18f;
                        DrawInterface(loc + new Vector2(0, 0), drawBox + 1, new Vector2(0.4f, 0.4f) * (hud_scale * 
                            new Vector2(1 + myScale, 1 + myScale * 5)), new Color(1, 0, 0, scale),shakeAmount);
                        if (hpDraw < 0.5f) hpDraw = 0.5f;
                    }


                    // The frame is drawn last at half alpha over the fill.
                    DrawInterface(loc + new Vector2(0, 0), drawBox + 1, new Vector2(0.4f, 0.4f) * hud_scale, new Color(1, 1, 1, scale * 0.5f),shakeAmount);
                }
        }

        /// <summary>
        /// Draws one cell of the shared sprite sheet; r is passed as the rotation, which is how the
        /// health bar shake tilts it.
        /// </summary>
        void DrawInterface(Vector2 loc, int idx, Vector2 scale, Color c, float r)
        {
            XTexture myTex = Game1.drawMgr.GetSpritesTexture();
            SpriteTools.sprite.Draw(myTex.GetTexture(), loc, myTex.cell[idx].srcRect, c, r,
               myTex.cell[idx].origin - new Vector2(myTex.cell[idx].srcRect.X, myTex.cell[idx].srcRect.Y), scale, SpriteEffects.None, 1);
        }

        internal void DrawShadow()
        {
            // Shadows follow the same death blink as the body, except that players keep theirs.
            // Creature types 5 and 7 never get one, dolls only while flashing or in freakMode 2,
            // and nothing shows when the mode says there is no floor.
            if(
                ((c.dyingFrame <= 1 ||
                (!c.doll && (c.ID < 4 || (int)(c.dyingFrame * 6f) % 2 != 1))) &&
                c.creature != 5 
                && c.creature != 7) && 
                (!c.doll || drawRed || drawWhite || 
                Game1.camMgr.freakMode == 2) && 
                !Game1.map.specialModeMgr.GetNoFloor(c)
                )
            {
                // While skating, airborne and hit poses cast no shadow.
                if (Game1.map.specialModeMgr.IsSkate())
                {
                    //do not draw in air
                    switch (c.cAnim.animName)
                    {
                        case "skatejump":
                        case "skatepipeflip":
                        case "skatepipeflipd":
                        case "skatepipevert":
                        case "skategrind":
                        case "skatehit":
                            return;
                    }
                }

                MonsterDef m = Game1.monsterMgr.GetMonsterDef(c.monsterDef);

                //well shit
                if (m == null)
                {
                    return;
                }

                


                float gc = Game1.map.Map().GetGround(c.loc);
                float scale = 1;

                // On levels 6 and 22 while gameState is 0 the shadow is smaller and placed at
                // ground height 0.
                if ((Game1.menu.curLev == 6 || Game1.menu.curLev == 22) && GameStateManager.gameState == 0)
                {
                    scale = 0.4f;
                    gc = 0;
                }

                Vector2 drawLoc = ScrollManager.GetScreenLoc(new Vector3(c.loc.X,c.loc.Y,gc),1);
                float rotation = 0;
                bool senseOfFloor = false;
                // Broom, birdemic and incline modes place the shadow by a mode-specific elevation;
                // incline also tilts it, and surfing switches the height fade rule.
                if (Game1.map.specialModeMgr.IsBrooms())
                {
                    drawLoc = ScrollManager.GetScreenLoc(new Vector2(
                        c.loc.X, c.loc.Y + Game1.map.specialModeMgr.GetBroomsElev()), 1);
                }
                else if (Game1.map.specialModeMgr.IsBirdemic())
                {
                    drawLoc = ScrollManager.GetScreenLoc(new Vector2(
                        c.loc.X, c.loc.Y + Game1.map.specialModeMgr.GetBirdemicElev()), 1);
                }else
                if (Game1.map.specialModeMgr.IsIncline())
                {
                    drawLoc = ScrollManager.GetScreenLoc(new Vector2(
                        c.loc.X, c.loc.Y + Game1.map.specialModeMgr.InclineDifY(c.loc.X)), 1);
                    rotation = Game1.map.specialModeMgr.InclineFrame() * MathHelper.Pi * 0.125f;
                    if (Game1.map.specialModeMgr.IsSurf())
                        senseOfFloor = true;
                }

                float w = 0.75f * ScrollManager.cannedDepth[0];

                Animation animation = Game1.charDef[c.defIdx].GetAnimation(c.cAnim.anim);
                if (animation == null)
                {
                    return;
                }
                    

                // The clamped key is written back into the character's animation state.
                if (c.cAnim.key > animation.keyFrame.Length - 1)
                    c.cAnim.key = animation.keyFrame.Length - 1;
                Frame frame = Game1.charDef[c.defIdx].GetFrame(animation.keyFrame[c.cAnim.key].frameRef);
                Rectangle dest = new Rectangle();
                Vector2 origin = new Vector2();

                // Driving on the highway, the first part whose cell is over 400 pixels wide casts
                // one stretched shadow instead (cell width 800 gives 2 across), fading to nothing
                // at 500 units up.
                if (Game1.map.specialModeMgr.IsHighway() && c.cAnim.canCar && c.hp >= 0)
                {
                    for (int z = 0; z < frame.parts; z++)
                    {
                        if (frame.part[z].idx <= -1)
                        {
                            continue;
                        }

                        int idx = frame.part[z].idx;

                        dest = Game1.textures[m.tex[c.texVar]].GetSpriteRect(idx);
                        float width = dest.Width;
                        if (dest.Width > 400)
                        {
                            idx = 77;

                            Texture2D t = Game1.drawMgr.GetSpritesTexture().GetTexture();
                            origin = Game1.drawMgr.GetSpritesTexture().GetSpriteOrigin(idx);
                            dest = Game1.drawMgr.GetSpritesTexture().GetSpriteRect(idx);
                            origin.X -= dest.X;
                            origin.Y -= dest.Y;

                            float height = 1;
                            if (c.loc.Z > 0)
                            {
                                height = (500 - c.loc.Z) / 500;
                            }
                            Color col = new Color(0, 0, 0, height * 0.5f);

                            Vector2 loc = frame.part[z].location * w + drawLoc;
                            loc.Y = drawLoc.Y;
                            Vector2 scale2 = frame.part[z].scaling * w;
                            scale2.Y = 0.5f;
                            scale2.X = width / 400;
                            w *= scale;


                            SpriteTools.sprite.Draw(t, loc, dest, col, 0,
                                origin,
                                scale2, SpriteEffects.None, 1f);
                            return;
                        }
                    }
                }

                // Shadow size comes from the largest body or bone cell: X = (width + height) / 400
                // and Y = X / 2.5, so a 200 by 200 cell gives 1 and 0.4; X is at least 1.
                Vector2 maxScale = new Vector2();
                for (int z = 0; z < frame.GetPartArray().Length; z++)
                {
                    if (frame.part[z].idx > -1 && (frame.part[z].idx < 64 || frame.part[z].idx >= 192 && frame.part[z].idx < 256)
                        && Game1.textures.ContainsKey(Game1.charDef[c.defIdx].texName))
                    {
                        Rectangle pos = Game1.textures[Game1.charDef[c.defIdx].texName].GetSpriteRect(frame.part[z].idx);
                        Vector2 scaly = new Vector2();
                        scaly.X = (pos.Width + pos.Height) / 400.0f;
                        scaly.Y = scaly.X / (2.5f);

                        if (scaly.X > maxScale.X)
                            maxScale.X = scaly.X;
                        if (scaly.Y > maxScale.Y)
                            maxScale.Y = scaly.Y;
                    }
                }
                if (maxScale.X > 0)
                {
                    if (maxScale.X < 1)
                        maxScale.X = 1;
                    if (maxScale.Y < maxScale.X / 2.5f)
                        maxScale.Y = maxScale.X / 2.5f;

                    // Height fade: 250 units above ground gives 0.5, so shadow alpha 0.25. With
                    // senseOfFloor it is 0.1 + Z / 500 instead, darker the higher the character.
                    float height = 1;
                    if (c.loc.Z > gc)
                    {
                        height = (500 + gc - c.loc.Z) / 500;
                        if (senseOfFloor)
                        {
                            height = 0.1f + c.loc.Z / 500.0f;
                        }
                    }
                    Color col = new Color(0, 0, 0, 0.5f * height);

                    int idx = 46;
                    Texture2D t = Game1.drawMgr.GetSpritesTexture().GetTexture();
                    dest = Game1.drawMgr.GetSpritesTexture().GetSpriteRect(idx);
                    origin = Game1.drawMgr.GetSpritesTexture().GetSpriteOrigin(idx);
                    origin.X -= dest.X;
                    origin.Y -= dest.Y;


                    SpriteTools.sprite.Draw(t, drawLoc, dest, col, rotation,
                        origin,
                        maxScale * ScrollManager.cannedDepth[0] * 1.5f * scale, SpriteEffects.None, 1f);
                }

                // Overdrive aura drawn additively in the character's colour, growing with
                // strength; defIdx 3 is 1.5 times thicker.
                if (c.charUpdate.overDrive > 0.25f)
                {
                    SpriteTools.End();
                    SpriteTools.BeginAdditive();
                    float briteF = c.charUpdate.overDrive - 0.25f;
                    if (briteF > 1)
                        briteF = 1;

                    float r = 1;
                    float g = 1;
                    float b = 1;

                    switch (c.defIdx)
                    {
                        case 0://harley
                            r = 0.2f;
                            g = 1;
                            b = 0.2f; break;
                        case 1://jaime
                            r = 1;
                            g = 0.2f;
                            b = 0.3f; break;
                        case 2:
                            r = 1;
                            g = 1;
                            b = 0f;//remy
                            break;
                        case 3://cj
                            r = 1;
                            g = 0.5f;
                            b = 0f;
                            break;
                        case 4://agent p
                            r = 1;
                            g = 0.9f;
                            b = 0.9f;
                            break;
                    }

                    XSprite rect = Game1.drawMgr.GetSpritesTexture().cell[14];

                    float thickness = (c.defIdx == 3) ? 1.5f : 1;
                    // In state 1 a round glow is drawn 80 units up; otherwise a tall column from
                    // the top half of the cell. Both also get a flattened ring at the feet.
                    if (c.state == 1)
                    {
                        Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(c.loc + new Vector3(0, 0, 80 ),0), 14,
                            new Vector2(1, 1) * ScrollManager.cannedDepth[0] * (3 + briteF) * thickness, 0,
                            briteF * r,
                            briteF * g,
                            briteF * b, 1);
                    }
                    else
                    {
                        SpriteTools.sprite.Draw(Game1.drawMgr.GetSpritesTexture().GetTexture(), drawLoc, new Rectangle(rect.srcRect.X, rect.srcRect.Y, rect.srcRect.Width, rect.srcRect.Height / 2),
                            new Color(r,g,b,briteF), 0,
                            rect.origin - new Vector2(rect.srcRect.X, rect.srcRect.Y),
                            new Vector2(0.500f, 2) * ScrollManager.cannedDepth[0] * (3 + briteF) * thickness, SpriteEffects.None, 1f);
                    }
                    Game1.drawMgr.GetSpritesTexture().Draw(drawLoc, 14,
                        new Vector2(1, 0.5f) * ScrollManager.cannedDepth[0] * (3 + briteF) * thickness, 0, 
                        briteF * r,
                        briteF * g,
                        briteF * b, 1);

                    SpriteTools.End();
                    SpriteTools.BeginAlpha();
                }
            }
        }



        internal void ClearHPDraw(){
            hpDraw = 0;
        }



        /// <summary>
        /// Buff rings pulse outward on the ground. Two rings half a cycle apart grow from 0.8 to
        /// 1.6 times depth, fading in over the first quarter and out over the last; e.g. a = 0.1
        /// gives brightness 0.4.
        /// </summary>
        internal void DrawBuffs()
        {
            if (c.buffs.defense || c.buffs.attack || c.buffs.speed || c.charmed || c.buffs.doub)
            {
                // sprayRot times 2 is wrapped once by a full turn, then turned into a 0 to 1
                // cycle; the while loop below handles anything still past 1.
                float rot = c.sprayRot * 2;
                if (rot > 6.28f)
                    rot -= 6.28f;

                rot /= 6.28f;
                for (int ring = 0; ring < 2; ring++)
                {
                    float a = rot;
                    a += ((float)ring) * 0.5f;
                    while (a > 1)
                    {
                        a--;
                    }
                    float brite = 1;
                    if (a < 0.25f)
                        brite = a * 4;
                    if (a > 0.75f)
                        brite = (1 - a) * 4;

                    float gc = Game1.Map().GetGround(c.loc);
                    if (c.buffs.defense)
                        Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(new Vector3(c.loc.X, c.loc.Y, gc), 0),
                       145, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * (1 + a) * 0.8f, 0,
                       0.1f * brite,
                       0.2f * brite,
                       1 * brite, 1);

                    if (c.buffs.attack)
                        Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(new Vector3(c.loc.X, c.loc.Y, gc), 0),
                       89, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * (1 + a) * 0.8f, 0,
                       1 * brite,
                       (0.9f) * brite - a,
                       0.2f * brite, 1);

                    if (c.charmed)
                        Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(new Vector3(c.loc.X, c.loc.Y, gc), 0),
                       1, new Vector2(1, 0.5f) * ScrollManager.cannedDepth[0] * (1 + a) * 0.8f, 0,
                       0.1f * brite,
                       1 * brite,
                       0.5f * brite, 1);

                    // The double buff alternates sprite 34 and sprite 89 between the two rings.
                    if (c.buffs.doub)
                        Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(new Vector3(c.loc.X, c.loc.Y, gc), 0),
                       (ring == 0) ? 34 : 89, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * (1 + a) * 0.8f, 0,
                       0.1f * brite,
                       (0.9f) * brite - a,
                       1 * brite, 1);

                    if (c.buffs.speed)
                    {
                        // The speed ring runs a quarter cycle ahead of the other rings.
                        a += 0.25f;
                        while (a > 1)
                        {
                            a--;
                        }
                        brite = 1;
                        if (a < 0.25f)
                            brite = a * 4;
                        if (a > 0.75f)
                            brite = (1 - a) * 4;
                        Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(new Vector3(c.loc.X, c.loc.Y, gc), 0),
                       34, new Vector2(1, 1) * ScrollManager.cannedDepth[0] * (1 + a) * 0.8f, 0,
                       0.1f * brite,
                       1 * brite,
                       0.2f * brite, 1);
                    }

                }

            }
        }

        /// <summary>
        /// Draws the button prompt for a pending action; a negative X on xActionVec means none. The
        /// prompt is kept 100 pixels from either screen edge.
        /// </summary>
        internal void DrawXAction()
        {
            if (c.charUpdate.xActionVec.X < 0)
                return;

            Vector2 drawLoc = c.charUpdate.xActionVec;
            if (drawLoc.X < 100)
                drawLoc.X = 100;
            if (drawLoc.X > ScrollManager.screenSize.X - 100)
                drawLoc.X = ScrollManager.screenSize.X - 100;

            switch (c.charUpdate.xActionMod)
            {
                // Modes 3 and 4 show a pulsing attack prompt over a backing sprite, mode 4 at
                // twice the size.
                case 3:
                    Game1.drawMgr.GetSpritesTexture().Draw(drawLoc, 14, new Vector2(1, 1), 0, 1, 1, 1, 1);//underpinning

                    melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.NormalAttack, drawLoc,
                        new Color(1, 1, 1, 1), 0, new Vector2(64, 64), Rand.GetRandomFloat(0.5f, 0.8f), SpriteEffects.None, 1);
                    break;
                case 4:
                    Game1.drawMgr.GetSpritesTexture().Draw(drawLoc, 14, new Vector2(2, 2), 0, 1, 1, 1, 1);//underpinning

                    melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.NormalAttack, drawLoc,
                        new Color(1, 1, 1, 1), 0, new Vector2(64, 64), Rand.GetRandomFloat(1f, 2f), SpriteEffects.None, 1);
                    break;
                case 5:
                    // Mode 5 shows throw-off progress as up to 8 wedges at 45 degree steps:
                    // fThrowOffCount 5.5 gives 0.5 and 4 wedges, and the last wedge is also drawn
                    // at the exact progress angle.
                    float countPerc = c.charUpdate.fThrowOffCount / 11f;

                    int x = (int)(countPerc * 8);

                    Vector2 newDrawLoc = drawLoc + Rand.GetRandomVec2(-1, 1, -1, 1) * 4;//shake it?
                    for (int i = 0; i < x; i++)
                    {
                        float r = i * (3.14f / 4);
                        float alpha = 0.7f;
                        SpriteTools.sprite.Draw(Game1.attribsTex, newDrawLoc, new Rectangle(64, 512, 64, 64), 
                            new Color(1, 1, 1, 1), r, new Vector2(0, 64), alpha, SpriteEffects.None, 1);
                        if (i == x - 1)
                        {
                            SpriteTools.sprite.Draw(Game1.attribsTex, newDrawLoc, new Rectangle(64, 512, 64, 64), 
                                new Color(1, 1, 1, 1), countPerc * (6.28f) - (3.14f / 4), new Vector2(0, 64), alpha, SpriteEffects.None, 1);
                        }
                    }

                    
                    Game1.drawMgr.GetSpritesTexture().Draw(drawLoc, 14, new Vector2(1, 1), 0, 1, 1, 1, 1);//underpinning
                    // The throw-off prompt shows heavy attack for button 2, normal attack for 1,
                    // and jump for any other value.
                    melvelinPort.DrawButtonAttrib((c.charUpdate.throwOffButton == 2) ? 
                        melvelinPort.InputAction.HeavyAttack : (c.charUpdate.throwOffButton == 1 ? melvelinPort.InputAction.NormalAttack: melvelinPort.InputAction.JumpAccept), drawLoc,
                        new Color(1, 1, 1, 1), 0, new Vector2(64, 64), Rand.GetRandomFloat(0.5f, 0.8f), SpriteEffects.None, 1);
                    break;
                case 2:
                    // Modes 2, 0 and 1 show a fixed-size prompt for grab cancel, normal attack and
                    // heavy attack.
                    melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.GrabCancel, drawLoc,
                        new Color(1, 1, 1, 1), 0, new Vector2(64, 64), 0.5f, SpriteEffects.None, 1);
                    break;
                case 0:
                    melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.NormalAttack, drawLoc,
                        new Color(1, 1, 1, 1), 0, new Vector2(64, 64), 0.5f, SpriteEffects.None, 1);
                    break;
                case 1:
                    melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.HeavyAttack, drawLoc,
                        new Color(1, 1, 1, 1), 0, new Vector2(64, 64), 0.5f, SpriteEffects.None, 1);
                    break;
            }
        }
    }
}
