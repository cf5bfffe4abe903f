/*
 * Walks a character up to another actor, plays the inking, then grants a tattoo. Activate stores
 * the start point and a spot beside that actor. Update is then called each frame and runs three
 * states in turn: approach by interpolation, wait for the actor's animation to finish, then finish
 * by adding the tattoo, checking achievements and queuing an email. AllDone can jump straight to
 * the finishing state.
 */
using Microsoft.Xna.Framework;
using CharlieWin.sfx;

namespace CharlieWin.character
{
    public class CharInk
    {
        private const int STATE_INIT = 0, STATE_GO = 1, STATE_OUTIT = 2;

        public Character c;
        public bool active;
        public int inker;
        public Vector3 pLoc, inkLoc;
        private float prog;
        public int state;
        public int tattooToGet;

        public CharInk(Character c)
        {
            this.c = c;
        }

        public void Activate(int inker, int tattooToGet)
        {
            // A call is ignored while a session is running, so a second request cannot restart the
            // walk midway.
            if (!active)
            {
                this.tattooToGet = tattooToGet;
                this.inker = inker;

                c.cAnim.SetAnimation("run", true);

                pLoc = c.loc;
                // The character stands 120 units away, on the side the inker faces. For example,
                // an inker at X 500 with face 1 gives X 380 and a Y one unit lower. The character
                // is then turned the other way so the two face each other.
                inkLoc = Game1.actorMgr.actor[inker].loc + new Vector3(-120 * (Game1.actorMgr.actor[inker].face == 1 ? 1 : -1), -1, 0);
                c.face = 1 - Game1.actorMgr.actor[inker].face;

                c.stats.clothesVis[0] = false;
                state = STATE_INIT;
                prog = 0;
                active = true;
            }
        }

        public void Update(Player p)
        {
            if (!active) return;

            switch (state)
            {
                case STATE_INIT:

                    // Approach

                    c.loc = pLoc + (inkLoc - pLoc) * prog;
                    // prog rises by five per second, so the walk takes about 0.2 s. The check
                    // below snaps the position to inkLoc because the last interpolation step can
                    // stop short of it.
                    prog += Game1.frameTime * 5;
                    c.cAnim.SetAnimation("run");

                    if (prog > 1)
                    {
                        c.loc = inkLoc;
                        state = STATE_GO;
                        prog = 0;

                        c.cAnim.SetAnimation("inked");
                        Game1.actorMgr.actor[inker].SetAnim("ink", Game1.clothes);
                        Sound.PlaySnd(Sound.Category.FX, "ink");
                    }

                    break;

                case STATE_GO:

                    // An anim value of 0 is taken to mean that the inker's ink animation has
                    // finished.
                    if (Game1.actorMgr.actor[inker].anim == 0)
                    {
                        state = STATE_OUTIT;
                    }

                    break;

                case STATE_OUTIT:

                    c.loc.Y += 32;

                    if (!c.charUpdate.IsRemoteCharacter())
                    {

                        c.cAnim.SetAnimation("clothes");

                        // tattooToGet is one-based, while the tattoo slots in stats are
                        // zero-based.
                        c.stats.AddTattoo(tattooToGet - 1, p);

                        active = false;

                        if (p.state == 3)
                        {
                            p.achievements.achievement[8].Unlock(false);
                            bool allTattoos = true;
                            // Achievement 9 needs every tattoo slot from 0 to 6.
                            for (int i = 0; i < 7; i++)
                            {
                                if (!c.stats.GetTattoo(i))
                                    allTattoos = false;
                            }
                            if (allTattoos)
                                p.achievements.achievement[9].Unlock(false);
                        }

                        p.email.AddEmail(64);
                    }

                    break;
            }
        }

        internal void AllDone()
        {
            state = STATE_OUTIT;
        }

        internal bool NeedsFreeTat()
        {
            return c.stats.HasMagic(1) == false && c.stats.HasMagic(2) == false;
        }
    }
}
