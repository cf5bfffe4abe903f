/*
 * Sets up a hazardous special mode with gravity lowered to 0.7, loot drops allowed, ground blood
 * suppressed and IsAgua returning true. Update runs a periodic tick once frame passes 2. On each
 * tick it drops a speargun pickup near the screen centre if fewer than three weapon particles
 * exist. It then drains a twentieth of max HP from each of the first four characters whose relics
 * fail GetScale, knocking a character into the air once its HP goes below zero.
 */
using CharlieWin.sfx;
using CharlieWin.particles;

using Microsoft.Xna.Framework;

using MapEdit;

namespace CharlieWin.map.specialModes.mode
{
    public class Agua : SpecialMode
    {
        public override void Init()
        {
            base.Init();
        }

        internal override float GetGravity()
        {
            return 0.7f;
        }

        internal override bool LootDropOk()
        {
            return true;
        }

        public override bool GetNoGroundBlood()
        {
            return true;
        }

        internal override bool IsAgua()
        {
            return true;
        }

        public override void  Update()
        {
            frame+=Game1.frameTime;
            // frame is reset to a random 0–1 after each tick, so the tick repeats every 1 to 2
            // units of frame time rather than on a fixed beat.
            if(frame>2f)
            {
                // Every live weapon particle is counted, not just spearguns, so any three weapon
                // particles on the map stop new drops.
                int harpoonCount=0;
                for(int a=0; a<Game1.pMan.particle.Length; a++)
                {
                    if(Game1.pMan.particle[a].exists && Game1.pMan.particle[a].type==ParticleCatalog.WEAPON)
                        harpoonCount++;
                }
                if(harpoonCount<3)
                {
                    Vector2 ss=ScrollManager.screenSize;
                    Vector2 rLoc=ScrollManager.GetRealLoc(ss/2, 1);
                    Vector3 vec3=new Vector3(rLoc.X, rLoc.Y, 0);
                    vec3+=Rand.GetRandomVec3(-600, 600, -300, 600, 500, 1000);
                    // A random spot around the screen centre is used only when TestCol reports no
                    // collision there; otherwise this tick spawns nothing.
                    if(!Game1.Map().TestCol(vec3))
                    {
                        // The pickup starts a further 1000 units up so it falls into view; its
                        // flags value is then used as the catalog index for filling its ammo.
                        int ID=Game1.pMan.AddParticle(ParticleCatalog.WEAPON, vec3+new Vector3(0, 0, 1000), new Vector3(), 0, 0, Game1.weapons.GetWeapon("speargun"), -1);
                        if(ID>-1)
                            Game1.pMan.particle[ID].ammo=Game1.weapons.catalog[Game1.pMan.particle[ID].flags].ammo;
                    }
                }
                frame=Rand.GetRandomFloat(0, 1);
                for(int a=0; a<4; a++)
                {
                    if(Game1.character[a].exists && !Game1.character[a].stats.relics.GetScale())
                    {
                        // A twentieth of max HP per tick, for example 5 from a 100 HP maximum.
                        Game1.character[a].Damage(Game1.character[a].GetMaxHP()/20, null, Game1.character[a].loc.Z+100);
                        if(Game1.character[a].hp<0 && !Game1.character[a].ethereal)
                        {
                            // Only a character that is not already dying and is in state 0 is
                            // launched, so the hit animation and upward push happen once rather
                            // than on every tick.
                            if(Game1.character[a].dyingFrame<=0 && Game1.character[a].state==0)
                            {
                                Game1.character[a].cAnim.SetAnimation("jhit");
                                Game1.character[a].state=1;
                                Game1.character[a].traj.Z=500;
                            }
                        }
                    }
                }
            }
            base.Update();
        }

    }
}
