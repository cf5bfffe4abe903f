/*
 * Runs the per-frame simulation of one game character. Update first gathers the frame's input from
 * a local controller, a scripted special-mode move, the network or the AI. It then ticks timers,
 * applies air (state 1) or ground (state 0) physics through Move, Land and FallOff, switches on
 * the current animation name to turn keys into velocity and animation changes, and advances the
 * animation last. Move does collision against the map and smashables and records the smashable
 * touched in touchSmashID, which Update reads later in the same frame for pickups. The other
 * methods handle stomps and executions, counters, air and ground lock-on slides, and death
 * rewards, with separate host and client paths. Slots 0 to 3 of Game1.character are player
 * characters, and most branches test c.ID < 4 for that.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using xCharEdit;
using MapEdit;
using CharlieWin.magic;
using MonsterEdit;
using CharlieWin.map;
using CharlieWin.sfx;
using CharlieWin.particles;
using CharlieWin.netplay;
using CharlieWin.debug;
using CharlieWin.xdktools;
using CharlieWin.ai;
using CharlieWin.xdktools.achievements.achieves;
using CharlieWin.xdktools.achievements;
using ClothesEdit.clothes;
using ClothesEdit;
using Microsoft.Xna.Framework.Input;
using SmashEdit;
using SmashEdit.smashables;

namespace CharlieWin.character
{
    public class CharUpdate
    {
        /// <summary>
        /// Modes stored in xActionMod alongside xActionVec, which holds a screen location. Update
        /// resets both each frame and the animation handlers choose one. The mstomp handlers write
        /// 4 directly, which is outside this set.
        /// </summary>
        public const int X_ACTION_X = 0;
        public const int X_ACTION_Y = 1;
        public const int X_ACTION_B = 2;
        public const int X_ACTION_STOMPLE = 3;

        /// <summary>
        /// Selects which key counts toward throwOffCount in the grabbedstomped and bittenrun
        /// handlers: X maps to keyAttack, Y to keyStrong and A to keyJump.
        /// </summary>
        public const int THROW_OFF_BUTTON_X = 0;
        public const int THROW_OFF_BUTTON_A = 1;
        public const int THROW_OFF_BUTTON_Y = 2;

        /// <summary>
        /// The character this instance drives. It is set once by the constructor, and every method
        /// here reads and writes its state through this field.
        /// </summary>
        public Character c;

        /// <summary>
        /// GrabThrow sets these on the thrown victim. While thrown is set, each air frame spawns a
        /// HIT particle ahead of the victim. Land clears thrown, charges the thrower's blunt attack
        /// for knocked-down landings and then resets thrownBy. It also resets shockThrownBy to -1.
        /// </summary>
        public bool thrown;
        public int thrownBy;
        public int shockThrownBy;

        /// <summary>
        /// Lock-on juggle state. SetAirJuggle stores the target point and 0.5 s of pull time. Each
        /// air frame sets the velocity to ten times the offset to the target. airJuggleCharge
        /// builds up while the pull runs and stops the pull at 3. Both values reset on the ground.
        /// </summary>
        public Vector3 airJuggleVec;
        public float airJuggleFrame;
        public float airJuggleCharge;

        /// <summary>
        /// Lock-on dash state set by TryGroundSlide. The ground case moves from groundSlideStart
        /// toward groundSlideVec and snaps to it on crossing. Air frames zero the timer, so a slide
        /// only runs while grounded.
        /// </summary>
        public Vector3 groundSlideStart;
        public Vector3 groundSlideVec;
        public float groundSlideFrame;

        /// <summary>
        /// regenFrame counts down 10 s between regeneration and plague ticks for player characters.
        /// leechFrame is only decremented in this file.
        /// </summary>
        public float regenFrame;
        public float leechFrame;

        /// <summary>
        /// Time a creature-15 character has spent on screen. After 40 s its idle, run and sprint
        /// animations switch to escape.
        /// </summary>
        public float potatoTime;

        /// <summary>
        /// Counter window. SetupCounter opens it at 1, TryCounter caps it at 0.2, and Update
        /// decrements it every frame. While it is positive, the blockabs handlers accept attack or
        /// strong as a counter.
        /// </summary>
        public float counterFrame;
        /// <summary>
        /// Screen position of the action marker for this frame. X == -1 means no marker, and later
        /// code tests xActionVec.X &gt; -1 to see whether one was set.
        /// </summary>
        public Vector2 xActionVec;
        public int chargeUpperVictim;
        public int xActionMod;

        /// <summary>
        /// Gates DropLoot. DropLoot clears it, so one setting yields at most one drop.
        /// </summary>
        public bool hasLoot;

        /// <summary>
        /// Index of the smashable this character is pressing against with hp below 100, or -1. Move
        /// resets it on every call, so after the physics step it reflects only this frame's
        /// contact. The idle handler turns it into pickup code 2176 + index.
        /// </summary>
        int touchSmashID;

        /// <summary>
        /// Hover altitude above ground for the hover animations, clamped to 300..400 whenever those
        /// handlers run.
        /// </summary>
        public float hover;
        /// <summary>
        /// Blocks quick health use in CheckQuickHealth while positive. This file only decrements
        /// it.
        /// </summary>
        public float quickHPCooldown;

        /// <summary>
        /// Last grounded position of a player that was off platforms on valid ground, snapped to
        /// the 128-unit grid. Reland returns the player here after a deep fall.
        /// </summary>
        Vector3 safeGroundVec;

        public float charge;
        /// <summary>
        /// Charge meter for the charge moves. The chargeup handler fills it, crossing 1 triggers
        /// Discharge, and air frames clear it unless the animation is chargefly or chargebatter.
        /// </summary>
        public float overDrive;

        /// <summary>
        /// Set when a player pushes back against an automatic scroll-exit walk, and cleared once
        /// the player is back inside the walk trigger.
        /// </summary>
        public bool cancelExit;

        /// <summary>
        /// Continuous run time for a player. It drives the speed ramp in the run handler and, at 2,
        /// the automatic sprint flags.
        /// </summary>
        float sprintFrame;

        /// <summary>
        /// Button-mash escape counter. Presses add random amounts to throwOffCount and the
        /// character breaks free above 10. fThrowOffCount follows it smoothly at a rate of 10 per
        /// second. throwOffButton picks the key that counts.
        /// </summary>
        public int throwOffCount;
        public float fThrowOffCount;
        public int throwOffButton;

        /// <summary>
        /// Set to 1 in SmashLand when the last hitter's stats report stasis. It is not decremented
        /// in this file.
        /// </summary>
        public float stasis;

        //******************************

        public CharUpdate(Character c)
        {
            this.c = c;
            // Starts with no action marker, using the same -1 sentinel that Update writes each
            // frame.
            xActionVec.X = -1;
        }

        /// <summary>
        /// Advances this character by frameTime. The steps run in this order: input gathering,
        /// timers and mode effects, state physics, the animation-name handlers, screen barriers,
        /// then the animation step. Some timers use Game1.frameTime instead of the argument. The
        /// argument is scaled by the speed stat only for the final animation step.
        /// </summary>
        public void Update(float frameTime)
        {
            CharKeys charKeys = c.charKeys;
            CharAnim cAnim = c.cAnim;
            CharTrigs charTrigs = c.charTrigs;

            CharScript charScript = c.charScript;

            // Both this local map and Game1.map are used below. GetGround and TestCol come from
            // this one.
            MapEdit.map.Map map = Game1.Map();

            // Only checked inside a network session. Outside one, remote stays false, so Move
            // always pushes out of smashables and ledges use FallOff.
            bool remote = false;
            if (NetSession.IsHost() || NetSession.IsClient())
            {
                remote = IsRemoteCharacter();
            }

            Player player = null;
            // Only the four player slots have a Player. It can still be null, and most uses below
            // check for that.
            if (c.ID < 4) player = Game1.gamerPlayerMap.GetPlayer(c);

            MonsterEdit.monsters.MonsterDef cMon = Game1.monsterMgr.GetMonsterDef(c.monsterDef);

            // An escaping defeated character pays out its achievement and loot while still alive.
            // DropLoot clears hasLoot, so this runs only once.
            if (c.defeatedEscapingMode != 0 && hasLoot)
            {
                TryKillAchievement();
                DropLoot();
            }

            // Non-player characters do nothing at all during transition values 2 and 7. Even their
            // animation does not advance, because the return skips everything below.
            if (c.ID >= 4)
            {
                int trans = Game1.map.transMgr.trans;
                if (trans == 2 || trans == 7)
                {
                    return;
                }
            }

            if (c.spawnFrame < 1)
            {
                // spawnFrame ramps from 0 to 1 over one second of frameTime and is clamped at 1.
                c.spawnFrame += frameTime;
                if (c.spawnFrame > 1) c.spawnFrame = 1;
            }

            if (c.bittenCooldown > 0)
            {
                c.bittenCooldown -= frameTime;
            }

            // Minion countdown. The integer compare of value × 60 before and after changes once
            // per 1/60 s of countdown; for example, 2.000 to 1.983 goes from 120 to 118. On each
            // such change a charmed non-player with no active jammin buff has buff 19 set again.
            if (c.minionFrame > 0)
            {
                float prevVal = c.minionFrame;
                c.minionFrame -= frameTime;
                if ((int)(prevVal * 60) != (int)(c.minionFrame * 60) && c.charmed && c.ID >= 4 && c.buffs.jamminBuff <= 0)
                {
                    // made-minion jammin.
                    c.buffs.SetBuff(19, 15);
                }
                // Expiry calls KillMinion. For an airborne non-player, KillMinion sets minionFrame
                // back to 1, so the attempt repeats a second later.
                if (c.minionFrame <= 0)
                {
                    KillMinion();
                }
            }

            // In cart mode driveFrame cycles through 0..6.28 at 2.2 per second for godzilla
            // characters and 6 per second otherwise, wrapping by subtraction.
            if (Game1.map.specialModeMgr.IsCarts())
            {
                if (c.godzilla)
                {
                    c.driveFrame += Game1.frameTime * 2.2f;
                }
                else
                {
                    c.driveFrame += Game1.frameTime * 6.0f;
                }
                if (c.driveFrame > 6.28f)
                {
                    c.driveFrame -= 6.28f;
                }
            }

            // A live car-capable character on the highway, or in brooms while the broom is down,
            // cycles driveFrame at 5 per second. Good-guy cars also emit a HIT particle at
            // carWidth ahead and 100..200 up each frame unless they are in carhit.
            if ((Game1.map.specialModeMgr.IsHighway() || (Game1.map.specialModeMgr.IsBrooms() && Game1.map.specialModeMgr.GetBroomDown())) && cAnim.canCar && c.hp >= 0)
            {
                c.driveFrame += Game1.frameTime * 5.0f;
                if (c.driveFrame > 6.28f)
                {
                    c.driveFrame -= 6.28f;
                }

                if (c.team == Character.Team.GoodGuys)
                {
                    if (c.cAnim.animName != "carhit") Game1.pMan.AddParticle(ParticleCatalog.HIT, c.loc + new Vector3(c.carWidth, 0, Rand.GetRandomFloat(100, 200)), new Vector3(1, 0, 0), 0, 0, 18, c.ID);
                }
            }

            if (quickHPCooldown > 0)
            {
                quickHPCooldown -= Game1.frameTime;
            }

            // godzillaInFrame decays at 2 per second, and creature 10 shakes the screen while it
            // decays. After death the screen keeps shaking, and after 10 s of godzillaDieFrame the
            // character is removed through KillSetExistsFalse, which pays the killer's score.
            if (c.godzilla)
            {
                if (c.godzillaInFrame > 0)
                {
                    c.godzillaInFrame -= Game1.frameTime * 2.0f;

                    if (c.creature == 10)
                    {
                        QuakeManager.SetQuake(0.4f);
                    }
                }
                if (c.hp < 0)
                {
                    QuakeManager.SetQuake(0.4f);

                    c.godzillaDieFrame += Game1.frameTime;
                    if (c.godzillaDieFrame > 10)
                    {
                        c.charUpdate.KillSetExistsFalse();
                    }
                }
            }

            // Cleared every frame. Players may get a marker from the special mode first, and the
            // animation handlers further down can replace it.
            xActionVec.X = -1;
            if (c.ID < 4)
            {
                xActionMod = X_ACTION_X;
                xActionVec = Game1.map.specialModeMgr.GetXActionVec(c);
                // While executing, the player is pulled toward executingLoc by frameTime × 10 of
                // the remaining gap. At 1/60 s that is 16.7 % per frame, an exponential approach.
                // At frameTime of 0.1 s or more the clamp to 1 snaps straight to the spot.
                if (c.executing > -1)
                {
                    float pct = frameTime * 10;
                    if (pct > 1) pct = 1;
                    Move((c.executingLoc - c.loc) * pct, remote);
                }

                // When the mode forbids the inventory, all five panels are closed so none stays
                // open.
                if (player != null && !Game1.map.specialModeMgr.CanShowInv(c))
                {
                    if (player.squiddlus.active)
                    {
                        player.squiddlus.active = false;
                    }
                    if (player.camPhone.active)
                    {
                        player.camPhone.active = false;
                    }
                    if (player.email.active)
                    {
                        player.email.active = false;
                    }
                    if (player.levUp.active)
                    {
                        player.levUp.active = false;
                    }
                    if (player.inv.active)
                    {
                        player.inv.active = false;
                    }
                }

                // Runs while hurt or while the plague relic is active. Every 10 s regeneration
                // queues a deferred heal of regen × maxHP × 0.05; for example, regen 2 with 200
                // max HP gives 20. DoDeferredUp skips zero heals.
                if (c.hp < c.GetMaxHP() || c.stats.relics.GetPlague())
                {
                    regenFrame -= Game1.frameTime;
                    if (regenFrame <= 0)
                    {
                        regenFrame = 10;

                        if (c.hp < c.GetMaxHP())
                        {
                            DoDeferredUp(0, c.stats.relics.GetRegen() * c.GetMaxHP() * 0.05f);
                        }

                        if (c.stats.relics.GetPlague())
                        {
                            // Plague hits enemy-slot characters of another team that are not dying
                            // and not in escape mode 2, within a 400-unit box in X and Y. Each
                            // gets buff 2 set five times with the magic stat as its value.
                            for (int i = 4; i < Game1.character.Length; i++)
                            {
                                if (!Game1.character[i].exists) continue;
                                if (Game1.character[i].team == c.team) continue;
                                if (Game1.character[i].dyingFrame > 0) continue;
                                if (Game1.character[i].defeatedEscapingMode == 2) continue;
                                Vector3 dis = Game1.character[i].loc - c.loc;
                                if (dis.X > -400 && dis.X < 400 && dis.Y > -400 && dis.Y < 400)
                                {
                                    for (int j = 0; j < 5; j++)
                                    {
                                        Game1.character[i].buffs.SetBuff(2, c.stats.GetAwesomeMagic());
                                    }
                                }
                            }
                        }
                    }
                }

                if (leechFrame > 0)
                {
                    leechFrame -= Game1.frameTime;
                }
            }

            // Debug recording and net-fighter modes take player slots off the controller and give
            // them AI definition 2. Recording mode starts at slot 1, so slot 0 keeps its
            // controller. Net-fighter starts at -1, so all four slots are covered. With recording
            // camera 1 the AI walks toward the map's right edge at xSize × 1280.
            if ((DebugMgr.vidRecordMode || DebugMgr.netFighter))
            {
                int start=0;
                if (DebugMgr.netFighter) start = -1;
                if (c.ID > start && c.ID < 4)
                {
                    c.controlIdx = -1;

                    c.charAI.aiDef = 2;
                    if (DebugCam.vidRecordCam == 1)
                    {
                        c.charAI.job = 18;
                        c.charAI.vtarg.X = map.xSize * 1280f;
                    }
                }
            }

            if (c.creature == 15)
            {
                // tempTime and potatoTime bracket this frame's increment. A glint particle spawns
                // whenever the count of 1/30 s steps changes, about 30 per second of on-screen
                // time.
                float tempTime = potatoTime;

                Vector2 po = ScrollManager.GetScreenLoc(c.loc, 0);
                if (po.X > 0 && po.X < ScrollManager.screenSize.X)
                {
                    potatoTime += Game1.frameTime;
                    if (potatoTime > 40.0f)
                    {
                        switch (cAnim.animName)
                        {
                            case "idle":
                            case "run":
                            case "sprint":
                                cAnim.SetAnimation("escape");
                                break;
                            default:
                                break;
                        }
                    }

                    if ((int)(tempTime * 30.0f) != (int)(potatoTime * 30.0f))
                    {
                        Game1.pMan.AddParticle(ParticleCatalog.TREASURE_GLINT, c.loc + Rand.GetRandomVec3(-60, 60, 5, 50, 10, 180), new Vector3(), Rand.GetRandomFloat(.1f, 1), 0, 0, c.ID);
                    }
                }

                // Once lifted above Z 2000 the character is removed outright and the rest of the
                // update is skipped. No score is paid, because KillSetExistsFalse is not called.
                if (c.loc.Z > 2000.0f)
                {
                    c.exists = false;
                    return;
                }
            }

            if (c.controlIdx > -1 && !c.charmed)
            {
                // Player-controlled and not charmed. The special-mode move code chosen below
                // replaces, filters or reads the controller keys.
                int specialCharMove = Game1.map.specialModeMgr.GetSpecialCharMove(c.ID);
                // During transition 1 a player walking right off the map still has the real keys
                // read, only to detect a left press. Left pulls the player back inside the right
                // edge and sets cancelExit. The default branch below then overwrites the keys with
                // a forced right walk.
                if (Game1.map.transMgr.trans == 1)
                {
                    if (Game1.map.transMgr.GetMoveRight(c))
                    {
                        charKeys.Update(c.controlIdx);
                        if (charKeys.keyLeft)
                        {
                            if (c.loc.X > Game1.Map().xSize * 1280.0f)
                            {
                                c.loc.X = Game1.Map().xSize * 1280.0f;
                            }
                            cancelExit = true;
                        }
                    }
                    if (c.loc.X <= Game1.map.transMgr.GetWalkTriggerRightX())
                    {
                        cancelExit = false;
                    }
                }

                // Mirror of the right-exit case for transition 6: a right press clamps X to 0 and
                // sets cancelExit.
                if (Game1.map.transMgr.trans == 6)
                {
                    if (Game1.map.transMgr.GetMoveLeft(c))
                    {
                        charKeys.Update(c.controlIdx);
                        if (charKeys.keyRight)
                        {
                            if (c.loc.X < 0)
                            {
                                c.loc.X = 0;
                            }
                            cancelExit = true;
                        }
                    }
                    if (c.loc.X >= Game1.map.transMgr.GetWalkTriggerLeftX())
                    {
                        cancelExit = false;
                    }
                }

                if (Game1.map.specialModeMgr.GetSlowDown())
                {
                    charKeys.keySprintLeft = false;
                    charKeys.keySprintRight = false;
                }

                // Special-mode input overrides. Codes 1, 8 and 9 force right, plus up or down.
                // Code 3 gives no input. Codes 6 and 7 force up or down. Code 5 feeds the real
                // keys to the shooter, allows quick health, then clears the keys so the character
                // does nothing else. Code 4 clears input only while a skate path with a first node
                // exists. Anything else uses transition walks or the controller.
                switch (specialCharMove)
                {
                    case 1:
                        charKeys.Clear();
                        charKeys.keyRight = true;
                        break;
                    case 8:
                        charKeys.Clear();
                        charKeys.keyRight = true;
                        charKeys.keyUp = true;
                        break;
                    case 9:
                        charKeys.Clear();
                        charKeys.keyRight = true;
                        charKeys.keyDown = true;
                        break;
                    case 3:
                        charKeys.Clear();
                        break;
                    case 6:
                        charKeys.Clear();
                        charKeys.keyUp = true;
                        break;
                    case 7:
                        charKeys.Clear();
                        charKeys.keyDown = true;
                        break;
                    case 5:
                        // Shooter mode reads the controller into the special-mode shooter with
                        // value 25. Clearing afterwards keeps the same presses from also driving
                        // the character's own animation handlers this frame.
                        charKeys.Update(c.controlIdx);
                        Game1.map.specialModeMgr.SetShooter(c.ID, charKeys, 25);
                        if (c.ID < 4)
                        {
                            CheckQuickHealth(charKeys, player, true);
                        }
                        charKeys.Clear();
                        break;
                    case 4:
                        if (map.sequenceMgr.skate != null && map.sequenceMgr.skate.node.Count > 0 && map.sequenceMgr.skate.node[0] != null)
                        {
                            charKeys.Clear();
                        }
                        break;
                    default:
                        // Transition walks override the controller completely and reset
                        // sprintFrame, so a player never enters a new screen already sprinting.
                        // Transition 5 freezes input instead.
                        if (Game1.map.transMgr.GetMoveRight(c))
                        {
                            charKeys.Clear();
                            charKeys.keyRight = true;
                            sprintFrame = 0;
                        }
                        else if (Game1.map.transMgr.GetMoveLeft(c))
                        {
                            charKeys.Clear();
                            charKeys.keyLeft = true;
                            sprintFrame = 0;
                        }
                        else if (Game1.map.transMgr.trans == 5)
                        {
                            charKeys.Clear();
                        }
                        else
                        {
                            charKeys.Update(c.controlIdx);

                            // this tells us to use the camphone with the directional pad
                            bool modal = NetSession.IsActive();
                            // While any panel is open, the phone, camphone, email and levup
                            // buttons become tap directions, and the D-pad writes keyMove. This
                            // lets the same buttons navigate the open panel.
                            if ((charKeys.keyPhone || charKeys.keyCamPhone || charKeys.keyEmail || charKeys.keyLevup || charKeys.keyDPadLeft || charKeys.keyDPadRight || charKeys.keyDPadUp || charKeys.keyDPadDown) && player != null && (player.email.active || player.camPhone.active || player.squiddlus.active || player.levUp.active || player.inv.active))
                            {
                                if (charKeys.keyPhone)
                                {
                                    charKeys.keyPhone = false;
                                    charKeys.keyTapUp = true;
                                }
                                if (charKeys.keyCamPhone)
                                {
                                    charKeys.keyCamPhone = false;
                                    charKeys.keyTapDown = true;
                                }
                                if (charKeys.keyEmail)
                                {
                                    charKeys.keyEmail = false;
                                    charKeys.keyTapRight = true;
                                }
                                if (charKeys.keyLevup)
                                {
                                    charKeys.keyLevup = false;
                                    charKeys.keyTapLeft = true;
                                }

                                if (charKeys.keyDPadLeft)
                                    charKeys.keyMove.X = -1;

                                if (charKeys.keyDPadRight)
                                    charKeys.keyMove.X = 1;

                                if (charKeys.keyDPadUp)
                                    charKeys.keyMove.Y = -1;

                                if (charKeys.keyDPadDown)
                                    charKeys.keyMove.Y = 1;
                            }

                            // drunk spillover
                            if (c.buffs.drunkBuff)
                            {
                                // The drunk buff swaps a light attack for a strong one, or the
                                // reverse, with 50 % odds per pressed frame. It never applies
                                // while the inventory is open. Because of the else-if, a frame
                                // with both keys only ever rolls the attack swap.
                                bool doDrunk = true;
                                if (player != null && player.inv.active)
                                {
                                    doDrunk = false;
                                }
                                if (doDrunk)
                                {
                                    if (charKeys.keyAttack)
                                    {
                                        if (Rand.CoinToss(0.5f))
                                        {
                                            charKeys.keyAttack = false;
                                            charKeys.keyStrong = true;
                                        }
                                    }
                                    else if (charKeys.keyStrong)
                                    {
                                        if (Rand.CoinToss(0.5f))
                                        {
                                            charKeys.keyStrong = false;
                                            charKeys.keyAttack = true;
                                        }
                                    }
                                }
                            }


                            // On the highway, player input cannot move further right than X 1500.
                            if (Game1.map.specialModeMgr.IsHighway() && c.loc.X > 1500f)
                            {
                                charKeys.keyRight = false;
                            }

                            if (c.ID < 4 && player != null)
                            {
                                // Shopping or phone use blocks attack and strong, and an ongoing
                                // pickup blocks jump. This keeps those actions from firing from
                                // the same buttons.
                                if (player.GetShoppingOrCheckingPhone())
                                {
                                    charKeys.keyAttack = false;
                                    charKeys.keyStrong = false;
                                }
                                if (player.pickup.PickingUp())
                                {
                                    charKeys.keyJump = false;
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                // Not controlled, or charmed. Remote characters only mirror shooter input and run
                // the to-and-fro ghost AI entry 21 locally. Their other inputs arrive through the
                // network.
                if (IsRemoteCharacter())
                {
                    if (c.ID < 4 && Game1.map.specialModeMgr.GetSpecialCharMove(c.ID) == 5)
                    {
                        Game1.map.specialModeMgr.SetShooter(c.ID, charKeys, 25);
                    }

                    if (c.charAI.job == AI.JOB_GHOST_TO_AND_FRO)
                    {
                        AICatalog.catalog[21].Update(c.charAI);
                    }
                }
                else
                {
                    // Local AI runs unless the mode blocks AI, with the running-man job allowed
                    // through. Eye-frozen or not-yet-aggroed characters get empty input instead.
                    if (!Game1.map.specialModeMgr.GetAIBlocked() || (c.charAI.job == AI.JOB_RUNNING_MAN))
                    {
                        if (c.buffs.eyeFrozen || !c.aggrod)
                        {
                            c.charKeys.Clear();
                            // Aggro starts when any existing player is inside a 400-unit box in X
                            // and Y. The AI then starts updating from the next frame.
                            if (!c.aggrod)
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    if (Game1.character[i].exists)
                                    {
                                        Vector3 dis = Game1.character[i].loc - c.loc;
                                        if (dis.X < 400 && dis.X > -400 && dis.Y > -400 && dis.Y < 400)
                                        {
                                            c.aggrod = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (c.charAI.aiDef != 0)
                            {
                                c.charAI.Update();
                            }
                        }
                    }
                }
            }

            if (c.defeatedEscapingMode == 1)
            {
                // go right!
                c.charKeys.Clear();
                // Escape mode 1 overrides every input source with a walk to the right.
                c.charKeys.keyRight = true;
            }

            // A held chainsaw plays its idle sound every 1.5 s except during the pickupx
            // animation. chainFrame is zeroed without a chainsaw, so the sound plays on the first
            // frame one is held.
            if (Game1.weapons.IsChainsaw(c.weapon))
            {
                if (c.cAnim.animName != "pickupx")
                {
                    c.chainFrame -= frameTime;
                    if (c.chainFrame <= 0)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "chainidle");
                        c.chainFrame = 1.5f;
                    }
                }
            }
            else
            {
                c.chainFrame = 0;
            }

            if (c.shottyFrame > 0)
            {
                c.shottyFrame -= Game1.frameTime;
            }

            // A character with flags that died this way sets its map-script flag and tries its
            // kill achievement once. Clearing flags prevents a repeat on later frames.
            if (c.hp < 0 && c.flags != null)
            {
                IniParser.FileIniDataParser parser = new IniParser.FileIniDataParser();
                IniParser.Model.IniData mdata = parser.ReadFile("Revamp_Configuration.ini");
                bool paxDemo = Boolean.Parse(mdata["Gameplay"]["PaxDemoMode"]);

                TryKillAchievement();

                Game1.map.mapScript.SetFlag(c.flags);

                c.flags = null;
            }

            // Blockers flip blockMode between 0 and 1 every 0.5 to 1 s.
            if (c.blocker)
            {
                c.aiBlockFrame -= Game1.frameTime;
                if (c.aiBlockFrame < 0)
                {
                    c.blockMode = (c.blockMode + 1) % 2;
                    c.aiBlockFrame = Rand.GetRandomFloat(.5f, 1);
                }
            }

            if (c.aiCounterFrame > 0)
            {
                c.aiCounterFrame -= Game1.frameTime;
            }

            if (c.aiCounterRest > 0)
            {
                c.aiCounterRest -= Game1.frameTime;
            }

            // Big enemies alternate bigMode every 1 to 5 s. Entering mode 0 adds 0 to 3 s for
            // minibosses or 1 to 4 s for elites; for example, an elite's mode 0 lasts 2 to 9 s in
            // total.
            if (c.boss || c.miniboss || c.elite)
            {
                c.bigToughTime -= frameTime;
                if (c.bigToughTime <= 0)
                {
                    c.bigToughTime = Rand.GetRandomFloat(1, 5);
                    c.bigMode = (c.bigMode + 1) % 2;
                    if (c.miniboss && c.bigMode == 0)
                    {
                        c.bigToughTime += Rand.GetRandomFloat(0, 3);
                    }
                    if (c.elite && c.bigMode == 0)
                    {
                        c.bigToughTime += Rand.GetRandomFloat(1, 4);
                    }
                }
            }
            else
            {
                // Ordinary characters cap their remaining mode-1 time at bigToughLim, then add a
                // new 1 to 10 s period. Using += keeps any overshoot below zero.
                if (c.bigMode == 1)
                {
                    if (c.bigToughTime > c.bigToughLim) c.bigToughTime = c.bigToughLim;
                }
                c.bigToughTime -= frameTime;
                if (c.bigToughTime <= 0)
                {
                    c.bigToughTime += Rand.GetRandomFloat(1, 10);
                    c.bigMode = (c.bigMode + 1) % 2;
                }
            }

            // dyingFrame counts up once set to 1 elsewhere, so the test below fires one second
            // later. Player characters on the highway are then removed. Otherwise they drift at
            // 300 per second back from within 300 units of either map edge. Non-players call
            // KillMe, which on a client waits for the host.
            if (c.dyingFrame > 0)
            {
                c.dyingFrame += frameTime;

                if (c.dyingFrame > 2)
                {
                    if (c.ID < 4)
                    {
                        if (Game1.map.specialModeMgr.IsHighway())
                        {
                            KillSetExistsFalse();
                        }

                        if (c.loc.X < 300f)
                        {
                            c.loc.X += Game1.frameTime * 300;
                        }
                        if (c.loc.X > Game1.Map().xSize * 1280f - 300f)
                        {
                            c.loc.X -= Game1.frameTime * 300;
                        }
                    }
                    else
                    {
                        KillMe(false);
                    }
                }
            }

            // Guards against an animation index past the end of the current definition, for
            // example after defIdx changes. The animation resets to 0, key 0.
            if (cAnim.anim >= Game1.charDef[c.defIdx].GetAnimationArray().Length)
            {
                cAnim.anim = 0; cAnim.key = 0;
            }

            c.continuousFrame -= frameTime;

            // Continuous triggers fire on a fixed cadence: every 0.05 s, or every 0.1 s when more
            // than 200 particles exist. This limits particle spawning under load.
            if (c.continuousFrame <= 0)
            {
                // The 0.05 s or 0.1 s period restarts from this frame, not from the overshoot.
                c.continuousFrame = 0.05f;
                if (Game1.pMan.totalParticles > 200)
                {
                    c.continuousFrame = 0.1f;
                }
                // Clamps the key to the last keyframe so the frame lookup below stays in range.
                if (cAnim.key >= Game1.charDef[c.defIdx].GetAnimation(cAnim.anim).keyFrame.Length)
                {
                    cAnim.key = (ushort)(Game1.charDef[c.defIdx].GetAnimation(cAnim.anim).keyFrame.Length - 1);
                }

                try
                {
                    charTrigs.UpdateTrigs(c.loc, c.size, c.face, Game1.charDef[c.defIdx].GetAnimation(cAnim.anim).keyFrame[cAnim.key].frameRef, c, c.ID, true, false);
                }
                catch
                {
                    // Changing creatures can happen here.
                }
            }

            if (c.canPods)
            {
                // Pods are updated only for characters flagged canPods.
                charTrigs.UpdatePods(c);
            }

            // sprayRot cycles through 0..6.28 at 3 per second.
            c.sprayRot += frameTime * 3;
            if (c.sprayRot > 6.28f)
            {
                c.sprayRot -= 6.28f;
            }

            if (c.grabbing > -1)
            {
                // A grabber repositions its victim from the current keyframe every frame, before
                // physics moves the grabber.
                c.charTrigs.UpdateGrabbedLoc(c.loc, c.size, c.face, Game1.charDef[c.defIdx].GetAnimation(cAnim.anim).keyFrame[cAnim.key].frameRef, c, c.ID);
            }

            // Runs after input is settled, so animation gotos see this frame's final keys.
            charScript.UpdateGotos(c, charKeys);

            Vector3 lastloc = new Vector3();

            // Position before physics. Splash detection, ledge rollback and the player screen
            // barriers at the end all compare against it.
            lastloc = c.loc;

            // A grabbed blocker drops its guard. If the grabber no longer points back at this
            // character, or no longer exists, the victim is released into the air.
            if (c.grabbedBy > -1)
            {
                if (c.blocker)
                {
                    c.blockMode = 0;
                    c.aiBlockFrame = 1;
                }
                if (Game1.character[c.grabbedBy].grabbing != c.ID || !Game1.character[c.grabbedBy].exists)
                {
                    DegrabbedBy();
                }
            }

            // Broom animations are barred from normal falling. Z is clamped to 0..900 and players
            // are steered toward X 1400 instead. Surf mode lifts the bar.
            bool barred = (cAnim.animName == "broomidle" || cAnim.animName == "broomhit" || cAnim.animName == "broomatk" || cAnim.animName == "rbroomidle" || cAnim.animName == "rbroomhit" || cAnim.animName == "rbroomatk");
            if (barred && Game1.map.specialModeMgr.IsSurf()) barred = false;
            // Runs before physics. A godzilla truck outside cart mode has its velocity zeroed
            // there every frame.
            CartTruckCheck();

            //state = 0 on the ground
            switch (c.state)
            {
                // Air state. The character moves by velocity first, then gravity changes the
                // velocity for the next frame. Any platform link is dropped.
                case 1:
                    Move(c.traj * frameTime, remote);
                    if (c.platform > -1) c.platform = -1;
                    // Charge carries only into chargefly and chargebatter. Any other airborne
                    // animation spends a full charge through Discharge and resets it.
                    if (overDrive > 0)
                    {
                        switch (cAnim.animName)
                        {
                            case "chargefly":
                            case "chargebatter":
                                break;
                            default:
                                if (overDrive >= 1)
                                {
                                    Discharge();
                                }
                                overDrive = 0;
                                break;
                        }
                    }
                    // Gravity depends on the mode: 700 per second² for brooms with the broom up
                    // and shark shooter, 4000 for carts and surf, 400 for funleashed. Otherwise it
                    // is 6000 × map gravity, dropping to 2000 near the apex (|traj.Z| < 150) when
                    // more than 150 above ground; a character rising at 100 per second 500 units
                    // up gets the lighter pull.
                    if (!barred)
                    {
                        if (Game1.map.specialModeMgr.IsBrooms() && c.hp >= 0 && !Game1.map.specialModeMgr.GetBroomDown())
                        {
                            c.traj.Z -= 700 * frameTime;
                        }
                        else if (Game1.map.specialModeMgr.IsSharkShooter() && c.hp >= 0)
                        {
                            c.traj.Z -= 700 * frameTime;
                        }
                        else if (Game1.map.specialModeMgr.IsCarts())
                        {
                            c.traj.Z -= 4000 * frameTime;
                        }
                        else if (Game1.map.specialModeMgr.IsSurf())
                        {
                            c.traj.Z -= 4000 * frameTime;
                        }
                        else if (Game1.map.specialModeMgr.IsFunleashed())
                        {
                            c.traj.Z -= 400 * frameTime;
                        }
                        else if (c.traj.Z < 150 && c.traj.Z > -150)
                        {
                            if (c.loc.Z - map.GetGround(c.loc) > 150)
                            {
                                // We're flying, give less gravity.
                                c.traj.Z -= 2000 * frameTime * Game1.map.gravity;
                            }
                            else
                            {
                                // We're almost on the ground, normal gravity.
                                c.traj.Z -= 6000 * frameTime * Game1.map.gravity;
                            }
                        }
                        else
                        {
                            c.traj.Z -= 6000 * frameTime * Game1.map.gravity;
                        }
                    }

                    groundSlideFrame = 0;
                    // Juggle pull. The velocity becomes ten times the offset to airJuggleVec; 30
                    // units away gives 300 per second. When the timer runs out the velocity is
                    // zeroed, leaving the character hanging. Bosses, minibosses and elites have
                    // their timer zeroed first, so they get zero velocity in the same frame.
                    if (airJuggleFrame > 0 && airJuggleCharge < 3)
                    {
                        if (c.boss || c.miniboss || c.elite)
                        {
                            airJuggleFrame = 0;
                        }
                        airJuggleFrame -= Game1.frameTime;
                        c.traj = (airJuggleVec - c.loc) * 10;
                        if (airJuggleFrame <= 0) c.traj = new Vector3();

                        // Charge grows by real time and ends further juggling once it reaches 3. A
                        // wallspiked hit resets it.
                        airJuggleCharge += Game1.frameTime;
                        if (cAnim.animName == "wallspiked") airJuggleCharge = 0;
                    }

                    if (thrown)
                    {
                        // The HIT particle sits 100 units ahead in the direction of horizontal
                        // travel, with values 0, 0, 46 and owner c.ID.
                        Game1.pMan.AddParticle(ParticleCatalog.HIT, c.loc + new Vector3((c.traj.X > 0 ? 1.0f : -1.0f) * 100.0f, 0, 0), 
                            new Vector3((c.traj.X > 0 ? 1.0f : -1.0f), 0, 0), 
                            0, 0, 46, c.ID);
                    }

                    // A rising knockback hit turns into the mid-air pose once upward speed falls
                    // below 100.
                    if (cAnim.animName == "jhit" && c.traj.Z < 100)
                    {
                        cAnim.SetAnimation("jmid");
                    }

                    // Knocked-down characters with a last hitter are checked against map hazards,
                    // but not while a juggle pull holds them.
                    if ((cAnim.animName == "jhit" || cAnim.animName == "jmid" || cAnim.animName == "jfall") && c.lastHitBy > -1)
                    {
                        if (c.charUpdate.airJuggleFrame <= 0)
                        {
                            Game1.map.hazards.CheckHit(c);
                        }
                    }

                    // Creature 10 stays on the floor plane with no velocity, even in the air
                    // state.
                    if (c.creature == 10)
                    {
                        c.loc.Z = 0;
                        c.traj = new Vector3();
                    }

                    if (Game1.map.specialModeMgr.IsBrooms() && !c.godzilla)
                    {
                        // With the broom down, player characters descend at 500 per second to Z 0.
                        if (Game1.map.specialModeMgr.GetBroomDown())
                        {
                            if (c.ID < 4 && c.loc.Z > 0)
                            {
                                c.loc.Z -= 500 * Game1.frameTime;
                                if (c.loc.Z < 0) c.loc.Z = 0;
                            }
                        }
                        else
                        {
                            // With the broom up and elevation above 500, Y is eased toward 1100 at
                            // 600 per second. Z rises with Y while climbing from below.
                            if (Game1.map.specialModeMgr.GetBroomsElev() > 500)
                            {
                                float aim = 1100;

                                if (c.loc.Y < aim)
                                {
                                    c.loc.Z += Game1.frameTime * 600;
                                    c.loc.Y += Game1.frameTime * 600;
                                    if (c.loc.Y > aim) c.loc.Y = aim;
                                }
                                if (c.loc.Y > aim)
                                {
                                    c.loc.Y -= Game1.frameTime * 600;
                                    if (c.loc.Y < aim) c.loc.Y = aim;
                                }
                            }
                        }
                    }

                    // Barred broom characters stay between Z 0 and 900. Player characters are
                    // pushed toward X 1400 at twice run speed: from the left in reverse brooms,
                    // from the right otherwise.
                    if (barred)
                    {
                        if (c.loc.Z < 0)
                        {
                            c.loc.Z = 0;
                        }
                        if (c.loc.Z > 900)
                        {
                            c.loc.Z = 900;
                        }
                        if (Game1.map.specialModeMgr.IsReverseBrooms())
                        {
                            if (c.ID < 4 && c.loc.X < 1400f)
                            {
                                c.loc.X += Game1.frameTime * RunSpeed() * 2;
                            }
                        }
                        else
                        {
                            if (c.ID < 4 && c.loc.X > 1400f)
                            {
                                c.loc.X -= Game1.frameTime * RunSpeed() * 2;
                            }
                        }
                    }
                    else
                    {
                        // In brooms with the broom up, birdemic and shark shooter there is no
                        // landing. A character falling below Z -500 is removed.
                        if (Game1.map.specialModeMgr.IsBrooms() && !Game1.map.specialModeMgr.GetBroomDown())
                        {
                            if (c.loc.Z < -500)
                            {
                                c.charUpdate.KillSetExistsFalse();
                            }
                        }
                        else if (Game1.map.specialModeMgr.IsBirdemic())
                        {
                            if (c.loc.Z < -500)
                            {
                                c.charUpdate.KillSetExistsFalse();
                            }
                        }

                        else if (Game1.map.specialModeMgr.IsSharkShooter())
                        {
                            if (c.loc.Z < -500)
                            {
                                c.charUpdate.KillSetExistsFalse();
                            }
                        }
                        else if (Game1.map.specialModeMgr.IsBrooms() && !Game1.map.specialModeMgr.GetBroomDown())
                        {
                            if (c.loc.Z < -500)
                            {
                                c.charUpdate.KillSetExistsFalse();
                            }
                        }
                        else if (Game1.map.specialModeMgr.IsBirdemic())
                        {
                            if (c.loc.Z < -500)
                            {
                                c.charUpdate.KillSetExistsFalse();
                            }
                        }
                        else
                        {
                            // Landing happens when below ground and not held by a grabber. A
                            // platform counts only when its top equals the ground value at this
                            // spot. Land then receives that height.
                            float ground = map.GetGround(c.loc);
                            if (c.loc.Z < ground && c.grabbedBy < 0)
                            {
                                int p = Game1.map.platformMgr.Land(c.loc);
                                if (p > -1 && Game1.map.platformMgr.GetPlatformZ(c.loc) == ground)
                                {
                                    c.platform = p;
                                    ground = Game1.map.platformMgr.GetPlatformZ(c.loc);
                                }
                                Land(ground);
                            }
                        }

                        // A splash plays once, on the frame the character crosses Z -100 going
                        // down, by comparing against lastloc.
                        if (map.waterpits && c.state == Character.STATE_AIR)
                        {
                            if (c.loc.Z < -100 && lastloc.Z >= -100)
                            {
                                // Splash.

                                Game1.pMan.MakeSplash(c.loc, 100);
                            }
                        }
                    }

                    // Below Z -1000, a player character is put back on solid ground by Reland
                    // unless the mode has no floor. A teamup self-destruct character is removed
                    // instead. Non-players other than creatures 13 and 14 start dying.
                    if (c.loc.Z < -1000)
                    {
                        if (c.ID < 4)
                        {
                            if (!Game1.map.specialModeMgr.GetNoFloor(c))
                            {
                                if (c.teamupEndSelfDestructMode)
                                {
                                    c.exists = false;
                                    // Leaves the state switch only. The rest of Update still runs
                                    // for this frame.
                                    break;
                                }

                                Reland();
                                lastloc = c.loc;
                            }
                        }
                        else
                        {
                            if (c.creature != 14 && c.creature != 13 && c.dyingFrame < 1)
                            {
                                c.dyingFrame = 1;
                            }
                        }
                    }
                    break;
                // Ground state. Juggle state resets on touchdown.
                case 0:
                    airJuggleFrame = 0;
                    airJuggleCharge = 0;

                    // Player characters off platforms on valid ground record a safe spot. X snaps
                    // to the 128-unit tile centre and Y floors to a multiple of 128; X 300 becomes
                    // 320 and Y 300 becomes 256.
                    if (c.platform < 0 && c.ID < 4)
                    {
                        if (Game1.Map().GetGround(c.loc) >= 0)
                        {
                            safeGroundVec = c.loc;
                            safeGroundVec.X = (int)(safeGroundVec.X / 128) * 128 + 64;
                            safeGroundVec.Y = (int)(safeGroundVec.Y / 128);
                            safeGroundVec.Y *= 128;
                        }
                    }

                    if (c.godzilla)
                    {
                        // A godzilla truck in cart mode probes three lanes 240 ahead, at Y -140, 0
                        // and +140, through Move. It restores its position after each probe, so
                        // only Move's side effects remain, such as cart hits on smashables.
                        if (Game1.map.specialModeMgr.IsCarts())
                        {
                            Vector3 lot = c.loc;
                            Move(new Vector3(240, -140, 0), remote);
                            c.loc = lot;

                            Move(new Vector3(240, 0, 0), remote);
                            c.loc = lot;

                            Move(new Vector3(240, 140, 0), remote);
                            c.loc = lot;
                        }
                    }
                    Vector3 lotmov = new Vector3();
                    // Dash step. The speed factor pow is 5 on the first frame, when TryGroundSlide
                    // has just set 0.1, and 1 after that. Move runs three times with the
                    // start-to-target offset × pow × frameTime; a 300-unit offset at 1/60 s moves
                    // 75 units on the first frame, then 15 per frame.
                    if (groundSlideFrame > 0)
                    {
                        c.traj.X = 0;
                        c.traj.Y = 0;

                        float pow = 5;
                        if (groundSlideFrame < .1f)
                        {
                            pow = 1;
                        }
                        else if (groundSlideFrame < .1f)
                        {
                            pow = 3;
                        }

                        for (int i = 0; i < 3; i++)
                        {
                            Game1.pMan.AddParticle(ParticleCatalog.SMOKE, c.loc, 
                                Rand.GetRandomVec3(-150, 150, -50, 50, 50, 100) + (groundSlideVec - groundSlideStart) * .5f, 
                                Rand.GetRandomFloat(.5f,1), 0, 0, c.ID);

                            lotmov = (groundSlideVec - groundSlideStart) * pow;
                            lotmov.Z = 0;
                            Move(lotmov * frameTime, remote);
                        }

                        // Crossing the target on either axis since lastloc snaps that axis onto
                        // it. This stops overshoot.
                        if ((lastloc.X < groundSlideVec.X && c.loc.X > groundSlideVec.X) || (lastloc.X > groundSlideVec.X && c.loc.X < groundSlideVec.X))
                        {
                            c.loc.X = groundSlideVec.X;
                        }
                        if ((lastloc.Y < groundSlideVec.Y && c.loc.Y > groundSlideVec.Y) || (lastloc.Y > groundSlideVec.Y && c.loc.Y < groundSlideVec.Y))
                        {
                            c.loc.Y = groundSlideVec.Y;
                        }

                        // The dash ends only when both X and Y sit exactly on the target. Until
                        // then the timer keeps counting down, and the blink stat flashes the
                        // character white, except while slowed.
                        if (c.loc.X == groundSlideVec.X && c.loc.Y == groundSlideVec.Y)
                        {
                            groundSlideFrame = 0;
                            if (c.stats.GetBlink() > 0)
                            {
                                c.draw.SetDrawWhite();
                            }
                        }
                        else
                        {
                            groundSlideFrame -= frameTime;
                            if (c.stats.GetBlink() > 0 && c.slow <= 0)
                            {
                                c.draw.SetDrawWhite();
                            }
                        }
                    }
                    else
                    {
                        // Normal ground movement by velocity when no dash is running.
                        Move(c.traj * frameTime, remote);
                    }

                    float groundy = map.GetGround(c.loc);
                    float platformZ = Game1.map.platformMgr.GetPlatformZ(c.loc);
                    // A platform whose top matches the ground here is joined when the feet are
                    // within 32 units of it. Otherwise a character linked to a platform is moved
                    // 50 units past whichever edge it crossed and unlinked.
                    if (platformZ == groundy)
                    {
                        if (groundy >= c.loc.Z - 32)
                        {
                            c.platform = Game1.map.platformMgr.Land(c.loc);
                        }
                    }
                    else
                    {
                        if (c.platform > -1)
                        {
                            if (c.loc.X > Game1.map.platformMgr.platform[c.platform].mapLoc.X + Game1.map.platformMgr.platform[c.platform].size.X / 2)
                            {
                                c.loc.X = Game1.map.platformMgr.platform[c.platform].mapLoc.X + Game1.map.platformMgr.platform[c.platform].size.X / 2 + 50;
                            }
                            if (c.loc.X < Game1.map.platformMgr.platform[c.platform].mapLoc.X - Game1.map.platformMgr.platform[c.platform].size.X / 2)
                            {
                                c.loc.X = Game1.map.platformMgr.platform[c.platform].mapLoc.X - Game1.map.platformMgr.platform[c.platform].size.X / 2 - 50;
                            }
                            c.platform = -1;
                        }
                    }

                    // More than 32 units above the ground after moving means the character walked
                    // off a ledge.
                    if (groundy < c.loc.Z - 32)
                    {
                        // falling off ledge

                        if (c.ID >= 4 && groundy < 0)
                        {
                            // A non-player over a pit, where ground is negative, retries from
                            // lastloc one axis at a time. Each axis is kept only if it lands on
                            // valid ground, so enemies slide along pit edges instead of falling
                            // in.
                            Vector3 lo = c.loc;
                            c.loc = lastloc;

                            Move(new Vector3(c.traj.X, 0, 0) * frameTime, remote);
                            if (Game1.Map().GetGround(c.loc) < 0)
                            {
                                c.loc = lo;
                            }

                            lastloc = c.loc;
                            Move(new Vector3(0, c.traj.Y, 0) * frameTime, remote);
                            if (Game1.Map().GetGround(c.loc) < 0)
                            {
                                c.loc = lo;
                            }
                        }
                        else
                        {
                            // Remote characters are snapped back, because their position comes
                            // from the network. Local ones start falling through FallOff.
                            if (remote)
                                c.loc = lastloc;
                            else
                                FallOff(lastloc);
                        }
                    }
                    else
                    {
                        // Otherwise the feet follow the terrain height.
                        c.loc.Z = map.GetGround(c.loc);
                    }

                    if (c.ID<4 && c.charDefib.active && c.charDefib.targ>-1)
                    {
                        // A player defibrillating another character matches that target's height.
                        c.loc.Z = Game1.character[c.charDefib.targ].loc.Z;
                    }

                    // Ground friction removes 3000 × map friction per second from each horizontal
                    // axis and never flips the sign.
                    if (c.traj.X > 0)
                    {
                        c.traj.X -= 3000 * frameTime * Game1.map.friction;
                        if (c.traj.X < 0) c.traj.X = 0;
                    }
                    if (c.traj.X < 0)
                    {
                        c.traj.X += 3000 * frameTime * Game1.map.friction;
                        if (c.traj.X > 0) c.traj.X = 0;
                    }

                    if (c.traj.Y > 0)
                    {
                        c.traj.Y -= 3000 * frameTime * Game1.map.friction;
                        if (c.traj.Y < 0) c.traj.Y = 0;
                    }
                    if (c.traj.Y < 0)
                    {
                        c.traj.Y += 3000 * frameTime * Game1.map.friction;
                        if (c.traj.Y > 0) c.traj.Y = 0;
                    }
                    // On the highway, characters that are not cars, or are dead, scroll left with
                    // the road. Bosses move at a quarter of road speed, face right, and start
                    // dying once past X 550.
                    if (Game1.map.specialModeMgr.IsHighway() && (!cAnim.canCar || c.hp < 0))
                    {
                        if (c.boss)
                        {
                            c.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime * 0.25f;

                            c.face = 1;
                            if (c.loc.X < 550 && c.dyingFrame <= 0) c.dyingFrame = 1f;
                        }
                        else
                        {
                            c.loc.X -= Game1.map.specialModeMgr.HighwaySpeed() * Game1.frameTime;
                            if (c.loc.X < -50 && c.dyingFrame <= 0)
                            {
                                // Counts existing characters in the non-player slots. With fewer
                                // than two, the one leaving on the left dies. Otherwise it jumps
                                // 3000 units ahead to reappear.
                                int playerCount = 0;
                                for (int i = 4; i < Game1.character.Length; i++)
                                {
                                    if (Game1.character[i].exists) playerCount++;
                                }
                                if (playerCount < 2)
                                {
                                    c.dyingFrame = 1;
                                }
                                else
                                {
                                    c.loc.X += 3000;
                                }
                            }
                        }
                    }
                    break;
            }

            // Blocking is recomputed each frame. Only the block-related handlers below set it
            // again.
            c.blocking = false;
            if (c.charDefib != null) c.charDefib.Update(player);
            if (c.charInk != null) c.charInk.Update(player);
            if (c.charTeamup != null) c.charTeamup.Update();

            bool check = false;
            if (c.ID < 4)
            {
                if (player != null)
                {
                    // While the player checks the inventory, the idle family of handlers forces
                    // plain idle.
                    check = player.GetCheckingInv();
                }
                // Letting go of left and right, modes without sprint or jump, and remote player
                // characters in a network session all reset the run ramp.
                if (!charKeys.keyLeft && !charKeys.keyRight)
                {
                    sprintFrame = 0;
                }
                if (Game1.map.specialModeMgr.GetNoSprintOrJump())
                {
                    sprintFrame = 0;
                }

                if ((NetSession.IsHost() || NetSession.IsClient()) && c.charUpdate.IsRemoteCharacter())
                {
                    sprintFrame = 0;
                }

                // Auto-sprint. The run handler adds to sprintFrame at double rate once it passes
                // 1, so holding a direction sets the sprint flags after about 1.5 s.
                if (sprintFrame > 1 && sprintFrame >= 2)
                {
                    if (charKeys.keyLeft)
                    {
                        charKeys.keySprintLeft = true;
                    }
                    if (charKeys.keyRight)
                    {
                        charKeys.keySprintRight = true;
                    }
                }
            }
            else
            {
                sprintFrame = 0;
            }

            // Clears the executed link when the executioner no longer names this character.
            if (c.executed > -1)
            {
                if (Game1.character[c.executed].executing != c.ID)
                {
                    c.executed = -1;
                }
            }

            //ANIMS
            switch (cAnim.animName)
            {
                // Counter stance. It drops to idle once aiCounterFrame expires and faces the AI
                // target. Movement runs at half run speed on both axes.
                case "counteridle":
                case "counterrun":
                    if (c.aiCounterFrame <= 0)
                    {
                        cAnim.SetAnimation("idle");
                        break;
                    }
                    if (c.charAI.targ > -1)
                    {
                        if (c.loc.X > Game1.character[c.charAI.targ].loc.X)
                        {
                            c.face = 0;
                        }
                        if (c.loc.X < Game1.character[c.charAI.targ].loc.X)
                        {
                            c.face = 1;
                        }
                    }
                    if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown || charKeys.keySprintRight || charKeys.keySprintLeft)
                    {
                        cAnim.SetAnimation("counterrun");

                        float kin = .5f;
                        float kin2 = .5f;
                        if (charKeys.keyLeft || charKeys.keySprintLeft)
                        {
                            c.traj.X = -RunSpeed() * kin;
                        }
                        if (charKeys.keyRight || charKeys.keySprintRight)
                        {
                            c.traj.X = RunSpeed() * kin;
                        }

                        if (charKeys.keyUp)
                        {
                            c.traj.Y = -RunSpeed() * kin2;
                        }
                        if (charKeys.keyDown)
                        {
                            c.traj.Y = RunSpeed() * kin2;
                        }
                    }
                    else
                    {
                        cAnim.SetAnimation("counteridle");
                    }
                    break;
                case "grab":
                case "grabrun":
                    // An AI grabber (not controlled, team other than 0) always attacks and never
                    // walks while grabbing.
                    if (c.controlIdx < 0 && c.team != 0)
                    {
                        charKeys.keyAttack = true;
                        charKeys.keyLeft = false;
                        charKeys.keyRight = false;
                        charKeys.keySprintLeft = false;
                        charKeys.keySprintRight = false;
                    }
                    if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown || charKeys.keySprintRight || charKeys.keySprintLeft)
                    {
                        cAnim.SetAnimation("grabrun");
                        if (charKeys.keyLeft || charKeys.keySprintLeft)
                        {
                            c.face = 0;
                        }
                        if (charKeys.keyRight || charKeys.keySprintRight)
                        {
                            c.face = 1;
                        }
                        // Walking while grabbing uses 0.6 × run speed on X and 0.5 on Y. defIdx 3
                        // moves faster, at 0.9 and 0.65.
                        float chin = .6f;
                        float lin = .5f;
                        if (c.defIdx == 3)
                        {
                            chin = .9f;
                            lin = .65f;
                        }
                        if (charKeys.keyLeft || charKeys.keySprintLeft)
                        {
                            c.traj.X = -RunSpeed() * chin;
                        }
                        if (charKeys.keyRight || charKeys.keySprintRight)
                        {
                            c.traj.X = RunSpeed() * chin;
                        }

                        if (charKeys.keyUp)
                        {
                            c.traj.Y = -RunSpeed() * lin;
                        }
                        if (charKeys.keyDown)
                        {
                            c.traj.Y = RunSpeed() * lin;
                        }
                    }
                    else
                    {
                        if (cAnim.canGrab) cAnim.SetAnimation("grab");
                    }

                    if (charKeys.keyAttack)
                    {
                        if (cAnim.canGrab) cAnim.SetAnimation("grabatk");
                    }
                    if (charKeys.keyJump)
                    {
                        if (cAnim.canGrab) cAnim.SetAnimation("jgrab");
                    }
                    // With unlock 13, a victim that can be heart-ripped and is below a quarter of
                    // max HP shows a B marker 100 ahead and 100 up. For example, 39 HP of 160
                    // qualifies because 160/4 is 40.
                    if (c.grabbing > -1 && c.ID<4 && player != null && player.levUp.unlock[13] && Game1.character[c.grabbing].cAnim.canHeartRipped && Game1.character[c.grabbing].hp < Game1.character[c.grabbing].GetMaxHP()/4)
                    {
                        xActionVec = ScrollManager.GetScreenLoc(c.loc + new Vector3((c.face==1 ? 1 : -1) * 100, 0, 100), 0);
                        xActionMod = X_ACTION_B;
                    }

                    // The grab button rips under the same conditions, which for defIdx 4 also
                    // unlocks achievement 29 locally. Otherwise it drops the victim into jhit and
                    // clears both links. Either way the grabber returns to idle unless ripping.
                    if (charKeys.keyGrab)
                    {
                        if (c.grabbing > -1)
                        {
                            bool rip = false;
                            if (c.ID < 4 && player != null)
                            {
                                rip = player.levUp.unlock[13] && Game1.character[c.grabbing].cAnim.canHeartRipped && Game1.character[c.grabbing].hp < Game1.character[c.grabbing].GetMaxHP() / 4;
                            }
                            if (rip)
                            {
                                cAnim.SetAnimation("heartrip");
                                // Achieve: brute heart rip.
                                if (player != null && c.defIdx == 4) player.achievements.achievement[29].Unlock(false /* Don't trigger network send */);
                            }
                            else
                            {
                                Game1.character[c.grabbing].cAnim.SetAnimation("jhit");
                                Game1.character[c.grabbing].grabbedBy = -1;
                                c.grabbing = -1;
                            }
                        }
                        if (cAnim.animName != "heartrip") cAnim.SetAnimation("idle");
                    }

                    // Strong throws the grabbed victim, facing the held direction first.
                    if (charKeys.keyStrong)
                    {
                        if (charKeys.keyRight) c.face = 1;
                        if (charKeys.keyLeft) c.face = 0;
                        cAnim.SetAnimation("gthrow");
                    }

                    // Specials from a grab. Good guys go through TrySpecial's cooldown rules.
                    // Enemies use X for the monster's special animation (or the default special)
                    // and Y for the nuke, which also sets the AI's nuclearOption to 20..30 and
                    // forces bigMode 1 for 20 s.
                    if (charKeys.keySpecialX || charKeys.keySpecialY || charKeys.keySpecialA || charKeys.keySpecialB || charKeys.keySpecialTeamup)
                    {
                        if (c.team == Character.Team.GoodGuys)
                        {
                            TrySpecial(c, cAnim);
                        }
                        else if (charKeys.keySpecialX)
                        {
                            if (cMon.special != "")
                            {
                                cAnim.SetAnimation(cMon.special);
                            }
                            else
                            {
                                cAnim.SetAnimation("special");
                            }
                        }
                        else if (charKeys.keySpecialY)
                        {
                            cAnim.SetAnimation(cMon.nuke);
                            if (c.charAI != null)
                            {
                                c.charAI.nuclearOption = Rand.GetRandomFloat(20.0f, 30.0f);
                                c.charAI.jobFrame = -1;
                            }
                            c.bigMode = 1;
                            c.bigToughTime = 20;
                        }
                    }
                    break;
                case "phone":
                    // The phone animation is put away once no phone-related panel is active.
                    if (player != null && (!player.camPhone.active && !player.email.active && !player.squiddlus.active && !player.levUp.active))
                    {
                        cAnim.SetAnimation("phoneout");
                    }
                    break;
                case "stunned":
                    if (!c.buffs.stunned)
                    {
                        cAnim.SetAnimation("idle");
                    }
                    break;
                case "jgrab":
                    if (charKeys.keyAttack || charKeys.keyStrong)
                    {
                        // A jump-grab attack deals a flat 10 HP straight off the victim, bypassing
                        // Damage. The slam itself happens in Land.
                        cAnim.SetAnimation("jgrabhit");
                        if (c.grabbing > -1)
                        {
                            Game1.character[c.grabbing].hp -= 10;
                        }
                    }
                    break;
                case "hover":
                case "hoveratk":
                case "hoverspecial":
                case "hovernuclear":
                case "hoverg":
                case "hovergatk":
                    // Hover keeps the character 300 to 400 above ground. More than 100 below the
                    // target sets upward speed equal to the gap; 150 up with hover 350 gives 200
                    // per second.
                    if (hover > 400)
                    {
                        hover = 400;
                    }
                    if (hover < 300)
                    {
                        hover = 300;
                    }
                    float airAim = map.GetGround(c.loc) + hover;
                    if (c.loc.Z < airAim - 100)
                    {
                        c.traj.Z = airAim - c.loc.Z;
                    }

                    // Hover drag removes 100 per second on each axis. Held directions add 300 per
                    // second up to the raw runSpeed field, not RunSpeed().
                    if (c.traj.X > 0)
                    {
                        c.traj.X -= Game1.frameTime * 100;
                        if (c.traj.X < 0) c.traj.X = 0;
                    }
                    if (c.traj.X < 0)
                    {
                        c.traj.X += Game1.frameTime * 100;
                        if (c.traj.X > 0) c.traj.X = 0;
                    }
                    if (c.traj.Y > 0)
                    {
                        c.traj.Y -= Game1.frameTime * 100;
                        if (c.traj.Y < 0) c.traj.Y = 0;
                    }
                    if (c.traj.Y < 0)
                    {
                        c.traj.Y += Game1.frameTime * 100;
                        if (c.traj.Y > 0) c.traj.Y = 0;
                    }
                    if (charKeys.keyRight)
                    {
                        c.face = 1;
                        if (c.traj.X < c.runSpeed)
                        {
                            c.traj.X += 300 * Game1.frameTime;
                            if (c.traj.X > c.runSpeed) c.traj.X = c.runSpeed;
                        }
                    }
                    if (charKeys.keyLeft)
                    {
                        c.face = 0;
                        if (c.traj.X > -c.runSpeed)
                        {
                            c.traj.X -= 300 * Game1.frameTime;
                            if (c.traj.X < -c.runSpeed) c.traj.X = -c.runSpeed;
                        }
                    }
                    if (charKeys.keyDown)
                    {
                        if (c.traj.Y < c.runSpeed)
                        {
                            c.traj.Y += 300 * Game1.frameTime;
                            if (c.traj.Y > c.runSpeed) c.traj.Y = c.runSpeed;
                        }
                    }
                    if (charKeys.keyUp)
                    {
                        if (c.traj.Y > -c.runSpeed)
                        {
                            c.traj.Y -= 300 * Game1.frameTime;
                            if (c.traj.Y < -c.runSpeed) c.traj.Y = -c.runSpeed;
                        }
                    }
                    if (c.cAnim.animName == "hover")
                    {
                        if (charKeys.keyAttack)
                        {
                            c.cAnim.SetAnimation("hoveratk");
                        }
                        if (charKeys.keySpecialX)
                        {
                            c.cAnim.SetAnimation("hoverspecial");
                        }
                        if (charKeys.keySpecialY)
                        {
                            c.cAnim.SetAnimation("hovernuclear");
                            if (c.charAI != null)
                            {
                                c.charAI.nuclearOption = Rand.GetRandomFloat(20.0f, 30.0f);
                                c.charAI.jobFrame = -1;
                            }
                            c.bigMode = 1;
                            c.bigToughTime = 20;
                        }
                    }
                    else
                    {
                        if (c.cAnim.animName == "hoverg")
                        {
                            if (charKeys.keyAttack)
                            {
                                c.cAnim.SetAnimation("hovergatk");
                            }
                        }
                    }
                    // A minion whose timer has run out drops out of hover.
                    if (c.minion && c.minionFrame <= 0)
                    {
                        c.cAnim.SetAnimation("jhit");
                    }
                    break;
                case "jhitgrabbed":
                    // A grabbed player escapes with jump, attack or strong. defIdx 4 with unlock 9
                    // escapes any grabber. Otherwise only a grounded grabber in a player slot can
                    // be escaped. Escaping knocks the grabber into hit and launches the player up
                    // at 600.
                    if (c.ID < 4)
                    {
                        bool counter = false;

                        if (c.defIdx == 4 && player != null && player.levUp.unlock[9] &&
                            (charKeys.keyJump || charKeys.keyAttack || charKeys.keyAttack))
                        {
                            if (c.grabbedBy > -1)
                            {
                                Game1.character[c.grabbedBy].cAnim.SetAnimation("hit");
                                Game1.character[c.grabbedBy].grabbing = -1;
                            }
                            c.grabbedBy = -1;
                            c.cAnim.SetAnimation("fatk");
                            c.traj.Z = 600;

                            counter = true;
                        }
                        if (!counter && c.grabbedBy > -1 && c.grabbedBy < 4 && Game1.character[c.grabbedBy].state == 0
                            && (charKeys.keyJump || charKeys.keyAttack || charKeys.keyStrong))
                        {
                            Game1.character[c.grabbedBy].cAnim.SetAnimation("hit");
                            Game1.character[c.grabbedBy].grabbing = -1;
                            c.cAnim.SetAnimation("fatk");
                            c.traj.Z = 600;
                            c.grabbedBy = -1;
                        }
                    }
                    break;
                case "carfly":
                    c.face = 1;
                    break;
                case "caridle":
                    // Car stuffs
                    c.face = 1;
                    // Car driving sets velocity directly: full run speed on X and 0.75 on Y. The
                    // character always faces right.
                    if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown)
                    {
                        if (charKeys.keyLeft)
                        {
                            c.traj.X = -RunSpeed();
                        }
                        if (charKeys.keyRight)
                        {
                            c.traj.X = RunSpeed();
                        }
                        if (charKeys.keyUp)
                        {
                            c.traj.Y = -RunSpeed() * 0.75f;
                        }
                        if (charKeys.keyDown)
                        {
                            c.traj.Y = RunSpeed() * 0.75f;
                        }
                    }
                    // keyHoldX keeps firing as long as X is held.
                    if (charKeys.keyAttack || charKeys.keyHoldX)
                    {
                        cAnim.SetAnimation("carattack");
                        c.face = 1;
                    }
                    if (charKeys.keyStrong)
                    {
                        cAnim.SetAnimation("carram");
                        c.face = 1;
                    }

                    if (c.ID < 4)
                    {
                        CheckQuickHealth(charKeys, player, true);
                    }
                    break;
                case "ride":
                    // Riding and team-up attacks set lastMagic to 4 and store whether strong was
                    // pressed in strongthrow, for the triggers of the next animation.
                    if (charKeys.keyAttack || charKeys.keyStrong)
                    {
                        c.lastMagic = 4;
                        c.charTrigs.strongthrow = charKeys.keyStrong;
                        c.cAnim.SetAnimation("rideatk");
                    }
                    break;
                case "slamdance":
                    // Only the non-host partner can start slamspecial, and only if the definition
                    // has that animation.
                    if (!c.charTeamup.host && (charKeys.keyAttack || charKeys.keyStrong))
                    {
                        c.lastMagic = 4;
                        c.charTrigs.strongthrow = charKeys.keyStrong;
                        if (c.cAnim.CheckAnim("slamspecial") > -1)
                        {
                            c.cAnim.SetAnimation("slamspecial");
                        }
                    }
                    break;
                case "robotop":
                    if (charKeys.keyAttack || charKeys.keyStrong)
                    {
                        c.lastMagic = 4;
                        c.cAnim.SetAnimation("robotopatk");
                    }
                    break;
                case "surf":
                    c.face = 1;
                    // Surfing uses 1.5 × run speed on Y. Player characters past X 1000 are pushed
                    // back left at run speed, so they settle around that point.
                    if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown)
                    {
                        if (charKeys.keyLeft)
                        {
                            c.traj.X = -RunSpeed();
                        }
                        if (charKeys.keyRight)
                        {
                            c.traj.X = RunSpeed();
                        }
                        if (charKeys.keyUp)
                        {
                            c.traj.Y = -RunSpeed() * 1.5f;
                        }
                        if (charKeys.keyDown)
                        {
                            c.traj.Y = RunSpeed() * 1.5f;
                        }
                    }

                    if (c.ID < 4 && c.loc.X > 1000)
                    {
                        c.loc.X -= Game1.frameTime * RunSpeed();
                    }

                    if (charKeys.keyAttack || charKeys.keyHoldX)
                    {
                        cAnim.SetAnimation("surfatk");
                    }

                    if (c.ID < 4)
                    {
                        CheckQuickHealth(charKeys, player, true);
                    }
                    break;
                case "cartidle":
                // Cart and surf flight use the same steering as surfing, without an attack, and
                // still allow quick health.
                case "cartfly":
                case "surffly":

                    c.face = 1;
                    if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown)
                    {
                        if (charKeys.keyLeft)
                        {
                            c.traj.X = -RunSpeed();
                        }
                        if (charKeys.keyRight)
                        {
                            c.traj.X = RunSpeed();
                        }
                        if (charKeys.keyUp)
                        {
                            c.traj.Y = -RunSpeed() * 1.5f;
                        }
                        if (charKeys.keyDown)
                        {
                            c.traj.Y = RunSpeed() * 1.5f;
                        }
                    }

                    if (c.ID<4 && c.loc.X > 1000)
                    {
                        c.loc.X -= Game1.frameTime * RunSpeed();
                    }

                    if (c.ID < 4)
                    {
                        CheckQuickHealth(charKeys, player, true);
                    }
                    break;
                case "xbowfront":
                case "xbowfly":
                    // Crossbow flight only steers when the birdemic elevation is above 100. Keys
                    // add 50 × RunSpeed per second of velocity, capped at ±800; at RunSpeed 350
                    // the cap is reached in about 0.05 s.
                    if (Game1.map.specialModeMgr.GetBirdemicElev() > 100)
                    {
                        if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown)
                        {
                            if (charKeys.keyLeft)
                            {
                                c.traj.X += -RunSpeed() * 50 * frameTime ;
                                c.face = 0;
                            }
                            if (charKeys.keyRight)
                            {
                                c.traj.X += RunSpeed() * 50 * frameTime;
                                c.face = 1;
                            }
                            if (charKeys.keyUp)
                            {
                                c.traj.Y += -RunSpeed() * 50 * frameTime;
                            }
                            if (charKeys.keyDown)
                            {
                                c.traj.Y += RunSpeed() * 50 * frameTime;
                            }

                            if (c.traj.X < -800) c.traj.X = -800;
                            if (c.traj.X > 800) c.traj.X = 800;
                            if (c.traj.Y < -800) c.traj.Y = -800;
                            if (c.traj.Y > 800) c.traj.Y = 800;

                            cAnim.SetAnimation("xbowfly");
                        }
                        else
                        {
                            cAnim.SetAnimation("xbowfront");
                        }

                        if (charKeys.keyAttack)
                        {
                            cAnim.SetAnimation("xbowatk");
                        }
                        if (charKeys.keySpecialX)
                        {
                            cAnim.SetAnimation("acid");
                        }
                    }
                    if (c.ID < 4)
                    {
                        CheckQuickHealth(charKeys, player, true);
                    }
                    break;
                case "xbowatk":
                    // The crossbow attack keeps the same steering but does not switch pose.
                    if (Game1.map.specialModeMgr.GetBirdemicElev() > 100)
                    {
                        if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown)
                        {
                            if (charKeys.keyLeft)
                            {
                                c.traj.X += -RunSpeed() * 50 * frameTime;
                                c.face = 0;
                            }
                            if (charKeys.keyRight)
                            {
                                c.traj.X += RunSpeed() * 50 * frameTime;
                                c.face = 1;
                            }
                            if (charKeys.keyUp)
                            {
                                c.traj.Y += -RunSpeed() * 50 * frameTime;
                            }
                            if (charKeys.keyDown)
                            {
                                c.traj.Y += RunSpeed() * 50 * frameTime;
                            }

                            if (c.traj.X < -800) c.traj.X = -800;
                            if (c.traj.X > 800) c.traj.X = 800;
                            if (c.traj.Y < -800) c.traj.Y = -800;
                            if (c.traj.Y > 800) c.traj.Y = 800;

                        }
                    }
                    break;
                case "broomidle":
                case "rbroomidle":
                    // Brooms force the air state and zero velocity every frame, so the character
                    // moves only while a key is held, at twice run speed. With the broom down, up
                    // and down change Y; otherwise they change height.
                    c.face = 1;
                    c.state = 1;
                    c.traj.X = c.traj.Y = c.traj.Z = 0;
                    if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown)
                    {
                        if (charKeys.keyLeft)
                        {
                            c.traj.X = -RunSpeed() * 2;
                        }
                        if (charKeys.keyRight)
                        {
                            c.traj.X = RunSpeed() * 2;
                        }
                        if (Game1.map.specialModeMgr.GetBroomDown())
                        {
                            if (charKeys.keyUp)
                            {
                                c.traj.Y = -RunSpeed() * 2;
                            }
                            if (charKeys.keyDown)
                            {
                                c.traj.Y = RunSpeed() * 2;
                            }
                        }
                        else
                        {
                            if (charKeys.keyUp)
                            {
                                c.traj.Z = RunSpeed() * 2;
                            }
                            if (charKeys.keyDown)
                            {
                                c.traj.Z = -RunSpeed() * 2;
                            }
                        }
                    }
                    if (charKeys.keyAttack || charKeys.keyHoldX)
                    {
                        if (cAnim.animName == "broomidle") cAnim.SetAnimation("broomatk");
                        else if (cAnim.animName == "rbroomidle") cAnim.SetAnimation("rbroomatk");
                        c.face = 1;
                    }

                    if (c.ID < 4)
                    {
                        CheckQuickHealth(charKeys, player, true);
                    }
                    break;
                case "broomatk":
                case "rbroomatk":
                    c.face = 1;
                    c.state = 1;
                    c.traj.X = c.traj.Y = c.traj.Z = 0;
                    if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown)
                    {
                        if (charKeys.keyLeft)
                        {
                            c.traj.X = -RunSpeed() * 2;
                        }
                        if (charKeys.keyRight)
                        {
                            c.traj.X = RunSpeed() * 2;
                        }
                        if (Game1.map.specialModeMgr.GetBroomDown())
                        {
                            if (charKeys.keyUp)
                            {
                                c.traj.Y = -RunSpeed() * 2;
                            }
                            if (charKeys.keyDown)
                            {
                                c.traj.Y = RunSpeed() * 2;
                            }
                        }
                        else
                        {
                            if (charKeys.keyUp)
                            {
                                c.traj.Z = RunSpeed() * 2;
                            }
                            if (charKeys.keyDown)
                            {
                                c.traj.Z = -RunSpeed() * 2;
                            }
                        }
                    }
                    // Player characters restart the broom attack on each press once shottyFrame
                    // has expired.
                    if (c.ID < 4 && (charKeys.keyAttack) && c.shottyFrame<= 0)
                    {
                        if (cAnim.animName == "broomatk") cAnim.SetAnimation("broomatk", true);
                        else if (cAnim.animName == "rbroomatk") cAnim.SetAnimation("rbroomatk", true);
                        c.face = 1;
                    }
                    break;
                case "broomhit":
                case "rbroomhit":
                    // A hit on a broom freezes the rider in place in the air.
                    c.face = 1;
                    c.state = 1;
                    c.traj.X = c.traj.Y = c.traj.Z = 0;
                    break;
                case "carattack":
                    // The car attack keeps car steering active.
                    if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown)
                    {
                        if (charKeys.keyLeft)
                        {
                            c.traj.X = -RunSpeed();
                        }
                        if (charKeys.keyRight)
                        {
                            c.traj.X = RunSpeed();
                        }
                        if (charKeys.keyUp)
                        {
                            c.traj.Y = -RunSpeed() * 0.75f;
                        }
                        if (charKeys.keyDown)
                        {
                            c.traj.Y = RunSpeed() * 0.75f;
                        }
                    }
                    break;
                case "carhit":
                    c.face = 1;
                    break;
                case "fly":
                case "flyw":
                case "flyc":
                case "flyx":
                case "flyg":
                case "flys":
                case "flyr":
                case "flyd":
                case "flya":
                case "flym":
                    // Air attacks stop the juggle pull and slow, then lock on with TryAirSlide. A
                    // light attack prefers fpunch when the definition has it. Only plain fly can
                    // start an air grab, which locks on to airborne targets only.
                    if (charKeys.keyAttack)
                    {
                        if (cAnim.CheckAnim("fpunch") > -1)
                        {
                            cAnim.SetAnimation("fpunch");
                        }
                        else
                        {
                            cAnim.SetAnimation("fatk");
                        }
                        c.slow = 0;
                        airJuggleFrame = 0;

                        TryAirSlide(false);
                    }
                    if (charKeys.keyStrong)
                    {
                        cAnim.SetAnimation("fatk");
                        c.slow = 0;
                        airJuggleFrame = 0;

                        TryAirSlide(false);
                    }
                    if (cAnim.animName == "fly")
                    {
                        if (charKeys.keyGrab)
                        {
                            cAnim.SetAnimation("fgrab");
                            c.slow = 0;
                            airJuggleFrame = 0;

                            TryAirSlide(true);
                        }
                    }
                    // Air control adds 5500 per second, capped at twice run speed on X and run
                    // speed on Y.
                    if (charKeys.keyLeft)
                    {
                        c.traj.X -= Game1.frameTime * 5500;
                        if (c.traj.X < -RunSpeed() * 2) c.traj.X = -RunSpeed() * 2;
                        c.face = 0;
                    }
                    if (charKeys.keyRight)
                    {
                        c.traj.X += Game1.frameTime * 5500;
                        if (c.traj.X > RunSpeed() * 2) c.traj.X = RunSpeed() * 2;
                        c.face = 1;
                    }
                    if (charKeys.keyUp)
                    {
                        c.traj.Y -= Game1.frameTime * 5500;
                        if (c.traj.Y < -RunSpeed() * 1) c.traj.Y = -RunSpeed() * 1;
                    }
                    if (charKeys.keyDown)
                    {
                        c.traj.Y += Game1.frameTime * 5500;
                        if (c.traj.Y > RunSpeed() * 1) c.traj.Y = RunSpeed() * 1;
                    }
                    break;
                case "saw":
                    if (!(Game1.map.specialModeMgr.mode == 27/*SawMinigame*/))
                    {
                        c.cAnim.SetAnimation("idle");
                    }
                    break;
                case "mstompidle":
                    // An execution times out after 5 s, freeing the victim and clearing its
                    // downFrame.
                    c.executingFrame += Game1.frameTime;
                    if (c.executingFrame > 5)
                    {
                        if (c.executing > -1)
                        {
                            Game1.character[c.executing].executed = -1;
                            Game1.character[c.executing].downFrame = 0;
                        }
                        c.executing = -1;
                    }
                    if (c.executing > -1)
                    {
                        // Keeps the victim down for at least 5 more seconds, unless it is playing
                        // its own stompled animations.
                        switch (Game1.character[c.executing].cAnim.animName)
                        {
                            case "stompled":
                            case "stompledend":
                                break;
                            default:
                                if (Game1.character[c.executing].downFrame < 5)
                                {
                                    Game1.character[c.executing].downFrame = 5;
                                }
                                break;
                        }
                        // Attack, or net-fighter debug mode, continues the execution. With
                        // executionThresh above 5 it finishes with mstompend (or stomp if that is
                        // missing). Otherwise it plays mstomp. executing is put back from rem
                        // after the change so the same victim stays linked.
                        if (charKeys.keyAttack || DebugMgr.netFighter)
                        {
                            int rem = c.executing;
                            if (c.executionThresh > 5)
                            {
                                if (c.cAnim.CheckAnim("mstompend") > -1)
                                {
                                    cAnim.SetAnimation("mstompend");
                                }
                                else
                                {
                                    cAnim.SetAnimation("stomp");
                                }
                            }
                            else
                            {
                                cAnim.SetAnimation("mstomp");
                            }
                            c.executing = rem;
                        }
                    }
                    else
                    {
                        c.cAnim.SetAnimation("idle");
                    }

                    // The execution marker is shown at screen centre, 100 below the middle, in
                    // mode 4.
                    xActionVec = ScrollManager.screenSize / 2 + new Vector2(0, 100);
                    xActionMod = 4;
                    break;
                case "mstomp":
                    c.executingFrame += Game1.frameTime;
                    if (c.executingFrame > 5)
                    {
                        if (c.executing > -1)
                        {
                            Game1.character[c.executing].executed = -1;
                            Game1.character[c.executing].downFrame = 0;
                        }
                        c.executing = -1;
                    }
                    if (c.executing > -1)
                    {
                        // After key 4 of mstomp, another attack restarts it while executionThresh
                        // is 5 or less.
                        if (c.cAnim.key > 4 && c.executionThresh <= 5 && charKeys.keyAttack)
                        {
                            int rem = c.executing;
                            cAnim.SetAnimation("mstomp", true);
                            c.executing = rem;
                        }
                    }
                    else
                    {
                        c.cAnim.SetAnimation("idle");
                    }

                    xActionVec = ScrollManager.screenSize / 2 + new Vector2(0, 100);
                    xActionMod = 4;
                    break;
                case "sprint":
                case "sprintw":
                case "sprintc":
                case "sprintx":
                case "sprintg":
                case "sprints":
                case "sprintr":
                case "sprintd":
                case "sprinta":
                case "sprintm":
                    // Sprinting falls back to run when the held direction no longer matches the
                    // facing, or the mode forbids sprint.
                    if ((c.face == 0 && !charKeys.keyLeft && !charKeys.keySprintLeft) ||
                        (c.face == 1 && !charKeys.keyRight && !charKeys.keySprintRight) || Game1.map.specialModeMgr.GetNoSprintOrJump())
                    {
                        cAnim.SetAnimation("run");
                        break;
                    }
                    else
                    {
                        // Sprint speed is 1.85 × run speed × res. res comes from unlocks: for
                        // defIdx 4, 22, 21 and 7 give 1.2, 1.15 and 1.1; for defIdx 0, 26, 25 and
                        // 16 give the same. At RunSpeed 350 and res 1.15 that is about 745 per
                        // second.
                        float res = 1;
                        if (c.ID < 4 && player != null)
                        {
                            switch (c.defIdx)
                            {
                                case 4:
                                    if (player.levUp.unlock[22])
                                    {
                                        res = 1.2f;
                                    }
                                    else
                                        if (player.levUp.unlock[21])
                                        {
                                            res = 1.15f;
                                        }
                                        else
                                            if (player.levUp.unlock[7])
                                            {
                                                res = 1.1f;
                                            }
                                    break;
                                case 0:
                                    if (player.levUp.unlock[26])
                                    {
                                        res = 1.2f;
                                    }
                                    else
                                        if (player.levUp.unlock[25])
                                        {
                                            res = 1.15f;
                                        }
                                        else
                                            if (player.levUp.unlock[16])
                                            {
                                                res = 1.1f;
                                            }
                                    break;
                            }
                        }
                        if (charKeys.keyLeft || charKeys.keySprintLeft)
                        {
                            c.traj.X = -RunSpeed() * 1.85f * res;
                        }
                        if (charKeys.keyRight || charKeys.keySprintRight)
                        {
                            c.traj.X = RunSpeed() * 1.85f * res;
                        }

                        if (charKeys.keyUp)
                        {
                            c.traj.Y = -RunSpeed() * 0.55f * res;
                        }
                        if (charKeys.keyDown)
                        {
                            c.traj.Y = RunSpeed() * 0.55f * res;
                        }
                    }

                    // Block while sprinting becomes a roll for defIdx 4 with unlock 3. Otherwise
                    // it uses the block pose that matches the weapon suffix.
                    if (charKeys.keyBlock)
                    {
                        bool roll=false;
                        if (c.defIdx == 4 && player!=null && player.levUp.unlock[3])
                        {
                            cAnim.SetAnimation("roll");
                            roll = true;
                        }
                        if (!roll)
                        {
                            switch (cAnim.animName)
                            {
                                case "sprint":
                                    cAnim.SetAnimation("block");
                                    c.blocking = true;
                                    break;
                                case "sprintw":
                                case "sprintx":
                                case "sprintg":
                                case "sprints":
                                case "sprintr":
                                case "sprintd":
                                case "sprinta":
                                case "sprintm":
                                    cAnim.SetAnimation("blockw");
                                    c.blocking = true;
                                    break;
                            }
                        }
                    }
                    if (charKeys.keyAttack || charKeys.keyStrong)
                    {
                        //assault charge attack thing
                        switch (cAnim.animName)
                        {
                            case "sprint":
                                // An unarmed sprint attack becomes a hop: air state, Z 10 above
                                // ground, 500 upward, into fatk. A strong press barges at 3.5 ×
                                // run speed in the facing direction; 350 gives 1225.
                                if (charKeys.keyAttack)
                                {
                                    c.state = 1;
                                    c.traj.Z = 500;
                                    c.loc.Z = map.GetGround(c.loc) + 10;
                                    cAnim.SetAnimation("fatk");
                                }
                                else if (charKeys.keyStrong)
                                {
                                    if (cMon.barge != "") cAnim.SetAnimation(cMon.barge);
                                    else cAnim.SetAnimation("barge");
                                    c.traj.X = RunSpeed() * 3.5f * (c.face == 1 ? 1 : -1);
                                }
                                break;
                            case "sprintw":
                                // Armed sprint variants go straight into their weapon's attack.
                                // Strong presses also mark strongthrow, except for the c suffix.
                                if (cMon.atkw != "") cAnim.SetAnimation(cMon.atkw);
                                else cAnim.SetAnimation("attackw");
                                if (charKeys.keyStrong) charTrigs.strongthrow = true;
                                break;
                            case "sprintd":
                                cAnim.SetAnimation("attackd");
                                if (charKeys.keyStrong) charTrigs.strongthrow = true;
                                break;
                            case "sprintc":
                                cAnim.SetAnimation("attackc");
                                break;
                            case "sprintx":
                                cAnim.SetAnimation("attackx");
                                if (charKeys.keyStrong) charTrigs.strongthrow = true;
                                break;
                            case "sprintg":
                            case "sprints":
                            case "sprintr":
                                cAnim.SetAnimation("attack");
                                if (charKeys.keyStrong) charTrigs.strongthrow = true;
                                break;
                            case "sprinta":
                                cAnim.SetAnimation("attacka");
                                if (charKeys.keyStrong) charTrigs.strongthrow = true;
                                break;
                        }
                    }
                    if (cAnim.animName == "sprint" && charKeys.keyGrab)
                    {
                        cAnim.SetAnimation("grabs");
                    }
                    // canGrab is cleared before jumping so the jump cannot turn into a grab until
                    // landing sets it again.
                    if (charKeys.keyJump)
                    {
                        cAnim.canGrab = false;
                        cAnim.SetAnimation("jump");
                    }
                    if (charKeys.keySpecialX || charKeys.keySpecialY || charKeys.keySpecialA || charKeys.keySpecialB || charKeys.keySpecialTeamup)
                    {
                        if (c.team == Character.Team.GoodGuys)
                        {
                            TrySpecial(c, cAnim);
                        }
                        else if (charKeys.keySpecialX)
                        {
                            if (cMon.special != "")
                            {
                                cAnim.SetAnimation(cMon.special);
                            }
                            else
                            {
                                cAnim.SetAnimation("special");
                            }
                        }
                        else if (charKeys.keySpecialY)
                        {
                            cAnim.SetAnimation(cMon.nuke);
                            if (c.charAI != null)
                            {
                                c.charAI.nuclearOption = Rand.GetRandomFloat(20.0f, 30.0f);
                                c.charAI.jobFrame = -1;
                            }
                            c.bigMode = 1;
                            c.bigToughTime = 20;
                        }
                    }
                    break;
                case "hostidle":
                case "hostrun":
                    // These animations make the character ethereal every frame. Without input it
                    // keeps walking at 0.8 × run speed in the facing direction.
                    c.ethereal = true;

                    if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown)
                    {
                        cAnim.SetAnimation("hostrun");

                        if (charKeys.keyLeft)
                        {
                            c.face = 0;
                        }
                        if (charKeys.keyRight)
                        {
                            c.face = 1;
                        }

                        if (charKeys.keyLeft)
                        {
                            c.traj.X = -RunSpeed();
                        }
                        if (charKeys.keyRight)
                        {
                            c.traj.X = RunSpeed();
                        }

                        if (charKeys.keyUp)
                        {
                            c.traj.Y = -RunSpeed() * 0.75f;
                        }
                        if (charKeys.keyDown)
                        {
                            c.traj.Y = RunSpeed() * 0.75f;
                        }
                    }
                    else
                    {
                        if (c.face == 1)
                        {
                            c.traj.X = RunSpeed() * 0.8f;
                        }
                        if (c.face == 0)
                        {
                            c.traj.X = -RunSpeed() * 0.8f;
                        }
                    }
                    break;
                case "robostomp":
                    c.ethereal = true;

                    if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown)
                    {
                        if (charKeys.keyLeft)
                        {
                            c.face = 0;
                        }
                        if (charKeys.keyRight)
                        {
                            c.face = 1;
                        }

                        if (charKeys.keyLeft)
                        {
                            c.traj.X = -RunSpeed();
                        }
                        if (charKeys.keyRight)
                        {
                            c.traj.X = RunSpeed();
                        }

                        if (charKeys.keyUp)
                        {
                            c.traj.Y = -RunSpeed() * 0.75f;
                        }
                        if (charKeys.keyDown)
                        {
                            c.traj.Y = RunSpeed() * 0.75f;
                        }
                    }
                    else
                    {
                        if (c.face == 1)
                        {
                            c.traj.X = RunSpeed() * 0.8f;
                        }
                        if (c.face == 0)
                        {
                            c.traj.X = -RunSpeed() * 0.8f;
                        }
                    }
                    break;
                case "beast":
                    c.ethereal = true;

                    if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown)
                    {
                        if (charKeys.keyLeft)
                        {
                            c.face = 0;
                        }
                        if (charKeys.keyRight)
                        {
                            c.face = 1;
                        }

                        if (charKeys.keyLeft)
                        {
                            c.traj.X = -RunSpeed();
                        }
                        if (charKeys.keyRight)
                        {
                            c.traj.X = RunSpeed();
                        }

                        if (charKeys.keyUp)
                        {
                            c.traj.Y = -RunSpeed() * 0.75f;
                        }
                        if (charKeys.keyDown)
                        {
                            c.traj.Y = RunSpeed() * 0.75f;
                        }
                    }
                    else
                    {
                        if (c.face == 1)
                        {
                            c.traj.X = RunSpeed() * 0.8f;
                        }
                        if (c.face == 0)
                        {
                            c.traj.X = -RunSpeed() * 0.8f;
                        }
                    }
                    break;
                case "grabbedstomped":
                    // If the grab link is already gone, the victim recovers to hitland straight
                    // away.
                    if (c.grabbing == -1)
                    {
                        c.cAnim.SetAnimation("hitland");
                        break;
                    }
                    // Each press of the chosen button adds Rand.GetRandomInt(1, 3) and flashes
                    // white. Net-fighter debug mode counts every frame as a press.
                    if ((throwOffButton == THROW_OFF_BUTTON_X && charKeys.keyAttack) ||
                        (throwOffButton == THROW_OFF_BUTTON_Y && charKeys.keyStrong) ||
                        (throwOffButton == THROW_OFF_BUTTON_A && charKeys.keyJump) ||
                        DebugMgr.netFighter)
                    {
                        throwOffCount += Rand.GetRandomInt(1, 3);
                        c.draw.SetDrawWhite();
                    }
                    // The smoothed count closes 10 × frameTime of the gap each frame. With count 6
                    // and smoothed 0 at 1/60 s, it rises by 1.
                    fThrowOffCount += (throwOffCount - fThrowOffCount) * Game1.frameTime * 10;
                    // Above 10 the victim breaks free and hops up at 400. A giant grabber is
                    // knocked back 400 on the ground; any other is knocked into the air at 400.
                    if (throwOffCount > 10)
                    {
                        Character grab = Game1.character[c.grabbing];
                        grab.grabbedBy = -1;
                        c.grabbing = -1;
                        c.cAnim.SetAnimation("fatk");
                        c.state = 1;
                        c.traj.Z = 400;
                        c.loc.Z = Game1.Map().GetGround(c.loc) + 10;

                        if (grab.giant)
                        {
                            grab.cAnim.SetAnimation("hit");
                            grab.state = 0;
                            grab.traj.X = (c.face == 1 ? 1 : -1) * 400;
                        }
                        else
                        {
                            grab.cAnim.SetAnimation("jhit");
                            grab.state = 1;
                            grab.traj.Z = 400;
                        }

                    }
                    // Dying while held releases both characters through GrabKilled.
                    if (c.hp < 0)
                    {
                        GrabKilled();
                    }
                    break;
                case "bittenrun":
                    if (charKeys.keyLeft || charKeys.keySprintLeft)
                    {
                        c.face = 0;
                    }
                    if (charKeys.keyRight || charKeys.keySprintRight)
                    {
                        c.face = 1;
                    }

                    // A bitten character keeps running in its facing direction at full run speed.
                    // Held keys only change facing and add Y movement.
                    if (c.face == 0)
                    {
                        c.traj.X = -RunSpeed();
                    }
                    if (c.face == 1)
                    {
                        c.traj.X = RunSpeed();
                    }

                    if (charKeys.keyUp)
                    {
                        c.traj.Y = -RunSpeed() * 0.75f;
                    }
                    if (charKeys.keyDown)
                    {
                        c.traj.Y = RunSpeed() * 0.75f;
                    }

                    if ((throwOffButton == THROW_OFF_BUTTON_X && charKeys.keyAttack) ||
                        (throwOffButton == THROW_OFF_BUTTON_Y && charKeys.keyStrong) ||
                        (throwOffButton == THROW_OFF_BUTTON_A && charKeys.keyJump) ||
                        DebugMgr.netFighter)
                    {
                        throwOffCount += Rand.GetRandomInt(1, 3);
                        c.draw.SetDrawWhite();
                    }
                    // Non-player victims add 1 with 10 % chance per frame, so they escape
                    // eventually without input.
                    if (c.ID >= 4)
                    {
                        if (Rand.CoinToss(0.1f)) throwOffCount++;
                    }
                    fThrowOffCount += (throwOffCount - fThrowOffCount) * Game1.frameTime * 10;
                    // Breaking free throws off the biter and starts a 3 s bite cooldown.
                    if (throwOffCount > 10)
                    {
                        cAnim.SetAnimation("gthrow");
                        c.bittenCooldown = 3;
                    }

                    // If the bite link is broken or out of range, the victim drops into hit.
                    if (c.grabbing > -1 && c.grabbing < Game1.character.Length)
                    {
                        if (Game1.character[c.grabbing].grabbedBy != c.ID)
                        {
                            c.cAnim.SetAnimation("hit");
                        }
                    }
                    else
                    {
                        c.cAnim.SetAnimation("hit");
                    }

                    if (c.hp < 0)
                    {
                        GrabKilled();
                    }
                    break;
                case "idle":
                case "run":
                case "idlew":
                case "runw":
                case "idlec":
                case "runc":
                case "idlex":
                case "runx":
                case "idleg":
                case "rung":
                case "idles":
                case "runs":
                case "idler":
                case "runr":
                case "idled":
                case "rund":
                case "idlea":
                case "runa":
                case "idlem":
                case "runm":
                    if (check)
                    {
                        cAnim.SetAnimation("idle");
                    }
                    else
                    {
                        if (c.aiCounterFrame > 0)
                        {
                            cAnim.SetAnimation("counteridle");
                        }
                        else
                        {
                            // Movement input, or the jammin and charmed condition, starts running.
                            // Sprint is used only if the animation allows it and a sprint flag is
                            // set.
                            if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown || charKeys.keySprintRight || charKeys.keySprintLeft || (c.buffs.jamminBuff >= 0 && !c.charmed))
                            {
                                if (cAnim.canSprint && (charKeys.keySprintLeft || charKeys.keySprintRight))
                                {
                                    cAnim.SetAnimation("sprint");
                                }
                                else
                                {
                                    cAnim.SetAnimation("run");
                                }

                                if (charKeys.keyLeft || charKeys.keySprintLeft)
                                {
                                    c.face = 0;
                                }
                                if (charKeys.keyRight || charKeys.keySprintRight)
                                {
                                    c.face = 1;
                                }
                                // Ramp. sprintFrame grows by frameTime, and by double that past 1.
                                // spf is 1 + 0.85 × (sprintFrame - 1), capped at 1.85; at 1.5 it
                                // gives 1.425, or about 499 per second at RunSpeed 350.
                                sprintFrame += Game1.frameTime;

                                float spf = 1;
                                if (sprintFrame > 1.0f)
                                {
                                    sprintFrame += Game1.frameTime;
                                    spf += (sprintFrame - 1.0f) * 0.85f;
                                    if (spf > 1.85f) spf = 1.85f;
                                }

                                if (charKeys.keyLeft || charKeys.keySprintLeft)
                                {
                                    c.traj.X = -RunSpeed() * spf;
                                }
                                if (charKeys.keyRight || charKeys.keySprintRight)
                                {
                                    c.traj.X = RunSpeed() * spf;
                                }
                                if (charKeys.keyUp)
                                {
                                    c.traj.Y = -RunSpeed() * 0.75f;
                                }
                                if (charKeys.keyDown)
                                {
                                    c.traj.Y = RunSpeed() * 0.75f;
                                }
                            }
                            else
                            {
                                cAnim.SetAnimation("idle");
                            }

                            // Extra actions per weapon suffix run after the move choice, so they
                            // see the animation that was just chosen.
                            switch (cAnim.animName)
                            {
                                case "idlec":
                                case "runc":
                                    // Codes 2048..2175 are body parts and 2176 and above are
                                    // smashables. defIdx 2 holding a type-0 part with unlock 3, or
                                    // a type-2 part with unlock 9, shows a Y marker 100 ahead: 200
                                    // × (face - 0.5) gives ±100.
                                    if (c.defIdx == 2 && c.weapon >= 2048 && c.weapon < 2176 && player != null)
                                    {
                                        if (Game1.pMan.bodyPartMgr.bodyPart[c.weapon - 2048].type == 0 && player.levUp.unlock[3])
                                        {
                                            xActionVec = ScrollManager.GetScreenLoc(c.loc + new Vector3(200 * (c.face - 0.5f), 0, 0), 0);
                                            xActionMod = X_ACTION_Y;
                                        }
                                        if (Game1.pMan.bodyPartMgr.bodyPart[c.weapon - 2048].type == 2 && player.levUp.unlock[9])
                                        {
                                            xActionVec = ScrollManager.GetScreenLoc(c.loc + new Vector3(200 * (c.face - 0.5f), 0, 0), 0);
                                            xActionMod = X_ACTION_Y;
                                        }
                                    }
                                    // A carried smashable is marked as carried by this character
                                    // again each frame.
                                    if (c.weapon >= 2176)
                                    {
                                        int smashid = c.weapon - 2176;
                                        if (smashid >= 0 && smashid < Game1.sMan.smashable.Length)
                                        {
                                            if (Game1.sMan.smashable[smashid].carried != c.ID)
                                            {
                                                Game1.sMan.smashable[smashid].carried = c.ID;
                                            }
                                        }
                                    }
                                    break;
                                case "idle":
                                case "run":
                                case "sprint":
                                    if (charKeys.keyBlock)
                                    {
                                        cAnim.SetAnimation("block");
                                        c.blocking = true;
                                    }
                                    if (charKeys.keyGrab)
                                    {
                                        cAnim.SetAnimation("grabs");
                                    }
                                    break;
                                case "idlew":
                                case "idleg":
                                case "idlex":
                                case "idler":
                                case "idles":
                                case "idlea":
                                case "runw":
                                case "rung":
                                case "runx":
                                case "runr":
                                case "runs":
                                case "runa":
                                case "idled":
                                case "rund":
                                case "idlem":
                                case "runm":
                                    if (charKeys.keyBlock)
                                    {
                                        cAnim.SetAnimation("blockw");
                                        c.blocking = true;
                                    }
                                    break;
                            }

                            // Dodging goes up with -1 and down with +1.
                            if (charKeys.keyDodgeUp || charKeys.keyDodgeDown)
                            {
                                Dodge(charKeys.keyDodgeUp ? -1 : 1);
                            }

                            if (charKeys.keyJump)
                            {
                                // canGrab is cleared so the jump cannot turn into a grab until
                                // landing.
                                cAnim.canGrab = false;
                                cAnim.SetAnimation("jump");
                            }

                            // Player characters look for a stomp target and a pickup. A smashable
                            // touched during this frame's Move can be picked up as 2176 + index.
                            // defIdx 3 with unlock 3 may lift liftable types 0 and 1; all others
                            // only type 0.
                            int stompTarg = -1;
                            int pickupTarg = -1;
                            if (c.ID < 4)
                            {
                                stompTarg = FindStompTarg();
                                pickupTarg = Game1.pMan.CheckPickup(c.loc);
                                if (touchSmashID > -1)
                                {
                                    SmashDef sd = Game1.sMan.catalog.smash[Game1.sMan.smashable[touchSmashID].def];
                                    if (c.defIdx == 3 && player != null)
                                    {
                                        if (player.levUp.unlock[3])
                                        {
                                            if (sd.liftable == 1 ||
                                                sd.liftable == 0)
                                            {
                                                pickupTarg = touchSmashID + 2176;
                                            }
                                        }
                                        else
                                        {
                                            if (sd.liftable == 0)
                                            {
                                                pickupTarg = touchSmashID + 2176;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (sd.liftable == 0)
                                        {
                                            pickupTarg = touchSmashID + 2176;
                                        }
                                    }
                                }
                            }
                            else
                                if (c.ID >= 4 && c.ID < 8 && c.weapon < 0)
                                {
                                    // Non-player slots 4 to 7 without a weapon show a pickup
                                    // marker in plus-four focus modes other than mode 62.
                                    if (Game1.map.specialModeMgr.IsPlusFourCharFocus() &&
                                        !(Game1.map.specialModeMgr.mode == 62))
                                    {
                                        pickupTarg = Game1.pMan.CheckPickup(c.loc);
                                        if (pickupTarg > -1 && pickupTarg < Game1.pMan.particle.Length)
                                        {
                                            xActionMod = X_ACTION_X;
                                            xActionVec = ScrollManager.GetScreenLoc(Game1.pMan.particle[pickupTarg].loc, 0);
                                        }
                                    }
                                }

                            // Holding Y leeches a stomp target. On success the strong press is
                            // used up so no strong attack follows.
                            if (charKeys.keyHoldY)
                            {
                                if (TryLeech(stompTarg))
                                {
                                    charKeys.keyTapStrong = false;
                                    charKeys.keyStrong = false;
                                }
                            }

                            if (charKeys.keyStrong)
                            {
                                // Strong with a weapon throws it as an attack. defIdx 2 holding an
                                // unlocked body part plants a totem instead, without the throw
                                // flag.
                                if (c.weapon != -1)//has a weapon
                                {
                                    cAnim.SetAnimation("attack");
                                    charTrigs.strongthrow = true;

                                    if (c.defIdx == 2 && c.weapon >= 2048 && c.weapon < 2176 && player != null)
                                    {
                                        if (Game1.pMan.bodyPartMgr.bodyPart[c.weapon - 2048].type == 0 && player.levUp.unlock[3])
                                        {
                                            cAnim.SetAnimation("totem");
                                            charTrigs.strongthrow = false;
                                        }
                                        if (Game1.pMan.bodyPartMgr.bodyPart[c.weapon - 2048].type == 2 && player.levUp.unlock[9])
                                        {
                                            cAnim.SetAnimation("totem");
                                            charTrigs.strongthrow = false;
                                        }
                                    }
                                }
                                else if (cMon.strong != "" && c.weapon < 0)
                                {
                                    cAnim.SetAnimation(cMon.strong);
                                }
                                else
                                {
                                    cAnim.SetAnimation("strong");
                                }
                            }
                            // Stomp marker on the target. For defIdx 1, unlock 3 switches to the Y
                            // mode on alternating 1/15 steps of map delta, and the lack of unlock
                            // 2 forces Y. Targets that can be stompled use the STOMPLE mode with a
                            // ±5 jitter.
                            if (stompTarg > -1)
                            {
                                xActionVec = ScrollManager.GetScreenLoc(Game1.character[stompTarg].loc, 0);

                                if (c.defIdx == 1 && player != null)
                                {
                                    if (player.levUp.unlock[3])
                                    {
                                        if ((int)(Game1.Map().delta * 15) % 2 == 0)
                                        {
                                            xActionMod = X_ACTION_Y;
                                        }
                                    }
                                    if (!player.levUp.unlock[2])
                                    {
                                        xActionMod = X_ACTION_Y;
                                    }
                                }

                                if (Game1.character[stompTarg].cAnim.canStompled)
                                {
                                    xActionMod = X_ACTION_STOMPLE;
                                    xActionVec += Rand.GetRandomVec2(-5, 5, -5, 5);
                                }
                            }
                            else
                            {
                                if (c.weapon == -1)
                                {
                                    if (pickupTarg > -1)
                                    {
                                        // Unarmed pickup markers follow the code ranges: 4096 and
                                        // up are actors, 2176 and up smashables, 2048 and up body
                                        // parts, and anything lower a particle index.
                                        if (pickupTarg >= 4096)
                                        {
                                            xActionVec = ScrollManager.GetScreenLoc(Game1.actorMgr.actor[pickupTarg - 4096].loc, 0);
                                        }
                                        else if (pickupTarg >= 2176)
                                        {
                                            xActionVec = ScrollManager.GetScreenLoc(Game1.sMan.smashable[pickupTarg - 2176].loc, 0);
                                        }
                                        else if (pickupTarg >= 2048)
                                        {
                                            xActionVec = ScrollManager.GetScreenLoc(Game1.pMan.bodyPartMgr.bodyPart[pickupTarg - 2048].loc, 0);
                                        }
                                        else
                                        {
                                            xActionVec = ScrollManager.GetScreenLoc(Game1.pMan.particle[pickupTarg].loc, 0);
                                        }
                                    }
                                }
                                else if (c.GetCanPickupAkimbo())
                                {
                                    // A second weapon for akimbo is limited to bats: bat
                                    // particles, uncarried type-1 body parts, or actors holding a
                                    // bat.
                                    if (pickupTarg > -1)
                                    {
                                        if (pickupTarg < 2048)
                                        {
                                            if (Game1.weapons.IsBat(Game1.pMan.particle[pickupTarg].flags))
                                            {
                                                xActionVec = ScrollManager.GetScreenLoc(Game1.pMan.particle[pickupTarg].loc, 0);
                                            }
                                        }
                                        else if (pickupTarg < 2176)
                                        {
                                            if (!Game1.pMan.bodyPartMgr.bodyPart[pickupTarg - 2048].carried)
                                            {
                                                int pt = Game1.pMan.bodyPartMgr.bodyPart[pickupTarg - 2048].type;
                                                if (pt == 1)
                                                {
                                                    xActionVec = ScrollManager.GetScreenLoc(Game1.pMan.bodyPartMgr.bodyPart[pickupTarg - 2048].loc, 0);
                                                }
                                            }
                                        }
                                        else if (pickupTarg >= 4096)
                                        {
                                            if (Game1.weapons.IsBat(Game1.actorMgr.actor[pickupTarg - 4096].weapIdx))
                                            {
                                                xActionVec = ScrollManager.GetScreenLoc(Game1.actorMgr.actor[pickupTarg - 4096].loc, 0);
                                            }
                                        }
                                    }
                                }
                                else if (c.GetCanPickupMatrix())
                                {
                                    // A second weapon for the matrix ability is limited to guns,
                                    // from particles or actors. Any exception from the lookups is
                                    // swallowed and leaves the marker unset.
                                    if (pickupTarg > -1)
                                    {
                                        try
                                        {
                                            if (pickupTarg < 2048)
                                            {
                                                if (Game1.weapons.IsGun(Game1.pMan.particle[pickupTarg].flags))
                                                {
                                                    xActionVec = ScrollManager.GetScreenLoc(Game1.pMan.particle[pickupTarg].loc, 0);
                                                }
                                            }
                                            else if (pickupTarg >= 4096)
                                            {
                                                if (Game1.weapons.IsGun(Game1.actorMgr.actor[pickupTarg - 4096].weapIdx))
                                                {
                                                    xActionVec = ScrollManager.GetScreenLoc(Game1.actorMgr.actor[pickupTarg - 4096].loc, 0);
                                                }
                                            }
                                        }
                                        catch { }
                                    }
                                }
                            }

                            // Remote characters in a network session show no marker, except in
                            // plus-four focus modes.
                            if (xActionVec.X > -1)
                            {
                                if ((NetSession.IsHost() || NetSession.IsClient()) && remote)
                                {
                                    if (!Game1.map.specialModeMgr.IsPlusFourCharFocus())
                                    {
                                        xActionVec.X = -1;
                                    }
                                }
                            }

                            if (charKeys.keyAttack)
                            {
                                // The attack animation prefers the monster's weapon attack for
                                // bats or empty guns, then the monster's unarmed attack, then the
                                // default.
                                if (c.weapon > -1 && Game1.weapons.IsBatOrEmptyGun(c) && cMon.atkw != "")
                                {
                                    cAnim.SetAnimation(cMon.atkw);
                                }
                                else
                                    if (cMon.attack != "" && c.weapon < 0)
                                    {
                                        cAnim.SetAnimation(cMon.attack);
                                    }
                                    else
                                    {
                                        cAnim.SetAnimation("attack");
                                    }

                                // Unarmed attacks dash toward the nearest enemy first. A
                                // successful stomp cancels that dash.
                                if (c.weapon < 0)
                                {
                                    TryGroundSlide();
                                }
                                if (TryStomp(stompTarg))
                                {
                                    groundSlideFrame = 0;
                                    // Stomped successfully
                                }
                                else
                                {
                                    if (c.weapon == -1 || c.GetCanPickupAkimbo() || c.GetCanPickupMatrix())
                                    {
                                        // akimbo is 1 for both the akimbo and matrix abilities. It
                                        // becomes the second-slot flag in SetWeapon and blocks
                                        // most two-handed kinds below.
                                        int akimbo = 0;
                                        if (c.GetCanPickupAkimbo()) akimbo = 1;
                                        if (c.GetCanPickupMatrix()) akimbo = 1;

                                        // Non-players never got a pickup target above, so one is
                                        // looked up here.
                                        if (c.ID >= 4)
                                        {
                                            pickupTarg = Game1.pMan.CheckPickup(c.loc);
                                        }

                                        if (pickupTarg > -1)
                                        {
                                            if (pickupTarg >= 4096)
                                            {
                                                // Without a second-slot ability, only player
                                                // characters take weapons from actors. The pickup
                                                // animation follows the weapon kind. With the
                                                // ability, only bats and guns are taken, into the
                                                // second slot.
                                                if (akimbo == 0)
                                                {
                                                    if (c.ID < 4)
                                                    {
                                                        groundSlideFrame = 0;
                                                        c.SetWeapon(Game1.actorMgr.actor[pickupTarg - 4096].weapIdx, -1, -1, akimbo, -1);
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        if (Game1.weapons.IsCrate(c.weapon))
                                                        {
                                                            cAnim.SetAnimation("pickupc");
                                                        }
                                                        else if (Game1.weapons.IsBat(c.weapon))
                                                        {
                                                            cAnim.SetAnimation("pickupw");
                                                        }
                                                        else if (Game1.weapons.IsChainsaw(c.weapon))
                                                        {
                                                            cAnim.SetAnimation("pickupx");
                                                        }
                                                        else if (Game1.weapons.IsGun(c.weapon) || Game1.weapons.IsSMG(c.weapon))
                                                        {
                                                            cAnim.SetAnimation("pickupg");
                                                        }
                                                        else if (Game1.weapons.IsShotty(c.weapon) || Game1.weapons.IsRPG(c.weapon) || Game1.weapons.IsAssault(c.weapon) || Game1.weapons.IsFlamethrower(c.weapon) || Game1.weapons.IsGlauncher(c.weapon))
                                                        {
                                                            cAnim.SetAnimation("pickups");
                                                        }
                                                    }
                                                }
                                                else if (Game1.weapons.IsBat(Game1.actorMgr.actor[pickupTarg - 4096].weapIdx))
                                                {
                                                    groundSlideFrame = 0;
                                                    c.SetWeapon(Game1.actorMgr.actor[pickupTarg - 4096].weapIdx, -1, -1, akimbo, -1);
                                                    Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                    cAnim.SetAnimation("pickupw");
                                                }
                                                else if (Game1.weapons.IsGun(Game1.actorMgr.actor[pickupTarg - 4096].weapIdx))
                                                {
                                                    groundSlideFrame = 0;
                                                    c.SetWeapon(Game1.actorMgr.actor[pickupTarg - 4096].weapIdx, -1, -1, akimbo, -1);
                                                    Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                    cAnim.SetAnimation("pickupg");
                                                }
                                            }
                                            else if (pickupTarg >= 2176)
                                            {
                                                // Smashables are carried like crates. The weapon
                                                // holds the encoded index, weapon health starts at
                                                // 100, and the smashable's hp resets to its catalog
                                                // value.
                                                if (c.canPickupCrate && akimbo == 0)
                                                {
                                                    groundSlideFrame = 0;
                                                    Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                    cAnim.SetAnimation("pickupc");
                                                    c.weapon = pickupTarg;
                                                    c.weaphealth = 100;
                                                    Game1.sMan.smashable[pickupTarg - 2176].carried = c.ID;
                                                    Game1.sMan.smashable[pickupTarg - 2176].hp = Game1.sMan.catalog.smash[Game1.sMan.smashable[pickupTarg - 2176].def].hp;
                                                }
                                            }
                                            else if (pickupTarg >= 2048)
                                            {
                                                // Body parts of types 0 and 2 are carried like
                                                // crates, keeping the part's hp as weapon health.
                                                // Type 1 is carried like a bat, into the second slot
                                                // when akimbo is possible. On the host the carried
                                                // flag is marked for network sending.
                                                switch (Game1.pMan.bodyPartMgr.bodyPart[pickupTarg - 2048].type)
                                                {
                                                    case 0:
                                                    case 2:
                                                        if (c.canPickupCrate && akimbo == 0)
                                                        {
                                                            groundSlideFrame = 0;
                                                            Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                            cAnim.SetAnimation("pickupc");
                                                            c.weapon = pickupTarg;
                                                            c.weaphealth = Game1.pMan.bodyPartMgr.bodyPart[pickupTarg - 2048].hp;
                                                            Game1.pMan.bodyPartMgr.bodyPart[pickupTarg - 2048].carried = true;

                                                            if (NetSession.IsHost())
                                                            {
                                                                Game1.pMan.needsNetSendBodyparts = true;
                                                            }
                                                        }
                                                        break;
                                                    case 1:
                                                        if (c.canPickupBat)
                                                        {
                                                            groundSlideFrame = 0;
                                                            Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                            cAnim.SetAnimation("pickupw");
                                                            if (c.GetCanPickupAkimbo())
                                                            {
                                                                c.weapon2 = pickupTarg;
                                                                c.weaphealth2 = 100;
                                                            }
                                                            else
                                                            {
                                                                c.weapon = pickupTarg;
                                                                c.weaphealth = Game1.pMan.bodyPartMgr.bodyPart[pickupTarg - 2048].hp;
                                                            }
                                                            Game1.pMan.bodyPartMgr.bodyPart[pickupTarg - 2048].carried = true;

                                                            if (NetSession.IsHost())
                                                            {
                                                                Game1.pMan.needsNetSendBodyparts = true;
                                                            }
                                                        }
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // Particle weapons. Each kind needs its own
                                                // canPickup flag. A second-slot pickup is allowed
                                                // only for a bat onto a bat or a gun onto a gun. On
                                                // success SetWeapon receives the particle's flags,
                                                // hp, ammo and blood, and the particle is removed.
                                                bool succ = false;
                                                if (Game1.weapons.IsBat(Game1.pMan.particle[pickupTarg].flags))//bat
                                                {
                                                    if (c.canPickupBat && (akimbo == 0 || Game1.weapons.IsBat(c.weapon)))
                                                    {
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        cAnim.SetAnimation("pickupw");
                                                        succ = true;
                                                    }
                                                }
                                                else if (Game1.weapons.IsDouble(Game1.pMan.particle[pickupTarg].flags))
                                                {
                                                    if (c.canPickupDouble && akimbo == 0)
                                                    {
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        cAnim.SetAnimation("pickupd");
                                                        succ = true;
                                                    }
                                                }
                                                else if (Game1.weapons.IsCrate(Game1.pMan.particle[pickupTarg].flags))//crate
                                                {
                                                    if (c.canPickupCrate && akimbo == 0)
                                                    {
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        cAnim.SetAnimation("pickupc");
                                                        succ = true;
                                                    }
                                                }
                                                else if (Game1.weapons.IsChainsaw(Game1.pMan.particle[pickupTarg].flags))//chainsaw
                                                {
                                                    if (c.canPickupChainsaw && akimbo == 0)
                                                    {
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        cAnim.SetAnimation("pickupx");
                                                        succ = true;
                                                    }
                                                }
                                                else if (Game1.weapons.IsGun(Game1.pMan.particle[pickupTarg].flags))//gun
                                                {
                                                    if (c.canPickupGun && (akimbo == 0 || Game1.weapons.IsGun(c.weapon)))
                                                    {
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        cAnim.SetAnimation("pickupg");
                                                        succ = true;
                                                    }
                                                }
                                                else if (Game1.weapons.IsSMG(Game1.pMan.particle[pickupTarg].flags))//smg
                                                {
                                                    if (c.canPickupSMG && akimbo == 0)
                                                    {
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        cAnim.SetAnimation("pickupg");
                                                        succ = true;
                                                    }
                                                }
                                                else if (Game1.weapons.IsShotty(Game1.pMan.particle[pickupTarg].flags))//shotty
                                                {
                                                    if (c.canPickupShotty && akimbo == 0)
                                                    {
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        cAnim.SetAnimation("pickups");
                                                        succ = true;
                                                    }
                                                }
                                                else if (Game1.weapons.IsAssault(Game1.pMan.particle[pickupTarg].flags))//assault
                                                {
                                                    if (c.canPickupAssault && akimbo == 0)
                                                    {
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        cAnim.SetAnimation("pickups");
                                                        succ = true;
                                                    }
                                                }
                                                else if (Game1.weapons.IsFlamethrower(Game1.pMan.particle[pickupTarg].flags))//flamethrower
                                                {
                                                    if (c.canPickupFlamethrower && akimbo == 0)
                                                    {
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        cAnim.SetAnimation("pickups");
                                                        succ = true;
                                                    }
                                                }
                                                else if (Game1.weapons.IsGlauncher(Game1.pMan.particle[pickupTarg].flags))//glauncher
                                                {
                                                    if (c.canPickupGLauncher && akimbo == 0)
                                                    {
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        cAnim.SetAnimation("pickups");
                                                        succ = true;
                                                    }
                                                }
                                                else if (Game1.weapons.IsRPG(Game1.pMan.particle[pickupTarg].flags) || Game1.weapons.IsRifle(Game1.pMan.particle[pickupTarg].flags)
                                                    || Game1.weapons.IsXbow(Game1.pMan.particle[pickupTarg].flags))
                                                {
                                                    if (c.canPickupRPG && akimbo == 0)
                                                    {
                                                        Sound.PlaySnd(Sound.Category.FX, "pickup");
                                                        cAnim.SetAnimation("pickups");
                                                        succ = true;
                                                    }
                                                }
                                                if (succ)
                                                {
                                                    c.SetWeapon(Game1.pMan.particle[pickupTarg].flags, Game1.pMan.particle[pickupTarg].hp, Game1.pMan.particle[pickupTarg].ammo, akimbo, Game1.pMan.particle[pickupTarg].blood);
                                                    groundSlideFrame = 0;
                                                    Game1.pMan.particle[pickupTarg].exists = false;

                                                    if (NetSession.IsHost())
                                                    {
                                                        Game1.pMan.needsNetSendWeapons = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            if (c.ID < 4)
                            {
                                // Idle quick health uses the full path, which can play animations
                                // and use MP.
                                CheckQuickHealth(charKeys, player, false);
                            }

                            if (charKeys.keySpecialX || charKeys.keySpecialY || charKeys.keySpecialA || charKeys.keySpecialB || charKeys.keySpecialTeamup)
                            {
                                // Player characters go through TrySpecial's cost and cooldown
                                // rules. Others use the monster's special or nuke animations, as
                                // in the grab handler.
                                if (c.ID < 4)
                                {
                                    TrySpecial(c, cAnim);
                                }
                                else
                                    if (charKeys.keySpecialX)
                                    {
                                        if (cMon.special != "")
                                        {
                                            cAnim.SetAnimation(cMon.special);
                                        }
                                        else
                                        {
                                            cAnim.SetAnimation("special");
                                        }
                                    }
                                    else
                                        if (charKeys.keySpecialY)
                                        {
                                            cAnim.SetAnimation(cMon.nuke);
                                            if (c.charAI != null)
                                            {
                                                c.charAI.nuclearOption = Rand.GetRandomFloat(20.0f, 30.0f);
                                                c.charAI.jobFrame = -1;
                                            }
                                            c.bigMode = 1;
                                            c.bigToughTime = 20;
                                        }
                            }

                            // A parasite host plays alium below 80 % health. Later in Update its
                            // hp never drops below 5.
                            if (c.hasParasite && c.hp < c.GetMaxHP() * 0.8f)
                            {
                                cAnim.SetAnimation("alium", true);
                            }

                            // Creature 8 turns into definition 83 below 75 % health. The
                            // definition is loaded on first use, the character becomes creature 9
                            // with monster definition "two", and it turns ethereal. Creature 9
                            // plays its death animation below half health.
                            if (c.creature == 8 && c.hp < c.GetMaxHP() * 0.75f)
                            {
                                c.defIdx = 83;
                                if (!Game1.charDef[83].loaded)
                                {
                                    Game1.charDef[83].Load();
                                }
                                c.creature = 9;
                                c.monsterDef = "two";

                                cAnim.SetAnimation("transform", true);
                                c.ethereal = true;
                            }
                            if (c.creature == 9 && c.hp < c.GetMaxHP() * 0.5f)
                            {
                                cAnim.SetAnimation("die", true);
                            }
                            if (c.charKeys.keyWave)
                            {
                                cAnim.SetAnimation("wave");
                            }
                            if (c.charKeys.keyShrug)
                            {
                                cAnim.SetAnimation("shrug");
                            }
                            if (c.charKeys.keyHooray)
                            {
                                cAnim.SetAnimation("hooray");
                            }
                        }
                    }
                    break;
                case "mapidle":
                case "maprun":
                    // Map-screen animations revert to idle once gameState is 2.
                    if (GameStateManager.gameState == 2)
                    {
                        cAnim.SetAnimation("idle");
                    }
                    break;
                case "chargeup":

                    // At full charge, each frame adds a screen burst and a charge particle.
                    if (overDrive >= 1)
                    {
                        CharlieWin.draw.FXDraw.SetBurst(ScrollManager.GetScreenLoc(c.loc + new Vector3(0, 0, 40), 0) / ScrollManager.screenSize, 
                            Rand.GetRandomFloat(0, 0.1f));

                        Game1.pMan.AddParticle(ParticleCatalog.CHARGE_BIT, c.loc + Rand.GetRandomVec3(-100, 100, -70, 70, 0, 0), new Vector3(), 1, 0, c.defIdx, c.ID);
                    }

                    // Charge only rises. When the held chargeVal × 0.7 exceeds it, it becomes
                    // chargeVal × 0.7 × the relic speed factor; chargeVal 1.2 with factor 1.25
                    // gives 1.05. The first frame it reaches 1 plays the counter sound, discharges
                    // and shakes the screen.
                    float overDriveVal = overDrive;
                    if (c.charKeys.chargeVal * 0.7f > overDrive)
                    {
                        overDrive = c.charKeys.chargeVal * 0.7f * c.stats.relics.GetOverdriveSpeed();
                    }
                    if (overDrive >= 1 && overDriveVal < 1)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "counter");
                        Discharge();
                        QuakeManager.SetQuake(0.3f);
                    }
                    break;
                case "chargex":
                    // The charge dash runs at 2000 per second and retargets through TryGroundSlide
                    // every frame. It ends in chargeend once the dash target is less than 30 off
                    // in Y and less than 150 ahead. overDrive is kept across that animation
                    // change.
                    c.traj.X = (c.face == 1 ? 1:-1) * 2000;
                    TryGroundSlide();
                    Game1.pMan.AddParticle(ParticleCatalog.SMOKE, c.loc + Rand.GetRandomVec3(-100,100, -50, 50, 0, 50),
                        Rand.GetRandomVec3(0, -c.traj.X*0.05f, -100, 100, 0, 400), Rand.GetRandomFloat(.1f, 2), 0, 0, c.ID);

                    if (groundSlideFrame > 0)
                    {
                        Vector3 mov = (groundSlideVec - groundSlideStart);
                        if (mov.Y > -30 && mov.Y < 30)
                        {
                            if ((c.face == 1 && mov.X < 150) || (c.face == 0 && mov.X > -150))
                            {
                                chargeUpperVictim = -1;

                                float ci = c.charUpdate.overDrive;
                                cAnim.SetAnimation("chargeend");
                                c.charUpdate.overDrive = ci;
                            }
                        }
                    }
                    break;
                case "chargefly":
                    // The flying charge turns into the batter once within 100 units in X and 30 in
                    // Y and Z of the juggle point, keeping overDrive.
                    Vector3 covec = airJuggleVec - c.loc;
                    if (covec.X < 100 && covec.X > -100 && covec.Y > -30 && covec.Y < 30 && covec.Z < 30 && covec.Z > -30)
                    {
                        float ci = c.charUpdate.overDrive;
                        cAnim.SetAnimation("chargebatter");
                        c.charUpdate.overDrive = ci;
                    }
                    break;
                case "chargebatter":
                    // The batter keeps juggle charge at zero and slow off, so the hold lasts as
                    // long as this animation does.
                    airJuggleCharge = 0;
                    c.slow = 0;

                    Game1.pMan.AddParticle(ParticleCatalog.CHARGE_ARC, c.loc + new Vector3(0, -5, 70), Rand.GetRandomVec3(-500, 500, -300, 300, 0, 0),
                        Rand.GetRandomFloat(1, 5), 0, c.defIdx, c.ID);
                    break;

                case "hanged":
                    // A hanged non-player that is falling below Z 500 gets upward speed equal to
                    // the gap, pulling it back up.
                    if (c.ID >= 4)
                    {
                        if (c.traj.Z < 0)
                        {
                            if (c.loc.Z < 500)
                            {
                                c.traj.Z = 500 - c.loc.Z;
                            }
                        }
                    }
                    break;
                case "block":
                case "blockw":
                    // Block lasts while the key is held. defIdx 4 with unlock 3 rolls when left or
                    // right is pressed.
                    if (charKeys.keyBlock)
                    {
                        c.blocking = true;

                        if ((charKeys.keyLeft || charKeys.keyRight) && (c.defIdx == 4 && player != null)  &&
                            player.levUp.unlock[3])
                        {
                            cAnim.SetAnimation("roll");
                            if (charKeys.keyLeft) c.face = 0;
                            if (charKeys.keyRight) c.face = 1;
                        }
                    }
                    else
                    {
                        cAnim.SetAnimation("idle");
                    }
                    break;
                case "blockabs":
                case "blockwabs":
                    // After an absorbed hit, attack or strong inside the counter window counters.
                    // Strong also throws if the player has magic 1 and its cooldown is 1 or less;
                    // that adds 5 to the cooldown and sets coolMax to match.
                    c.blocking = charKeys.keyBlock;

                    if (counterFrame > 0 && (c.charKeys.keyAttack || c.charKeys.keyStrong))
                    {
                        bool strongThrow = false;

                        if (c.charKeys.keyStrong)
                        {
                            if (c.stats.HasMagic(1))
                            {
                                if (player != null && player.magic.coolDown[1] <= 1)
                                {
                                    strongThrow = true;
                                    player.magic.coolDown[1] += 5;
                                    player.magic.coolMax[1] = player.magic.coolDown[1];
                                }
                            }
                        }

                        TryCounter(strongThrow);
                    }
                    break;
            }

            //counterFrame
            if (counterFrame > 0)
            {
                // The counter window counts down after the handlers, so a counter can use the
                // window on the frame it reaches zero.
                counterFrame -= Game1.frameTime;
            }

            //BOAT
            if (c.isBoat)
            {
                // A dead boat plays its explosion once. It always faces right and never goes left
                // of X 2000.
                if (c.hp < 0)
                {
                    switch (c.cAnim.animName)
                    {
                        case "explode":
                        case "explode2":
                            break;
                        default:
                            c.cAnim.SetAnimation("explode");
                            break;
                    }
                }
                c.face = 1;
                if (c.loc.X < 2000)
                {
                    c.loc.X = 2000;
                }
            }

            //BUS
            if (c.isBus && c.hp >= 0)
            {
                // A live bus never goes left of X 1000.
                if (c.loc.X < 1000)
                {
                    c.loc.X = 1000;
                }
            }

            if (c.hasParasite)
            {
                if (c.hp < 5)
                {
                    c.hp = 5; // Prevent death.
                }
            }

            if (c.ID < 4)
            {
                if (player != null)
                {
                    // Per-player game logic runs after movement and animation handling.
                    player.GameUpdate(c);
                }

                Vector2 screenLoc = ScrollManager.GetScreenLoc(c.loc, 1);
                // Player characters cannot move left once within 100 of the screen's left edge,
                // unless a left transition walk is in progress.
                if (!Game1.map.transMgr.GetMoveLeft(c) && screenLoc.X < 100 && lastloc.X > c.loc.X)
                {
                    c.loc.X = lastloc.X;
                }

                if (!Game1.map.transMgr.GetNoBarriers())
                {
                    // During transition walks a running grab breaks into hit. Otherwise players
                    // are stopped at the bottom edge and within 100 of the right edge, by
                    // restoring lastloc on that axis.
                    if (Game1.map.transMgr.GetMoveRight(c) || Game1.map.transMgr.GetMoveLeft(c))
                    {
                        switch (c.cAnim.animName)
                        {
                            case "grabrun":
                                c.cAnim.SetAnimation("hit");
                                break;
                        }
                    }
                    else
                    {
                        if (screenLoc.Y > ScrollManager.screenSize.Y && lastloc.Y < c.loc.Y)
                        {
                            c.loc.Y = lastloc.Y;
                        }
                        if (screenLoc.X > ScrollManager.screenSize.X - 100 && lastloc.X < c.loc.X)
                        {
                            c.loc.X = lastloc.X;
                        }
                    }
                }
            }

            if (c.ID < 4)
            {
                // The speed stat scales only the animation step. The physics above already ran
                // with unscaled time.
                frameTime *= c.stats.GetSpeedAdjust(0.01f);
            }

            c.cAnim.Update(frameTime);
        }

        /// <summary>
        /// Clears executed links that point at ID in every non-player slot except ID itself. Player
        /// slots are not scanned.
        /// </summary>
        public static void CleanupExecutions(int ID)
        {
            for (int i = 4; i < Game1.character.Length; i++)
            {
                if (i == ID) continue;

                if (Game1.character[i].executed == ID)
                {
                    Game1.character[i].executed = -1;
                }
            }
        }

        /// <summary>
        /// Released characters go airborne so the air case handles their fall.
        /// </summary>
        private void DegrabbedBy()
        {
            c.grabbedBy = -1;
            c.state = 1;
        }

        /// <summary>
        /// Quick health heals when hurt, and otherwise eats something. noAnim calls come from
        /// vehicle and mode animations: the animation index is saved, and if using the item changed
        /// it, the old animation is restored by name. Only the full path can also spend an MP item.
        /// </summary>
        private void CheckQuickHealth(CharKeys charKeys, Player p, bool noAnim)
        {
            if (charKeys.keyHealth && !Game1.map.specialModeMgr.IsRingMode() && p != null && c.charUpdate.quickHPCooldown <= 0)
            {
                if (noAnim)
                {
                    int bakAnim = c.cAnim.anim;
                    if (c.hp < c.GetMaxHP())
                    {
                        p.inv.UseHealth(c);

                        p.tut.HealClick();
                    }
                    else
                    {
                        p.inv.EatSomething(c);
                    }

                    if (c.cAnim.anim != bakAnim)
                    {
                        c.cAnim.SetAnimation(Game1.charDef[c.defIdx].GetAnimation(bakAnim).name);
                    }
                }
                else
                {
                    if (c.hp < c.GetMaxHP())
                    {
                        p.inv.UseHealth(c);

                        p.tut.HealClick();
                    }
                    else
                    {
                        p.inv.EatSomething(c);
                    }
                }
            }
            if (!noAnim && charKeys.keyMP && !Game1.map.specialModeMgr.IsRingMode() && p!=null && p.magic.CanUseMP(c))
            {
                p.inv.UseMP(c);
            }
        }

        /// <summary>
        /// Ten charge arcs around chest height with random spread. Only particles are added; there
        /// is no damage here.
        /// </summary>
        internal void Discharge()
        {
            for (int i = 0; i < 10; i++)
            {
                Game1.pMan.AddParticle(ParticleCatalog.CHARGE_ARC, c.loc + new Vector3(0, -5, 70), Rand.GetRandomVec3(-500, 500, -300, 300, 0, 0),
                    Rand.GetRandomFloat(1, 10), 0, c.defIdx, c.ID);
            }
        }

        /// <summary>
        /// A held character whose grabber dies is released flying 30 above ground, while the
        /// grabber drops into jhit 10 above ground. Both lose their velocity.
        /// </summary>
        private void GrabKilled()
        {
            if (c.grabbing > -1)
            {
                Character grab = Game1.character[c.grabbing];
                grab.charUpdate.DegrabbedBy();
                grab.loc.Z = Game1.Map().GetGround(grab.loc) + 30;

                c.traj = new Vector3();
                grab.cAnim.SetAnimation("fly");

                c.grabbing = -1;
                c.state = 1;
                c.loc.Z = Game1.Map().GetGround(c.loc) + 10;
                c.traj = new Vector3();
                c.cAnim.SetAnimation("jhit");
            }
        }

        /// <summary>
        /// Air lock-on for player characters. The probe point is 150 ahead, plus reach + 50 when
        /// armed. Candidates lie within ±200 in X and ±80 in Y, both scaled by the lockon relic.
        /// The nearest by squared 3D distance wins, ignoring ethereal, dying, ghost, creature 7 and
        /// doll characters.
        /// </summary>
        public void TryAirSlide(bool targetAirOnly)
        {
            if (c.ID >= 4)
            {
                return;
            }

            int smackMe = -1;
            float smackDist = 0;

            Vector3 loc = c.loc + new Vector3((c.face == 1 ? 1 : -1) * (150 + (c.weapon > -1 ? Game1.weapons.GetReach(c.weapon) + 50 : 0)), 0, 0);

            float distX = 200;
            float distY = 80;

            float relicLockon = c.stats.relics.GetLockonRange();
            distX *= relicLockon;
            distY *= relicLockon;

            for (int i = 0; i < Game1.character.Length; i++)
            {
                if (Game1.character[i].exists && Game1.character[i].team != c.team && !Game1.character[i].ethereal &&
                    Game1.character[i].dyingFrame <= 0 && !Game1.character[i].ghost && Game1.character[i].creature != 7 && !Game1.character[i].doll && (!targetAirOnly || Game1.character[i].state == 1) &&
                    Game1.character[i].loc.X > loc.X - distX && Game1.character[i].loc.X < loc.X + distX &&
                    Game1.character[i].loc.Y > loc.Y - distY && Game1.character[i].loc.Y < loc.Y + distY)
                {
                    float d = (Game1.character[i].loc - loc).LengthSquared();
                    if (smackMe == -1)
                    {
                        smackMe = i;
                        smackDist = d;
                    }
                    else
                    {
                        if (d < smackDist)
                        {
                            smackMe = i;
                            smackDist = d;
                        }
                    }
                }
            }

            if (smackMe > -1)
            {
                c.draw.SetDrawWhite();

                // An airborne target and the attacker both juggle to their midpoint. The target is
                // shifted 100 forward and the attacker 50 back, so they stay apart.
                if (Game1.character[smackMe].state == 1)
                {
                    Game1.character[smackMe].charUpdate.SetAirJuggle((Game1.character[smackMe].loc + c.loc) / 2);
                    c.charUpdate.SetAirJuggle((Game1.character[smackMe].loc + c.loc) / 2);

                    Game1.character[smackMe].charUpdate.airJuggleVec.X += 100 * (c.face == 1 ? 1 : -1);
                    c.charUpdate.airJuggleVec.X -= 50 * (c.face == 1 ? 1 : -1);
                }
                else
                {
                    // A grounded target pulls the attacker to a point 100 short of it, at height
                    // max(50, target Z + height - 200) when the attacker is above that; a
                    // height-300 target on the floor gives 100. The attacker's velocity is then
                    // cleared so the pull controls the motion.
                    c.charUpdate.SetAirJuggle(Game1.character[smackMe].loc);
                    c.charUpdate.airJuggleVec.X -= 100 * (c.face == 1 ? 1 : -1);
                    float yp = Game1.character[smackMe].loc.Z + Game1.character[smackMe].height - 200;
                    if (yp < 50) yp = 50;
                    if (c.loc.Z > yp)
                    {
                        c.charUpdate.airJuggleVec.Z = yp;
                    }
                    else
                    {
                        c.charUpdate.airJuggleVec.Z = c.loc.Z;
                    }
                }

                c.traj = new Vector3();
            }
        }

        /// <summary>
        /// Ground lock-on for player characters, using the same probe and box as TryAirSlide. The
        /// blink stat widens the scale by 0.2, and ring mode also allows teammates as targets.
        /// </summary>
        public void TryGroundSlide()
        {
            if (c.ID >= 4)
            {
                return;
            }

            int smackMe = -1;
            float smackDist = 0;

            Vector3 loc = c.loc + new Vector3((c.face == 1 ? 1 : -1) * (150 + (c.weapon > -1 ? Game1.weapons.GetReach(c.weapon) + 50 : 0)), 0, 0);

            float distX = 200;
            float distY = 80;

            float relicLockon = c.stats.relics.GetLockonRange();
            if (c.stats.GetBlink() > 0)
            {
                relicLockon += 0.2f;
            }
            distX *= relicLockon;
            distY *= relicLockon;

            bool ring = Game1.map.specialModeMgr.IsRingMode();

            for (int i = 0; i < Game1.character.Length; i++)
            {
                if (i == c.ID) continue;
                if (Game1.character[i].exists == false) continue;
                if (!ring && Game1.character[i].team == c.team) continue;

                if (!Game1.character[i].ethereal && Game1.character[i].dyingFrame <= 0 && !Game1.character[i].ghost && Game1.character[i].creature != 7 && !Game1.character[i].doll &&
                    Game1.character[i].loc.X > loc.X - distX && Game1.character[i].loc.X < loc.X + distX &&
                    Game1.character[i].loc.Y > loc.Y - distY && Game1.character[i].loc.Y < loc.Y + distY)
                {
                    float d = (Game1.character[i].loc - loc).LengthSquared();
                    if (smackMe == -1)
                    {
                        smackMe = i;
                        smackDist = d;
                    }
                    else
                    {
                        if (d < smackDist)
                        {
                            smackMe = i;
                            smackDist = d;
                        }
                    }
                }
            }

            if (smackMe > -1)
            {
                // The dash stops the target's width + 80 short, plus reach + 50 when armed, on the
                // near side. A width-60 target gives 140. Y is offset by 1. The 0.1 s timer starts
                // the ground case's dash.
                float dis = Game1.character[smackMe].width + 80;
                if (c.weapon > -1)
                {
                    dis += Game1.weapons.GetReach(c.weapon) + 50;
                }
                groundSlideVec = Game1.character[smackMe].loc + new Vector3((c.face == 1 ? -1 : 1) * dis, 1, 0);
                groundSlideVec.Z = 0;
                groundSlideStart = c.loc;
                groundSlideFrame = 0.1f;

                c.draw.SetDrawWhite();
            }
        }

        /// <summary>
        /// A player slot is remote when its gamer mapping is not local. Every non-player is remote
        /// on a client, because the host simulates them.
        /// </summary>
        public bool IsRemoteCharacter()
        {
            if (c.ID < 4)
            {
                if (!Game1.gamerPlayerMap.charID[c.ID].local)
                {
                    return true;
                }
                return false;
            }
            if (NetSession.IsClient())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recovery after a deep fall. The player returns to the last safe spot and its panels are
        /// closed.
        /// </summary>
        private void Reland()
        {
            c.loc.X = safeGroundVec.X;
            c.loc.Y = safeGroundVec.Y;

            if (c.ID < 4)
            {
                Player player = Game1.gamerPlayerMap.GetPlayer(c);
                if (player != null)
                {
                    player.squiddlus.active = false;
                    player.camPhone.active = false;
                    player.email.active = false;
                    player.levUp.active = false;
                    player.inv.active = false;
                }
            }

            // Smashables at the landing spot are cleared the same way Move tests overlap: liftable
            // 7 and 8 push the player to their far Y edge, and the rest are destroyed.
            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
            {
                if (Game1.sMan.smashable[i].exists == false || Game1.sMan.smashable[i].thrown > -1 || Game1.sMan.smashable[i].carried > -1)
                {
                    continue;
                }

                Vector3 loc = Game1.sMan.smashable[i].loc;
                SmashDef def = Game1.sMan.catalog.smash[Game1.sMan.smashable[i].def];
                if (def.liftable == 4 ||
                    def.liftable == 5)
                {
                    loc.Y -= def.offset.Y * 0.8f;
                }

                Vector3 size = Game1.sMan.smashable[i].size;
                if (Game1.sMan.smashable[i].spawnInFrame > 0)
                {
                    size *= 1 - Game1.sMan.smashable[i].spawnInFrame;
                }

                if (c.loc.X > loc.X - size.X / 2 && c.loc.X < loc.X + size.X / 2 &&
                    c.loc.Y > loc.Y - size.Y / 2 && c.loc.Y < loc.Y + size.Y / 2)
                {
                    switch (Game1.sMan.catalog.smash[Game1.sMan.smashable[i].def].liftable)
                    {
                        case 7:
                        case 8:
                            c.loc.Y = loc.Y + size.Y / 2;
                            break;
                        default:
                            Game1.sMan.smashable[i].Destroy(c.ID, false /* net */);
                            break;
                    }
                }
            }

            // Negative ground, or a spot within 100 of the left screen edge, counts as no safe
            // ground.
            float ground = Game1.Map().GetGround(c.loc);
            if (MapEdit.ScrollManager.GetScreenLoc(c.loc, 1).X < 100)
            {
                ground = -1;
            }

            if (ground < 0)
            {
                // The first fallback is another player character standing on valid ground.
                for (int i = 0; i < 4; i++)
                {
                    if (i == c.ID) continue;
                    if (Game1.character[i].exists == false) continue;

                    if (Game1.Map().GetGround(Game1.character[i].loc) >= 0)
                    {
                        c.loc.X = Game1.character[i].loc.X;
                        c.loc.Y = Game1.character[i].loc.Y;
                        return;
                    }
                }

                // The last fallback scans xSize × 10 points along a diagonal. x steps by 128 and y
                // runs from 32 to 1312; with xSize 5 there are 50 points, and point 10 is (1344,
                // 288). The first point with no wall at height 800 and valid ground is used.
                int its = Game1.Map().xSize * 10;
                for (int i = 0; i < its; i++)
                {
                    float x = i * 128 + 64;
                    float y = (float)i / (float)(its)* 1280f + 32;

                    if (Game1.Map().TestCol(new Vector3(x, y, 800)) == false &&
                        Game1.Map().GetGround(new Vector3(x, y, 0)) >= 0)
                    {
                        c.loc.X = x;
                        c.loc.Y = y;
                        break;
                    }
                }
            }

            // The player drops in from Z 2000 with no velocity and takes a tenth of max HP as
            // damage.
            c.loc.Z = 2000;
            c.traj = new Vector3();
            c.cAnim.SetAnimation("jfall");
            c.Damage(c.GetMaxHP() / 10, c.ID, c.loc.Z);
        }

        private void FallOff(Vector3 pLoc)
        {
            // Player characters ignore ledges while defibrillating, and stay in place while
            // executing.
            if (c.ID < 4)
            {
                if (c.charDefib.active)
                {
                    return;
                }
                if (c.executing > -1)
                {
                    c.loc = pLoc;
                    return;
                }
            }

            // Team-up state 2 keeps the character on the ledge.
            if (c.charTeamup != null && c.charTeamup.state == 2)
            {
                c.loc = pLoc;
            }
            else
            {
                //yes, fell off
                if (c.cAnim.animName == "chargex")
                {
                    // A charge dash off a ledge loses 90 % of its horizontal speed.
                    c.traj.X *= 0.1f;
                }

                c.state = 1;
                c.cAnim.SetAnimation("fly");
                c.traj.Z = 50;
            }
        }

        /// <summary>
        /// Chooses the nearest executable enemy for a player character by |dx| + |dy|; an offset of
        /// (120, -20) gives 140. Downed enemies that can be stompled count within ±250 X and ±50 Y.
        /// With unlock 2, or unlock 3 for defIdx 1, downed stompable enemies below half HP also
        /// count within ±150 X.
        /// </summary>
        public int FindStompTarg()
        {
            if (c.ID >= 4) return -1;

            int smackMe = -1;
            float smackDist = 0;

            bool stompOnEnter = false;

            Player player = Game1.gamerPlayerMap.GetPlayer(c);
            if (c.defIdx == 1 && player != null)
            {
                if (player.levUp.unlock[3])
                {
                    stompOnEnter = true;
                }
            }
            bool executeOnEnter = false;

            if (player != null)
            {
                executeOnEnter = player.levUp.unlock[2] || stompOnEnter;
            }

            for (int i = 4; i < Game1.character.Length; i++)
            {
                if (!Game1.character[i].exists) continue;
                if (HitManager.GetSameTeam(c.ID, i)) continue;

                if (Game1.character[i].cAnim.canStompled && Game1.character[i].downFrame > 0 && Game1.character[i].executed < 0)
                {
                    Vector3 d = c.loc - Game1.character[i].loc;
                    if (d.X > -250 && d.X < 250 && d.Y > -50 && d.Y < 50)
                    {
                        float td = Math.Abs(d.X) + Math.Abs(d.Y);
                        if (smackMe == -1)
                        {
                            smackDist = td;
                            smackMe = i;
                        }
                        else if (td < smackDist)
                        {
                            smackMe = i;
                            smackDist = td;
                        }
                    }
                }

                if (executeOnEnter && Game1.character[i].cAnim.canStomp && Game1.character[i].hp < Game1.character[i].GetMaxHP() / 2 && Game1.character[i].downFrame > 0 && Game1.character[i].executed < 0)
                {
                    Vector3 d = c.loc - Game1.character[i].loc;
                    if (d.X > -150 && d.X < 150 && d.Y > -50 && d.Y < 50)
                    {
                        float td = Math.Abs(d.X) + Math.Abs(d.Y);
                        if (smackMe == -1)
                        {
                            smackDist = td;
                            smackMe = i;
                            continue;
                        }
                        else if (td < smackDist)
                        {
                            smackMe = i;
                            smackDist = td;
                            continue;
                        }
                    }
                }
            }

            return smackMe;
        }

        /// <summary>
        /// Leeching needs defIdx 1 with a Player, unlock 3 and a target. It runs Stomp in leech
        /// mode.
        /// </summary>
        private bool TryLeech(int leechTarg)
        {
            if (c.defIdx != 1)
            {
                return false;
            }

            Player player = Game1.gamerPlayerMap.GetPlayer(c);
            if (player == null)
            {
                return false;
            }

            if (!player.levUp.unlock[3])
            {
                return false;
            }

            if (leechTarg < 0)
            {
                return false;
            }

            if (Game1.character[leechTarg].charUpdate.Stomp(c, true))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A target that can be stompled can always be stomped. Any other target needs unlock 2.
        /// </summary>
        private bool TryStomp(int stompTarg)
        {
            if (stompTarg < 0)
            {
                return false;
            }
            if (!Game1.character[stompTarg].cAnim.canStompled)
            {
                Player player = Game1.gamerPlayerMap.GetPlayer(c);
                if (player == null)
                {
                    return false;
                }

                if (!player.levUp.unlock[2])
                {
                    return false;
                }
            }

            if (Game1.character[stompTarg].charUpdate.Stomp(c))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Dodge hop. It moves 500 sideways in Y with p = -1 for up and +1 for down, rises at 500,
        /// and turns ethereal. Held left or right adds run speed on X.
        /// </summary>
        private void Dodge(float p)
        {
            c.cAnim.SetAnimation("fly", true);
            c.state = 1;
            c.traj.Z = 500;
            c.traj.Y = p * 500;

            Sound.PlaySnd(Sound.Category.FX, "throw");

            c.ethereal = true;

            if (c.charKeys.keyLeft)
            {
                c.traj.X = -RunSpeed();
            }
            if (c.charKeys.keyRight)
            {
                c.traj.X = RunSpeed();
            }
        }

        public bool Stomp(Character stomper)
        {
            return Stomp(stomper, false);
        }

        /// <summary>
        /// Called on the victim. The stomper is placed at the part with idx 1066 in the first
        /// keyframe of the victim's stompled animation, or stomped if it cannot be stompled. That
        /// part's offset is mirrored by facing, with X scaled by 0.8. Returns false when the
        /// animation or the part is missing.
        /// </summary>
        public bool Stomp(Character stomper, bool leech)
        {
            int anim = c.cAnim.canStompled ? c.cAnim.CheckAnim("stompled") : c.cAnim.CheckAnim("stomped");

            // Victims that can be stompled are never leeched; they are executed instead.
            if (c.cAnim.canStompled) leech = false;

            if (anim > -1)
            {
                xCharEdit.Character.Animation a = Game1.charDef[c.defIdx].GetAnimation(anim);
                int refID = a.keyFrame[0].frameRef;
                xCharEdit.Character.Frame f = Game1.charDef[c.defIdx].GetFrame(refID);
                for (int i = 0; i < f.GetPartArray().Length; i++)
                {
                    if (f.part[i].idx > -1 && f.part[i].idx - 1000 == 66)
                    {
                        stomper.executingLoc.X = c.loc.X + f.part[i].location.X * (c.face == 0 ? 1 : -1) * 0.8f;
                        stomper.executingLoc.Y = c.loc.Y + f.part[i].location.Y;
                        stomper.executingLoc.Z = 0;
                        stomper.state = 0;
                        stomper.face = c.face;
                        if (f.part[i].flip == 1)
                        {
                            stomper.face = 1 - stomper.face;
                        }
                        if (leech)
                        {
                            stomper.cAnim.SetAnimation("leech");
                            // Leeching stands 100 further out: (face - 0.5) × 200 is ±100. A
                            // player in state 3 adds to the soul count of achievement 7 and
                            // unlocks it locally.
                            stomper.executingLoc.X += (c.face - 0.5f) * 200;

                            if (stomper.ID < 4)
                            {
                                Player player = Game1.gamerPlayerMap.GetPlayer(stomper);
                                if (player != null)
                                {
                                    if (player.state == 3)
                                    {
                                        CaptureSouls cap = (CaptureSouls)player.achievements.achievement[7];
                                        cap.soulCount++;
                                        if (!cap.unlocked)
                                        {
                                            cap.Unlock(false /* NetSend */);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        if (c.cAnim.canStompled)
                        {
                            stomper.cAnim.SetAnimation("mstompidle");
                            stomper.executionThresh = 0;
                        }
                        else
                        {
                            stomper.cAnim.SetAnimation("stomp");
                        }

                        // Links both sides: the victim stays down for 5 s and records its
                        // executioner, and the stomper stops and starts its execution timer.
                        stomper.traj = new Vector3();
                        c.downFrame = 5;
                        stomper.executing = c.ID;
                        stomper.executingFrame = 0;
                        c.executed = stomper.ID;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Ends a minion. A player character returns to the good guys. A grounded charmed enemy is
        /// killed with the execution animation when it has one, or launched in jhit, and goes back
        /// to the bad guys. An uncharmed one despawns.
        /// </summary>
        public void KillMinion()
        {
            if (c.ID < 4)
            {
                c.team = Character.Team.GoodGuys;
                c.charmed = false;
            }
            else
            {
                if (c.state == Character.STATE_GROUND)
                {
                    if (c.charmed)
                    {
                        Sound.PlaySnd(Sound.Category.FX, "chunk");
                        Sound.PlaySnd(Sound.Category.FX, "poison");
                        if (c.cAnim.canExe)
                        {
                            c.cAnim.SetAnimation("exe", true);
                            c.hp = 0;
                        }
                        else
                        {
                            c.cAnim.SetAnimation("jhit", true);
                            c.loc.Z += 10;
                            c.state = 1;
                            c.hp = 0;
                        }

                        c.charmed = false;
                        c.team = Character.Team.BadGuys;
                    }
                    else
                    {
                        c.cAnim.SetAnimation("despawn", true);
                    }
                }
                else
                {
                    // if hover, set to jhit, so it falls.
                    if (c.cAnim.animName == "hover")
                    {
                        c.cAnim.SetAnimation("jmid");
                    }
                    // Airborne minions cannot end yet. Hover drops to jmid so they fall, and the
                    // check repeats through Update's minion timer.
                    c.minionFrame = 1; // Try again in 1 second
                }
            }
        }

        /// <summary>
        /// Queues a deferred effect particle at the character with val and flags. Zero or negative
        /// amounts queue nothing.
        /// </summary>
        public void DoDeferredUp(int flags, float val)
        {
            if (val > 0)
            {
                Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, c.loc, new Vector3(), val, 0, flags, c.ID);
            }
        }

        private void CartTruckCheck()
        {
            // Godzilla trucks in cart mode, once fully entered, hit grounded player characters in
            // cartidle. The hit zone is anywhere left of 400 ahead of the truck and within ±200 in
            // Y. Hit players are knocked forward at 1500 and damaged by the map level's factor,
            // and those killed are launched up.
            if (!c.godzilla) return;
            if (Game1.map.specialModeMgr.IsCarts())
            {
                if (c.godzillaInFrame > 0) return;

                for (int i = 0; i < 4; i++)
                {
                    if (Game1.character[i].exists && Game1.character[i].loc.X < c.loc.X + 400 &&
                        Game1.character[i].loc.Y > c.loc.Y - 200 &&
                        Game1.character[i].loc.Y < c.loc.Y + 200 &&
                        Game1.character[i].state == Character.STATE_GROUND &&
                        Game1.character[i].cAnim.animName == "cartidle")
                    {
                        Sound.PlaySnd(Sound.Category.FX, "cartland");
                        Sound.PlaySnd(Sound.Category.FX, "hit");

                        Game1.character[i].cAnim.SetAnimation("carthit");
                        Game1.character[i].traj.X = 1500;
                        if (Game1.character[i].ID < 4)
                        {
                            Game1.character[i].Damage(CharStats.levelFac[Game1.Map().level], null, Game1.character[i].loc.Z + Rand.GetRandomFloat(50, 100));
                            if (Game1.character[i].hp < 0)
                            {
                                Game1.character[i].cAnim.SetAnimation("jhit");
                                Game1.character[i].state = 1;
                                Game1.character[i].traj = new Vector3(0, 0, 500);
                            }
                        }
                    }
                }
            }
            else
            {
                c.traj = new Vector3();
            }
        }

        /// <summary>
        /// Starts a 0.5 s pull toward loc. The air case does the pulling.
        /// </summary>
        public void SetAirJuggle(Vector3 loc)
        {
            airJuggleVec = loc;
            airJuggleFrame = .5f;
        }

        /// <summary>
        /// A counter caps the remaining window at 0.2 s, plays special as lastMagic 4 and turns
        /// ethereal. A strong counter also needs at least 15 MP.
        /// </summary>
        private void TryCounter(bool strongThrow)
        {
            if (counterFrame > 0.2f)
            {
                counterFrame = 0.2f;
            }
            c.lastMagic = 4;
            c.cAnim.SetAnimation("special");
            c.ethereal = true;

            c.charTrigs.strongthrow = strongThrow;
            if (c.mp < 15) c.charTrigs.strongthrow = false;

            c.slow = 0;
        }

        /// <summary>
        /// Picks the slot from the pressed keys. Later keys win, so teamup beats B, B beats A, and
        /// so on. Slot value 8 runs combo magic, and other slots cost their catalog price for
        /// definitions 0..5. Zero cost casts nothing.
        /// </summary>
        private void TrySpecial(Character c, CharAnim cAnim)
        {
            if (c.buffs.eyeFrozen) return;

            #region cAnim.SetAnimation("special") Logic
            {
                if (c.charKeys.keySpecialX)
                {
                    c.lastMagic = 0;
                }
                if (c.charKeys.keySpecialY)
                {
                    c.lastMagic = 1;
                }
                if (c.charKeys.keySpecialA)
                {
                    c.lastMagic = 2;
                }
                if (c.charKeys.keySpecialB)
                {
                    c.lastMagic = 3;
                }
                if (c.charKeys.keySpecialTeamup)
                {
                    c.lastMagic = 5;
                }

                float cost = 0;
                if (c.stats.specialSlot[c.lastMagic] > -1 && c.defIdx >= 0 && c.defIdx < 6)
                {
                    if (c.stats.specialSlot[c.lastMagic] == 8)
                    {
                        DoComboMagic(c, cAnim);
                        return;
                    }
                    cost = Magic.charSpellCatalog[c.defIdx].spell[c.stats.specialSlot[c.lastMagic]].cost;
                }

                if (cost <= 0)
                {
                    return;
                }

                Player player = Game1.gamerPlayerMap.GetPlayer(c);
                // Casting needs a cooldown of 1 or less. It adds cost × the cooldown stat, so cost
                // 10 with factor 0.8 adds 8, and coolMax records that as the new full bar. The
                // double buff is used up to reset the cooldown to 1, giving a free recast.
                if (player.magic.coolDown[c.stats.specialSlot[c.lastMagic]] <= 1)
                {
                    cost *= c.stats.GetCooldown();
                    player.magic.coolDown[c.stats.specialSlot[c.lastMagic]] += cost;
                    player.magic.coolMax[c.stats.specialSlot[c.lastMagic]] = player.magic.coolDown[c.stats.specialSlot[c.lastMagic]];

                    cAnim.SetAnimation("special");
                    c.ethereal = true;
                    if (c.buffs.doub)
                    {
                        c.buffs.SetBuff(17, 0);
                        c.buffs.doub = false;

                        player.magic.coolDown[c.stats.specialSlot[c.lastMagic]] = 1;
                        player.magic.coolMax[c.stats.specialSlot[c.lastMagic]] = player.magic.coolDown[c.stats.specialSlot[c.lastMagic]];
                    }
                }
            }
            #endregion
        }

        private void DoComboMagic(Character c, CharAnim cAnim)
        {
            c.charTeamup.DoComboMagic(c, cAnim);
        }

        /// <summary>
        /// Player characters run at 350 × the speed stat adjusted by 0.1 × the move-speed relic.
        /// Others use their runSpeed field.
        /// </summary>
        public float RunSpeed()
        {
            if (c.ID < 4)
            {
                return 350 * c.stats.GetSpeedAdjust(0.1f) * c.stats.relics.GetMoveSpeed();
            }

            return c.runSpeed;
        }

        /// <summary>
        /// Moves the character by val in three passes: X, then Y, then Z with no checks. Each
        /// horizontal pass tests the map with probes at the position and 50 to either side, then
        /// tests smashables. The result sets touchSmashID and the touch timers that other code
        /// reads.
        /// </summary>
        private void Move(Vector3 val, bool remote)
        {
            float probeLength = 50; // touch
            float probeHeight = 150;

            MapEdit.map.Map map = Game1.Map();
            touchSmashID = -1;
            CharKeys charKeys = c.charKeys;
            CharAnim cAnim = c.cAnim;

            Vector3 lastloc = c.loc;

            bool touchingSmashable = false;
            bool touchingVaultable = false;
            bool touchingBlock = false;
            // Birdemic slows all motion: to half for non-players and 95 % for player characters.
            if (Game1.map.specialModeMgr.IsBirdemic())
            {
                if (c.ID >= 4)
                {
                    val *= 0.5f;
                }
                else
                {
                    val *= 0.95f;
                }
            }
            // Bosses and minibosses within 200 of a screen edge always step at least 1 unit
            // inward. This applies outside cinema bars, brooms, highway and escape.
            if ((c.boss || c.miniboss) && !Game1.map.specialModeMgr.IsCinemaBars() && !Game1.map.specialModeMgr.IsBrooms() && !Game1.map.specialModeMgr.IsHighway()
                && c.defeatedEscapingMode == 0)
            {
                Vector2 screenLoc = ScrollManager.GetScreenLoc(c.loc, 0);
                if (screenLoc.X < 200 && val.X < 1)
                {
                    val.X = 1;
                }
                if (screenLoc.X > ScrollManager.screenSize.X - 200 && val.X > -1)
                {
                    val.X = -1;
                }
            }
            c.loc.X += val.X;

            bool m1 = c.GetNoBarriers();
            // Wall checks are skipped when the character, the transition or the mode turns
            // barriers off, and during transition walks.
            if (!Game1.map.transMgr.GetNoBarriers() && !m1 &&
                !Game1.map.transMgr.GetMoveRight(c) && !Game1.map.transMgr.GetMoveLeft(c) &&
                !Game1.map.specialModeMgr.GetNoBarriers())
            {
                bool floorIsLava = Game1.map.specialModeMgr.GetFloorIsLava();
                // Floor-is-lava lets airborne enemies more than 100 up pass over walls. Grounded
                // characters, low ones and good guys still collide.
                if (c.state == Character.STATE_GROUND || c.loc.Z < 100 || c.team == Character.Team.GoodGuys)
                {
                    floorIsLava = false;
                }
                if (!floorIsLava &&
                    (map.TestCol(c.loc) || map.TestCol(c.loc + new Vector3(-probeLength, 0, 0))
                    || map.TestCol(c.loc + new Vector3(probeLength, 0, 0))))
                {
                    c.loc.X = lastloc.X;

                    // A wall counts as vaultable unless all three probes 150 higher also hit.
                    if (!(map.TestCol(c.loc + new Vector3(0, 0, probeHeight)) &&
                        map.TestCol(c.loc + new Vector3(-probeLength, 0, probeHeight)) &&
                        map.TestCol(c.loc + new Vector3(probeLength, 0, probeHeight))))
                    {
                        touchingVaultable = true;
                    }

                    // A character still stuck after the revert is pushed by the map's escape
                    // direction × frame time. defIdx 29 and wallspiked characters are exempt.
                    if ((map.TestCol(c.loc) || map.TestCol(c.loc + new Vector3(-probeLength, 0, 0)) ||
                        map.TestCol(c.loc + new Vector3(probeLength, 0, 0))) && c.defIdx != 29 &&
                        c.cAnim.animName != "wallspiked")
                    {
                        c.loc.X += map.GetEscapeX(c.loc) * Game1.frameTime;
                    }
                }
            }

            bool carLand = Game1.map.specialModeMgr.IsCarts();
            bool surfLand = Game1.map.specialModeMgr.IsSurf();
            bool punching = Game1.map.specialModeMgr.IsFunleashed();

            // The smashable pass is skipped in funleashed mode, in escape mode 1 and when the
            // character ignores barriers. Thrown and carried smashables never collide.
            if (!punching && c.defeatedEscapingMode != 1 && !m1)
            {
                for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                {
                    if (Game1.sMan.smashable[i].exists == false || Game1.sMan.smashable[i].thrown > -1 || Game1.sMan.smashable[i].carried > -1)
                    {
                        continue;
                    }

                    Vector3 loc = Game1.sMan.smashable[i].loc;

                    // In cart and surf modes, smashable Y is shifted by the slope at that X, and
                    // liftable 4 and 5 by their catalog Y offset, before the overlap test.
                    if (carLand || surfLand)
                    {
                        loc.Y -= Game1.map.specialModeMgr.InclineDifY(loc.X);
                    }

                    SmashEdit.smashables.SmashDef def = Game1.sMan.catalog.smash[Game1.sMan.smashable[i].def];
                    if (def.liftable == 4 || 
                        def.liftable == 5)
                    {
                        loc.Y -= def.offset.Y * 0.8f;
                    }

                    // Growing smashables shrink the box by their spawn progress: spawnInFrame 0.25
                    // leaves 75 % of the size.
                    Vector3 size = Game1.sMan.smashable[i].size;
                    if (Game1.sMan.smashable[i].spawnInFrame > 0)
                    {
                        size *= 1 - Game1.sMan.smashable[i].spawnInFrame;
                    }

                    if (c.loc.X > loc.X - size.X / 2 && c.loc.X < loc.X + size.X / 2 &&
                        c.loc.Y > loc.Y - size.Y / 2 && c.loc.Y < loc.Y + size.Y / 2)
                    {
                        // Airborne characters take hazard hits from liftable 4. In cart mode a
                        // grounded character crashes: the smashable is destroyed, player
                        // characters take the level's damage and may be launched if killed, and
                        // non-players are knocked back at 1000.
                        if (def.liftable == 4 && c.state == Character.STATE_AIR)
                        {
                            Game1.sMan.smashable[i].HitHazard(c);
                        }
                        else if (carLand)
                        {
                            if (c.state != Character.STATE_GROUND) continue;
                            QuakeManager.SetQuake(0.6f);
                            //Car land hit
                            if (c.ID < 4) Sound.PlaySnd(Sound.Category.FX, "cartland");
                            Sound.PlaySnd(Sound.Category.FX, "hit");

                            cAnim.SetAnimation("carthit");
                            Game1.sMan.smashable[i].Destroy(c.ID, false /* net */);

                            if (c.ID < 4)
                            {
                                c.Damage(CharStats.levelFac[map.level], null, c.loc.Z + Rand.GetRandomFloat(50, 100));

                                if (c.hp < 0)
                                {
                                    c.cAnim.SetAnimation("jhit");
                                    c.state = 1;
                                    c.traj = new Vector3(0, 0, 500);
                                }
                            }
                            else
                            {
                                c.traj.X = -1000;
                            }
                        }
                        else if (surfLand)
                        {
                            // In surf mode, hitting a smashable below Z 200 launches the surfer to
                            // Z 100 at 1000 upward and destroys the smashable, passing the client
                            // flag to Destroy.
                            if (c.loc.Z < 200)
                            {
                                QuakeManager.SetQuake(0.6f);
                                //Car land hit
                                cAnim.SetAnimation("surfhit");
                                c.traj.Z = 1000;
                                c.state = 1;
                                c.loc.Z = 100;
                                Game1.sMan.smashable[i].Destroy(c.ID, NetSession.IsClient() /* net */);
                            }
                        }
                        else
                        {
                            // Remote characters simply undo the step. Local ones are pushed 0.1
                            // past the nearer X edge.
                            if (remote)
                            {
                                c.loc.X = lastloc.X;
                            }
                            else
                            {
                                if (c.loc.X < loc.X)
                                {
                                    c.loc.X = loc.X - Game1.sMan.smashable[i].size.X / 2 - 0.1f;
                                }
                                else
                                {
                                    c.loc.X = loc.X + Game1.sMan.smashable[i].size.X / 2 + 0.1f;
                                }

                                // If that push puts the character inside a wall, the smashable is
                                // destroyed instead and the move is undone.
                                if (map.TestCol(c.loc) || map.TestCol(c.loc + new Vector3(-probeLength, 0, 0))
                                    || map.TestCol(c.loc + new Vector3(probeLength, 0, 0)))
                                {
                                    Game1.sMan.smashable[i].Destroy(c.ID, false /* net */);
                                    c.loc = lastloc;
                                }
                            }

                            // Liftable 4..6 count as blocks. Other smashables count as touched
                            // only below 100 hp, and only those can become pickups through
                            // touchSmashID.
                            switch (def.liftable)
                            {
                                case 4:
                                case 5:
                                case 6:
                                    touchingBlock = true;
                                    break;
                                default:
                                    if (Game1.sMan.smashable[i].hp < 100)
                                    {
                                        touchingSmashable = true;
                                        touchSmashID = i;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            // The Y pass. Boats ignore map walls. Here the vault probes at height 150 sit 10 units
            // either side in Y.
            c.loc.Y += val.Y;
            if (!c.isBoat && (map.TestCol(c.loc) || map.TestCol(c.loc + new Vector3(-probeLength, 0, 0))
                || map.TestCol(c.loc + new Vector3(probeLength, 0, 0))))
            {
                if (!(map.TestCol(c.loc + new Vector3(0, 0, probeHeight)) &&
                    map.TestCol(c.loc + new Vector3(0, -10, probeHeight)) &&
                    map.TestCol(c.loc + new Vector3(0, 10, probeHeight))))
                {
                    touchingVaultable = true;
                }
                c.loc.Y = lastloc.Y;
            }

            // Y-pass smashable test. It pushes out along Y the same way the X pass pushes along X.
            if (!punching && !m1)
            {
                for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                {
                    if (Game1.sMan.smashable[i].exists == false || Game1.sMan.smashable[i].thrown > -1 || Game1.sMan.smashable[i].carried > -1)
                    {
                        continue;
                    }

                    Vector3 loc = Game1.sMan.smashable[i].loc;

                    if (carLand || surfLand)
                    {
                        loc.Y -= Game1.map.specialModeMgr.InclineDifY(loc.X);
                    }

                    SmashEdit.smashables.SmashDef def = Game1.sMan.catalog.smash[Game1.sMan.smashable[i].def];
                    if (def.liftable == 4 || 
                        def.liftable == 5 ||
                        def.liftable == 6)
                    {
                        loc.Y -= def.offset.Y * 0.8f;
                    }

                    if (c.loc.X > loc.X - Game1.sMan.smashable[i].size.X / 2 && c.loc.X < loc.X + Game1.sMan.smashable[i].size.X / 2 &&
                        c.loc.Y > loc.Y - Game1.sMan.smashable[i].size.Y / 2 && c.loc.Y < loc.Y + Game1.sMan.smashable[i].size.Y / 2)
                    {
                        if (def.liftable == 4 && c.state == Character.STATE_AIR)
                        {
                            Game1.sMan.smashable[i].HitHazard(c);
                        }
                        else if (carLand)
                        {
                            if (c.state != Character.STATE_GROUND) continue;
                            //Car land hit
                            QuakeManager.SetQuake(0.6f);
                            cAnim.SetAnimation("carthit");
                            Game1.sMan.smashable[i].Destroy(c.ID, false /* net */);

                            if (c.ID < 4)
                            {
                                c.Damage(CharStats.levelFac[map.level], null, c.loc.Z + Rand.GetRandomFloat(50, 100));

                                if (c.hp < 0)
                                {
                                    c.cAnim.SetAnimation("jhit");
                                    c.state = 1;
                                    c.traj = new Vector3(0, 0, 500);
                                }
                            }
                            else
                            {
                                c.traj.X = -1000;
                            }
                        }
                        else if (surfLand)
                        {
                            if (c.loc.Z < 200)
                            {
                                QuakeManager.SetQuake(0.6f);
                                //Car land hit
                                cAnim.SetAnimation("surfhit");
                                c.traj.Z = 1000;
                                c.state = 1;
                                c.loc.Z = 100;
                                Game1.sMan.smashable[i].Destroy(c.ID, false /* net */);
                            }
                        }
                        else
                        {
                            if (remote)
                            {
                                c.loc.Y = lastloc.Y;
                            }
                            else
                            {
                                if (c.loc.Y < loc.Y)
                                {
                                    c.loc.Y = loc.Y - Game1.sMan.smashable[i].size.Y / 2 - 0.1f;
                                }
                                else
                                {
                                    c.loc.Y = loc.Y + Game1.sMan.smashable[i].size.Y / 2 + 0.1f;
                                }

                                if (map.TestCol(c.loc) || map.TestCol(c.loc + new Vector3(-probeLength, 0, 0))
                                    || map.TestCol(c.loc + new Vector3(probeLength, 0, 0)))
                                {
                                    Game1.sMan.smashable[i].Destroy(c.ID, false /* net */);
                                    c.loc = lastloc;
                                }
                            }
                            switch (def.liftable)
                            {
                                case 4:
                                case 5:
                                case 6:
                                    touchingBlock = true;
                                    break;
                                default:
                                    if (Game1.sMan.smashable[i].hp < 100)
                                    {
                                        touchingSmashable = true;
                                        touchSmashID = i;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            // Height changes with no collision. Landing is decided afterwards by the state code in
            // Update.
            c.loc.Z += val.Z;
            
            // Touch timers build up only while a direction key is held, and reset when moving
            // without touching. Without input they keep their value. Creature 7 never builds up
            // the smashable timer.
            if (charKeys.keyLeft || charKeys.keyRight || charKeys.keyUp || charKeys.keyDown || charKeys.keySprintLeft || charKeys.keySprintRight)
            {
                if (touchingSmashable)
                {
                    c.touchingSmashable += Game1.frameTime;
                }
                else
                {
                    c.touchingSmashable = 0;
                }

                if (c.creature == 7)
                {
                    c.touchingSmashable = 0;
                }

                if (touchingVaultable)
                {
                    c.touchingVaultable += Game1.frameTime;
                }
                else
                {
                    c.touchingVaultable = 0;
                }
                if (touchingBlock)
                {
                    c.touchingBlock += Game1.frameTime;
                }
                else
                {
                    c.touchingBlock = 0;
                }
            }
        }

        /// <summary>
        /// Lands at ground height. No-floor modes and creatures 13 and 14 never land, so they stay
        /// airborne. Landing resets the thrown flag and allows grabs again.
        /// </summary>
        private void Land(float ground)
        {
            if (Game1.map.specialModeMgr.GetNoFloor(c) || c.creature == 13 || c.creature == 14)
            {
                return;
            }

            CharAnim cAnim = c.cAnim;
            c.state = Character.STATE_GROUND;
            thrown = false;
            c.cAnim.canGrab = true;
            c.loc.Z = ground;

            // Lava floors affect only non-good-guys. Boats sink only in explode2 and otherwise
            // stop processing here. Others sink when all three probes at their feet hit the map.
            bool floorIsLava = Game1.map.specialModeMgr.GetFloorIsLava();
            if (c.team == Character.Team.GoodGuys)
            {
                floorIsLava = false;
            }
            if (floorIsLava)
            {
                if (c.isBoat)
                {
                    if (c.cAnim.animName != "explode2")
                    {
                        return;
                    }
                    Game1.pMan.MakeSplash(c.loc, 100);
                    c.charUpdate.KillSetExistsFalse();
                }
                else
                if (Game1.map.Map().TestCol(c.loc) && Game1.map.Map().TestCol(c.loc + new Vector3(-50, 0, 0)) && Game1.map.Map().TestCol(c.loc + new Vector3(50, 0, 0)))
                {
                    Game1.pMan.MakeSplash(c.loc, 100);
                    c.charUpdate.KillSetExistsFalse();
                    return;
                }
            }

            // A dead surfer splashes and is removed instead of landing.
            if (Game1.map.specialModeMgr.IsSurf() && c.hp < 0)
            {
                Game1.pMan.MakeSplash(c.loc, 100);
                c.charUpdate.KillSetExistsFalse();
                return;
            }

            if (!c.doll)
            {
                Game1.pMan.MakeSmokeRing(c.loc, 100);
            }
            if (shockThrownBy > -1)
            {
                shockThrownBy = -1;
            }

            // The landing animation follows the airborne animation. Gore landings add sounds and
            // floor blood and make the character ethereal.
            if (cAnim.animName == "special" && cAnim.CheckAnim("specialland") > -1)
            {
                cAnim.SetAnimation("specialland");
                Sound.PlaySnd(Sound.Category.FX, "land");
            }
            else if (cAnim.animName == "fsploded")
            {
                cAnim.SetAnimation("fsplodedland");
                Sound.PlaySnd(Sound.Category.FX, "land");
                Sound.PlaySnd(Sound.Category.FX, "chunk");
                Game1.pMan.AddFloorBlood(new Vector2(c.loc.X, c.loc.Y - ground), c.creature, 1);
                c.ethereal = true;
            }
            else if (cAnim.animName == "pop")
            {
                cAnim.SetAnimation("popland");
                c.ethereal = true;
            }
            else if (cAnim.animName == "heartripped")
            {
                cAnim.SetAnimation("heartripland");
                Sound.PlaySnd(Sound.Category.FX, "land");
                Sound.PlaySnd(Sound.Category.FX, "chunk");
                Game1.pMan.AddFloorBlood(new Vector2(c.loc.X, c.loc.Y), c.creature, 1);
                c.ethereal = true;
            }
            else if (cAnim.animName == "jgrab")
            {
                cAnim.SetAnimation("land");
                Sound.PlaySnd(Sound.Category.FX, "land");
            }
            else if (cAnim.animName == "jgrabhit")
            {
                // Jump-grab slam. The victim takes 10 × the attack stat, is put on the ground and
                // smash-landed hard, and is debuffed. Both sides freeze for 0.2 s and the map's
                // recent-hit timer is set to 0.25. A player with unlock 29 holding Y over a
                // brain-smashed victim goes straight into chargeup with full overDrive.
                cAnim.SetAnimation("jgrabland");
                cAnim.frame = .9f;
                if (c.grabbing > -1)
                {
                    if (c.ID < 4)
                    {
                        c.ComboHit();
                        if (c.stats.GetShockwave() > 0)
                        {
                            MakeLandShockwave(false);
                        }
                    }
                    Character grab = Game1.character[c.grabbing];
                    grab.Damage(10 * c.stats.GetAwesomeAttack(), null, 10 + Game1.Map().GetGround(grab.loc));
                    grab.loc.Z = Game1.Map().GetGround(grab.loc);
                    grab.charUpdate.SmashLand(true);
                    c.grabbing = -1;
                    grab.grabbedBy = -1;

                    Game1.map.recentHitFrame = .25f;

                    HitManager.Debuff(grab, c, true);
                    Sound.PlaySnd(Sound.Category.FX, "crunch");

                    grab.slow = c.slow = 0.2f;
                    if (c.ID < 4)
                    {
                        Player player = Game1.gamerPlayerMap.GetPlayer(c);
                        if (player != null && player.levUp.unlock[29] &&
                            grab.cAnim.animName == "brainsmash" && c.charKeys.keyHoldY)
                        {
                            c.cAnim.SetAnimation("chargeup");
                            overDrive = 1f;
                            c.slow = 0;
                        }
                    }
                }
            }
            else if (cAnim.animName == "piledriver")
            {
                // Piledriver deals 40 × the blunt stat, discharges and freezes both sides for 0.5
                // s. It otherwise mirrors the slam.
                cAnim.SetAnimation("jgrabland");
                cAnim.frame = .9f;
                if (c.grabbing > -1)
                {
                    if (c.ID < 4)
                    {
                        c.ComboHit();
                    }
                    Character grab = Game1.character[c.grabbing];
                    grab.Damage(40 * c.stats.GetBluntAttack(), null, 10 + Game1.Map().GetGround(grab.loc));
                    grab.loc.Z = Game1.Map().GetGround(grab.loc);
                    grab.charUpdate.SmashLand(true);
                    c.grabbing = -1;
                    grab.grabbedBy = -1;

                    Game1.map.recentHitFrame = .25f;

                    HitManager.Debuff(grab, c, true);
                    Sound.PlaySnd(Sound.Category.FX, "crunch");

                    c.charUpdate.Discharge();

                    grab.slow = c.slow = 0.5f;
                }
            }
            else
                if (cAnim.animName == "jhit" || cAnim.animName == "jmid" || cAnim.animName == "jfall" || cAnim.animName == "bounce")//if jhit (killed in air, force land)
                {
                    // A thrown character takes the thrower's blunt stat as damage on landing.
                    if (thrownBy > -1)
                    {
                        c.Damage(Game1.character[thrownBy].stats.GetBluntAttack(), null, 10 + Game1.Map().GetGround(c.loc));
                        thrownBy = -1;
                    }

                    if (c.stats.GetShockwaveFall() > 0)
                    {
                        MakeLandShockwave(true);
                    }

                    // Impact speed decides the outcome. Below -2400 a big bounce, below -2100 a
                    // heavy landing; otherwise hitland at half horizontal speed. For example,
                    // -2200 gives the heavy landing.
                    if (c.traj.Z < -2400)
                    {
                        SmashLand(true);
                    }
                    else
                        if (c.traj.Z < -2100)
                        {
                            SmashLand(false);
                        }
                        else
                        {
                            c.state = Character.STATE_GROUND;
                            c.traj.X /= 2.0f;
                            cAnim.SetAnimation("hitland");
                            HitManager.TryDropTargWeapon(c);

                            // Downed characters become ethereal if they can be stompled and have
                            // at most 1 HP, and always if they are player characters.
                            if (c.cAnim.canStompled && c.hp <= 1.0f)
                            {
                                c.ethereal = true;
                            }

                            if (c.ID < 4)
                            {
                                c.ethereal = true;
                            }

                            QuakeManager.SetQuake(.2f);

                            // Big enemies shrug off a knockdown with bigMode 1 for 4 to 6 s.
                            if (c.boss || c.miniboss || c.elite)
                            {
                                c.bigMode = 1;
                                c.bigToughTime = Rand.GetRandomFloat(4, 6);
                            }
                        }
                    Sound.PlaySnd(Sound.Category.FX, "thud");
                }
                else
                {
                    // Other animations land normally. Live cars on the highway go back to driving.
                    if (Game1.map.specialModeMgr.IsHighway() && cAnim.canCar && c.hp >= 0)
                    {
                        cAnim.SetAnimation("caridle");
                    }
                    else
                    {
                        cAnim.SetAnimation("land");
                    }

                    Sound.PlaySnd(Sound.Category.FX, "land");
                }
        }

        private void MakeLandShockwave(bool defense)
        {
            // Spawns particle type 129 for the defensive wave or 128 otherwise. Its blast damage
            // is applied at once and it is removed, so it exists only for this hit.
            int s = Game1.pMan.AddParticle(defense ? 129 : 128, c.loc, new Vector3(), 0, 0, 0, c.ID);
            if (s > -1)
            {
                Game1.pMan.particle[s].owner = c.ID;
                HitManager.MakeExplodeHurt(c, Game1.pMan.particle[s], false, false);
                Game1.pMan.particle[s].exists = false;
            }
        }

        public void SmashLand(bool biggie)
        {
            CharAnim cAnim = c.cAnim;
            // A dead character that can be brain-smashed stops in place. The player who last hit
            // it scores a brain, and the head is spawned as body part type 2 at least 50 units up.
            if (c.hp <= 0 && c.cAnim.canBrainSmash)
            {
                c.state = 0;

                if (c.lastHitBy > -1 && c.lastHitBy < 4)
                {
                    Player player = Game1.gamerPlayerMap.GetPlayer(Game1.character[c.lastHitBy]);
                    if (player != null)
                    {
                        player.score_brains++;
                    }
                }

                Game1.pMan.AddFloorBlood(new Vector2(c.loc.X, c.loc.Y), c.creature, 1);
                for (int i = 0; i < 4; i++)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.BLOOD, c.loc, Rand.GetRandomVec3(-500, 500, -500, 500, 500, 1300), 0, 0, 0, c.ID);
                    Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SPRAY, c.loc, Rand.GetRandomVec3(-500, 500, -500, 500, 500, 1300), 0, 0, 0, c.ID);
                }
                cAnim.SetAnimation("brainsmash");
                QuakeManager.SetQuake(.4f);
                Sound.PlaySnd(Sound.Category.FX, "chunk");
                Sound.PlaySnd(Sound.Category.FX, "hit");

                Vector3 v = c.loc;
                if (v.Z < 50) v.Z = 50;
                Game1.pMan.bodyPartMgr.AddBodyPart(c.monsterDef, c.texVar, 2,
                    v, 
                    Rand.GetRandomVec3(-50, 50, 0, 0, 500, 1600), c.creature, c.face, -1, Rand.GetRandomFloat(-20, 20), 8);
                c.ethereal = true;
            }
            else
            {
                // Living characters lose half their horizontal speed. A big landing bounces them
                // up at 1200 and applies stasis when the hitter has it. A small one knocks them
                // down and may drop their weapon.
                c.traj.X /= 2.0f;
                if (biggie)
                {
                    if (c.lastHitBy > -1 && c.lastHitBy < 4)
                    {
                        if (Game1.character[c.lastHitBy].stats.GetStasis() > 0)
                        {
                            // Pocket watch stasis effect!
                            stasis = 1;
                        }
                    }
                    if (cAnim.CheckAnim("bounce") > -1)
                    {
                        cAnim.SetAnimation("bounce");
                    }
                    else
                    {
                        cAnim.SetAnimation("jfall");
                    }
                    c.traj.Z = 1200;
                    c.loc.Z = Game1.Map().GetGround(c.loc) + 10;
                    c.state = 1;
                    QuakeManager.SetQuake(.3f);
                }
                else
                {
                    cAnim.SetAnimation("hitland");
                    HitManager.TryDropTargWeapon(c);
                    if (c.ID < 4)
                    {
                        c.ethereal = true;
                    }
                    QuakeManager.SetQuake(.25f);
                }
            }
        }

        /// <summary>
        /// Removes the character. An enemy last hit by a player pays that player scoreVal × 10, so
        /// 2.5 gives 25, and counts a kill unless the post screen is open.
        /// </summary>
        public void KillSetExistsFalse()
        {
            if (c.lastHitBy > -1 && c.lastHitBy < 4 && c.ID >= 4 && c.team != Character.Team.GoodGuys)
            {
                Player player = Game1.gamerPlayerMap.GetPlayer(Game1.character[c.lastHitBy]);
                if (player != null)
                {
                    player.score += (int)(c.scoreVal * 10);
                    if (!Game1.map.postScreen.active)
                    {
                        player.postScreen.kills++;
                    }
                }
            }
            c.exists = false;
        }

        private void TryKillAchievement()
        {
            // The host forwards the monster definition so clients award it too.
            if (NetSession.IsHost())
            {
                NetSession.netGame.needsSendKillAchievement = c.monsterDef;
            }
            TryKillAchievement(c.monsterDef, false);
        }

        public static void TryKillAchievement(String def, bool netInduced)
        {
            // Clients award only when the host sends it. The two achievements for tepes and circe
            // are withheld in mode 72.
            if (NetSession.IsClient() && !netInduced)
            {
                return;
                // Let the host send this to us.
            }

            switch (def)
            {
                case "brute": AchievementAwarder.AwardAll(14); break;
                case "tepes": if (Game1.map.specialModeMgr.mode != 72) { AchievementAwarder.AwardAll(12); } break;
                case "mortighost": AchievementAwarder.AwardAll(13); break;
                case "truckasite": AchievementAwarder.AwardAll(22); break;
                case "mother": AchievementAwarder.AwardAll(21); break;
                case "circe": if (Game1.map.specialModeMgr.mode != 72) { AchievementAwarder.AwardAll(20); } break;
                case "gore": AchievementAwarder.AwardAll(26); break;
                case "vlad": AchievementAwarder.AwardAll(25); break;
                case "wretch": AchievementAwarder.AwardAll(24); break;
                case "baal": AchievementAwarder.AwardAll(23); break;
                default: break;
            }
        }

        public void KillMe(bool netInduced)
        {
            // On a client only a host-sent kill proceeds.
            if (NetSession.IsClient() && !netInduced)
            {
                // Let the host send this to us.
                return;
            }

            KillSetExistsFalse();

            this.TryKillAchievement();
            // Characters with a script flag set it and skip loot. In trial mode, a tepes flag also
            // starts special mode 22.
            if (c.flags != null)
            {
                IniParser.FileIniDataParser parser = new IniParser.FileIniDataParser();
                IniParser.Model.IniData mdata = parser.ReadFile("Revamp_Configuration.ini");
                bool paxDemo = Boolean.Parse(mdata["Gameplay"]["PaxDemoMode"]);
                if (GuideStuff.GetTrial() && c.flags == "tepes")
                {
                    Game1.map.specialModeMgr.Init(22);
                }
                Game1.map.mapScript.SetFlag(c.flags);
                c.flags = null;
            }
            else
            {
                DropLoot();
            }
        }

        private void DropLoot()
        {
            // Player slots and definitions 0..4 never drop loot. hasLoot is cleared first, so each
            // character drops once.
            if (!hasLoot) return;
            if (c.ID < 4/*player controlled*/) return;
            switch (c.defIdx)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    return;
                default: break;
            }
            hasLoot = false;

            // Base chance 0.05, multiplied by each existing player's loot-find factor, plus 0.04
            // for each hero beyond the first. Two players with factors 1.5 and 1.0 and two heroes
            // give 0.075 + 0.04 = 0.115.
            float chance = 0.05f;
            for (int i = 0; i < 4; i++)
            {
                if (Game1.character[i].exists)
                {
                    chance *= Game1.character[i].stats.relics.GetLootFind();
                }
            }
            if (Game1.player.heroCount > 1)
            {
                chance += 0.04f * (Game1.player.heroCount - 1);
            }

            IniParser.FileIniDataParser parser = new IniParser.FileIniDataParser();
            IniParser.Model.IniData mdata = parser.ReadFile("Revamp_Configuration.ini");
            bool paxDemo = Boolean.Parse(mdata["Gameplay"]["PaxDemoMode"]);
            // The Gameplay section's demo flag in the configuration file doubles the chance.
            if (paxDemo)
            {
                chance *= 2;
            }

            // Only a host or offline game rolls. A random item is tried first; only if that misses
            // does a second roll try food.
            if (!NetSession.IsClient())
            {
                if (Rand.CoinToss(chance))
                {
                    if (Game1.map.specialModeMgr.LootDropOk())
                    {
                        Game1.lootMgr.AddRandomItem(c.loc);
                    }
                }
                else if (Rand.CoinToss(chance))
                {
                    if (Game1.map.specialModeMgr.LootDropOk())
                    {
                        Game1.lootMgr.AddLoot(c.loc, Rand.GetRandomVec3(-50, 50, -50, 50, 300, 400),
                            Game1.food.GetRandomFood());
                    }
                }
            }

            // Hearts are rolled separately, with a 0.2 base frequency.
            TryDropHeart(.2f);

            // Clothing level starts at the enemy's level. Bosses add 2 levels and 1..4 tiers,
            // minibosses 1 and 1..3, elites one tier, and creature 15 a further level and 1..4
            // tiers.
            int clothesLevelOverride = c.stats.level;
            int clothesTierOverride = 0;
            if (c.boss)
            {
                clothesLevelOverride += 2;
                clothesTierOverride += Rand.GetRandomInt(1, 4);
            }
            else if (c.miniboss)
            {
                clothesLevelOverride += 1;
                clothesTierOverride += Rand.GetRandomInt(1, 3);
            }
            else if (c.elite)
            {
                clothesTierOverride += 1;
            }

            if (c.creature == 15)
            {
                clothesLevelOverride += 1;
                clothesTierOverride += Rand.GetRandomInt(1, 4);
            }

            // Two independent rare rolls, each with 0.05 × every existing player's rare-loot
            // factor, can each add one level and one tier.
            float extraChance = 0.05f;
            for (int i = 0; i < 4; i++)
            {
                if (Game1.character[i].exists)
                {
                    extraChance *= Game1.character[i].stats.relics.GetRareLoot();
                }
            }

            if (Rand.CoinToss(extraChance))
            {
                clothesLevelOverride += 1;
                clothesTierOverride += 1;
            }
            if (Rand.CoinToss(extraChance))
            {
                clothesLevelOverride += 1;
                clothesTierOverride += 1;
            }

            // Bosses, minibosses, elites and creature 15 always drop gear. Other enemies need the
            // loot roll. Gear is a relic 10 % of the time, otherwise clothes.
            if (!NetSession.IsClient() && (Rand.CoinToss(chance) || c.boss || c.miniboss || c.elite || c.creature == 15))
            {
                if (Game1.map.specialModeMgr.LootDropOk())
                {
                    if (Rand.CoinToss(0.1f))
                    {
                        Game1.lootMgr.AddRandomRelic(c.loc, clothesLevelOverride);
                    }
                    else
                    {
                        Game1.lootMgr.AddRandomClothes(c.loc, clothesLevelOverride, clothesTierOverride);
                    }

                    // Big drops add one more gear roll per extra hero. Creature 15 also adds
                    // clothes with 0..3 extra tiers each time.
                    if (Game1.player.heroCount > 1 && (c.boss || c.miniboss || c.elite || c.creature == 15))
                    {
                        for (int i = 1; i < Game1.player.heroCount; i++)
                        {
                            if (Rand.CoinToss(0.1f))
                            {
                                Game1.lootMgr.AddRandomRelic(c.loc, clothesLevelOverride);
                            }
                            else
                            {
                                Game1.lootMgr.AddRandomClothes(c.loc, clothesLevelOverride, clothesTierOverride);
                            }

                            if (c.creature == 15)
                            {
                                Game1.lootMgr.AddRandomClothes(c.loc, clothesLevelOverride, clothesTierOverride + Rand.GetRandomInt(0, 3));
                            }
                        }
                    }
                }
            }

            // XP is awarded at the adjusted clothing level.
            AwardXP(clothesLevelOverride, false);

            if (!Game1.map.specialModeMgr.MoneyDropOk()) return;
            // Money needs the mode's permission. Ordinary enemies drop it half the time; big ones
            // always do.
            if (!Rand.CoinToss(0.5f) && !c.boss && !c.miniboss && !c.elite) return;
            
            // Money value is the level factor × 0.05..0.25. Bosses and minibosses use their level
            // number directly, and elites get 25 % more.
            float amass = CharStats.levelFac[clothesLevelOverride] * Rand.GetRandomFloat(0.05f, 0.25f);
            if (c.boss)
            {
                amass = clothesLevelOverride;
            }
            else if (c.miniboss)
            {
                amass = clothesLevelOverride;
            }
            else if (c.elite)
            {
                amass *= 1.25f;
            }

            int loot = 0;
            // Spends the value as money particles, at most five. Each particle's value n is taken
            // from the total; particle kind b and n are chosen by the size of what is left.
            do
            {
                int b = 0;
                float n = 0.05f;

                // From 1 up, coins of value 1 are upgraded by a series of coin tosses, and later
                // tosses override earlier ones. Above 25 a toss can give kind 7 worth 20..30,
                // above 15 kind 6 worth 10..20, and plain kinds 1..5 worth 20, 10, 5 or 1 by
                // threshold.
                if (amass >= 1)
                {
                    b = Rand.GetRandomInt(1, 5);
                    n = 1.0f;
                    
                    if (amass > 25 && Rand.CoinToss(0.5f)) { b = 7; n = Rand.GetRandomInt(20, 30); }
                    if (amass > 15 && Rand.CoinToss(0.5f)) { b = 6; n = Rand.GetRandomInt(10, 20); }

                    if (amass > 20 && Rand.CoinToss(0.5f)) { b = Rand.GetRandomInt(1, 5); n = 20; }
                    if (amass > 10 && Rand.CoinToss(0.5f)) { b = Rand.GetRandomInt(1, 5); n = 10; }
                    if (amass > 5 && Rand.CoinToss(0.5f)) { b = Rand.GetRandomInt(1, 5); n = 5; }
                    if (amass > 1 && Rand.CoinToss(0.5f)) { b = Rand.GetRandomInt(1, 5); n = 1; }
                }
                else if (amass > 0.25f)
                {
                    // Small amounts drop kind 9 worth 0.25 or kind 8 worth 0.1, each 95 % of the
                    // time. Otherwise, and below 0.1, a kind-0 particle worth 0.05 drops.
                    if (Rand.CoinToss(0.95f))
                    {
                        b = 9; n = 0.25f;
                    }
                }
                else if (amass > 0.1f)
                {
                    if (Rand.CoinToss(0.95f))
                    {
                        b = 8; n = 0.1f;
                    }
                }

                Game1.pMan.AddParticle(ParticleCatalog.MONEY, c.loc, Rand.GetRandomVec3(-300, 300, -300, 300, 300, 900), n, 0, b, 0);
                loot += 1;
                amass -= n;
            } while (amass > 0 && loot <= 4);
        }

        public void AwardXP(int level, bool netInduced)
        {
            // The host queues the award for clients. A client awards only when the host sends it.
            if (NetSession.IsHost())
            {
                NetSession.netGame.AddXPToAward(level);
            }

            if (NetSession.IsClient() && !netInduced)
            {
                return;
                // We're only okay if we come from host, and we are a client.
            }
            
            for (int i = 0; i < 4; i++)
            {
                if (!Game1.character[i].exists) continue;

                Player player = Game1.gamerPlayerMap.GetPlayer(Game1.character[i]);
                if (player != null)
                {
                    // Each existing player receives deferred value type 2, scaled to that player's
                    // own squiddlus level against the enemy's level. Birdemic quarters it.
                    int pl = player.squiddlus.level;
                    float m = 1;
                    if (Game1.map.specialModeMgr.IsBirdemic())
                    {
                        m = 0.25f;
                    }
                    Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, new Vector3(), new Vector3(), CharStats.GetLevelXPValue(pl, level) * m, 0, /* VAL */ 2, i);
                }
            }
        }

        public void TryDropHeart(float baseFreq)
        {
            // Hearts drop only where the mode allows loot.
            if (!Game1.map.specialModeMgr.LootDropOk())
            {
                return;
            }

            // Frequency rises as the average health fraction of living player characters falls. At
            // 0.15 it adds 0.25 + 0.15 + 0.10, so 0.2 becomes 0.7. Level 1 doubles it and level 2
            // multiplies it by 1.5.
            float freq = baseFreq;
            int count = 0;
            float each = 0;
            for (int i = 0; i < 4; i++)
            {
                if (Game1.character[i].exists && Game1.character[i].dyingFrame <= 0)
                {
                    count++;
                    each += Game1.character[i].hp / Game1.character[i].GetMaxHP();
                }
            }
            each /= count;
            if (each < 0.4f)
            {
                freq += 0.4f - each;
            }
            if (each < 0.3f)
            {
                freq += 0.3f - each;
            }
            if (each < 0.2f)
            {
                freq += (0.2f - each) * 2f;
            }

            if (Game1.Map().level == 1)
            {
                freq *= 2;
            }
            if (Game1.Map().level == 2)
            {
                freq *= 1.50f;
            }

            // A missed heart can become a black heart (2.5 %, level 10 and up) or, failing that, a
            // blue heart (10 %, level 5 and up).
            if (Rand.CoinToss(freq))
            {
                Game1.pMan.AddParticle(ParticleCatalog.HEART, c.loc, new Vector3(), 0, 0, 0, 0);
            }
            else
                if (Rand.CoinToss(0.025f) && Game1.Map().level >= 10)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.BLACK_HEART, c.loc, new Vector3(), 0, 0, 0, 0);
                }
                else
                    if (Rand.CoinToss(0.1f) && Game1.Map().level >= 5)
                    {
                        Game1.pMan.AddParticle(ParticleCatalog.BLUE_HEART, c.loc, new Vector3(), 0, 0, 0, 0);
                    }
        }

        internal void GrabThrow()
        {
            // Throws only while the victim's link still points back. The victim flies 1500 forward
            // and 500 up in jmid, marked thrown by this character. A player's shocking-throw relic
            // also marks it for shock.
            if (c.grabbing > -1)
            {
                if (Game1.character[c.grabbing].grabbedBy == c.ID)
                {
                    Character grab = Game1.character[c.grabbing];
                    grab.state = Character.STATE_AIR;
                    grab.traj.X = (c.face == 1 ? 1 : -1) * 1500;
                    grab.traj.Z = 500;
                    grab.cAnim.SetAnimation("jmid", true);
                    grab.charUpdate.thrown = true;
                    grab.charUpdate.thrownBy = c.ID;
                    if (c.ID < 4)
                    {
                        if (c.stats.relics.GetShockingThrow())
                        {
                            grab.charUpdate.shockThrownBy = c.ID;
                        }
                    }
                    grab.grabbedBy = -1;
                    c.grabbing = -1;
                }
            }
        }

        internal void SetupCounter(int owner, Vector3 loc)
        {
            // Counters need unlock 5 and a valid attacker index.
            Player player = Game1.gamerPlayerMap.GetPlayer(c);
            if (player == null || !player.levUp.unlock[5])
            {
                return;
            }
            if (owner <= -1) return;

            if (c.ID < 4)
            {
                // For player characters the effect is centred on themselves, 1 unit down-screen.
                // The attack factor is softened to 1 + (at - 1) × 0.01, so 3 becomes 1.02.
                loc.X = c.loc.X;
                loc.Y = c.loc.Y + 1;
                float at = c.stats.GetAwesomeAttack();
                at = ((at - 1) * 0.01f) + 1; // be a little nicer
                for (int i = 0; i < c.stats.clothes.Length; i++)
                {
                    Clothes s = c.stats.clothes[i];
                    if (s == null) continue;

                    ClothesAttribs a = s.attribs;
                    // Each clothing item's four special attributes can strike back: type 5 applies
                    // debuff 1, type 7 debuff 3, type 6 debuff 2 and type 8 debuff 4, each at its
                    // own power, with matching particles and sounds.
                    for (int j = 0; j < 4; j++)
                    {
                        switch (a.attribSpecial[j].type)// Payback
                        {
                            case 5:
                                Sound.PlaySpre(4);
                                for (short q = 0; q < 4; q++)
                                {
                                    Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, loc,
                                        Rand.GetRandomVec3(300, 200, 200) + new Vector3((c.face - 0.5f) * 200, 0, 0), 1, 0, 0, c.ID);
                                }
                                Game1.character[owner].Debuff(1, a.attribSpecial[j].power, c.ID, at);
                                break;
                            case 7:
                                Sound.PlaySpre(5);
                                for (int q = 0; q < 8; q++)
                                {
                                    Game1.pMan.AddParticle(ParticleCatalog.POISON_SWING, loc,
                                        Rand.GetRandomVec3(500, 200, 200) + new Vector3((c.face - 0.5f) * 300, 0, 0), Rand.GetRandomFloat(1, 5), Rand.GetRandomFloat(0, 6.28f), 0, c.ID);
                                }
                                Game1.character[owner].Debuff(3, a.attribSpecial[j].power, c.ID, at);
                                break;
                            case 6:
                                Sound.PlaySnd(Sound.Category.FX, "zelem");
                                Game1.pMan.AddParticle(ParticleCatalog.ZAP, loc, new Vector3(), 2, 0, 0, c.ID);
                                Game1.character[owner].Debuff(2, a.attribSpecial[j].power, c.ID, at);
                                break;
                            case 8:
                                Sound.PlaySpre(3);
                                for (int q = 0; q < 8; q++)
                                {
                                    Game1.pMan.AddParticle(ParticleCatalog.ACID_SWING, loc,
                                        Rand.GetRandomVec3(500, 200, 200) + new Vector3((c.face - 0.5f) * 300, 0, 0), Rand.GetRandomFloat(1, 5), Rand.GetRandomFloat(0, 6.28f), 0, c.ID);
                                }
                                Game1.character[owner].Debuff(4, a.attribSpecial[j].power, c.ID, at);
                                break;
                        }
                    }
                }
            }

            if (c.stats.GetShockwaveCounter() > 0)
            {
                MakeLandShockwave(true);
            }

            // Both fighters freeze for a second. The 1 s counter window opens for the blockabs
            // handlers, and the defender turns ethereal.
            Sound.PlaySnd(Sound.Category.FX, "counter");
            Game1.character[owner].slow = 1;
            c.slow = 1;
            counterFrame = 1;
            c.ethereal = true;
        }

        internal void Warp()
        {
            // One random step of up to 32 units per axis is reused for every attempt. That gives a
            // straight walk from the AI target's position (10 steps), or from the current spot
            // (30).
            Vector3 tryLoc = Rand.GetRandomVec3(-1, 1, -1, 1, 0, 0);
            tryLoc *= 32;

            if (c.charAI != null && c.charAI.targ > -1 && Game1.character[c.charAI.targ].exists)
            {
                c.loc = Game1.character[c.charAI.targ].loc;

                for (int i = 0; i < 10; i++)
                {
                    Vector3 lastLoc = c.loc;
                    c.loc += tryLoc;

                    Vector2 sloc = ScrollManager.GetScreenLoc(c.loc, 0);

                    // A step is undone if it hits a wall, changes ground height, or leaves screen
                    // X 100..1180. The next attempt repeats from the same spot, so the walk stops
                    // at the first blocked step.
                    if (Game1.Map().TestCol(c.loc))
                    {
                        c.loc = lastLoc;
                    }
                    else if (Game1.Map().GetGround(c.loc) != Game1.Map().GetGround(lastLoc))
                    {
                        c.loc = lastLoc;
                    }
                    else if (sloc.X < 100 || sloc.X > 1180f)
                    {
                        c.loc = lastLoc;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 30; i++)
                {
                    Vector3 lastLoc = c.loc;
                    c.loc += tryLoc;

                    Vector2 sloc = ScrollManager.GetScreenLoc(c.loc, 0);

                    if (Game1.Map().TestCol(c.loc))
                    {
                        c.loc = lastLoc;
                    }
                    else if (Game1.Map().GetGround(c.loc) != Game1.Map().GetGround(lastLoc))
                    {
                        c.loc = lastLoc;
                    }
                    else if (sloc.X < 100 || sloc.X > 1180f)
                    {
                        c.loc = lastLoc;
                    }
                }
            }
        }

        internal void Splode()
        {
            // Explodes at 100 above the character. A meteor particle owned by the last hitter
            // deals the blast damage and is then removed. Non-players are set to -1 HP.
            int a = Game1.pMan.AddParticle(ParticleCatalog.METEOR, c.loc + new Vector3(0, 0, 100), new Vector3(), 1, 0, 0, c.lastHitBy);
            if (a > -1)
            {
                Game1.pMan.MakeExplode(c.loc + new Vector3(0, 0, 100));
                HitManager.MakeExplodeHurt(c, Game1.pMan.particle[a]);
                Game1.pMan.particle[a].exists = false;
            }
            if (c.ID >= 4)
            {
                c.hp = -1;
            }

            // The blast animation depends on state and ability. Airborne characters use fsploded
            // or jhit; grounded ones use sploded or hitland.
            if (c.state == Character.STATE_AIR)
            {
                if (c.cAnim.canFSplode)
                {
                    c.cAnim.SetAnimation("fsploded", true);
                }
                else
                {
                    c.cAnim.SetAnimation("jhit", true);
                }
            }
            else if (c.cAnim.canSplode)
            {
                c.cAnim.SetAnimation("sploded", true);
            }
            else
            {
                c.cAnim.SetAnimation("hitland", true);
            }

            c.ethereal = true;

            // The new animation's current keyframe fires its triggers and script at once, then the
            // key advances so the same keyframe is not processed again.
            c.charTrigs.UpdateTrigs(c.loc, c.size, c.face, Game1.charDef[c.defIdx].GetAnimation(c.cAnim.anim).keyFrame[c.cAnim.key].frameRef, c, c.ID);
            c.charScript.DoScript(Game1.charDef[c.defIdx].GetAnimation(c.cAnim.anim).keyFrame[c.cAnim.key], c);

            c.cAnim.key++;
        }
    }
}
