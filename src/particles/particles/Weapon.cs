/*
 * Runs a weapon item in the shared particle pool. Init places it, counts the live weapon particles
 * and decides whether it may stay. Update flies it, bounces it, lands it, makes trails, checks
 * hits and sets off the fuse. Draw shows it tilted in flight or upright on the ground, with acid,
 * blink and gore tints. The frame field starts at 1000 and counts down by frame time, so it works
 * both as an age (lower means older) and, once below zero, as the removal signal checked at the
 * end of Update. An owner of 0..3 enables trails, hit checks and the grounded fuse, and a bounce
 * or hit can clear it to -1.
 */
namespace CharlieWin.particles.particles
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>Summary description for Weapon.</summary>
    public class Weapon : BaseParticle
    {
        /// <summary>
        /// Fills the particle, then scans the whole pool to count live WEAPON entries and find the
        /// unowned one with the lowest frame, which is the oldest since frame only counts down from
        /// 1000. A client keeps the new weapon only if its owner maps to a local player. Any
        /// non-client instead culls the oldest unowned weapon once more than 16 are counted.
        /// </summary>
        public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
            p.loc   = loc;
            p.traj  = traj;
            p.size  = size;
            p.rotation  = rotation;
            p.flags = flags;
            p.owner = owner;
            // Start of the age counter: Update subtracts frame time, and a grounded, owned item
            // with catalog flags 4 or 7 goes off once this drops below 997.
            p.frame = 1000f;
            // -1 means no gore overlay; Draw also resets unrecognised blood codes back to -1.
            p.blood = -1;

            int numInWorld          = 0;
            // Stays -1 when every counted weapon is owned, and then the cull below is skipped.
            int  oldestUnOwnedWeapon = -1;
            float oldestFrame = 0f;

            if (CharlieWin.netplay.NetSession.IsHost())
            {
                Game1.pMan.needsNetSendWeapons = true;
            }

            for(int i = 0; i < Game1.pMan.particle.Length; i++)
            {
                // Owned weapons count toward the cap of 16 but are never picked for culling.
                if ((Game1.pMan.particle[i].exists) &&
                    Game1.pMan.particle[i].type == ParticleCatalog.WEAPON)
                { 
                    numInWorld++;

                    if(Game1.pMan.particle[i].owner < 0)
                    {
                        if(oldestUnOwnedWeapon == -1)
                        {
                            //we found our first un owned one!
                            oldestUnOwnedWeapon = i;
                            oldestFrame = Game1.pMan.particle[i].frame;
                        }
                        else
                        {
                            //we found our second, see if the one we have has been around longer
                            if (Game1.pMan.particle[i].frame < oldestFrame)
                            {
                                oldestUnOwnedWeapon = i;
                                oldestFrame = Game1.pMan.particle[i].frame;
                            }
                        }
                    }
                }
            }
             
            //make higher number for faster deletion
            if (p.traj.X > 0)
            {
                // Positive spin for rightward throws, negative for leftward; airborne Update adds
                // rDir * frameTime to rotation each tick.
                p.rDir = 20;
            }
            else
            {
                p.rDir = -20;
            }
            // The existence decisions below come after base.Init, so their p.exists value is the
            // one that remains.
            base.Init(p, loc, traj, size, rotation, flags, owner);

            if (CharlieWin.netplay.NetSession.IsClient())
            {
                //if it's owned by a local player, then allow it, else deny it!
                if (owner > -1 && owner < 4)
                {
                    // A missing or remote player drops the local copy; any owner outside 0..3,
                    // including -1, is dropped by the else branch too.
                    Player aPlayer = Game1.gamerPlayerMap.GetPlayer(Game1.character[owner]);

                    if (aPlayer == null || aPlayer.remote)
                    {
                        p.exists = false;
                    }
            } 
            else
            {
                    p.exists = false;
                }
            } else if (numInWorld > 16 && !Game1.map.specialModeMgr.IsFunleashed() && oldestUnOwnedWeapon > -1)
            {
                //okay we have now blown up or something, so clear out one particle!
                Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, Game1.pMan.particle[oldestUnOwnedWeapon].loc, new Vector3(0, 0, 100), 2f, 0f, 0, -1);
                // Example: with 17 live weapons counted and Funleashed off, the oldest unowned one
                // gets a smoke puff at its position and is removed.
                Game1.pMan.particle[oldestUnOwnedWeapon].exists = false;
            }

        }

        /// <summary>
        /// Integrates position and age, then takes one of two paths. An airborne item gets spin,
        /// collision rollback, gravity, ground contact, trails and hit checks. A grounded item is
        /// pinned and gets the fuse and mode-based removal. Any path that leaves frame below zero
        /// removes the particle at the end.
        /// </summary>
        public override void Update(Particle p)
        {
            // Pre-move values: the X and Y are restored on collision, and the old age is compared
            // with the new one to pace trail emission.
            Vector3 locBak = p.loc;
            float   frameBak = p.frame;

            p.loc += p.traj * Game1.frameTime;
            p.frame -= Game1.frameTime;

            // Shark-shooter mode turns off collision, uses weak fixed gravity, removes on contact
            // and trails splashes.
            bool specialShark = Game1.map.specialModeMgr.IsSharkShooter();

            //default is grounded
            if (!p.grounded)
            {
                //straighten out while in air!
                float  ground = Game1.map.Map().GetGround(p.loc);
                // Spin is applied and then wrapped into 0..2π, so the tilt test at ground contact
                // can use fixed bounds.
                p.rotation +=  p.rDir * Game1.frameTime;
                while(p.rotation > Trig.twoPI)
                {
                    p.rotation -= Trig.twoPI;
                }

                while(p.rotation < 0)
                {
                    p.rotation += Trig.twoPI;
                }

                bool acid = false;

                // Acid needs an owner of 0..3 whose relics grant acid weapons, and a weapon whose
                // catalog flags are not 4 or 7.
                if (p.owner > -1 && p.owner < 4)
                {
                    int weapon = Game1.weapons.catalog[p.flags].flags;
                    bool relicCheck = Game1.character[p.owner].stats.relics.GetAcidWeapons();
                    if (weapon != 4 &&
                        weapon != 7 &&
                        relicCheck)
                    {
                        acid = true;
                    }
                }

                bool specialAgua = Game1.map.specialModeMgr.IsAgua();
                // Water mode clamps spin to ±1, horizontal speed to ±300 and fall speed to 300;
                // for example, a throw at X 800 continues at 300.
                if (specialAgua)
                {
                    if(p.rDir > 1)
                    {
                        p.rDir = 1;
                    }

                    if(p.rDir < -1)
                    {
                        p.rDir = -1;
                    }

                    if(p.traj.X > 300)
                    {
                        p.traj.X = 300;
                    }

                    if(p.traj.X < -300)
                    {
                        p.traj.X = -300;
                    }

                    if (p.traj.Z < -300)
                    {
                        p.traj.Z = -300;
                    }
                }

            // Collision is skipped in lava, no-barrier and shark modes. On a hit, X and Y return
            // to last tick's values while the new Z is kept. Horizontal speed reverses at half, so
            // 400 becomes -200.
            if (!Game1.map.specialModeMgr.GetFloorIsLava()
                && !Game1.map.specialModeMgr.GetNoBarriers()
                 && !specialShark && Game1.map.Map().TestCol(p.loc))
            {
                    p.loc.X = locBak.X;
                    p.loc.Y = locBak.Y;
                    p.traj.X = (p.traj.X * -0.5f);

                    // If it is still inside collision after the rollback, it is nudged out along
                    // the map's escape direction and pushed +Y at 100 per unit. traj.Y and traj.Z
                    // are raised to at least 100, and the weapon is removed once pushed past Y
                    // 1280.
                    if (Game1.Map().TestCol(p.loc))
                    {
                        p.loc.X += Game1.Map().GetEscapeX(p.loc) * Game1.frameTime;
                        p.loc.Y += (Game1.frameTime) * 100;
                        if (p.traj.Y < 100)
                        {
                            p.traj.Y = 100;
                        }

                        if (p.loc.Y > 1280f)
                        {
                            p.exists = false;
                        }

                        // Ground is re-read because the position has just changed.
                        ground = Game1.map.Map().GetGround(p.loc);
                        if (p.traj.Z < 100)
                        {
                            p.traj.Z = 100;
                        }
                    }

                }

                // Shark mode accelerates downward at a fixed 300 per unit; otherwise the rate is
                // 2500 scaled by map gravity.
                if (Game1.map.specialModeMgr.IsSharkShooter())
                {
                    p.traj.Z -= Game1.frameTime * 300;
                }
                else
                {
                    p.traj.Z -= Game1.frameTime * 2500 * Game1.map.gravity;
                }

                if (Game1.weapons.IsRolling(p.flags))
                {
                    // Rolling items spin in proportion to horizontal speed; for example, traj.X
                    // 300 gives rDir 3.
                    p.rDir = p.traj.X * 0.01f;
                }

                //hax to hit incline bug
                if(p.loc.Z < ground + 50 && p.traj.Z < 0)
                {
                    //hit it!
                    int flags;
                    // Contact is detected anywhere within 50 above the ground while falling, not
                    // only at ground level.
                    int traj;

                    // Lava, broom and shark modes remove the weapon on contact instead of landing
                    // it. Lava does so only when the contact point is also inside collision, and
                    // it adds a splash.
                    if (Game1.map.specialModeMgr.GetFloorIsLava() && Game1.map.Map().TestCol(p.loc))
                    {
                        p.exists = false;
                        Game1.pMan.MakeSplash(p.loc, 50f);
                        return;
                    }
                    if (Game1.map.specialModeMgr.IsBrooms())
                    {
                        p.exists = false;
                        return;
                    }
                    if (Game1.map.specialModeMgr.IsSharkShooter())
                    {
                        p.exists = false;
                        return;
                    }

                    //allow up to 30 degree angle hits
                if (p.rotation > 0.5f && p.rotation < 5.7831855f && p.traj.Z >= -500f)
                {
                        // A weapon tilted more than 0.5 rad either way from upright (5.7831855 is
                        // 2π - 0.5) is forced to bounce speed, so non-rolling items land directly
                        // only when near upright and slow. Example: rotation 1.2 with traj.Z -300
                        // becomes -501 and bounces.
                        p.traj.Z = -501f;
                }

                    //"bounce" a bit if not rolling on ground
                    if (p.traj.Z < -500f && !Game1.weapons.IsRolling(p.flags))
                    {
                        // Catalog flags 4 and 7 keep their owner through a bounce, which keeps
                        // their trail, hit check and grounded fuse active.
                        flags = Game1.weapons.catalog[p.flags].flags;
                        if (flags != 4 &&
                            flags != 7)
                        {
                    p.owner = -1; //only not our own after a bit of a bounce
                        }

                        // Vertical speed flips at half, so -800 becomes 400. Horizontal speed
                        // reverses at a tenth, plus up to ±100 of random drift.
                        p.traj.Z *= -0.5f;
                        p.traj.X *= -0.1f;
                        p.traj.X += Rand.GetRandomFloat(-100, 100);

                        //we actually want to keep our rotation amount and multiples by frame rate
                        p.rDir = p.rotation;

                        //equalize for bounce crazyness
                        if (p.rDir > Trig.PI)
                        {
                            // The new spin turns back toward upright the shorter way: rotation 5.5
                            // gives (2π - 5.5) * 5 ≈ 3.9, rotation 1.0 gives -5, and both are then
                            // scaled by map gravity.
                            p.rDir = Trig.twoPI - p.rDir;
                            p.rDir *= 5;
                        }
                        else
                        {
                            p.rDir *= -5;
                        }

                        p.rDir *= Game1.map.gravity;

                        // Lifted just above the ground + 50 contact band.
                        p.loc.Z = ground + 51;
                    }
                    else
                    {
                    // Zero rotation makes Draw use the grounded pose; on a host, each landing also
                    // flags the weapons for a network send.
                    p.rotation = 0f;
                    p.grounded = true;
                    p.loc.Z = ground;

                    if(CharlieWin.netplay.NetSession.IsHost())
                    {
                        Game1.pMan.needsNetSendWeapons = true;
                    }
                    }

                    //okay for explosives and traps we want to roll like crazy now, too!
                    traj = Game1.weapons.catalog[p.flags].flags;
                    // Only the landing branch can leave traj.Z below -800 here, since a bounce has
                    // already made it positive. A hard landing by flags 4 or 7 lifts off again at
                    // half speed with a tenth of its horizontal speed.
                    if ((traj == 4 ||
                        traj == 7) &&
                        p.traj.Z < -800)
                    {
                        p.traj.Z *= -0.5f;
                        p.traj.X *= 0.1f;
                        p.grounded = false;
                    }

                    //if it's a gun and you shot it off, then we don't care anymore!
                if (p.hp >= 0 && Game1.weapons.IsGunThatUsesAmmo(p.flags) &&
                    
                    !(p.ammo > 0))
                {
                    //it's dead, no more ammo!
                    p.frame = -1;
                    // An ammo-using gun with hp of zero or more and no ammo is given frame -1, so
                    // the end of Update removes it after one smoke puff. Clearing grounded skips
                    // the landing smoke ring.
                    p.grounded = false;

                    //make it smoke
                    Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, p.loc + new Vector3(0, 0, 30), Rand.GetRandomVec3(-50, 50, 0, 50, 80, 0), 2f);
                }

                    //if we're a bomb on an incline, roll it!
                    if(Game1.weapons.IsRolling(p.flags) && p.traj.Z < -200)
                    {
                        // Rolling items landing faster than 200 hop up from ground + 50 at half
                        // vertical speed and 40% horizontal speed; for example, -400 becomes 200.
                        p.loc.Z = ground + 50;
                        p.traj.Z *= -0.5f;
                        p.traj.X *= 0.4f;
                        p.grounded = false;
                    }

                    // If it is still grounded after every bounce check, a smoke ring is made only
                    // when the screen position is strictly inside the screen rectangle. The box
                    // flag is passed through.
                    if(p.grounded)
                    {
                        //emit smoke after landing, but only if on screen!
                        Vector2 screenLoc = MapEdit.ScrollManager.GetScreenLoc(p.loc, 0);

                        //well, they don't have to be on screen, they should be in range
                        if (screenLoc.X > 0 && screenLoc.Y > 0 &&
                            screenLoc.X < MapEdit.ScrollManager.screenSize.X &&
                            screenLoc.Y < MapEdit.ScrollManager.screenSize.Y)
                        {

                            //we are on the screen
                            Game1.pMan.MakeSmokeRing(p.loc, 100, Game1.weapons.IsBox(p.flags));
                        }
                        
                    }
                }

                    //smoke trail
                    if(p.owner > -1)
                    {
                        // A trail needs an owner, fewer than 200 live particles and a tick in
                        // which frame crossed a 1/50 boundary, which limits emission to about 50
                        // per unit of frame time.
                        if (Game1.pMan.totalParticles < 200 && !((int)(frameBak * 50) == (int)(p.frame * 50)))
                        {
                            if (acid)
                            {
                                // Acid adds a drip and a sound on top of the normal trail below,
                                // not instead of it.
                                Game1.pMan.AddParticle(ParticleCatalog.ACID, p.loc + Rand.GetRandomVec3(50) +
                                         new Vector3(0, Game1.map.specialModeMgr.InclineDifY(p.loc.X), 0), Rand.GetRandomVec3(-50, 50, 0, 50, 0, -800), Rand.GetRandomFloat(.5f, 2f));
                                CharlieWin.sfx.Sound.PlaySpre(3);
                            }

                            // On incline maps the trail is shifted by the incline Y offset and is
                            // made of splashes in surf mode, smoke otherwise.
                            if (Game1.map.specialModeMgr.IsIncline())
                            {
                                if (!Game1.map.specialModeMgr.IsSurf())
                                {
                                    Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, p.loc + Rand.GetRandomVec3(50) + new Vector3(0, Game1.map.specialModeMgr.InclineDifY(p.loc.X), 0), Rand.GetRandomVec3(-50, 50, 0, 50, 80, 0), Rand.GetRandomFloat(.5f, 1f));
                                }
                                else
                                {
                                    Game1.pMan.AddParticle(ParticleCatalog.SPLASH, p.loc + Rand.GetRandomVec3(50) + new Vector3(0, Game1.map.specialModeMgr.InclineDifY(p.loc.X), 0), Rand.GetRandomVec3(-50, 50, 0, 50, 80, 0), Rand.GetRandomFloat(.5f, 1f));
                                }
                            }
                            else
                            {
                                int weaponFlag = Game1.weapons.catalog[p.flags].flags;

                                    if (weaponFlag == 7)
                                    {
                                        // Catalog flag 7 emits fire along a direction that circles
                                        // as frame falls, at 20 rad per unit, which is about 3.2
                                        // turns.
                                        Vector3 laserDude = new Vector3((float)(Math.Cos(p.frame * 20 + Trig.PI)), 0f, (float)(Math.Sin(p.frame * -20 + Trig.PI)));

                                        Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, p.loc + (laserDude * 40), (laserDude * 250), Rand.GetRandomFloat(.25f, .3f));
                                    } else if(specialShark)
                                {
                                        Game1.pMan.AddParticle(ParticleCatalog.SPLASH, p.loc + Rand.GetRandomVec3(50) + new Vector3(0, Game1.map.specialModeMgr.InclineDifY(p.loc.X), 0), Rand.GetRandomVec3(-50, 50, 0, 50, 80, 0), Rand.GetRandomFloat(.5f, 1f));
                                    }
                                    else if(specialAgua)
                            {
                                        Game1.pMan.AddParticle(ParticleCatalog.BUBBLE, p.loc + Rand.GetRandomVec3(50), Rand.GetRandomVec3(-50, 50, 0, 50, 80, 0), Rand.GetRandomFloat(1f, 3f));
                            }
                            else
                            {
                                        Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, p.loc + Rand.GetRandomVec3(50), Rand.GetRandomVec3(-50, 50, 0, 50, 80, 0), Rand.GetRandomFloat(.5f, 1f));
                            }
                            }
                        }

                    //check hit and kill
                    if(HitManager.CheckHit(p))
                { 
                        // After a hit the weapon becomes unowned, which stops further hit checks
                        // and trails. It kicks back at a tenth of its speed and pops upward.
                        p.owner = -1;
                        p.traj.X *= (-0.1f);
                        p.traj.Z = 500; //don't hit me again right away

                        //if it's dynamite explode on contact!
                    int weapon = Game1.weapons.catalog[p.flags].flags;
                    // Catalog flags 3, 4 and 7 explode on contact, and frame -1 removes them at
                    // the end of this update.
                    if(weapon == 3 ||
                        weapon == 4 ||
                        weapon == 7)
                    {
                        p.frame = -1f; //explode when hitting someone!
                            Game1.pMan.MakeExplode(p.loc);
                        }
                    }
                }
            }
            else
            {
                // A grounded weapon is pinned to the ground with zero velocity, unless transition
                // 2 is active with X below 0, or transition 7 with X beyond xSize * 1280. In those
                // two cases it keeps moving.
                if ((Game1.map.transMgr.trans != 2 || p.loc.X >= 0) &&
                    (Game1.map.transMgr.trans != 7 || p.loc.X <= Game1.Map().xSize * 1280f))
                {
                p.loc.Z = Game1.map.Map().GetGround(p.loc);
                p.traj = new Vector3();
            }
                
            // Owned, grounded items with flags 4 or 7 act as timed charges, and flag 7 also
            // streams fire to the left. Once frame is under 997, three units after Init, the
            // owner's character deals explosion damage and the item is removed. A longer flight
            // makes it go off on its first grounded tick.
            int weapon = Game1.weapons.catalog[p.flags].flags;
            if((weapon == 4 ||
                weapon == 7) && p.owner > -1)
                {
                //okay if we're a rocket, and grounded, and not dead, then smoke!
                if(weapon == 7)
                    {
                    Vector3 laserDude = new Vector3((float)(-1), 0f, 0f);

                    Game1.pMan.AddParticle(ParticleCatalog.FIRE_SMASH, p.loc + (laserDude * 40) + new Vector3(0, 0, 18), (laserDude * 250) + Rand.GetRandomVec3(150, 0, 150), Rand.GetRandomFloat(.25f, .3f));
                }

                if(p.frame < 997f)
                {
                    HitManager.MakeExplodeHurt(Game1.character[p.owner], p);
                    Game1.pMan.MakeExplode(p.loc);
                    p.frame = -1f;
                }
            }

                // Broom, highway and surf modes remove any weapon as soon as it is grounded.
                if (Game1.map.specialModeMgr.IsBrooms())
                {
                    //die immediately
                    p.exists = false;
                }

                if (Game1.map.specialModeMgr.IsHighway() || Game1.map.specialModeMgr.IsSurf())
                {
                    //die immediately
                    p.exists = false;
                }
            }

            // Frame below zero, set by any branch above or by Draw for discarded items, ends the
            // particle here.
            if(p.frame < 0)
            {
                p.exists = false;
            }
        }

        /// <summary>
        /// Draws a weapons-sheet cell, chosen as the catalog idx plus an offset, and overlays a
        /// gore sprite when blood is set. In the air the sprite spins about its centre; on the
        /// ground it stands on a base point.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            // Negative flags means a discarded weapon; frame -1 makes the next Update remove it.
            if(p.flags < 0)
            {
                //we've been thrown away! so don't live in this realm anymore..
                p.frame = -1f;
                return;
            }

            // Empty, unowned guns of these kinds with positive hp skip every other 1/60 of frame,
            // which makes them blink.
            if(p.hp > 0 &&
                (Game1.weapons.IsGun(p.flags) ||
                    Game1.weapons.IsSMG(p.flags) ||
                Game1.weapons.IsShotty(p.flags) ||
                Game1.weapons.IsRPG(p.flags) ||
                Game1.weapons.IsFlamethrower(p.flags) ||
                Game1.weapons.IsGlauncher(p.flags) ||
                Game1.weapons.IsAssault(p.flags) )
                && p.ammo <= 0 && p.owner < 0 &&
                (int)(p.frame * 60) % 2 == 0 )
            {
                return;
            }

            //draw based on size and grounded status
            //check size for bigger draws (guns, bombs, etc)
            int idx           = p.flags;
            float rotate      = 0f;
            bool  bigger      = false;
            int   drawOffset  = 0;

            if(p.size >= 1.5f)
            {
                // Items of size 1.5 or more use the next sheet cell and lie turned by about a
                // quarter turn while grounded; in flight, rotation replaces that angle.
                rotate = 1.57f;
                drawOffset = 1;
                bigger = true;
            }

            if(Game1.weapons.IsRolling(p.flags) && p.grounded)
            {
                drawOffset = 1;
            }

            bool isCrate = Game1.weapons.IsCrate(p.flags);

            // Example: catalog idx 10 for a large item or a grounded rolling item uses cell 11.
            SheetEdit.TextureSheet.XSprite xSprite = Game1.drawMgr.GetWeaponsTexture().cell[Game1.weapons.catalog[idx].idx + drawOffset];

            bool acid = false;
            // Same acid rule as Update; acid weapons draw with blue at half brightness.
            if (p.owner > -1 && p.owner < 4)
            {
                int weapon = Game1.weapons.catalog[p.flags].flags;
                bool relicCheck = Game1.character[p.owner].stats.relics.GetAcidWeapons();
                if (weapon != 4 &&
                    weapon != 7 &&
                    relicCheck)
                {
                    acid = true;
                }
            }

            if (!p.grounded)
            {
                //rotation is just rotation
                rotate = p.rotation;
            }

            if (p.owner > -1)
            {
                p.size = 0;
            }

            Vector3 drawLoc = p.loc;
            if(Game1.map.specialModeMgr.IsIncline())
            {
                // Incline maps shift only the drawn Y, by the same offset used for trails.
                drawLoc.Y += Game1.map.specialModeMgr.InclineDifY(drawLoc.X);
            }
            //no depth
            float depth = 0.71f;
            depth = 0.65f;

            if (float.IsNaN(rotate))
            {
                rotate = 0;
            }

            float r = 1;
            float g = 1;
            float b = 1;

            // Blood codes 0, 1, 5 and 12 tint the gore red, 4 green and 2 black. Any other code is
            // reset to -1 for good, which turns the overlay off.
            if (p.blood > -1)
            {
            switch (p.blood)
            {
                case 0:
                case 1:
                    case 5:
                        case 12:
                    r = 1f;
                    g = 0f;
                    b = 0f;
                break;

                case 4:
                    r = 0f;
                    g = 1f;
                    b = 0f;
                break;

                    case 2:
                        r = 0f;
                        g = 0f;
                        b = 0f;
                        break;

                default:
                    p.blood = -1;
                break;
                }
            }

            if (!p.grounded)
            {
                // In surf and highway modes, airborne weapons other than id 9 draw at 1.5 times
                // the depth.
                if ((Game1.map.specialModeMgr.IsSurf() || Game1.map.specialModeMgr.IsHighway()) && idx != 9)
                {
                    depth *= 1.5f;
                }

                // The origin is the source rectangle's centre relative to its top-left corner, so
                // the sprite spins about its middle.
                SpriteTools.sprite.Draw(Game1.drawMgr.GetWeaponsTexture().GetTexture(),
                    MapEdit.ScrollManager.GetScreenLoc(drawLoc),
                    xSprite.srcRect,
                new Color(brite, brite, acid ? brite * .5f : brite, 1f),
                    rotate,
                    new Vector2(xSprite.srcRect.Center.X, xSprite.srcRect.Center.Y) - new Vector2(xSprite.srcRect.X, xSprite.srcRect.Y),
                    depth * MapEdit.ScrollManager.cannedDepth[0],
                    SpriteEffects.None,
                    1f
                );

                if (p.blood > -1)
                {
                    // The gore overlay uses the same rectangle on the gore sheet, so it lines up
                    // with the weapon; this airborne overlay does not check the blood setting.
                    SpriteTools.sprite.Draw(Game1.drawMgr.GetWeaponGoreTexture().GetTexture(),
                    MapEdit.ScrollManager.GetScreenLoc(drawLoc),
                    xSprite.srcRect,
                    new Color(r, g, b, 1f),
                    rotate,
                    new Vector2(xSprite.srcRect.Center.X, xSprite.srcRect.Center.Y) - new Vector2(xSprite.srcRect.X, xSprite.srcRect.Y),
                    depth * MapEdit.ScrollManager.cannedDepth[0],
                    SpriteEffects.None,
                    1f
                );
                }
            }
            else
            {
                Vector2 rLoc = MapEdit.ScrollManager.GetScreenLoc(drawLoc);

                // Weapon ids 31 to 35 are also treated as crates for the origin below.
                if (p.flags >= 31 && p.flags <= 35)
                {
                    isCrate = true;
                }

                    float g2Bright = brite;

                int weapon = Game1.weapons.catalog[p.flags].flags;
                if(weapon == 4 || weapon == 7)
                {
                    // Flags 4 and 7 are raised by 16 times the current size scale. While owned
                    // they flash red with a glow on alternating eighths of frame, four flashes per
                    // unit.
                    rLoc.Y -= MapEdit.ScrollManager.GetSize(0f) * 8 * 2;
                    if(p.owner > -1 && (int)(p.frame * 8) % 2 == 0)
                    {
                        g2Bright = 0f;
                        Game1.map.glowMgr.Add(1, rLoc, 0.2f, 0.2f, 0f, .1f, -1f);
                    }         
                }

                // Items that are not large anchor at the horizontal centre, and non-crates at 80%
                // of the rectangle height, so that point sits on the ground position. Crates keep
                // the sheet origin's Y.
                Vector2 offsetOrigin = xSprite.origin;
                if(!bigger)
                {
                    offsetOrigin.X = xSprite.srcRect.Center.X;
                }
                if (!isCrate)
                    {
                        offsetOrigin.Y = (xSprite.srcRect.Height * 0.8f) + xSprite.srcRect.Y;
                    }
                //draw upright
                SpriteTools.sprite.Draw(Game1.drawMgr.GetWeaponsTexture().GetTexture(),
                    rLoc,
                    xSprite.srcRect,
                    new Color(brite, g2Bright, g2Bright, 1f),
                    rotate,
                    offsetOrigin - new Vector2(xSprite.srcRect.X, xSprite.srcRect.Y),
                    depth * MapEdit.ScrollManager.cannedDepth[0],
                    SpriteEffects.None,
                    1f
                );

                // The grounded gore overlay is drawn only when the blood setting is 0.
                if (Game1.settings.bloodType == 0 && p.blood > -1)
                {

                    SpriteTools.sprite.Draw(Game1.drawMgr.GetWeaponGoreTexture().GetTexture(),
                        rLoc,
                        xSprite.srcRect,
                        new Color(r, g, b, 1f),
                        rotate,
                        offsetOrigin - new Vector2(xSprite.srcRect.X, xSprite.srcRect.Y),
                        depth * MapEdit.ScrollManager.cannedDepth[0] * 1f,
                        SpriteEffects.None,
                        1f
                    );
                }
            }
        }
    }
}
