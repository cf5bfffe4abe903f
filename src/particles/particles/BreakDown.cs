/*
 * Coloured smash icon that drops to the ground, then homes in on the nearest nearby good-guy
 * character. It lasts about 30 seconds and blinks during its last two.
 */
using MapEdit;
using CharlieWin.character;

namespace CharlieWin.particles.particles
{
    public class BreakDown : BaseParticle
    {
        public override void Init(Particle p, Microsoft.Xna.Framework.Vector3 loc, Microsoft.Xna.Framework.Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            // The colour value is passed straight to DrawSmashIcon.
            p.flags = flags;//Color

            // The owner argument is discarded; this particle never belongs to anyone.
            p.owner = -1;
            // Homing starts once frame drops below 29.5, which is 0.5 to 1.5 s after spawning.
            p.frame = Rand.GetRandomFloat(30.0f, 31.0f);

            p.size = size;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p)
        {
            float frameTime = Game1.frameTime;

            float oldFrame = p.frame;

            //Slide away highway.
            if (Game1.map.specialModeMgr.IsHighway() || Game1.map.specialModeMgr.IsBrooms()) p.loc.X -= Game1.frameTime * Game1.map.specialModeMgr.HighwaySpeed();


            float ground = Game1.Map().GetGround(p.loc);

            if (!p.grounded)
            {
                p.traj.Z -= frameTime * 2400;

                Microsoft.Xna.Framework.Vector3 tempLoc = p.loc;

                // X and Y are moved and tested one at a time. A wall hit reverts only that axis,
                // so the icon slides along walls.
                p.loc.X+=(p.traj.X*frameTime);
                if (Game1.Map().TestCol(p.loc))
                {
                    p.loc.X=tempLoc.X;

                    // On a lava floor, if the reverted position still collides, the particle is
                    // removed at once.
                    if (Game1.map.specialModeMgr.GetFloorIsLava() && Game1.Map().TestCol(p.loc))
                        { p.exists=false; return; }//Done. This particle is gone for good.
                }

                p.loc.Y+=(p.traj.Y*frameTime);
                if (Game1.Map().TestCol(p.loc)) p.loc.Y=tempLoc.Y;




                p.loc.Z += p.traj.Z * frameTime;

                p.rotation += p.rDir * frameTime;
                // Landing snaps the icon to the ground. A falling trajectory scaled by 0.2 is
                // still below 100, so it settles with zero velocity. Only an upward Z speed of 500
                // or more keeps it airborne.
                if (p.loc.Z < ground)
                {
                    p.traj.Z = p.traj.Z * 0.2f;
                    p.loc.Z = ground;
                    if (p.traj.Z < (100f))
                    {
                        p.grounded = true;
                        p.traj = new Microsoft.Xna.Framework.Vector3();
                    }
                }
            }
            else
                if (p.loc.Z < ground) p.loc.Z = ground;



            if (p.frame < 29.5f)
            {
                float dist = 0;
                int target = -1;
                // Only character slots 0 to 3 are scanned. Non-existent characters and those not
                // on the GoodGuys team are skipped.
                for (int c = 0; c < 4; c++)
                {
                    Character player = Game1.character[c];

                    if (!player.exists || player.team != character.Character.Team.GoodGuys) continue;

                    Microsoft.Xna.Framework.Vector2 diff = new Microsoft.Xna.Framework.Vector2(player.loc.X - p.loc.X, player.loc.Y - p.loc.Y);
                    // A character within 90 on both X and Y counts as reached and is skipped, so
                    // the icon stops homing on them.
                    if (diff.X > -90 && diff.X < 90 && diff.Y > -90 && diff.Y < 90) continue;//We've arrived.
                    // This is a Manhattan distance. For example, diff (200, -150) gives 350, which
                    // is under 400 and so is in range.
                    float len = (diff.X<0 ? -diff.X : diff.X) + (diff.Y<0 ? -diff.Y : diff.Y);//Rough
                    if (len < 400)
                    {
                        if (target == -1)
                        {
                            target = c;
                            dist = len;
                        }
                        else
                            if (len < dist)
                        {
                            dist = len;
                            target = c;
                        }
                    }
                }
                if (target > -1)
                {
                    // The velocity is pulled toward the target in proportion to the offset. Z is
                    // then overridden to aim 300 above the target's height.
                    p.traj += (Game1.character[target].loc - p.loc) * Game1.frameTime * 10;


                    p.traj.Z = Game1.character[target].loc.Z + 300 - p.loc.Z;

                    // A grounded icon is lifted 1 above the ground with upward speed 100, so the
                    // airborne branch runs next update.
                    if (p.grounded || p.loc.Z<=ground+1)
                    {
                        p.grounded = false;
                        p.loc.Z = ground + 1;
                        p.traj.Z = 100;
                    }

                }
            }

            p.frame -= frameTime;
            if (p.frame < 0) p.exists = false;

        }

        public override void Draw(Particle p, float brite)
        {
            // During the last 2 s, the icon is hidden whenever int(frame*5) is even, blinking
            // every 0.2 s.
            if (p.frame < 2 && ((int)(p.frame * 5)) % 2 == 0) return;//Hide.

            //Sine oscillate size.
            float size=1.0f;
            // per is the fractional part of frame*2, giving a 0.5 s cycle. Size ramps from 1 up to
            // 1.3 at per 0.1 and back down to 1 at 0.2, e.g. per 0.05 gives 1.15. It stays at 1
            // for the rest of the cycle.
            float per=p.frame*2;
            per-=(int)per;
            if (per<0.1f) size+=per*3.0f;
            else
                if (per<0.2f) size+=(0.2f-per)*3.0f;
            size*=ScrollManager.GetSize(0f);
            Game1.sMan.DrawSmashIcon(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, size*64f);
        }

    }
}
