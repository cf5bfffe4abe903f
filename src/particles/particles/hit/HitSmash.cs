/*
 * Resolves one hit particle against every smashable object and reports whether it struck one. Each
 * live smashable that is neither carried nor thrown and passes HitPoint.CheckHitPoint gets hit
 * feedback and a slowdown on the owner, plus an optional bonus for thrown characters. It is then
 * handled in one of three ways: kept whole or shattered when hp is at least 100, damaged through
 * HitVal.GetVal, or treated as a carry object according to its catalog liftable value. Liftable 5
 * steers the particle toward the object and can pass it to the grinder drop.
 */
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.particles;
using CharlieWin.sfx;
using CharlieWin.smashable;
using MapEdit;

namespace CharlieWin.particles.particles.hit {
    public class HitSmash {
        /// <summary>
        /// Returns the value left by the last smashable that set result, so a later liftable 5, 7
        /// or 8 contact resets it to false after an earlier true.
        /// </summary>
        public static bool CheckHit(Particle p, Character owner) {
            bool result = false;
            for (int i = 0; i < Game1.sMan.smashable.Length; i++) {
                // Carried or thrown at 0 or above means the object is held or in flight, and it is
                // skipped.
                if (!Game1.sMan.smashable[i].exists || Game1.sMan.smashable[i].carried >= 0 || Game1.sMan.smashable[i].thrown >= 0) {
                    continue;
                }
                Smashable s = Game1.sMan.smashable[i];
                if (!HitPoint.CheckHitPoint(p, owner, s)) {
                    continue;
                }
                // Every particle type outside this list of weapons, garbage, saws, zaps, vox,
                // bullets and similar projectiles sets the owner's slow to 0.2 on contact.
                if (p.type != ParticleCatalog.WEAPON && p.type != ParticleCatalog.GARBAGE && p.type != ParticleCatalog.BLADE_GARBAGE && p.type != ParticleCatalog.SAW && p.type != ParticleCatalog.ACID_SAW && p.type != ParticleCatalog.GITFLAME && p.type != ParticleCatalog.GITICE && p.type != ParticleCatalog.GITZAP && p.type != ParticleCatalog.ACID_RAIN_ZAP && p.type != ParticleCatalog.GIT_ACID_ZAP && p.type != ParticleCatalog.VOX && p.type != ParticleCatalog.POISON_VOX && p.type != ParticleCatalog.FIRE_VOX && p.type != ParticleCatalog.LEECH_VOX && p.type != ParticleCatalog.ICE_VOX && p.type != ParticleCatalog.BULLET && p.type != ParticleCatalog.CROSSBOW && p.type != ParticleCatalog.NAIL && p.type != ParticleCatalog.ROCKET && p.type != ParticleCatalog.MINIBULLET && p.type != ParticleCatalog.FLAMETHROWER && p.type != ParticleCatalog.SHOTTY_BULLET) {
                    owner.slow = 0.2f;
                }
                // A thrown character (HIT, flags 46, thrownBy set) that hits an object under 100
                // hp, other than liftable 7 or 8, takes five times the thrower's blunt attack,
                // e.g. 3 gives 15. Bosses, minibosses and elites are exempt.
                if (p.type == ParticleCatalog.HIT && p.flags == 46 && owner.charUpdate.thrownBy > -1 && s.hp < 100f && Game1.sMan.catalog.smash[s.def].liftable != 8 && Game1.sMan.catalog.smash[s.def].liftable != 7 && !owner.boss && !owner.miniboss && !owner.elite) {
                    owner.Damage(Game1.character[owner.charUpdate.thrownBy].stats.GetBluntAttack() * 5f, owner.charUpdate.thrownBy, owner.loc.Z + 50f);
                }
                s.hitFrame = 0.1f;
                bool carry = false;
                // At 100 hp or more no damage is dealt; the object falls only through the explicit
                // hp = -1 paths below, or is carried.
                if (s.hp >= 100f) {
                    bool canBreak = true;
                    // Liftable 4, 5 and 6 are carry types, with no break, no hit flash and no
                    // slowdown.
                    if (Game1.sMan.catalog.smash[s.def].liftable == 4 || Game1.sMan.catalog.smash[s.def].liftable == 5 || Game1.sMan.catalog.smash[s.def].liftable == 6) {
                        carry = true;
                        canBreak = false;
                        s.hitFrame = 0f;
                        owner.slow = 0f;
                    }
                    else {
                        switch (p.type) {
                            case ParticleCatalog.WEAPON:
                                // Weapon catalog flags 3, 4, 7 and 8 always shatter the object and
                                // call MakeExplodeHurt. Other weapons cannot break it on the
                                // highway and shatter it only with the destroy-barricades relic
                                // for owners below index 4.
                                switch (Game1.weapons.catalog[p.flags].flags) {
                                    default:
                                        if (Game1.map.specialModeMgr.IsHighway()) {
                                            canBreak = false;
                                        }
                                        if (owner.ID < 4 && owner.stats.relics.GetDestroyBarricades()) {
                                            s.Hit(0f, owner.ID);
                                            s.hp = -1f;
                                            canBreak = false;
                                        }
                                        break;
                                    case 3:
                                    case 4:
                                    case 7:
                                    case 8:
                                        s.Hit(0f, owner.ID);
                                        s.hp = -1f;
                                        canBreak = false;
                                        HitManager.MakeExplodeHurt(owner, p);
                                        break;
                                }
                                break;
                            case ParticleCatalog.HIT:
                                // A thrown character that strikes the object stops being marked as
                                // thrown.
                                if (p.flags == 46 && Game1.character[p.owner].charUpdate.thrown) {
                                    Game1.character[p.owner].charUpdate.thrown = false;
                                }
                                if (Game1.map.specialModeMgr.IsHighway() && owner.ID < 4) {
                                    s.Hit(0f, owner.ID);
                                    s.hp = -1f;
                                    canBreak = false;
                                }
                                if (owner.ID > -1 && owner.ID < 4 && Game1.character[p.owner].weapon > -1 && owner.stats.relics.GetDestroyBarricades()) {
                                    s.Hit(0f, owner.ID);
                                    s.hp = -1f;
                                    canBreak = false;
                                }
                                break;
                        }
                    }
                    // canBreak stays true only when no case above cleared it. The object then
                    // survives, sound 22 plays, owners 0 to 3 get a tutorial bomb marker 200 units
                    // above it, and a shorter flash and slowdown are used.
                    if (canBreak) {
                        Sound.PlaySpre(22);
                        if (p.owner > -1 && p.owner < 4) {
                            Game1.gamerPlayerMap.GetPlayer(Game1.character[p.owner])?.tut.SetBomb(s.loc + new Vector3(0f, 0f, 200f));
                        }
                        s.hitFrame = 0.05f;
                        owner.slow = 0.1f;
                    }
                    
                }
                else if (p.type == ParticleCatalog.HIT && p.flags == 46 && (Game1.sMan.catalog.smash[s.def].liftable == 8 || Game1.sMan.catalog.smash[s.def].liftable == 7)) {
                    result = false;
                    carry = true;
                    owner.slow = 0f;
                }
                else {
                    s.Hit(HitVal.GetVal(p, owner, null, false), owner.ID);
                }
                // Every shatter path above sets hp to -1, so this single check performs the
                // Destroy, as it also does when ordinary damage drives hp below zero.
                if (s.hp < 0f) {
                    s.Destroy(owner.ID, false);
                }
                if (carry) {
                    if (Game1.sMan.catalog.smash[s.def].liftable == 4) {
                        result = true;
                        if (p.type == ParticleCatalog.WEAPON && p.flags == 40) {
                            p.flags = -1;
                        }
                    }
                    if (Game1.sMan.catalog.smash[s.def].liftable == 5) {
                        result = false;
                        // Pulls the particle's x speed toward the object at ten times the x gap,
                        // clamped to plus or minus 1100.
                        p.traj.X = (s.loc.X - p.loc.X) * 10f;
                        if (p.traj.X > 1100f) {
                            p.traj.X = 1100f;
                        }
                        if (p.traj.X < -1100f) {
                            p.traj.X = -1100f;
                        }
                        // When |traj.X| exceeds 250, ux becomes |traj.X| minus 750 and traj.Z
                        // eases toward half of it. For example, 1100 gives ux 350 and a Z target
                        // of 175, and 600 gives -150 and -75. At 250 or less, Z is left alone.
                        float ux = p.traj.X;
                        if (ux < 0f) {
                            ux = 0f - ux;
                        }

                        ux -= 250f;
                        if (ux > 0f) {
                            ux -= 500f;
                            p.traj.Z += (ux * 0.5f - p.traj.Z) * Game1.frameTime * 10f;
                        }
                        // At height 100 or below the particle is handed to GrinderDrop and
                        // removed.
                        if (p.loc.Z <= 100f) {
                            Game1.map.specialModeMgr.GrinderDrop(p);
                            p.exists = false;
                        }
                    }
                }
                else {
                    // A non-carry contact puffs smoke and counts as a struck hit.
                    HitManager.MakeSmokeSmash(p);
                    result = true;
                }
            }
            return result;
        }
    }
}
