/*
 * Keeps fixed pools of 512 particles, 64 floor-blood decals and 32 screen splats, plus a
 * BodyPartMgr, and spawns, updates, draws and network-syncs them. Each Add method takes the first
 * slot whose exists flag is false and drops the request when the pool is full, so callers must
 * accept a lost effect. UpdateParticles runs the per-frame pass and stores the live count in
 * totalParticles, which MakeSmokeRing and the acid particle types read to thin effects once more
 * than 100 were alive. CheckPickup's encoded results and the weapon and body-part packet methods
 * depend on index offsets and field orders that must stay in step.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.particles.bodyparts;


using Microsoft.Xna.Framework.Net;

using CharlieWin.netplay;

namespace CharlieWin.particles {
    public class ParticleManager {

        /// <summary>
        /// Offsets added to a body-part slot (BODY_PART_BASE) or an actor slot (BAG_BASE) in
        /// CheckPickup's result, so one int can name what was found; particle slots are returned
        /// bare. For example body part 3 comes back as 2051 and actor 2 as 4098.
        /// </summary>
        public const int BODY_PART_BASE = 2048;
        public const int SMASHABLE_BASE = 2048 + 128;
        public const int BAG_BASE = 4096;

        public Particle[] particle;
        public FloorBlood[] floorBlood;
        /// <summary>
        /// Number of particles live at the last UpdateParticles pass; particles added since then
        /// are not counted until the next pass.
        /// </summary>
        public int totalParticles;
        public int totalFloorBlood;
        public BodyPartMgr bodyPartMgr;

        public CamSplat []camSplat;

        public bool needsNetSendWeapons;
        public bool needsNetSendBodyparts;

        public ParticleManager() {
            particle = new Particle[512];
            floorBlood = new FloorBlood[64];
            camSplat = new CamSplat[32];
            bodyPartMgr = new BodyPartMgr();

            for (int i = 0; i < particle.Length; i++) particle[i] = new Particle();
            for (int i = 0; i < floorBlood.Length; i++)  floorBlood[i] = new FloorBlood();
            for (int i = 0; i < camSplat.Length; i++) camSplat[i] = new CamSplat();
        }

        /// <summary>
        /// Removes the one weapon particle whose flags equal the given weapon id and that lies
        /// nearest the character.
        /// </summary>
        public void RemoveWeapon(Character c, int weapon) {
            int str = -1;
            float minDist = 0;
            for (int i = 0; i < particle.Length; i++) {
                if (particle[i].exists && particle[i].type == ParticleCatalog.WEAPON && particle[i].flags == weapon) {
                    // Squared length is enough for comparing distances and avoids a square root.
                    float d = (particle[i].loc - c.loc).LengthSquared();
                    // The first match seeds the minimum; later ones replace it only when strictly
                    // closer, so a tie keeps the lower slot.
                    if (str == -1) {
                        str = i;
                        minDist = d;
                    } else {
                        if (d < minDist) {
                            minDist = d;
                            str = i;
                        }
                    }
                }
            }
            // With no matching weapon str stays -1 and nothing is removed.
            if (str > -1) particle[str].exists = false;
        }

        /// <summary>
        /// Places a splat at a random point in screen space, not world space, in the first free of
        /// the 32 slots; if all are taken the splat is dropped.
        /// </summary>
        public void AddCamSplat(int type, int flags) {
            Vector2 loc = Rand.GetRandomVec2(0, MapEdit.ScrollManager.screenSize.X, 0, MapEdit.ScrollManager.screenSize.Y);
            for (int i = 0; i < camSplat.Length; i++) {
                if (!camSplat[i].exists) {
                    camSplat[i].Init(loc,type,flags);
                    return;
                }
            }
        }

        public void UpdateCamSplats() {
            for (int i = 0; i < camSplat.Length; i++) {
                if (camSplat[i].exists) camSplat[i].Update();
            }
        }

        public void DrawCamSplats() {
            for (int i = 0; i < camSplat.Length; i++) {
                if (camSplat[i].exists) camSplat[i].Draw();
            }
        }


        /// <summary>
        /// Returns the slot index used, or -1 when all 512 slots are live, which callers such as
        /// ReadWeaponData must check before touching the slot.
        /// </summary>
        public int AddParticle(int type, Vector3 loc, Vector3 traj, float size = 1f, float rotation = 0f, int flags = 0, int owner = -1) {            
            
            for (int i = 0; i < particle.Length; i++) {
                if (!particle[i].exists) {
                    particle[i].Init(type, loc, traj, size, rotation, flags, owner, false);
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same as AddParticle except that true is passed as the last Init argument and every
        /// parameter is required.
        /// </summary>
        public int AddNetParticle(int type, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
            for (int i = 0; i < particle.Length; i++) {
                if (!particle[i].exists) {
                    particle[i].Init(type, loc, traj, size, rotation, flags, owner, true);
                    return i;
                }
            }
            return -1;
        }

        public void AddFloorBlood(Vector2 loc, int creature, int type) {
            /* test if we are turned off */
            if (Game1.map.specialModeMgr.GetNoGroundBlood()) {
                return;
            }
            for (int i = 0; i < floorBlood.Length; i++) {
                if (!floorBlood[i].exists) {
                    floorBlood[i].Init(loc, creature, type);
                    return;
                }
            }
        }

        /// <summary>
        /// Finds something to pick up near loc, testing backpacks, then weapon particles, then body
        /// parts, and returns the first hit in that order rather than the nearest. The test is an
        /// open box in the XY plane, |dx| &lt; 90 and |dy| &lt; 35, ignoring loc.Z; e.g. loc (100,
        /// 50) against an item at (180, 20) gives dx 80 and dy 30, a hit. Returns BAG_BASE plus
        /// actor slot, the bare particle slot, BODY_PART_BASE plus body-part slot, or -1.
        /// </summary>
        public int CheckPickup(Vector3 loc) {

            /* test backpack first */
            for (int i = 0; i < Game1.actorMgr.actor.Length; i++) {
                // Only actors with bIdx below zero and a weapIdx of zero or more count as
                // backpacks.
                if (Game1.actorMgr.actor[i].exists && Game1.actorMgr.actor[i].bIdx < 0 && Game1.actorMgr.actor[i].weapIdx > -1) {
                    Vector2 a = new Vector2(loc.X, loc.Y);
                    Vector2 c = new Vector2(Game1.actorMgr.actor[i].loc.X, Game1.actorMgr.actor[i].loc.Y);
                    if (a.X > c.X - 90 && a.X < c.X + 90 && a.Y > c.Y - 35 && a.Y < c.Y + 35) {
                        return i + BAG_BASE;
                    }
                }
            }

            /* test particles weapons */
            for (int i = 0; i < particle.Length; i++) {
                if (particle[i].exists && particle[i].type == ParticleCatalog.WEAPON) {
                    // Weapons more than 200 units above the ground at their spot are out of reach.
                    if (particle[i].loc.Z < 200 + Game1.map.Map().GetGround(particle[i].loc)) {
                        Vector2 a = new Vector2(loc.X, loc.Y);
                        Vector2 c = new Vector2(particle[i].loc.X, particle[i].loc.Y);
                        if (a.X > c.X - 90 && a.X < c.X + 90 && a.Y > c.Y - 35 && a.Y < c.Y + 35) {
                            return i;
                        }
                    }
                }
            }

            /* test for body parts */
            for (int i = 0; i < bodyPartMgr.bodyPart.Length; i++) {
                // Body parts that have an owner or are flagged totem are skipped, as are carried
                // ones just below.
                if (bodyPartMgr.bodyPart[i].exists && bodyPartMgr.bodyPart[i].owner < 0 && !bodyPartMgr.bodyPart[i].totem) {
                    if (bodyPartMgr.bodyPart[i].loc.Z < 200 + Game1.map.Map().GetGround(bodyPartMgr.bodyPart[i].loc)) {

                        if (!bodyPartMgr.bodyPart[i].carried) {
                            Vector2 a = new Vector2(loc.X, loc.Y);
                            Vector2 c = new Vector2(bodyPartMgr.bodyPart[i].loc.X, bodyPartMgr.bodyPart[i].loc.Y);
                            if (a.X > c.X - 90 && a.X < c.X + 90 && a.Y > c.Y - 35 && a.Y < c.Y + 35) {
                                return i + BODY_PART_BASE;
                            }
                        }
                    }
                }
            }


            return -1;
        }

        /// <summary>
        /// Replaces every local weapon particle with the packet's list. Reading starts at the count
        /// byte, so the type byte that WriteWeaponData puts first must already be consumed.
        /// </summary>
        public void ReadWeaponData(PacketReader reader) {
            int count = NetPacker.ReadByte(reader);

            // All weapons are cleared first, so the packet acts as a full snapshot and weapons
            // missing from it vanish.
            for (int i = 0; i < particle.Length; i++) {
                if (particle[i].exists && particle[i].type == ParticleCatalog.WEAPON) {
                    particle[i].exists = false;
                }
            }


            for (int i = 0; i < count; i++) {
                // Every field is read before the catalog check so a skipped entry still leaves the
                // reader at the next entry; the order must match WriteWeaponData exactly.
                int flags = NetPacker.ReadSmallInt(reader);
                Vector3 loc = NetPacker.ReadVec3(reader);
                Vector3 traj = NetPacker.ReadVec3(reader);
                int owner = NetPacker.ReadSByte(reader);
                float size = NetPacker.ReadSmallFloat(reader);
                bool grounded = NetPacker.ReadBoolean(reader);
                int ammo = NetPacker.ReadSByte(reader);
                int hp = NetPacker.ReadSByte(reader);
                int blood = NetPacker.ReadSByte(reader);
                if (!IsCatalogWeapon(flags)) continue;
                // With a full pool this returns -1 and the entry's data is dropped, though later
                // entries are still read.
                int pIdx = AddParticle(ParticleCatalog.WEAPON, loc, traj, size, 0, flags, owner);

                if (pIdx > -1) {
                    particle[pIdx].exists = true;
                    particle[pIdx].hp = hp;
                    particle[pIdx].ammo = ammo;
                    particle[pIdx].grounded = grounded;
                    particle[pIdx].blood = blood ;
                }
            }

        }

        /// <summary>
        /// Negative flags pass; zero or more must be below the weapon catalog's count, e.g. with 20
        /// entries 19 passes and 20 fails.
        /// </summary>
        private static bool IsCatalogWeapon(int flags) {
            if (flags < 0) return true;
            return flags < ((System.Collections.ICollection)Game1.weapons.catalog).Count;
        }

        /// <summary>
        /// Writes the type byte, a count, then each weapon's fields in slot order.
        /// </summary>
        public void WriteWeaponData(PacketWriter writer) {
            NetPacker.WriteByte(writer, (int)NetGame.DATA_WEAPONS);


            int count = 0;
            for (int i = 0; i < particle.Length; i++) {
                if (particle[i].exists && particle[i].type == ParticleCatalog.WEAPON) {
                    count++;
                }
            }

            // Capped at 250 so the count fits the byte it is written as; weapons past the first
            // 250 in slot order are not sent.
            if (count > 250) count = 250;


            int curr = 0;

            NetPacker.WriteByte(writer, count);

            for (int i = 0; i < particle.Length; i++) {
                if (particle[i].exists && particle[i].type == ParticleCatalog.WEAPON) {
                    NetPacker.WriteSmallInt(writer, particle[i].flags);
                    NetPacker.WriteVec3(writer, particle[i].loc);
                    NetPacker.WriteVec3(writer, particle[i].traj);
                    NetPacker.WriteSByte(writer, particle[i].owner);
                    NetPacker.WriteSmallFloat(writer, particle[i].size);
                    NetPacker.WriteBoolean(writer, particle[i].grounded);
                    NetPacker.WriteSByte(writer, particle[i].ammo);
                    NetPacker.WriteSByte(writer, particle[i].hp);
                    NetPacker.WriteSByte(writer, particle[i].blood);
                    curr++;
                    // Stops once count entries are written, so the entries always match the count
                    // byte.
                    if (curr >= count) return;
                }
            }

        }

        /// <summary>
        /// Sends every existing body part, each serialized by its own NetWrite, after a type byte
        /// and a count byte.
        /// </summary>
        public void WriteBodyPartData(PacketWriter writer) {
            NetPacker.WriteByte(writer, (int)NetGame.DATA_BODY_PARTS);
            int count = 0;
            for (int i = 0; i < bodyPartMgr.bodyPart.Length; i++) {
                if (bodyPartMgr.bodyPart[i].exists) count++;
            }

            NetPacker.WriteByte(writer, count);

            for (int i = 0; i < bodyPartMgr.bodyPart.Length; i++) {
                if (bodyPartMgr.bodyPart[i].exists) {
                    bodyPartMgr.bodyPart[i].NetWrite(writer);
                }
            }
        }

        /// <summary>
        /// Fills slots 0 to count-1 in order from the packet and clears the rest, so received parts
        /// are packed at the front whatever slots they held on the sender; e.g. sender parts in
        /// slots 2 and 5 land in slots 0 and 1. As with weapons, reading starts at the count byte.
        /// </summary>
        public void ReadBodyPartData(PacketReader reader) {
            int count = NetPacker.ReadByte(reader);

            for (int i = 0; i < bodyPartMgr.bodyPart.Length; i++) {
                if (i < count) {
                    bodyPartMgr.bodyPart[i].NetRead(reader);
                } else {
                    bodyPartMgr.bodyPart[i].exists = false;
                }
            }
        }


        /// <summary>
        /// Sends 32 heart-glow particles out from 40 units above the target toward random points
        /// over the visible area, widened by 200 on each side in X and 500 below in Y, at heights 0
        /// to 300. Velocity is three times the offset, so a point 100 units away gets speed 300.
        /// </summary>
        public void MakeHeartGlows(Character targ) {

            // Screen corners converted to world coordinates bound the random targets.
            Vector2 topLeft = MapEdit.ScrollManager.GetRealLoc(new Vector2(), 0);
            Vector2 botRight = MapEdit.ScrollManager.GetRealLoc(MapEdit.ScrollManager.screenSize,0);

            Vector3 origLoc = targ.loc + new Vector3(0,0,40);

            for (int i = 0; i < 32; i++) {
                
                Vector3 nLoc = Rand.GetRandomVec3(topLeft.X - 200,botRight.X+200, topLeft.Y, botRight.Y + 500, 0, 300);
                AddParticle(ParticleCatalog.HEART_GLOW, origLoc, (nLoc-origLoc)*3, Rand.GetRandomFloat(0.5f, 2), 0, 0, -1);
            }

        }

        public void MakeSmokeRing(Vector3 loc, float sWidth) {
            MakeSmokeRing(loc, sWidth,false);
        }

        /// <summary>
        /// Spawns a flat ring of 30 smoke puffs around loc, or a line of splashes in surf mode.
        /// </summary>
        public void MakeSmokeRing(Vector3 loc, float sWidth, bool noBack) {
            // On an incline the ring is shifted in Y to follow the slope at its X.
            if (Game1.map.specialModeMgr.IsIncline()) {
                loc.Y += Game1.map.specialModeMgr.InclineDifY(loc.X);
            }
            // In surf mode 30 splash particles go along the (2.41, 1) direction up to 80 units
            // behind loc with Z fixed at 100, and no smoke is made.
            if (Game1.map.specialModeMgr.IsSurf()) {
                loc.Z = 100;
                loc.Y += 100;
                for (int i = 0; i < 30; i++) {
                    AddParticle(ParticleCatalog.SPLASH, loc + new Vector3(2.41f, 1, 0) * Rand.GetRandomFloat(-80, 0), Rand.GetRandomVec3(-500, 0, -50, 100, 0, 800), Rand.GetRandomFloat(0.1f, 1), 0, 0, 0);
                }
                return;
            }

            // Skips the ring entirely when more than 100 particles were live at the last update.
            if (this.totalParticles > 100) return;
            for (int i = 0; i < 30; i++) {
                // Angles are evenly spaced over 6.28 radians with up to 0.2 jitter; Y is halved so
                // the ring is an ellipse twice as wide as deep.
                float angle = ((float)i / 30f) * 6.28f;
                angle += Rand.GetRandomFloat(-0.2f, 0.2f);
                Vector3 mult = new Vector3();
                mult.X = (float)Math.Cos(angle);
                mult.Y = (float)Math.Sin(angle)*0.5f;
                
                // With noBack, puffs whose Y is -0.1 or less are dropped; e.g. i = 22 gives an
                // angle near 4.6 and Y near -0.5, so it is skipped. Each puff starts sWidth out
                // along its direction and moves outward at 250 times it.
                if (mult.Y > -0.1f || !noBack) {
                    AddParticle(ParticleCatalog.SMOKE, loc + mult * sWidth, mult * 250, Rand.GetRandomFloat(0.5f, 1), 0, 0, 0);
                }
            }
        }


        /// <summary>
        /// Draws floor blood and translucent ground marks under weapons and loose body parts;
        /// nothing is drawn in surf mode.
        /// </summary>
        public void DrawFloorblood() {
            if (Game1.map.specialModeMgr.IsSurf()) {
                return;
            }

            /* normal sprite */
            for (int i = 0; i < floorBlood.Length; i++) {
                if (floorBlood[i].exists) floorBlood[i].Draw();
            }

            for (int i = 0; i < particle.Length; i++) {
                if (particle[i].exists) {
                    if (particle[i].type == ParticleCatalog.WEAPON) {
                        // Only weapons with non-negative flags get a mark, since flags indexes the
                        // weapon catalog in the draw call.
                        if (particle[i].flags > -1) {
                            int idx = 46;
                            SheetEdit.TextureSheet.XTexture texture = Game1.drawMgr.GetSpritesTexture();
                            Texture2D texture2d = texture.GetTexture();
                            Rectangle srcRect = texture.GetSpriteRect(idx);
                            Vector2 origin = texture.GetSpriteOrigin(idx);
                            // The sprite origin is made relative to the source rectangle, which is
                            // how the draw call expects it.
                            origin.X -= srcRect.X;
                            origin.Y -= srcRect.Y;
                            // Grounded weapons are marked at their own spot, airborne ones
                            // projected down to ground height; alpha is 0.15, width is the weapon
                            // sprite's width over 160 and height 0.5.
                            SpriteTools.sprite.Draw(texture2d, MapEdit.ScrollManager.GetScreenLoc(particle[i].grounded ? particle[i].loc : new Vector3(particle[i].loc.X, particle[i].loc.Y, Game1.Map().GetGround(particle[i].loc)), 0), srcRect, new Color(1, 1, 1, 0.15f), 0, origin, MapEdit.ScrollManager.cannedDepth[0] * new Vector2(Game1.drawMgr.GetWeaponsTexture().cell[Game1.weapons.catalog[particle[i].flags].idx].srcRect.Width / 160f, 0.5f), SpriteEffects.None, 1);
                        }
                    }
                }
            }

            for (int i = 0; i < bodyPartMgr.bodyPart.Length; i++) {
                if (bodyPartMgr.bodyPart[i].exists && !bodyPartMgr.bodyPart[i].carried) {

                    int idx = 46;
                    SheetEdit.TextureSheet.XTexture texture = Game1.drawMgr.GetSpritesTexture();
                    Texture2D texture2d = texture.GetTexture();
                    Rectangle srcRect = texture.GetSpriteRect(idx);
                    Vector2 origin = texture.GetSpriteOrigin(idx);
                    origin.X -= srcRect.X;
                    origin.Y -= srcRect.Y;
                    // Body-part marks always sit at ground height with scale (2, 0.8) times 0.6,
                    // that is (1.2, 0.48), before depth.
                    SpriteTools.sprite.Draw(texture2d, MapEdit.ScrollManager.GetScreenLoc(new Vector3(bodyPartMgr.bodyPart[i].loc.X, bodyPartMgr.bodyPart[i].loc.Y, Game1.Map().GetGround(bodyPartMgr.bodyPart[i].loc)), 0), srcRect, new Color(1, 1, 1, 0.15f), 0, origin, MapEdit.ScrollManager.cannedDepth[0] * new Vector2(2, 0.8f)*0.6f, SpriteEffects.None, 1);


                }
            }

           

        }

        /// <summary>
        /// Updates and counts every live particle and floor-blood decal, then cam splats and body
        /// parts. A particle that dies during its own Update is still counted this pass.
        /// </summary>
        public void UpdateParticles() {           
            int curr = 0;
            
            for (int i = 0; i < particle.Length; i++) {
                if (particle[i].exists) {

                    particle[i].Update();
                    curr++;
                }
            }

            totalParticles = curr;

            
            int curr3 = 0;
            for (int i = 0; i < floorBlood.Length; i++) {
                if (floorBlood[i].exists) {
                    floorBlood[i].Update();
                    curr3++;
                }
            }

            UpdateCamSplats();
            bodyPartMgr.Update();

            totalFloorBlood = curr3 ;
        }

        /// <summary>
        /// Returns a length-32 vector at the given angle, with face 0 flipping Y and any other face
        /// flipping X instead; e.g. rotation 0 gives (32, 0) for face 0 and (-32, 0) otherwise.
        /// </summary>
        public Vector2 GetTrajFromFaceRot(int face, float rotation) {
            if (face == 0) return new Vector2((float)Math.Cos(rotation) * 32, (float)Math.Sin(rotation) * -32);
            return new Vector2((float)Math.Cos(rotation) * -32, (float)Math.Sin(rotation) * 32);
        }

        /// <summary>
        /// Splash size follows power: mist is power/5 and spray is mist/5 in integer steps, and
        /// mult is 0.5 + power/200. Power 100 gives 20 particles per mist pass, 4 spray and mult 1;
        /// power 50 gives 10, 2 and 0.75; power below 5 plays a sound only.
        /// </summary>
        internal void MakeSplash(Vector3 loc, float power) {
            
            int mist = (int)(power / 5);
            int spray = mist / 5;

            // Z is fixed at 10 for the mist; the spray uses Z 0 below.
            loc.Z = 10;
            if (power > 75) {
                Sound.PlaySnd(Sound.Category.FX, "splash");
            }
            else {
                Sound.PlaySnd(Sound.Category.FX, "splish");
            }

            float mult = (power / 100) * 0.5f + 0.5f;
            for (int i = 0; i < spray; i++) {
                Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, new Vector3(loc.X, loc.Y, 0), Rand.GetRandomVec3(-50, 50, -20, 20, 50, 150) * mult, Rand.GetRandomFloat(3.8f, 4.2f)*mult, 0, 0, -1);
            }
            // Two mist passes; the second is narrower in X and can rise faster, up to 1100 against
            // 700, before mult.
            for (int i = 0; i < mist; i++) {
                Game1.pMan.AddParticle(ParticleCatalog.SPLASH, loc + Rand.GetRandomVec3(-100, 100, -50, 50, 5, 5) * mult, Rand.GetRandomVec3(-20, 20, -20, 20, 400, 700) * mult, Rand.GetRandomFloat(0.8f, 1.2f) * mult, 0, 0, -1);
            }
            for (int i = 0; i < mist; i++) {
                Game1.pMan.AddParticle(ParticleCatalog.SPLASH, loc + Rand.GetRandomVec3(-50, 50, -50, 50, 5, 5) * mult, Rand.GetRandomVec3(-20, 20, -20, 20, 400, 1100) * mult, Rand.GetRandomFloat(0.8f, 1.2f) * mult, 0, 0, -1);
            }
        }

        /// <summary>
        /// Plays a sound, shakes the camera and starts a screen burst at the blast's position as a
        /// fraction of screen size, then throws 10 acid clouds and 4 fireballs.
        /// </summary>
        internal void MakeAcidBomb(Vector3 v) {
            Sound.PlaySnd(Sound.Category.FX, "explode");
            QuakeManager.SetQuake(0.2f);
            CharlieWin.draw.FXDraw.SetBurst(MapEdit.ScrollManager.GetScreenLoc(v, 0) / MapEdit.ScrollManager.screenSize, 0.25f);
            for (int i = 0; i < 10; i++) {
                // Cloud offsets are multiplied by 10, spreading them up to 1800 either way in X;
                // each velocity subtracts the highway speed in X.
                Game1.pMan.AddParticle(ParticleCatalog.ACID_CLOUD, v + Rand.GetRandomVec3(-180, 180, -10, 10, 10f, 150) * 10, Rand.GetRandomVec3(1500) - new Vector3(Game1.map.specialModeMgr.HighwaySpeed(), 0, 0), Rand.GetRandomFloat(0.3f, 2), 0, Rand.GetRandomInt(5, 10), -1);
            }
            for (int i = 0; i < 4; i++) {
                Game1.pMan.AddParticle(ParticleCatalog.FIREBALL, v + Rand.GetRandomVec3(-180, 180, -10, 10, 10f, 150), Rand.GetRandomVec3(-500, 500, -500, 500, 500, 1500) - new Vector3(Game1.map.specialModeMgr.HighwaySpeed(), 0, 0), Rand.GetRandomFloat(4, 6), 0, Rand.GetRandomInt(3, 5), -1);
            }
        }

        /// <summary>
        /// Same sequence as MakeAcidBomb with fire, smoke and fireballs, and the burst given an
        /// extra true argument.
        /// </summary>
        internal void MakeExplode(Vector3 v) {
            Sound.PlaySnd(Sound.Category.FX, "explode");
            QuakeManager.SetQuake(0.2f);
            CharlieWin.draw.FXDraw.SetBurst(MapEdit.ScrollManager.GetScreenLoc(v, 0) / MapEdit.ScrollManager.screenSize, 0.25f,true);
            for (int i = 0; i < 10; i++) {
                Game1.pMan.AddParticle(ParticleCatalog.FIRE, v + Rand.GetRandomVec3(-180, 180, -10, 10, 10f, 150), Rand.GetRandomVec3(1500) - new Vector3(Game1.map.specialModeMgr.HighwaySpeed(), 0, 0), Rand.GetRandomFloat(0.3f, 2), 0, Rand.GetRandomInt(3, 5), -1);
            }
            for (int i = 0; i < 5; i++) {
                Game1.pMan.AddParticle(ParticleCatalog.SMOKE_SMASH, v + Rand.GetRandomVec3(-180, 180, -10, 10, 10f, 150), Rand.GetRandomVec3(300)-new Vector3(Game1.map.specialModeMgr.HighwaySpeed(),0,0), Rand.GetRandomFloat(4, 6), 0, Rand.GetRandomInt(3, 5), -1);
            }
            for (int i = 0; i < 4; i++) {
                Game1.pMan.AddParticle(ParticleCatalog.FIREBALL, v + Rand.GetRandomVec3(-180, 180, -10, 10, 10f, 150), Rand.GetRandomVec3(-500, 500, -500, 500, 500, 1500) - new Vector3(Game1.map.specialModeMgr.HighwaySpeed(), 0, 0), Rand.GetRandomFloat(4, 6), 0, Rand.GetRandomInt(3, 5), -1);
            }

        }
    }
}
