/*
 * Computes the damage one hit particle deals from an attacking character to a target, where either
 * may be null. The stages run in order, and later ones work on the running total. First a base
 * amount is picked by particle type, or by flags in the default case, times an owner stat. Owner
 * multipliers and mode multipliers follow. With a target come defense, reductions, skill unlocks,
 * piercing, leech, ring scaling and the defense cut, then rules for low-index targets. Side
 * effects include crit particles, quake, sound and leech.
 */
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.draw;
using CharlieWin.particles;
using CharlieWin.sfx;
using MapEdit;

namespace CharlieWin.particles.particles.hit {
    public class HitVal {

        /// <summary>
        /// With a null owner the result starts from a flat 5 and only target-side steps apply. With
        /// a null targ, crit, leech, defense and the final target rules are all skipped.
        /// </summary>
        public static float GetVal(Particle p, Character owner, Character targ, bool crit) {
            // bluntAttack holds the owner's blunt attack and is later the divisor for the defence ratio;
            // baseDamage is the unscaled base used by ring mode.
            float bluntAttack = 1f;
            float damage = 5f * bluntAttack;
            float baseDamage = 5f;
            if (owner != null) {
                // Fetched before the switch because the default case and the final defense cut
                // both use it, whatever stat the particle's own damage came from.
                bluntAttack = owner.stats.GetBluntAttack();
                damage = 5f * bluntAttack;
                // Each particle type picks a base multiplier and a stat; baseDamage keeps the base
                // without the stat so ring mode can compare scaled and unscaled damage.
                switch (p.type) {
                    case ParticleCatalog.ACID_SAW:
                        // Magic-based projectiles scale by GetAwesomeMagic, e.g. a base of 20 with
                        // magic 1.5 gives 30.
                        damage = 20f * owner.stats.GetAwesomeMagic();
                        baseDamage = 20f;
                        break;
                    case ParticleCatalog.SAFETY_PIN_SHIELD:
                        damage = 20f * owner.stats.GetAwesomeMagic();
                        baseDamage = 20f;
                        break;
                    case ParticleCatalog.FIRESKULL:
                    case ParticleCatalog.SOUL_SKULL:
                        damage = 20f * owner.stats.GetAwesomeMagic();
                        baseDamage = 20f;
                        break;
                    case ParticleCatalog.MORTIKILL:
                        damage = 40f * owner.stats.GetAwesomeMagic();
                        baseDamage = 40f;
                        break;
                    case ParticleCatalog.BRAIN_LASER:
                        damage = 2f * owner.stats.GetAwesomeMagic();
                        baseDamage = 2f;
                        break;
                    case ParticleCatalog.ACID_SPIT:
                        // Cases that leave baseDamage unchanged keep its default of 5.
                        damage = 5f * owner.stats.GetAwesomeAttack();
                        break;
                    case ParticleCatalog.POISON_POD:
                    case ParticleCatalog.ATTACK_POD:
                        damage = 5f * owner.stats.GetAwesomeAttack();
                        break;
                    case ParticleCatalog.BIRD_SPIT:
                        damage = 5f * owner.stats.GetAwesomeAttack();
                        break;
                    case ParticleCatalog.SEWAGE:
                        damage = 1f * owner.stats.GetAwesomeAttack();
                        baseDamage = 1f;
                        break;
                    case ParticleCatalog.STEAM:
                        damage = 10f * owner.stats.GetAwesomeAttack();
                        baseDamage = 10f;
                        break;
                    case ParticleCatalog.FLESH_SPIKE:
                        damage = 10f * owner.stats.GetAwesomeAttack();
                        baseDamage = 10f;
                        break;
                    case ParticleCatalog.WEB:
                        damage = 1f * owner.stats.GetAwesomeAttack();
                        baseDamage = 1f;
                        break;
                    case ParticleCatalog.SAW:
                        damage = 20f * owner.stats.GetAwesomeMagic();
                        baseDamage = 20f;
                        break;
                    // Bullet-like cases use a fixed base when flags is -1. Flags above -1 index
                    // the weapon catalog, whose damage replaces both damage and baseDamage.
                    case ParticleCatalog.BULLET:
                        damage = 20f * owner.stats.GetAwesomeAttack();
                        if (p.flags > -1) {
                            damage = Game1.weapons.catalog[p.flags].damage * owner.stats.GetAwesomeAttack();
                            baseDamage = Game1.weapons.catalog[p.flags].damage;
                        }
                        break;
                    case ParticleCatalog.CROSSBOW:
                    case ParticleCatalog.NAIL:
                        damage = 20f * owner.stats.GetAwesomeAttack();
                        // The Agua doubling affects only the fixed 20, since with flags above -1
                        // the catalog line overwrites damage.
                        if (Game1.map.specialModeMgr.IsAgua()) {
                            damage *= 2f;
                        }
                        if (p.flags > -1) {
                            damage = Game1.weapons.catalog[p.flags].damage * owner.stats.GetAwesomeAttack();
                            baseDamage = Game1.weapons.catalog[p.flags].damage;
                        }
                        break;
                    case ParticleCatalog.ROCKET:
                        // In ring mode every owner's rocket uses 40 or the catalog damage. Outside
                        // ring mode, owners below PLAYER_MAX get 100 or the catalog damage, and
                        // all others a flat 30 whatever the flags.
                        if (Game1.map.specialModeMgr.IsRingMode()) {
                            damage = 40f * owner.stats.GetAwesomeAttack();
                            baseDamage = 40f;
                            if (p.flags > -1) {
                                damage = Game1.weapons.catalog[p.flags].damage * owner.stats.GetAwesomeAttack();
                                baseDamage = Game1.weapons.catalog[p.flags].damage;
                            }
                            break;
                        }
                        if (owner.ID < Character.PLAYER_MAX) {
                            damage = 100f * owner.stats.GetAwesomeAttack();
                            baseDamage = 100f;
                            if (p.flags > -1) {
                                damage = Game1.weapons.catalog[p.flags].damage * owner.stats.GetAwesomeAttack();
                                baseDamage = Game1.weapons.catalog[p.flags].damage;
                            }
                        }
                        else {
                            damage = 30f * owner.stats.GetAwesomeAttack();
                            baseDamage = 30f;
                        }
                        break;
                    case ParticleCatalog.HOUSE:
                        damage = 30f * owner.stats.GetAwesomeAttack();
                        baseDamage = 30f;
                        break;
                    case ParticleCatalog.MINIBULLET:
                    case ParticleCatalog.SHOTTY_BULLET:
                        damage = 4f * owner.stats.GetAwesomeAttack();
                        baseDamage = 4f;
                        if (p.flags > -1) {
                            damage = Game1.weapons.catalog[p.flags].damage * owner.stats.GetAwesomeAttack();
                            baseDamage = Game1.weapons.catalog[p.flags].damage;
                        }
                        break;
                    case ParticleCatalog.FLAMETHROWER:
                        damage = 1f * owner.stats.GetAwesomeAttack();
                        baseDamage = 1f;
                        if (p.flags > -1) {
                            // Flamethrower particles use a quarter of the catalog damage, e.g.
                            // catalog 40 gives 10 times attack.
                            damage = Game1.weapons.catalog[p.flags].damage * owner.stats.GetAwesomeAttack() * 0.25f;
                            baseDamage = Game1.weapons.catalog[p.flags].damage * 0.25f;
                        }
                        break;
                    case ParticleCatalog.CYCLONE:
                        damage = 10f * owner.stats.GetAwesomeMagic();
                        baseDamage = 10f;
                        break;
                    case ParticleCatalog.POISON_CYCLONE:
                        damage = 30f * owner.stats.GetAwesomeMagic();
                        baseDamage = 30f;
                        break;
                    case ParticleCatalog.GITFLAME:
                        damage = 20f * owner.stats.GetAwesomeMagic();
                        baseDamage = 20f;
                        break;
                    case ParticleCatalog.GITICE:
                        damage = 20f * owner.stats.GetAwesomeMagic();
                        baseDamage = 20f;
                        break;
                    case ParticleCatalog.ACID_RAIN_ZAP:
                        damage = 2f * owner.stats.GetAwesomeMagic();
                        baseDamage = 2f;
                        break;
                    case ParticleCatalog.GITZAP:
                        damage = 20f * owner.stats.GetAwesomeMagic();
                        baseDamage = 20f;
                        break;
                    // EVILBULLET and the four elemental vox types leave baseDamage at its default.
                    case ParticleCatalog.EVILBULLET:
                        damage = 5f * owner.stats.GetAwesomeAttack();
                        break;
                    case ParticleCatalog.BLADE_GARBAGE:
                        // Blade and garbage throws scale by GetSpeedAttack rather than an awesome
                        // stat.
                        damage = 8f * owner.stats.GetSpeedAttack();
                        baseDamage = 8f;
                        break;
                    case ParticleCatalog.POISON_BLADE:
                        damage = 8f * owner.stats.GetSpeedAttack();
                        baseDamage = 8f;
                        break;
                    case ParticleCatalog.GARBAGE:
                        damage = 12f * owner.stats.GetSpeedAttack();
                        baseDamage = 12f;
                        break;
                    case ParticleCatalog.POISON_VOX:
                        damage = 5f * owner.stats.GetAwesomeMagic();
                        break;
                    case ParticleCatalog.FIRE_VOX:
                        damage = 5f * owner.stats.GetAwesomeMagic();
                        break;
                    case ParticleCatalog.LEECH_VOX:
                        damage = 5f * owner.stats.GetAwesomeMagic();
                        break;
                    case ParticleCatalog.ICE_VOX:
                        damage = 5f * owner.stats.GetAwesomeMagic();
                        break;
                    case ParticleCatalog.VOX:
                        damage = 12f * owner.stats.GetAwesomeMagic();
                        baseDamage = 12f;
                        break;
                    case ParticleCatalog.WEAPON:
                        // Melee damage is catalog damage times speed attack, times 1.5 for owners
                        // below PLAYER_MAX. Weapon flags 58 against a boss, miniboss or elite
                        // drops to a tenth, e.g. 30 × 1 × 1.5 × 0.1 = 4.5.
                        damage = Game1.weapons.catalog[p.flags].damage * owner.stats.GetSpeedAttack();
                        baseDamage = Game1.weapons.catalog[p.flags].damage;
                        if (owner.ID < Character.PLAYER_MAX) {
                            damage *= 1.5f;
                        }
                        if (p.flags == 58 && targ != null && (targ.boss || targ.miniboss || targ.elite)) {
                            damage *= 0.1f;
                        }
                        break;
                    default:
                        // Untyped particles are keyed by flags; a flags value with no case keeps
                        // the initial 5 times blunt attack.
                        switch (p.flags) {
                            case 18:
                                damage = 15f * owner.stats.GetAwesomeAttack();
                                baseDamage = 15f;
                                // Flags 18 falls from 15 to 5 for owners at index 4 or above on
                                // the highway.
                                if (owner.ID >= 4f && Game1.map.specialModeMgr.IsHighway()) {
                                    damage = 5f * owner.stats.GetAwesomeAttack();
                                    baseDamage = 5f;
                                }
                                break;
                            case 24:
                                damage = 15f * owner.stats.GetSpeedAttack();
                                baseDamage = 15f;
                                break;
                            case 1:
                            case 47:
                                // Flags 1 and 47 reuse the blunt attack fetched above, giving 10
                                // times it.
                                damage = 10f * bluntAttack;
                                baseDamage = 10f;
                                if (owner.ID < Character.PLAYER_MAX && Game1.map.specialModeMgr.IsHighway()) {
                                    // baseDamage stays 10 in this highway case, so in ring mode the
                                    // ratio would grow, but ring mode and highway are separate
                                    // modes.
                                    damage = 60f * owner.stats.GetAwesomeAttack();
                                }
                                break;
                            case 39:
                                damage = 9f * owner.stats.GetSpeedAttack();
                                baseDamage = 9f;
                                break;
                            case 81:
                            case 82:
                                damage = 9f * owner.stats.GetBluntAttack();
                                baseDamage = 9f;
                                break;
                            case 76:
                            case 87:
                                damage = 20f * owner.stats.GetBluntAttack();
                                baseDamage = 20f;
                                break;
                            case 3:
                                damage = 10f * owner.stats.GetAwesomeAttack();
                                baseDamage = 10f;
                                break;
                            case 108:
                                damage = 10f * owner.stats.GetAwesomeAttack();
                                baseDamage = 10f;
                                break;
                            case 109:
                                damage = 15f * owner.stats.GetBluntAttack();
                                baseDamage = 15f;
                                break;
                            case 2:
                                damage = 10f * owner.stats.GetBluntAttack();
                                baseDamage = 10f;
                                break;
                            case 88:
                                damage = 20f * owner.stats.GetBluntAttack();
                                baseDamage = 20f;
                                break;
                            case 6:
                                // Reads the character at p.owner, which can differ from the owner
                                // argument, to pick weapon damage. It uses weapon2 when that
                                // character can akimbo, weapMode is 0 and weapon2 is set,
                                // otherwise the primary weapon. Indices below 2048 look up the
                                // catalog and 2048 and above use a flat 20. A primary of -1 keeps
                                // the initial 5 times blunt attack.
                                if (p.owner > -1) {
                                    if (Game1.character[p.owner].GetCanAkimbo() && Game1.character[p.owner].weapMode == 0 && Game1.character[p.owner].weapon2 > -1) {
                                        if (Game1.character[p.owner].weapon2 > -1 && Game1.character[p.owner].weapon2 < 2048) {
                                            damage = Game1.weapons.catalog[Game1.character[p.owner].weapon2].damage * owner.stats.GetAwesomeAttack();
                                            baseDamage = Game1.weapons.catalog[Game1.character[p.owner].weapon2].damage;
                                        }
                                        else if (Game1.character[p.owner].weapon2 >= 2048) {
                                            damage = 20f * owner.stats.GetAwesomeAttack();
                                            baseDamage = 20f;
                                        }
                                    }
                                    else if (Game1.character[p.owner].weapon > -1 && Game1.character[p.owner].weapon < 2048) {
                                        damage = Game1.weapons.catalog[Game1.character[p.owner].weapon].damage * owner.stats.GetAwesomeAttack();
                                        baseDamage = Game1.weapons.catalog[Game1.character[p.owner].weapon].damage;
                                    }
                                    else if (Game1.character[p.owner].weapon >= 2048) {
                                        damage = 20f * owner.stats.GetAwesomeAttack();
                                        baseDamage = 20f;
                                    }
                                }
                                else {
                                    // A particle with no owner index falls back to 5.
                                    damage = 5f * owner.stats.GetAwesomeAttack();
                                    baseDamage = 5f;
                                }
                                break;
                        }

                        // The bruiser factor of 1.5 applies to every default-case particle and to
                        // none of the typed cases.
                        if (owner.stats.GetBruiser() > 0) {
                            damage *= 1.5f;
                        }
                        break;
                }
                if (owner != null) {
                    // Charge multiplies by 1 + 5 × charge. Above 1 it multiplies again by charge
                    // and adds a quake, a sound and a screen burst. For example, charge 0.5 gives
                    // 3.5 times, and charge 1.5 gives 8.5 × 1.5 = 12.75 times.
                    if (owner.charUpdate.charge > 0f) {
                        damage *= 1f + owner.charUpdate.charge * 5f;
                        if (owner.charUpdate.charge > 1f) {
                            damage *= owner.charUpdate.charge;
                            QuakeManager.SetQuake(0.5f);
                            Sound.PlaySnd(Sound.Category.FX, "bass");
                            FXDraw.SetBurst(ScrollManager.GetScreenLoc(p.loc, 0) / ScrollManager.screenSize, 0.3f);
                        }
                    }

                    // The attack and drunk buffs are 1.25 each and stack to 1.5625; giant is 4
                    // times.
                    if (owner.buffs.attack) {
                        damage *= 1.25f;
                    }

                    if (owner.buffs.drunkBuff) {
                        damage *= 1.25f;
                    }

                    if (owner.buffs.giant > 0f) {
                        damage *= 4f;
                    }

                    // Minion owners deal double damage, or half in ring mode.
                    if (owner.minion) {
                        damage = ((!Game1.map.specialModeMgr.IsRingMode()) ? (damage * 2f) : (damage * 0.5f));
                    }

                    // Owner relics add a plain GetAttack multiplier, skipped when relics is null.
                    if (owner.stats.relics != null) {
                        damage *= owner.stats.relics.GetAttack();
                    }

                    // Crits count only for owners below PLAYER_MAX hitting a real target. They
                    // double damage and, unless damage numbers are off, spawn a CRIT particle
                    // above the target.
                    if (owner.ID < Character.PLAYER_MAX && targ != null && crit) {
                        damage *= 2f;
                        if (!Game1.map.specialModeMgr.GetNoDamageNumbers()) {
                            Game1.pMan.AddParticle(ParticleCatalog.CRIT, new Vector3(targ.loc.X + Rand.GetRandomFloat(-30f, 30f), targ.loc.Y + 50f, p.loc.Z + 150f), Rand.GetRandomVec3(-10f, 10f, 0f, 0f, 90f, 100f), 0f, 0f, 0, targ.ID);
                        }
                    }

                    // Bad-guy damage grows with playthrough: 1.5 times on 1, 2.5 times on 2,
                    // unchanged otherwise.
                    if (owner.team == Character.Team.BadGuys) {
                        switch (GameStateManager.playthrough) {
                            case 1:
                                damage *= 1.5f;
                                break;
                            case 2:
                                damage *= 2.5f;
                                break;
                        }
                    }
                }
                // Shark shooter multiplies by 5. In brooms or shark shooter, hits on targets at
                // PLAYER_MAX or above double again, so a shark shooter hit on such a target is 10
                // times.
                if (Game1.map.specialModeMgr.IsBrooms() || Game1.map.specialModeMgr.IsSharkShooter()) {
                    if (Game1.map.specialModeMgr.IsSharkShooter()) {
                        damage *= 5f;
                    }

                    if (targ != null && targ.ID >= Character.PLAYER_MAX) {
                        damage *= 2f;
                    }
                }
            }

            if (targ != null) {
                // Targets at or above PLAYER_MAX start with zero defense. Only the defense buff
                // restores their stat value, for IDs 4 and up, before its 1.25 factor.
                float defense = targ.stats.GetDefense();
                if (targ.ID >= Character.PLAYER_MAX) {
                    defense = 0f;
                }

                if (targ.buffs.defense) {
                    if (targ.ID >= 4f) {
                        defense = targ.stats.GetDefense();
                    }
                    defense *= 1.25f;
                }

                // Giant targets take a quarter of the damage, and CREATURE_TWO and CREATURE_THREE
                // targets take half.
                if (targ.buffs.giant > 0f) {
                    damage *= 0.25f;
                }

                // A drunk target gets 1.25 times defense, matching the 1.25 damage bonus a drunk
                // attacker gets.
                if (targ.buffs.drunkBuff) {
                    defense *= 1.25f;
                }

                if (targ.creature == MonsterEdit.monsters.MonsterDef.CREATURE_TWO) {
                    damage *= 0.5f;
                }

                if (targ.creature == MonsterEdit.monsters.MonsterDef.CREATURE_THREE) {
                    damage *= 0.5f;
                }

                // Minion targets get double defense, or half in ring mode.
                if (targ.minion) {
                    defense = ((!Game1.map.specialModeMgr.IsRingMode()) ? (defense * 2f) : (defense * 0.5f));
                }

                // Target relics scale defense through GetDefense, skipped when relics is null.
                if (targ.stats.relics != null) {
                    defense *= targ.stats.relics.GetDefense();
                }

                if (owner != null) {
                    // Minions hitting a boss or miniboss deal a tenth on top of the earlier minion
                    // factor, a net 0.2 outside ring mode and 0.05 inside it.
                    if (owner.minion && (targ.boss || targ.miniboss)) {
                        damage *= 0.1f;
                    }

                    if (owner.ID < Character.PLAYER_MAX) {
                        // The bludgeon relic bonus applies only to HIT flags 6 with a bludgeon
                        // weapon.
                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsBludgeon(owner.weapon)) {
                            damage *= owner.stats.relics.GetBludgeonDamage();
                        }

                        // Skill bonuses need a Player mapped to the owner; without one, every
                        // unlock check is skipped.
                        Player player = Game1.gamerPlayerMap.GetPlayer(owner);
                        if (player != null) {
                            // The overdrive bonus needs unlock 29 and overDrive above 0: unlock 31
                            // gives 1.1, otherwise unlock 30 gives 1.05.
                            if (player.levUp.unlock[29] && owner.charUpdate.overDrive > 0f) {
                                if (player.levUp.unlock[31]) {
                                    damage *= 1.1f;
                                }
                                else if (player.levUp.unlock[30]) {
                                    damage *= 1.05f;
                                }
                            }

                            // defIdx chooses which weapon families the unlocks boost. In each
                            // group the highest tier is tested first and the else-chain lets only
                            // one tier apply. With unlocks 7 and 22 both set, defIdx 0 weapons get
                            // 2 times, not 2 × 1.5.
                            switch (owner.defIdx) {
                                case 0:
                                    if (player.levUp.unlock[22]) {
                                        if (p.type == ParticleCatalog.WEAPON) {
                                            damage *= 2f;
                                        }
                                    }
                                    else if (player.levUp.unlock[21]) {
                                        if (p.type == ParticleCatalog.WEAPON) {
                                            damage *= 1.75f;
                                        }
                                    }
                                    else if (player.levUp.unlock[7] && p.type == ParticleCatalog.WEAPON) {
                                        damage *= 1.5f;
                                    }

                                    // The second group for defIdx 0 boosts bullet and minibullet
                                    // particles by 1.75, 1.5 or 1.25 through unlocks 24, 23 or 11.
                                    if (player.levUp.unlock[24]) {
                                        if (p.type == ParticleCatalog.BULLET || p.type == ParticleCatalog.MINIBULLET) {
                                            damage *= 1.75f;
                                        }
                                    }
                                    else if (player.levUp.unlock[23]) {
                                        if (p.type == ParticleCatalog.BULLET || p.type == ParticleCatalog.MINIBULLET) {
                                            damage *= 1.5f;
                                        }
                                    }
                                    else if (player.levUp.unlock[11] && (p.type == ParticleCatalog.BULLET || p.type == ParticleCatalog.MINIBULLET)) {
                                        damage *= 1.25f;
                                    }
                                    break;
                                case 1:
                                    // defIdx 1 boosts bladed melee (HIT, flags 6) through unlocks
                                    // 22, 21 and 7, and chainsaws through 26, 25 and 16.
                                    if (player.levUp.unlock[22]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsBladed(owner.weapon)) {
                                            damage *= 1.75f;
                                        }
                                    }
                                    else if (player.levUp.unlock[21]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsBladed(owner.weapon)) {
                                            damage *= 1.5f;
                                        }
                                    }
                                    else if (player.levUp.unlock[7] && p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsBladed(owner.weapon)) {
                                        damage *= 1.25f;
                                    }

                                    if (player.levUp.unlock[26]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsChainsaw(owner.weapon)) {
                                            damage *= 1.75f;
                                        }
                                    }
                                    else if (player.levUp.unlock[25]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsChainsaw(owner.weapon)) {
                                            damage *= 1.5f;
                                        }
                                    }
                                    else if (player.levUp.unlock[16] && p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsChainsaw(owner.weapon)) {
                                        damage *= 1.25f;
                                    }
                                    break;
                                case 2:
                                    // defIdx 2 boosts chainsaws through unlocks 22, 21 and 7, and
                                    // bludgeons through 26, 25 and 16.
                                    if (player.levUp.unlock[22]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsChainsaw(owner.weapon)) {
                                            damage *= 1.75f;
                                        }
                                    }
                                    else if (player.levUp.unlock[21]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsChainsaw(owner.weapon)) {
                                            damage *= 1.5f;
                                        }
                                    }
                                    else if (player.levUp.unlock[7] && p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsChainsaw(owner.weapon)) {
                                        damage *= 1.25f;
                                    }

                                    if (player.levUp.unlock[26]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsBludgeon(owner.weapon)) {
                                            damage *= 1.75f;
                                        }
                                    }
                                    else if (player.levUp.unlock[25]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsBludgeon(owner.weapon)) {
                                            damage *= 1.5f;
                                        }
                                    }
                                    else if (player.levUp.unlock[16] && p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsBludgeon(owner.weapon)) {
                                        damage *= 1.25f;
                                    }
                                    break;
                                case 3:
                                    // defIdx 3 boosts bludgeons through unlocks 22, 21 and 7, and
                                    // double weapons through 24, 23 and 11.
                                    if (player.levUp.unlock[22]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsBludgeon(owner.weapon)) {
                                            damage *= 1.75f;
                                        }
                                    }
                                    else if (player.levUp.unlock[21]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsBludgeon(owner.weapon)) {
                                            damage *= 1.5f;
                                        }
                                    }
                                    else if (player.levUp.unlock[7] && p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsBludgeon(owner.weapon)) {
                                        damage *= 1.25f;
                                    }

                                    if (player.levUp.unlock[24]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsDouble(owner.weapon)) {
                                            damage *= 1.75f;
                                        }
                                    }
                                    else if (player.levUp.unlock[23]) {
                                        if (p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsDouble(owner.weapon)) {
                                            damage *= 1.5f;
                                        }
                                    }
                                    else if (player.levUp.unlock[11] && p.type == ParticleCatalog.HIT && p.flags == 6 && Game1.weapons.IsDouble(owner.weapon)) {
                                        damage *= 1.25f;
                                    }
                                    break;
                            }
                        }

                        // Piercing subtracts directly from defense, floored at 0, and only for
                        // owners below PLAYER_MAX.
                        defense -= owner.stats.GetPiercing();
                        if (defense < 0f) {
                            defense = 0f;
                        }

                        // Leech only fires while leechFrame is 0 or below; applying it sets
                        // leechFrame to 0.5, which blocks more leech until it drops again. The
                        // amount is capped at a quarter of damage minus defense. For example,
                        // damage 40, defense 8 and leech 10 give 8, which is passed to
                        // DoDeferredUp with 0.
                        if (owner.charUpdate.leechFrame <= 0f) {
                            float leech = owner.stats.GetLeech();
                            if (leech > 0f) {
                                if (leech > (damage - defense) * 0.25f) {
                                    leech = (damage - defense) * 0.25f;
                                }
                                owner.charUpdate.leechFrame = 0.5f;
                                owner.charUpdate.DoDeferredUp(0, leech);
                            }
                        }
                    }

                    // Ring mode squares the stat scaling by multiplying by damage / baseDamage, so
                    // a base of 20 scaled to 40 becomes 80. This runs for any owner when a target
                    // exists.
                    if (Game1.map.specialModeMgr.IsRingMode()) {
                        float ringScale = damage / baseDamage;
                        damage *= ringScale;
                    }
                }

                // The cut is defense divided by the owner's blunt attack (1 with no owner),
                // halved, and capped at 0.75, or 0.99 in ring mode. That fraction is removed with
                // a random 0.95 to 1 factor. For example, defense 6 and blunt attack 2 give 1.5,
                // capped to 0.75, so 100 damage becomes 25 to 28.75.
                if (defense > 0f) {
                    float defenseCut = defense / bluntAttack;
                    defenseCut *= 0.5f;
                    if (Game1.map.specialModeMgr.IsRingMode()) {
                        if (defenseCut > 0.99f) {
                            defenseCut = 0.99f;
                        }
                    }
                    else if (defenseCut > 0.75f) {
                        defenseCut = 0.75f;
                    }

                    damage -= damage * defenseCut * Rand.GetRandomFloat(0.95f, 1f);
                    // Boat targets take triple damage after the cut, and the floor of 1 applies
                    // only when defense was above 0.
                    if (targ.isBoat) {
                        damage *= 3f;
                    }
                    if (damage < 1f) {
                        damage = 1f;
                    }
                }
            }

            // For targets below PLAYER_MAX, vampire attackers scale by the target's relic vampire
            // factor. Outside ring mode, hits from owners below PLAYER_MAX drop to a tenth. In
            // ring mode damage is blended toward the base, so base 20 and damage 100 give (100 +
            // 100) / 10 = 20.
            if (targ != null && targ.ID < Character.PLAYER_MAX) {
                if (owner != null && owner.creature == MonsterEdit.monsters.MonsterDef.CREATURE_VAMPIRE) {
                    damage *= targ.stats.relics.GetVampireDamage();
                }
                if (!Game1.map.specialModeMgr.IsRingMode()) {
                    if (owner != null && owner.ID < Character.PLAYER_MAX) {
                        damage *= 0.1f;
                    }
                }
                else {
                    damage = (baseDamage * 5f + damage) / 10f;
                }
            }

            return damage;
        }
    }
}
