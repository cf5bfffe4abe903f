/*
 * Defines the base spell type and the concrete spells that the catalog in Magic hands out. Each
 * subclass constructor sets cost first and then calls SetFields, which builds the name, the
 * wrapped description, the cost text and the icon rectangle. Casting goes through OneShotMagic or
 * ContinuousMagic. Most spells spawn particles through Game1.pMan with a velocity signed by the
 * caster's facing, while FlashFreeze and Charm also change characters in Game1.character directly.
 * GetSpawnLoc is a shared helper that finds the furthest clear ground point ahead of a position.
 */
using System.Text;
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.player.squiddlus;
using CharlieWin.magic.spells.tommy;
using CharlieWin.magic.spells.charlie;
using CharlieWin.magic.spells.rex;
using CharlieWin.magic.spells.kelly;
using CharlieWin.particles;

namespace CharlieWin.magic.spells
{
    public class Spell
    {
        /// <summary>
        /// Must be set before SetFields, because SetFields turns the current value into costStr.
        /// Changing cost afterwards does not update that text.
        /// </summary>
        public float cost;
        public float tattooPrice;
        public StringBuilder name;
        public StringBuilder[] desc;
        public StringBuilder costStr;
        /// <summary>
        /// Row and column of the spell's icon cell. SetFields derives sRect from these.
        /// </summary>
        public int row;
        public int idx;
        public Rectangle sRect;
        /// <summary>
        /// Both hooks receive the caster's location, facing (every subclass here treats 1 as +X and
        /// anything else as -X) and index into Game1.character. The base versions do nothing, so a
        /// subclass overrides only the hooks it uses.
        /// </summary>
        public virtual void OneShotMagic(Vector3 location, int face, int ID) { }
        public virtual void ContinuousMagic(Vector3 location, int face, int ID) { }
        /// <summary>
        /// Walks outward from loc in 20-unit steps along the facing, for at most 20 steps. It
        /// returns the last clear point with Z set to the ground height there. A step ends the walk
        /// if it collides or lands where the ground height is below 0. Example: facing 1 from X
        /// 100, a collision at X 120 returns X 100, and if every step is clear the result is 400
        /// units out.
        /// </summary>
        public Vector3 GetSpawnLoc(Vector3 loc, int face)
        {
            Vector3 curr = loc;
            for( int i = 0; i < 20; i++){
                loc.X += (face == 1) ? 20 : -20;
                if (Game1.Map().TestCol(loc)) return new Vector3(curr.X, curr.Y, Game1.Map().GetGround(curr));
                else if (Game1.Map().GetGround(loc) < 0) return new Vector3(curr.X, curr.Y, Game1.Map().GetGround(curr));
                else curr = loc;
            }
            return new Vector3(loc.X, loc.Y, Game1.Map().GetGround(loc));
        }
        public void SetFields(string name, string desc, float tattooPrice, int row, int idx)
        {
            this.name = new StringBuilder(name);
            if (desc != null)
            {
                // Wraps the description with a width of 23 into separate lines, each stored as its
                // own StringBuilder. A null description becomes the single line Undefined.
                string[] lns = PlayerSquip.EmailWordWrap(desc, 23);
                this.desc = new StringBuilder[lns.Length];
                for (int i = 0; i < lns.Length; i++)
                {
                    this.desc[i] = new StringBuilder(lns[i]);
                }
            }
            else {
                this.desc = new StringBuilder[1];
                this.desc[0] = new StringBuilder("Undefined");
            }
            this.tattooPrice = tattooPrice;
            // Truncates cost to an int and puts it after a fixed prefix character, so cost 25.9
            // shows as 25.
            this.costStr = new StringBuilder("ɉ" + ((int)cost).ToString());
            this.row = row;
            this.idx = idx;
            // Icons sit in a 128-pixel grid that starts 640 pixels down the sheet. Example: row 2,
            // idx 1 gives the cell at (128, 896).
            this.sRect = new Rectangle(idx * 128, row * 128 + 640, 128, 128);
        }

    }
}

namespace CharlieWin.magic.spells.tommy
{
    public class BassAcidSaw : Spell
    {
        public BassAcidSaw()
        {
            cost = 30;
            SetFields(CharlieText.magic_bass_acid_saw, CharlieText.magic_bass_acid_saw_desc, 50, 2, 1);
        }
        /// <summary>
        /// Sets Z to 0 on the local copy of location, then launches one ACID_SAW particle with X
        /// velocity 500 in the facing direction.
        /// </summary>
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            Sound.PlaySnd(Sound.Category.FX, "saw");

            location.Z = 0;
            Game1.pMan.AddParticle(ParticleCatalog.ACID_SAW, location, new Vector3((face == 1) ? 500 : -500, 0, 0), 1, 0, 0, ID);
            
        }
    }

    public class BassSaw : Spell
    {
        public BassSaw()
        {
            cost = 25;
            SetFields(CharlieText.magic_bass_saw, CharlieText.magic_bass_saw_desc, 50, 2, 0);
        }
        /// <summary>
        /// Same launch as BassAcidSaw, but with the plain SAW particle.
        /// </summary>
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            int gID = Game1.character[ID].grabbedBy;
            Sound.PlaySnd(Sound.Category.FX, "saw");

            location.Z = 0;
            Game1.pMan.AddParticle(ParticleCatalog.SAW, location, new Vector3((face == 1) ? 500 : -500, 0, 0), 1, 0, 0, ID);
            
        }
    }

    public class GitSaw : Spell
    {
        public GitSaw()
        {
            cost = 25;
            SetFields(CharlieText.magic_git_saw, CharlieText.magic_git_saw_desc, 50, 2, 0);
        }
        /// <summary>
        /// Behaves the same as BassSaw.
        /// </summary>
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            int gID = Game1.character[ID].grabbedBy;
            Sound.PlaySnd(Sound.Category.FX, "saw");

            location.Z = 0;
            Game1.pMan.AddParticle(ParticleCatalog.SAW, location, new Vector3((face == 1) ? 500 : -500, 0, 0), 1, 0, 0, ID);
            
        }
    }
}

namespace CharlieWin.magic.spells.rex
{
    public class DrumBladeGarbage : Spell
    {
        public DrumBladeGarbage()
        {
            cost = 45;
            SetFields(CharlieText.magic_drum_blades, CharlieText.magic_drum_blades_desc, 50, 3, 1);
        }
        /// <summary>
        /// Each call throws three BLADE_GARBAGE particles with random velocities. The ranges passed
        /// give X of 400 to 800 forward (-800 to -400 when facing -X), Y within 200 either way and
        /// Z of 400 to 1400, so the particles arc upward.
        /// </summary>
        public override void ContinuousMagic(Vector3 location, int face, int ID)
        {
            for (int i = 0; i < 3; i++)
            {
                Game1.pMan.AddParticle(ParticleCatalog.BLADE_GARBAGE, location, Rand.GetRandomVec3((face == 1) ? 400 : -800, (face == 1) ? 800 : -400, -200, 200, 400, 1400), 0, 0, 0, ID); 
            }
        }
    }
    public class DrumGarbage : Spell
    {
        public DrumGarbage()
        {
            cost = 35;
            SetFields(CharlieText.magic_drum_garbage, CharlieText.magic_drum_garbage_desc, 50, 3, 0);
        }
        public override void ContinuousMagic(Vector3 location, int face, int ID)
        {
            // While the caster is held (grabbedBy above -1), the Z range becomes -1400 to 0, which
            // sends the garbage downward instead of up.
            if (Game1.character[ID].grabbedBy > -1)
            {
                for (int i = 0; i < 3; i++)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.GARBAGE, location, Rand.GetRandomVec3((face == 1) ? 400 : -800, (face == 1) ? 800 : -400, -200, 200, -1400, 0), 0, 0, 0, ID);
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    Game1.pMan.AddParticle(ParticleCatalog.GARBAGE, location, Rand.GetRandomVec3((face == 1) ? 400 : -800, (face == 1) ? 800 : -400, -200, 200, 400, 1400), 0, 0, 0, ID);
                }
            }
        }
    }

    public class DrumGuns : Spell
    {
        public DrumGuns()
        {
            cost = 250;
            SetFields(CharlieText.magic_drum_guns, CharlieText.magic_drum_guns_desc, 50, 3, 5);
        }
        public override void ContinuousMagic(Vector3 location, int face, int ID)
        {
            // The random gun index is passed into the particle and also used to look up the stats
            // copied onto it.
            int gun = Game1.weapons.GetRandomGun();
            int id = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, location, Rand.GetRandomVec3((face == 1) ? 400 : -800, (face == 1) ? 800 : -400, -200, 200, 400, 1400), 0, 0, gun, ID);
            // A negative index means no particle was added, so the stat copy is skipped.
            if (id > -1)
            {
                Game1.pMan.particle[id].hp = Game1.weapons.catalog[gun].hp;
                Game1.pMan.particle[id].ammo = Game1.weapons.catalog[gun].ammo;
            }
        }
    }

    public class DrumHardware : Spell
    {
        public DrumHardware()
        {
            cost = 120;
            SetFields(CharlieText.magic_drum_hardware, CharlieText.magic_drum_hardware_desc, 50, 3, 4);
        }
        public override void ContinuousMagic(Vector3 location, int face, int ID)
        {
            // Same as DrumGuns, but the index comes from the hardware pool and only hp is copied.
            int gun = Game1.weapons.GetRandomHardware();
            int id = Game1.pMan.AddParticle(ParticleCatalog.WEAPON, location, Rand.GetRandomVec3((face == 1) ? 400 : -800, (face == 1) ? 800 : -400, -200, 200, 400, 1400), 0, 0, gun, ID);
            if (id > -1) {
                Game1.pMan.particle[id].hp = Game1.weapons.catalog[gun].hp;
            }
        }
    }
}

namespace CharlieWin.magic.spells.lester
{
    public class FlashFreeze : Spell
    {
        public FlashFreeze()
        {
            cost = 100;
            SetFields(CharlieText.magic_flashfreeze, CharlieText.magic_flashfreeze_desc, 100, 4, 7);
        }
        public override void ContinuousMagic(Vector3 location, int face, int ID)
        {
            // Aims at a point 500 ahead of the caster and drops it to the ground height at that
            // point.
            Vector3 l = location + new Vector3(((face == 1) ? 1 : -1), 0, 0) * 500;
            l.Z = Game1.Map().GetGround(l);
            // Spawns one stationary ICE_QUEEN up to 400 to either side of that point and 500 above
            // the ground.
            Game1.pMan.AddParticle(ParticleCatalog.ICE_QUEEN, l + new Vector3(Rand.GetRandomFloat(-400, 400), 0, 500), new Vector3(), 1, 0, 0, ID);
        }
        /// <summary>
        /// Freezes every eligible character inside a box 1000 wide and 600 deep centred on the
        /// point 500 ahead. Feedback plays once if anyone was hit.
        /// </summary>
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            bool hit = false;
            Vector3 l = location + new Vector3(((face == 1) ? 1 : -1), 0, 0) * 500;
            l.Z = Game1.Map().GetGround(l);
            // Slots below 4 are never scanned.
            for (int i = 4; i < Game1.character.Length; i++)
            {
                if (!Game1.character[i].exists) continue;
                // Skips the caster's own team, except that in ring mode teammates other than the
                // caster stay eligible. The next line still drops members of GoodGuys in either
                // mode.
                if (Game1.character[i].team == Game1.character[ID].team && !(Game1.map.specialModeMgr.IsRingMode() && i != ID)) continue;
                if (Game1.character[i].team == Character.Team.GoodGuys || Game1.character[i].flags != null || Game1.character[i].dyingFrame > 0 || Game1.character[i].hp < 0) continue;
                Character c = Game1.character[i];
                Vector3 dist = l - c.loc;
                if (dist.X > -500 && dist.X < 500 && dist.Y > -300 && dist.Y < 300)
                {
                    // Turns the target to face the caster.
                    c.face = 1 - face;
                    if (c.state == Character.STATE_GROUND) c.cAnim.SetAnimation("hit", true);
                    else c.cAnim.SetAnimation("jhit", true);
                    c.lastHitBy = ID;
                    c.buffs.SetBuff(CharBuffs.DEBUFF_EYE_FROZEN, 15);
                    // SetBuff is called five times with the caster's awesome-attack value, and
                    // CharBuffs decides what the repeated calls add up to.
                    for (int b = 0; b < 5; b++)
                    {
                        c.buffs.SetBuff(CharBuffs.DEBUFF_WOUND, Game1.character[ID].stats.GetAwesomeAttack());
                    }
                    hit = true;
                }
            }
            // The sound and the 0.5 quake happen once per cast, not once per target.
            if (hit)
            {
                Sound.PlaySnd(Sound.Category.FX, "counter");
                QuakeManager.SetQuake(0.5f);
            }
        }
    }
    public class GitFlame : Spell
    {
        public GitFlame()
        {
            cost = 25;
            SetFields(CharlieText.magic_git_flame, CharlieText.magic_git_flame_desc, 50, 1, 0);
        }
        /// <summary>
        /// Sprays nine GITFLAME particles forward at 500 to 1500 on X, with small random Y and Z.
        /// When the caster is grabbed, Z drops by 300 so the spray angles down.
        /// </summary>
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            int hNum = 9;
            for (int i = 0; i < hNum; i++)
            {
                Game1.pMan.AddParticle(ParticleCatalog.GITFLAME, location, new Vector3(((face == 1) ? 500 : -500) * Rand.GetRandomFloat(1,3), Rand.GetRandomFloat(-100, 100), Rand.GetRandomFloat(-100, 100) + ((Game1.character[ID].grabbedBy > -1) ? -300 : 0)), 1, 0, 0, ID);
            }
        }
    }
    public class GitIce : Spell
    {
        public GitIce()
        {
            cost = 25;
            SetFields(CharlieText.magic_git_ice, CharlieText.magic_git_ice_desc, 50, 5, 0);
        }
        /// <summary>
        /// Same spray as GitFlame, using GITICE.
        /// </summary>
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            int hNum = 9;
            for (int i = 0; i < hNum; i++)
            {
                Game1.pMan.AddParticle(ParticleCatalog.GITICE, location, new Vector3(((face == 1) ? 500 : -500) * Rand.GetRandomFloat(1, 3), Rand.GetRandomFloat(-100, 100), Rand.GetRandomFloat(-100, 100) + ((Game1.character[ID].grabbedBy > -1) ? -300 : 0)), 1, 0, 0, ID);
            }
        }
    }
    public class GitZap : Spell
    {
        public GitZap()
        {
            cost = 35;
            SetFields(CharlieText.magic_git_zap, CharlieText.magic_git_zap_desc, 50, 1, 1);
        }
        /// <summary>
        /// Same nine-particle spray with GITZAP, but without the downward offset when the caster is
        /// grabbed.
        /// </summary>
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            int hNum = 9;
            for (int i = 0; i < hNum; i++)
            {
                Game1.pMan.AddParticle(ParticleCatalog.GITZAP, location, new Vector3(((face == 1) ? 500 : -500) * Rand.GetRandomFloat(1, 3), Rand.GetRandomFloat(-100, 100), Rand.GetRandomFloat(-100, 100)), 1, 0, 0, ID);
            }
        }
    }
}

namespace CharlieWin.magic.spells.kelly
{
    public class KellyVoxPins : Spell
    {
        public KellyVoxPins()
        {
            cost = 50;
            SetFields(CharlieText.magic_vox_pins, CharlieText.magic_vox_pins_desc, 50, 4, 1);
        }
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            // Places six SAFETY_PIN_SHIELD particles at the caster with zero velocity. Each one
            // gets the loop index 0 to 5, so every pin receives a distinct value.
            for (int i = 0; i < 6; i++)
            {
                Game1.pMan.AddParticle(ParticleCatalog.SAFETY_PIN_SHIELD, location, new Vector3(), 0, 0, i, ID);
            }
        }
    }
    public class KellyVoxSmash : Spell
    {
        public KellyVoxSmash()
        {
            cost = 35;
            SetFields(CharlieText.magic_kelly_vox_smash, CharlieText.magic_kelly_vox_smash_desc, 50, 4, 0);
        }
        public override void ContinuousMagic(Vector3 location, int face, int ID)
        {
            // Spawns one VOX particle per call, with X speed of 1000 to 1050 forward, Y jitter of
            // up to 10 and a slight downward Z of -100 to -80.
            Game1.pMan.AddParticle(ParticleCatalog.VOX, location, new Vector3(((face == 1) ? 500 : -500) * Rand.GetRandomFloat(2, 2.1f), Rand.GetRandomFloat(-10,10), Rand.GetRandomFloat(-100, -80)), 1, 0, 0, ID);
        }
    }
}

namespace CharlieWin.magic.spells.common
{
    public class AcidRain : Spell
    {
        public AcidRain()
        {
            cost = 70;
            SetFields(CharlieText.magic_acid_rain, CharlieText.magic_acid_rain_desc, 50, 2, 5);
        }
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            // The ground height is read under the caster before the 500-unit forward shift, so the
            // field spawns at the caster's ground level rather than the target's.
            location.Z = Game1.Map().GetGround(location);
            location += new Vector3(((face == 1) ? 1 : -1) * 500, 0, 0);
            Game1.pMan.AddParticle(ParticleCatalog.ACID_RAIN_FARM, new Vector3(location.X, location.Y, location.Z), new Vector3(), 1, 0, 0, ID);
        }
    }

    public class AcidStorm : Spell
    {
        public AcidStorm()
        {
            cost = 200;
            SetFields(CharlieText.magic_acid_storm, CharlieText.magic_acid_storm_desc, 50, 2, 7);
        }
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            // Placed the same way as AcidRain, with the ACID_STORM_FARM particle.
            location.Z = Game1.Map().GetGround(location);
            location += new Vector3(((face == 1) ? 1 : -1) * 500, 0, 0);
            Game1.pMan.AddParticle(ParticleCatalog.ACID_STORM_FARM, new Vector3(location.X, location.Y, location.Z), new Vector3(), 1, 0, 0, ID);
        }
    }
    public class Blizzard : Spell
    {
        public Blizzard()
        {
            cost = 70;
            SetFields(CharlieText.magic_blizzard, CharlieText.magic_blizzard_desc, 50, 2, 5);
        }
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            // Placed the same way as AcidRain, with the BLIZZARD_FARM particle.
            location.Z = Game1.Map().GetGround(location);
            location += new Vector3(((face == 1) ? 1 : -1) * 500, 0, 0);
            Game1.pMan.AddParticle(ParticleCatalog.BLIZZARD_FARM, new Vector3(location.X, location.Y, location.Z), new Vector3(), 1, 0, 0, ID);
        }
    }
    public class BrutalBuff : Spell
    {
        public BrutalBuff()
        {
            cost = 55;
            SetFields(CharlieText.magic_brutal_buff, CharlieText.magic_brutal_buff_desc, 50, 3, 2);
        }
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            // Spawns one STRENGTH_AURA particle with the same velocity profile as KellyVoxSmash.
            Game1.pMan.AddParticle(ParticleCatalog.STRENGTH_AURA, location, new Vector3(((face == 1) ? 500 : -500) * Rand.GetRandomFloat(2, 2.1f), Rand.GetRandomFloat(-10, 10), Rand.GetRandomFloat(-100, -80)), 1, 0, 0, ID);
        }
    }
    public class Charm : Spell
    {
        public Charm()
        {
            cost = 125;
            SetFields(CharlieText.magic_charm, CharlieText.magic_charm_desc, 50, 0, 4);
        }
        public override void OneShotMagic(Vector3 location, int face, int ID)
        {
            // Point 400 ahead of the caster, later given to the charmed target as its
            // airJuggleVec.
            Vector3 l = location + new Vector3(((face == 1) ? 1 : -1), 0, 0) * 400;
            float dist = 0;
            int best = -1, numCharm = 0;
            for (int i = 4; i < Game1.character.Length; i++)
            {
                // Bosses, minibosses, elites, flagged characters and uncharmed members of GoodGuys
                // are never candidates. Characters that are already charmed pass this filter only
                // so they can be counted below.
                if (!Game1.character[i].exists || Game1.character[i].boss || Game1.character[i].miniboss || Game1.character[i].elite || (Game1.character[i].team == Character.Team.GoodGuys && !Game1.character[i].charmed) || Game1.character[i].flags != null) continue;
                if (Game1.character[i].charmed)
                {
                    // Any charmed creature found after the second, in index order, is removed with
                    // KillMinion.
                    numCharm++;
                    if (numCharm > 2) Game1.character[i].charUpdate.KillMinion();
                    continue; //creatures cap at 2 charmed
                }
                Vector2 cdist = new Vector2(Game1.character[i].loc.X - location.X, Game1.character[i].loc.Y - location.Y);
                // Plain Manhattan distance from the caster, not from the point ahead, so facing
                // plays no part in the choice. On a tie the lower index is kept.
                float dTst = (cdist.X < 0 ? -cdist.X : cdist.X) + (cdist.Y < 0 ? -cdist.Y : cdist.Y);
                if (best == -1) { best = i; dist = dTst; }
                else if (dTst < dist) { best = i; dist = dTst; }
            }
            if (best > -1)
            {
                // The chosen creature joins GoodGuys and is marked charmed. It is then knocked
                // into the air with an upward trajectory of 800, and MinionInit is called with the
                // caster's index.
                Game1.character[best].team = Character.Team.GoodGuys;
                Game1.character[best].charmed = true;
                Game1.character[best].cAnim.SetAnimation("jhit", true);
                Game1.character[best].traj = new Vector3(0,0,800);
                Game1.character[best].state = Character.STATE_AIR;
                Game1.character[best].charUpdate.airJuggleFrame = 2;
                Game1.character[best].charUpdate.airJuggleVec = l;
                Game1.character[best].MinionInit(ID);
            }
        }
    }
}
