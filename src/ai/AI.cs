/*
 * Drives computer-controlled characters by writing simulated button presses into each character's
 * CharKeys every frame, steered by a numbered job kept in a CharAI record. The record holds the
 * job, a countdown (jobFrame), a target character index (targ) and destination points (vtarg,
 * auxTarg). Update clears the keys, resolves the target, works out a preferred standoff distance
 * from the weapon held, runs the current job's branch, then applies shared overrides for
 * obstacles, counter windows and sidestepping teammates. SetJob is where jobs change: it fills in
 * targets or destinations through FindTarg and the Find* scanners and may swap in a different job
 * when nothing suitable is found. The Find* scanners each pick one uniformly random on-screen
 * candidate.
 */
using Microsoft.Xna.Framework;

using CharlieWin.character;
using CharlieWin.particles;
using CharlieWin.particles.bodyparts;

using MapEdit;

namespace CharlieWin.ai {
	public class AI {
		
		/// <summary>
		/// Job ids stored in CharAI.job; Update switches on them each frame and SetJob prepares
		/// their targets, so every value must stay distinct.
		/// </summary>
		public const int JOB_IDLE = 0;
		public const int JOB_WALK_ATTACK = 1;
		public const int JOB_RUN_AWAY = 2;
		public const int JOB_FIND_WEAPON_BAT = 3;
		public const int JOB_RANDOM_WALK = 4;
		public const int JOB_WALK_RIGHT = 5;
		public const int JOB_FIND_WEAPON_CRATE = 6;
		public const int JOB_SPECIAL = 7;
		public const int JOB_FIND_WEAPON_CHAINSAW = 8;
		public const int JOB_FIND_WEAPON_GUN = 9;
		public const int JOB_RUN_LEFT_WHEN_HOSTILES = 10;
		public const int JOB_RUN_LEFT_TIL_GONE = 11;
		public const int JOB_BE_A_SASQUATCH = 12;
		public const int JOB_BE_A_TRUCK = 13;
		public const int JOB_RUN_FIND_WEAPON_BAT = 14;
		public const int JOB_RUN_FIND_WEAPON_CRATE = 15;
		public const int JOB_RUN_FIND_WEAPON_CHAINSAW = 16;
		public const int JOB_RUN_FIND_WEAPON_GUN = 17;
		public const int JOB_RANDOM_SPRINT = 18;
		public const int JOB_SPRINT_ATTACK = 19;
		public const int JOB_RUN_FIND_WEAPON_ANY_GUN = 20;
		public const int JOB_FIND_WEAPON_ANY_GUN = 21;
		public const int JOB_BE_A_BOAT = 22;
		public const int JOB_FIND_BRAIN = 23;
		public const int JOB_SPRINT_AWAY = 24;
		public const int JOB_SNIPER = 25;
		public const int JOB_SPRINT_ESCAPE = 26;
		public const int JOB_RUNNING_MAN = 27;
		public const int JOB_BOSS_HUNT = 28;
		public const int JOB_GHOST_TO_AND_FRO = 29;
		public const int JOB_GHOST_WAIT = 30;
		public const int JOB_GHOST_CIRCLE = 31;
		public const int JOB_NUCLEAR_OPTION = 32;
		public const int JOB_SNIPER_WAIT = 33;
		public const int JOB_SPECIAL_SPEW = 34;
		public const int JOB_RUNNING_MAN_RIGHT = 35;
		public const int JOB_BE_A_THREE = 36;
		public const int JOB_COUNTER = 37;
		
		/// <summary>
		/// Runs one frame for one character. The order matters: keys are rebuilt from scratch, the
		/// job branch may call SetJob and change the job mid-frame, and the overrides after the
		/// switch must come last so they can cancel or add presses the job chose.
		/// </summary>
		virtual public void Update ( CharAI charAI ) {
			// The job countdown drops by the frame time before anything else; several branches set
			// it to -1 to push it below zero at once, and the ghost branch subtracts a second time
			// in some phases.
			charAI.jobFrame -= Game1.frameTime;
			Character thisChar = Game1.character[charAI.ID];
			CharKeys charKeys = thisChar.charKeys;
			
			// Clearing first means no press survives from the previous frame; every key below has
			// to be set again on each call.
			charKeys.Clear();
			
			Character targChar = null;
			// A target counts only if the index is set and that character still exists; otherwise
			// targChar stays null and every target-based job presses nothing.
			if ( charAI.targ > -1 && Game1.character[charAI.targ].exists ) {
				targChar = Game1.character[charAI.targ];
			}
			
			// walkMin is the horizontal gap kept from the target in attack jobs. Unarmed it is 110
			// plus the reach, e.g. reach 40 gives 150; a held weapon replaces this with a fixed
			// value rather than adding to it.
			float walkMin = 110f + thisChar.defaultReach;
			// carOffset widens the gap by the target's width, or by its car width when the target
			// can be a car on the highway.
			float carOffset = 0f;
			if ( targChar != null ) {
				carOffset = targChar.width;
				if ( targChar.cAnim.canCar && Game1.map.specialModeMgr.IsHighway() ) {
					carOffset = targChar.carWidth;
				}
			}
			
			// Set for ranged weapons only; read later to hold fire when the target is too far
			// apart in height.
			bool minionIsGun = false;
			
			if ( thisChar.weapon > -1 ) {
				walkMin = 250f;
				
				if ( Game1.weapons.IsThrown( thisChar.weapon ) ) {
					walkMin = 500f;
				}
				if ( Game1.weapons.IsBox( thisChar.weapon ) ) {
					walkMin = 500f;
				}
				if ( Game1.weapons.IsChainsaw( thisChar.weapon ) ) {
					walkMin = 500f;
				}
				
				if ( Game1.weapons.IsGun( thisChar.weapon ) ) {
					walkMin = 500f;
				}
				// Any ranged weapon type pushes the gap to 1000, overriding the 250 and 500 values
				// set above.
				if (
					Game1.weapons.IsGun( thisChar.weapon ) || 
					Game1.weapons.IsShotty( thisChar.weapon ) || 
					Game1.weapons.IsFlamethrower( thisChar.weapon ) || 
					Game1.weapons.IsAssault( thisChar.weapon ) || 
					Game1.weapons.IsGlauncher( thisChar.weapon ) || 
					Game1.weapons.IsSMG( thisChar.weapon ) || 
					Game1.weapons.IsRPG( thisChar.weapon ) 
				) {
					minionIsGun = true;
					walkMin = 1000f;
				}
			}
			// Runs after the weapon checks, so a living car-capable character on the highway uses
			// 400 even when holding a gun.
			if ( thisChar.cAnim.canCar && thisChar.hp >= 0f && Game1.map.specialModeMgr.IsHighway() ) {
				walkMin = 400f;
			}
			// Target width is added last, e.g. a gun (1000) against a 60-wide target gives 1060.
			walkMin += carOffset;
			
			// Block mode 2 holds block on every frame while hp is not negative.
			if ( thisChar.blockMode == 2 && thisChar.hp >= 0f ) {
				thisChar.charKeys.keyBlock = true;
			}
			// When touchingBlock exceeds 1 the character presses up and switches to a 1-second
			// random walk; because SetJob runs before the switch, the new job's branch already
			// steers this same frame.
			if ( thisChar.touchingBlock > 1f ) {
				thisChar.charKeys.keyUp = true;
				SetJob( charAI, JOB_RANDOM_WALK, 1f );
			}
			
			switch ( charAI.job ) {
				
				case JOB_IDLE:
					// A charmed character does not wait out its idle time; the countdown is zeroed
					// as soon as it is positive.
					if ( thisChar.charmed && charAI.jobFrame > 0f ) {
						charAI.jobFrame = 0f;
					}
				break;
				
				case JOB_BE_A_SASQUATCH:
					// Waits until godzillaInFrame has run out, then attacks once and idles for 4.
					if ( thisChar.godzillaInFrame <= 0f ) {
						charKeys.keyAttack = true;
						SetJob( charAI, JOB_IDLE, 4f );
					}
				break;
				
				case JOB_BE_A_TRUCK:
					// Drives left until its X reaches 200, then presses nothing.
					if ( thisChar.loc.X > 200f ) {
						charKeys.keyLeft = true;
					}
				break;
				
				case JOB_BE_A_BOAT:
					// Attacks only while more than 1.25 remains on the countdown, so only in the
					// early part of the job.
					if ( charAI.jobFrame > 1.25f ) {
						charKeys.keyAttack = true;
					}
				break;
				
				case JOB_NUCLEAR_OPTION:
					// Holds special Y while steering toward the horizontal middle of the screen:
					// left of centre presses right, otherwise left.
					charKeys.keySpecialY = true;
					if ( ScrollManager.GetScreenLoc( thisChar.loc, 0 ).X < ScrollManager.screenSize.X / 2f ) {
						charKeys.keyRight = true;
					} else {
						charKeys.keyLeft = true;
					}
				break;
				
				case JOB_WALK_RIGHT:
					charKeys.keyRight = true;
				break;
				
				case JOB_RUN_LEFT_WHEN_HOSTILES:
					// Any existing character on another team within 300 horizontally (Y is
					// ignored) starts a 10-second run to the left.
					for ( int i = 0; i < Game1.character.Length; i++ ) {
						if ( Game1.character[i].exists && Game1.character[i].team != thisChar.team ) {
							if ( Game1.character[i].loc.X > thisChar.loc.X - 300 && Game1.character[i].loc.X < thisChar.loc.X + 300 ) {
								SetJob( charAI, JOB_RUN_LEFT_TIL_GONE, 10f );
							}
						}
					}
				break;
				
				case JOB_RUN_LEFT_TIL_GONE:
					charKeys.keyLeft = true;
					// Removed once more than 100 off the left of the screen, unless something is
					// holding it by a grab.
					if ( ScrollManager.GetScreenLoc( thisChar.loc, 1f ).X < -100 && !(thisChar.grabbedBy > -1) ) {
						thisChar.exists = false;
					}
				break;
				
				// Keeps the character in a narrow band beyond walkMin on whichever side it is on.
				// Example: target at X 1000, walkMin 150, character on the left: it presses right
				// below 730 and left above 770, and stands still between them; Y is held within 20
				// of the target.
				case JOB_COUNTER:
					if ( targChar != null  ) {
						
						if ( thisChar.loc.X < targChar.loc.X ) {
							if ( thisChar.loc.X < targChar.loc.X - walkMin - 120f ) {
								charKeys.keyRight = true;
							}
							if ( thisChar.loc.X > targChar.loc.X - walkMin - 80f ) {
								charKeys.keyLeft = true;
							}
							if ( thisChar.loc.Y < targChar.loc.Y - 20 ) {
								charKeys.keyDown = true;
							}
							if ( thisChar.loc.Y > targChar.loc.Y + 20 ) {
								charKeys.keyUp = true;
							}
						} else {
							if ( thisChar.loc.X < targChar.loc.X + walkMin + 80f ) {
								charKeys.keyRight = true;
							}
							if ( thisChar.loc.X > targChar.loc.X + walkMin + 120f ) {
								charKeys.keyLeft = true;
							}
							if ( thisChar.loc.Y < targChar.loc.Y - 20 ) {
								charKeys.keyDown = true;
							}
							if ( thisChar.loc.Y > targChar.loc.Y + 20 ) {
								charKeys.keyUp = true;
							}
						}
						
					}
					// When the counter window has run out, a rest of 1 to 10 is rolled and the job
					// is expired.
					if ( thisChar.aiCounterFrame <= 0f ) {
						thisChar.aiCounterRest = Rand.GetRandomFloat( 1f, 10f );
						charAI.jobFrame = -1f;
					}
				break;
				
				// Both jobs approach to walkMin horizontally and line up within 20 in Y, then
				// attack at random; boss hunt differs only in turning any attack into a special.
				case JOB_WALK_ATTACK:
				case JOB_BOSS_HUNT:
					if ( targChar != null  ) {
						// Characters with ID below 4 on the highway use a fixed 500 gap, dropping
						// the weapon and width adjustments made above.
						if ( charAI.ID < 4 && Game1.map.specialModeMgr.IsHighway() ) {
							walkMin = 500f;
						}
						if ( thisChar.loc.X < targChar.loc.X - walkMin  ) {
							charKeys.keyRight = true;
						}
						if ( thisChar.loc.X > targChar.loc.X + walkMin ) {
							charKeys.keyLeft = true;
						}
						if ( thisChar.loc.Y < targChar.loc.Y - 20 ) {
							charKeys.keyDown = true;
						}
						if ( thisChar.loc.Y > targChar.loc.Y + 20 ) {
							charKeys.keyUp = true;
						}
						// These turn the character toward the target even inside the gap: face 1
						// with the target to the left presses left, face 0 with it to the right
						// presses right.
						if ( thisChar.loc.X > targChar.loc.X && thisChar.face == 1 ) {
							charKeys.keyLeft = true;
						}
						if ( thisChar.loc.X < targChar.loc.X && thisChar.face == 0 ) {
							charKeys.keyRight = true;
						}
						
						// Standing within 4 of the target's X leaves no room to keep the gap, so
						// it wanders for 2 seconds instead.
						if ( thisChar.loc.X < targChar.loc.X + 4 && thisChar.loc.X > targChar.loc.X - 4 ) {
							SetJob( charAI, JOB_RANDOM_WALK, 2f );
						}
						
						// A grab is tried only while no movement key is pressed: a 10% chance per
						// frame, or every frame while the target blocks, and only when the target
						// allows grabbing and this character holds nobody.
						if ( thisChar.cAnim.canGrab && targChar.grabbable && !targChar.noLittleGrab && thisChar.grabbing < 0 && ( Rand.CoinToss( 0.1f ) || targChar.blocking ) && !charKeys.keyRight && !charKeys.keyLeft && !charKeys.keyUp && !charKeys.keyDown ) {
							charKeys.keyGrab = true;
						}
						if ( Rand.CoinToss( 0.1f ) && !charKeys.keyRight && !charKeys.keyLeft && !charKeys.keyUp && !charKeys.keyDown ) {
							charKeys.keyAttack = true;
						}
						// Strong attacks are only used unarmed.
						if ( Rand.CoinToss( 0.1f ) && !charKeys.keyRight && !charKeys.keyLeft && !charKeys.keyUp && !charKeys.keyDown && thisChar.weapon < 0 ) {
							charKeys.keyStrong = true;
						}
						// For IDs below 4 on the highway, anything past X 500 is forced back to
						// the left whatever was chosen above.
						if ( charAI.ID < 4 && Game1.map.specialModeMgr.IsHighway() && thisChar.loc.X > 500f ) {
							charKeys.keyRight = false;
							charKeys.keyLeft = true;
						}
						
						// Any attack, strong or grab press during a boss hunt switches to the
						// special job for 3; SetJob then picks a fresh point to move to.
						if ( charAI.job == JOB_BOSS_HUNT && ( charKeys.keyAttack || charKeys.keyStrong || charKeys.keyGrab ) ) {
							SetJob( charAI, JOB_SPECIAL, 3f );
						}
						
						// Ranged minions hold fire when more than 100 above or 200 below the
						// target in Z.
						if ( minionIsGun && ( thisChar.loc.Z > targChar.loc.Z + 100 || thisChar.loc.Z < targChar.loc.Z - 200 ) ) {
							charKeys.keyAttack = false;
						}
					}
				break;
				
				case JOB_GHOST_TO_AND_FRO:
					// vtarg and auxTarg are the two ends of a path, and ghostTime is the time to
					// cover it at 300 per second. With ends 600 apart, ghostTime is 2 and the
					// countdown is capped at 6.
					float ghostDist = (charAI.vtarg - charAI.auxTarg).Length();
					float ghostTime = ghostDist / 300f;
					float ghostDisp = 0f;
					if ( charAI.jobFrame > ghostTime * 2f + 2f ) {
						charAI.jobFrame = ghostTime * 2f + 2f;
					}
					
					// Counting down from the cap, the ghost goes from auxTarg back to vtarg at
					// normal rate (6 to 4 in the example) and presses the key for that direction.
					if ( charAI.jobFrame > ghostTime + 2f ) {
						ghostDisp = ( charAI.jobFrame - (ghostTime + 2f) ) / ghostTime;
						if ( charAI.vtarg.X > charAI.auxTarg.X ) {
							charKeys.keyRight = true;
						} else {
							charKeys.keyLeft = true;
						}
					} else if ( charAI.jobFrame > ghostTime + 1f ) {
						ghostDisp = 0f;
						charAI.jobFrame -= Game1.frameTime;
					} else if ( charAI.jobFrame > 1f ) {
						ghostDisp = ( ghostTime + 1f - charAI.jobFrame ) / ghostTime;
						if ( charAI.vtarg.X < charAI.auxTarg.X ) {
							charKeys.keySprintRight = true;
						} else {
							charKeys.keySprintLeft = true;
						}
						charAI.jobFrame -= Game1.frameTime;
					} else {
						ghostDisp = 1f;
						charAI.jobFrame -= Game1.frameTime;
					}
					
					// Position is written straight from the interpolation, so the ghost ignores
					// normal movement; the keys only set facing and animation.
					thisChar.loc.X = charAI.vtarg.X + (charAI.auxTarg.X - charAI.vtarg.X) * ghostDisp;
					thisChar.loc.Y = charAI.vtarg.Y + (charAI.auxTarg.Y - charAI.vtarg.Y) * ghostDisp;
					
					// Only the first four character slots are checked; any within 120 in X and 60
					// in Y of the ghost is passed to GhostKill.
					for ( int i = 0; i < 4; i++ ) {
						if ( Game1.character[i].exists ) {
							Vector3 ghostOffset = Game1.character[i].loc - thisChar.loc;
							if ( ghostOffset.X > -120f && ghostOffset.X < 120f && ghostOffset.Y > -60f && ghostOffset.Y < 60f ) {
								HitManager.GhostKill( Game1.character[i], thisChar );
							}
						}
					}
					
					// On 1% of frames the displacement jitters by up to 0.1, clamped to the path,
					// before the final position is set and Z is snapped to the ground.
					if ( Rand.CoinToss( 0.01f ) ) {
						ghostDisp += Rand.GetRandomFloat( -0.1f, 0.1f );
						if ( ghostDisp < 0f ) ghostDisp = 0f;
						if ( ghostDisp > 1f ) ghostDisp = 1f;
					}
					
					thisChar.loc.X = charAI.vtarg.X + (charAI.auxTarg.X - charAI.vtarg.X) * ghostDisp;
					thisChar.loc.Y = charAI.vtarg.Y + (charAI.auxTarg.Y - charAI.vtarg.Y) * ghostDisp;
					thisChar.loc.Z = Game1.Map().GetGround( thisChar.loc );
				break;
				
				case JOB_GHOST_WAIT:
					// Waiting ghosts are parked at Z 5000.
					thisChar.loc.Z = 5000f;
				break;
				
				case JOB_SPRINT_ATTACK:
					if ( targChar  != null ) {
						// Sprints until within walkMin plus 100 of the target, and lines up within
						// 20 in Y.
						if ( thisChar.loc.X < targChar.loc.X - walkMin - 100  ) {
							charKeys.keySprintRight = true;
						}
						if ( thisChar.loc.X > targChar.loc.X + walkMin + 100 ) {
							charKeys.keySprintLeft = true;
						}
						if ( thisChar.loc.Y < targChar.loc.Y - 20 ) {
							charKeys.keyDown = true;
						}
						if ( thisChar.loc.Y > targChar.loc.Y + 20 ) {
							charKeys.keyUp = true;
						}
						
						// Once in range and aligned it sprints in its facing direction with a
						// weapon attack, or a strong attack unarmed, then runs a 2-second random
						// sprint. If still lining up in Y it drops to walk attack by setting the
						// job directly, keeping the target and countdown.
						if ( charKeys.keySprintLeft || charKeys.keySprintRight ) {
						} else {
							if ( !charKeys.keyUp && !charKeys.keyDown ) {
								if ( thisChar.face == 1 ) {
									charKeys.keySprintRight = true;
								} else {
									charKeys.keySprintLeft = true;
								}
								if ( thisChar.weapon > -1 ) {
									charKeys.keyAttack = true;
								} else {
									charKeys.keyStrong = true;
								}
								SetJob( charAI, JOB_RANDOM_SPRINT, 2f );
							} else {
								charAI.job = JOB_WALK_ATTACK;
							}
						}
					}
				break;
				
				case JOB_SPRINT_ESCAPE:
					if ( targChar != null ) {
						// Sprints away only while the target is less than 1000 away horizontally;
						// beyond that, or at exactly the same X, no sprint key is set.
						if ( thisChar.loc.X < targChar.loc.X && thisChar.loc.X > targChar.loc.X - 1000f ) {
							charKeys.keySprintLeft = true;
						}
						if ( thisChar.loc.X > targChar.loc.X && thisChar.loc.X < targChar.loc.X + 1000f ) {
							charKeys.keySprintRight = true;
						}
						// On a vaultable obstacle it switches to a random walk but restores the
						// old countdown, so SetJob's frame argument is discarded and only a new
						// destination is gained.
						if ( thisChar.touchingVaultable > 0.5f ) {
							float frame = charAI.jobFrame;
							SetJob( charAI, JOB_RANDOM_WALK, charAI.jobFrame + 0.2f );
							charAI.jobFrame = frame;
						}
						// The vertical presses move away from the target's Y, the reverse of the
						// attack jobs.
						if ( thisChar.loc.Y < targChar.loc.Y ) {
							charKeys.keyUp = true;
						}
						if ( thisChar.loc.Y > targChar.loc.Y ) {
							charKeys.keyDown = true;
						}
						// With no sprint needed the escape ends in a short half-second wander.
						if ( !charKeys.keySprintLeft && !charKeys.keySprintRight ) {
							SetJob( charAI, JOB_RANDOM_WALK, 0.5f );
						}
					}
				break;
				
				case JOB_RUNNING_MAN:
					// Always heads left while keeping within 20 of the lane in vtarg.Y that SetJob
					// chose.
					charKeys.keyLeft = true;
					if ( thisChar.loc.Y < charAI.vtarg.Y - 20 ) {
						charKeys.keyDown = true;
					}
					if ( thisChar.loc.Y > charAI.vtarg.Y + 20 ) {
						charKeys.keyUp = true;
					}
					// A smashable obstacle ends the job at once; the move override below also
					// attacks it.
					if ( thisChar.touchingSmashable > 0.5f ) {
						charAI.jobFrame = -1f;
					}
					// Removed as soon as it reaches the left edge of the screen, unless grabbed.
					if ( ScrollManager.GetScreenLoc( thisChar.loc, 1f ).X < 1 && !(thisChar.grabbedBy > -1) ) {
						thisChar.exists = false;
					}
				break;
				
				// Same as the left-running version, but heads right and is removed past the right
				// edge of the screen.
				case JOB_RUNNING_MAN_RIGHT:
					charKeys.keyRight = true;
					if ( thisChar.loc.Y < charAI.vtarg.Y - 20 ) {
						charKeys.keyDown = true;
					}
					if ( thisChar.loc.Y > charAI.vtarg.Y + 20 ) {
						charKeys.keyUp = true;
					}
					if ( thisChar.touchingSmashable > 0.5f ) {
						charAI.jobFrame = -1f;
					}
					if ( ScrollManager.GetScreenLoc( thisChar.loc, 1f ).X > ScrollManager.screenSize.X && !(thisChar.grabbedBy > -1) ) {
						thisChar.exists = false;
					}
				break;
				
				case JOB_RANDOM_WALK:
					// Walks to vtarg, counting as there within 30 in X and 20 in Y.
					if ( thisChar.loc.X < charAI.vtarg.X - 30 ) {
						charKeys.keyRight = true;
					}
					if ( thisChar.loc.X > charAI.vtarg.X + 30 ) {
						charKeys.keyLeft = true;
					}
					// In broom mode while the broom is not down, the height Z is steered toward
					// vtarg.Y, with up raising it, instead of the ground Y.
					if ( Game1.map.specialModeMgr.IsBrooms() && !Game1.map.specialModeMgr.GetBroomDown() ) {
						if ( thisChar.loc.Z < charAI.vtarg.Y - 20 ) {
							charKeys.keyUp = true;
						}
						if ( thisChar.loc.Z > charAI.vtarg.Y + 20 ) {
							charKeys.keyDown = true;
						}
					} else {
						if ( thisChar.loc.Y < charAI.vtarg.Y - 20 ) {
							charKeys.keyDown = true;
						}
						if ( thisChar.loc.Y > charAI.vtarg.Y + 20 ) {
							charKeys.keyUp = true;
						}
					}
					// On arrival the job becomes idle and is expired at once; in broom mode a boss
					// always attacks and others do so 30% of the time.
					if ( !charKeys.keyRight && !charKeys.keyLeft && !charKeys.keyUp && !charKeys.keyDown ) {
						charAI.jobFrame = -1f;
						charAI.job = JOB_IDLE;
						if ( Game1.map.specialModeMgr.IsBrooms() && ( Rand.CoinToss( 0.3f ) || thisChar.boss ) ) {
							charKeys.keyAttack = true;
						}
					}
				break;
				
				case JOB_RANDOM_SPRINT:
					// Sprints to vtarg horizontally and lines up in Y within 20.
					if ( thisChar.loc.X < charAI.vtarg.X - 30 ) {
						charKeys.keySprintRight = true;
					}
					if ( thisChar.loc.X > charAI.vtarg.X + 30 ) {
						charKeys.keySprintLeft = true;
					}
					if ( thisChar.loc.Y < charAI.vtarg.Y - 20 ) {
						charKeys.keyDown = true;
					}
					if ( thisChar.loc.Y > charAI.vtarg.Y + 20 ) {
						charKeys.keyUp = true;
					}
					// Once horizontally there it keeps vtarg and walks the remaining Y distance,
					// or goes idle if there is none.
					if ( !charKeys.keySprintRight && !charKeys.keySprintLeft ) {
						if ( charKeys.keyUp || charKeys.keyDown ) {
							charAI.job = JOB_RANDOM_WALK;
						} else {
							charAI.jobFrame = -1f;
							charAI.job = JOB_IDLE;
						}
					}
				break;
				
				case JOB_FIND_WEAPON_BAT:
				case JOB_FIND_WEAPON_CRATE:
				case JOB_FIND_WEAPON_CHAINSAW:
				case JOB_FIND_WEAPON_GUN:
				case JOB_FIND_WEAPON_ANY_GUN:
				case JOB_FIND_BRAIN:
					// Walks to the item point in vtarg, then presses attack on arrival and expires
					// into idle; for a brain, TryEatBrain runs first.
					if ( thisChar.loc.X < charAI.vtarg.X - 30 ) {
						charKeys.keyRight = true;
					}
					if ( thisChar.loc.X > charAI.vtarg.X + 30 ) {
						charKeys.keyLeft = true;
					}
					if ( thisChar.loc.Y < charAI.vtarg.Y - 20 ) {
						charKeys.keyDown = true;
					}
					if ( thisChar.loc.Y > charAI.vtarg.Y + 20 ) {
						charKeys.keyUp = true;
					}
					if ( !charKeys.keyRight && !charKeys.keyLeft && !charKeys.keyUp && !charKeys.keyDown ) {
						if ( charAI.job == JOB_FIND_BRAIN ) {
							Game1.pMan.bodyPartMgr.TryEatBrain( thisChar );
						}
						charKeys.keyAttack = true;
						charAI.jobFrame = -1f;
						charAI.job = JOB_IDLE;
					}
				break;
				
				case JOB_RUN_FIND_WEAPON_BAT:
				case JOB_RUN_FIND_WEAPON_CRATE:
				case JOB_RUN_FIND_WEAPON_CHAINSAW:
				case JOB_RUN_FIND_WEAPON_GUN:
				case JOB_RUN_FIND_WEAPON_ANY_GUN:
					// The running variants sprint horizontally to the item and, once within 30 in
					// X, switch to the walking variant by direct assignment, keeping vtarg, so the
					// last stretch and the pickup are handled by the branch above.
					if ( thisChar.loc.X < charAI.vtarg.X - 30 ) {
						charKeys.keySprintRight = true;
					}
					if ( thisChar.loc.X > charAI.vtarg.X + 30 ) {
						charKeys.keySprintLeft = true;
					}
					if ( thisChar.loc.Y < charAI.vtarg.Y - 20 ) {
						charKeys.keyDown = true;
					}
					if ( thisChar.loc.Y > charAI.vtarg.Y + 20 ) {
						charKeys.keyUp = true;
					}
					if ( !charKeys.keySprintRight && !charKeys.keySprintLeft ) {
						switch ( charAI.job ) {
							case JOB_RUN_FIND_WEAPON_BAT:
								charAI.job = JOB_FIND_WEAPON_BAT;
							break;
							case JOB_RUN_FIND_WEAPON_CRATE:
								charAI.job = JOB_FIND_WEAPON_CRATE;
							break;
							case JOB_RUN_FIND_WEAPON_CHAINSAW:
								charAI.job = JOB_FIND_WEAPON_CHAINSAW;
							break;
							case JOB_RUN_FIND_WEAPON_GUN:
								charAI.job = JOB_FIND_WEAPON_GUN;
							break;
							case JOB_RUN_FIND_WEAPON_ANY_GUN:
								charAI.job = JOB_FIND_WEAPON_ANY_GUN;
							break;
						}
					}
				break;
				
				
				case JOB_RUN_AWAY:
					if ( targChar != null ) {
						// Presses away from the target on both axes; at an equal X or Y no key is
						// set for that axis.
						if ( thisChar.loc.X < targChar.loc.X  ) {
							charKeys.keyLeft = true;
						}
						if ( thisChar.loc.X > targChar.loc.X ) {
							charKeys.keyRight = true;
						}
						if ( thisChar.loc.Y > targChar.loc.Y ) {
							charKeys.keyDown = true;
						}
						if ( thisChar.loc.Y < targChar.loc.Y ) {
							charKeys.keyUp = true;
						}
					}
				break;
				
				// Same as running away but with sprint keys horizontally.
				case JOB_SPRINT_AWAY:
					if ( targChar != null ) {
						if ( thisChar.loc.X < targChar.loc.X  ) {
							charKeys.keySprintLeft = true;
						}
						if ( thisChar.loc.X > targChar.loc.X ) {
							charKeys.keySprintRight = true;
						}
						if ( thisChar.loc.Y > targChar.loc.Y ) {
							charKeys.keyDown = true;
						}
						if ( thisChar.loc.Y < targChar.loc.Y ) {
							charKeys.keyUp = true;
						}
					}
				break;
				
				case JOB_SPECIAL:
					// Moves with sprint to within 50 of the random point SetJob chose; once
					// horizontally there, it turns toward screen X 640 and fires special X, which
					// also expires the job. At 640 or less with face 0 it presses right to turn
					// first; otherwise a wrong facing is corrected with left.
					Vector2 specialScreenLoc = ScrollManager.GetScreenLoc( thisChar.loc, 1f );
					if ( thisChar.loc.X > charAI.vtarg.X + 50 ) {
						charKeys.keyLeft = true;
						charKeys.keySprintLeft = true;
					}
					if ( thisChar.loc.X < charAI.vtarg.X - 50 ) {
						charKeys.keyRight = true;
						charKeys.keySprintRight = true;
					}
					if ( thisChar.loc.Y > charAI.vtarg.Y + 50 ) {
						charKeys.keyUp = true;
					}
					if ( thisChar.loc.Y < charAI.vtarg.Y - 50 ) {
						charKeys.keyDown = true;
					}
					if ( !charKeys.keyLeft && !charKeys.keyRight ) {
						if ( specialScreenLoc.X <= 640f ) {
							if ( thisChar.face == 0 ) {
								charKeys.keyRight = true;
							} else {
								charKeys.keySpecialX = true;
							}
						} else {
							if ( thisChar.face == 1 ) {
								charKeys.keyLeft = true;
							} else {
								charKeys.keySpecialX = true;
							}
						}
					}
					if ( charKeys.keySpecialX ) {
						charAI.jobFrame = -1f;
					}
				break;
				
				// Same steps as the special job but without sprint keys.
				case JOB_SPECIAL_SPEW:
					Vector2 specialScreenLoc2 = ScrollManager.GetScreenLoc( thisChar.loc, 1f );
					if ( thisChar.loc.X > charAI.vtarg.X + 50 ) {
						charKeys.keyLeft = true;
					}
					if ( thisChar.loc.X < charAI.vtarg.X - 50 ) {
						charKeys.keyRight = true;
					}
					if ( thisChar.loc.Y > charAI.vtarg.Y + 50 ) {
						charKeys.keyUp = true;
					}
					if ( thisChar.loc.Y < charAI.vtarg.Y - 50 ) {
						charKeys.keyDown = true;
					}
					if ( !charKeys.keyLeft && !charKeys.keyRight ) {
						if ( specialScreenLoc2.X <= 640f ) {
							if ( thisChar.face == 0 ) {
								charKeys.keyRight = true;
							} else {
								charKeys.keySpecialX = true;
							}
						} else {
							if ( thisChar.face == 1 ) {
								charKeys.keyLeft = true;
							} else {
								charKeys.keySpecialX = true;
							}
						}
					}
					if ( charKeys.keySpecialX ) {
						charAI.jobFrame = -1f;
					}
				break;
				
				case JOB_BE_A_THREE:
					// Above a countdown of 1 it moves vertically to vtarg.Y within 10, and on
					// arrival drops the countdown to 1 so the action runs next frame.
					if ( charAI.jobFrame > 1f ) {
						if ( thisChar.loc.Y > charAI.vtarg.Y + 10 ) {
							charKeys.keyUp = true;
						} else if ( thisChar.loc.Y < charAI.vtarg.Y - 10 ) {
							charKeys.keyDown = true;
						} else {
							charAI.jobFrame = 1f;
						}
					} else {
						if ( thisChar.godzillaInFrame <= 0f ) {
							// Values 0 and 1 attack, 2 to 4 use strong, 5 uses special X; any
							// other value presses nothing. Then it idles for 1 to 5.
							switch ( Rand.GetRandomInt( 0, 6 ) ) {
								case 0:
								case 1:
									charKeys.keyAttack = true;
								break;
								case 2:
								case 3:
								case 4:
									charKeys.keyStrong = true;
								break;
								case 5:
									charKeys.keySpecialX = true;
								break;
							}
						}
						SetJob( charAI, JOB_IDLE, Rand.GetRandomFloat( 1f, 5f ) );
					}
					// Left is pressed in every frame of this job, in both phases.
					charKeys.keyLeft = true;
				break;
				
				case JOB_SNIPER_WAIT:
					// After the wait runs out it wanders for 3 to 5.
					if ( charAI.jobFrame <= 0f ) {
						SetJob( charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat( 3f, 5f ) );
					}
				break;
				
				case JOB_SNIPER:
					Vector2 sniperScreenLoc = ScrollManager.GetScreenLoc( thisChar.loc, 1f );
					bool sniperHighway = Game1.map.specialModeMgr.IsHighway();
					// Between screen X 200 and 1080 the sniper heads for the nearer side edge
					// (always right on the highway) and lines up within 50 of vtarg.Y.
					if ( sniperScreenLoc.X > 200f && sniperScreenLoc.X < 1080f ) {
						if ( sniperScreenLoc.X < 640f && !sniperHighway ) {
							charKeys.keyLeft = true;
						} else {
							charKeys.keyRight = true;
						}
						if ( thisChar.loc.Y > charAI.vtarg.Y + 50 ) {
							charKeys.keyUp = true;
						}
						if ( thisChar.loc.Y < charAI.vtarg.Y - 50 ) {
							charKeys.keyDown = true;
						}
					} else {
						// Near an edge it turns to face inward before firing special X; below X 80
						// or above 1200 it always steps back toward the screen instead of firing.
						if ( sniperScreenLoc.X <= 200f ) {
							if ( thisChar.face == 0 || sniperScreenLoc.X < 80f ) {
								charKeys.keyRight = true;
							} else {
								charKeys.keySpecialX = true;
							}
						} else {
							if ( thisChar.face == 1 || sniperScreenLoc.X > 1200f ) {
								charKeys.keyLeft = true;
							} else {
								charKeys.keySpecialX = true;
							}
						}
						if ( sniperHighway ) {
							charKeys.keyAttack = true;
						}
						// After firing it waits 3 to 10 in Birdemic mode, otherwise sprints
						// randomly for 1.
						if ( charKeys.keySpecialX ) {
							if ( Game1.map.specialModeMgr.IsBirdemic() ) {
								SetJob( charAI, JOB_SNIPER_WAIT, Rand.GetRandomFloat( 3f, 10f ) );
							} else {
								SetJob( charAI, JOB_RANDOM_SPRINT, 1f );
							}
						}
					}
				break;
			}
			
			// These extras apply only when some movement key is pressed: attack a smashable
			// obstacle, jump a vaultable one, and IDs below 4 on the highway always attack.
			if ( charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown || charKeys.keySprintLeft || charKeys.keySprintRight ) {
				if ( thisChar.touchingSmashable > 0.5f ) {
					charKeys.keyAttack = true;
				}
				
				if ( thisChar.touchingVaultable > 0.5f ) {
					charKeys.keyJump = true;
				}
				
				if ( charAI.ID < 4 && Game1.map.specialModeMgr.IsHighway() ) {
					charKeys.keyAttack = true;
				}
			}
			
			// While the counter window is open, attack and strong presses from any branch are
			// cancelled.
			if ( thisChar.aiCounterFrame > 0f ) {
				if ( charKeys.keyAttack ) {
					charKeys.keyAttack = false;
				}
				if ( charKeys.keyStrong ) {
					charKeys.keyStrong = false;
				}
			}
			
			// Outside mode 62, a character sidesteps any teammate with at least its own hp, so the
			// weaker one yields. Overlap means the X gap is under the sum of both widths and the Y
			// gap is under 40.
			if ( Game1.map.specialModeMgr.mode != 62 ) {
				for ( int i = 0; i < Game1.character.Length; i++ ) {
					if ( Game1.character[i].exists && i != thisChar.ID && Game1.character[i].team == thisChar.team && Game1.character[i].hp >= thisChar.hp ) {
						
						Vector3 overlapVec = Game1.character[i].loc - thisChar.loc;
						float xOver = Game1.character[i].width + thisChar.width;
						if ( overlapVec.X < xOver && overlapVec.X > 0 - xOver && overlapVec.Y > -40 && overlapVec.Y < 40 ) {
							// A teammate above (smaller Y) sends this one down and one below sends
							// it up, for 0.25 to 0.5; at an equal Y no new sidestep starts.
							if ( overlapVec.Y < 0 ) {
								charAI.outOfWayDir = 1;
								charAI.outOfWayFrame = Rand.GetRandomFloat( 0.25f, 0.5f );
							} else if ( overlapVec.Y > 0 ) {
								charAI.outOfWayDir = 0;
								charAI.outOfWayFrame = Rand.GetRandomFloat( 0.25f, 0.5f );
							}
						}
						
					}
				}
			}
			
			// The sidestep runs after the job branch so it overrides the job's vertical keys until
			// its timer runs out; direction 0 is up, 1 is down.
			if ( charAI.outOfWayFrame > 0 ) {
				charAI.outOfWayFrame -= Game1.frameTime;
				switch ( charAI.outOfWayDir ) {
					case 0:
						thisChar.charKeys.keyUp = true;
						thisChar.charKeys.keyDown = false;
					break;
					case 1:
						thisChar.charKeys.keyUp = false;
						thisChar.charKeys.keyDown = true;
					break;
				}
			}
		}
		
		/// <summary>
		/// Returns the index of a random on-screen character to attack, or -1 when there is none.
		/// Each candidate replaces the current pick with chance 1 over the count so far, so all are
		/// equally likely: with three, the first is kept with chance 1 times 1/2 times 2/3, which
		/// is 1/3.
		/// </summary>
		public int FindTarg ( CharAI charAI ) {
			int numTargs = 0;
			int targ = -1;
			int neededTeam = -1;
			// In ring mode a minion holds its owner's index here; the check below then accepts
			// everyone except that index.
			if ( Game1.character[charAI.ID].minion && Game1.map.specialModeMgr.IsRingMode() ) {
				neededTeam = Game1.character[charAI.ID].minionOwner;
			}
			for ( int i = 0; i < Game1.character.Length; i++ ) {
				if ( i == charAI.ID ) continue;
				if ( !Game1.character[i].exists ) continue;
				Vector2 screenLoc = ScrollManager.GetScreenLoc( Game1.character[i].loc );
				// On screen means X strictly between 0 and the screen width. A candidate must be
				// on another team, or any index but the owner for a ring-mode minion, or an index
				// below 4 that is itself a minion.
				if ( screenLoc.X > 0 && screenLoc.X < ScrollManager.screenSize.X && ( Game1.character[i].team != Game1.character[charAI.ID].team || !( neededTeam <= -1 || i == neededTeam ) || ( i < 4 && Game1.character[i].minion ) ) ) {
					numTargs ++;
					if ( Rand.CoinToss( 1f/numTargs ) ) {
						targ = i;
					}
				}
			}
			return targ;
		}
		
		/// <summary>
		/// Picks a random on-screen bat lying as a weapon particle, using the same equal-chance
		/// pick as FindTarg. Returns the zero vector when none is found, which SetJob reads as not
		/// found, so an item at X and Y both at or below zero also counts as none.
		/// </summary>
		public Vector2 FindWeapBat ( CharAI charAI ) {
			int numTargs = 0;
			Vector2 targ = new Vector2();
			for ( int i = 0; i < Game1.pMan.totalParticles; i++ ) {
				if ( !Game1.pMan.particle[i].exists ) continue;
				Particle particle = Game1.pMan.particle[i];
				if ( particle.type != ParticleCatalog.WEAPON ) continue;
				if ( !Game1.weapons.IsBat( particle.flags ) ) continue;
				Vector2 screenLoc = ScrollManager.GetScreenLoc( particle.loc );
				if ( screenLoc.X > 0 && screenLoc.X < ScrollManager.screenSize.X ) {
					numTargs ++;
					if ( Rand.CoinToss( 1f/numTargs ) ) {
						targ = new Vector2( particle.loc.X, particle.loc.Y );
					}
				}
			}
			return targ;
		}
		
		/// <summary>
		/// Same scan as FindWeapBat, matching crates.
		/// </summary>
		public Vector2 FindWeapCrate ( CharAI charAI ) {
			int numTargs = 0;
			Vector2 targ = new Vector2();
			for ( int i = 0; i < Game1.pMan.totalParticles; i++ ) {
				if ( !Game1.pMan.particle[i].exists ) continue;
				Particle particle = Game1.pMan.particle[i];
				if ( particle.type != ParticleCatalog.WEAPON ) continue;
				if ( !Game1.weapons.IsCrate( particle.flags ) ) continue;
				Vector2 screenLoc = ScrollManager.GetScreenLoc( particle.loc );
				if ( screenLoc.X > 0 && screenLoc.X < ScrollManager.screenSize.X ) {
					numTargs ++;
					if ( Rand.CoinToss( 1f/numTargs ) ) {
						targ = new Vector2( particle.loc.X, particle.loc.Y );
					}
				}
			}
			return targ;
		}
		
		/// <summary>
		/// Scans body parts instead of particles, taking type 2 parts that are not totems; the zero
		/// vector again means none.
		/// </summary>
		public Vector2 FindBrain ( CharAI charAI ) {
			int numTargs = 0;
			Vector2 targ = new Vector2();
			for ( int i = 0; i < Game1.pMan.bodyPartMgr.bodyPart.Length; i++ ) {
				BodyPart bodyPart = Game1.pMan.bodyPartMgr.bodyPart[i];
				if ( !bodyPart.exists ) continue;
				if ( bodyPart.type != 2 ) continue;
				if ( bodyPart.totem ) continue;
				Vector2 screenLoc = ScrollManager.GetScreenLoc( bodyPart.loc );
				if ( screenLoc.X > 0 && screenLoc.X < ScrollManager.screenSize.X ) {
					numTargs ++;
					if ( Rand.CoinToss( 1f/numTargs ) ) {
						targ = new Vector2( bodyPart.loc.X, bodyPart.loc.Y );
					}
				}
			}
			return targ;
		}
		
		/// <summary>
		/// Same scan as FindWeapBat, matching chainsaws.
		/// </summary>
		public Vector2 FindWeapChainsaw ( CharAI charAI ) {
			int numTargs = 0;
			Vector2 targ = new Vector2();
			for ( int i = 0; i < Game1.pMan.totalParticles; i++ ) {
				if ( !Game1.pMan.particle[i].exists ) continue;
				Particle particle = Game1.pMan.particle[i];
				if ( particle.type != ParticleCatalog.WEAPON ) continue;
				if ( !Game1.weapons.IsChainsaw( particle.flags ) ) continue;
				Vector2 screenLoc = ScrollManager.GetScreenLoc( particle.loc );
				if ( screenLoc.X > 0 && screenLoc.X < ScrollManager.screenSize.X ) {
					numTargs ++;
					if ( Rand.CoinToss( 1f/numTargs ) ) {
						targ = new Vector2( particle.loc.X, particle.loc.Y );
					}
				}
			}
			return targ;
		}
		
		/// <summary>
		/// Same scan as FindWeapBat, matching the IsGun type only.
		/// </summary>
		public Vector2 FindWeapGun ( CharAI charAI ) {
			int numTargs = 0;
			Vector2 targ = new Vector2();
			for ( int i = 0; i < Game1.pMan.totalParticles; i++ ) {
				if ( !Game1.pMan.particle[i].exists ) continue;
				Particle particle = Game1.pMan.particle[i];
				if ( particle.type != ParticleCatalog.WEAPON ) continue;
				if ( !Game1.weapons.IsGun( particle.flags ) ) continue;
				Vector2 screenLoc = ScrollManager.GetScreenLoc( particle.loc );
				if ( screenLoc.X > 0 && screenLoc.X < ScrollManager.screenSize.X ) {
					numTargs ++;
					if ( Rand.CoinToss( 1f/numTargs ) ) {
						targ = new Vector2( particle.loc.X, particle.loc.Y );
					}
				}
			}
			return targ;
		}
		
		/// <summary>
		/// Same scan, accepting gun, SMG, shotgun or flamethrower; assault, grenade launcher and
		/// RPG are not in this list, though Update treats them as ranged.
		/// </summary>
		public Vector2 FindWeapAnyGun ( CharAI charAI ) {
			int numTargs = 0;
			Vector2 targ = new Vector2();
			for ( int i = 0; i < Game1.pMan.totalParticles; i++ ) {
				if ( !Game1.pMan.particle[i].exists ) continue;
				Particle particle = Game1.pMan.particle[i];
				if ( particle.type != ParticleCatalog.WEAPON ) continue;
				if ( 
					!Game1.weapons.IsGun( particle.flags ) && 
					!Game1.weapons.IsSMG( particle.flags ) && 
					!Game1.weapons.IsShotty( particle.flags ) && 
					!Game1.weapons.IsFlamethrower( particle.flags ) 
				) continue;
				Vector2 screenLoc = ScrollManager.GetScreenLoc( particle.loc );
				if ( screenLoc.X > 0 && screenLoc.X < ScrollManager.screenSize.X ) {
					numTargs ++;
					if ( Rand.CoinToss( 1f/numTargs ) ) {
						targ = new Vector2( particle.loc.X, particle.loc.Y );
					}
				}
			}
			return targ;
		}
		
		/// <summary>
		/// Switches a character to a new job and sets its countdown to frame. Each job first gets
		/// what its Update branch reads: targ for target-based jobs, vtarg for destination jobs.
		/// When a search finds nothing the job may be swapped for another, and the swapped job
		/// still gets the caller's frame.
		/// </summary>
		public void SetJob ( CharAI charAI, int newJob, float frame ) {
			switch ( newJob ) {
				case JOB_RUN_AWAY:
				case JOB_WALK_ATTACK:
				case JOB_SPRINT_ATTACK:
				case JOB_SPRINT_AWAY:
				case JOB_SPRINT_ESCAPE:
				case JOB_BOSS_HUNT:
					// FindTarg may return -1, in which case these jobs press nothing until the job
					// changes.
					charAI.targ = FindTarg( charAI );
				break;
				
				case JOB_BE_A_THREE:
					charAI.vtarg.Y = Rand.GetRandomFloat( 650f, 1270f );
				break;
				
				case JOB_FIND_WEAPON_BAT:
				case JOB_RUN_FIND_WEAPON_BAT:
					// An armed character skips the search; for bats the walking job becomes walk
					// attack and the running one sprint attack, while the other weapon searches
					// use walk attack for both.
					if ( Game1.character[charAI.ID].weapon > -1 ) {
						newJob = newJob == JOB_FIND_WEAPON_BAT ? JOB_WALK_ATTACK : JOB_SPRINT_ATTACK;
						charAI.targ = FindTarg( charAI );
					} else {
						charAI.vtarg = FindWeapBat( charAI );
						if ( charAI.vtarg.X <= 0 && charAI.vtarg.Y <= 0 ) {
							newJob = newJob == JOB_FIND_WEAPON_BAT ? JOB_WALK_ATTACK : JOB_SPRINT_ATTACK;
							charAI.targ = FindTarg( charAI );
						}
					}
				break;
				
				case JOB_FIND_WEAPON_CRATE:
				case JOB_RUN_FIND_WEAPON_CRATE:
					if ( Game1.character[charAI.ID].weapon > -1 ) {
						newJob = JOB_WALK_ATTACK;
						charAI.targ = FindTarg( charAI );
					} else {
						charAI.vtarg = FindWeapCrate( charAI );
						if ( charAI.vtarg.X <= 0 && charAI.vtarg.Y <= 0 ) {
							newJob = JOB_WALK_ATTACK;
							charAI.targ = FindTarg( charAI );
						}
					}
				break;
				
				case JOB_FIND_BRAIN:
					if ( Game1.character[charAI.ID].weapon > -1 ) {
						newJob = JOB_WALK_ATTACK;
						charAI.targ = FindTarg( charAI );
					} else {
						charAI.vtarg = FindBrain( charAI );
						// With no brain on screen it wanders to a random point inside the visible
						// area instead of attacking.
						if ( charAI.vtarg.X <= 0 && charAI.vtarg.Y <= 0 ) {
							newJob = JOB_RANDOM_WALK;
							Vector2 realTL = ScrollManager.GetRealLoc( new Vector2(), 1f );
							Vector2 realBR = ScrollManager.GetRealLoc( ScrollManager.screenSize, 1f );
							charAI.vtarg = Rand.GetRandomVec2( realTL.X, realBR.X, realTL.Y, realBR.Y );
						}
					}
				break;
				
				case JOB_FIND_WEAPON_CHAINSAW:
				case JOB_RUN_FIND_WEAPON_CHAINSAW:
					if ( Game1.character[charAI.ID].weapon > -1 ) {
						newJob = JOB_WALK_ATTACK;
						charAI.targ = FindTarg( charAI );
					} else {
						charAI.vtarg = FindWeapChainsaw( charAI );
						if ( charAI.vtarg.X <= 0 && charAI.vtarg.Y <= 0 ) {
							newJob = JOB_WALK_ATTACK;
							charAI.targ = FindTarg( charAI );
						}
					}
				break;
				
				case JOB_FIND_WEAPON_GUN:
				case JOB_RUN_FIND_WEAPON_GUN:
					if ( Game1.character[charAI.ID].weapon > -1 ) {
						newJob = JOB_WALK_ATTACK;
						charAI.targ = FindTarg( charAI );
					} else {
						charAI.vtarg = FindWeapGun( charAI );
						if ( charAI.vtarg.X <= 0 && charAI.vtarg.Y <= 0 ) {
							newJob = JOB_WALK_ATTACK;
							charAI.targ = FindTarg( charAI );
						}
					}
				break;
				
				case JOB_FIND_WEAPON_ANY_GUN:
				case JOB_RUN_FIND_WEAPON_ANY_GUN:
					if ( Game1.character[charAI.ID].weapon > -1 ) {
						newJob = JOB_WALK_ATTACK;
						charAI.targ = FindTarg( charAI );
					} else {
						charAI.vtarg = FindWeapAnyGun( charAI );
						if ( charAI.vtarg.X <= 0 && charAI.vtarg.Y <= 0 ) {
							newJob = JOB_WALK_ATTACK;
							charAI.targ = FindTarg( charAI );
						}
					}
				break;
				
				case JOB_RUNNING_MAN:
					Vector2 realTL3 = ScrollManager.GetRealLoc( new Vector2(), 1f );
					// The lane is kept at Y 500 or more.
					if ( realTL3.Y < 500 ) {
						realTL3.Y = 500;
					}
					Vector2 realBR3 = ScrollManager.GetRealLoc( ScrollManager.screenSize, 1f );
					charAI.vtarg = Rand.GetRandomVec2( realTL3.X, realBR3.X, realTL3.Y, realBR3.Y );
				break;
				
				case JOB_RANDOM_WALK:
				case JOB_RANDOM_SPRINT:
					Vector2 realTL2 = ScrollManager.GetRealLoc( new Vector2(), 1f );
					Vector2 realBR2 = ScrollManager.GetRealLoc( ScrollManager.screenSize, 1f );
					charAI.vtarg = Rand.GetRandomVec2( realTL2.X, realBR2.X, realTL2.Y, realBR2.Y );
					// In broom mode the point is pushed 400 right with X at least 1800, and
					// vtarg.Y becomes a height from 0 to 700, plus 500 when the broom is down,
					// which Update compares with Z.
					if ( Game1.map.specialModeMgr.IsBrooms() ) {
						charAI.vtarg.X += 400;
						if ( charAI.vtarg.X < 1800 ) {
							charAI.vtarg.X = 1800;
						}
						charAI.vtarg.Y = Rand.GetRandomFloat( 0, 700 );
						if ( Game1.map.specialModeMgr.GetBroomDown() ) {
							charAI.vtarg.Y += 500;
						}
					} else if ( Game1.Map().TestCol( new Vector3( charAI.vtarg.X, charAI.vtarg.Y, 0 ) ) ) {
						newJob = newJob == JOB_RANDOM_WALK ? JOB_WALK_ATTACK : JOB_SPRINT_ATTACK;
						charAI.targ = FindTarg( charAI );
					}
					// Minions get a zero countdown on these jobs whatever frame was passed.
					if ( Game1.character[charAI.ID].minion ) {
						frame = 0f;
					}
				break;
				
				case JOB_SPECIAL:
					Vector2 realTL4 = ScrollManager.GetRealLoc( new Vector2(), 1f );
					Vector2 realBR4 = ScrollManager.GetRealLoc( ScrollManager.screenSize, 1f );
					// A random X across the visible screen and a Y within 300 of where the
					// character stands.
					charAI.vtarg.X = Rand.GetRandomFloat( realTL4.X, realBR4.X );
					charAI.vtarg.Y = Rand.GetRandomFloat( Game1.character[charAI.ID].loc.Y - 300, Game1.character[charAI.ID].loc.Y + 300 );
				break;
				
				case JOB_SPECIAL_SPEW:
					Vector2 realTL5 = ScrollManager.GetRealLoc( new Vector2(), 1f );
					Vector2 realBR5 = ScrollManager.GetRealLoc( ScrollManager.screenSize, 1f );
					charAI.vtarg.X = Rand.GetRandomFloat( realTL5.X, realBR5.X );
					charAI.vtarg.Y = Rand.GetRandomFloat( Game1.character[charAI.ID].loc.Y - 300, Game1.character[charAI.ID].loc.Y + 300 );
				break;
				
				case JOB_SNIPER:
					charAI.vtarg.Y = Rand.GetRandomFloat( Game1.character[charAI.ID].loc.Y - 300, Game1.character[charAI.ID].loc.Y + 300 );
				break;
			}
			
			// A boss on the highway has vtarg.X shifted 500 right whatever the job, and walk
			// attack is turned into sniping along a lane from 500 to 1000.
			if ( Game1.character[charAI.ID].boss && Game1.map.specialModeMgr.IsHighway() ) {
				charAI.vtarg.X += 500;
				if ( newJob == JOB_WALK_ATTACK ) {
					newJob = JOB_SNIPER;
					charAI.vtarg.Y = Rand.GetRandomFloat( 500, 1000 );
				}
			}
			
			// Set last so that a job swapped in above is the one stored; when called from Update,
			// the new job's branch runs in the same frame.
			charAI.job = newJob;
			charAI.jobFrame = frame;
		}
	}
	
}
