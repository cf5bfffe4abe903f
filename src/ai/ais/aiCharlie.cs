/*
 * Each class is the job-picking profile for one kind of character. Its Update receives that
 * character's CharAI and, once jobFrame has run out (below zero, or zero or below for Ghost),
 * requests a new job and duration through SetJob, usually by drawing one flip value and walking a
 * chain of cumulative thresholds. A later SetJob in the same Update is the last request made, so
 * blocks placed after a roll act as overrides. Examples are brain hunting, weapon searches, slot
 * checks and Tepes's countdown. Per-character data comes from CharAI and
 * Game1.character[charAI.ID], some profiles also read the map's special mode or GlobalAI's horde
 * timer, and every Update ends by calling base.Update.
 */
namespace CharlieWin.ai.ais
{
    public class Babe : AI
    {
        public override void Update(character.CharAI charAI)
        {
            // A new job is chosen only after the current job's timer has gone negative; on other
            // frames only base.Update runs.
            if (charAI.jobFrame < 0)
            {
                // One roll drives the chain below: below 0.25 walk-attack, 0.25 to 0.35 random
                // walk, 0.35 to 0.75 look for a bat, and the rest idles for a shorter 0.5 to 1
                // instead of 3 to 5.
                float flip = Rand.GetRandomFloat(0, 1);
                // Broom mode overrides the roll completely: flip has already been drawn but is
                // ignored, and the character only wanders.
                if (Game1.map.specialModeMgr.IsBrooms())
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));
                }
                else
                if (flip < 0.25f)
                {
                    SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                }
                else
                if (flip < 0.35f)
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));
                }
                else
                if (flip < 0.75f)
                {
                    SetJob(charAI, JOB_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));

                }
                else
                {
                    SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                }



            }


            base.Update(charAI);
        }

       
    }


    public class BabeSniper : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                // Same chain as Babe, with two changes: the bat band narrows to 0.35 to 0.6, and
                // 0.6 to 0.75 becomes a sniper job of 5 to 7, the longest duration here.
                float flip = Rand.GetRandomFloat(0, 1);
                // As in Babe, broom mode forces random walking whatever the roll.
                if (Game1.map.specialModeMgr.IsBrooms())
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));
                }
                else
                    if (flip < 0.25f)
                    {
                        SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                    }
                    else
                        if (flip < 0.35f)
                        {
                            SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));
                        }
                        else
                            if (flip < 0.6f)
                            {
                                SetJob(charAI, JOB_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));

                            }
                            else
                                if (flip < 0.75f)
                                {
                                    SetJob(charAI, JOB_SNIPER, Rand.GetRandomFloat(5, 7));
                                }
                                else
                                {
                                    SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                                }



            }


            base.Update(charAI);
        }

       
    }

    public class Boat : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                // Alternates between being a boat and a random walk. Any other expired job,
                // including the first one, is replaced by a 2-second boat job, and an expired boat
                // job becomes a 5-second walk.
                switch (charAI.job)
                {
                    case JOB_BE_A_BOAT:
                        SetJob(charAI, JOB_RANDOM_WALK, 5);
                        // SetJob's outcome is checked rather than assumed. Only if the job really
                        // became a random walk is its X target set, to somewhere from 2000 to
                        // 2100.
                        if (charAI.job == JOB_RANDOM_WALK)
                        {
                            charAI.vtarg.X = Rand.GetRandomFloat(2000, 2100);
                        }
                        else
                        {
                            // Otherwise the job is set to the raw code 22 with an already expired
                            // timer of -0.1, so this selection runs again on the next Update
                            // unless base.Update changes jobFrame.
                            charAI.job = 22;
                            charAI.jobFrame = -0.1f;
                        }
                        break;
                    default:
                        SetJob(charAI, JOB_BE_A_BOAT, 2);
                        break;
                }

            }


            base.Update(charAI);
        }
    }

    public class BurningClubMan : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                // Running right is the only job it ever requests, renewed every second with no
                // roll.
                SetJob(charAI, JOB_RUNNING_MAN_RIGHT, 1);
            }
        
            // Cleared on every Update, not only when a job changes, so a true value set between
            // frames never reaches base.Update.
            Game1.character[charAI.ID].activated = false;
            // Whenever buffs.fire is false, SetBuff(0, 5) is called again on this frame. The
            // exception is while the animation name is "skinless", so once that animation is
            // playing the buff is no longer renewed.
            if (Game1.character[charAI.ID].buffs.fire == false)
                if (Game1.character[charAI.ID].cAnim.animName != "skinless")
                {
                    Game1.character[charAI.ID].buffs.SetBuff(0 , 5);
                }
            base.Update(charAI);
        }
    }


    public class BurningMan : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                
                    // Wandering is the only job chosen here, re-picked each second.
                    SetJob(charAI, JOB_RANDOM_WALK, 1);
                
            }
            // A walk-attack job, wherever it came from, gets its timer forced to -1. The next
            // Update then replaces it with a random walk.
            if(charAI.job == JOB_WALK_ATTACK)
                charAI.jobFrame = -1;
            Game1.character[charAI.ID].activated = false;
            // HP is capped at 100 on every Update, so any gain above that lasts less than a frame.
            if (Game1.character[charAI.ID].hp > 100)
                Game1.character[charAI.ID].hp = 100;
            // Same renewal rule as BurningClubMan: buff 0 with 5 is reapplied whenever fire is
            // off, unless the animation is "skinless".
            if(Game1.character[charAI.ID].buffs.fire == false)
                if (Game1.character[charAI.ID].cAnim.animName != "skinless")
                {
                    Game1.character[charAI.ID].buffs.SetBuff(0 , 5);
                }
            base.Update(charAI);
        }
    }

    public class Circe : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                // Below 0.3 wander for 3 to 5, 0.3 to 0.95 the special job for 0.5 to 1, and the
                // last 0.05 idles. The special job therefore takes most rolls but lasts the
                // shortest time.
                float flip = Rand.GetRandomFloat(0, 1);
                if (flip < 0.3f)
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));

                }
                else
                    if (flip < 0.95f)
                    {
                        SetJob(charAI, JOB_SPECIAL, Rand.GetRandomFloat(0.5f, 1));
                    }
                    else
                    {
                        SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                    }



            }


            base.Update(charAI);
        }
    }

    public class Crab : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                // Half the rolls wander and half idle for 1 to 2.
                float flip = Rand.GetRandomFloat(0, 1);

                if (flip < 0.5f)
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));
                    // If SetJob did not actually switch to a random walk, a 0.1-second idle is
                    // requested instead, so a fresh roll comes almost at once.
                    if (charAI.job != JOB_RANDOM_WALK)
                    {
                        SetJob(charAI, JOB_IDLE,0.1f);
                    }
                }
                else 
                    
                    {
                        SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(1, 2));
                    }



            }


            base.Update(charAI);
        }
    }


    public class Dummy : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                // Below 0.25 walk-attack, 0.25 to 0.75 look for a bat, and the rest idles for 0.5
                // to 1. Outside highway mode, the check below can still replace the result.
                float flip = Rand.GetRandomFloat(0, 1);
                if (flip < 0.25f)
                {
                    SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                }
                else
                    if (flip < 0.75f)
                    {
                        SetJob(charAI, JOB_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));

                    }
                    else
                    {
                        SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                    }

                if (!Game1.map.specialModeMgr.IsHighway())
                {


                    bool foundEnemy = false;
                    // Scans slots from 4 upward for any existing character whose team is not 0;
                    // slots 0 to 3 are never looked at. The loop does not stop at the first match,
                    // because one match is enough to set the flag.
                    for (int i = 4; i < Game1.character.Length; i++)
                    {
                        if (Game1.character[i].exists)
                            if (Game1.character[i].team != 0)
                            {
                                foundEnemy = true;
                            }
                    }

                    // With no such character present, the rolled job is replaced by walking right
                    // for 1 to 2 seconds.
                    if (foundEnemy == false)
                    {
                        SetJob(charAI, JOB_WALK_RIGHT, Rand.GetRandomFloat(1, 2));

                    }


                }



            }


            base.Update(charAI);
        }
    }


    public class Fatty : AI
    {

        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {

                float flip = Rand.GetRandomFloat(0, 1);

                // The counter check comes first. A counterer whose aiCounterRest is 0 or below
                // walk-attacks for 3 to 5 and gets aiCounterFrame set to 2 to 4. The flip bands
                // apply only when this test fails, and aiCounterRest itself is not changed here.
                if ((Game1.character[charAI.ID].aiCounterRest <= 0) &&
                    (Game1.character[charAI.ID].counterer == true))
                {
                    SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                    Game1.character[charAI.ID].aiCounterFrame = Rand.GetRandomFloat(2, 4);
                }
                else


                    if (flip < 0.1f)
                    {
                        SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                    }
                    else
                        if (flip < 0.4f)
                        {
                            SetJob(charAI, JOB_FIND_WEAPON_CRATE, Rand.GetRandomFloat(3, 5));

                        }
                        else
                            if (flip < 0.8f)
                            {
                                SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));
                            }
                            else
                                if (flip < 0.9f)
                                {
                                    SetJob(charAI, JOB_RUN_AWAY, Rand.GetRandomFloat(0.5f, 1));

                                }
                                else
                                {
                                    SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                                }



                // After the main choice, a character able to eat brains may be redirected. Every
                // existing body part of type 2 that is not a totem gets its own 50% toss to
                // request JOB_FIND_BRAIN for 3 seconds. More qualifying parts mean more tosses, so
                // the redirect becomes more likely as such parts pile up.
                if (Game1.character[charAI.ID].cAnim.canBrainEat == true)
                {
                    for (int i = 0; i < Game1.pMan.bodyPartMgr.bodyPart.Length; i++)
                    {
                        if (Game1.pMan.bodyPartMgr.bodyPart[i].exists == true)
                        {
                            if (Game1.pMan.bodyPartMgr.bodyPart[i].type == 2)
                            {
                                if (Game1.pMan.bodyPartMgr.bodyPart[i].totem == false)
                                {
                                    if (Rand.CoinToss(0.5f))
                                    {
                                        SetJob(charAI, JOB_FIND_BRAIN, 3);
                                    }
                                }
                            }
                        }
                    }

                }
            }

            base.Update(charAI);
        }
    }

    public class Friendly : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {

                // Always the same request, renewed each second; no roll is made.
                SetJob(charAI, JOB_RUN_LEFT_WHEN_HOSTILES, 1);

            }

            // Cleared every frame before base.Update, as in the running and burning profiles.
            Game1.character[charAI.ID].activated = false;

            base.Update(charAI);
        }
    }

    public class Ghost : AI
    {
        public override void Update(character.CharAI charAI)
        {
            // Unlike the other profiles, this also fires when jobFrame is exactly zero and makes
            // no random choice. It only refreshes timers for the two ghost jobs and leaves any
            // other job untouched.
            if (charAI.jobFrame <= 0)
            {
                switch (charAI.job)
                {
                    // The to-and-fro job keeps its job and only gets a new timer.
                    case JOB_GHOST_TO_AND_FRO:
                        // Duration grows with the distance between vtarg and auxTarg: distance /
                        // 300, doubled, plus 2. For example, points 600 apart give 600 / 300 = 2,
                        // times 2 = 4, plus 2 = 6 seconds.
                        charAI.jobFrame = ((charAI.vtarg - charAI.auxTarg).Length()) / 300;
                        charAI.jobFrame *= 2;
                        charAI.jobFrame += 2;
                        break;

                    case JOB_GHOST_WAIT:
                        // A finished wait switches to the raw job code 29 and gets the same
                        // distance-based timer.
                        charAI.job = 29;
                        charAI.jobFrame = ((charAI.vtarg - charAI.auxTarg).Length()) / 300;
                        charAI.jobFrame *= 2;
                        charAI.jobFrame += 2;
                        break;
                }

            }


            base.Update(charAI);
        }
    }

    public class Hockey : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {

                // Outside broom mode: below 0.2 wander, to 0.3 walk to a bat, to 0.6 run to a bat,
                // to 0.8 walk to a chainsaw, and the rest run to a chainsaw. The chainsaw jobs get
                // 0.5 to 1 seconds instead of 3 to 5.
                float flip = Rand.GetRandomFloat(0, 1);
                if (Game1.map.specialModeMgr.IsBrooms())
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));

                }
                else            
                if (flip < 0.2f)
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));
                }
                else

                    if (flip < 0.3f)
                    {
                        SetJob(charAI, JOB_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));

                    }
                    else
                        
                       
                            if (flip < 0.6f)
                            {
                                SetJob(charAI, JOB_RUN_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));
                            }
                            else
                                if (flip < 0.8f)
                                {
                                    SetJob(charAI, JOB_FIND_WEAPON_CHAINSAW, Rand.GetRandomFloat(0.5f, 1));
                                }
                                else
                                {
                                    SetJob(charAI, JOB_RUN_FIND_WEAPON_CHAINSAW, Rand.GetRandomFloat(0.5f, 1));
                                }



            }


            base.Update(charAI);
        }
    }

    public class HockeySpecial : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {

                // Like Hockey, but the weapon bands shrink: 0.2 to 0.25 walk to a bat, to 0.4 run
                // to a bat, to 0.45 walk to a chainsaw, to 0.6 run to a chainsaw. Everything from
                // 0.6 up goes to the special job.
                float flip = Rand.GetRandomFloat(0, 1);
                if (Game1.map.specialModeMgr.IsBrooms())
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));

                }
                else
                if (flip < 0.2f)
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));
                }
                else

                    if (flip < 0.25f)
                    {
                        SetJob(charAI, JOB_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));

                    }
                    else


                        if (flip < 0.4f)
                        {
                            SetJob(charAI, JOB_RUN_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));
                        }
                        else
                            if (flip < 0.45f)
                            {
                                SetJob(charAI, JOB_FIND_WEAPON_CHAINSAW, Rand.GetRandomFloat(0.5f, 1));
                            }
                            else
                                if (flip < 0.6f)
                                {
                                    SetJob(charAI, JOB_RUN_FIND_WEAPON_CHAINSAW, Rand.GetRandomFloat(0.5f, 1));
                                }
                                else
                                {
                                    SetJob(charAI, JOB_SPECIAL, Rand.GetRandomFloat(0.5f, 1));
                                }


            }


            base.Update(charAI);
        }
    }

    public class Horde : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {

                float flip = Rand.GetRandomFloat(0, 1);
                // The shared GlobalAI.hordeMode, not this character's state, picks which chain
                // applies, so every horde member switches between fighting and fleeing at the same
                // moment.
                if (GlobalAI.hordeMode == GlobalAI.HORDE_FIGHT)
                {

                    if (flip < 0.8f)
                    {
                        // Each duration is hordeFrame scaled by 0.8 to 1, so the job tends to end
                        // just before the mode flips. For example, hordeFrame 5 gives 4 to 5
                        // seconds, and the following pick then sees the new mode.
                        SetJob(charAI, JOB_SPRINT_ATTACK, GlobalAI.hordeFrame * Rand.GetRandomFloat(0.8f, 1));
                    }
                    else
                        if (flip < 0.9f)
                        {
                            SetJob(charAI, JOB_WALK_ATTACK, GlobalAI.hordeFrame * Rand.GetRandomFloat(0.8f, 1));
                            // In the 0.8 to 0.9 band, an unarmed character (weapon below 0) that
                            // can pick up bats may swap the walk-attack for a bat search on a coin
                            // toss.
                            if (Game1.character[charAI.ID].canPickupBat == true)
                            {
                                if (Game1.character[charAI.ID].weapon < 0)
                                {
                                    if (Rand.CoinToss(0.5f))
                                    {
                                        SetJob(charAI, JOB_FIND_WEAPON_BAT, GlobalAI.hordeFrame * Rand.GetRandomFloat(0.8f, 1));
                                    }
                                }
                            }
                        }
                        else
                        {
                            SetJob(charAI, JOB_IDLE, GlobalAI.hordeFrame * Rand.GetRandomFloat(0.8f, 1));
                        }
                }
                else
                    if (flip < 0.65f)
                    {

                        // Fleeing bands: below 0.65 sprint escape, 0.65 to 0.95 random sprint, a
                        // thin 0.95 to 0.96 slice that still walk-attacks, and the rest idles.
                        SetJob(charAI, JOB_SPRINT_ESCAPE, GlobalAI.hordeFrame * Rand.GetRandomFloat(0.8f, 1));

                    }
                    else
                        if (flip < 0.95f)
                        {

                            SetJob(charAI, JOB_RANDOM_SPRINT, GlobalAI.hordeFrame * Rand.GetRandomFloat(0.8f, 1));
                        }
                        else
                            if (flip < 0.96f)
                            {

                                SetJob(charAI, JOB_WALK_ATTACK, GlobalAI.hordeFrame * Rand.GetRandomFloat(0.8f, 1));
                            }
                            else
                            {
                                SetJob(charAI, JOB_IDLE, GlobalAI.hordeFrame * Rand.GetRandomFloat(0.8f, 1));

                            }



            }


            base.Update(charAI);
        }
    }


    public class Ninja : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                
                float flip = Rand.GetRandomFloat(0, 1);
                // The highway case needs all three conditions: canCar, hp of at least 0, and
                // highway mode. In that case the character walk-attacks below 0.1 and otherwise
                // wanders, with short jobs of 1 to 3 seconds.
                if (Game1.character[charAI.ID].cAnim.canCar == true &&
                    Game1.character[charAI.ID].hp >= 0 &&
                    Game1.map.specialModeMgr.IsHighway() == true)
                {
                    if (flip < 0.1f)
                    {
                        SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(1, 2));
                    }
                    else
                    {
                        SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(1, 3));
                    }
                }
                else
                if (Game1.map.specialModeMgr.IsSurf() == true)
                {
                    if (flip < 0.1f)
                    {
                        SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(1, 2));
                    }
                    else
                    {
                        SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(1, 3));
                    }


                    // In surf mode the X target is raised to at least 1000 whichever of the two
                    // jobs was picked.
                    if (charAI.vtarg.X < 1000)
                        charAI.vtarg.X = 1000;

                }
                else
                if ((Game1.character[charAI.ID].aiCounterRest <= 0) &&
                    (Game1.character[charAI.ID].counterer == true))
                {
                    // Same counter rule as Fatty, but it is checked only when neither the highway
                    // case nor the surf case applied.
                    SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                    Game1.character[charAI.ID].aiCounterFrame = Rand.GetRandomFloat(2, 4);
                }

                else

                
                    

                if (flip < 0.125f)
                    {
                        // Bands: below 0.125 sprint-attack, to 0.25 random sprint, to 0.35 wander,
                        // to 0.75 weapon search, and the rest idles.
                        SetJob(charAI, JOB_SPRINT_ATTACK, Rand.GetRandomFloat(3, 5));
                    }
                    else
                        if (flip < 0.25f)
                        {
                            SetJob(charAI, JOB_RANDOM_SPRINT, Rand.GetRandomFloat(3, 5));

                        }
                        else
                            if (flip < 0.35f)
                            {
                                SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));
                            }
                            else
                                if (flip < 0.75f)
                                {
                                    // The two pickup flags are checked independently, so with both
                                    // set the crate search is requested last. With neither set,
                                    // nothing is requested, and the old job with its expired timer
                                    // is left as it is.
                                    if (Game1.character[charAI.ID].canPickupBat == true)
                                    {
                                        SetJob(charAI, JOB_RUN_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));
                                    }

                                    if (Game1.character[charAI.ID].canPickupCrate == true)
                                    { 
                                    SetJob(charAI, JOB_RUN_FIND_WEAPON_CRATE, Rand.GetRandomFloat(3, 5));

                                    }

                                }
                                else
                                {
                                    SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                                }



            }


            base.Update(charAI);
        }
    }

    public class NinjaSniper : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                float flip = Rand.GetRandomFloat(0, 1);
                // Same highway, surf and counter structure as Ninja; only the final roll differs.
                if (Game1.character[charAI.ID].cAnim.canCar == true &&
                    Game1.character[charAI.ID].hp >= 0 &&
                    Game1.map.specialModeMgr.IsHighway() == true)
                {
                    if (flip < 0.1f)
                    {
                        SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(1, 2));
                    }
                    else
                    {
                        SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(1, 3));
                    }
                }
                else
                if (Game1.map.specialModeMgr.IsSurf() == true)
                {
                    if (flip < 0.1f)
                    {
                        SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(1, 2));
                    }
                    else
                    {
                        SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(1, 3));
                    }


                    if (charAI.vtarg.X < 1000)
                        charAI.vtarg.X = 1000;

                }
                else
                if ((Game1.character[charAI.ID].aiCounterRest <= 0) &&
                    (Game1.character[charAI.ID].counterer == true))
                {
                    SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                    Game1.character[charAI.ID].aiCounterFrame = Rand.GetRandomFloat(2, 4);
                }

                else



                    if (flip < 0.125f)
                    {
                        // Compared with Ninja, 0.125 to 0.25 becomes a sniper job, 0.25 to 0.35
                        // becomes a random sprint, and there is no wandering band. The
                        // weapon-search band and its flag order are unchanged.
                        SetJob(charAI, JOB_SPRINT_ATTACK, Rand.GetRandomFloat(3, 5));
                    }
                    else
                        if (flip < 0.25f)
                        {
                            SetJob(charAI, JOB_SNIPER, Rand.GetRandomFloat(3, 5));

                        }
                        else
                            if (flip < 0.35f)
                            {
                                SetJob(charAI, JOB_RANDOM_SPRINT, Rand.GetRandomFloat(3, 5));
                            }
                            else
                                if (flip < 0.75f)
                                {
                                    if (Game1.character[charAI.ID].canPickupBat == true)
                                    {
                                        SetJob(charAI, JOB_RUN_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));
                                    }

                                    if (Game1.character[charAI.ID].canPickupCrate == true)
                                    {
                                        SetJob(charAI, JOB_RUN_FIND_WEAPON_CRATE, Rand.GetRandomFloat(3, 5));
                                    }

                                }
                                else
                                {
                                    SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                                }



            }


            base.Update(charAI);
        }
    }



    public class Pirate : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                float flip = Rand.GetRandomFloat(0, 1);
                

                // Same highway rule as Ninja, with no surf or counter cases; everything else uses
                // the weapon-heavy roll below.
                if (Game1.character[charAI.ID].cAnim.canCar == true &&
                    Game1.character[charAI.ID].hp >= 0 &&
                    Game1.map.specialModeMgr.IsHighway() == true)
                {
                    if (flip < 0.1f)
                    {
                        SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(1, 2));
                    }
                    else
                    {
                        SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(1, 3));
                    }
                }
                else


                    if (flip < 0.1f)
                    {
                        // Bands: below 0.1 sprint-attack, to 0.3 random sprint, to 0.35
                        // walk-attack, to 0.55 run to a gun, to 0.75 run to a bat, to 0.85 walk to
                        // a gun, to 0.9 walk to a bat, and the rest idles.
                        SetJob(charAI, JOB_SPRINT_ATTACK, Rand.GetRandomFloat(3, 5));
                    }
                    else
                        if (flip < 0.3f)
                        {
                            SetJob(charAI, JOB_RANDOM_SPRINT, Rand.GetRandomFloat(3, 5));

                        }
                        else
                            if (flip < 0.35f)
                            {
                                SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                            }
                            else
                                if (flip < 0.35f)
                                {
                                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));

                                }
                                else
                                    if (flip < 0.55f)
                                    {

                                        SetJob(charAI, JOB_RUN_FIND_WEAPON_GUN, Rand.GetRandomFloat(3, 5));
                                    }
                                    else
                                        if (flip < 0.75f)
                                        {

                                            SetJob(charAI, JOB_RUN_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));
                                        }
                                        else
                                            if (flip < 0.85f)
                                            {

                                                SetJob(charAI, JOB_FIND_WEAPON_GUN, Rand.GetRandomFloat(3, 5));
                                            }
                                            else
                                                if (flip < 0.9f)
                                                {
                                                    SetJob(charAI, JOB_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));

                                                }
                                                else
                                                {
                                                    SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                                                }



            }


            base.Update(charAI);
        }
    }

    public class Potato : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {

                // Below 0.45 random sprint, to 0.5 a short sprint-attack of 1 to 2, to 0.95 sprint
                // escape, and the rest idles. This leans almost entirely towards moving without
                // attacking.
                float flip = Rand.GetRandomFloat(0, 1);
                

                    if (flip < 0.45f)
                    {
                        SetJob(charAI, JOB_RANDOM_SPRINT, Rand.GetRandomFloat(3, 5));
                    }
                    else
                        if (flip < 0.5f)
                        {

                            SetJob(charAI, JOB_SPRINT_ATTACK, Rand.GetRandomFloat(1, 2));
                        }
                        else
                            if (flip < 0.95f)
                            {

                                SetJob(charAI, JOB_SPRINT_ESCAPE, Rand.GetRandomFloat(3, 5));
                            }
                            else
                                {
                                    SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                                }


            }


            base.Update(charAI);
        }
    }


    public class RunningMan : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                
                {
                    // The running-man job is the only request, renewed every second.
                    SetJob(charAI, JOB_RUNNING_MAN, 1);
                }
            }

            // Cleared on every Update so the character stays non-activated while base.Update runs.
            Game1.character[charAI.ID].activated = false;
            base.Update(charAI);
        }
    }


    public class Sasquatch : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                // The same 10-second job is requested every time it runs out; no roll is made.
                SetJob(charAI, JOB_BE_A_SASQUATCH, 10);
            }

          
            base.Update(charAI);
        }
    }

    public class Sniper : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                // On a 0.6 toss the character wanders for anywhere from 1 to 10 seconds. Otherwise
                // it takes a short sniper job of 0.5 to 1, so picks after sniping come quickly.
                if (Rand.CoinToss(0.6f))
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(1, 10));
                }
                else
                {
                    SetJob(charAI, JOB_SNIPER, Rand.GetRandomFloat(0.5f, 1));

                }


               

            }


            base.Update(charAI);
        }
    }

    public class Spider : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                // Below 0.2 wander, to 0.5 random sprint, to 0.6 sprint away, to 0.7
                // sprint-attack, to 0.9 walk-attack, and the rest the special job. The three last
                // jobs last only 0.5 to 1.
                float flip = Rand.GetRandomFloat(0, 1);
                if (flip < 0.2f)
                {
                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));
                }
                else
                    if (flip < 0.5f)
                    {
                        SetJob(charAI, JOB_RANDOM_SPRINT, Rand.GetRandomFloat(3, 5));
                    }
                    else
                        if (flip < 0.6f)
                        {
                            SetJob(charAI, JOB_SPRINT_AWAY, Rand.GetRandomFloat(3, 5));

                        }
                        else
                            if (flip < 0.7f)
                            {
                                SetJob(charAI, JOB_SPRINT_ATTACK, Rand.GetRandomFloat(0.5f, 1));
                            }
                            else
                                if (flip < 0.9f)
                                {
                                    SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(0.5f, 1));

                                }
                                else
                                {
                                    SetJob(charAI, JOB_SPECIAL, Rand.GetRandomFloat(0.5f, 1));
                                }



            }


            base.Update(charAI);
        }
    }

    public class Support : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                // Below 0.2 walk-attack, 0.2 to 0.7 sniper for 3 to 5, to 0.8 run away, and the
                // rest idles; the sniper job takes half of all rolls.
                float flip = Rand.GetRandomFloat(0, 1);
                if (flip < 0.2f)
                {
                    SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                }
                else
                    if (flip < 0.7f)
                    {
                        SetJob(charAI, JOB_SNIPER, Rand.GetRandomFloat(3, 5));
                    }
                    else
                        if (flip < 0.8f)
                        {
                            SetJob(charAI, JOB_RUN_AWAY, Rand.GetRandomFloat(0.5f, 1));
                        }
                        else
                        {
                            SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                        }



            }


            base.Update(charAI);
        }
    }

    public class SWAT : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {

                float flip = Rand.GetRandomFloat(0, 1);
                // Same highway rule as Ninja. Otherwise the roll mirrors Pirate but searches for
                // any gun.
                if (Game1.character[charAI.ID].cAnim.canCar == true &&
                    Game1.character[charAI.ID].hp >= 0 &&
                    Game1.map.specialModeMgr.IsHighway() == true)
                {
                    if (flip < 0.1f)
                    {
                        SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(1, 2));
                    }
                    else
                    {
                        SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(1, 3));
                    }
                }
                else


                    if (flip < 0.1f)
                    {
                        // Bands: below 0.1 sprint-attack, to 0.3 random sprint, to 0.35
                        // walk-attack, to 0.6 run to any gun, to 0.7 run to a bat, to 0.85 walk to
                        // any gun, to 0.9 walk to a bat, and the rest idles.
                        SetJob(charAI, JOB_SPRINT_ATTACK, Rand.GetRandomFloat(3, 5));
                    }
                    else
                        if (flip < 0.3f)
                        {
                            SetJob(charAI, JOB_RANDOM_SPRINT, Rand.GetRandomFloat(3, 5));

                        }
                        else
                            if (flip < 0.35f)
                            {
                                SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                            }
                            else
                                if (flip < 0.35f)
                                {
                                    SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));

                                }
                                else
                                    if (flip < 0.6f)
                                    {

                                        SetJob(charAI, JOB_RUN_FIND_WEAPON_ANY_GUN, Rand.GetRandomFloat(3, 5));
                                    }
                                    else
                                        if (flip < 0.7f)
                                        {

                                            SetJob(charAI, JOB_RUN_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));
                                        }
                                        else
                                            if (flip < 0.85f)
                                            {

                                                SetJob(charAI, JOB_FIND_WEAPON_ANY_GUN, Rand.GetRandomFloat(3, 5));
                                            }
                                            else
                                                if (flip < 0.9f)
                                                {
                                                    SetJob(charAI, JOB_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));

                                                }
                                                else
                                                {
                                                    SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                                                }



            }


            base.Update(charAI);
        }
    }


    public class Tepes : AI
    {
        public override void Update(character.CharAI charAI)
        {
            // Counts down on every Update, not only when a job ends, so it runs on its own clock
            // alongside the job timers.
            charAI.nuclearOption -= Game1.frameTime;
            if (charAI.jobFrame < 0)
            {
                float flip = Rand.GetRandomFloat(0, 1);
                // Below 0.3 boss hunt, 0.3 to 0.5 wander, and the rest the short special job.
                if (flip < 0.3f)
                {
                    SetJob(charAI, JOB_BOSS_HUNT, Rand.GetRandomFloat(3, 5));
                }
                else
                    if (flip < 0.5f)
                    {
                        SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));

                    }
                    else
                    {
                        SetJob(charAI, JOB_SPECIAL, Rand.GetRandomFloat(0.5f, 1));
                    }

                // Checked after the roll, so it overrides the roll: once nuclearOption is below
                // zero, JOB_NUCLEAR_OPTION is requested for 2 seconds. This method only ever
                // lowers the value, so each later pick it makes ends with the same request.
                if (charAI.nuclearOption < 0)
                {
                    SetJob(charAI, JOB_NUCLEAR_OPTION, 2);

                }


            }


            base.Update(charAI);
        }
    }

    public class Three : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
                {
                    // The same 10-second job is requested whenever it runs out, as in Sasquatch.
                    SetJob(charAI, JOB_BE_A_THREE, 10);
                }
            

          
            base.Update(charAI);
        }
    }

    public class Truck : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                switch (charAI.job)
                {
                    // Mirrors Boat: an expired truck job becomes a 5-second walk, and any other
                    // expired job becomes a 2-second truck job.
                    case JOB_BE_A_TRUCK:
                        SetJob(charAI, JOB_RANDOM_WALK, 5);
                        if (charAI.job == JOB_RANDOM_WALK)
                        {
                            // The X target is set only when the walk really took, here to
                            // somewhere from 150 to 250.
                            charAI.vtarg.X = Rand.GetRandomFloat(150, 250);
                        }
                        else
                        {
                            // Otherwise the job becomes the raw code 13 with an already expired
                            // timer of -0.1, so selection runs again on the next Update unless
                            // base.Update changes jobFrame.
                            charAI.job = 13;
                            charAI.jobFrame = -0.1f;
                        }
                        break;
                    default:
                        SetJob(charAI, JOB_BE_A_TRUCK, 2);
                        break;
                }

            }


            base.Update(charAI);
        }
    }

    public class Zombie : AI
    {
        public override void Update(character.CharAI charAI)
        {
            if (charAI.jobFrame < 0)
            {
                // Below 0.2 walk-attack, to 0.7 wander, to 0.8 run away, and the rest idles. Up to
                // three later blocks can still replace this choice.
                float flip = Rand.GetRandomFloat(0, 1);
                if (flip < 0.2f)
                {
                    SetJob(charAI, JOB_WALK_ATTACK, Rand.GetRandomFloat(3, 5));
                }
                else
                    if (flip < 0.7f)
                    {
                        SetJob(charAI, JOB_RANDOM_WALK, Rand.GetRandomFloat(3, 5));

                    }
                    else
                        if (flip < 0.8f)
                        {
                            SetJob(charAI, JOB_RUN_AWAY, Rand.GetRandomFloat(0.5f, 1));
                        }
                        else
                        {
                            SetJob(charAI, JOB_IDLE, Rand.GetRandomFloat(0.5f, 1));
                        }


                // Same brain rule as Fatty: each existing non-totem body part of type 2 gives its
                // own 50% chance of a 3-second brain search.
                if (Game1.character[charAI.ID].cAnim.canBrainEat == true)
                {
                    for (int i = 0; i < Game1.pMan.bodyPartMgr.bodyPart.Length; i++)
                    {
                        if (Game1.pMan.bodyPartMgr.bodyPart[i].exists == true)
                        {
                            if (Game1.pMan.bodyPartMgr.bodyPart[i].type == 2)
                            {
                                if (Game1.pMan.bodyPartMgr.bodyPart[i].totem == false)
                                {
                                    if (Rand.CoinToss(0.5f))
                                    {
                                        SetJob(charAI, JOB_FIND_BRAIN, 3);
                                    }
                                }
                            }
                        }
                    }

                }

                // An unarmed zombie (weapon exactly -1) gets a 50% chance to look for a weapon,
                // trying a gun first if allowed. The job check then falls back to a bat both when
                // guns are not allowed and when the gun request did not take.
                if (Game1.character[charAI.ID].weapon == -1)
                {
                    if (Rand.CoinToss(0.5f))
                    {

                        if (Game1.character[charAI.ID].canPickupGun == true)
                        {
                            SetJob(charAI, JOB_FIND_WEAPON_GUN, Rand.GetRandomFloat(3, 5));
                        }

                        if (charAI.job != JOB_FIND_WEAPON_GUN)
                        {
                            if (Game1.character[charAI.ID].canPickupBat == true)
                            {
                                SetJob(charAI, JOB_FIND_WEAPON_BAT, Rand.GetRandomFloat(3, 5));

                            }
                        }
                    }
                }

                // Slots 0 to 3 get the final say over everything above. With more than one hero
                // they walk-attack, and the timer is re-rolled to 2 to 5 only if that job actually
                // took; otherwise they wander.
                if (charAI.ID < 4)
                {
                    if (Game1.player.heroCount > 1)
                    {
                        SetJob(charAI, JOB_WALK_ATTACK, 2);
                        if (charAI.job == JOB_WALK_ATTACK)
                            charAI.jobFrame = Rand.GetRandomFloat(2, 5);
                    }
                    else
                    {
                        SetJob(charAI, JOB_RANDOM_WALK, 2);

                        // The timer is reset to 0.5 to 1 whether or not the job changed, so the
                        // next pick comes soon either way.
                        charAI.jobFrame = Rand.GetRandomFloat(0.5f,1);

                    }
                }
            }

            base.Update(charAI);
        }
    }
}
