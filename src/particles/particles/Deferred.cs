/*
 * A timer that applies a delayed effect to its owner character once its frame countdown expires,
 * then removes itself. flags picks the kind of effect from the constants below, and size carries
 * the amount. On expiry, Update looks up the owner character and that character's Player and
 * applies the effect. It then spawns a floating message above the owner: HIT_MSG with an image
 * chosen per kind, or MONEYMSG for cash. The particle is removed on that same pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.sfx;
using CharlieWin.character;

namespace  CharlieWin.particles.particles
{
    public class Deferred : BaseParticle
    {
        /// <summary>
        /// These values are passed in as flags, kept in p.flags, and select the branch in Update.
        /// </summary>
        public const int HP = 0;
        public const int MP = 1;
        public const int FOLLOWERS = 2;
        public const int LEV_UP = 3;
        public const int CASH = 4;


        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc = loc;
            // The particle always drifts upward at 100, whatever traj was passed in. base.Init
            // still receives the caller's traj.
            p.traj = new Vector3(0, 0, 100);
            p.flags = flags;
            // The default delay is 0.7 seconds. FOLLOWERS waits a random 0 to 5 seconds, and MP
            // waits 0.9.
            p.frame = 0.7f;

            if (p.flags == Deferred.FOLLOWERS)
                p.frame = Rand.GetRandomFloat(0, 5.0f);

            if (p.flags == Deferred.MP)
                p.frame += 0.2f;

            p.owner = owner;
            p.size = size;
            base.Init(p, loc, traj, size, rotation, flags, owner);
        }


        public override void Update(Particle p)
        {
            // Until frame reaches zero, each call only counts down. The first pass at or below
            // zero does all the work and ends the particle.
            p.frame -= Game1.frameTime;
            if (p.frame > 0)
                return;

            // Without an owner there is no one to apply to, so the particle is removed without
            // effect or message.
            if (p.owner < 0)
            {
                p.exists = false;
                return;
            }

            Character owner = Game1.character[p.owner];
            // player may be null. The MP, FOLLOWERS and CASH branches skip their effect in that
            // case, but still show the message or sound.
            Player player = Game1.gamerPlayerMap.GetPlayer(owner);

            // image stays 0 for an unknown kind and for HP on a dying owner; a HIT_MSG is still
            // spawned either way.
            int image = 0;
            switch (p.flags)
            {

                case Deferred.HP:
                    {
                        // if owner is alive
                        if (owner.dyingFrame <= 0)
                        {
                            // add health
                            owner.hp += p.size;

                            // never too much HP
                            if (owner.hp > owner.GetMaxHP())
                                owner.hp = owner.GetMaxHP();

                            // The message shows p.size, not the amount actually gained after
                            // clamping; for example, hp 90 of 100 plus 25 still shows 25.
                            image = 6;
                        }
                    }
                    break;

                case Deferred.MP:
                    {
                        if (player != null)
                            player.magic.UseMP(owner, p.size);

                        image = 7;
                    }
                    break;

                case Deferred.FOLLOWERS:
                    {
                        // The amount is truncated, so a size of 2.9 adds 2 followers.
                        int followersToAdd = (int)p.size;
                        if (player != null)
                            player.squiddlus.AddFollower(owner, true, followersToAdd);

                        image = 8;

                        Sound.PlaySpre(9);
                    }
                    break;

                case Deferred.LEV_UP:
                    {
                        // Level-up changes no state here; it only picks the image and plays a
                        // sound.
                        image = 9;

                        Sound.PlaySpre(10);
                    }
                    break;

                case Deferred.CASH:
                    {
                        float cash = p.size;
                        if (player != null)
                            player.AddCash(cash);

                        // The cash message gets cash*100 as its size and image 0. This branch
                        // returns right after, so no HIT_MSG follows.
                        Game1.pMan.AddParticle(ParticleCatalog.MONEYMSG, new Vector3(owner.loc.X + Rand.GetRandomFloat(-30, 30), owner.loc.Y + 50, owner.loc.Z + 200 + Rand.GetRandomFloat(0, 50)), Rand.GetRandomVec3(-10, 10, 0, 0, 90, 100), cash * 100, 0, image, owner.ID);

                        Sound.PlaySpre(11);

                        p.exists = false;
                    }
                    return;
            }

            // The message starts 50 along Y from the owner, 200 to 250 above it, with a random X
            // offset of ±30, and carries the amount as its size.
            Game1.pMan.AddParticle(ParticleCatalog.HIT_MSG, new Vector3(owner.loc.X + Rand.GetRandomFloat(-30, 30), owner.loc.Y +50, owner.loc.Z + 200 + Rand.GetRandomFloat(0,50)), Rand.GetRandomVec3(-10, 10, 0, 0, 90, 100), p.size, 0, image, owner.ID);

            p.exists = false;
        }
    }
}
