/*
 * Runs the per-keyframe script commands of a fighter's animation and keeps a small table of
 * input-triggered frame jumps between calls. DoScript walks a keyframe's commands in order and
 * dispatches each by its command code. The commands can change the fighter, spawn or alter other
 * fighters, play sounds or particles, jump the animation, or arm a slot in the gotos table.
 * UpdateGotos reads the current keys, picks an input kind into lastKey, and jumps the animation to
 * the frame stored in that kind's slot when the slot is armed. The gotos table and lastKey persist
 * across calls until ClearGotos resets them.
 */
using Microsoft.Xna.Framework;


using CharlieWin;
using CharlieWin.chars;
using CharlieWin.chars.script;
using CharlieWin.draw;
using CharlieWin.map;
using CharlieWin.map.bucket;
using CharlieWin.map.specialModes.mode;
using CharlieWin.netplay;
using CharlieWin.sfx;
using CharlieWin.particles;

using MapEdit;

using xCharEdit;

namespace CharlieWin.character {
    public class CharScript {
        /// <summary>
        /// Input kinds used as indexes into gotos, running 0 through 12. The table has 16 slots, so
        /// indexes 13 to 15 have no name here.
        /// </summary>
        public const int GOTOKEY_NONE = 0;
        public const int GOTOKEY_ATTACK = 1;
        public const int GOTOKEY_UPPER = 2;
        public const int GOTOKEY_LOWER = 3;
        public const int GOTOKEY_STRONG = 4;
        public const int GOTOKEY_STRONGUPPER = 5;
        public const int GOTOKEY_STRONGLOWER = 6;
        public const int GOTOKEY_SEC = 7;
        public const int GOTOKEY_SECUPPER = 8;
        public const int GOTOKEY_SECLOWER = 9;
        public const int GOTOKEY_GRAB = 10;
        public const int GOTOKEY_RELEASE = 11;
        public const int GOTOKEY_CHARGEX = 12;
        /// <summary>
        /// The input kind most recently picked by UpdateGotos. UpdateGotos never resets it to
        /// GOTOKEY_NONE, so a kind picked on one call stays in place on later calls until another
        /// kind overwrites it or ClearGotos runs.
        /// </summary>
        public int lastKey;

        /// <summary>
        /// Frame number to jump to for each input kind, where -1 means the slot is not armed.
        /// DoScript commands fill the slots. The GOTOKEY_CHARGEX slot holds the flag value 1 rather
        /// than a frame.
        /// </summary>
        public int[] gotos = new int[16];

        /// <summary>
        /// Every slot starts at -1 because each test here is "&gt; -1". A default 0 would read as
        /// an armed jump to frame 0.
        /// </summary>
        public CharScript() {
            for(int i = 0; i < gotos.Length; i++) {
                gotos[i] = -1;
            }
        }

        /// <summary>
        /// Call to process key presses for this character.
        /// </summary>
        public void UpdateGotos(Character c, CharKeys charKeys) {
            // The checks run in a fixed order and each later match overwrites lastKey, so the last
            // one that matches wins. For example, keyAttack and keyGrab together give GRAB, and an
            // armed release with both holds let go beats every button. Attack with keyDown gives
            // UPPER and attack with keyUp gives LOWER. SEC, SECUPPER, SECLOWER, STRONGUPPER and
            // STRONGLOWER are never picked here.
            if(charKeys.keyAttack) {
                lastKey = GOTOKEY_ATTACK;
            }
            if(charKeys.keyAttack && charKeys.keyDown) {
                lastKey = GOTOKEY_UPPER;
            }
            if(charKeys.keyAttack && charKeys.keyUp) {
                lastKey = GOTOKEY_LOWER;
            }
            if(charKeys.keyStrong) {
                lastKey = GOTOKEY_STRONG;
            }
            if(charKeys.keyGrab) {
                lastKey = GOTOKEY_GRAB;
            }
            // A release fires only once its slot has been armed by SET_REL_GOTO and neither the X
            // hold nor the Y hold is still down.
            if(gotos[GOTOKEY_RELEASE] > -1 && !charKeys.keyHoldX && ! charKeys.keyHoldY) {
                lastKey = GOTOKEY_RELEASE;
            }
            // This block applies only to fighters in slots 0 to 3 that map to a player, and only
            // to defIdx 3 or 1. With unlock 9, charge grows by the frame time on every call while
            // the release slot is armed. Without it, the release is forced at once, even while a
            // hold key is down.
            if(gotos[GOTOKEY_RELEASE] > -1 && c.ID < 4) {
                Player p = Game1.gamerPlayerMap.GetPlayer(c);

                if(p != null) {
                    if(c.defIdx == 3) {
                        if(p.levUp.unlock[9]) {
                            c.charUpdate.charge += Game1.frameTime;
                        } else {
                            lastKey = GOTOKEY_RELEASE;
                        }
                    }
                    if(c.defIdx == 1) {
                        if(p.levUp.unlock[9]) {
                            c.charUpdate.charge += Game1.frameTime;
                        } else {
                            lastKey = GOTOKEY_RELEASE;
                        }
                    }
                }
            }
            // This slot is armed with the value 1 by COMMAND_CHECK_CHARGE_X rather than a frame
            // number. Here it only acts as a flag, and the move fires once the Y hold is let go.
            if(gotos[GOTOKEY_CHARGEX] > -1 && ! c.charKeys.keyHoldY) {
                // overDrive is saved before SetAnimation and written back after it, so the charge
                // survives whatever SetAnimation does to that field.
                float ftemp = c.charUpdate.overDrive;

                if(c.defIdx == 3) {
                    // defIdx 3 gets its own "chargexf" animation, and every other fighter gets
                    // "chargex".
                    c.cAnim.SetAnimation("chargexf");
                } else {
                    c.cAnim.SetAnimation("chargex");
                }
                c.charUpdate.overDrive = ftemp;
                // Right is tested before left, so if both are held the fighter ends up facing 0.
                if(charKeys.keyRight) {
                    c.face = 1;
                }
                if(charKeys.keyLeft) {
                    c.face = 0;
                }
                Sound.PlaySnd(Sound.Category.FX, "throw");
            }
            // The jump uses whatever lastKey holds, including a value kept from an earlier call,
            // but only if that kind's slot is armed. Facing follows the direction keys first, so
            // the new frame plays in the direction being pressed.
            if(lastKey != GOTOKEY_NONE) {
                if(gotos[lastKey] > -1) {
                    if(charKeys.keyRight) {
                        c.face = 1;
                    }
                    if(charKeys.keyLeft) {
                        c.face = 0;
                    }
                    c.cAnim.Gotoframe(gotos[lastKey]);
                }
            }
        }

        /// <summary>
        /// Disarms every slot and forgets the last input, so UpdateGotos does nothing until
        /// DoScript arms slots again.
        /// </summary>
        public void ClearGotos() {
            lastKey = GOTOKEY_NONE;
            for(int i = 0; i < gotos.Length; i++) {
                gotos[i] = -1;
            }
        }

        /// <summary>
        /// Does a keyframe's scripts.
        /// </summary>
        public bool DoScript(xCharEdit.Character.KeyFrame k, Character c) {
            // doBreak stops the loop after the current command has finished. b records whether any
            // non-null command was met and is the value returned.
            bool doBreak = false;
            bool b = false;

            // A keyframe with no command array reports false. An array made only of null entries
            // also ends with false.
            if(k.GetScriptCommandArray() == null) {
                return false;
            }
            for(int i = 0; i < k.GetScriptCommandArray().Length; i++) {
                ScriptCommand s = k.GetScriptCommand(i);
                if(s != null) {

                    // Set before the switch, so even a command code that matches no case counts as
                    // a command.
                    b = true; // there is a command
                    switch(s.command) {
                        case ScriptCommandParser.COMMAND_QUAKE:
                            // iParam is in tenths, so an iParam of 5 gives a quake of 0.5.
                            QuakeManager.SetQuake((float)s.iParam / 10f);
                            break;
                        case ScriptCommandParser.COMMAND_JOYJUMP:
                            c.JoyJump();
                            break;

                        case ScriptCommandParser.COMMAND_DISCHARGE:
                            // overDrive is zeroed after Discharge returns, whatever Discharge
                            // itself leaves in that field.
                            c.charUpdate.Discharge();
                            c.charUpdate.overDrive = 0f;
                            break;
                        case ScriptCommandParser.COMMAND_CHARGE_SMACK:
                            // The follow-up needs a recorded victim and a full overDrive of at
                            // least 1. It launches only if the victim is more than 200 above in Z.
                            // For example, with the attacker at Z 0, a victim at Z 250 triggers it
                            // and a victim at Z 150 does not.
                            if(c.charUpdate.chargeUpperVictim > -1 && (c.charUpdate.overDrive >= 1f)) {
                                Character victim = Game1.character[c.charUpdate.chargeUpperVictim];
                                if(victim.loc.Z > c.loc.Z + 200) {
                                    c.state = Character.STATE_AIR;
                                    c.charUpdate.SetAirJuggle(victim.loc);
                                    victim.charUpdate.SetAirJuggle(victim.loc);
                                    // Both fighters juggle around the victim's spot, but the
                                    // attacker's target is moved 100 away from its facing, to -100
                                    // when facing right.
                                    c.charUpdate.airJuggleVec.X += ((c.face == Character.FACE_RIGHT) ? -1f : 1f) * 100f;
                                    float ftemp = c.charUpdate.overDrive;

                                    c.cAnim.SetAnimation("chargefly");
                                    c.charUpdate.overDrive = ftemp;
                                    Sound.PlaySnd(Sound.Category.FX, "swing");
                                    c.traj = new Vector3(0f, 0f, 1f);
                                    c.loc.Z += 10f;
                                }
                            }
                            // The recorded victim is cleared every time this command runs, whether
                            // or not the launch happened, so the follow-up can fire at most once
                            // per recorded victim.
                            c.charUpdate.chargeUpperVictim = -1;
                            break;
                        case ScriptCommandParser.COMMAND_GRABFREE:
                            // Frees this fighter from its grabber. The grabber's link is cleared
                            // and it plays "hit" on the ground or "fly" in the air.
                            if(c.grabbedBy > -1) {
                                Game1.character[c.grabbedBy].grabbing = -1;
                                if(Game1.character[c.grabbedBy].state == Character.STATE_GROUND) {
                                    Game1.character[c.grabbedBy].cAnim.SetAnimation("hit");
                                } else {
                                    Game1.character[c.grabbedBy].cAnim.SetAnimation("fly");
                                }
                                c.grabbedBy = -1;
                                Sound.PlaySpre(Sound.SPRE_BLOCK);
                                Sound.PlaySnd(Sound.Category.FX, "throw");
                            }
                            break;
                        case ScriptCommandParser.COMMAND_GRAB_SCYTHE:
                            ((ChurchKiller)Game1.map.specialModeMgr.catalog.mode[40]).GrabScythe();
                            break;
                        // Raw code 101 drops the fighter being held into "jhit", clears the link
                        // on both sides, and then forces this fighter to idle even when nothing
                        // was held.
                        case 101:
                            if(c.grabbing > -1) {
                                Game1.character[c.grabbing].cAnim.SetAnimation("jhit");
                                Game1.character[c.grabbing].grabbedBy = -1;
                                c.grabbing = -1;
                            }
                            c.cAnim.SetAnimation("idle", true);
                            break;
                        case ScriptCommandParser.COMMAND_STRIKE_SCYTHE:
                            ((ChurchKiller)Game1.map.specialModeMgr.catalog.mode[40]).StrikeScythe();
                            break;
                        case ScriptCommandParser.COMMAND_CLEAR_REL:
                            // Disarming the release slot also stops the charge build-up and the
                            // forced release in UpdateGotos, since both test this slot.
                            gotos[GOTOKEY_RELEASE] = -1;
                            break;
                        case ScriptCommandParser.COMMAND_ELECTROSHIELD:
                            c.buffs.SetBuff(18, 10);
                            Sound.PlaySnd(Sound.Category.FX, "zbomb");
                            break;
                        case ScriptCommandParser.COMMAND_GIANT:
                            c.giant = true;
                            break;
                        case ScriptCommandParser.COMMAND_MINIONATE:
                            // Picks one of player slots 0 to 3 that exists with hp of at least 0,
                            // so zero hp still qualifies. The first such slot is always taken.
                            // Each later one replaces it when Rand.CoinToss passes with
                            // 1/faActive, where faActive counts eligible slots so far plus one;
                            // the second is tried at 1/3 and the third at 1/4.
                            float faActive = 1f;
                            int iFirstActive = -1;

                            for(int j = 0; j < 4; j++) {
                                if(Game1.character[j].exists && Game1.character[j].hp >= 0f) {
                                    if(iFirstActive == -1) {
                                        iFirstActive = j;
                                    }
                                    faActive += 1f;
                                    if(Rand.CoinToss(1f / faActive)) {
                                        iFirstActive = j;
                                    }
                                }
                            }
                            // If no slot qualified, nothing changes, not even the caster's
                            // jobFrame.
                            if(iFirstActive > -1) {
                                c.charAI.jobFrame = -1f;
                                Game1.character[iFirstActive].team = Character.Team.BadGuys;
                                Game1.character[iFirstActive].charmed = true;
                                Game1.character[iFirstActive].cAnim.SetAnimation("jhit", true);
                                Game1.character[iFirstActive].traj = new Vector3(0f, 0f, 800f);
                                Game1.character[iFirstActive].state = Character.STATE_AIR;
                                Game1.character[iFirstActive].charUpdate.airJuggleFrame = 2f;
                                Game1.character[iFirstActive].charUpdate.airJuggleVec = Game1.character[iFirstActive].loc + new Vector3(0f, 0f, 100f);
                                // The minion time grows with heroCount, so a heroCount of 2 gives
                                // 4 + 8 = 12.
                                Game1.character[iFirstActive].minionFrame = 4f + Game1.player.heroCount * 4f;
                                Game1.character[iFirstActive].minion = true;
                                Game1.character[iFirstActive].minionOwner = c.ID;
                                Game1.character[iFirstActive].charAI.aiDef = 1;
                                Game1.character[iFirstActive].charAI.jobFrame = -1f;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_GOTHREE:
                            // The definition is loaded before defIdx points at it, so the fighter
                            // never refers to an unloaded definition.
                            if(!Game1.charDef[84].loaded) {
                                Game1.charDef[84].Load();
                            }

                            c.defIdx = 84;
                            c.creature = 10;
                            c.monsterDef = "three";
                            c.cAnim.SetAnimation("idle", true);
                            c.godzilla = true;
                            c.godzillaInFrame = 10f;
                            c.godzillaDieFrame = 0f;
                            // The fighter is placed near the map's far right edge. For a map xSize
                            // of 3, X is 3 × 1280 − 500 = 3340.
                            c.loc.X = Game1.Map().xSize * 1280f - 500;
                            c.loc.Y = 900f;
                            c.loc.Z = 0f;
                            c.charAI.aiDef = 28;
                            c.charAI.job = 36;
                            c.charAI.jobFrame = -1f;

                            // Both extra monsters spawn at the new position with Y offset by -100.
                            Bucket.MakeMonster("threehandi", c.loc + new Vector3(0f, -100, 0f), "");
                            Bucket.MakeMonster("threehando", c.loc + new Vector3(0f, -100, 0f), "");
                            break;
                        case ScriptCommandParser.COMMAND_WOUND_GRABBER:
                            // The grabber gets buff 10 when this fighter's creature is 7 and buff
                            // 4 otherwise. In both cases the amount is the awesome attack stat
                            // times 10.
                            if(c.grabbedBy > -1) {
                                if(c.creature == 7) {
                                    Game1.character[c.grabbedBy].buffs.SetBuff(10, (float)c.stats.GetAwesomeAttack() * 10f);
                                } else {
                                    Game1.character[c.grabbedBy].buffs.SetBuff(4, (float)c.stats.GetAwesomeAttack() * 10f);
                                }
                            }

                            break;
                        case ScriptCommandParser.COMMAND_POISON_GRABBER:
                            if(c.grabbedBy > -1) {
                                // Does nothing unless a grabber is holding this fighter.
                                Game1.character[c.grabbedBy].buffs.SetBuff(2, (float)c.stats.GetAwesomeAttack() * 10f);
                            }
                            break;
                        case ScriptCommandParser.COMMAND_KNOCKUP:
                            // Only slots from PLAYER_MAX upward are checked, and ethereal fighters
                            // are skipped. The inner break means only the first fighter found in
                            // the box is knocked up.
                            for(int j = Character.PLAYER_MAX; j < Game1.character.Length; j++) {
                                if(Game1.character[j].exists && ! Game1.character[j].ethereal) {
                                    Vector3 vDiff = Game1.character[j].loc - c.loc;

                                    // The box is relative to this fighter and exclusive at each
                                    // edge: X from -600 to 600, Y from -100 to 200, and Z from
                                    // -100 to 300. A target 500 ahead, 50 deep and level is
                                    // inside; one 50 behind in Y at -150 is not.
                                    if(vDiff.X > -600 && vDiff.X < 600 && vDiff.Y > -100 && vDiff.Y < 200 && vDiff.Z > -100 && vDiff.Z < 300) {
                                        // Both fighters juggle around their midpoint. The target
                                        // is then pushed 100 along this fighter's facing and this
                                        // fighter is pulled back 50.
                                        Game1.character[j].charUpdate.SetAirJuggle((Game1.character[j].loc + c.loc) / 2);
                                        c.charUpdate.SetAirJuggle((Game1.character[j].loc + c.loc) / 2);
                                        Game1.character[j].charUpdate.airJuggleVec.X += 100f * ((c.face == Character.FACE_RIGHT) ? 1 : -1);
                                        c.charUpdate.airJuggleVec.X -= 50 * ((c.face == Character.FACE_RIGHT) ? 1 : -1);
                                        break;
                                    }
                                }
                            }
                            break;
                        case ScriptCommandParser.COMMAND_SETANIM:
                            c.cAnim.SetAnimation(s.sParam);
                            break;

                        case ScriptCommandParser.COMMAND_GOTOFRAME:
                            // doBreak means no later command on this keyframe runs after the jump.
                            c.cAnim.Gotoframe(s.iParam);
                            doBreak = true;
                            break;

                        case ScriptCommandParser.COMMAND_EGOTOFRAME:
                            c.cAnim.Gotoframe(s.iParam);
                            // Same jump as GOTOFRAME, but it also makes the fighter ethereal, and
                            // it too skips the rest of the keyframe.
                            c.ethereal = true;
                            doBreak = true;
                            break;

                        case ScriptCommandParser.COMMAND_ABOUTFACE:
                            // Flipping by 1 − face swaps 0 and 1, which holds only while face
                            // stays in that pair.
                            c.face = 1 - c.face;
                            break;

                        case ScriptCommandParser.COMMAND_HAS_PARASITE:
                            c.hasParasite = true;
                            break;

                        case ScriptCommandParser.COMMAND_SET_TRUCKASITE:
                            // Init runs first and the hp and flags set after it override what Init
                            // left. For example, a max HP of 500 gives 400 hp.
                            c.Init(c.loc, -1, "truckasite", Character.Team.BadGuys);
                            c.hp = c.GetMaxHP() * 0.8f;
                            c.flags = "truckasite";
                            break;
                        case ScriptCommandParser.COMMAND_SET_LARVA:
                            c.Init(c.loc, -1, "larva", Character.Team.BadGuys);
                            break;

                        case ScriptCommandParser.COMMAND_W2_MODE:
                            // W2_MODE writes weapMode 0 and W1_MODE writes weapMode 1.
                            c.weapMode = 0;
                            break;
                        case ScriptCommandParser.COMMAND_W1_MODE:
                            c.weapMode = 1;
                            break;
                        case ScriptCommandParser.COMMAND_EATWEAPON:
                            // Weapon ids 2048 to 2175 stand for body parts 0 to 127. For example,
                            // weapon 2050 removes bodyPart[2]. Any other weapon id is simply
                            // dropped.
                            if(c.weapon >= 2048 && c.weapon < 2176) {
                                Game1.pMan.bodyPartMgr.bodyPart[c.weapon - 2048].exists = false;
                            }
                            c.weapon = -1;
                            // Heals a quarter of max HP and caps the result at max. With a max of
                            // 100 and hp 90, hp becomes 115 and is then capped to 100.
                            c.hp += c.GetMaxHP() / 4;
                            if(c.hp > c.GetMaxHP()) {
                                c.hp = c.GetMaxHP();
                            }
                            break;

                        case ScriptCommandParser.COMMAND_NO_LITTLE_GRAB:
                            c.noLittleGrab = true;
                            break;
                        case ScriptCommandParser.COMMAND_BIG_BLOCKER:
                            c.bigBlocker = true;
                            break;
                        case ScriptCommandParser.COMMAND_BLOCKER:
                            c.blocker = true;
                            break;
                        case ScriptCommandParser.COMMAND_CAN_BROOM:
                            c.canBroom = true;
                            break;
                        case ScriptCommandParser.COMMAND_SPRE_PADDLE:
                            Sound.PlaySpre(Sound.SPRE_PADDLE);
                            break;
                        case ScriptCommandParser.COMMAND_SPRE_DEFIB:
                            Sound.PlaySpre(Sound.SPRE_DEFIB);
                            break;
                        case ScriptCommandParser.COMMAND_SET_BOAT:
                            c.isBoat = true;
                            break;
                        case ScriptCommandParser.COMMAND_SET_BUS:
                            c.isBus = true;
                            break;
                        case ScriptCommandParser.COMMAND_GRAB_THROW:
                            c.charUpdate.GrabThrow();
                            break;
                        case ScriptCommandParser.COMMAND_RIGHTFIBWAIT:
                            // The cue is 1 when facing left and 2 when facing right. The wait ends
                            // only on the fib key opposite to the facing, keyRightFib when facing
                            // left. Until that key is pressed, cAnim.key is stepped back one and
                            // frame is set to 0.9, so the animation is held on this wait.
                            c.charDefib.drawGoalCue = (c.face == Character.FACE_LEFT) ? 1 : 2;
                            if((c.face == Character.FACE_LEFT && c.charKeys.keyRightFib) ||
                                    (c.face == Character.FACE_RIGHT && c.charKeys.keyLeftFib)) {
                                c.charDefib.drawGoalCue = 0;
                                Sound.PlaySpre(Sound.SPRE_PADDLE);
                            } else {
                                c.cAnim.key--;
                                c.cAnim.frame = 0.9f;
                            }
                            // Set on both paths, so nothing after the wait runs on this keyframe,
                            // whether the key was pressed or not.
                            doBreak = true;
                            break;

                        case ScriptCommandParser.COMMAND_LEFTFIBWAIT:
                            // This is the mirror of RIGHTFIBWAIT. It waits for the fib key on the
                            // same side as the facing.
                            c.charDefib.drawGoalCue = c.face == Character.FACE_RIGHT ? 1 : 2;
                            if((c.face == Character.FACE_LEFT && c.charKeys.keyLeftFib) ||
                                    (c.face == Character.FACE_RIGHT && c.charKeys.keyRightFib)) {
                                c.charDefib.drawGoalCue = 0;
                                Sound.PlaySpre(Sound.SPRE_PADDLE);
                            } else {
                                c.cAnim.key--;
                                c.cAnim.frame = 0.9f;
                            }
                            doBreak = true;
                            break;

                        case ScriptCommandParser.COMMAND_DEFIBWAIT:
                            // Cue 3 asks for the defib key itself. While that key is up, key is
                            // stepped back and frame is set to 1 rather than 0.9. Defib runs only
                            // on the call where the key is down.
                            c.charDefib.drawGoalCue = 3;
                            if(!c.charKeys.keyDefib) {
                                c.cAnim.key--;
                                c.cAnim.frame = 1;
                            } else {
                                c.charDefib.drawGoalCue = 0;
                                c.charDefib.Defib();
                                Sound.PlaySpre(Sound.SPRE_DEFIB);
                            }
                            doBreak = true;
                            break;
                        case ScriptCommandParser.COMMAND_SETSTRONGGOTO:
                            // All three strong slots get the same frame. UpdateGotos only ever
                            // picks GOTOKEY_STRONG from them.
                            gotos[GOTOKEY_STRONG] = s.iParam;
                            gotos[GOTOKEY_STRONGLOWER] = s.iParam;
                            gotos[GOTOKEY_STRONGUPPER] = s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_SETATKGOTO:
                            // Arms attack, lower and upper together. SETLOWERGOTO or SETUPPERGOTO
                            // placed later on the keyframe can then override one of them, but one
                            // placed earlier is overwritten by this command.
                            gotos[GOTOKEY_ATTACK] = s.iParam;
                            gotos[GOTOKEY_LOWER] = s.iParam;
                            gotos[GOTOKEY_UPPER] = s.iParam;
                            break;

                        case ScriptCommandParser.COMMAND_SET_REL_GOTO:
                            gotos[GOTOKEY_RELEASE] = s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_SET_GRAB_GOTO:
                            gotos[GOTOKEY_GRAB] = s.iParam;
                            break;

                        case ScriptCommandParser.COMMAND_SETLOWERGOTO:
                            gotos[GOTOKEY_LOWER] = s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_SETUPPERGOTO:
                            gotos[GOTOKEY_UPPER] = s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_IFFALLGOTO:
                            // The fall check, the HP checks, IFR25 and IF_CHARGE jump to iParam −
                            // 1. IFR50, IFR75, IFDEFIBBING, IFDYING and GOTOFRAME pass iParam as
                            // it stands.
                            if(c.traj.Z < 0) {
                                c.cAnim.Gotoframe(s.iParam - 1);
                                doBreak = true;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_IF_HP25_GOTO:
                            // The HP thresholds are strict. With a max of 200, hp 49 jumps under
                            // the 25% check and hp 50 does not.
                            if(c.hp < c.GetMaxHP() * 0.25f) {
                                c.cAnim.Gotoframe(s.iParam - 1);
                                doBreak = true;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_IF_HP50_GOTO:
                            if(c.hp < c.GetMaxHP() * 0.5f) {
                                c.cAnim.Gotoframe(s.iParam - 1);
                                doBreak = true;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_IF_HP75_GOTO:
                            if(c.hp < c.GetMaxHP() * 0.75f) {
                                c.cAnim.Gotoframe(s.iParam - 1);
                                doBreak = true;
                            }
                            break;

                        case ScriptCommandParser.COMMAND_IFR25GOTO:
                            // No jump happens when the coin toss fails, and the loop then goes on
                            // to the next command.
                            if(Rand.CoinToss(0.25f)) {
                                c.cAnim.Gotoframe(s.iParam - 1);
                                doBreak = true;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_SPAWN_GRAB:
                            // The HP cost applies only when the spawn succeeds. It takes 5% of max
                            // but never goes below 20%, and nothing is taken once hp is at or
                            // under 20%. With a max of 100, hp 23 drops to 18 and is raised back
                            // to 20.
                            int iMonIdx = Bucket.MakeMonster(s.sParam);
                            if(iMonIdx > -1) {
                                if(c.hp > c.GetMaxHP() * 0.2f) {
                                    c.hp -= c.GetMaxHP() * 0.05f;
                                    if(c.hp <= c.GetMaxHP() * 0.2f) {
                                        c.hp = c.GetMaxHP() * 0.2f;
                                    }
                                }
                                Game1.character[iMonIdx].cAnim.SetAnimation("jhit");
                                Game1.character[iMonIdx].grabbedBy = c.ID;
                                Game1.character[iMonIdx].charVox.Growl();
                                c.grabbing = iMonIdx;
                                Game1.character[iMonIdx].state = Character.STATE_AIR;
                                // The spawned monster is linked both ways as grabbed and placed
                                // 3000 above this fighter and 5 toward negative Y.
                                Game1.character[iMonIdx].loc = c.loc + new Vector3(0f, -5f, 3000f);
                            }
                            break;
                        case ScriptCommandParser.COMMAND_IF_CHARGE_GOTO:
                            Player p = null;

                            // Only fighters in slots 0 to 3 are looked up as players, so any other
                            // fighter never takes this jump.
                            if(c.ID < 4) {
                                p = Game1.gamerPlayerMap.GetPlayer(c);
                            }
                            // The jump needs unlock 29, the Y hold still down, and a charge value
                            // above 0.13.
                            if(p != null && p.levUp.unlock[29] && c.charKeys.keyHoldY && c.charKeys.chargeVal > 0.13f) {
                                c.draw.SetDrawWhite();
                                c.cAnim.Gotoframe(s.iParam - 1);
                                doBreak = true;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_IFR50GOTO:
                            if(Rand.CoinToss(0.5f)) {
                                c.cAnim.Gotoframe(s.iParam);
                                doBreak = true;
                            }
                            break;

                        case ScriptCommandParser.COMMAND_IFR75GOTO:
                            if(Rand.CoinToss(0.75f)) {
                                c.cAnim.Gotoframe(s.iParam);
                                doBreak = true;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_IFDEFIBBINGGOTO:
                            // Until defibCount reaches 3, this jumps back and steps key down by
                            // one. At 3 or more it calls AllDone and lets the keyframe go on.
                            if(c.charDefib.defibCount < 3) {
                                c.cAnim.Gotoframe(s.iParam);
                                c.cAnim.key--;
                                doBreak = true;
                            } else {
                                c.charDefib.AllDone();
                            }
                            break;
                        case ScriptCommandParser.COMMAND_TOFFSET:
                            c.toffset = s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_IFDYINGGOTO:
                            // Only a negative hp counts as dying here, so hp exactly 0 does not
                            // jump.
                            if(c.hp < 0) {
                                c.cAnim.Gotoframe(s.iParam);
                                c.cAnim.key--;
                                doBreak = true;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_SLIDE:
                            // A positive iParam moves the fighter forward along its facing.
                            // BACKUP below uses the opposite sign, so it moves the fighter
                            // backward.
                            if(c.face == Character.FACE_RIGHT) {
                                c.traj.X = (float)s.iParam;
                            } else {
                                c.traj.X = -(float)s.iParam;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_BACKUP:
                            if(c.face == Character.FACE_LEFT) {
                                c.traj.X = (float)s.iParam;
                            } else {
                                c.traj.X = -(float)s.iParam;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_SETJUMP:
                            // The upward speed comes straight from iParam. Clearing thrown
                            // separates a scripted jump from a throw.
                            c.traj.Z = (float)s.iParam;
                            c.state = Character.STATE_AIR;
                            c.charUpdate.thrown = false;
                            break;
                        case ScriptCommandParser.Command_SetFall:
                            // Only applies in the air, where it sets a downward speed of iParam.
                            // On the ground it does nothing.
                            if(c.state == Character.STATE_AIR) {
                                c.traj.Z = -(float)s.iParam;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_WIDTH:
                            c.width = (float)s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_HEIGHT:
                            c.height = (float)s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_GODZILLA:
                            c.godzilla = true;
                            c.godzillaInFrame = 10;
                            c.godzillaDieFrame = 0;
                            break;
                        case ScriptCommandParser.COMMAND_CARWIDTH:
                            c.carWidth = (float)s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_CARHEIGHT:
                            c.carHeight = (float)s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_SPAWNZOM:
                            // Counts every existing non-player fighter and spawns only while there
                            // are fewer than 8. SPAWN_EGG and SPAWNDEM below follow the same
                            // steps.
                            int y = 0;

                            for(int j = Character.PLAYER_MAX; j < Game1.character.Length; j++) {
                                if(Game1.character[j].exists) {
                                    y++;
                                }
                            }
                            if(y < 8) {
                                // The random point lies between the screen corners (20,0) and
                                // (1080,720) converted into world space through GetRealLoc.
                                Vector2 vMin2 = ScrollManager.GetRealLoc(new Vector2(20f, 0f), 1f);
                                Vector2 vMax2 = ScrollManager.GetRealLoc(new Vector2(1080f, 720f), 1f);
                                Vector2 vRand = Rand.GetRandomVec2(vMin2.X, vMax2.X, vMin2.Y, vMax2.Y);

                                // Y is clamped into 700 to 1000, so a roll of 650 becomes 700. The
                                // spawn is dropped if GetGround reports a negative value there.
                                if(vRand.Y < 700f) {
                                    vRand.Y = 700f;
                                }
                                if(vRand.Y > 1000f) {
                                    vRand.Y = 1000f;
                                }
                                if(Game1.Map().GetGround(new Vector3(vRand.X, vRand.Y, 0f)) >= 0) {
                                    // The spawn picks "fatty" or "zombie" with a 0.5 coin toss.
                                    Bucket.MakeMonster((Rand.CoinToss(0.5f) ? "fatty" : "zombie"), new Vector3(vRand.X, vRand.Y, 0f), "", true);
                                }
                            }
                            break;
                        case ScriptCommandParser.COMMAND_SPAWN_EGG:
                            int a = 0;

                            for(int j = Character.PLAYER_MAX; j < Game1.character.Length; j++) {
                                if(Game1.character[j].exists) {
                                    a++;
                                }
                            }
                            if(a < 8) {
                                Vector2 vMin2 = ScrollManager.GetRealLoc(new Vector2(20f, 0f), 1f);
                                Vector2 vMax2 = ScrollManager.GetRealLoc(new Vector2(1080f, 720f), 1f);
                                Vector2 vRand = Rand.GetRandomVec2(vMin2.X, vMax2.X, vMin2.Y, vMax2.Y);

                                if(vRand.Y < 700f) {
                                    vRand.Y = 700f;
                                }
                                if(vRand.Y > 1000f) {
                                    vRand.Y = 1000f;
                                }
                                if(Game1.Map().GetGround(new Vector3(vRand.X, vRand.Y, 0f)) >= 0) {
                                    Bucket.MakeMonster("eggsuit", new Vector3(vRand.X, vRand.Y, 0f), "", true);
                                }
                            }
                            break;
                        case ScriptCommandParser.COMMAND_VOLCANO:
                            Game1.pMan.AddParticle(ParticleCatalog.VOLCANO, c.loc, new Vector3(), 0f, 0f, 0, c.ID);
                            break;
                        case ScriptCommandParser.COMMAND_MORTINUKE:
                            Game1.pMan.AddParticle(ParticleCatalog.MORTINUKE, c.loc, new Vector3(), 0f, 0f, 0, c.ID);
                            break;
                        case ScriptCommandParser.COMMAND_SPAWNDEM:
                            int b2 = 0;

                            for(int j = Character.PLAYER_MAX; j < Game1.character.Length; j++) {
                                if(Game1.character[j].exists) {
                                    b2++;
                                }
                            }
                            if(b2 < 8) {
                                Vector2 vMin2 = ScrollManager.GetRealLoc(new Vector2(20f, 0f), 1f);
                                Vector2 vMax2 = ScrollManager.GetRealLoc(new Vector2(1080f, 720f), 1f);
                                Vector2 vRand = Rand.GetRandomVec2(vMin2.X, vMax2.X, vMin2.Y, vMax2.Y);

                                if(vRand.Y < 700f) {
                                    vRand.Y = 700f;
                                }
                                if(vRand.Y > 1000f) {
                                    vRand.Y = 1000f;
                                }
                                if(Game1.Map().GetGround(new Vector3(vRand.X, vRand.Y, 0f)) >= 0) {
                                    Bucket.MakeMonster("imp", new Vector3(vRand.X, vRand.Y, 0f), "", true);
                                }
                            }
                            break;
                        case ScriptCommandParser.COMMAND_VOX_JAB:
                            c.charVox.Jab();
                            break;
                        case ScriptCommandParser.COMMAND_VOX_FIERCE:
                            c.charVox.Fierce();
                            break;
                        case ScriptCommandParser.COMMAND_VOX_HIT:
                            // The hit voice plays only while hp is above 0.
                            if(c.hp > 0f) {
                                c.charVox.Hit();
                            }
                            break;
                        case ScriptCommandParser.COMMAND_VOX_SCREAM:
                            c.charVox.Scream();
                            break;
                        case ScriptCommandParser.COMMAND_CHOPPER:
                            CharlieWin.sfx.Sound.PlaySpre(CharlieWin.sfx.Sound.SPRE_CHOPPER);
                            break;
                        case ScriptCommandParser.COMMAND_VOX_GROWL:
                            c.charVox.Growl();
                            break;
                        case ScriptCommandParser.COMMAND_VOX_LAUGH:
                            c.charVox.Laugh();
                            break;
                        case ScriptCommandParser.COMMAND_VOX_DIE:
                            c.charVox.Die();
                            break;
                        case ScriptCommandParser.COMMAND_CAR_SMASH_YOU:
                            Sound.PlaySnd(Sound.Category.FX, "carcrash");
                            Sound.PlaySnd(Sound.Category.FX, "glass");
                            // Four smoke particles start at an offset of (100, 5, 200) from this
                            // fighter, each with its own random velocity.
                            for(int j = 0; j < 4; j++) {
                                Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, c.loc + new Vector3(100f, 5f, 200f), Rand.GetRandomVec3(0, 500f, 0, 100f, -100f, 100f), 5f, 0f, 0, c.ID);
                            }
                            int iDude = Bucket.MakeMonster("duder", c.loc, null);

                            // The spawned "duder" is sent flying right, made ethereal, given buff
                            // 4 and left with hp -1.
                            if(iDude > -1) {
                                Game1.character[iDude].state = Character.STATE_AIR;
                                Game1.character[iDude].face = Character.FACE_RIGHT;
                                Game1.character[iDude].loc.Z = 100;
                                Game1.character[iDude].traj = new Vector3(1200f, 0f, 1200f);
                                Game1.character[iDude].cAnim.SetAnimation("fly", true);
                                Game1.character[iDude].ethereal = true;
                                Game1.character[iDude].buffs.SetBuff(4, 50f);
                                Game1.character[iDude].hp = -1;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_CAR_SMASH_ME:
                            // The first free smashable slot is set up at this fighter's spot and
                            // destroyed at once. At most one slot is used.
                            for(int j = 0; j < Game1.sMan.smashable.Length; j++) {
                                if(! Game1.sMan.smashable[j].exists) {
                                    Game1.sMan.smashable[j].Init(c.loc, 4, false, -1, false);
                                    Game1.sMan.smashable[j].Destroy(c.ID, false);
                                    break;
                                }
                            }
                            // The fighter is removed even if no free smashable slot was found.
                            c.exists = false;
                            break;
                        case ScriptCommandParser.COMMAND_MORTI_GHOST:
                            // Skipped when the special mode is 72. Otherwise the fighter's texture
                            // is taken from the first texture of the new monster definition.
                            if(Game1.map.specialModeMgr.mode != 72) {
                                c.monsterDef = "mortighost";
                                c.draw.xTex = Game1.textures[Game1.monsterMgr.GetMonsterDef(c.monsterDef).tex[0]];
                                FXDraw.SetBurst(new Vector2(0.5f, 0.5f), 0.25f);
                                Game1.slowTime = 0.5f;
                                CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "bass");
                                c.creature = 5;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_MIDJUMP:
                            // X speed heads toward scroll.X: -500 when right of it and 500
                            // otherwise. The Y branch is overwritten by the next assignment, so
                            // traj.Y ends at 0.
                            if(c.loc.X > ScrollManager.scroll.X) {
                                c.traj.X = -500f;
                            } else {
                                c.traj.X = 500f;
                            }
                            if(c.loc.Y > ScrollManager.scroll.Y) {
                                c.traj.Y = -100f;
                            } else {
                                c.traj.Y = 100f;
                            }
                            c.traj.Y = 0f;
                            c.traj.Z = 2000f;
                            c.state = Character.STATE_AIR;
                            c.charUpdate.thrown = false;
                            break;
                        case ScriptCommandParser.COMMAND_SETDYING:
                            // Unlike KILLME, this sets dyingFrame to 1 even if it is already
                            // higher, but only when hp is below 0.
                            if(c.hp < 0f) {
                                c.dyingFrame = 1f;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_RUNSPEED:
                            c.runSpeed = (float)s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_ETHEREAL:
                            c.ethereal = true;
                            break;
                        case ScriptCommandParser.COMMAND_SOLID:
                            c.ethereal = false;
                            break;
                        case ScriptCommandParser.COMMAND_GHOST:
                            c.ghost = true;
                            break;
                        case ScriptCommandParser.COMMAND_DOLL:
                            c.doll = true;
                            break;

                        case ScriptCommandParser.COMMAND_CANPODS:
                            c.canPods = true;
                            c.charTrigs.podFrame = 10f;
                            c.charTrigs.podBit = -1;
                            break;

                        case ScriptCommandParser.COMMAND_KILLME:
                            // KILLME and KILL_ME_NOW only ever raise dyingFrame, to 1 and 2, and never
                            // lower a death already further along.
                            if(c.dyingFrame < 1f) {
                                c.dyingFrame = 1f;
                            }
                            break;
                        case ScriptCommandParser.Command_KILL_ME_NOW:
                            if(c.dyingFrame < 2f) {
                                c.dyingFrame = 2f;
                            }
                            break;
                        case ScriptCommandParser.COMMAND_WARP:
                            c.charUpdate.Warp();
                            break;
                        case ScriptCommandParser.COMMAND_HOVER:
                            c.charUpdate.hover = (float)s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_DEATHCHECK:
                            // A fighter at or below 0 hp that is not yet dying starts dying. Doll
                            // fighters also notify the camera manager.
                            if(c.hp <= 0f && c.dyingFrame < 1) {
                                c.dyingFrame = 1f;
                                if(c.doll) {
                                    Game1.camMgr.KillDoll();
                                }
                            } else if(c.hp > 0f) {
                                // This branch covers only ordinary fighters in slot 4 or higher,
                                // that is, not boss, miniboss or elite. Once downFrame has run
                                // out, it is set from missing health, so hp 25 of 100 gives (1 −
                                // 0.25) × 3 = 2.25. Fighters that can be stomped also get the HP
                                // draw below half health.
                                if(!c.boss && !c.miniboss && !c.elite && c.ID >= 4) {
                                    if(c.downFrame <= 0f) {
                                        c.downFrame = (1f - (c.hp / c.GetMaxHP())) * 3f;
                                        if(c.cAnim.canStomp && c.hp < c.GetMaxHP() / 2f) {
                                            c.draw.SetHPDraw();
                                        }
                                    }
                                } else if(c.cAnim.canStompled && c.hp <= 1f && c.executed < 0) {
                                    c.hp = c.GetMaxHP() * 0.05f;
                                    c.downFrame = 5f;
                                }
                            }
                            // The escaping-mode checks run whatever the hp. Mode 2 overrides any
                            // downFrame set above with 10.
                            if(c.defeatedEscapingMode == 2) {
                                c.downFrame = 10f;
                            }
                            if(c.defeatedEscapingMode == 1) {
                                c.cAnim.SetAnimation("escape");
                                c.face = Character.FACE_RIGHT;
                                c.ethereal = true;
                            }
                            break;

                        case ScriptCommandParser.COMMAND_GROUND_SLIDE:
                            // Without a weapon the slide is always tried. With one, it is skipped
                            // during a strong throw or while the weapon is thrown.
                            if(c.weapon > -1) {
                                if(!c.charTrigs.strongthrow &&
                                        !Game1.weapons.IsThrown(c.weapon)) {
                                    c.charUpdate.TryGroundSlide();
                                }
                            } else {
                                c.charUpdate.TryGroundSlide();
                            }
                            break;

                        case ScriptCommandParser.COMMAND_CHECK_CHARGE_X:
                            gotos[GOTOKEY_CHARGEX] = 1;
                            break;

                        case ScriptCommandParser.COMMAND_FACE_RIGHT:
                            c.face = Character.FACE_RIGHT;
                            break;
                        case ScriptCommandParser.COMMAND_HEART_RIP:
                            Player player = null;

                            // The player lookup is done only for fighters in slots 0 to 3. It is
                            // needed only for the unlock checks below.
                            if(c.ID < 4) {
                                player = Game1.gamerPlayerMap.GetPlayer(c);
                            }
                            // The held fighter is released with hp -1, sent down at 2000 and made
                            // ethereal. The result of GetGround is not used.
                            if(c.grabbing > -1) {
                                Game1.character[c.grabbing].grabbedBy = -1;
                                Game1.character[c.grabbing].hp = -1;
                                Game1.character[c.grabbing].traj = new Vector3(0f, 0f, -2000f);
                                Game1.character[c.grabbing].ethereal = true;
                                Game1.Map().GetGround(Game1.character[c.grabbing].loc);
                                // The deferred particle needs a player with unlock 27. Its amount
                                // is 4% of this fighter's max HP, or 8% with unlock 28, so a max
                                // of 200 gives 8 or 16.
                                if(player != null && player.levUp.unlock[27]) {
                                    Game1.pMan.AddParticle(ParticleCatalog.DEFERRED, c.loc, new Vector3(), c.GetMaxHP() * (player.levUp.unlock[28] ? 0.08f : 0.04f), 0f, 0, c.ID);
                                }
                                c.grabbing = -1;
                            }
                            // The sounds, quake and "food" animation follow even when nothing was
                            // held.
                            CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "crush");
                            CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "chunk");
                            QuakeManager.SetQuake(0.1f);
                            c.cAnim.SetAnimation("food");
                            c.foodFullImg = 39;
                            c.foodEmptyImg = 10;
                            break;
                        case ScriptCommandParser.COMMAND_BUFF_ATTACK:
                            // Only existing fighters from PLAYER_MAX upward on this fighter's team
                            // are buffed. That includes this fighter if it sits in that range, and
                            // never includes player slots. The defense and speed buffs below use
                            // the same loop.
                            for(int j = Character.PLAYER_MAX; j < Game1.character.Length; j++) {
                                if(Game1.character[j].exists
                                        && Game1.character[j].team == c.team) {
                                    Game1.character[j].buffs.SetBuff(7, 5);
                                }
                            }
                            break;
                        case ScriptCommandParser.COMMAND_BUFF_DEFENSE:
                            for(int j = Character.PLAYER_MAX; j < Game1.character.Length; j++) {
                                if(Game1.character[j].exists
                                        && Game1.character[j].team == c.team) {
                                    Game1.character[j].buffs.SetBuff(6, 5);
                                }
                            }
                            break;
                        case ScriptCommandParser.COMMAND_BUFF_SPEED:
                            for(int j = Character.PLAYER_MAX; j < Game1.character.Length; j++) {
                                if(Game1.character[j].exists
                                        && Game1.character[j].team == c.team) {
                                    Game1.character[j].buffs.SetBuff(8, 5);
                                }
                            }
                            break;
                        case ScriptCommandParser.COMMAND_HEAL_ALLIES:
                            // X speed is 500 × GetRandomFloat(2, 2.1) along the facing, with small
                            // random Y and a downward Z of -100 to -80. The amount is half the
                            // awesome magic stat, and the owner is -1.
                            Game1.pMan.AddParticle(ParticleCatalog.EVIL_HEAL_AURA,
                                                   c.loc,
                                                   new Vector3((((c.face == Character.FACE_RIGHT) ? 500f : -500f) * Rand.GetRandomFloat(2f, 2.1f)),
                                                               Rand.GetRandomFloat(-10f, 10f),
                                                               Rand.GetRandomFloat(-100f, -80f)), c.stats.GetAwesomeMagic() * 0.5f, 0f, 0, -1);
                            break;
                        case ScriptCommandParser.COMMAND_BOSS:
                            c.throttleInducer = true;
                            // No toast appears when the mode manager forbids toasts. In mode 10
                            // the toast is shown once and the BossToast flag then blocks repeats;
                            // the flag is set even if the monster definition was not found. In
                            // every other mode the toast can be shown each time this command runs.
                            if(! Game1.map.specialModeMgr.GetNoToasts()) {
                                if(Game1.map.specialModeMgr.mode == 10) {
                                    if(!((CharlieWin.map.specialModes.mode.BossToast)Game1.map.specialModeMgr.catalog.mode[10]).activated) {
                                        MonsterEdit.monsters.MonsterDef mdef = Game1.monsterMgr.GetMonsterDef(c.monsterDef);

                                        if(mdef != null) {
                                            Game1.bossToast.Init(mdef);
                                        }
                                        ((CharlieWin.map.specialModes.mode.BossToast)Game1.map.specialModeMgr.catalog.mode[10]).activated = true;
                                    }
                                } else {
                                    MonsterEdit.monsters.MonsterDef mdef = Game1.monsterMgr.GetMonsterDef(c.monsterDef);

                                    if(mdef != null) {
                                        Game1.bossToast.Init(mdef);
                                    }
                                }
                            }
                            break;
                        case ScriptCommandParser.Command_Play:
                            CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, s.sParam);
                            break;
                        case ScriptCommandParser.COMMAND_GIVEWEAPON:
                            c.SetWeapon(Game1.weapons.GetWeapon(s.sParam), -1, -1, -1);
                            break;
                        case ScriptCommandParser.COMMAND_GIVEWEAP2:
                            // The current weapon, with its health and ammo, is moved into the
                            // second slot before the new weapon is given.
                            c.SetWeaponTwo(c.weapon, c.weaphealth, c.weapammo, -1);
                            c.SetWeapon(Game1.weapons.GetWeapon(s.sParam), -1, -1, -1);
                            break;
                        case ScriptCommandParser.COMMAND_DARK_FIRE_TARG:
                            // Buff 10 is set three times on the fighter being executed. The
                            // fighter being held gets the same only when its grabbedBy link points
                            // back to this fighter.
                            if(c.executing > -1) {
                                for(int j = 0; j < 3; j++) {
                                    Game1.character[c.executing].buffs.SetBuff(10, 5);
                                }
                            }
                            if(c.grabbing > -1 && Game1.character[c.grabbing].grabbedBy == c.ID) {
                                for(int j = 0; j < 3; j++) {
                                    Game1.character[c.grabbing].buffs.SetBuff(10, 5);
                                }
                            }
                            break;
                        case ScriptCommandParser.COMMAND_DEFREACH:
                            c.defaultReach = (float)s.iParam;
                            break;
                        case ScriptCommandParser.COMMAND_BIGGIE:
                            c.biggie = true;
                            break;
                    }
                }
                // The check comes after the switch, so the jumping command finishes and only the
                // commands after it are skipped.
                if(doBreak) break;
            }
            return b;
        }
    }
}
