/*
 * Runs one player's in-phone inbox: a list of bank email IDs with read flags, kept newest first
 * and free of duplicate IDs. Update is called each frame to open, close, navigate and fade the
 * panel, and to switch between the list and a single message. Prepare paints the current view into
 * the player's off-screen target, and Draw places that target beside the character. Write and Read
 * save and restore the list in the same layout, and the static SendEmail calls hand one email to
 * every active player slot or only to those with a matching defIdx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CharlieWin.text;
using CharlieWin.sfx;
using CharlieWin.character;
using System.IO;

namespace CharlieWin.player.squiddlus
{
    public class PlayerEmail
    {
        /// <summary>
        /// Owner, used to reach the other phone panels, the tutorial, the inventory and the network
        /// status flag.
        /// </summary>
        Player p;

        public bool active = false;
        public float alpha = 0;

        /// <summary>
        /// Header texts for the list view; entries 1 and 2 are drawn side by side.
        /// </summary>
        StringBuilder[] strs;
        /// <summary>
        /// cursor is the selected row; fcursor eases toward it each frame and drives the highlight
        /// and the list scrolling.
        /// </summary>
        int cursor;
        float fcursor;

        /// <summary>
        /// Set whenever a new email is added, and cleared only when the panel opens.
        /// </summary>
        public bool unread;        

        public float frame;

        /// <summary>
        /// List scroll in pixels, adjusted so the selected row stays between y 150 and 280.
        /// readScroll is the message view's own offset.
        /// </summary>
        float scroll;
        float readScroll;
        List<Email> emails;

        /// <summary>
        /// Wrapped lines of the last opened message, filled by ReadEmail and drawn by Prepare while
        /// readFrame is above 0.
        /// </summary>
        StringBuilder[] body;
        StringBuilder[] title;

        /// <summary>
        /// readFrame moves from 0 to 1 over about a sixth of a second as the message view slides
        /// in, and back as it leaves.
        /// </summary>
        bool readMode;
        float readFrame;

        public PlayerEmail(Player p)
        {
            this.p = p;
            unread = false;
            this.strs = new StringBuilder[] { 
                new StringBuilder(CharlieText.email_inbox_trollmail), 
                new StringBuilder(CharlieText.email_all), 
                new StringBuilder(CharlieText.email_unread), 
                new StringBuilder(CharlieText.email_flagged) 
            };

            emails = new List<Email>();
            // The two starting emails are added without tutorial prompts, and unread is then reset
            // because AddEmail sets it.
            AddEmail(0,true);
            AddEmail(2,true);
            unread = false;
        }

        /// <summary>
        /// Layout: an Int32 count, then for each entry its Int32 bank ID and a Boolean read flag,
        /// newest first. Read consumes exactly this layout.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(emails.Count);
            for( int a=0;a<emails.Count;a++)
            {
                writer.Write(emails[a].ID);
                writer.Write(emails[a].read);
            }
        }

        /// <summary>
        /// Replaces the list with the saved entries; cursor, unread and the open message are left
        /// as they were.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            int n = reader.ReadInt32();
            emails.Clear();
            for (int a = 0; a < n; a++)
            {
                Email e = new Email();
                e.ID = reader.ReadInt32();
                e.read = reader.ReadBoolean();
                emails.Add(e);
            }
        }

        /// <summary>
        /// ID is a position in this player's list, not a bank ID; the bank entry is reached through
        /// emails[ID].ID. The message is marked read and wrapped, the body at width 14 for Japanese
        /// and 17 otherwise and the title at 14. A one-line placeholder is used when wrapping
        /// yields no lines.
        /// </summary>
        private void ReadEmail(int ID)
        {
            emails[ID].read = true;
            string[] strs = PlayerSquip.EmailWordWrap(EmailBank.emails[emails[ID].ID].body, 
                Text.language==Text.LANGUAGE_JAPAN ? 14: 17);
            
            if (strs.Length > 0)
            {                
                body = new StringBuilder[strs.Length];
                for (int a = 0; a < strs.Length; a++)
                {
                    body[a] = new StringBuilder(strs[a]);
                }
            }
            else
            {
                body = new StringBuilder[] { new StringBuilder("I am error") };
            }
            strs = PlayerSquip.WordWrap(EmailBank.emails[emails[ID].ID].title.ToString(), 14);
            
            if (strs.Length > 0)
            {
                title = new StringBuilder[strs.Length];
                for (int a = 0; a < strs.Length; a++)
                {
                    title[a] = new StringBuilder(strs[a]);
                }
            }
            else
            {
                title = new StringBuilder[] { new StringBuilder("I am error") };
            }

            readScroll = 0;
            // Update's read branch takes over on the next frame, raising readFrame from wherever
            // it was.
            this.readMode = true;
        }

        /// <summary>
        /// Gameplay overload; unlike the constructor's calls, it shows the email tutorial prompt.
        /// </summary>
        public void AddEmail(int ID){  AddEmail(ID,false);           }
        /// <summary>
        /// Looks the name up in the bank and does nothing when the lookup returns -1.
        /// </summary>
        public void AddEmail(string s)
        {
            int ID = EmailBank.GetEmailIDFromFriendlyName(s);
            if (ID > -1)
            {
                AddEmail(ID, false);
            }
        }

        /// <summary>
        /// Adding an ID that is already present returns at once, so repeated sends leave a single
        /// entry. New entries go to index 0, which keeps the list newest first, and they mark the
        /// inbox unread.
        /// </summary>
        public void AddEmail(int ID,bool noTut)
        {
            foreach (Email e in emails)
            {
                if (e.ID == ID) return;
            }

            Email x = new Email();
            x.ID = ID;
            x.read = false;
            emails.Insert(0,x);
            unread = true;

            if (!noTut)
            {
                p.tut.ShowEmail();
            }
        }

        internal void Update(Character me)
        {
	        // Outside game state 2 the panel is forced shut, and the network status flag is raised
	        // on every such frame.
	        if (GameStateManager.gameState != 2)
	        {
		        this.active=false;
                p.net.needsNetWriteStatus = true; 
		        return ;
	        }


            if (active)
            {
                p.net.needsNetWriteStatus = true; 
                if (readMode)
                {
                    // At 6 per second the slide-in takes about 1/6 s, and the clamp stops it at
                    // exactly 1.
                    if (readFrame < 1)
                    {
                        readFrame += Game1.frameTime * 6;
                        if (readFrame > 1) readFrame = 1;
                    }

                    readScroll += me.charKeys.keyMove.Y * Game1.frameTime * 300;
                    // The largest scroll is the text height beyond the 200 px view: 2 title lines
                    // and 10 body lines give 12*30-200 = 160. For shorter text f is negative, and
                    // the second clamp leaves readScroll at 0.
                    float f = title.Length * 30 + body.Length * 30 - 200;
                    if (readScroll > f) readScroll = f;
                    if (readScroll < 0) readScroll = 0;

                    // Grab or B steps back to the list without closing; the email key or a blocked
                    // inventory closes the whole panel below.
                    if (me.charKeys.keyGrab || me.charKeys.keySpecialB)
                    {                     
                        this.readMode = false;
                        Sound.PlaySnd(Sound.Category.FX, "phoneclick");
                    }

                    if (me.charKeys.keyEmail || !Game1.map.specialModeMgr.CanShowInv(me))
                    {
                        this.active = false;
                        p.net.needsNetWriteStatus = true; 
                        if (Game1.map.specialModeMgr.IsAnimatedInvUse() && me.cAnim.animName == "phone")
                        {
                            me.cAnim.SetAnimation("phoneout");
                        }
                        Sound.PlaySnd(Sound.Category.FX, "throw");
                        Sound.PlaySnd(Sound.Category.FX, "phoneclick");
                    }

                }
                else
                {

                    if (readFrame > 0)
                    {
                        readFrame -= Game1.frameTime * 6;
                        if (readFrame < 0) readFrame = 0;
                    }

                    // Each frame fcursor covers 10*frameTime of the remaining gap: a gap of 1 at
                    // frameTime 1/60 moves about 0.167. The clamps stop it from passing cursor.
                    int n = this.emails.Count;
                    if (this.fcursor < this.cursor)
                    {
                        this.fcursor += (this.cursor - this.fcursor) * 10 * Game1.frameTime;
                        if (this.fcursor > this.cursor) this.fcursor = this.cursor;
                    }
                    if (this.fcursor > this.cursor)
                    {
                        this.fcursor += (this.cursor - this.fcursor) * 10 * Game1.frameTime;
                        if (this.fcursor < this.cursor) this.fcursor = this.cursor;
                    }

                    // Down and up wrap around the list: down from the last row goes to 0, and up
                    // from 0 goes to n-1.
                    if (me.charKeys.keyTapDown)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "swing");
                        this.cursor++;
                        if (this.cursor >= n)
                            this.cursor = 0;
                    }
                    if (me.charKeys.keyTapUp)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "throw");
                        this.cursor--;
                        if (this.cursor < 0)
                            this.cursor = n - 1;
                    }

                    // Opens the selected entry. cursor changes only in this list branch, so it
                    // stays fixed while reading, and Prepare relies on that when it reads
                    // emails[cursor].
                    if (me.charKeys.keyJump || me.charKeys.keySpecialA)
                    {
                        ReadEmail(cursor);
                        Sound.PlaySnd(Sound.Category.FX, "phonepop");
                    }

                    // Screen y of the selected row, matching Prepare's rows spaced 70 apart from
                    // 140. Outside 150–280 the scroll closes 15*frameTime of the overshoot per
                    // frame: fcursor 4 with scroll 0 gives 420, so scroll grows by
                    // 140*15*frameTime.
                    float matchFloat = this.fcursor * 70 + 140 - this.scroll;
                    if (matchFloat > 280)
                    {
                        this.scroll += (matchFloat - 280) * Game1.frameTime * 15;
                    }
                    if (matchFloat < 150)
                    {
                        this.scroll -= (150 - matchFloat) * Game1.frameTime * 15;
                    }

                    if (this.scroll < 0) this.scroll = 0;
                    // In list mode Grab and B close the panel, whereas in read mode they only
                    // return to the list.
                    if (me.charKeys.keyGrab || me.charKeys.keySpecialB || me.charKeys.keyEmail || !Game1.map.specialModeMgr.CanShowInv(me))
                    {
                        this.active = false;
                        if (Game1.map.specialModeMgr.IsAnimatedInvUse() && me.cAnim.animName == "phone")
                        {
                            me.cAnim.SetAnimation("phoneout");
                        }
                        Sound.PlaySnd(Sound.Category.FX, "throw");
                        Sound.PlaySnd(Sound.Category.FX, "phoneclick");
                    }
                }

                // Fades in at 10 per second, reaching full opacity after about 0.1 s; closing
                // fades out at the same rate below.
                if (this.alpha < 1)
                {
                    this.alpha += Game1.frameTime * 10;
                    if (this.alpha > 1) this.alpha = 1;
                }
            }
            else
            {
                // TryShowInv is evaluated only while the email key is down, and before CanShowInv.
                // The tutorial is told of the press even when the team-up state then keeps the
                // panel shut.
                if (me.charKeys.keyEmail && p.TryShowInv(me) && Game1.map.specialModeMgr.CanShowInv(me) )
                {
                    p.tut.EmailClick();

                    if (me.charTeamup.state == 0)
                    {
                        this.Activate(me);
                        p.net.needsNetWriteStatus = true;
                        // The phone animation starts only when the character's state is 0 and the
                        // current mode animates inventory use.
                        if (me.state == 0 && Game1.map.specialModeMgr.IsAnimatedInvUse())
                        {
                            me.cAnim.SetAnimation("phone");
                        }
                        Sound.PlaySnd(Sound.Category.FX, "swing");
                        Sound.PlaySnd(Sound.Category.FX, "phoneclick");
                    }
                }

                if (this.alpha > 0)
                {
                    this.alpha -= Game1.frameTime * 10;
                    if (this.alpha < 0) this.alpha = 0;
                }
            }

        }

        /// <summary>
        /// Switches the other phone panels and the inventory off, so PlayerCamRender.Prepare, which
        /// prefers level-up over email, renders this inbox. It returns to the top of the list in
        /// list mode but leaves fcursor alone, so the highlight glides up from its last position.
        /// </summary>
        internal void Activate(Character me)
        {
            this.p.squiddlus.active = false;
            this.p.camPhone.active = false;
            this.p.levUp.active = false;
            this.p.inv.active = false;
            this.scroll = 0;
            this.cursor = 0;
            this.active = true;
            this.readMode = false;
            this.readFrame = 0;

            this.p.inv.nudgeVec = new Vector2();
            this.p.inv.nudgeGoalVec = new Vector2();
            this.unread = false;
        }

        internal void Prepare(RenderTarget2D mainTarg)
        {
            // White background covering the whole 200x340 target.
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, 200, 340), new Color(1f, 1f, 1f, 1f));

            if (readFrame < 1)
            {
                // As readFrame rises the list slides up to 300 px left and fades. The three header
                // lines rise at different speeds, up to 400, 300 and 100 px at the end of the
                // transition.
                float xMod = 0;
                if (readFrame > 0)
                {
                    xMod = -readFrame * 300; 
                }

                float c = 1;
                if(readFrame>0)
                {
                    c = 1-readFrame;
                }

                Text.DrawText(strs[0], new Vector2(10+xMod, 45 - scroll-(1-c)*400), new Color(0f, 0f, 0f, c), 0.35f);
                Text.DrawText(strs[1], new Vector2(10+xMod, 85 - scroll-(1-c)*300), new Color(0f, 0f, 0f, c), 1f);
                // Placed just right of the previous header text, whose width comes from
                // GetStringSpace.
                Text.DrawText(strs[2], new Vector2(10 + xMod + Text.GetStringSpace(strs[1], 1), 85 - scroll - (1 - c) * 100), new Color(0f, 0f, 0f, c * 0.5f), 1f);

                float f = 140;

                for (int a = 0; a < emails.Count; a++)
                {
                    Email e = emails[a];

                    // Highlight strength is 1 minus the row's distance from fcursor, and zero
                    // beyond one row: fcursor 2.3 gives row 2 a strength of 0.7 and row 3 a
                    // strength of 0.3.
                    float l = fcursor - a;
                    if (l < 0) l = -l;
                    l = (l < 1) ? 1 - l : 0;
                    if (readFrame > 0)
                    {
                        l *= 1-readFrame;
                    }

                    float r = 0.1f;
                    float g = 0.6f;
                    float b = 0.9f;
                    float x = l;

                    // Unread rows get a blue bar; read rows get a black bar at 45% of the
                    // strength.
                    if (e.read)
                    {
                        r = 0;
                        g = 0;
                        b = 0;
                        x = l * 0.45f;
                    }
                    if (l > 0)
                        SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle((int)(xMod), (int)(f - scroll) - 26, 200, 75), new Color(r, g, b, x));

                    // Sender text goes from black to white as the highlight grows; read rows are
                    // also faded to between 0.5 and 0.85 alpha.
                    r = l;
                    g = l;
                    b = l;
                    x = 1;
                    if (e.read)
                    {
                        r = l;
                        g = l;
                        b = l;
                        x = 0.5f + l * 0.35f;
                    }

                    Text.DrawText(EmailBank.senders[EmailBank.emails[e.ID].sender], new Vector2(10 + xMod, f - scroll), new Color(r, g, b, x), 0.8f);
                    // Unread titles blend from light blue to white as the highlight grows.
                    r = 0.1f + l * 0.9f;
                    g = 0.6f + l * 0.4f;
                    b = 0.9f + l * 0.1f;
                    x = 1;
                    if (e.read)
                    {
                        r = l;
                        g = l;
                        b = l;
                        x = 0.5f + l * 0.35f;
                    }

                    Text.DrawText(EmailBank.emails[e.ID].title, new Vector2(10 + xMod, f + 30 - scroll), new Color(r, g, b, x), 0.5f);

                    f += 70;
                }
            }
            // The open message slides in from 300 px to the right, using the entry under cursor
            // and the lines that ReadEmail built.
            if (readFrame > 0)
            {
                float xMod = (1-readFrame) * 300;
                Email e = emails[cursor];
                Text.DrawText(EmailBank.senders[EmailBank.emails[e.ID].sender], new Vector2(10 + xMod, 45 - readScroll), new Color(0f, 0f, 0f, readFrame), 1f);

                float f = 90;
                for (int a = 0; a < title.Length; a++)
                {
                    Text.DrawText(title[a], new Vector2(10 + xMod, f - readScroll), new Color(0.1f, 0.6f, 0.9f, readFrame), 0.8f,0,170);
                    f += 30;
                }
                Text.DrawText(EmailBank.senders[EmailBank.emails[e.ID].sender], new Vector2(10 + xMod, f - readScroll), new Color(0f, 0f, 0f, readFrame * 0.5f), 0.3f);
                Text.DrawText(EmailBank.emails[e.ID].title, new Vector2(10 + xMod, f + 10 - readScroll), new Color(0f, 0f, 0f, readFrame * 0.5f), 0.3f);

                f += 50;
                for (int a = 0; a < body.Length; a++)
                {
                    // During the transition each body line is pushed down a further
                    // a*(1-readFrame)*30, so the lines close up as the view arrives.
                    Text.DrawText(body[a], new Vector2(10 + xMod, f + a * 30 - readScroll + a * (1 - readFrame) * 30), new Color(0f, 0f, 0f, readFrame), 0.6f,0,170);
                }

            }
        }

        /// <summary>
        /// Shows the phone on the side the character faces, and only while alpha is above 0.
        /// </summary>
        internal void Draw(Character me)
        {
            if(alpha>0)
            {
                float XDir = (me.face > 0) ? 1 : -1;

                // The sine term makes the panel swell as it opens: alpha 0.5 gives 0.5+0.4 = 0.9,
                // and alpha 1 gives about 1. The tilt f shrinks toward 0.01 as the size nears 1
                // and is mirrored by the facing direction.
                float renderScaleMod = alpha;
                renderScaleMod += (float)Math.Sin(alpha*3.14f) * 0.4f;

                float f = (1 - renderScaleMod) * XDir;

                renderScaleMod *= 0.8f;                
                f +=  0.01f * XDir;

                Vector2 vec = MapEdit.ScrollManager.GetScreenLoc(me.loc + new Vector3(200* renderScaleMod * XDir, -100, 0), 1);
                

                // After the two 0.8 factors, a fully open phone draws at 0.64 scale. Holding zoom
                // adds keyZoom*0.35 and shifts the phone back toward the character.
                renderScaleMod *= 0.8f;
                vec.X += 70 * renderScaleMod * XDir;
                float zoomMod = me.charKeys.keyZoom * 0.35f;
                if (zoomMod > 0)
                {
                    renderScaleMod += zoomMod;
                    vec.X -= 30 * renderScaleMod * XDir*zoomMod; 
                }

                vec +=  this.p.inv.nudgeVec;
                // Stores the phone position, offset by (-200, -100), on the inventory.
                this.p.inv.drawVec = vec + new Vector2(-200, -100);

                if (Game1.player.heroCount > 2)
                {
                    p.DrawIcon(vec + new Vector2(11, -191) * renderScaleMod, me, 0.9f*renderScaleMod, false, true);
                }

                Game1.textures["squiddlus"].Draw(vec + new Vector2(11, 11) * renderScaleMod, 3, new Vector2(1, 1)*renderScaleMod*1.0125f, f,    0f, 0f,0f, 0.3f);
                // The render target is copied only at full alpha, matching the threshold in
                // PlayerCamRender.Active. While fading, a black quad of the target's 200x340 size
                // is drawn instead.
                if (alpha >= 1)
                {
                    Game1.camPhoneRender.BasicDraw(me.ID, vec, f, renderScaleMod, 0);
                }
                else
                {
                    SpriteTools.sprite.Draw(Game1.nullTex, vec, new Rectangle(0, 0, 1, 1), new Color(0, 0, 0, 1), f, new Vector2(0.5f, 0.5f), new Vector2(200, 340)*renderScaleMod, SpriteEffects.None, 1);
                }

                PlayerCamPhone.DrawMag(zoomMod, vec,renderScaleMod);

                // The front of the phone frame is drawn last in a premultiplied-alpha batch, and
                // then the usual alpha batch is reopened for the caller.
                SpriteTools.End();
                SpriteTools.BeginPMAlpha();
                Game1.textures["squiddlus"].Draw(vec, 3, new Vector2(1, 1) * renderScaleMod, f);
                SpriteTools.End();
                SpriteTools.BeginAlpha();
            }
        }

        /// <summary>
        /// Copies each entry into a new Email object and resets both cursors; unread and read mode
        /// are not touched.
        /// </summary>
        internal void CopyFrom(PlayerEmail playerEmail)
        {
            this.cursor = 0;
            this.fcursor = 0;
            this.emails.Clear();
            for (int a = 0; a < playerEmail.emails.Count; a++)
            {
                Email e = new Email();
                e.ID = playerEmail.emails[a].ID;
                e.read = playerEmail.emails[a].read;
                emails.Add(e);
            }
        }

        /// <summary>
        /// ID indexes EmailBank.emails; read is set once the message is opened.
        /// </summary>
        private class Email
        {
            public int ID;
            public bool read;

        }

        internal static void SendEmail(string p)
        {
            SendEmail(p, -1);
        }

        internal static void SendEmail(string p, int defIdx)
        {
            int ID = EmailBank.GetEmailIDFromFriendlyName(p);
            if (ID > -1)
            {
                SendEmail(ID, defIdx);
            }
        }


        internal static void SendEmail(int emailID)
        {
            SendEmail(emailID, -1);
        }

        /// <summary>
        /// Delivers to each active slot, or, when defIdx is 0 or more, only to characters with that
        /// defIdx. Delivery goes through AddEmail(int), so an email a player already has is skipped
        /// and new ones show the tutorial prompt.
        /// </summary>
        internal static void SendEmail(int emailID, int defIdx)
        {
            for (int a=0;a<4;a++)
            {
                if (Game1.gamerPlayerMap.charID[a].active)
                {
                    if (defIdx < 0 || Game1.character[a].defIdx == defIdx)
                    {
                        Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[a]);
                        if( p != null)
                            p.email.AddEmail(emailID);
                    }
                }
            }
        }


    }
}
