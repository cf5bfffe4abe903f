/*
 * Runs a looping trip stage with its own colour cycling, physics and combat rules, and two exits.
 * Update keeps players armed, floats loose weapons and body parts upward, and may put acid clouds
 * and a debuff on damaged enemies hit by a player. SetGradients reads delta and bossA, which
 * Update advances, to pulse the map colours. FastForward sets fallMode, which drops the floor on
 * the right side and, once all players have fallen, starts a black transition. Outit sets mode 1,
 * which fades to white and then loads a new map with the players mirrored. The host sends fallMode
 * before the base data, and the client reads it in the same order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using CharlieWin.map.bucket;
using CharlieWin.netplay;
using MapEdit.map;
using MapEdit;
using CharlieWin.character;
using CharlieWin.particles;

namespace CharlieWin.map.specialModes.mode
{
    public class WoodStock : SpecialMode
    {
        /// <summary>
        /// Colour-cycle clock, wrapped at 100 in Update.
        /// </summary>
        float delta;
        /// <summary>
        /// Fades between 0 and 1 depending on whether the boss plays its nuclear animation;
        /// SetGradients scales the desaturation by it.
        /// </summary>
        float bossA;
        bool fallMode;
        public override void Init()
        {
            bossA = 0;
            fallMode = false;
            mode = 0;
            frame = 0;
            sfx.Music.SetMusic(25);
        }
        public override void FastForward()
        {
            fallMode = true;
        }

        override internal bool HostNetSend(PacketWriter writer)
        {
            NetPacker.WriteBoolean(writer, fallMode);
            return base.HostNetSend(writer);
        }
        override internal void ClientNetReceive(PacketReader reader)
        {
            fallMode = NetPacker.ReadBoolean(reader);
            
            base.ClientNetReceive(reader);
        }

        override internal bool LootDropOk() { return true; }
        override internal void DrawBack()
        {
        }
        override internal bool GetNoFloor(Character c) 
        {
            // In fallMode, characters past X 2600 and below Z 100 have no floor.
            if (fallMode && c.loc.X > 2600 && c.loc.Z < 100)
            {
                return true;
            }
            return false;
        }
        public override void Update()
        {
            delta += Game1.frameTime;
            if (delta > 100)
            {
                delta -= 100;
            }
            float oldFrame = frame;
            // Mode 1 runs frame at half speed, so the switch at frame 4 takes 8 units of time.
            if (mode == 1)
            {
                frame += Game1.frameTime * 0.5f;

                if (frame > 4)
                {
                    Game1.map.Read("map/data/woodshame1.zax");
                    Game1.player.LeftMapInit();
                    Game1.map.transMgr.Clear();
                    Game1.map.transMgr.trans = 14;
                    Game1.map.transMgr.transFrame = 0;
                    Game1.map.transMgr.canTransLeft = true;

                    
                    for (int i = 0; i < 4; i++)
                    {
                        // Mirrors each player horizontally across the new map, 1280 units per
                        // xSize step, less 600. For example, xSize 10 and X 1000 give 11200.
                        Game1.character[i].loc.X = Game1.Map().xSize * 1280 - Game1.character[i].loc.X - 600;
                    }
                    for (int i = 0; i < Game1.lootMgr.loot.Length; i++)
                    {
                        if (Game1.lootMgr.loot[i].exists)
                        {
                            Game1.lootMgr.loot[i].loc.X += 2000;
                        }
                    }
                    ScrollManager.scroll.X = Game1.Map().xSize * 1280 - 500;

                    // Returns at once after Kill, skipping the rest of this update, including
                    // base.Update.
                    Kill();
                    return;
                }
            }
            else
            {
                frame += Game1.frameTime;
                // Outside mode 1, frame loops from 0 to 10.
                if (frame > 10)
                {
                    frame -= 10;
                }
            }
            bool isBold = false;
            // Stops at the first existing boss from slot 4, whatever its animation.
            for (int i = 4; i < Game1.character.Length; i++)
            {
                if (Game1.character[i].exists && Game1.character[i].boss)
                {
                    if (Game1.character[i].cAnim.animName == "nuclear")
                    {
                        isBold = true;
                    }
                    break;
                }
            }
            if (isBold)
            {
                if (bossA < 1)
                {
                    // bossA moves by 1 per unit of time in either direction and is held within 0
                    // to 1.
                    bossA += Game1.frameTime;
                    if (bossA > 1) { bossA = 1; }
                }
            }
            else if (bossA > 0)
            {
                bossA -= Game1.frameTime;
                if (bossA < 0) { bossA = 0; }
            }

            if (fallMode && Game1.map.transMgr.trans == 0)
            {
                bool pass = true;
                // Passes once every existing player is at Z -100 or below, or at once if no player
                // exists.
                for (int i = 0; i < 4; i++)
                {
                    if (Game1.character[i].exists)
                    {
                        if (Game1.character[i].loc.Z > -100)
                        {
                            pass = false;
                        }
                    }
                }
                if (pass)
                {
                    Game1.map.transMgr.DoBlackTrans("woodruins", true, 0);
                    Game1.map.transMgr.trans = 10;
                    Game1.map.transMgr.hopIn = true;
                }

            }


            // Loose weapon particles (owner -1) lose 10% of their spin and horizontal speed per
            // update, cannot ground, and gain 1500 upward Z speed per unit of time. They are
            // removed above Z 1000.
            for (int i = 0; i < Game1.pMan.particle.Length; i++)
            {
                if (Game1.pMan.particle[i].exists && Game1.pMan.particle[i].type == ParticleCatalog.WEAPON && Game1.pMan.particle[i].owner == -1)
                {
                    Game1.pMan.particle[i].rDir *= 0.9f;
                    Game1.pMan.particle[i].traj.X *= 0.9f;
                    Game1.pMan.particle[i].grounded = false;
                    Game1.pMan.particle[i].traj.Y *= 0.9f;
                    Game1.pMan.particle[i].traj.Z += 1500 * Game1.frameTime;
                    if (Game1.pMan.particle[i].loc.Z > 1000)
                    {
                        Game1.pMan.particle[i].exists = false;
                    }
                }
            }

            for (int i = 0; i < Game1.pMan.bodyPartMgr.bodyPart.Length; i++)
            {
                if (Game1.pMan.bodyPartMgr.bodyPart[i].exists && Game1.pMan.bodyPartMgr.bodyPart[i].owner == -1)
                {
                    // Downward speed is zeroed first, so body parts only drift up.
                    if (Game1.pMan.bodyPartMgr.bodyPart[i].traj.Z < 0)
                    {
                        Game1.pMan.bodyPartMgr.bodyPart[i].traj.Z = 0;
                    }
                    Game1.pMan.bodyPartMgr.bodyPart[i].rDir *= 0.9f;
                    Game1.pMan.bodyPartMgr.bodyPart[i].traj.X *= 0.9f;
                    Game1.pMan.bodyPartMgr.bodyPart[i].grounded = false;
                    Game1.pMan.bodyPartMgr.bodyPart[i].traj.Y *= 0.9f;
                    Game1.pMan.bodyPartMgr.bodyPart[i].traj.Z += 1500 * Game1.frameTime;
                    if (Game1.pMan.bodyPartMgr.bodyPart[i].loc.Z > 1000)
                    {
                        Game1.pMan.bodyPartMgr.bodyPart[i].exists = false;
                    }
                }
            }
            for (int i = 0; i < 4; i++)
            {
                // Any player left without a weapon while in state 0 is rearmed at once, with even
                // odds of a chainsaw or a shotgun with 6 ammo.
                if (Game1.character[i].exists && Game1.character[i].weapon == -1 && Game1.character[i].state == 0)
                {
                    sfx.Sound.PlaySnd(sfx.Sound.Category.FX, "pickup");
                    if (Rand.CoinToss(0.5f))
                    {
                        Game1.character[i].weapon = Game1.weapons.GetWeapon("chainsaw");
                        Game1.character[i].weaphealth = 20;
                    }
                    else
                    {
                        Game1.character[i].weapon = Game1.weapons.GetWeapon("shotty");
                        Game1.character[i].weaphealth = 20;
                        Game1.character[i].weapammo = 6;
                    }
                }
            }
            // Runs each time frame * 2 crosses a whole number, every half unit of frame.
            if ((int)(oldFrame * 2) != (int)(frame * 2))
            {
                for (int i = 4; i < Game1.character.Length; i++)
                {
                    // Targets only damaged, non-boss, non-doll characters whose last hit came from
                    // a player slot 0 to 3. Each gets a 20% chance per check.
                    if (Game1.character[i].exists && Game1.character[i].hp < Game1.character[i].GetMaxHP() &&
                        Game1.character[i].lastHitBy > -1 && Game1.character[i].lastHitBy < 4 && !Game1.character[i].boss &&
                        !Game1.character[i].doll)
                    {
                        if (Rand.CoinToss(0.2f))
                        {
                            Game1.pMan.AddParticle(ParticleCatalog.ACID_CLOUD, Game1.character[i].loc + Rand.GetRandomVec3(-50, 50, 0, 50, 100, 300),
                                Rand.GetRandomVec3(-10, 10, -10, 10, -10, 10), Rand.GetRandomFloat(1, 5), 0, 0, i);
                            Game1.character[i].Debuff(4, (int)Game1.character[i].GetMaxHP() , Game1.character[i].lastHitBy, 1);
                        }
                    }
                }
            }

            base.Update();
        }
        override internal float GetGravity() { return 0.5f; }
        override internal float GetFriction() { return 0.5f; }
        override internal void DrawFore()
        {
            if (mode == 1)
            {

                SpriteTools.BeginAlpha();
                // Alpha is frame * 0.5, reaching full white at frame 2 and holding there until the
                // map loads at frame 4.
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), new Color(1f, 1f, 1f, frame * 0.5f));
                SpriteTools.End();


            }
        }
        override internal void SetGradients(MapEdit.map.MapFX mapFx)
        {
            // The whole effect, including the base call, is skipped when freakMode is 2.
            if (Game1.camMgr.freakMode != 2)
            {
                float maxPower = 1;
                mapFx.sat += maxPower * 0.85f;// SAT
                // Subtracting a negative adds 0.1 to each burn channel.
                mapFx.burnR -= maxPower * -0.1f;
                mapFx.burnG -= maxPower * -0.1f;
                mapFx.burnB -= maxPower * -0.1f;

                // First cycle: the whole part of delta * 0.5, mod 10, picks a channel or pair, and
                // the fractional part makes a triangle wave peaking at 0.8. For example, delta 3.5
                // gives 1.75, which selects case 1 (tR) with power 0.4.
                int effectCount = (int)((delta * 0.5f)) % 10;
                float power = delta * 0.5f - (int)(delta * 0.5f);
                if (power > 0.5f) { power = 1 - power; }
                power *= 2;
                power *= 0.8f;
                // Brightness is added only near the peak, at most 0.01.
                if (power > 0.7f)
                {
                    mapFx.brite += (power - 0.7f)*0.1f;
                }

                switch (effectCount)
                {
                    case 0: mapFx.bR += maxPower * power; break;
                    case 1: mapFx.tR += maxPower * power; break;
                    case 2: mapFx.bG += maxPower * power; break;
                    case 3: mapFx.tG += maxPower * power; break;
                    case 4: mapFx.bB += maxPower * power; break;
                    case 5: mapFx.tB += maxPower * power; break;
                    case 6: mapFx.bR += maxPower * power; mapFx.bG += maxPower * power; break;
                    case 7: mapFx.tR += maxPower * power; mapFx.tG += maxPower * power; break;
                    case 8: mapFx.bR += maxPower * power; mapFx.bB += maxPower * power; break;
                    case 9: mapFx.tR += maxPower * power; mapFx.tB += maxPower * power; break;
                }

                // Second cycle, five steps long and offset by 0.5, subtracts up to 1 from one burn
                // channel. For example, delta 0 gives 0.5, which selects case 0 (burnG) with power
                // -1. Because delta wraps at 100, where delta * 0.5 is 50 and delta * 0.2 is 20,
                // both cycles carry on without a jump.
                effectCount = (int)(((delta) * 0.2f + 0.5f)) % 5;
                power = (delta) * 0.2f + 0.5f;
                power -= (int)power;
                if (power > 0.5f) { power = 1 - power; }
                power *= -2;
                switch (effectCount)
                {
                    case 0: mapFx.burnG += maxPower * power; break;
                    case 1: mapFx.burnB += maxPower * power; break;
                    case 2: mapFx.burnR += maxPower * power; break;
                    case 3: mapFx.burnG += maxPower * power; break;
                    case 4: mapFx.burnB += maxPower * power; break;
                }
                // Removes up to 8 saturation when bossA is 1.
                mapFx.sat -= 8 * bossA;

                base.SetGradients(mapFx);
            }
        }
        public override void Outit()
        {
            // Starts the white fade and map swap handled in the mode 1 branch of Update.
            mode = 1;
            frame = 0;
        }
        override internal bool IsTrip() { if (Game1.camMgr.freakMode == 2) { return false; } return true; }
	}
}
