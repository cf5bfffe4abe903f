/*
 * Drives one character's keyframe animation. Update advances a frame timer through the current
 * animation's keys, runs each finished key's script and triggers, and then loops or chains to a
 * follow-up animation. SetAnimation turns a requested name into the variant that fits the
 * character's state, weapon and map mode, and resets several combat fields on the character. It
 * then looks the final name up in the character definition. CheckAnimCaps caches which optional
 * animations the definition has, and SetAnimation reads some of those flags. NetWrite and NetRead
 * carry anim, key and frame over the network in that order, and NetRead clamps the values against
 * the local definition.
 */
using CharlieWin.netplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using xCharEdit;

namespace CharlieWin.character
{
    public class CharAnim
    {
        /// <summary>
        /// The owning character. Its defIdx selects the definition in Game1.charDef that every
        /// animation index and name lookup here uses.
        /// </summary>
        private Character c;

        /// <summary>
        /// Index into the definition's animation array. SetAnimation and NetRead set it, and Update
        /// resets it to 0 when it names no animation.
        /// </summary>
        public int anim;

        /// <summary>
        /// Name of the playing animation. SetAnimation compares each request against it to avoid
        /// restarts, and its switch statements read it as the outgoing animation.
        /// </summary>
        public string animName;

        /// <summary>
        /// Time spent in the current key. Update adds frameTime * 30 each call and compares the
        /// total with the key's duration. It is reset to 0 whenever the key changes.
        /// </summary>
        public float frame;        
        /// <summary>
        /// Index of the current keyframe. Update copes with a value past the end by running the
        /// last key's script and looping.
        /// </summary>
        public int key;
        /// <summary>
        /// Key to blend toward when the current key has lerp set, wrapping to 0 after the last key.
        /// It is -1 when the current key does not lerp.
        /// </summary>
        public int nextKey;

        /// <summary>
        /// Capability flags set by CheckAnimCaps from whether the definition has the matching
        /// animation. SetAnimation also rewrites canGrab through c.cAnim on land and fly requests.
        /// </summary>
        public bool canGrab;

        public bool canCar;

        /// <summary>
        /// Permits one grab or fgrab while the character is sprint-capable and unable to grab. Any
        /// later such request is dropped until a land request clears this flag.
        /// </summary>
        public bool attemptedSuplex;

        public bool canBroom;

        public bool canSkinless;

        public bool canZapped;

        public bool canExe;

        public bool canBrainSmash;

        public bool canArmChop;

        public bool canBrainEat;

        public bool canStomp;

        public bool canBludge;

        public bool canBlock;

        public bool canCounter;

        public bool canSplode;

        public bool canFSplode;

        public bool canWallSpiked;

        public bool canStunned;

        public bool canDrained;

        public bool canGuts;

        public bool canSprint;

        public bool canHeartRipped;

        public bool canStompled;

        public bool canBitten;

        /// <summary>
        /// Only stores the owner. All capability flags stay false until CheckAnimCaps runs.
        /// </summary>
        public CharAnim(Character c)
        {
            this.c = c;
        }


        /// <summary>
        /// Advances the animation by frameTime. Once the current key's duration is passed, it runs
        /// that key's script and triggers and steps to the next key. Downed and dying characters
        /// are held on their key, and the lerp target is recomputed at the end.
        /// </summary>
        public void Update(float frameTime)
        {            
            xCharEdit.Character.Animation current = Game1.charDef[c.defIdx].GetAnimation(anim);

            // An index with no animation is reset to 0 and this tick is skipped, leaving key and
            // frame unchanged.
            if (current == null)
            {
                anim = 0;

                return;
            }

            // Key before any advance this tick. The script and triggers run for this key, and
            // downed or dying characters are put back onto it.
            int lastKey = key;

            // frame counts 30 per unit of frameTime, on the same scale as the keyframe durations
            // it is compared against.
            frame += frameTime * 30;

            // Bosses and minibosses play faster as hp drops. The extra step is scaled by 1 - hp /
            // GetMaxHP(), so a ratio of 0.25 adds 0.75 and plays at 1.75 times speed. Full health
            // adds nothing.
            if (c.boss || c.miniboss)
            {
                float frenzy = 1 - (c.hp / c.GetMaxHP());

                frame += (frameTime * frenzy * 30);
            }

            // Set when the down timer runs out this tick. It forces one key advance and then
            // clears downFrame.
            bool fg = false;

            if (c.downFrame > 0)
            {
                // The down timer counts down by Game1.frameTime rather than the frameTime
                // argument, so the boss speed-up does not shorten it.
                c.downFrame -= Game1.frameTime;

                // In defeatedEscapingMode 2 the timer is pinned at 10 and never runs out, which
                // keeps the character held.
                if (c.defeatedEscapingMode == 2)
                {
                    c.downFrame = 10;
                }

                if (c.downFrame <= 0)
                {
                    fg = true;
                    
                    // Pushes frame just past the key's duration so the advance block below fires
                    // this tick.
                    frame = current.keyFrame[key].duration + 0.1f;
                }
            }

            // Advances when the key is out of range, for example after Gotoframe with a large
            // index, or when its time is used up.
            if (key >= current.keyFrame.Length || frame > current.keyFrame[key].duration)
            {
                frame = 0;

                // An out-of-range key runs the last key's script and triggers instead.
                if (lastKey >= current.keyFrame.Length)
                {
                    lastKey = current.keyFrame.Length - 1;
                }

                // Exceptions from the script or the trigger update are swallowed so the key still
                // advances.
                try
                {
                    c.charScript.DoScript(current.keyFrame[lastKey], c);

                    // Triggers use the ground-slide position, keeping the current Z, while
                    // groundSlideFrame is positive. Otherwise they use the character's location.
                    c.charTrigs.UpdateTrigs(
                    c.charUpdate.groundSlideFrame > 0 ?
                    new Vector3(c.charUpdate.groundSlideVec.X, c.charUpdate.groundSlideVec.Y, c.loc.Z) :
                    c.loc, c.size, c.face, current.keyFrame[lastKey].frameRef, c, c.ID);

                }
                catch { }

                key++;

                // Re-read because anim may have changed during the calls above, so the
                // end-of-animation check uses the animation now playing.
                current = Game1.charDef[c.defIdx].GetAnimation(anim);

                // Past the last key, jmid chains to jfall and grab returns to idle. Every other
                // animation loops to key 0.
                if (key >= current.keyFrame.Length)
                {
                    switch (animName)
                    {
                        case "jmid":
                            SetAnimation("jfall");
                            break;
                        case "grab":
                            SetAnimation("idle");
                            break;
                    }

                    // For the chained names SetAnimation has already reset key when the name was
                    // found, so this mainly loops the other animations.
                    key = 0;
                }
            }

            // Re-read again so the hold and lerp checks below index the animation now playing.
            current = Game1.charDef[c.defIdx].GetAnimation(anim);

            // While dying, the character stays on the key it started the tick on, clamped to the
            // animation's last key.
            if (c.dyingFrame > 0)
            {
                key = lastKey;

                if (key >= current.keyFrame.Length)
                {
                    key = current.keyFrame.Length - 1;
                }
            }

            // A down timer that expired this tick is cleared here. A timer still running holds the
            // key at lastKey, although frame was still reset if the key's time ran out.
            if (fg == true)
            {
                c.downFrame = 0;
            }
            else
            {
                if (c.downFrame > 0)
                {
                    key = lastKey;
                }
            }

            // Example: with 4 keys and a lerping key 3, nextKey wraps to 0.
            if (current.keyFrame[key].lerp == true)
            {
                nextKey = key + 1;

                if (nextKey >= current.keyFrame.Length)
                {
                    nextKey = 0;
                }
            }
            else
            {
                nextKey = -1;
            }

        }

        /// <summary>
        /// Jumps to key i with a fresh frame and clears pending script gotos. There is no range
        /// check, so an index past the end makes the next Update run the last key's script and loop
        /// to 0.
        /// </summary>
        public void Gotoframe(int i)
        {
            c.ethereal = false;

            c.charScript.ClearGotos();

            key = i;

            frame = 0;
        }

        /// <summary>
        /// Requests an animation without restarting it when it is already playing.
        /// </summary>
        public void SetAnimation(string newAnim)
        {
            SetAnimation(newAnim, false);
        }        

        /// <summary>
        /// Maps the requested name through a fixed series of substitutions: block, grab limits,
        /// stun, counter, weapon variants, grabbing, then the surf, cart, broom, birdemic and
        /// highway modes. It resets combat fields on the character and switches only if the
        /// definition has an animation with the final name. Each stage matches only exact names, so
        /// a name rewritten by an earlier stage passes later stages unchanged unless they list that
        /// variant.
        /// </summary>
        public void SetAnimation(string newAnim, bool overRide)
        {
            // Players (ID below 4) holding block with no weapon get block instead of idle.
            // blocking is set even if no block animation is found below.
            if(c.ID < 4 && newAnim == "idle" && c.charKeys.keyBlock && c.weapon == -1)
            {                
                newAnim = "block";                
                c.blocking = true;
            }

            // Pending script gotos are dropped on every request, including requests that end in an
            // early return.
            c.charScript.ClearGotos();

            // While sprint-capable and unable to grab, the first fgrab is allowed and marks
            // attemptedSuplex. Any later fgrab or grab is ignored until a land request resets the
            // flag.
            if (newAnim == "fgrab")
            {
                if (c.cAnim.canSprint)
                {
                    if(c.cAnim.canGrab == false)
                    {
                        if(attemptedSuplex == false)
                        {
                            c.cAnim.canGrab = false;

                            attemptedSuplex = true;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }

            // Same limit for grab. Both names share attemptedSuplex, so one attempt of either uses
            // it up.
            if (newAnim == "grab")
            {
                if (c.cAnim.canSprint)
                {
                    if (c.cAnim.canGrab == false)
                    {
                        if (attemptedSuplex == false)
                        {
                            attemptedSuplex = true;
                        }
                        else
                        {
                            //We already did a suplex and didn't grab the other character.
                            return;
                        }
                    }
                }
            }

            // Landing re-enables grabbing and another attempt, while flying disables grabbing.
            if (newAnim == "land")
            {
                c.cAnim.canGrab = true;

                attemptedSuplex = false;
            }

            if(newAnim == "fly")
            {
                c.cAnim.canGrab = false;
            }

            // The resets from here down apply to every request that gets this far, even if the
            // name turns out unchanged or is not found.
            c.charTrigs.strongthrow = false;

            if (c.executed > -1)
            {
                c.executed = -1;
            }

            // executing is kept only for mstompidle.
            if(c.executing > -1 && newAnim != "mstompidle")
            {
                c.executing = -1;
            }

            c.downFrame = 0;

            c.weapMode = 0;

            c.charUpdate.charge = 0;

            //Release charge
            if(c.charUpdate.overDrive > 0)
            {
                // animName is still the outgoing animation here. Leaving chargex, chargexf or
                // chargebatter with overDrive at 1 or more calls Discharge, and any positive
                // overDrive is then dropped without it.
                if(c.charUpdate.overDrive >= 1.0f)
                {
                    
                    switch(animName)
                    {
                        case "chargex":
                        case "chargexf":
                        case "chargebatter":
                            c.charUpdate.Discharge();
                            break;
                    }
                }

                c.charUpdate.overDrive = 0;
            }

            // chargeVal is cleared only when leaving leech.
            if(c.charKeys.chargeVal > 0 && animName == "leech")
            {
                c.charKeys.chargeVal = 0;
            }

            // Stunned characters get stunned instead of idling or running.
            if (c.buffs.stunned == true)
            {
                switch (newAnim)
                {
                    case "idle":
                    case "run":
                        newAnim = "stunned";                        
                        break;
                }
            }

            //Weapons
            if (c.weapon > -1)
            {
                // Sets weapammo to -1 when an ammo-using gun has none left, before the variant
                // checks below.
                if(Game1.weapons.IsGunThatUsesAmmo(c.weapon) && c.weapammo <= 0)
                {
                    c.weapammo = -1;
                }

                // A positive aiCounterFrame gives the counter stances. Otherwise, a gun with ammo,
                // a second weapon and GetCanMatrix gives the m variants, and attack becomes
                // attacka when strong is held or tapped.
                if (c.aiCounterFrame > 0)
                {
                    switch (newAnim)
                    {
                        case "idle":
                            newAnim = "counteridle";                            
                            break;
                        case "run":
                        case "sprint":
                            newAnim = "counterrun";                            
                            break;
                    }
                }
                else
                {                    
                    if (c.GetCanMatrix() && c.weapon2 > -1 && Game1.weapons.IsGun(c.weapon) && c.weapammo > 0)
                    {
                        switch (newAnim)
                        {
                            case "idle":
                                newAnim = "idlem";
                                break;
                            case "run":
                                newAnim = "runm";
                                break;
                            case "jump":
                                newAnim = "jumpm";
                                break;
                            case "fly":
                                newAnim = "flym";
                                break;
                            case "land":
                                newAnim = "landm";
                                break;
                            case "attack":
                                newAnim = (c.charKeys.keyStrong == true || c.charKeys.keyTapStrong == true) ? "attacka" : "shootm";
                                break;
                            case "fatk":
                            case "fpunch":
                                newAnim = "fatka";
                                break;
                            case "sprint":
                                newAnim = "sprintm";
                                break;
                        }
                    }
                }

                // The weapon chain takes the first class that matches, in this order: akimbo,
                // IsBatOrEmptyGun, double, crate, chainsaw, gun, SMG, the IsShotty group, then
                // RPG. A weapon matched by IsBatOrEmptyGun therefore never reaches the gun checks.
                if (c.GetCanAkimbo() && c.weapon2 > -1)
                {
                    switch (newAnim)
                    {
                        case "idle":
                            newAnim = "idlea";
                            break;
                        case "run":
                            newAnim = "runa";
                            break;
                        case "jump":
                            newAnim = "jumpa";
                            break;
                        case "fly":
                            newAnim = "flya";
                            break;
                        case "land":
                            newAnim = "landa";
                            break;
                        case "attack":
                            newAnim = "attacka";
                            break;
                        case "attackw":
                            newAnim = "attacka";
                            break;
                        case "fatk":
                        case "fpunch":
                            newAnim = "fatka";
                            break;
                        case "sprint":
                            newAnim = "sprinta";
                            break;
                    }
                }
                else
                {
                    // The w variants. Here and in most branches below, fatk and fpunch both map to
                    // a single fatk variant.
                    if (Game1.weapons.IsBatOrEmptyGun(c))
                    {
                        switch (newAnim)
                        {
                            case "idle":
                                newAnim = "idlew";
                                break;
                            case "run":
                                newAnim = "runw";
                                break;
                            case "jump":
                                newAnim = "jumpw";
                                break;
                            case "fly":
                                newAnim = "flyw";
                                break;
                            case "land":
                                newAnim = "landw";
                                break;
                            case "attack":
                                newAnim = "attackw";
                                break;
                            case "fatk":
                            case "fpunch":
                                newAnim = "fatkw";
                                break;
                            case "sprint":
                                newAnim = "sprintw";
                                break;
                        }
                    }
                    else
                    {
                        // Double weapons also accept idlew, which can only come from the caller
                        // because the w branch excludes this one. Jump, fly, land and fatk borrow
                        // the w set, and a strong attack becomes attackw, otherwise attackd.
                        if (Game1.weapons.IsDouble(c.weapon))
                        {
                            switch (newAnim)
                            {
                                case "idle":
                                case "idlew":
                                    newAnim = "idled";
                                    break;
                                case "run":
                                    newAnim = "rund";
                                    break;
                                case "jump":
                                    newAnim = "jumpw";
                                    break;
                                case "fly":
                                    newAnim = "flyw";
                                    break;
                                case "land":
                                    newAnim = "landw";
                                    break;
                                case "attack":
                                    newAnim = (c.charKeys.keyStrong == true || c.charKeys.keyTapStrong == true) ? "attackw" : "attackd";
                                    break;
                                case "fatk":
                                case "fpunch":
                                    newAnim = "fatkw";
                                    break;
                                case "sprint":
                                    newAnim = "sprintd";
                                    break;
                            }
                        }
                        else
                        {
                            if (Game1.weapons.IsCrate(c.weapon))
                            {
                                switch (newAnim)
                                {
                                    case "idle":
                                        newAnim = "idlec";
                                        break;
                                    case "run":
                                        newAnim = "runc";
                                        break;
                                    case "jump":
                                        newAnim = "jumpc";
                                        break;
                                    case "fly":
                                        newAnim = "flyc";
                                        break;
                                    case "land":
                                        newAnim = "landc";
                                        break;
                                    case "attack":
                                        newAnim = "attackc";
                                        break;
                                    case "fatk":
                                    case "fpunch":
                                        newAnim = "fatkc";
                                        break;
                                    case "sprint":
                                        newAnim = "sprintc";
                                        break;
                                }
                            }
                            else
                            {
                                if (Game1.weapons.IsChainsaw(c.weapon))
                                {
                                    switch (newAnim)
                                    {
                                        case "idle":
                                            newAnim = "idlex";
                                            break;
                                        case "run":
                                            newAnim = "runx";
                                            break;
                                        case "jump":
                                            newAnim = "jumpx";
                                            break;
                                        case "fly":
                                            newAnim = "flyx";
                                            break;
                                        case "land":
                                            newAnim = "landx";
                                            break;
                                        case "attack":
                                            // For chainsaw, gun, SMG, IsShotty-group and RPG
                                            // weapons, holding or tapping strong turns attack into
                                            // the melee attackw.
                                            newAnim = (c.charKeys.keyStrong == true || c.charKeys.keyTapStrong == true) ? "attackw" : "attackx";
                                            break;
                                        case "fatk":
                                        case "fpunch":
                                            newAnim = "fatkx";
                                            break;
                                        case "sprint":
                                            newAnim = "sprintx";
                                            break;
                                    }
                                }
                                else
                                {
                                    if (Game1.weapons.IsGun(c.weapon))
                                    {
                                        switch (newAnim)
                                        {
                                            case "idle":
                                                newAnim = "idleg";
                                                break;
                                            case "run":
                                                newAnim = "rung";
                                                break;
                                            case "jump":
                                                newAnim = "jumpg";
                                                break;
                                            case "fly":
                                                newAnim = "flyg";
                                                break;
                                            case "land":
                                                newAnim = "landg";
                                                break;
                                            case "attack":
                                                newAnim = (c.charKeys.keyStrong == true || c.charKeys.keyTapStrong == true) ? "attackw" : "shoot";
                                                break;
                                            case "fatk":
                                            case "fpunch":
                                                newAnim = "fatkw";
                                                break;
                                            case "sprint":
                                                newAnim = "sprintg";
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // SMGs share the gun stances and differ only in the smg
                                        // attack.
                                        if (Game1.weapons.IsSMG(c.weapon))
                                        {
                                            switch (newAnim)
                                            {
                                                case "idle":
                                                    newAnim = "idleg";
                                                    break;
                                                case "run":
                                                    newAnim = "rung";
                                                    break;
                                                case "jump":
                                                    newAnim = "jumpg";
                                                    break;
                                                case "fly":
                                                    newAnim = "flyg";
                                                    break;
                                                case "land":
                                                    newAnim = "landg";
                                                    break;
                                                case "attack":
                                                    newAnim = (c.charKeys.keyStrong == true || c.charKeys.keyTapStrong) ? "attackw" : "smg";
                                                    break;
                                                case "fatk":
                                                case "fpunch":
                                                    newAnim = "fatkw";
                                                    break;
                                                case "sprint":
                                                    newAnim = "sprintg";
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            if (Game1.weapons.IsShotty(c.weapon) || Game1.weapons.IsAssault(c.weapon) ||
                                                Game1.weapons.IsFlamethrower(c.weapon) || Game1.weapons.IsGlauncher(c.weapon) ||
                                                Game1.weapons.IsRifle(c.weapon) || Game1.weapons.IsXbow(c.weapon))
                                            {
                                                switch (newAnim)
                                                {
                                                    case "idle":
                                                        newAnim = "idles";
                                                        break;
                                                    case "run":
                                                        newAnim = "runs";
                                                        break;
                                                    case "jump":
                                                        newAnim = "jumps";
                                                        break;
                                                    case "fly":
                                                        newAnim = "flys";
                                                        break;
                                                    case "land":
                                                        newAnim = "lands";
                                                        break;
                                                    case "attack":
                                                        // The ternary is tested in order: flamethrower,
                                                        // assault, glauncher, then IsRifle and IsXbow
                                                        // weapons, which both use rpg. Anything else in the
                                                        // group falls through to shotty.
                                                        newAnim = (c.charKeys.keyStrong == true || c.charKeys.keyTapStrong == true) ? "attackw" : ((Game1.weapons.IsFlamethrower(c.weapon) == true) ? "flamethrower" : ((Game1.weapons.IsAssault(c.weapon)) ? "assault" : (Game1.weapons.IsGlauncher(c.weapon)) ? "glauncher" : (Game1.weapons.IsRifle(c.weapon)) ? "rpg" : (Game1.weapons.IsXbow(c.weapon)) ? "rpg" : "shotty"));
                                                        break;
                                                    case "fatk":
                                                    case "fpunch":
                                                        newAnim = "fatkw";
                                                        break;
                                                    case "sprint":
                                                        newAnim = "sprints";
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // RPG weapons have their own idler stance but borrow
                                                // the s set for movement.
                                                if (Game1.weapons.IsRPG(c.weapon))
                                                {
                                                    switch (newAnim)
                                                    {
                                                        case "idle":
                                                            newAnim = "idler";
                                                            break;
                                                        case "run":
                                                            newAnim = "runs";
                                                            break;
                                                        case "jump":
                                                            newAnim = "jumps";
                                                            break;
                                                        case "fly":
                                                            newAnim = "flys";
                                                            break;
                                                        case "land":
                                                            newAnim = "lands";
                                                            break;
                                                        case "attack":
                                                            newAnim = (c.charKeys.keyStrong == true || c.charKeys.keyTapStrong) ? "attackw" : "rpg";
                                                            break;
                                                        case "fatk":
                                                        case "fpunch":
                                                            newAnim = "fatkw";
                                                            break;
                                                        case "sprint":
                                                            newAnim = "sprints";
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A player grabbing another player (grabbing 0 to 3) uses the host stances.
            if (c.ID < 4 && c.grabbing > -1 && c.grabbing < 4)
            {
                switch(newAnim)
                {
                    case "idle":                        
                            newAnim = "hostidle";                        
                        break;
                    case "run":                        
                            newAnim = "hostrun";                        
                        break;
                }
            }

            // Map modes apply only while hp is at least 0 and run after weapon remapping, so they
            // see names such as idlew. Names produced by an earlier mode, such as surf, are not
            // matched by later ones.
            if (c.hp >= 0 && Game1.map.specialModeMgr.IsSurf())
            {
                switch (newAnim)
                {
                    case "fly":
                        newAnim = "surffly";
                        break;
                    case "land":
                        // A land request during surfatk is ignored outright, after the resets
                        // above have already taken effect.
                        if (animName == "surfatk")
                        {
                            return;
                        }

                        // Only a traj.Z below -1000 gives the splash landing. For example, -1200
                        // plays surfland with a sound, while -500 goes straight to surf.
                        if (c.traj.Z < -1000)
                        {
                            newAnim = "surfland";
                            CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "splish2");
                        }
                        else
                        {
                            newAnim = "surf";
                        }
                        break;
                    case "idle":
                    case "run":
                        newAnim = "surf";
                        break;
                }
            }

            if (c.hp >= 0 && Game1.map.specialModeMgr.IsCarts())
            {
                switch (newAnim)
                {
                    case "fly":
                        newAnim = "cartfly";
                        break;
                    // Every idle variant becomes cartidle and the weapon is dropped. The name was
                    // resolved before the drop, so the cleared weapon only affects later requests.
                    case "idle":
                    case "idlew":
                    case "idlec":
                    case "idlex":
                    case "idleg":
                    case "idles":
                    case "idler":
                    case "idled":
                    case "idlea":
                    case "idlem":
                        newAnim = "cartidle";
                        c.weapon = -1;
                        break;                    
                    case "attack":
                        newAnim = "cartidle";
                        break;
                    case "hit":
                        newAnim = "carthit";
                        break;
                    case "jhit":
                    case "jmid":
                    case "jfall":
                        newAnim = "cartfly";
                        break;
                    case "land":
                        newAnim = "cartland";

                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "cartland");
                        break;
                }
            }

            // Broom mode also needs the broom capability, and reverse brooms use the r-prefixed
            // names. Only five idle variants are listed, so idles, idler, idled, idlea and idlem
            // keep their names and weapon here.
            if (c.cAnim.canBroom && c.hp >= 0 && Game1.map.specialModeMgr.IsBrooms())
            {
                bool rev = Game1.map.specialModeMgr.IsReverseBrooms();
                switch (newAnim)
                {
                    case "fly":
                        newAnim = rev? "rbroomidle" : "broomidle";
                        break;
                    case "idle":
                    case "idlew":
                    case "idlec":
                    case "idlex":
                    case "idleg":
                        newAnim = rev ? "rbroomidle" : "broomidle";
                        c.weapon = -1;
                        break;
                    case "attack":
                        newAnim = rev ? "rbroomatk" : "broomatk";
                        break;
                    case "hit":
                        newAnim = rev ? "rbroomhit" : "broomhit";
                        break;
                    case "jhit":
                    case "jmid":
                    case "jfall":
                        newAnim = rev ? "rbroomhit" : "broomhit";
                        break;
                }
            }

            // No capability flag is checked here, unlike the broom and highway modes.
            if(c.hp >= 0 && Game1.map.specialModeMgr.IsBirdemic())
            {                
                switch (newAnim)
                {
                    case "hit":
                    case "jhit":
                    case "jmid":
                    case "jfall":
                        newAnim = "xbowhit";
                        break;
                    
                }
            }

            // Highway mode needs the car capability. jhit, jmid and jfall become carhit and also
            // zero state, traj.Z and loc.Z.
            if (c.cAnim.canCar && c.hp >= 0 && Game1.map.specialModeMgr.IsHighway())
            {                
                switch (newAnim)
                {
                    case "fly":                        
                        newAnim = "carfly";                        
                        break;
                    case "idle":
                    case "idlew":
                    case "idlec":
                    case "idlex":
                    case "idleg":
                        newAnim = "caridle";
                        c.weapon = -1;
                        break;
                    case "attack":
                        newAnim = "carattack";
                        break;
                    case "hit":
                        newAnim = "carhit";
                        break;
                    case "jhit":
                    case "jmid":
                    case "jfall":
                        newAnim = "carhit";
                        c.state = 0;
                        c.traj.Z = 0;
                        c.loc.Z = 0;
                        break;
                }
            }

            // Without overRide, a request that resolves to the playing name returns here, so the
            // animation keeps its key and frame.
            if (newAnim == animName && overRide == false)
            {
                return;
            }

            // Linear search by name, where the first match wins. If no animation has the name,
            // anim, animName, key and frame stay as they were.
            for (int i = 0; i < Game1.charDef[c.defIdx].GetAnimationArray().Length; i++)
            {
                if (Game1.charDef[c.defIdx].GetAnimation(i) != null && Game1.charDef[c.defIdx].GetAnimation(i).name == newAnim)
                {
                    // A switch also clears ethereal and restarts at key 0, frame 0.
                    c.ethereal = false;

                    anim = i;

                    animName = newAnim;

                    key = 0;

                    frame = 0;

                    nextKey = 0;

                    break;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first non-null animation with exactly this name, or -1 if there
        /// is none.
        /// </summary>
        public int CheckAnim(string newAnim)
        {
            for (int i = 0; i < Game1.charDef[c.defIdx].GetAnimationArray().Length; i++)
            {
                if (Game1.charDef[c.defIdx].GetAnimation(i) != null && Game1.charDef[c.defIdx].GetAnimation(i).name == newAnim)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Caches one flag per optional animation name. SetAnimation reads canSprint, canBroom and
        /// canCar through c.cAnim, so those checks stay false until this has run for the owner's
        /// definition.
        /// </summary>
        internal void CheckAnimCaps()
        {
            // canGrab tests grabs rather than grab, and several flags test a past-tense name, such
            // as canStomp testing stomped.
            canGrab = (CheckAnim("grabs") > -1) ? true : false;

            canCar = (CheckAnim("caridle") > -1) ? true : false;
            canBroom = (CheckAnim("broomidle") > -1) ? true : false;

            canSkinless = (CheckAnim("skinless") > -1) ? true : false;

            canZapped = (CheckAnim("zapped") > -1) ? true : false;
            canGuts = (CheckAnim("guts") > -1) ? true : false;
            canExe = (CheckAnim("exe") > -1) ? true : false;
            canArmChop = (CheckAnim("armchop") > -1) ? true : false;
            canBrainSmash = (CheckAnim("brainsmash") > -1) ? true : false;
            canBrainEat = (CheckAnim("braineat") > -1) ? true : false;
            canStomp = (CheckAnim("stomped") > -1) ? true : false;
            canStompled = (CheckAnim("stompled") > -1) ? true : false;
            canSplode = (CheckAnim("sploded") > -1) ? true : false;
            canBludge = (CheckAnim("bludged") > -1) ? true : false;
            canCounter = (CheckAnim("counteridle") > -1) ? true : false;

            canBlock = (CheckAnim("block") > -1) ? true : false;

            canWallSpiked = (CheckAnim("wallspiked") > -1) ? true : false;
            canStunned = (CheckAnim("stunned") > -1) ? true : false;
            canDrained = (CheckAnim("drained") > -1) ? true : false;

            canSprint = (CheckAnim("sprint") > -1) ? true : false;

            canFSplode = (CheckAnim("fsploded") > -1) ? true : false;

            canHeartRipped = (CheckAnim("heartripped") > -1) ? true : false;

            canBitten = (CheckAnim("bitten") > -1) ? true : false;

        }

        /// <summary>
        /// Sends anim and key with WriteByte and frame with WriteSmallFloat. NetRead reads them
        /// back in the same order, so the two methods must change together.
        /// </summary>
        internal void NetWrite(PacketWriter writer)
        {
            NetPacker.WriteByte(writer, anim);
            NetPacker.WriteByte(writer, key);
            NetPacker.WriteSmallFloat(writer, frame);
        }

        /// <summary>
        /// Applies a remote animation state, keeping the local state when the remote index is
        /// invalid.
        /// </summary>
        internal void NetRead(PacketReader reader)
        {
            // Previous index, used to tell whether the remote anim differs from the local one.
            int lAnim = anim;

            int nAnim = NetPacker.ReadByte(reader);

            int nKey = NetPacker.ReadByte(reader);

            float nFrame = NetPacker.ReadSmallFloat(reader);

            // All three values are read before validating, so a rejected update still consumes its
            // bytes.
            xCharEdit.Character.Animation nCurrent =
                (nAnim >= 0 && nAnim < Game1.charDef[c.defIdx].GetAnimationArray().Length) ?
                Game1.charDef[c.defIdx].GetAnimation(nAnim) : null;

            // An index outside the array, a null animation or an animation with no keys leaves the
            // local state untouched.
            if (nCurrent == null || nCurrent.keyFrame == null || nCurrent.keyFrame.Length == 0)
            {
                return;
            }

            anim = nAnim;

            // animName is rewritten only when the index changed, so the name already stored for
            // the same index is kept.
            if(anim != lAnim)
            {
                animName = nCurrent.name;
            }

            // Clamps the remote key into range. For example, key 7 for a 5-key animation becomes
            // 4.
            if (nKey < 0)
            {
                nKey = 0;
            }

            if (nKey >= nCurrent.keyFrame.Length)
            {
                nKey = nCurrent.keyFrame.Length - 1;
            }

            // The switch uses the updated animName. Run and sprint variants ignore the remote key
            // and frame: a new one starts at key 0, frame 0, and a continuing one keeps its local
            // position clamped into range. Every other animation takes the clamped remote key and
            // frame.
            switch (animName)
            {
                    case "run":
                    case "runw":
                    case "runc":
                    case "runx":
                    case "rung":
                    case "runs":
                    case "runr":
                    case "rund":
                    case "runa":
                    case "runm":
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
                        
                if(lAnim != anim)
                {
                    key = 0;
                    frame = 0;
                }
                else
                {
                    if (key >= Game1.charDef[c.defIdx].GetAnimation(anim).keyFrame.Length)
                    {
                        key = Game1.charDef[c.defIdx].GetAnimation(anim).keyFrame.Length - 1;
                    }

                    // Caps frame at the key's duration so the local position stays within the
                    // current key.
                    if (frame > Game1.charDef[c.defIdx].GetAnimation(anim).keyFrame[key].duration)
                    {
                        frame = Game1.charDef[c.defIdx].GetAnimation(anim).keyFrame[key].duration;
                    }
                }

                break;
                default:
                // nKey is already clamped, but nFrame is taken as received without a range check.
                key = nKey;
                frame = nFrame;
                break;
            }

            // nextKey may belong to the previous animation. An index past the new animation's last
            // key wraps to 0, while -1 is left as is.
            if(nextKey >= Game1.charDef[c.defIdx].GetAnimation(anim).keyFrame.Length)
            {
                nextKey = 0;
            }
        }
    }
}
