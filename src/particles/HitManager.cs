/*
 * Decides what happens when an attack particle touches characters and props during one frame, and
 * applies the result. CheckHit first lets HitSmash test props, then walks Game1.character, drops
 * candidates that are teammates (via GetSameTeam) or in untouchable states, and checks contact.
 * For each character it hits, it rolls a crit and follows one outcome: counter, block, grab, bite,
 * stomp-grab or a normal hit. A normal hit is then dispatched on particle type and flag to set
 * damage type, knockback, debuffs, kills and blood. The private helpers and the area blast in
 * MakeExplodeHurt change the same shared static world: Game1.character, Game1.map, Game1.pMan,
 * Game1.sMan and player records. Many steps depend on order, such as capturing oldHP before damage
 * so the killing-blow branch can tell a fresh kill from a hit on an already dead body.
 */
using System;

using CharlieWin.particles.particles.hit;
using CharlieWin.netplay;
using CharlieWin.xdktools;
using CharlieWin.xdktools.achievements.achieves;
using CharlieWin.smashable;
using CharlieWin.character;
using CharlieWin.map;
using ClothesEdit.clothes;
using WeaponEdit.weapons;

using Microsoft.Xna.Framework;

namespace CharlieWin.particles
{
	/// <summary>
	/// Holds no instance state; every member shown is static and works directly on the global game
	/// arrays and on the particle and characters passed in.
	/// </summary>
	public class HitManager 
	{
        /// <summary>
        /// Blood sizes used as bType in CheckHit and passed to MakeBloodSpray, whose switch cases 0
        /// to 3 match these values.
        /// </summary>
        public const int BLOOD_SMALL = 0;
        public const int BLOOD_MED = 1;
        public const int BLOOD_BIG = 2;
        public const int BLOOD_SMOKE = 3;

		/// <summary>
		/// Vertical trajectory that TryExe places on the target only while UpdateTrigs runs for an
		/// uppercut execution; it is reset to 0 right after, before the animation script runs.
		/// </summary>
		public const float UPPER_HACK = 5000;
		/// <summary>
		/// Returns true when characters i and j must not damage each other, and CheckHit and
		/// MakeExplodeHurt skip such pairs. Negative or out-of-range indices, such as the -1 owner
		/// of hazard particles, always give false, so hazards hit everyone. The rules are tried in
		/// a fixed order and the first rule that returns wins, so moving a block changes which
		/// modes override which.
		/// </summary>
		public static bool GetSameTeam ( int i, int j )
		{
			if ( i < 0 || j < 0) {
				return false;	
			}		
			if ( i >= Game1.character.Length || j >= Game1.character.Length) {
				return false;		
			}
			
			// In ring mode any two different characters are enemies whatever their teams; a
			// character paired with itself falls through and ends as same team at the bottom.
			if ( Game1.map.specialModeMgr.IsRingMode () ) {
				if ( i != j) {
					return false;
				}			
			}			
					
			// With friendly fire off, or with the camera manager's monsters flag set, two GoodGuys
			// never hurt each other, for example two players both on GoodGuys. Two characters
			// sharing any other team are not matched by this rule.
			if ( Game1.settings.friendlyFire == false || Game1.camMgr.monsters == true ) {
				if ( Game1.character[i].team == Game1.character[j].team) {
					if ( Game1.character[i].team == Character.Team.GoodGuys ) {
						return true;				
					}		
				}
			}		

			// In modes that report NoMonsterFriendlyFire, any shared team counts, monsters
			// included.
			if ( Game1.map.specialModeMgr.NoMonsterFriendlyFire () ) 
			{
				if ( Game1.character[i].team == Game1.character[j].team) {
					return true;				
				}		
			}					
			
			// Applies only when at least one side is outside the player slots. Creature values 13,
			// 14 and 10 are treated as one group that never hurts its own members, whatever their
			// team fields.
			if ( i >= Character.PLAYER_MAX || j >= Character.PLAYER_MAX ) {	
				if ( Game1.character[i].creature == 13 || Game1.character[i].creature == 14 || Game1.character[i].creature == 10 ) {
					if ( Game1.character[j].creature == 13 || Game1.character[j].creature == 14 || Game1.character[j].creature == 10) {
						return true;		
					}				
				}				
				
				// A team value of 0 on i against a GoodGuys j counts as allied in this direction
				// only; the reverse order is not tested here.
				if ( (int)Game1.character[i].team == 0 && Game1.character[j].team == Character.Team.GoodGuys ) {
					return true;
				}
			}

			// The empty catch swallows any exception from the comparison and moves on to the self
			// check below.
			if ( Game1.map.specialModeMgr.GetFriendlyFireblock () ) 
			{
				try {
					if ( Game1.character[i].team == Game1.character[j].team) {
						return true;				
					}		
				} catch {
				}				
			}				
					
			// A character is always on its own team, so CheckHit never lets a particle hit its
			// owner through the normal contact path.
			if ( i == j ) {
				return true;					
			}		
			return false;
		}

        /// <summary>
        /// Applies on-hit status effects that come from the attacker rather than from the particle.
        /// A monster hitting a player gets each nonzero monster element stat applied as a debuff.
        /// Otherwise only a crit by a player proceeds, adding relic curse, clothing debuffs and a
        /// random extra debuff. Bosses are never debuffed here.
        /// </summary>
        public static void Debuff(Character targ, Character owner, bool crit)
        {
            // Gives a non-crit hit a 10% chance to count as a crit; this is rolled before the boss
            // check and only matters in the player branch below.
            if (!crit && Rand.CoinToss(0.1f))
            {
                crit = true;
            }
            if (targ.boss)
            {
                return;
            }
            // Monster-to-player branch: each element stat is used as the debuff strength and zero
            // means none. Debuff ids pair with stats as fire 1, lightning 2, poison 3, acid 4,
            // frost 15 and darkfire 16, all scaled by the monster's awesome-attack value.
            if (owner.ID >= Character.PLAYER_MAX && targ.ID < Character.PLAYER_MAX)
            {
                if (owner.stats.monsterFire > 0)
                {
                    targ.Debuff(1, owner.stats.monsterFire, owner.ID, owner.stats.GetAwesomeAttack());
                }
                if (owner.stats.monsterLightning > 0)
                {
                    targ.Debuff(2, owner.stats.monsterLightning, owner.ID, owner.stats.GetAwesomeAttack());
                }
                if (owner.stats.monsterPoison > 0)
                {
                    targ.Debuff(3, owner.stats.monsterPoison, owner.ID, owner.stats.GetAwesomeAttack());
                }
                if (owner.stats.monsterAcid > 0)
                {
                    targ.Debuff(4, owner.stats.monsterAcid, owner.ID, owner.stats.GetAwesomeAttack());
                }
                if (owner.stats.monsterFrost > 0)
                {
                    targ.Debuff(15, owner.stats.monsterFrost, owner.ID, owner.stats.GetAwesomeAttack());
                }
                if (owner.stats.monsterDarkfire > 0)
                {
                    targ.Debuff(16, owner.stats.monsterDarkfire, owner.ID, owner.stats.GetAwesomeAttack());
                }                
            }
            else
            {
                // This branch also catches monster-on-monster and player-on-anything hits; it
                // continues only for a crit whose owner is a valid player slot.
                if (!crit || owner.ID < 0 || owner.ID >= Character.PLAYER_MAX)
                {
                    return;
                }
                // Curse applies only to ordinary enemies. A random float in 0..1 below the relic's
                // curse chance, for example 0.25, curses about a quarter of crits with buff 20 for
                // 10.
                if ( targ.boss == false && targ.miniboss == false && targ.elite == false)
                {
                    if (Rand.GetRandomFloat(0, 1) < owner.stats.relics.GetCurseChance())
                    {
                        targ.buffs.SetBuff(20, 10);
                    }                        
                }

                // Walks every clothing slot; empty slots are null and skipped.
                for (int i = 0; i < owner.stats.clothes.Length; i++)
                {
                    Clothes c = owner.stats.clothes[i];
                    if (c == null)
                    {
                        continue;
                    }
                    ClothesAttribs ca = c.attribs;
                    // Reads exactly four special attributes per item, so attribSpecial must hold
                    // at least four entries. Only the listed type ids become debuffs, using the
                    // attribute's own type as the debuff id and its power as the strength.
                    for (int j = 0; j < 4; j++)
                    {
                        switch (ca.attribSpecial[j].type)
                        {
						case 1:
						case 2:
						case 3:
						case 4:
						case 12:
						case 13:
						case 15:
                        case 16:
                                // Scales the awesome-attack value down to a mild multiplier: cc =
                                // (a - 1) * 0.01 + 1, so 11 becomes 1.1 and 1 stays 1, i.e. one
                                // percent per point above 1.
                                float cc = owner.stats.GetAwesomeAttack();
                                cc = (cc - 1) * 0.01f + 1;
                                targ.Debuff(ca.attribSpecial[j].type, ca.attribSpecial[j].power, owner.ID, cc);
                            break;
                        }
                    }
                }
                // Separately from clothing, 10% of player crits also apply debuff 13 at strength 1
                // with multiplier 1.
                if ( Rand.CoinToss( 0.1f ) ) {
                    targ.Debuff(13, 1, owner.ID, 1);
                }

            }

        }

		/// <summary>
		/// Resolves one attack particle against props and characters for this frame and returns
		/// true when something was hit. Returns early when HitSmash consumes the particle, when a
		/// player touches a creature-6 character, or when a bomb-type weapon particle explodes.
		/// Otherwise it processes every character the particle touches, and only the first one when
		/// the owner's hits are turned back on itself.
		/// </summary>
		public static bool CheckHit ( Particle p ) 
		{
			bool ret = false;

			Character owner = null;
			// A negative owner index means a level hazard, so the map's hazard character stands in
			// as owner and supplies stats and position below.
			if ( p.owner <= -1 ) {
				owner = Game1.map.gameCharHazard;
			} else {
				owner = Game1.character[ p.owner ];
			}
			bool missedGrab = false;

			// HIT flags 27 and 110 (the grab-style flags) skip the prop test so those grabs only
			// ever affect characters; everything else tests smashables first.
			if ( p.type != ParticleCatalog.HIT || (p.flags != 27 && p.flags != 110 ) )
			{
                ret = HitSmash.CheckHit(p, owner);
				// HitSmash may remove the particle; once it no longer exists, no character is
				// processed.
				if ( p.exists == false ) {
					return ret;
				}

			}
		
			// When the owner carries the hitSelf or cursed buff, checkSmash skips the contact
			// test, turns the hit back onto the owner and stops the loop after the first
			// candidate.
			bool checkSmash = false;
			if ( owner.buffs.hitSelf == true || owner.buffs.cursed ) {
				checkSmash = true;			
			}
			
			// HIT flag 46 is exempt from the self-hit rule and hits normally even on a cursed
			// owner.
			if ( p.type == ParticleCatalog.HIT ) {
				if ( p.flags == 46 ) {
					checkSmash = false;
				}			
			}
			
			// Each filter below skips a candidate with continue; a candidate that passes all of
			// them is hit.
			for ( int i = 0; i < Game1.character.Length; i ++ ) {
				if ( Game1.character[ i ].exists == false ) {
					continue;				
				}		
				
				// step 1. can actually hit
				if ( GetSameTeam( i, p.owner ) == true ) {
					continue;
				}
					
				// Ethereal characters, such as ones mid-counter, mid-execution or already
				// exploded, cannot be hit.
				if ( Game1.character[ i ].ethereal == true ) {
					continue;				
				}
												
				// Characters in any nonzero escape mode are skipped.
				if ( Game1.character[i].defeatedEscapingMode != 0 ) {
					continue;		
				}
					
				// executed holds the index of the character finishing this one and is -1 when
				// free; a character being finished off is skipped.
				if ( Game1.character[ i ].executed > -1 ) {
					continue;
				}

				// can't hurt teaming up players
				if ( Game1.character[ i ].IsTeamup () && i < Character.PLAYER_MAX )
				{
					continue;
				}
					
				// Skips characters already playing their dying sequence.
				if ( Game1.character[ i ].dyingFrame > 0 ) {
					continue;				
				}
					
				// Stompable characters are immune while lying down, or while dead and still
				// airborne, so corpses are not juggled.
				if ( Game1.character[ i ].cAnim.canStompled == true ) {
					if ( Game1.character[ i ].downFrame > 0 ||
					 ( Game1.character[ i ].hp <= 0 && Game1.character[ i ].state == Character.STATE_AIR) ) {
						continue;				
					}
				}

				// Dolls ignore hazard particles, i.e. particles with a negative owner.
				if ( Game1.character[ i ].doll == true && p.owner < 0 ) {
					continue;									
				}				
					
				// step 2. is in contact with bounding points
				if ( checkSmash == false && HitPoint.CheckHitPoint ( p, owner, Game1.character[i] ) == false ) {
					continue;				
				}

				// Normalises the particle's direction; a zero trajectory yields NaN components,
				// which are replaced with 0 so the values below stay finite.
				Character targ = Game1.character[ i ];
				Vector3 trajNorm = p.traj;
				trajNorm.Normalize();

				if ( float.IsNaN ( trajNorm.X ) == true ) {
					trajNorm.X = 0;
				}			
				if ( float.IsNaN ( trajNorm.Z ) == true ) {
					trajNorm.Z = 0;
				}							
				if ( float.IsNaN ( trajNorm.Y ) == true ) {
					trajNorm.Y = 0;
				}			
											
				// tX and tZ are the hit direction scaled to length 100. Example: traj (300, 0,
				// 400) normalises to (0.6, 0, 0.8), so tX = 60.
				float tX = trajNorm.X * 100;					
				float tZ = trajNorm.Z * 100;					

				// Rescales Z by the same factor as X; for traj (300, 0, 400) it gives 400 * 60 /
				// 300 = 80. When traj.X is 0 the ratio is NaN and the normalised Z times 100 is
				// used instead.
				tZ = p.traj.Z * (tX / p.traj.X);								
								
				if ( float.IsNaN ( tZ ) == true ) {
					tZ = trajNorm.Z * 100;
				}
				// Set as soon as a candidate passes the filters, so a blocked or countered hit
				// still counts as a hit for the caller.
				ret = true;
				// check for crit
				bool crit = false;
				// Players roll crit from their crit stat times a character-specific unlock
				// multiplier; every other owner has a flat 5% chance.
				if ( owner != null) 				
				{				
					if ( owner.ID < Character.PLAYER_MAX ) 	
					{
						float mult = 1;
						Player plyr = Game1.gamerPlayerMap.GetPlayer ( owner );
						if ( plyr != null ) {
							// For the two defIdx values handled, the highest unlock owned wins:
							// unlock 24 (or 26) gives 1.3, then 1.2, then 1.1; other characters
							// keep 1.
							switch ( owner.defIdx ) {
							case 1: //secret
								if ( plyr.levUp.unlock [24] == true ) {
									mult = 1.3f;
								} else if ( plyr.levUp.unlock [23] == true ) {
									mult = 1.2f;
								} else if ( plyr.levUp.unlock [11] == true ) {
									mult = 1.1f;
								}																
								break;
							case 4:	//adam
								if ( plyr.levUp.unlock [26] == true ) {
									mult = 1.3f;
								} else if ( plyr.levUp.unlock [25] == true ) {
									mult = 1.2f;
								} else if ( plyr.levUp.unlock [16] == true ) {
									mult = 1.1f;
								}																
								break;							
							}
						}
						// Soft cap: chance above 0.2 keeps only a tenth of the excess, and again
						// above 0.25. Example: raw 0.8 becomes 0.2 + 0.6 * 0.1 = 0.26, then 0.25 +
						// 0.01 * 0.1 = 0.251.
						float chance = owner.stats.GetCrit () * mult;
						if (chance > 0.2f)
						{
							chance = 0.2f + (chance - 0.2f) * 0.1f;
						}
						if (chance > 0.25f)
						{
							chance = 0.25f + (chance - 0.25f) * 0.1f;
						}
						crit = Rand.CoinToss ( chance );
					}
					else
					{
						crit = Rand.CoinToss ( 0.05f );
					}						
					
					
				}				
					
				// Apply damage
				if ( targ.creature == 6 && owner != null && owner.ID < Character.PLAYER_MAX ) {
					GhostKill ( owner, targ );
					return false;
				}

				// Any hit wakes the target's AI.
				if ( targ.aggrod == false ) {
					targ.aggrod = true;				
				}
					
				// Baseline horizontal push of tX * 3, e.g. 180 for tX 60; most outcome branches
				// below overwrite it.
				targ.traj.X = tX * 3;	
				// Being hit breaks an execution the target was performing: both links are cleared
				// so the victim is no longer marked executed.
				if ( targ.executing > -1 ) {
					Game1.character[ targ.executing ].executed = -1;
					targ.executing = -1;
				}

				// Only player owners are recorded; lastHitBy decides who gets score_brains credit
				// in Splode, TryBludge and TryExe.
				if ( p.owner > -1 && p.owner < Character.PLAYER_MAX ) {
					targ.lastHitBy = p.owner;			
				}
				// Resets the target's air-juggle timer on every hit.
				targ.charUpdate.airJuggleFrame = 0;						
					
				// Local copy so the noLittleGrab and self-hit rules can veto a grab without
				// touching the target's field; the bite and stomp branches still read
				// targ.grabbable directly.
				bool grabbable = targ.grabbable;
					
				// noLittleGrab targets are grabbable only by a defIdx 3 owner or during the
				// owner's overdrive.
				if ( targ.noLittleGrab == true ) {
					if ( owner.defIdx != 3 && owner.charUpdate.overDrive <= 0) {
						grabbable = false;
					}				
				}				
				// Self-hit redirection: the victim becomes the owner and grabbing is disabled; the
				// original candidate only served to trigger the hit.
				if ( ( owner.buffs.hitSelf == true || owner.buffs.cursed == true ) && checkSmash == true) {
					targ = Game1.character[ p.owner ];
					grabbable = false;	
				} 
					
				// pain means the hit cannot be blocked. Non-player targets feel it from most HIT
				// flags and all listed projectile types. Player targets feel it only from certain
				// grab flags when grabbable, and from flag 101.
				bool pain = false;
				if ( targ.ID >= Character.PLAYER_MAX ) {
					// A non-player without a weapon that is alive and in a block stance is forced
					// into blocking and gets a random AI block timer; whether the block stops this
					// hit still depends on pain.
					if ( ( targ.blockMode == Character.BLOCK_BLOCK || targ.blockMode == Character.BLOCK_INCOMING )
						&& targ.weapon < 0 && targ.hp > 0) {
							targ.blocking = true;
							targ.blockMode = Character.BLOCK_INCOMING; 
							targ.aiBlockFrame = Rand.GetRandomFloat( 0, 1 );
					}
					switch ( p.type ) {
					case ParticleCatalog.HIT:
						switch ( p.flags ) {
							case 1:
							case 2:
							case 3:
							case 6:
							case 21:
							case 27:
							case 39:
							case 46:
							case 76:
							case 81:
							case 82:
							case 87:
							case 101:
							case 108:
							case 109:
							case 110:
								pain = true;
								break;
							// Flag 105 only pierces the block of a grabbable non-player.
							case 105:
								if ( targ.grabbable == true ) {
									pain = true;
								}
								break;
						}
						break;
					case ParticleCatalog.WEAPON:
					case ParticleCatalog.GARBAGE:
					case ParticleCatalog.SAW:
					case ParticleCatalog.GITFLAME:
					case ParticleCatalog.VOX:
					case ParticleCatalog.BULLET:
					case ParticleCatalog.MINIBULLET:
					case ParticleCatalog.ROCKET:
					case ParticleCatalog.POISON_VOX:
					case ParticleCatalog.GITZAP:
					case ParticleCatalog.ACID_SAW:
					case ParticleCatalog.BLADE_GARBAGE:
					case ParticleCatalog.CYCLONE:
					case ParticleCatalog.GIT_ACID_ZAP:
					case ParticleCatalog.SHOTTY_BULLET:
					case ParticleCatalog.ACID_RAIN_ZAP:	
					case ParticleCatalog.FLAMETHROWER:				
					case ParticleCatalog.POISON_CYCLONE:		
					case ParticleCatalog.SAFETY_PIN_SHIELD:		
					case ParticleCatalog.GITICE:		
					case ParticleCatalog.FIRE_VOX:		
					case ParticleCatalog.POISON_BLADE:		
					case ParticleCatalog.CROSSBOW:		
					case ParticleCatalog.NAIL:		
					case ParticleCatalog.SPINE_SPIKE:		
					case ParticleCatalog.FLESH_SPIKE:		
					case ParticleCatalog.ICE_VOX:		
					case ParticleCatalog.LEECH_VOX:
                    case ParticleCatalog.FLARE:						
						pain = true;
						break;
					}
										
					// Highway and broom modes make every hit on a non-player unblockable.
					if ( Game1.map.specialModeMgr.IsHighway () || Game1.map.specialModeMgr.IsBrooms () ) {
						pain = true;					
					}
				} else {
					switch ( p.type ) {
						case ParticleCatalog.HIT:
							switch ( p.flags ) {					
							case 27:
							case 76:
							case 87:
							case 110:
								if ( targ.grabbable == true ) {
									pain = true;
								}
								break;
							case 101:
								pain = true;
								break;
							case 105:
								if ( targ.grabbable == true ) {
									pain = true;
								}
								break;
							}
							break;						
					}						
				}
				// Hazard particles with owner exactly -1 always pierce blocks.
				if ( p.owner == -1 ) {
					pain = true;
				}
				// A target with an active counter window that is standing or running in its
				// counter pose turns the hit into a counterattack. The target becomes ethereal and
				// faces the attacker, both are slowed, and no block or damage branch runs for it.
				bool counterSuccess = false;					
				if ( targ.aiCounterFrame > 0 ) {
					switch ( targ.cAnim.animName ) {
						case "counteridle":
						case "counterrun":
							targ.aiCounterFrame = 0;	
							// Counter cooldown is a random 10 to 20, and the AI job timer is reset
							// so the counter animation is not interrupted.
							targ.aiCounterRest = Rand.GetRandomFloat(10, 20 ); 	
							targ.charAI.jobFrame = -1;						
							targ.cAnim.SetAnimation ( "counteratk" );
							if ( owner.loc.X < targ.loc.X ) {						
								targ.face = 0;
							} else {
								targ.face = 1;							
							}
							sfx.Sound.PlaySpre ( 22 );
							counterSuccess = true;
							targ.ethereal = true;
							if ( owner != null ) {
								owner.slow = Character.HIT_SLOW;
							}					
							targ.slow = Character.HIT_SLOW;							
						break;					
					}			
				}						
					
				// Outcomes are tried in order: block, thrown or piledriver grabs, bite (101),
				// stomp-grab (105), then the normal damage path.
				if ( counterSuccess == false) {				
					// A block needs an explicit blocking flag, state 0 and a hit without pain.
					if( targ.blocking == true && targ.state == 0 && pain == false ) {
						// block
						if ( tX > 0 ) {
							targ.face = 0;
							// The blocker faces into the hit and is pushed at least as fast as the
							// owner in the hit direction, e.g. an owner moving at 400 drags a
							// slower blocker up to 400.
							if ( targ.traj.X < owner.traj.X ) {
								targ.traj.X = owner.traj.X;
							}
						} else {
							targ.face = 1;
							if ( targ.traj.X > owner.traj.X ) {
								targ.traj.X = owner.traj.X;
							}
						}
						// Armed and unarmed blockers use different block animations.
						if ( targ.weapon > -1 ) {
							targ.cAnim.SetAnimation ( "blockwabs", true );
						} else {
							targ.cAnim.SetAnimation ( "blockabs", true );
						}
						sfx.Sound.PlaySpre ( 22);
						MakeSmokeSmash( p );
						// Both characters get the standard hit slowdown so the block registers as
						// a pause.
						targ.slow = owner.slow =Character.HIT_SLOW;
	
						// A blocking player with the hit-cooldown stat shaves 0.5 off every magic
						// cooldown above 1, e.g. 3.0 becomes 2.5, while 1.0 is left alone.
						if ( targ.ID < Character.PLAYER_MAX && targ.stats.GetHitCooldown() > 0 ) {
							Player player = Game1.gamerPlayerMap.GetPlayer ( targ );
							if ( player != null ) {
								for ( int b = 0; b < player.magic.coolDown.Length; b ++ ) {
									if ( player.magic.coolDown [ b ] > 1 ) {
										player.magic.coolDown [ b ] -= 0.5f;
									}							
								}							
							}
						}
												
						if ( p.owner > -1 ) {
							// A blocked flag-46 hit clears the owner's thrown flag.
							if ( p.type == ParticleCatalog.HIT && p.flags == 46 ) {
								if ( Game1.character[ p.owner ].charUpdate.thrown == true ) {
									Game1.character[ p.owner ].charUpdate.thrown = false;
								}
							}
							// Chip damage through a block is a quarter of the normal value times
							// mulcut, and never kills: hp is clamped back to 1. Example: value 40
							// with mulcut 0.4 deals 40 * 0.25 * 0.4 = 4.
							if ( targ.hp > 1 ) {
								float mulcut = 1;
								if ( targ.ID < Character.PLAYER_MAX ) {
									Player player = Game1.gamerPlayerMap.GetPlayer ( targ );
									if ( player != null ) {
										// For two player characters, the highest unlock owned cuts
										// chip damage further: 0.3, 0.4 or 0.5.
										switch ( targ.defIdx )
										{
										case 4: // adam
											if (player.levUp.unlock[24] == true ) {
												mulcut = 0.3f;
											} else if (player.levUp.unlock[23] == true ) {
												mulcut = 0.4f;
											} else if (player.levUp.unlock[11] == true ) {
												mulcut = 0.5f;
											}											
											break;
										case 3: //doorman
											if (player.levUp.unlock[26] == true ) {
												mulcut = 0.3f;
											} else if (player.levUp.unlock[25] == true ) {
												mulcut = 0.4f;
											} else if (player.levUp.unlock[16] == true ) {
												mulcut = 0.5f;
											}												
											break;
										}
									}
								}
								targ.Damage ( HitVal.GetVal ( p, Game1.character [ p.owner ], targ, crit ) * 0.25f * mulcut, 0, p.loc.Z );
								if ( targ.hp < 1 ) {
									targ.hp = 1;
								}					
							}
						}
						// Pressing counter during a block queues a counterattack toward the
						// particle's owner and location.
						if ( targ.charKeys.KeyCounter () ) {
							targ.charUpdate.SetupCounter ( p.owner, p.loc );
						}
					} else if ( p.type == ParticleCatalog.HIT && (p.flags == 27 || p.flags == 110 || ( p.flags == 76 && grabbable ) || ( p.flags == 87 && grabbable )
					|| ( p.flags == 47 && grabbable && targ.state == owner.state ) ) ) {
						// Grab flags need a free owner. Flags 27 and 110 always try, 76 and 87
						// need grabbable, and 47 also needs the target in the same state as the
						// owner.
						if ( owner.grabbing < 0 ) {

							// overGrab lets an ordinary target that is riding a player (bittenrun
							// or grabbedstomped) be pulled off and grabbed; the player it held is
							// dropped to land.
							bool overGrab = false;
							if ( targ.grabbedBy > -1 && targ.grabbedBy < Character.PLAYER_MAX && targ.miniboss == false && targ.boss == false ) {
								switch ( Game1.character[ targ.grabbedBy ].cAnim.animName ) {
								case "bittenrun":
								case "grabbedstomped":
									overGrab = true;
									break;
								}
							}

							// A grab needs a grabbable target that is free or overGrab. Failing
							// that sets missedGrab for the bounce after the loop. A valid target
							// in the wrong state with an airborne owner gets neither a grab nor a
							// miss.
							if ( grabbable == true && ( targ.grabbedBy == -1 || overGrab == true ) ) {
								if ( targ.state == owner.state || owner.state == Character.STATE_GROUND || overGrab == true ) {													
									if ( overGrab == true ) {
										Game1.character[ targ.grabbedBy ].cAnim.SetAnimation ( "land" );
										Game1.character[ targ.grabbedBy ].grabbing = -1;
										targ.grabbedBy = -1;
									}
									// Links both sides; later code reads grabbing and grabbedBy to
									// move the pair together and to free them.
									owner.grabbing = targ.ID;
									targ.grabbedBy = owner.ID;
									targ.lastHitBy = owner.ID;
									// A player with the poison-grab relic poisons the target
									// (debuff 3, strength 5) on every grab.
									if ( owner.ID < Character.PLAYER_MAX && owner.stats.relics.GetPoisonGrab () ) {
										targ.Debuff ( 3, 5, owner.ID, owner.stats.GetAwesomeAttack () );
									}
									// Owner animation depends on whose feet are on the ground; an
									// air grab also resets the owner's juggle timer.
									if ( owner.state == Character.STATE_AIR ) {
										if ( targ.state == Character.STATE_AIR ) {
											owner.cAnim.SetAnimation ( "jgrabhit" );
										} else {
											owner.cAnim.SetAnimation ( "jgrab" );										
										}
										owner.charUpdate.airJuggleFrame = 0;
									} else {
										owner.cAnim.SetAnimation ( "grab" );
									}
									targ.cAnim.SetAnimation ( "jhitgrabbed" );
									// The grabbed target faces the grabber.
									targ.face = 1 - owner.face;
										
									// Player targets lose combo and open menus, and the target
									// drops held items before being held.
									HitPlayer ( targ );
									TryDropTargWeapon ( targ );
										
									// Flag 47 replaces the grab animation: an air hit on an
									// airborne target, otherwise a ground throw.
									if ( p.flags == 47 ) {
										if ( targ.state == Character.STATE_AIR ) {
											owner.cAnim.SetAnimation ( "jgrabhit" );
											owner.charUpdate.airJuggleFrame = 0;
										} else {
											owner.cAnim.SetAnimation ( "gthrow" );
										}
									}
									// Flag 110 launches the owner upward with Z 2500 and keeps
									// only 20% of its horizontal speed.
									if ( p.flags == 110 ) {
										owner.cAnim.SetAnimation ( "piledriver" );
										owner.charUpdate.airJuggleFrame = 0;
										owner.traj.Z = 2500;
										owner.traj.X *= 0.2f;
									}
									// Places the grabbed target from the owner's current key frame
									// immediately after the animation switch, using the frameRef
									// of that key.
									owner.charTrigs.UpdateGrabbedLoc ( owner.loc, 0.8f, owner.face, 
										Game1.charDef [ owner.defIdx].GetAnimation(owner.cAnim.anim).keyFrame [ owner.cAnim.key ].frameRef, owner, owner.ID );									
									// Flags 76 and 87 also wound at once: medium blood, debuff 12
									// scaled by the owner's blunt attack, and damage of type 5
									// credited to the owner.
									if ( p.flags == 76 ) {
										MakeBloodSpray ( tX, tZ, targ, p, HitManager.BLOOD_MED, p.loc );
										targ.Debuff ( 12, (int)owner.stats.GetBluntAttack(), owner.ID, 1 );
										
										// Flag 76 calls SetBuff(10, 5) three times in a row; what
										// stacking does is up to the buff code.
										for ( int o = 0; o < 3; o ++ )
										{
											targ.buffs.SetBuff ( 10, 5 );
										}										
										targ.Damage ( HitVal.GetVal ( p, owner, targ, false ), owner, 5, p.loc.Z );										
									} else if ( p.flags == 87 ) {									
										MakeBloodSpray ( tX, tZ, targ, p, HitManager.BLOOD_MED, p.loc );
										targ.Debuff ( 12, (int)owner.stats.GetBluntAttack(), owner.ID, 1 );
										targ.Damage ( HitVal.GetVal ( p, owner, targ, false ), owner, 5, p.loc.Z );
									}
								}
							} else {								
								missedGrab = true;								
							}							
						}						
					} else if ( p.type == ParticleCatalog.HIT && p.flags == 101 ) {
						// Flag 101 is a bite: the roles are reversed so the target holds the
						// attacker (targ.grabbing = owner) and the attacker rides it.
						if ( owner.grabbing >= 0 ) {
							// can't grab right now
						} else if ( targ.cAnim.canBitten == true && targ.grabbedBy == -1 && targ.grabbing == -1 && targ.bittenCooldown <= 0 && !Game1.map.specialModeMgr.IsHighway () ) {
							// Only a grounded target gets bitten; an airborne one that passed the
							// checks is left alone without a miss.
							if ( targ.state == Character.STATE_GROUND ) {
							targ.grabbing = owner.ID;
							owner.grabbedBy = targ.ID;
							owner.cAnim.SetAnimation ( "biteride" );
							targ.cAnim.SetAnimation ( "bitten" );
							targ.charUpdate.throwOffCount = 0;
							targ.charUpdate.fThrowOffCount = 0;
							// Throw-off progress is reset and a random button from
							// Rand.GetRandomInt(0, 3) is chosen for the victim to escape.
							targ.charUpdate.throwOffButton = Rand.GetRandomInt ( 0, 3 );
							owner.face = targ.face;
												
							HitPlayer ( targ );
							TryDropTargWeapon ( targ );

							// Updates the rider's position from the bitten target's current key
							// frame.
							targ.charTrigs.UpdateGrabbedLoc ( targ.loc, 0.8f, targ.face, 
								Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ].frameRef, targ, targ.ID );	
								
							MakeBloodSpray ( tX, tZ, targ, p, HitManager.BLOOD_MED, p.loc );
							targ.Debuff ( 12, (int)owner.stats.GetBluntAttack(), owner.ID, 1 );
							targ.Damage ( HitVal.GetVal ( p, owner, targ, false ), owner, 5, p.loc.Z );				
							}
						} else {
							missedGrab = true;																		
						}
					} else if ( p.type == ParticleCatalog.HIT && p.flags == 105 && targ.grabbable == true && targ.ID < Character.PLAYER_MAX ) {
						// Flag 105 is a stomp-grab on grabbable players only, with the same
						// reversed links as the bite; the victim turns ethereal while pinned.
						if ( owner.grabbing >= 0 ) {
							// can't grab right now
						} else if ( targ.ID < Character.PLAYER_MAX && targ.grabbedBy == -1 && targ.grabbing == -1 && !Game1.map.specialModeMgr.IsHighway () ) {
							if ( targ.state == Character.STATE_GROUND ) {
							targ.grabbing = owner.ID;
							owner.grabbedBy = targ.ID;
							if ( owner.weapon > -1 ) {
								owner.cAnim.SetAnimation ( "grabstompw" );							
							} else {
								owner.cAnim.SetAnimation ( "grabstomp" );								
							}
							targ.cAnim.SetAnimation ( "grabbedstomped" );
							targ.ethereal = true;
							targ.charUpdate.throwOffCount = 0;
							targ.charUpdate.fThrowOffCount = 0;
							targ.charUpdate.throwOffButton = Rand.GetRandomInt ( 0, 3 );
							targ.face = 1 - owner.face;
												
							HitPlayer ( targ );
							TryDropTargWeapon ( targ );

							targ.charTrigs.UpdateGrabbedLoc ( targ.loc, 0.8f, targ.face, 
								Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ].frameRef, targ, targ.ID );	
							
							// Stomp-grab feedback: screen shake, two impact sounds and the
							// victim's hit voice before damage type 0.
							QuakeManager.SetQuake ( 0.2f);
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit" );
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "crunch" );
							
							targ.charVox.Hit ();

							targ.Damage ( HitVal.GetVal ( p, owner, targ, false ), owner, 0, p.loc.Z );								
							}
						} else {
							missedGrab = true;						
						}
					} else {
						// Normal damage path. oldHP is read before any damage so the death block
						// further down can tell a killing blow (oldHP >= 0) from a hit on an
						// already dead body.
						float oldHP = targ.hp;
						// Non-tough, non-ethereal targets voice the hit (when alive and
						// controlled) and flinch if on the ground.
						if ( targ.GetBigTough () == false && targ.ethereal == false ) {
							if ( targ.hp > 0 && targ.controlIdx > -1 ) {
								targ.charVox.Hit ();
							}
							if ( targ.state == Character.STATE_GROUND ) {
								targ.cAnim.SetAnimation ( "hit", true );
							}
						} 
						// Airborne targets are bounced with jmid and Z 500, except tough giants
						// (which only react to flag 46) and tough characters in broom mode.
						if ( targ.state == Character.STATE_AIR && targ.godzilla == false ) {
							if ( targ.hp > 0 ) {
								targ.charVox.Hit ();
							}
							if ( targ.giant == true && targ.GetBigTough () == true ) {
								if ( p.type == ParticleCatalog.HIT && p.flags == 46 ) {
									targ.cAnim.SetAnimation ( "jmid", true );
								}
							} else if ( Game1.map.specialModeMgr.IsBrooms () && targ.GetBigTough () == true ) {
								
							} else {
								targ.cAnim.SetAnimation ( "jmid", true );
								targ.traj.Z = 500;
							}
						} 						
							
						// A target held by someone plays its held-hit animation regardless of the
						// steps above.
						if ( targ.grabbedBy > -1 ) {
							targ.cAnim.SetAnimation ( "jgrabbedhit", true );
						}
									
						// Non-tough targets face into the hit and are pushed at least as fast as
						// the owner, as in the block branch.
						if ( targ.GetBigTough () == false ) {
							if ( tX > 0 ) {
								targ.face = 0;
								if ( owner != null && targ.traj.X < owner.traj.X ) {
									targ.traj.X = owner.traj.X;	
								}
							} else {
								targ.face = 1;							
								if ( owner != null && targ.traj.X > owner.traj.X ) {
									targ.traj.X = owner.traj.X;	
								}								
							}
						}
						// HitPlayer runs before any damage, so player menus close on every normal
						// hit.
						HitPlayer ( targ );
						
						// Player owners advance their combo.
						if ( owner != null && owner.ID < Character.PLAYER_MAX ) {
							owner.ComboHit ();
						}
						// Blood appears halfway along the particle's step, clamped to the target's
						// width. Example: target X 1000, width 50, particle X 980 with traj.X 400
						// gives 1180, clamped to 1050.
						Vector3 bloodLoc = new Vector3 ( p.loc.X + p.traj.X / 2, p.loc.Y, p.loc.Z );						
						if ( bloodLoc.X > targ.loc.X + targ.width ) {
							bloodLoc.X = targ.loc.X + targ.width;
						}
						if ( bloodLoc.X < targ.loc.X - targ.width ) {
							bloodLoc.X = targ.loc.X - targ.width;
						}								
											
						// Small blood unless a branch below chooses another size.
						int bType = HitManager.BLOOD_SMALL;

						// A hit target becomes activated.
						if ( targ.activated == false )
						{
							targ.activated = true;
						}				
						
						// Every normal hit makes the target drop its held items.
						TryDropTargWeapon ( targ );

						// Bullet-like projectiles: a non-tough target is blown apart if TrySplode
						// succeeds, otherwise launched with X tX * 6 and Z 600.
						if ( p.type == ParticleCatalog.BULLET || p.type == ParticleCatalog.MINIBULLET || p.type == ParticleCatalog.CROSSBOW || p.type == ParticleCatalog.NAIL 
						|| p.type == ParticleCatalog.FLARE || p.type == ParticleCatalog.ROCKET || p.type == ParticleCatalog.SHOTTY_BULLET ) {
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );							
							if ( targ.GetBigTough () == false ) {
								if ( TrySplode ( p, targ ) == false ) {
									KnockIntoAir ( targ, p, tX * 6, 600 );																		
									targ.slow = 0.2f;
								} 
							}
							// Both branches pick BLOOD_SMOKE, so every projectile in this group
							// sprays smoke-style blood.
							if ( p.type == ParticleCatalog.MINIBULLET ) {
								bType = HitManager.BLOOD_SMOKE;							
							} else {
								bType = HitManager.BLOOD_SMOKE;							
							}							
							
							// Damage type depends on the projectile: 5 for crossbow and nail, 1
							// for flare, 0 for the rest.
							if ( p.type == ParticleCatalog.CROSSBOW || p.type == ParticleCatalog.NAIL ) {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 5, p.loc.Z );							
							}else if ( p.type == ParticleCatalog.FLARE ) {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 1, p.loc.Z );							
							} else {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 0, p.loc.Z );							
							}

							// Players with the fire-bullets relic add debuff 1 at strength 5;
							// flares always add it too.
							if ( owner.ID < Character.PLAYER_MAX && owner.stats.relics.GetFireBullets () ) {
							targ.Debuff ( 1, 5, owner.ID, owner.stats.GetAwesomeAttack () );
							}

							if ( p.type == ParticleCatalog.FLARE ) {
								targ.Debuff ( 1, 5, owner.ID, owner.stats.GetAwesomeAttack () );
							}							
						} else if ( p.type == ParticleCatalog.GITZAP || p.type == ParticleCatalog.ACID_RAIN_ZAP ) {
							// Zap projectiles: buff 1 applied three times, damage type 2, then a
							// 75% zap execution on a dead grounded target or a random launch.
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");					
							for ( int b = 0; b < 3; b ++ )
							{
								targ.buffs.SetBuff ( 1, 0.25f );
							}							
							targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 2, p.loc.Z );
							if ( TryZapExe ( targ ) == false ) {
								KnockIntoAir ( targ, p, tX * 8, Rand.GetRandomFloat ( 500, 1000 ) );									
							}						
							// Horizontal speed is set to tX * 8 after KnockIntoAir, overriding
							// whatever it chose.
							targ.traj.X = tX * 8;
							bType = HitManager.BLOOD_SMALL;
							QuakeManager.SetQuake ( 0.1f );
							// Both sides pause 0.2 after a zap.
							targ.slow = owner.slow = 0.2f;							
						} else if ( p.type == ParticleCatalog.GIT_ACID_ZAP ) {
							// Same pattern as the zap branch, with buff 3, damage type 4 and a
							// regular execution attempt.
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");					
							for ( int b = 0; b < 3; b ++ )
							{
								targ.buffs.SetBuff ( 3, 0.25f );
							}						
							targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 4, p.loc.Z );

							if ( TryExe ( owner, targ, false ) == false ) {
								KnockIntoAir ( targ, p, tX * 8, Rand.GetRandomFloat ( 500, 1000 ) );			
							}						
							targ.traj.X = tX * 8;
							bType = HitManager.BLOOD_SMALL;
							QuakeManager.SetQuake ( 0.1f );							
							targ.slow = owner.slow = 0.2f;														
						} else if ( p.type == ParticleCatalog.SAFETY_PIN_SHIELD ) {
							// Same pattern again with buff 4 and damage type 5.
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");					
							for ( int b = 0; b < 3; b ++ )
							{
								targ.buffs.SetBuff ( 4, 0.25f );
							}							
							targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 5, p.loc.Z );
							if ( TryExe ( owner, targ, false ) == false ) {
								KnockIntoAir ( targ, p, tX * 8, Rand.GetRandomFloat ( 500, 1000 ) );			
							}						
							targ.traj.X = tX * 8;
							bType = HitManager.BLOOD_SMALL;
							QuakeManager.SetQuake ( 0.1f );							
							targ.slow = owner.slow = 0.2f;							
						} else if ( p.type == ParticleCatalog.GITFLAME || p.type == ParticleCatalog.BAALFIRE || p.type == ParticleCatalog.FLAMETHROWER ) {
							// Flame particles: buff 0 scaled by the owner's awesome attack,
							// launched before damage is dealt.
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");					
							for ( int b = 0; b < 3; b ++ )
							{
								targ.buffs.SetBuff ( 0, 0.25f * owner.stats.GetAwesomeAttack() );
							}							
							KnockIntoAir ( targ, p, tX * 8, Rand.GetRandomFloat ( 500, 1000 ) );
							bType = HitManager.BLOOD_SMALL;
							// The type ternary picks 2 only for GITZAP, so these flame particles
							// deal damage type 1.
							targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), p.type != ParticleCatalog.GITZAP ? 1 : 2, p.loc.Z );
							QuakeManager.SetQuake ( 0.1f );
							targ.slow = Character.HIT_SLOW;						
						} else if ( p.type == ParticleCatalog.SPINE_SPIKE || p.type == ParticleCatalog.FLESH_SPIKE ) {
							// Spikes credit the owner with damage, then execute or launch with Z
							// 1900; an execution gives big blood.
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );										
							targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), owner, p.loc.Z );							
							if ( targ.GetBigTough () == false ) {
								if ( TryExe ( owner, targ, false ) == false ) {
									KnockIntoAir ( targ, p, tX, 1900 );							
									bType = HitManager.BLOOD_MED;								
								} else {
									bType = HitManager.BLOOD_BIG;
								}
							}
							owner.slow  = 0.2f;
							targ.slow = 0.2f;							
							QuakeManager.SetQuake ( 0.2f );							
						} else if ( p.type == ParticleCatalog.GITICE ) {
							// Ice: buff 9 three times, launch, damage type 10.
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");					
							for ( int b = 0; b < 3; b ++ )
							{
								targ.buffs.SetBuff ( 9, 0.25f );
							}							
							KnockIntoAir ( targ, p, tX* 8, Rand.GetRandomFloat ( 500, 1000 ) );
							bType = HitManager.BLOOD_SMALL;
							targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 10, p.loc.Z );
							QuakeManager.SetQuake ( 0.1f );
							targ.slow = Character.HIT_SLOW;						
						} else if ( p.type == ParticleCatalog.VOX || p.type == ParticleCatalog.POISON_VOX || p.type == ParticleCatalog.FIRE_VOX || p.type == ParticleCatalog.LEECH_VOX || p.type == ParticleCatalog.ICE_VOX || p.type == ParticleCatalog.CYCLONE || p.type == ParticleCatalog.POISON_CYCLONE ) {
							// Vox and cyclone particles pick damage type by element: 3 poison
							// variants, 1 fire, 10 ice, otherwise 0.
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");	
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );							
							if ( p.type == ParticleCatalog.POISON_VOX || p.type == ParticleCatalog.POISON_CYCLONE ) {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 3, p.loc.Z );							
							} else if ( p.type == ParticleCatalog.FIRE_VOX ) {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 1, p.loc.Z );							
							} else if ( p.type == ParticleCatalog.ICE_VOX ) {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 10, p.loc.Z );							
							} else {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 0, p.loc.Z );							
							}							
																			
							// Tries in order: blow apart, execute, then launch; only the first
							// success takes effect.
							if ( TrySplode ( p, targ ) == false ) {	
								if ( TryExe ( owner, targ, false ) == false )				
								{
									KnockIntoAir ( targ, p, tX * 6, 600 );	
								}
							}
							bType = HitManager.BLOOD_SMALL;
							targ.slow = 0.2f;							
						} else if ( p.type == ParticleCatalog.SAW || p.type == ParticleCatalog.ACID_SAW ) { 
							// Saws barely push sideways (tX * 0.5) but lift 1000 to 1500, with
							// medium blood and damage type 5, or 4 for the acid saw.
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");		
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );										
							KnockIntoAir ( targ, p, tX * 0.5f, Rand.GetRandomFloat( 1000, 1500 ) );
							bType = HitManager.BLOOD_MED;							
							if  ( p.type == ParticleCatalog.SAW ) {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 5, p.loc.Z );							
							} else {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 4, p.loc.Z );							
							}
							QuakeManager.SetQuake ( 0.1f );
							targ.slow = Character.HIT_SLOW;											
						} else if ( p.type == ParticleCatalog.FIRESKULL ) {
							// Skull particles: three calls to buff 0 (10 for the soul-type
							// skulls), launch, and damage credited to the owner.
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");	
							for ( int b = 0; b < 3; b ++ )
							{
								targ.buffs.SetBuff ( 0, 0.25f );
							}						
							KnockIntoAir ( targ, p, tX * 8, Rand.GetRandomFloat ( 500, 1000 ) );
							bType = HitManager.BLOOD_SMALL;
							targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), owner, p.loc.Z );
							QuakeManager.SetQuake ( 0.1f );
							targ.slow = Character.HIT_SLOW;									
						} else if ( p.type == ParticleCatalog.SOUL_SKULL || p.type == ParticleCatalog.ONE_SKULL || p.type == ParticleCatalog.MORTIKILL ) {
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");	
							for ( int b = 0; b < 3; b ++ )
							{
								targ.buffs.SetBuff ( 10, 0.25f );
							}						
							KnockIntoAir ( targ, p, tX * 8, Rand.GetRandomFloat ( 500, 1000 ) );
							bType = HitManager.BLOOD_SMALL;
							targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), owner, p.loc.Z );
							QuakeManager.SetQuake ( 0.1f );
							targ.slow = Character.HIT_SLOW;											
						} else if ( p.type == ParticleCatalog.GARBAGE || p.type == ParticleCatalog.BLADE_GARBAGE || p.type == ParticleCatalog.POISON_BLADE ) {
							// Garbage and blades try an execution before launching; damage type 5
							// for bladed, 3 for poison, else 0.
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );										
							if ( TryExe ( owner, targ, false ) == false ) {
								KnockIntoAir ( targ, p, tX * 6, 600 );							
							}
							bType = HitManager.BLOOD_SMALL;
							targ.slow = 0.2f;							
							
							if  ( p.type == ParticleCatalog.BLADE_GARBAGE ) {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 5, p.loc.Z );							
							} else if ( p.type == ParticleCatalog.POISON_BLADE ) {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 3, p.loc.Z );							
							} else {
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), 0, p.loc.Z );							
							}								
							QuakeManager.SetQuake ( 0.1f );							
						} else if ( p.type == ParticleCatalog.WEAPON ) {
							// Thrown weapon particle: p.flags is the weapon's catalog index. A
							// negative index is reset to 0 and the catalog section is skipped.
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");
							sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );	
							if ( p.flags < 0 ) {
								p.flags = 0;							
							} else {
								// Bomb weapons with catalog flags 3, 4 or 7 explode through
								// MakeExplodeHurt and end the whole check by returning true.
								switch ( Game1.weapons.catalog [ p.flags ].flags ) {
								case 3:
								case 4:
								case 7:	// yogurt
									MakeExplodeHurt ( owner, p );
									return true;	// bomb weapons
								}
								int attackMsg;									
								// Damage type comes from the weapon; players with the acid-weapons
								// relic deal type 4 instead, except with weapon 40.
								attackMsg = Game1.weapons.catalog [ p.flags ].GetAttackMsg ();
								if ( p.owner > -1 && p.owner < Character.PLAYER_MAX && 
									p.flags != 40 && Game1.character [ p.owner ].stats.relics.GetAcidWeapons () ) {
									attackMsg = 4;
								}
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit ), attackMsg, p.loc.Z );
								QuakeManager.SetQuake ( 0.1f );

								// The thrown weapon records the target's creature value as its
								// blood and loses 1 health per hit.
								p.blood = targ.creature;
								p.hp --;
								// At 0 health it breaks: each positive breakBit entry spawns a
								// smash bit with that value minus 1 plus a smoke puff, and frame
								// -1 marks the particle for removal.
								if ( p.hp <= 0 ) {
									Weapon w = Game1.weapons.catalog [ p.flags];
									
									for ( int n = 0; n < w.breakBit.Length; n ++ ) {
										if ( w.breakBit [ n ] > 0 ) {
											Game1.pMan.AddParticle ( ParticleCatalog.SMASH_BIT, p.loc, Rand.GetRandomVec3 ( -500, 500, -300, 300, -100, 1100 ), 0, Rand.GetRandomFloat ( 0, 6.28f ), w.breakBit [ n ] - 1, p.owner );
											Game1.pMan.AddParticle ( ParticleCatalog.SMOKE_SMASH, p.loc, Rand.GetRandomVec3 ( -300, 300, -300, 300, -300, 300 ), Rand.GetRandomFloat ( 1, 2 ), 0, 0, p.owner );
										}
									}
													
									p.frame = -1;														
								}										
								switch ( Game1.weapons.catalog [ p.flags ].flags ) {
								case 3:
								case 4:
								case 7:	// yogurt
									MakeExplodeHurt ( owner, p );
									break;
								// Catalog flag 8 stomps a stompable target when the particle is
								// below the target's Z + 250: instant kill with hp -1, frame 1 of
								// stomped and ethereal.
								case 8:
									if ( p.loc.Z < targ.loc.Z + 250 ) {
										if ( targ.cAnim.canStomp == true ) {
											targ.traj = new Vector3 ();
											targ.state = 0;	
											switch ( p.flags  ) {
											default:
												targ.cAnim.SetAnimation ( "stomped", true );
												break;
											}
											
											targ.cAnim.frame = 1;
											targ.downFrame = 0;
											targ.hp = -1;
											sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "brainsplode" );
											QuakeManager.SetQuake ( 0.5f);															
											targ.ethereal = true;	
									}
								}
								// Also for flag 8, a tough target loses its tough mode.
								if ( targ.GetBigTough () == true ) {
									targ.bigMode = 0;
								}									
							break;
								}
							}
							// If not made ethereal above, a non-tough target is blown apart,
							// executed or launched, with big blood for the first two.
							if ( targ.ethereal == false ) {
								if ( targ.GetBigTough () == false ) {
									if ( TrySplode ( p, targ ) == false ) {
										if ( TryExe ( owner, targ, false ) == false ) {
											KnockIntoAir ( targ, p, tX * 6, 600 );	
											bType = HitManager.BLOOD_MED;
										} else {
											bType = HitManager.BLOOD_BIG;
										}								
									} else {
										bType = HitManager.BLOOD_BIG;										
									}
								}
								
								targ.slow = 0.2f;						
							}
						} else {
							// Every other particle type starts from a 0.15 pause on both sides
							// before its own case sets effects.
							if ( owner != null ) {
								owner.slow = 0.15f;
							}
							targ.slow = 0.15f;
							switch ( p.type ) {
							case ParticleCatalog.SEWAGE: // asterisk (melt face gun)
								sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");												
								if ( targ.ID < Character.PLAYER_MAX ) {
									// Only player targets are shoved by these two particles, -1500
									// for sewage and +1500 for steam, lifted by 300.
									KnockIntoAir ( targ, p, -1500, 300  );
								}
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), 4, p.loc.Z );
							break;
							case ParticleCatalog.STEAM: // bauble ( void gun )
								sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");												
								sfx.Sound.PlaySpre ( 12 );
								if ( targ.ID < Character.PLAYER_MAX ) {
									KnockIntoAir ( targ, p, 1500, 300  );
								}
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), 0, p.loc.Z );
							break;
							case ParticleCatalog.ACID_SPIT: // minispine lazer
								sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");											
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), 4, p.loc.Z );
								break;
							case ParticleCatalog.ICE_SPIT:
								sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");											
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), 10, p.loc.Z );							
								break;
							case ParticleCatalog.BIRD_SPIT: // spmt trumpet attack
								sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), 4, p.loc.Z );												
								break;
							case ParticleCatalog.WEB: // larva bite
                                sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "crush");
								sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );									
								targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), 0, p.loc.Z );
								targ.buffs.SetWeb ();
							break;
							default:
								// Melee HIT particles are dispatched on p.flags; the trailing
								// comments label the moves.
								switch ( p.flags ) {
								case 39: // dart
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );						
									owner.slow = 0.2f;
									targ.slow = 0.2f;									
									bType = HitManager.BLOOD_MED;
									targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), owner, p.loc.Z );
									break;
								case 1:	//pistol
								case 22: //m shock						
								case 24: //shot
								case 46: //shock thrown
								case 47: //shock thrown grab
								case 81: //nail gun
								case 82: //flip pistol
								case 105: // finish him
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");					
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );	
									// Flag 82 hits backwards: the target takes the owner's facing
									// and the knockback direction is flipped.
									if ( p.flags == 82 ) {
										targ.face = owner.face;
										tX *= -1;
									}

									bool dontKnock = false;
									// Flag 24 deals type 2; flag 46 also deals type 2 plus debuff
									// 2 when the owner was thrown by someone (shockThrownBy > -1);
									// the others credit the owner.
									if ( p.flags == 24  ) {
										targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), 2, p.loc.Z );										
									} else if ( p.flags == 46 && owner.charUpdate.shockThrownBy > -1 ) {
										targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), 2, p.loc.Z );
										targ.Debuff ( 2, 5, owner.ID, 1 );
									} else {
										targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), owner, p.loc.Z );
									}
								
									// A monster hit by a player is marked thrown by that player.
									if ( targ.ID >= Character.PLAYER_MAX && owner.ID < Character.PLAYER_MAX ) {
										targ.charUpdate.thrown = true;
										targ.charUpdate.thrownBy = owner.ID;
									}

									// Flags 46, 22 and 105 break a target out of tough mode.
									if ( ( p.flags == 46 || p.flags == 22 || p.flags == 105 ) && 
											targ.bigMode == Character.BIG_TOUGH ) {
										targ.bigMode = 0;
									}

	
									// Executions from this group happen only when the particle is
									// above Z 200.
									if ( p.loc.Z > 200 && TryExe ( owner, targ, false ) == true ) {																				
										dontKnock = true;	
									}
									// On the highway a target without the car flag can be blown
									// apart instead of knocked.
									if ( dontKnock == false && Game1.map.specialModeMgr.IsHighway () ) {
										if ( targ.cAnim.canCar == false ) {
											dontKnock = TrySplode ( p, targ );
										}
									}						
									// Knockback applies to non-tough targets, and flag 46 knocks
									// even tough ones; big blood shows an execution or explosion
									// already happened.
									if ( dontKnock == false ) {
										if ( targ.GetBigTough () == false || 
											         p.flags == 46 ) {
											KnockIntoAir ( targ, p, tX * 12, 500 );	
											bType = HitManager.BLOOD_MED;
										}
									} else {
										bType = HitManager.BLOOD_BIG;
									}

									owner.slow = targ.slow = 0.2f;
									// Weapon wear for owner.weapon above 0 (index 0 is not worn).
									// Each hit costs 1, plus 2 more unless a player's sturdiness
									// relic roll succeeds. Example: health 5 drops to 2, or to 4
									// when saved.
									if ( owner.weapon > 0 ) {
										bool dmg2 = true;
										if ( owner.ID < Character.PLAYER_MAX && Rand.CoinToss ( owner.stats.relics.GetWeaponSturdiness () ) == true ) {
											dmg2 = false;
										}
										// In akimbo mode the second weapon takes the wear and
										// records the blood instead of the first.
										if ( owner.GetCanAkimbo () == true && owner.weapMode == Weaponmode.AKIMBO && owner.weapon2 > -1 ) {
											owner.weaphealth2 --;
											if ( dmg2 == true ) {
												owner.weaphealth2 -= 2;
											}
											owner.weapBlood2 = targ.creature;
											
											// On the host, a remote player's weapon never drops
											// below 1 here, so it does not snap in this code path.
											if ( NetSession.IsHost () && owner.charUpdate.IsRemoteCharacter ()) {
												if ( owner.weaphealth2 < 1 ) {
													owner.weaphealth2 = 1;
												}									
											}
											if ( owner.weaphealth2 <= 0 ) {
												// snap weapon

												if ( owner.weapon2 < 2048 ) {
													// Indices 2048 and above are not catalog weapons
													// (TryDropTargWeapon reads them as body parts and
													// props), so only catalog weapons spawn break bits;
													// either way the slot is emptied.
													Weapon w = Game1.weapons.catalog [ owner.weapon2 ];
													for ( int n = 0; n < w.breakBit.Length; n ++ ) {
														if ( w.breakBit [ n ] > 0 ) {					
															Game1.pMan.AddParticle ( ParticleCatalog.SMASH_BIT, ( p.loc + owner.loc ) / 2, Rand.GetRandomVec3 ( -200, 200, -200, 200, 100, 1100 ), 0, Rand.GetRandomFloat ( 0, 6.28f ), w.breakBit [ n ] - 1, p.owner );
														}
													}												
													owner.weapon2 = -1;										
												} else {
													owner.weapon2 = -1;												
												}										
											} 					
										} else {
											owner.weaphealth --;		
											if ( dmg2 == true ) {
												owner.weaphealth -= 2;
											}										
											owner.weapBlood = targ.creature;
											
											if ( NetSession.IsHost () && owner.charUpdate.IsRemoteCharacter ()) {
												if ( owner.weaphealth < 1 ) {
													owner.weaphealth = 1;
												}									
											}
											if ( owner.weaphealth <= 0 ) {
												// snap weapon

												if ( owner.weapon < 2048 ) {
													Weapon w = Game1.weapons.catalog [ owner.weapon ];
													for ( int n = 0; n < w.breakBit.Length; n ++ ) {
														if ( w.breakBit [ n ] > 0 ) {					
															Game1.pMan.AddParticle ( ParticleCatalog.SMASH_BIT, ( p.loc + owner.loc ) / 2, Rand.GetRandomVec3 ( -200, 200, -200, 200, 100, 1100 ), 0, Rand.GetRandomFloat ( 0, 6.28f ), w.breakBit [ n ] - 1, p.owner );
														}
													}												
													// When the main weapon breaks, an akimbo-capable
													// owner moves the second weapon and its health into
													// the main slot.
													owner.weapon = -1;			
													if ( owner.GetCanAkimbo () == true && owner.weapon2 > -1 ) {
														owner.weapon = owner.weapon2;
														owner.weaphealth = owner.weaphealth2;
														owner.weapon2 = -1;
													}
												} else {
													owner.weapon = -1;					
													if ( owner.GetCanAkimbo () == true && owner.weapon2 > -1 ) {
														owner.weapon = owner.weapon2;
														owner.weaphealth = owner.weaphealth2;
														owner.weapon2 = -1;
													}													
												}										
											} 						
										}
									}
									// Strongest shake in this group, applied even when the hit
									// changed nothing else.
									QuakeManager.SetQuake ( 0.3f);
									break;						
								case 3: // shotgun
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );					
									targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), owner, p.loc.Z );	

									if ( targ.GetBigTough () == false ) {																					
										// Shotgun executions pass uppercut true, so TryExe briefly
										// applies UPPER_HACK; failing that the target is launched
										// with Z 1900.
										if ( TryExe ( owner, targ, true ) == false ) {
											KnockIntoAir ( targ, p, tX, 1900 );	
											bType = HitManager.BLOOD_MED;
										} else {
											bType = HitManager.BLOOD_BIG;
										}																			
									}
									owner.slow = targ.slow = 0.2f;															
									QuakeManager.SetQuake ( 0.2f );
									break;
								case 108: // big shotgun
								case 109:
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );					
									targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), owner, p.loc.Z );															
									// Big shotgun removes any big mode from ordinary enemies
									// before the tough check below.
									if ( targ.elite == false && targ.boss == false && targ.miniboss == false )
									{
										targ.bigMode = 0;
									}
									if ( targ.GetBigTough () == false ) {																					
										if ( TryExe ( owner, targ, true ) == false ) {
											// Overdrive raises the launch from 800 to 2500; an
											// airborne monster is recorded as the owner's
											// charge-upper victim.
											KnockIntoAir ( targ, p, tX * 3, owner.charUpdate.overDrive < 1 ? 800 : 2500 );	
											if ( targ.state == Character.STATE_AIR && targ.ID >= Character.PLAYER_MAX ) {
												owner.charUpdate.chargeUpperVictim = targ.ID;
											}
											bType = HitManager.BLOOD_MED;
										} else {
											bType = HitManager.BLOOD_BIG;
										}
									}
									owner.slow = targ.slow = 0.2f;							
									QuakeManager.SetQuake ( 0.2f );
									break;
								case 83:
								case 88:
								case 2: // slam, min3 thing
									// Flag 83 also calls SetBuff(10, 5) three times.
									if ( p.flags == 83 ) {
										for ( int b = 0; b < 3; b ++ )
										{
											targ.buffs.SetBuff ( 10, 5 );
										}										
									}
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");				
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "crunch" );					
									targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), owner, p.loc.Z );									
									// Negative Z makes KnockIntoAir use the falling animation and
									// drives the target down; a grounded owner also pins it one
									// unit above the ground.
									KnockIntoAir ( targ, p, tX / 4, -2500 );
									if ( owner.state == Character.STATE_GROUND ) {
										targ.loc.Z = Game1.Map().GetGround ( targ.loc ) - 1;
									}	
									
									owner.slow = 0.2f;
									targ.slow = 0.2f;	
									bType = HitManager.BLOOD_MED;
									QuakeManager.SetQuake ( 0.5f );
									break;
								case 18: // appearlimp heart
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");					
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );					
									targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), owner, p.loc.Z );
									// A tough boss is not launched; instead a HIT particle with
									// flags 18 owned by the boss is spawned at the owner's
									// location.
									if ( targ.GetBigTough () == true && targ.boss == true ) {
										Game1.pMan.AddParticle ( ParticleCatalog.HIT, owner.loc + new Vector3 ( 0, 0, 30 ), 
											new Vector3 ( -1, 0, 0), 0, 0, 18, targ.ID );							
									} else {
										KnockIntoAir ( targ, p, tX * 16, 600 );	
									}
									// Random arc: 30% double height and half distance, otherwise
									// 30% of the rest (21% overall) four times height and a
									// quarter distance.
									if ( Rand.CoinToss ( 0.3f ) == true ) {
										targ.traj.Z *= 2;
										targ.traj.X /= 2;
									} else if ( Rand.CoinToss ( 0.3f ) == true ) {
										targ.traj.Z *= 4;
										targ.traj.X /= 4;
									}
									// On the highway, a target without the car flag has a 25%
									// chance to be set to state 0 and blown apart.
									if ( Game1.map.specialModeMgr.IsHighway () == true && targ.cAnim.canCar == false && Rand.CoinToss ( 0.25f ) == true ) {
										targ.state = 0;
										TrySplode( p, targ );
									}
									// Random sideways drift of up to 200 either way, and a short
									// 0.05 pause.
									targ.traj.Y = Rand.GetRandomFloat ( -200, 200 );
									bType = HitManager.BLOOD_MED;
									owner.slow = 0.05f;
									targ.slow = 0.05f;
									break;
								case 6:	//appearlimpporter
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");									
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "chunk" );						
									targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), owner, p.loc.Z );

									// A soaring owner in broom or shark modes bounces off into
									// soarhit at 500 by 500 in its facing direction.
									if ( (Game1.map.specialModeMgr.IsBrooms () || Game1.map.specialModeMgr.IsSharkShooter () ) && owner.cAnim.animName == "soar" ) {
										owner.cAnim.SetAnimation ( "soarhit" );
										owner.traj.X = 500 * ( owner.face == 1 ? -1 : 1 );
										owner.traj.Z = 500;
									}
									// Tries in order: bludgeon, execution, arm chop, plain launch;
									// the first that succeeds gets big blood, and a plain launch
									// gets 1, the BLOOD_MED value.
									if ( targ.GetBigTough () == false ) {																					
										if ( TryBludge ( owner, targ ) == false ) {
											if ( TryExe ( owner, targ, false ) == false ) {
												if ( TryArmChop ( owner, targ ) == false ) {
													KnockIntoAir ( targ, p, tX * 6, 600 );	
													bType = 1;
												} else {
													bType = HitManager.BLOOD_BIG;												
												}
											} else {
												bType = HitManager.BLOOD_BIG;
											}													
										} else {
											bType = HitManager.BLOOD_BIG;										
										}
									}
									owner.slow = targ.slow = 0.2f;															
									// A monster struck by a player is marked thrown by that
									// player.
									if ( targ.ID >= Character.PLAYER_MAX && owner.ID < Character.PLAYER_MAX ) {
										targ.charUpdate.thrown = true;
										targ.charUpdate.thrownBy = owner.ID;
									}									
									
									// Same wear rules as the first group, with the weapon
									// recording the target's blood.
									if ( owner.weapon > 0 ) {
										bool dmg2 = true;
										if ( owner.ID < Character.PLAYER_MAX && Rand.CoinToss ( owner.stats.relics.GetWeaponSturdiness () ) == true ) {
											dmg2 = false;
										}
										if ( owner.GetCanAkimbo () == true && owner.weapMode == Weaponmode.AKIMBO && owner.weapon2 > -1 ) {

											owner.weaphealth2 --;
											if ( dmg2 == true ) {
												owner.weaphealth2 -= 2;
											}

											owner.weapBlood2 = targ.creature;
											// Catalog weapons of type 7 hit harder: X speed times
											// 4, and a stompable target under half health is
											// instantly executed by stomp with the owner recorded
											// as executor.
											if ( owner.weapon2 < 2048 && Game1.weapons.catalog [ owner.weapon2 ].type == 7 ) {
												targ.traj.X *= 4;
												if ( targ.hp < targ.GetMaxHP () / 2 && targ.cAnim.canStomp == true ) {			
													// Not while the target is already playing its
													// execution animation.
													if ( targ.cAnim.animName != "exe" ) {
														targ.executed = owner.ID;
														owner.executing = targ.ID;
														owner.executingLoc = owner.loc;
														targ.traj = new Vector3 ();
														targ.state = 0;											
														targ.cAnim.SetAnimation ( "stomped", true );
														targ.cAnim.frame = 1;
														targ.downFrame = 0;
														targ.hp = -1;
														sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "brainsplode" );
														QuakeManager.SetQuake ( 0.5f);	
														targ.ethereal = true;														
													}
												}												
											}
											if ( owner.weaphealth2 <= 0 ) {
												// snap weapon
												if ( owner.weapon2 < 2048 ) {
													Weapon w = Game1.weapons.catalog [ owner.weapon2 ];
													for ( int n = 0; n < w.breakBit.Length; n ++ ) {
														if ( w.breakBit [ n ] > 0 ) {					
															Game1.pMan.AddParticle ( ParticleCatalog.SMASH_BIT, ( p.loc + owner.loc ) / 2, Rand.GetRandomVec3 ( -200, 200, -200, 200, 100, 1100 ), 0, Rand.GetRandomFloat ( 0, 6.28f ), w.breakBit [ n ] - 1, p.owner );
														}
													}												
												}
												owner.weapon2 = -1;										
											} 					
										} else {

											owner.weaphealth --;
											if ( dmg2 == true ) {
												owner.weaphealth -= 2;
											}

											owner.weapBlood = targ.creature;
											if ( owner.weapon < 2048 && Game1.weapons.catalog [ owner.weapon ].type == 7 ) {
												targ.traj.X *= 4;
												if ( targ.hp < targ.GetMaxHP () / 2 && targ.cAnim.canStomp == true ) {	
													if ( targ.cAnim.animName != "exe" ) {
														targ.executed = owner.ID;
														owner.executing = targ.ID;
														owner.executingLoc = owner.loc;
														targ.traj = new Vector3 ();
														targ.state = 0;											
														targ.cAnim.SetAnimation ( "stomped", true );
														targ.cAnim.frame = 1;
														targ.downFrame = 0;
														targ.hp = -1;
														sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "brainsplode" );
														QuakeManager.SetQuake ( 0.5f);	
														targ.ethereal = true;
													}
												} 	
												// After a type-7 boost a grounded target's speed is
												// clamped to ±800, e.g. 2400 becomes 800.
												if ( targ.state == Character.STATE_GROUND ) {
													if ( targ.traj.X < -800 ) {
														targ.traj.X = -800;
													}
													if ( targ.traj.X > 800 ) {
														targ.traj.X = 800;
													}													
												}										
											}
											// Main weapon breaks at 0 health; the akimbo backup is
											// promoted as in the first group.
											if ( owner.weaphealth <= 0 ) {
												// snap weapon
												if ( owner.weapon < 2048 ) {
													Weapon w = Game1.weapons.catalog [ owner.weapon ];
													for ( int n = 0; n < w.breakBit.Length; n ++ ) {
														if ( w.breakBit [ n ] > 0 ) {					
															Game1.pMan.AddParticle ( ParticleCatalog.SMASH_BIT, ( p.loc + owner.loc ) / 2, Rand.GetRandomVec3 ( -200, 200, -200, 200, 100, 1100 ), 0, Rand.GetRandomFloat ( 0, 6.28f ), w.breakBit [ n ] - 1, p.owner );
														}
													}												
												} 
												owner.weapon = -1;		
												if ( owner.GetCanAkimbo () == true && owner.weapon2 > -1 ) {
													owner.weapon = owner.weapon2;
													owner.weaphealth = owner.weaphealth2;
													owner.weapon2 = -1;
												}										
											} 
										}	
									}									
									QuakeManager.SetQuake ( 0.1f );
									break;
								case 0: // gutstabber	
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");					
									// With a score multiplier above 0 this hit halves both pauses
									// and deals only 45% damage.
									if ( owner.stats.GetMultiplier () > 0 ) {
										owner.slow /= 2;
										targ.slow /= 2;
										targ.Damage ( HitVal.GetVal ( p, owner, targ, crit) * 0.45f, owner, p.loc.Z );
									} else {
										targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), owner, p.loc.Z );
									}
									// When both are airborne they start an air juggle around their
									// midpoint; the target is nudged 100 and the owner 50 the
									// other way along the owner's facing.
									if ( targ.state == Character.STATE_AIR && owner.state == Character.STATE_AIR) {
										targ.charUpdate.SetAirJuggle ( ( targ.loc + owner.loc ) / 2 );
										owner.charUpdate.SetAirJuggle ( ( targ.loc + owner.loc ) / 2 );
										targ.charUpdate.airJuggleVec.X += 100 * ( owner.face == 1 ? 1 : -1 );
										owner.charUpdate.airJuggleVec.X -= 50 * ( owner.face == 1 ? 1 : -1 );
									}
									break;
								default: 	// everything else
									sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "hit");	
									targ.Damage ( HitVal.GetVal ( p, owner, targ, crit), owner, p.loc.Z );	

									break;
								}							
								break;
							}	
							
							// Player hits record the attacker. With the bruiser stat the target's
							// pause is at least 1.5384616 times the owner's (0.2 becomes about
							// 0.308) and its speed rises 20%.
							if ( p.owner > -1 &&  p.owner < Character.PLAYER_MAX ) {
								targ.lastHitBy = p.owner;	
								if ( owner != null && owner.stats.GetBruiser () > 0 ) {
									float bruiseSpeed = owner.slow * 1.5384616f;
									if ( bruiseSpeed > targ.slow ) {
										targ.slow = bruiseSpeed;
									}
									targ.traj.X *= 1.2f;					
								}
							}
						}
						
						
												
						// Shark-shooter mode removes pauses, adds up to 3000 lift, and half the
						// time zeroes all motion instead.
						if ( Game1.map.specialModeMgr.IsSharkShooter () ) {
							targ.slow = 0;
							owner.slow = 0;
							targ.traj.Z += Rand.GetRandomFloat ( 0, 3000 );
							if ( Rand.CoinToss ( 0.5f ) == true ) {
								targ.traj = new Vector3 ();
							}
						}
						if ( Game1.map.specialModeMgr.IsBrooms () ) {
							// In broom mode pauses go away when brooms are up; otherwise the
							// target is thrown forward at least 1600 to 2600 and up at least 1000.
							if ( Game1.map.specialModeMgr.GetBroomDown () == false ) {
								targ.slow = 0;
							} else {
								if ( targ.traj.X < 1600 ) {
									targ.traj.X = 1600 + Rand.GetRandomFloat ( 0, 1000 );
								}
								if ( targ.traj.Z < 1000 ) {
									targ.traj.Z = 1000;
								}
							}
						}
						// pd is the debuff multiplier for the default weapon path: 1 for player
						// owners, 0.2 for monster owners.
						float pd = 1;
						if ( p.owner >= Character.PLAYER_MAX ) {
							pd = 0.2f;							
						}					
						// Marks a recent hit on the map.
						Game1.map.recentHitFrame = 0.25f;
						// Element follow-ups by particle type, applied after damage; several cases
						// repeat the same Debuff call to stack it.
						switch ( p.type ) {
						case ParticleCatalog.ACID_SPIT: 
							targ.Debuff ( 4, 5, owner.ID, owner.stats.GetAwesomeAttack () ); break;
						case ParticleCatalog.ICE_SPIT:
							targ.Debuff ( 15, 5, owner.ID, owner.stats.GetAwesomeAttack () ); break;
						case ParticleCatalog.BIRD_SPIT: 
							targ.Debuff ( 4, 5, owner.ID, owner.stats.GetAwesomeAttack () ); break;
						case ParticleCatalog.STEAM:
							targ.ethereal = true; break;
						case ParticleCatalog.SEWAGE: 
                            targ.Debuff(4, 50, owner.ID, owner.stats.GetAwesomeAttack()); 
							targ.ethereal = true; break;
						case ParticleCatalog.POISON_VOX:
							for ( int n = 0; n < 5; n ++ )
							{
								targ.Debuff ( 3, 5, owner.ID, owner.stats.GetAwesomeAttack () );
							} 
							break;
						case ParticleCatalog.LEECH_VOX:
							// Leech vox heals its player owner by spawning a deferred particle at
							// the owner holding the owner's awesome-magic value.
							if ( p.owner > -1 && p.owner < Character.PLAYER_MAX ) {
								Game1.pMan.AddParticle ( ParticleCatalog.DEFERRED, owner.loc, new Vector3 (), 
									owner.stats.GetAwesomeMagic (), 0, 0, owner.ID );								
							} break;
						case ParticleCatalog.FIRE_VOX:
							for ( int n = 0; n < 5; n ++ )
							{
								targ.Debuff ( 1, 5, owner.ID, owner.stats.GetAwesomeAttack () );
						} break;
						case ParticleCatalog.ICE_VOX:
							for ( int n = 0; n < 5; n ++ )
							{
								targ.Debuff ( 15, 5, owner.ID, owner.stats.GetAwesomeAttack () );
							} 
							break;
						case ParticleCatalog.ACID_SAW: 
							for ( int n = 0; n < 5; n ++ )
							{
								targ.Debuff ( 4, 5, owner.ID, owner.stats.GetAwesomeAttack () );
							}
							break;
						case ParticleCatalog.WEAPON: 
							// Thrown weapons apply their catalog attack type and special value;
							// the acid-weapons relic adds acid except for weapon 40.
							targ.Debuff ( Game1.weapons.catalog [ p.flags ].GetAttackType (), Game1.weapons.catalog [ p.flags ].attackSpecialVal, owner.ID, owner.stats.GetAwesomeAttack () );		
							if ( p.owner > -1 && p.owner < Character.PLAYER_MAX && 
								p.flags != 40 && Game1.character [ p.owner ].stats.relics.GetAcidWeapons () ) {
								targ.Debuff ( 4, 5, owner.ID, owner.stats.GetAwesomeAttack () );							
							}		break;
						// Cyclones use the owner's magic rather than attack stat.
						case ParticleCatalog.CYCLONE: targ.Debuff ( 13, 5, owner.ID, owner.stats.GetAwesomeMagic () );		break;
						case ParticleCatalog.POISON_CYCLONE: 
							targ.Debuff ( 13, 5, owner.ID, owner.stats.GetAwesomeMagic () );			
							for ( int n = 0; n < 3; n ++ )
							{
								targ.Debuff ( 3, 5, owner.ID, owner.stats.GetAwesomeMagic () );
							}
							break;
						case ParticleCatalog.SAW: 
						case ParticleCatalog.BLADE_GARBAGE: 
						case ParticleCatalog.CROSSBOW:
						case ParticleCatalog.NAIL:
						for ( int n = 0; n < 3; n ++ )
						{
								targ.Debuff ( 12, 5, owner.ID, owner.stats.GetAwesomeAttack () ); 
						}
							break;
						case ParticleCatalog.POISON_BLADE: 
							for ( int n = 0; n < 3; n ++ )
							{
								targ.Debuff ( 3, 5, owner.ID, owner.stats.GetAwesomeAttack () );
							}
							break;
						case ParticleCatalog.GITZAP: for ( int n = 0; n < 3; n ++ )
							{
							targ.Debuff ( 2, 5, owner.ID, owner.stats.GetAwesomeAttack () ); // shock
							}
							break;
						case ParticleCatalog.ACID_RAIN_ZAP:
							for ( int n = 0; n < 3; n ++ )
							{
								targ.Debuff ( 2, 5, owner.ID, owner.stats.GetAwesomeAttack () ); // shock
							} 
							break;
						case ParticleCatalog.GITFLAME:
							for ( int n = 0; n < 3; n ++ )
							{
								targ.Debuff ( 1, 5, owner.ID, owner.stats.GetAwesomeAttack () );
							} 
							break;
						case ParticleCatalog.GITICE: for ( int n = 0; n < 3; n ++ )
							{
								targ.Debuff ( 15, 5, owner.ID, owner.stats.GetAwesomeAttack () );
							}
							break;				
						default:
							// HIT flag 6: an owner attacking in akimbo mode applies the second
							// weapon's catalog debuff, otherwise the main weapon's; with no
							// catalog weapon the stat-based Debuff runs.
							if ( p.type == ParticleCatalog.HIT && p.flags == 6 ) {
								if ( Game1.character [ p.owner ].GetCanAkimbo () == true 
									&& Game1.character [ p.owner ].weapMode == Weaponmode.AKIMBO && Game1.character [ p.owner ].weapon2 > -1 ) {
									if ( owner.weapon2 > -1 && owner.weapon2 < 2048) {
										targ.Debuff ( Game1.weapons.catalog [ owner.weapon2 ].GetAttackType (), Game1.weapons.catalog [ owner.weapon2 ].attackSpecialVal, owner.ID, pd );
									} else if ( owner.weapon2 < 2048) {
										Debuff ( targ, owner, crit );
									}
								} else if ( owner.weapon > -1 && owner.weapon < 2048) {
									targ.Debuff ( Game1.weapons.catalog [ owner.weapon ].GetAttackType (), Game1.weapons.catalog [ owner.weapon ].attackSpecialVal, owner.ID, pd );
								} else if ( owner.weapon < 2048) {
									Debuff ( targ, owner, crit );
								}
							} else if ( p.type == ParticleCatalog.HIT && p.flags == 24 ) {
								// Flag 24 always applies debuff 2 at strength 5.
								targ.Debuff ( 2, 5, owner.ID, pd ); // electro
							} else if ( owner.weapon < 2048) {
								// All other cases: a catalog weapon applies its own debuff scaled
								// by pd, an unarmed owner falls back to the stat-based Debuff.
								if ( owner.weapon > -1 ) {
									targ.Debuff ( Game1.weapons.catalog [ owner.weapon ].GetAttackType (), Game1.weapons.catalog [ owner.weapon ].attackSpecialVal, owner.ID, pd );
								} else { 
									Debuff ( targ, owner, crit );
								}
							}
							break;
						case ParticleCatalog.VOX:
							break;
						case ParticleCatalog.BULLET: case ParticleCatalog.MINIBULLET: case ParticleCatalog.EVILBULLET:
							break;
						case ParticleCatalog.ROCKET:
							break;
						case ParticleCatalog.SHOTTY_BULLET:
							break;
						case ParticleCatalog.WEB:
							break;
						}

						
						// Large monsters react each time a hit crosses a quarter of max health,
						// and only once below max - 10. Example with max 1000: oldHP 800 gives
						// band 3, hp 700 gives band 2, so the hit animation plays.
						if ( targ.godzilla == true && oldHP < targ.GetMaxHP () - 10 ) {
							if ( ( int ) ( oldHP / targ.GetMaxHP () * 4 ) != ( int ) ( targ.hp / targ.GetMaxHP () * 4 )  )
							{
								// A sasquatch crossing half health becomes sasquatchcy, switches
								// texture, and slows time.
								if ( targ.monsterDef == "sasquatch" && targ.hp <= targ.GetMaxHP () / 2 && oldHP > targ.GetMaxHP () / 2 )
								{
									targ.monsterDef = "sasquatchcy";
									targ.draw.xTex = Game1.textures[ Game1.monsterMgr.GetMonsterDef ( targ.monsterDef ).tex [ 0 ] ];
									Game1.slowTime = 0.5f;
								}
								if ( targ.monsterDef == "seamonster" ) {
									targ.cAnim.SetAnimation ( "hit", true );
								} else if ( targ.hp <= targ.GetMaxHP () / 2 ) {
									targ.cAnim.SetAnimation ( "zaphit", true );
								} else {
									targ.cAnim.SetAnimation ( "hit", true );
								}
							} else if ( targ.monsterDef == "sasquatchcy" && targ.hp <= targ.GetMaxHP () / 2 && ( int ) ( oldHP * 30 ) != ( int ) ( targ.hp * 30 )) {
								// Below half health sasquatchcy sparks whenever hp * 30 changes
								// its integer part, i.e. on almost every hit.
								sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "zelem" );								
								Game1.pMan.AddParticle ( ParticleCatalog.ZAP, p.loc, Rand.GetRandomVec3( 650), Rand.GetRandomFloat ( 2, 4 ), 0, 0, 
									targ.ID ); 								
							}
						}

						// Birdemic mode drops monster pauses and hides their health bar.
						if ( Game1.map.specialModeMgr.IsBirdemic () ) {
							if ( targ.ID >= Character.PLAYER_MAX ) {
								targ.slow = 0;
								targ.draw.ClearHPDraw ();
							}
						}

						// Player knockback multiplier is the knockback stat minus 1.5 times the
						// target's defense, floored at 1 and applied only when horizontal speed
						// exceeds 100. Example: 3 minus 0.8 * 1.5 gives 1.8.
						if ( owner.ID < Character.PLAYER_MAX ) {
							float knockBack = owner.stats.GetKnockback() ;
							knockBack -= targ.stats.GetDefense () * 1.5f;
							if ( knockBack < 1 ) {
								knockBack = 1;
							}
							if ( targ.traj.X > 100 || targ.traj.X < -100 ) {
								targ.traj.X *= knockBack;
							}
						}
						// Hitting a target that rides a player adds 1 to 3 to that player's
						// throw-off count; an ordinary target is knocked off and the player freed.
						if ( targ.grabbedBy > -1 && targ.grabbedBy < Character.PLAYER_MAX ) {
							switch ( Game1.character [ targ.grabbedBy ].cAnim.animName ) {
							case "bittenrun":
							case "grabbedstomped":
								Game1.character [ targ.grabbedBy ].charUpdate.throwOffCount += Rand.GetRandomInt ( 1, 3 );
								if ( targ.miniboss == false && targ.boss == false ) {
									Game1.character [ targ.grabbedBy ].cAnim.SetAnimation ( "land" );
									Game1.character [ targ.grabbedBy ].grabbing = -1;	
									targ.grabbedBy = -1;
								}
								break;
							}					
						}

						// Death handling runs whenever hp is negative after the hit; steps guarded
						// by oldHP >= 0 happen only on the killing blow.
						if ( targ.hp < 0 ) {
							// An ordinary target still in timed tough mode, and not ethereal, is
							// launched on death.
							if ( targ.godzilla == false && targ.minion == false && targ.charmed == false && targ.buffs.drunkBuff == false && targ.buffs.giant <= 0 ) {
								if ( targ.bigToughTime > 0 && targ.bigMode == Character.BIG_TOUGH && targ.ethereal == false ) {
									KnockIntoAir ( targ, p, tX* 6, 600 );	
								}
							}
							// A target still in its ground hit animation is launched with medium
							// blood and a short pause.
							if ( targ.cAnim.animName == "hit" ) {
								KnockIntoAir ( targ, p, tX* 6, 600 );	
								bType = HitManager.BLOOD_MED;
								owner.slow = 0.2f;
								targ.slow = 0.2f;
								QuakeManager.SetQuake ( 0.1f );
							}
							// Overkill below minus twice max health blows the body apart, unless
							// it is already in an execution or arm-chop animation.
							if ( targ.hp < ( -targ.GetMaxHP() ) * 2 && targ.cAnim.canFSplode == true ) {
								switch ( targ.cAnim.animName ) {
								case "exe":
								case "armchop":
									break;
								default:
									targ.cAnim.SetAnimation ( "fsploded", true );
									targ.state = Character.STATE_AIR;
									targ.loc.Z += 5;
									targ.traj.Z = Rand.GetRandomFloat ( 600, 1200 );
									if ( targ.traj.X > 0 ) {
										targ.traj.X = 2000;
									} else {
										targ.traj.X = -2000;
									}
									targ.cAnim.frame = 1;
									targ.ethereal = true;											
									targ.buffs.SetKill (10); // fsploded		
									break;
								}							
							}

							// Creature 2 targets get buff 0 three times on any hit while dead.
							if ( targ.creature == 2 ) {
								for ( int n = 0; n < 3; n ++ ) {
									targ.buffs.SetBuff ( 0, 10 );
								}
							}		
							// Highway car explosions and broom kills fire only on the killing
							// blow.
							if ( targ.cAnim.canCar && Game1.map.specialModeMgr.IsHighway () ) {
								if ( oldHP >= 0 ) {
									bType = HitManager.BLOOD_MED;
									CarBomb ( targ, p, owner, tX );	
								}												
							}		
							if ( Game1.map.specialModeMgr.IsBrooms () ) {
								if ( oldHP >= 0 ) {
									BroomKill ( targ );	
								}
								if ( ( Game1.map.specialModeMgr.GetBroomDown () == false || targ.canBroom ) ) {
									targ.face = 1;
								}
							}
							if ( Game1.map.specialModeMgr.IsSharkShooter () ) {
								SharkHit ( targ );	
							}
							// The killing blow sets hp to -100 so it cannot be treated as a fresh
							// kill again, and plays the death voice.
							if ( oldHP >= 0 ) {
								targ.hp = -100;
								if ( targ.godzilla == true  )  {
									targ.cAnim.SetAnimation ( "die", true );
									// Killing one sea monster also kills every other large monster
									// still alive in the non-player slots.
									if ( targ.monsterDef == "seamonster" ) {
										for ( int g = Character.PLAYER_MAX; g < Game1.character.Length; g ++ )
										{
											if ( g != i && Game1.character [ g ].exists == true && Game1.character [ g ].godzilla == true ) {
												if ( Game1.character [ g ].cAnim.animName != "die" ) {
													Game1.character [ g ].cAnim.SetAnimation ( "die" );
													Game1.character [ g ].hp = -1;																	
												}
											}
										}
									}
								}

								targ.charVox.Die ();
							}
							// Surf kills throw one piece of debris.
							if ( Game1.map.specialModeMgr.IsSurf () ) {
								if ( oldHP >= 0 ) {
									Game1.pMan.AddParticle ( ParticleCatalog.SMASH_BIT, targ.loc + new Vector3 ( 0, Game1.map.specialModeMgr.InclineDifY ( targ.loc.X), 50 )  , Rand.GetRandomVec3 ( 0, 2000, 0, 0, 500, 2000 ), 5, 1, 152, -1 );

								}
							}
							// Boats stay at water level, face one way and explode.
							if ( targ.isBoat == true ) {
								targ.loc.Z = 0;
								targ.traj.Z = 0;
								targ.state = 0;
								targ.face = 1;
								targ.cAnim.SetAnimation ( "explode", true );
								targ.ethereal = true;
							}	
						} else {
							// Survivors are kept on the ground in the listed modes, and surf
							// targets play surfhit.
							if ( Game1.map.specialModeMgr.IsBirdemic () ) { 
								targ.state = 0;
							}
							if ( targ.isBoat == true ) {
								targ.loc.Z = 0;
								targ.traj.Z = 0;
								targ.state = 0;
								targ.face = 1;
							}
							if ( Game1.map.specialModeMgr.IsSurf () ) { 
								targ.loc.Z = 0;
								targ.traj.Z = 0;
								targ.state = 0;
								targ.face = 1;							
								targ.cAnim.SetAnimation ( "surfhit", true );
							}
							if ( targ.cAnim.canCar && Game1.map.specialModeMgr.IsHighway () ) {							
								targ.loc.Z = 0;
								targ.traj.Z = 0;
								targ.state = 0;
								targ.face = 1;											
							
							}
							if ( Game1.map.specialModeMgr.IsBrooms () && (
								Game1.map.specialModeMgr.GetBroomDown () == false || targ.canBroom)  ) {
								targ.face = 1;
							}
						}
						// Every normal hit ends with a burst of smoke.
						MakeSmokeSmash( p );
						// Blood shows for non-zero teams, or for all when the blood setting is 0;
						// the spray is capped at the target's height and kept at least 12 above
						// its feet.
						if ( ( int ) targ.team != 0 || Game1.settings.bloodType == 0 ) {
							if ( tZ > targ.height ) {
								tZ = targ.height;
							}
							if ( bloodLoc.Z < targ.loc.Z + 12 ) {
								bloodLoc.Z = targ.loc.Z + 12;
							}
							// Large monsters bleed at the particle's X rather than the clamped
							// point.
							if ( targ.godzilla == true ) {
								bloodLoc.X = p.loc.X;
							}
							MakeBloodSpray ( tX, tZ, targ, p, bType, bloodLoc);
						}					
					}					
				}
				// A self-hit stops after its first trigger so the owner is hit only once.
				if ( checkSmash == true ) {
					break;					
				}				
			}
			
			
			// A failed grab makes a grounded, still-free owner recoil 300 away from its facing
			// with the block animation.
			if ( missedGrab == true && owner != null ) {
				if ( owner.grabbing < 0 ) {
					if ( owner.state == Character.STATE_GROUND ) {
						owner.cAnim.SetAnimation ( "blockabs", true );
						sfx.Sound.PlaySpre ( 22 );
						owner.traj.X = ( owner.face == 1 ? -1 : 1 ) * 300;
					}
				}			
			}
			
			// end physhit
			return ret;
		}

		/// <summary>
		/// Applies the side effects of being hit to players only: breaks their combo and closes any
		/// open inventory, phone, email or level-up screen.
		/// </summary>
		private static void HitPlayer ( Character targ )
		{
			if ( targ.ID >= Character.PLAYER_MAX ) {
				return;			
			}		
			targ.ComboGetHit ();
			Player player = Game1.gamerPlayerMap.GetPlayer ( targ );
			if ( player != null ) {				
				if ( player.inv.active == true ) {
					player.inv.active = false;							
				}
				if ( player.squiddlus.active == true ) {
					player.squiddlus.active = false;
				}
				if ( player.camPhone.active == true ) {
					player.camPhone.active = false;
				}
				if ( player.email.active == true ) {
					player.email.active = false;
				}	
				if ( player.levUp.active == true ) {
					player.levUp.active = false;
				}																
			}		
		}
		
		/// <summary>
		/// Broom-mode kill. Uses the broomdie animation when the character has one, otherwise falls
		/// with jmid, drops weapon particle 24 for broom riders, and half the time blows apart.
		/// </summary>
		private static void BroomKill ( Character targ ) {
			if ( targ.cAnim.CheckAnim ( "broomdie" ) > -1 ) { 
				targ.cAnim.SetAnimation ( "broomdie", true );					
			} else {
	            targ.cAnim.SetAnimation("jmid", true);
				if ( targ.canBroom ) {		
	            	Game1.pMan.AddParticle(ParticleCatalog.WEAPON, targ.loc, Rand.GetRandomVec3 (100), 0, 0, 24, -1);					
				}
				// The explosion faces with the broom direction: 1 in reverse mode, 0 otherwise.
				if ( targ.cAnim.canFSplode == true && Rand.CoinToss ( 0.5f ) ) {
					targ.cAnim.SetAnimation ( "fsploded" );
					if ( Game1.map.specialModeMgr.IsReverseBrooms () == true ) {
						targ.face = 1;
					} else { 
						targ.face = 0;					
					}					
					// Runs the new animation's first key frame (triggers then script) right away
					// and advances the key so playback continues from the next one.
					targ.charTrigs.UpdateTrigs ( targ.loc, 0.8f, targ.face, 
				Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ].frameRef, targ, targ.ID );
					targ.charScript.DoScript ( Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ], targ  );
					targ.cAnim.key ++;
				}			
			}
			// Always sets hp to -100 so later code sees the kill as done.
			targ.hp = -100;								
		}

		/// <summary>
		/// Shark-mode kill: a non-ethereal target that can explode blows apart once and loses
		/// canFSplode; ethereal targets are skipped, everyone else just gets hp -100.
		/// </summary>
		private static void SharkHit ( Character targ ) {
			if ( targ.ethereal == true ) {
				return;			
			}
			if ( targ.cAnim.canFSplode == true ) {
				targ.cAnim.SetAnimation ( "fsploded" );
				if ( Game1.map.specialModeMgr.IsReverseBrooms () == true ) {
					targ.face = 1;
				} else { 
					targ.face = 0;					
				}
				targ.charTrigs.UpdateTrigs ( targ.loc, 0.8f, targ.face, 
				Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ].frameRef, targ, targ.ID );
				targ.charScript.DoScript ( Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ], targ  );
				targ.cAnim.key ++;
				targ.ethereal = true;
				targ.cAnim.canFSplode = false;
			}
			targ.hp = -100;								
		}

		/// <summary>
		/// A ghost-type hit on a player: the victim is hanged, loses a tenth of max health credited
		/// to the ghost, and the ghost's AI is given job 30 for 5 frames. Skipped while the victim
		/// is dying or being revived.
		/// </summary>
		public static void GhostKill ( Character victim, Character ghost )
		{
			if ( victim.dyingFrame > 0 ) {
				return;			
			}
			if ( victim.charDefib != null && victim.charDefib.active == true ) {
				return;			
			}
			// Damage and hanging apply only when not already hanged, so repeated touches only
			// replay the sound and camera effect.
			if ( victim.cAnim.animName != "hanged" ) {
				victim.traj.X = 0;
				victim.traj.Y = 0;
				victim.slow = 0.2f;
				victim.cAnim.SetAnimation ( "hanged", true );
				victim.Damage ( victim.GetMaxHP () / 10, ghost, victim.loc.Z + 100 );			
			}
			sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "ghost" );								
			Game1.camMgr.staresFrame = 0.2f;
			ghost.charAI.job = 30;								
			ghost.charAI.jobFrame = 5;
		}

		/// <summary>
		/// Makes a hit target drop what it holds. Weapon values of 2176 and up are prop indices
		/// (minus 2176), 2048 and up are body parts (minus 2048), lower values are catalog weapons.
		/// The host then flags weapons or body parts for network sync.
		/// </summary>
		public static void TryDropTargWeapon ( Character targ )
		{
			// net marks a body-part drop and netWep a weapon drop; they choose which network
			// resend the host requests at the end.
			bool net = false;
			bool netWep = false;
			if ( targ.weapon > -1 ) { 
				// Nothing is dropped in shark-shooter or highway modes, or by tough targets.
				if ( Game1.map.specialModeMgr.IsSharkShooter () || Game1.map.specialModeMgr.IsHighway () ) {
					return;				
				}
				if ( targ.GetBigTough () == false ){
					// A carried prop is released above the target with a small sideways spread and
					// upward speed 600 to 700.
					if ( targ.weapon >= 2176 ) {
						int sIdx = targ.weapon - 2176;
						
						Game1.sMan.smashable [ sIdx ].carried = -1;
						Game1.sMan.smashable [ sIdx ].thrown = 100;
						Game1.sMan.smashable [ sIdx ].loc = targ.loc + new Vector3 ( 0, 0, 300 );
						Game1.sMan.smashable [ sIdx ].traj = Rand.GetRandomVec3 ( -10, 10, -10, 10, 600, 700 );
						targ.weapon = -1;
					} else if ( targ.weapon >= 2048 ) {
						int bIdx = targ.weapon - 2048;
						Game1.pMan.bodyPartMgr.bodyPart [ bIdx ].carried = false;
						Game1.pMan.bodyPartMgr.bodyPart [ bIdx ].loc = targ.loc + new Vector3 ( 0, 0, 300 );
						Game1.pMan.bodyPartMgr.bodyPart [ bIdx ].traj = Rand.GetRandomVec3 ( -10, 10, -10, 10, 600, 700 );
						Game1.pMan.bodyPartMgr.bodyPart [ bIdx ].grounded = false;
						Game1.pMan.bodyPartMgr.bodyPart [ bIdx ].owner = -1;
						targ.weapon = -1;		
						net = true;											
					} else {
						bool netWep2 = false;
						// Crowd control: a monster counts weapon particles within 1000 X; above 10
						// nearby, it may shatter its weapon instead of dropping it, passing cus /
						// 10 as the chance.
						if ( targ.ID >= Character.PLAYER_MAX ) {
							int cus = 0;
							for ( int i = 0; i < Game1.pMan.particle.Length; i ++ ) {
								if ( Game1.pMan.particle [ i ].exists == false ) {
									continue;								
								}
								if ( Game1.pMan.particle [ i ].type != ParticleCatalog.WEAPON ) {
									continue;								
								}
								Vector3 d = Game1.pMan.particle [ i ].loc - targ.loc;
								if ( d.X < 1000 && d.X > -1000 ) {
									cus ++;
								}
							}
							if ( cus > 10 && Rand.CoinToss ( cus / 10f ) ) {
								netWep2 = true;
								netWep = true;
							}
						}
						if ( netWep2 == true ) {
							Weapon w = Game1.weapons.catalog [ targ.weapon ];
							for ( int i = 0; i < w.breakBit.Length; i ++ ) {
								if ( w.breakBit [ i ] > 0 ) {					
									Game1.pMan.AddParticle ( ParticleCatalog.SMASH_BIT, targ.loc + new Vector3 ( 0, 0, 100 ), Rand.GetRandomVec3 ( -200, 200, -200, 200, 100, 1100 ), 0, Rand.GetRandomFloat ( 0, 6.28f ), w.breakBit [ i ] - 1, targ.ID );
								}
							}				
							targ.weapon = -1;								
							netWep = true;
						} else { 						
							// Dropped weapons keep their health, ammo and blood; AddParticle
							// returns -1 when no particle was created, and the weapon is removed
							// either way.
							int part = Game1.pMan.AddParticle ( ParticleCatalog.WEAPON, targ.loc + new Vector3 ( 0, 0, 300 ), Rand.GetRandomVec3 ( -10, 10, -10, 10, 600, 700 ), 0, 0, targ.weapon, - 1 );
							if ( part > -1 ) {
								Game1.pMan.particle [ part ].hp = targ.weaphealth;
								Game1.pMan.particle [ part ].ammo = targ.weapammo;
								Game1.pMan.particle [ part ].blood = targ.weapBlood;
							}
							targ.weapon = -1;		
							netWep = true;
						}
					}
				}
			}
			// The second weapon of akimbo-capable targets drops too; only shark mode blocks it
			// here.
			if ( targ.GetCanAkimbo () == true && targ.weapon2 > -1 ) {
				if ( Game1.map.specialModeMgr.IsSharkShooter () ) {
					return;				
				}
				if ( targ.GetBigTough () == false ){
					if ( targ.weapon2 >= 2048 ) {
						int bIdx = targ.weapon2 - 2048;
						Game1.pMan.bodyPartMgr.bodyPart [ bIdx ].carried = false;
						Game1.pMan.bodyPartMgr.bodyPart [ bIdx ].loc = targ.loc + new Vector3 ( 0, 0, 300 );
						Game1.pMan.bodyPartMgr.bodyPart [ bIdx ].traj = Rand.GetRandomVec3 ( -10, 10, -10, 10, 600, 700 );
						Game1.pMan.bodyPartMgr.bodyPart [ bIdx ].grounded = false;
						Game1.pMan.bodyPartMgr.bodyPart [ bIdx ].owner = -1;
						targ.weapon2 = -1;		
						net = true;						
					} else {
						int part = Game1.pMan.AddParticle ( ParticleCatalog.WEAPON, targ.loc + new Vector3 ( 0, 0, 300 ), Rand.GetRandomVec3 ( -10, 10, -10, 10, 600, 700 ), 0, 0, targ.weapon2, - 1 );
						if ( part > -1 ) {
							Game1.pMan.particle [ part ].hp = targ.weaphealth2;
							// The second weapon drops with ammo -1.
							Game1.pMan.particle [ part ].ammo = -1;
							Game1.pMan.particle [ part ].blood = targ.weapBlood2;
						}
						targ.weapon2 = -1;		
						netWep = true;						
					}
				}
			}
			if ( NetSession.IsHost () ) {
				if ( netWep == true ) {
					Game1.pMan.needsNetSendWeapons = true;
				}
				if ( net == true ) {
					Game1.pMan.needsNetSendBodyparts = true;	
				}
			}
		}
		
		/// <summary>
		/// Arm chop: a main catalog weapon with attack type 12 against a dead grounded target with
		/// canArmChop succeeds 90% of the time, plays armchop from its first key frame, and counts
		/// toward the limb achievement.
		/// </summary>
		private static bool TryArmChop ( Character owner, Character targ )
		{

			if ( owner.weapon > -1 && owner.weapon < 2048 && Game1.weapons.catalog [ owner.weapon ].GetAttackType () == 
				12 &&
				targ.cAnim.canArmChop && targ.state == 0 && Rand.CoinToss ( 0.9f ) && targ.hp <= 0 ) {
				sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "bass");			
				targ.cAnim.SetAnimation ( "armchop", true );
				targ.charTrigs.UpdateTrigs ( targ.loc, 0.8f, targ.face, 
				Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ].frameRef, targ, targ.ID );
				targ.charScript.DoScript ( Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ], targ  );
				targ.cAnim.key ++;
				LimbAchievementAdd ( owner );
				QuakeManager.SetQuake ( 0.4f);	

				return true;
			}
			return false;
		}	
		
		/// <summary>
		/// Counts an akimbo kill for player 0's character only when both hands hold weapon 10; the
		/// player must be in state 3, and the achievement unlocks on first use.
		/// </summary>
		private static void LimbAchievementAdd ( Character owner ) {
			if ( owner.ID >= Character.PLAYER_MAX ||
				owner.defIdx != 0 ||
				owner.weapon < 0 || owner.weapon2 < 0 || owner.weapon != owner.weapon2 ||
				owner.weapon != 10 ) {
				return;			
			}
			Player player = Game1.gamerPlayerMap.GetPlayer ( owner );
			if ( player != null && player.state == 3 ) {
				AkimboMachetes a =  (AkimboMachetes ) player.achievements.achievement [ 4 ];
				a.killCount ++;
				if ( a.unlocked == false ) {
					a.Unlock ( false);
				}
			}		
		}
	
		/// <summary>
		/// Launches a hit target, with special cases. Boats explode when dead; giants die on the
		/// ground or flinch. Ice-buffed weak targets shatter, and sturdy targets often resist and
		/// stand firm. Otherwise the target goes airborne with the given speeds.
		/// </summary>
		private static void KnockIntoAir ( Character targ, Particle p, float x, float z )
		{	
			// bossy covers bosses, minibosses and elites; below, certain hits remove that
			// resistance.
			bool bossy = false;
			if ( targ.boss == true || targ.miniboss == true || targ.elite == true  ) {
				bossy = true;
			}
			if ( targ.isBoat ) {
				if ( targ.hp <= 0 ) {
					targ.cAnim.SetAnimation ( "explode" );				
				}
			} else if ( targ.giant == true ) {
				if ( targ.hp <= 0 && targ.state == Character.STATE_GROUND ) {
					targ.cAnim.SetAnimation ( "die" );
					targ.charVox.Die ();				
				} else {
					if ( targ.hp > 0 ) {
						targ.charVox.Hit ();
					}
					if ( targ.state == Character.STATE_AIR ) {
						targ.cAnim.SetAnimation ( "jhit", true );
					} else {
						targ.cAnim.SetAnimation ( "hit", true );					
					}
				}
			} else {
				// HIT flags 46 and 24 and weapon 58 ignore boss resistance.
				if ( p.type == ParticleCatalog.HIT && ( p.flags == 46 || p.flags == 24 )) {
					bossy = false;
				}
				if ( p.type == ParticleCatalog.WEAPON && p.flags == 58 ) {
					bossy = false;					
				}
				// A grounded frozen target under a fifth of max health that can explode shatters;
				// the hitter is credited and the first key frame runs at once.
				if ( targ.state == Character.STATE_GROUND && targ.buffs.iceBuff &&
					targ.cAnim.canSplode == true && targ.hp < targ.GetMaxHP () / 5 ) { 
					targ.cAnim.SetAnimation ( "sploded", true );
					targ.lastHitBy = p.owner;
					targ.ethereal = true;
					targ.buffs.SetKill (9 ); // splode								
					targ.charTrigs.UpdateTrigs ( targ.loc, 0.8f, targ.face, 
						Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ].frameRef, targ, targ.ID );
					targ.charScript.DoScript ( Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ], targ  );							
					targ.cAnim.key ++;
					targ.draw.bones = 0;
					sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "glass" );										
				} else if ( bossy == true && targ.hp > targ.GetMaxHP () / 4 && targ.state == Character.STATE_GROUND && Rand.CoinToss ( 0.8f ) ) { 
					// Sturdy targets above a quarter of health on the ground resist 80% of the
					// time: they flinch, are pushed ±800 and enter tough mode for a random 0 to 4.
					if ( targ.hp > 0 ) {
						targ.charVox.Hit ();
					}
						targ.cAnim.SetAnimation ( "hit", true );
					if ( x > 0 ) {
						targ.traj.X = 800;
					}
					if ( x < 0 ) {
						targ.traj.X = -800;
					}					
					targ.bigMode = Character.BIG_TOUGH;
					targ.bigToughTime = Rand.GetRandomFloat ( 0, 4 );
				} else {
					if ( targ.hp > 0 ) {
						targ.charVox.Hit ();
					}
					// Animation follows lift: negative falls, above 700 strong hit, otherwise
					// mid-air.
					if ( z < 0 ) {					
						targ.cAnim.SetAnimation ( "jfall", true );
					} else if ( z > 700 ) {
						targ.cAnim.SetAnimation ( "jhit", true );						
					} else {
						targ.cAnim.SetAnimation ( "jmid", true );							
					}					
					targ.state = Character.STATE_AIR;
					// Sturdy targets never rise faster than 400, e.g. a 600 launch becomes 400.
					if ( bossy == true && z > 400 ) {
						z = 400;
					}
					targ.traj.Z = z;
					targ.traj.X = x;
					// Strong sideways hits (beyond ±800) from an owner with the stasis stat freeze
					// the target in stasis.
					if ( ( x > 800 || x < -800 ) && p.owner > -1 && Game1.character [ p.owner].stats.GetStasis () > 0 ) {
						targ.charUpdate.stasis = 1;
					}												
				}
			}
		}
	
		/// <summary>
		/// Highway car death: explosion sound and shake, a launch, owner pause, then fire, smoke
		/// and fireballs drawn backward by the highway speed so they trail behind.
		/// </summary>
		private static void CarBomb ( Character targ, Particle p, Character owner, float tX )
		{
			sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "explode");
			QuakeManager.SetQuake ( 0.2f  );														
			KnockIntoAir ( targ, p, tX * 6, 600  );		
			
			owner.slow  = 0.2f;
			
			for ( int i = 0; i < 10; i ++ ) {
				Game1.pMan.AddParticle ( ParticleCatalog.FIRE, targ.loc + Rand.GetRandomVec3 ( -180, 180, -10, 10, 10, 150 ), 
										 Rand.GetRandomVec3 ( 1500 ) - new Vector3 ( Game1.map.specialModeMgr.HighwaySpeed () , 0, 0 ), Rand.GetRandomFloat ( 0.3f, 2 ), 0, Rand.GetRandomInt ( 3, 5 ), -1 );
			}
			for ( int i = 0; i < 10; i ++ ) {
				Game1.pMan.AddParticle ( ParticleCatalog.SMOKE_SMASH, targ.loc + Rand.GetRandomVec3 ( -180, 180, -10, 10, 10, 150 ), 
										 Rand.GetRandomVec3 ( 1500 ) - new Vector3 ( Game1.map.specialModeMgr.HighwaySpeed () , 0, 0 ), 
										Rand.GetRandomFloat ( 4, 6 ), 0, Rand.GetRandomInt ( 3, 5 ), -1 );
			}
			for ( int i = 0; i < 4; i ++ ) {
				Game1.pMan.AddParticle ( ParticleCatalog.FIREBALL, targ.loc + Rand.GetRandomVec3 ( -180, 180, -10, 10, 10, 150 ), 
										 Rand.GetRandomVec3 ( -500, 500, -500, 500, 500, 1500 ) - new Vector3 ( Game1.map.specialModeMgr.HighwaySpeed () , 0, 0 ), 
										Rand.GetRandomFloat ( 4, 6 ), 0, Rand.GetRandomInt ( 3, 5 ), -1 );
			}				
		}
	
		/// <summary>
		/// Spawns the blood burst for a hit. bType picks particle counts: 3 gives 1+2+1, 0 gives
		/// 1+2+1, 1 gives 2+3+2, 2 gives 3+4+3 of blood, spray and bits. Each velocity is random
		/// jitter plus the hit direction times a random factor.
		/// </summary>
		private static void MakeBloodSpray ( float tX, float tZ, Character targ, Particle p, int bType, Vector3 impactLoc )
		{
				switch ( bType ) {
				// The smoke type ignores the particle's Y speed, so its spray stays in the X–Z
				// plane.
				case 3: 
					for ( int i = 0; i < 1; i ++ ) {
						Game1.pMan.AddParticle ( ParticleCatalog.BLOOD, impactLoc, 
											 Rand.GetRandomVec3 ( 360 ) +
											 new Vector3 ( tX, 0, tZ  ) *
											 Rand.GetRandomFloat ( 4, 5 ), 1, 0, targ.creature, targ.ID );
					}					
					for ( int i = 0; i < 2; i ++ ) {
						Game1.pMan.AddParticle ( ParticleCatalog.BLOOD_SPRAY, impactLoc, 
											 Rand.GetRandomVec3 ( 400 ) +
											 new Vector3 ( tX, 0, tZ ) *
											 Rand.GetRandomFloat ( 4, 9 ), 1, 0, targ.creature, targ.ID );
					}	
					for ( int i = 0; i < 1; i ++ ) {
						Game1.pMan.AddParticle ( ParticleCatalog.BLOODBIT, impactLoc, 
											 Rand.GetRandomVec3 ( 400 ) +
											 new Vector3 ( tX, 0, tZ ) *
											 Rand.GetRandomFloat ( 4, 9 ), 1, 0, targ.creature, targ.ID );
					}
					break; 				
				case 0:

					for ( int i = 0; i < 1; i ++ ) {
						Game1.pMan.AddParticle ( ParticleCatalog.BLOOD, impactLoc, 
											 Rand.GetRandomVec3 ( 360 ) +
											 new Vector3 ( tX, p.traj.Y, tZ  ) *
											 Rand.GetRandomFloat ( 4, 5 ), 1, 0, targ.creature, targ.ID );
					}					
					for ( int i = 0; i < 2; i ++ ) {
						Game1.pMan.AddParticle ( ParticleCatalog.BLOOD_SPRAY, impactLoc, 
											 Rand.GetRandomVec3 ( 400 ) +
											 new Vector3 ( tX, p.traj.Y, tZ ) *
											 Rand.GetRandomFloat ( 4, 7 ), 1, 0, targ.creature, targ.ID );
					}	
					for ( int i = 0; i < 1; i ++ ) {
						Game1.pMan.AddParticle ( ParticleCatalog.BLOODBIT, impactLoc, 
											 Rand.GetRandomVec3 ( 400 ) +
											 new Vector3 ( tX, 0, tZ ) *
											 Rand.GetRandomFloat ( 4, 5 ), 1, 0, targ.creature, targ.ID );
					}
					break; 				
				case 1:
					for ( int i = 0; i < 2; i ++ ) {
						Game1.pMan.AddParticle ( ParticleCatalog.BLOOD, impactLoc, 
											 Rand.GetRandomVec3 ( 360 ) +
											 new Vector3 ( tX, p.traj.Y, tZ ) *
											 Rand.GetRandomFloat ( 4, 5 ), 1, 0, targ.creature, targ.ID );
					}					
					for ( int i = 0; i < 3; i ++ ) {
						Game1.pMan.AddParticle ( ParticleCatalog.BLOOD_SPRAY, impactLoc, 
											 Rand.GetRandomVec3 ( 400 ) +
											 new Vector3 ( tX, p.traj.Y, tZ ) *
											 Rand.GetRandomFloat ( 4, 8 ), 1, 0, targ.creature, targ.ID );
					}	
					for ( int i = 0; i < 2; i ++ ) {
						Game1.pMan.AddParticle ( ParticleCatalog.BLOODBIT, impactLoc, 
											 Rand.GetRandomVec3 ( 400 ) +
											 new Vector3 ( tX, 0, tZ ) *
											 Rand.GetRandomFloat ( 4, 5 ), 1, 0, targ.creature, targ.ID );
					}
					break; 				
				case 2:
					for ( int i = 0; i < 3; i ++ ) {
						// For big blood the hit direction is subtracted, so blood and spray fly
						// back toward the attacker while the bits still fly forward.
						Game1.pMan.AddParticle ( ParticleCatalog.BLOOD, impactLoc, 
											 Rand.GetRandomVec3 ( 500 ) -
											 new Vector3 ( tX, p.traj.Y, tZ ) *
											 Rand.GetRandomFloat ( 4, 7 ), 1, 0, targ.creature, targ.ID );
					}					
					for ( int i = 0; i < 4; i ++ ) {
						Game1.pMan.AddParticle ( ParticleCatalog.BLOOD_SPRAY, impactLoc, 
											 Rand.GetRandomVec3 ( 600 ) -
											 new Vector3 ( tX, p.traj.Y, tZ ) *
											 Rand.GetRandomFloat ( 4, 10 ), 1, 0, targ.creature, targ.ID );
					}	
					for ( int i = 0; i < 3; i ++ ) {
						Game1.pMan.AddParticle ( ParticleCatalog.BLOODBIT, impactLoc, 
											 Rand.GetRandomVec3 ( 400 ) +
											 new Vector3 ( tX, 0, tZ ) *
											 Rand.GetRandomFloat ( 4, 5 ), 1, 0, targ.creature, targ.ID );
					}
					break; 			
				}	
		}
	
		/// <summary>
		/// Throws seven woosh particles along the particle's direction: unit direction times 100,
		/// scaled by 4 to 5, plus random jitter up to 600.
		/// </summary>
		public static void MakeSmokeSmash ( Particle p )
		{
			Vector3 tNorm = p.traj;
			tNorm.Normalize();
			tNorm *= 100;
			for ( int i = 0; i < 7; i ++ ) {
				Game1.pMan.AddParticle ( ParticleCatalog.WOOSH, p.loc, Rand.GetRandomVec3 ( 600 ) + tNorm * Rand.GetRandomFloat ( 4, 5), 1, 0, 0, 0);							
			}
		}
	
		/// <summary>
		/// Zap execution: a dead grounded target that can be zapped has a 75% chance to play zapped
		/// with its bones drawn.
		/// </summary>
		private static bool TryZapExe ( Character targ )
		{
			if ( targ.hp < 0 && 
				Rand.CoinToss ( 0.75f ) && targ.cAnim.canZapped && targ.state == Character.STATE_GROUND )
			{
				targ.draw.bones = 1;
				targ.cAnim.SetAnimation ( "zapped", true );
				return true;			
			}
			return false;
		}
	

		/// <summary>
		/// Default blast: fire on, acid off.
		/// </summary>
		public static void MakeExplodeHurt ( Character owner, Particle p )
		{
			MakeExplodeHurt ( owner, p, true, false );		
		}

		/// <summary>
		/// Area blast around p.loc. Picks a box (rX by rY), damage (dMult) and element from the
		/// particle, optionally burns nearby props, then damages and launches every non-allied
		/// character in the box. An owner is required by most branches below.
		/// </summary>
		public static void MakeExplodeHurt ( Character owner, Particle p, bool fire, bool acid )
		{
			// Defaults: 300 by 200 box, 10 for buff duration scale, no damage unless an owner
			// exists.
			float rX = 300;
			float rY = 200;
			float mFrame = 10;
			float dMult = 0;

			bool lightning = false;
			bool frost = false;
			bool darkfire = false;
			bool poison = false;
			bool shock = false;

			// splode is the damage type passed only by the frost path; clothing sets it.
			int splode = 0;
			if ( owner != null ) {
				dMult = owner.stats.GetAwesomeAttack () * 10;
			}

			// Each particle type overrides the box, damage and element; only the listed types
			// change the defaults.
			switch ( p.type ) {
			case ParticleCatalog.ICE_SMASH:
				rX = 300;
				rY = 200;
				mFrame = 20;
				dMult = owner.stats.GetAwesomeAttack () * 10;
				lightning = true;
				fire = false;
				break;	
			case ParticleCatalog.ZAP: // poison guy explode
				rX = 300;
				rY = 200;
				mFrame = 20;
				dMult = owner.stats.GetAwesomeAttack () * 10;
				poison = true;
				fire = false;
				break;		
			case ParticleCatalog.METEOR: // appearlimp
				rX = 600;
				rY = 400;
				mFrame = 20;
				dMult = owner.stats.GetAwesomeAttack () * 40;
				break;
			case ParticleCatalog.COMET: // shotgun monster
				rX = 750;
				rY = 500;
				mFrame = 20;
				dMult = owner.stats.GetAwesomeAttack () * 30;
				lightning = true;
				fire = false;
				break;				
			// HIT flag 88 is a small blunt blast: 200 by 150, five times blunt attack.
			case ParticleCatalog.HIT:
				if ( p.flags == 88 ) {
					dMult = owner.stats.GetBluntAttack () * 5;
					rX = 200;
					rY = 150;
				}
				break;
			// Weapon blasts deal awesome attack times the weapon's catalog damage.
			case ParticleCatalog.WEAPON:
				dMult = owner.stats.GetAwesomeAttack () * Game1.weapons.catalog [ p.flags ].damage;
				break;
			// Gas and face blasts scale with attack and draw a ring of 32 particles whose look and
			// element come from the owner's clothing; later matching attributes overwrite earlier
			// ones.
			case ParticleCatalog.GAS:
			case ParticleCatalog.FACE:
				frost = true;
					dMult = owner.stats.GetAwesomeAttack ();
					int t = 11;
					float myX = -2;
					float rN = 1;
					float mL = 1;
				for ( int j = 0; j < owner.stats.clothes.Length; j ++ )
				{
					if ( owner.stats.clothes [ j ] == null ) {
						continue;					
					}
					for ( int k = 0; k < owner.stats.clothes [ j ].attribs.attribSpecial.Length; k ++ ) {
						// Attributes with zero power are ignored.
						if ( owner.stats.clothes [ j ].attribs.attribSpecial [ k ].power <= 0 ) {
							continue;						
						}
						// Gas reads clothing types 1 to 4, 15 and 16; face reads 5 to 8. Unmatched
						// types keep particle type 11 with offset scale -2.
						if ( p.type == ParticleCatalog.GAS ) {
							switch ( owner.stats.clothes [ j ].attribs.attribSpecial [ k ].type ) {
							case 1:
								t = 21;
								myX = 2;
								rN = 0.15f;
								mL = 0.5f;
								splode = 1;
								fire = true;
								break;
							case 2:
								t = 49;
								myX = 2;
								rN = 0.6f;
								mL = 0.4f;
								splode = 2;
								poison = true;
								break;
							case 3:
								t = 32;
								rN = 0.1f;
								mL = 3;
								myX = 2;
								splode = 3;
								shock = true;
								break;
							case 4:
								t = 57;
								myX = 2;	
								rN = 0.01f;
								mL = 0.2f;							
								splode = 4;
								acid = true;
								break;
							case 15:
								t = 87;
								myX = 2;
								rN = 0.15f;
								mL = 1;							
								splode = 10;
								lightning = true;
								break;
							case 16:
								t = 88;
								mL = 0.2f;
								myX = 2;
								splode = 11;
								rN = 1;
								darkfire = true;
								break;

							}
						} else {
							switch ( owner.stats.clothes [ j ].attribs.attribSpecial [ k ].type ) {
							case 5:
								t = 21;
								myX = 2;
								rN = 0.15f;
								mL = 0.5f;
								splode = 1;
								fire = true;
								break;
							case 6:
								t = 49;
								myX = 2;
								rN = 0.6f;
								mL = 0.4f;
								splode = 2;
								poison = true;
								break;
							case 7:
								t = 32;
								rN = 0.1f;
								mL = 3;
								myX = 2;
								splode = 3;
								shock = true;
								break;
							case 8:
								t = 57;
								myX = 2;	
								rN = 0.01f;
								mL = 0.2f;							
								splode = 4;
								acid = true;
								break;

							}
						}
					}
				}											
					// Ring points lie on a 2:1 ellipse: angle i/32 of a full turn, X stretched by
					// 2, e.g. i = 8 gives (0, 1) and i = 0 gives (2, 0).
					for ( int i = 0; i < 32; i ++ ) {
						Vector3 norm = new Vector3 ((float) Math.Cos ( i / 32.0f * ( (float) Math.PI * 2 ) ), (float) Math.Sin ( i / 32.0f * ( (float) Math.PI * 2 ) ), 0 ) 
							*  new Vector3 ( 2, 1, 0 );
						// Each ring particle starts 30 to 60 times myX along its direction and
						// moves at 2000 * rN, rotated toward its direction.
						Game1.pMan.AddParticle ( t, p.loc + norm * Rand.GetRandomFloat ( 30, 60 ) * myX, 
							norm * 2000 * rN, Rand.GetRandomFloat ( 1, 3 ) * mL, 
							Trig.GetAngle ( new Vector2 ( 0, 0 ), new Vector2 ( norm.X, norm.Y - norm.Z ) ), 0, p.owner );
					}

				break;
			}

			// Fire blasts reach props in a slightly larger box (100 wider in X, 80 in Y). Liftable
			// classes 4, 5 and 6 are untouched, 7 and 8 take one hit, and others catch fire or are
			// destroyed.
			if ( fire == true ) {
				for ( int i = 0; i < Game1.sMan.smashable.Length; i ++ ) {
					Smashable s = Game1.sMan.smashable [ i ];
					if ( s.exists == false ) {
						continue;										
					}					
					Vector3 d = p.loc - s.loc;
					if ( d.X > -1 * rX - 100 && d.X < rX + 100 && 
						     d.Y > -1 * rY - 80 && d.Y < rY + 80 &&
						     Game1.sMan.catalog.smash [ s.def].liftable != 4 &&
						     Game1.sMan.catalog.smash [ s.def].liftable != 5 &&
						     Game1.sMan.catalog.smash [ s.def].liftable != 6 ) {
						     if ( Game1.sMan.catalog.smash [ s.def].liftable == 7 ||
						       Game1.sMan.catalog.smash [ s.def].liftable == 8  ) {
						     	s.Hit ( 1, -1 );
						     } else if ( s.TryCatchesFire ( owner.ID ) == false ) {				     						
						     	s.Destroy ( owner.ID, false );
						     }
					}
				}	
				
			}
			// Characters allied to the particle's owner are skipped; the rest are tested against
			// the box with strict bounds.
			for ( int i = 0; i < Game1.character.Length; i ++ ) {
				if ( Game1.character [ i ].exists == false || GetSameTeam ( i, p.owner ) == true ) {
					continue;						
				}

				Vector3 d = p.loc - Game1.character [ i ].loc;
				if ( d.X > -1 * rX && d.X < rX && d.Y > -1 * rY && d.Y < rY ) {
					Character targ = Game1.character [ i ];
					if ( dMult > 0 ) {
						float d1 = dMult;
					// Players take half and subtract defense: dif = defense / damage / 2, and
					// damage drops by about that fraction. Example: 10 damage with defense 4 gives
					// dif 0.2, so about 8.1 remains. The floor is 1.
					if ( targ.ID < Character.PLAYER_MAX ) {
						d1 *= 0.5f;
						float st = targ.stats.GetDefense ();
						if ( targ.buffs.defense == true){
							st *= 1.25f;
						}
						if ( targ.buffs.giant > 0 ) {
							// A giant-buffed player takes a quarter of the halved damage.
							d1 *= 0.25f;						
						}
						if ( targ.buffs.drunkBuff == true ) {
							st *= 1.25f;
						}
						if ( targ.stats.relics != null ) {
							st *= targ.stats.relics.GetDefense ();
						}
						float dif = st / d1;
						dif *= 0.5f;
						d1 -= d1 * dif * Rand.GetRandomFloat( 0.95f, 1f );	

						if ( d1 < 1 ) {
							d1 = 1;						
						}
					} 
					// Damage type priority: acid 4, lightning 10, poison 2, frost uses splode,
					// otherwise 1 for fire or 0.
					if ( acid == true ) {
						targ.Damage ( d1, owner, 4, 100 );
					} else if ( lightning == true ) {
						targ.Damage ( d1, owner, 10, 100 );
					} else if ( poison == true ) {
						targ.Damage ( d1, owner, 2, 100 );
					} else if ( frost == true ) {
						targ.Damage ( d1, owner, splode, 100 );
					} else {
							targ.Damage ( d1,  owner,  fire ? 1 : 0, 100 );
					}
					}
					// Only non-tough targets that are not blown apart or executed are launched
					// away from the blast (d.X) and get element buffs lasting awesome attack times
					// mFrame.
					if ( targ.GetBigTough () == false && TrySplode ( p, targ ) == false && TryExe ( owner, targ, false ) == false ) {
						if ( targ.ethereal == false ) {
							KnockIntoAir ( targ, p, d.X, 600 );											
						}
						if ( acid == true ) {
							targ.buffs.SetBuff ( 3, owner.stats.GetAwesomeAttack () * mFrame );
						}
						if ( fire == true ) {
							targ.buffs.SetBuff ( 0, owner.stats.GetAwesomeAttack () * mFrame );														
						}
						if ( lightning == true ) {
							targ.buffs.SetBuff ( 9, owner.stats.GetAwesomeAttack () * mFrame );														
						}
						if ( poison == true ) {
							targ.buffs.SetBuff ( 1, owner.stats.GetAwesomeAttack () * mFrame );														
						}
						if ( shock == true ) {
							targ.buffs.SetBuff ( 2, owner.stats.GetAwesomeAttack () * mFrame );														
						}
						if ( darkfire == true ) {
							targ.buffs.SetBuff ( 10, owner.stats.GetAwesomeAttack () * mFrame );														
						}
					}
				}
			}
		}

		/// <summary>
		/// Decides whether a hit blows the target apart, then calls Splode. Needs a player or
		/// monster owner, not broom mode, a non-ethereal target and no execution or arm-chop
		/// animation. Rockets and shotgun bullets always qualify, vox below an eighth of health,
		/// meteor and comet below a quarter, weapons with catalog flags 3, 4 or 7.
		/// </summary>
		private static bool TrySplode ( Particle p, Character targ ) {
			bool splode = false;
			int own = p.owner;
			if ( own < 0 ) {
				return false;			
			}
			if ( Game1.map.specialModeMgr.IsBrooms () == true ) {
				return false;
			}

			if ( targ.ethereal ) {
				return false;
			}
			switch ( targ.cAnim.animName ) {
			case "exe":
			case "armchop":
				return false;
			default: 
				switch ( p.type ) {
				case ParticleCatalog.ROCKET:
					splode = true;
					break;
				case ParticleCatalog.SHOTTY_BULLET:
					splode = true;
					break;
				case ParticleCatalog.VOX:
					if ( targ.hp < targ.GetMaxHP () / 8 ) {
						splode = true;			
					}
					break;
				case ParticleCatalog.METEOR:
				case ParticleCatalog.COMET:
					if ( targ.hp < targ.GetMaxHP () / 4 ) {
						splode = true;			
					}
					break;
				case ParticleCatalog.WEAPON:
					int fl = Game1.weapons.catalog [ p.flags ].flags;
					switch ( fl ) {
						case 3:	// shotgun
						case 4: // heavy
						case 7:
							splode = true;
							break;
					}											
					break;
				}	
				// On the highway any non-weapon hit on a monster sets its hp to 0 and qualifies.
				if ( Game1.map.specialModeMgr.IsHighway () == true && targ.ID >= Character.PLAYER_MAX && p.type != ParticleCatalog.WEAPON ) {
					targ.hp = 0;
					splode = true;							
				}	
				// Qualifying is not enough: Splode still checks the target's own conditions.
				if ( splode == true ) {
					return Splode ( targ, own );
				}	
				return false;
			}
		}
	
		/// <summary>
		/// Blows the target apart when it can explode, is in state 0 and under half max health. The
		/// previous hitter is credited before lastHitBy is set to the new owner, and both get the
		/// hit pause.
		/// </summary>
		private static bool Splode ( Character targ, int owner ) {
			float hp = targ.hp;
			if ( targ.cAnim.canSplode && targ.state == 0 && hp < targ.GetMaxHP () / 2 ) {
				// A living target is set to -1 so it counts as dead; an already negative hp is
				// kept.
				if ( targ.hp > -1 ) {
					targ.hp = -1;				
				}
				sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "bass");			
				targ.cAnim.SetAnimation ( "sploded", true );
				targ.buffs.SetKill (10 ); // splode								
				if ( targ.lastHitBy > -1 && targ.lastHitBy < Character.PLAYER_MAX ) {
					Player player = Game1.gamerPlayerMap.GetPlayer ( Game1.character [ targ.lastHitBy ] );
					if ( player != null ) {
						player.score_brains ++;
					}
				}
				targ.lastHitBy = owner;
				targ.ethereal = true;
				targ.charTrigs.UpdateTrigs ( targ.loc, 0.8f, targ.face, 
					Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ].frameRef, targ, targ.ID );
				targ.charScript.DoScript ( Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ], targ  );							
				targ.cAnim.key ++;
				targ.draw.bones = 0;
				QuakeManager.SetQuake ( 0.4f);	
				targ.slow  = Character.HIT_SLOW;
				// owner must be a valid character index; callers pass only non-negative indices.
				Game1.character [ owner ].slow = Character.HIT_SLOW;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Bludgeon kill: a main catalog weapon with catalog flags 6 against a grounded target
		/// under half health that can be bludgeoned.
		/// </summary>
		private static bool TryBludge ( Character owner, Character targ )
		{
			if ( owner == null ) {
				return false;
			}
			int weapon = owner.weapon;
			if ( weapon < 0 || weapon >= 2048 ) {
				return false;			
			}
			int type = Game1.weapons.catalog [ owner.weapon ].flags;
			if ( type == 6 && targ.cAnim.canBludge && targ.state == Character.STATE_GROUND && targ.hp < targ.GetMaxHP () / 2 ) {
				targ.cAnim.SetAnimation ( "bludged", true );
				sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "brainsplode" );								
				if ( targ.lastHitBy > -1 && targ.lastHitBy < Character.PLAYER_MAX ) {
					Player player = Game1.gamerPlayerMap.GetPlayer ( Game1.character [ targ.lastHitBy ] );
					if ( player != null ) {
						player.score_brains ++;
					}
				}
				targ.charTrigs.UpdateTrigs ( targ.loc, 0.8f, targ.face, 
					Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ].frameRef, targ, targ.ID );
				targ.charScript.DoScript ( Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ], targ  );							
				targ.cAnim.key ++;				
				QuakeManager.SetQuake ( 0.4f);	
				targ.draw.bones = 0;
				// The weapon moves from the owner to the target, and an akimbo owner moves its
				// second weapon into the main hand.
				targ.weapon = owner.weapon;
				owner.weapon = -1;
				if ( owner.GetCanAkimbo () == true && owner.weapon2 > -1 ) {
					owner.weapon = owner.weapon2;
					owner.weaphealth = owner.weaphealth2;
					owner.weapon2 = -1;
				}
				targ.slow  = Character.HIT_SLOW;
				owner.slow = Character.HIT_SLOW;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Tries to finish off a target, in order: a 30% execution of a dead grounded target, a 30%
		/// skinning of an acid-buffed dead one, a zap execution when lightning-buffed, or a splode
		/// chance from one player character's unlocks.
		/// </summary>
		private static bool TryExe ( Character owner, Character targ, bool uppercut )
		{
			if ( targ.ethereal == true ) {
				return false;
			}
			if ( targ.cAnim.canExe == true && targ.state == 0 && Rand.CoinToss ( 0.3f ) && targ.hp <= 0 ) {
				sfx.Sound.PlaySnd ( sfx.Sound.Category.FX, "bass");			
				targ.cAnim.SetAnimation ( "exe", true );
				// Credits the last player hitter before the animation runs.
				if ( targ.lastHitBy > -1 && targ.lastHitBy < Character.PLAYER_MAX ) {
					Player player = Game1.gamerPlayerMap.GetPlayer ( Game1.character [ targ.lastHitBy ] );
					if ( player != null ) {
						player.score_brains ++;
					}
				}
				// UPPER_HACK is in place only while triggers run, so triggers see the uppercut
				// speed; it is reset before the script.
				targ.traj.Z = uppercut == true ? UPPER_HACK : 0;
				targ.charTrigs.UpdateTrigs ( targ.loc, 0.8f, targ.face, 
					Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ].frameRef, targ, targ.ID );
				targ.traj.Z = 0;
				targ.charScript.DoScript ( Game1.charDef [ targ.defIdx].GetAnimation(targ.cAnim.anim).keyFrame [ targ.cAnim.key ], targ  );							
				targ.cAnim.key ++;
				QuakeManager.SetQuake ( 0.4f);	

				LimbAchievementAdd ( owner );

				return true;			
			} else if ( targ.buffs.acid == true && targ.hp < 0 && targ.state == 0 && Rand.CoinToss ( 0.3f ) && targ.cAnim.canSkinless == true ) {
				targ.draw.bones = 0;
				targ.cAnim.SetAnimation ( "skinless", true );
				return true;
			} else if ( targ.buffs.lightning == true ) {
				// A lightning-buffed target stops the search here even when the zap fails.
				if ( TryZapExe ( targ ) == true) {
					return true;				
				}			
			} else if ( owner.ID < Character.PLAYER_MAX ) {
				// For defIdx 2 the highest unlock gives 30%, 20% or 10% to blow apart a target
				// under a fifth of its mhp.
				Player plyr = Game1.gamerPlayerMap.GetPlayer ( owner );
				if ( plyr != null ) {
					switch ( owner.defIdx ) {
					case 2:
						if ( plyr.levUp.unlock [24] == true )
						{
							if ( Rand.CoinToss ( 0.3f ) == true ) {
								if ( targ.hp < targ.mhp / 5 ) {
									return Splode ( targ, owner.ID );
								}
							}
						} else if ( plyr.levUp.unlock [23] == true )
						{
							if ( Rand.CoinToss ( 0.2f ) == true ) {
								if ( targ.hp < targ.mhp / 5 ) {
									return Splode ( targ, owner.ID );						
								}
							}
						} else if ( plyr.levUp.unlock [11] == true ) {
							if ( Rand.CoinToss ( 0.1f ) == true ) {
								if ( targ.hp < targ.mhp / 5 ) {
									return Splode ( targ, owner.ID );						
								}
							}
						}
						break;
					}
				}
			
			}
			// No finishing move applied; callers then launch the target instead.
			return false;
		}
	}
}
