/*
 * Acid-themed particle behaviours, each filling in Init, Update and Draw for the particle manager.
 * The two farm types are long-lived emitters: they spawn clouds, falling acid and (for the storm)
 * ACID_RAIN_ZAP bolts, and debuff characters inside a box. AcidRainZap moves in five substeps,
 * trails ACID_ZAP or ANGLE_ACID_ZAP, and bursts into ACID on a hit. The swing and zap types use
 * frame as a countdown of remaining life and remove themselves at zero. A repeated idiom compares
 * (int)(old*N) with (int)(new*N), so an action fires each time frame crosses a multiple of 1/N.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CharlieWin.sfx;

namespace CharlieWin.particles.particles
{
	/// <summary>
	/// Rain emitter whose debuff rules depend on whether an owner index is set.
	/// </summary>
	public class AcidRainFarm : BaseParticle
	{
        override public void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
			// p.loc is kept 800 below the given point on Y; Update and Draw add the 800 back, so
			// thisLoc and the drawn sprite sit at the original location.
			p.loc = loc;
			p.loc.Y -= 800;
			p.traj = traj;
			p.size = size;
			p.owner = owner;
			// Frame starts at 5, and the thresholds below read it as counting down toward 0.
			p.frame = 5;
			p.draw = (int)Particle.DRAW.SPRITE;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        override public void Update(Particle p)
        {
			// Kept so the tick checks below can see whether frame crossed a boundary during
			// base.Update.
			float frameOld = p.frame;
            
			base.Update(p);
			
			Vector3 thisLoc = p.loc + new Vector3(0, 800, 0);

			// Sound plays on every update while frame is between 1 and 4.5.
			if (p.frame < 4.5f && p.frame > 1)
				Sound.PlaySpre(3);

			// A cloud spawns on each 0.1 crossing while frame is above 1, e.g. 3.46 to 3.38 gives
			// 34 vs 33.
			if (p.frame > 1 && (int)(frameOld * 10) != (int)(p.frame * 10))
				Game1.pMan.AddParticle(ParticleCatalog.ACID_CLOUD,
					thisLoc + Rand.GetRandomVec3(-300, 300, -200, 200, 600, 600), 
					Rand.GetRandomVec3(-50, 50, -20, 20, -100, 0), 
					Rand.GetRandomFloat(2, 3), 0, 0, 0);

			// Acid drops and debuffs only start once frame has fallen below 4.
			if (p.frame >= 4)
				return;

			
			// Four drops per 1/60 crossing, falling fast downward in Z.
			if ((int)(frameOld * 60) != (int)(p.frame * 60))
				for (int i = 0; i < 4; i++)
					Game1.pMan.AddParticle(ParticleCatalog.ACID,
						thisLoc + Rand.GetRandomVec3(-350, 350, -250, 250, 500, 600),
						Rand.GetRandomVec3(-20, 80, -20, 20, -2000, -900), 1, 0, 0, 0);


			// Debuffs are applied only on 0.1 crossings, not every update.
			if ((int)(frameOld * 10) == (int)(p.frame * 10))
				return;

			// With an owner, only characters on another team are hit, or in ring mode anyone but
			// the owner; without one, every character is hit.
			if (p.owner > -1)
			{
				for(int i = 0; i < Game1.character.Length; i++)
					if (Game1.character[i].team != Game1.character[p.owner].team ||
						(Game1.map.specialModeMgr.IsRingMode() && i != p.owner))
					{
						Vector3 tempLoc = Game1.character[i].loc - thisLoc;

						// The area is a box around thisLoc: strictly within 400 on X and 300 on Y;
						// Z is ignored.
						if (tempLoc.X > -400 && tempLoc.X < 400 && tempLoc.Y > -300 && tempLoc.Y < 300)
						{
							Game1.character[i].Debuff(4, 5, p.owner, 1.0f);
						}
					}
			}
			else
			{
				for (int i = 0; i < Game1.character.Length; i++)
				{
					Vector3 tempLoc = Game1.character[i].loc - thisLoc;

					if (tempLoc.X > -400 && tempLoc.X < 400 && tempLoc.Y > -300 && tempLoc.Y < 300)
					{
						Game1.character[i].Debuff(4, 5, p.owner, 1.0f);
					}
				}
				
			}
        }

        /// <summary>
        /// Draws two overlapping pulses half a cycle apart, faded in over the first 0.5 of life and
        /// out over the last 0.5.
        /// </summary>
        override public void Draw(Particle p, float brite)
        {
			float brite2 = 1;

			// Fade-in from frame 5: at 4.8, brite2 = (5-4.8)*2 = 0.4.
			if (p.frame > 4.5f)
				brite2 = (5 - p.frame) * 2;
			if (p.frame < 0.5f)
				brite2 = p.frame * 2;

			for (int i = 0; i < 2; i++)
			{ 
				float frame = p.frame;
				frame += i * 0.5f;
	
				// Wraps the layer phase into (0,1]; a phase of exactly 1 stays 1 and gives bri 0.
				while(frame > 1)
					frame--;

				float bri = 1;

				// Each pulse ramps up over its first quarter and down over its last, e.g. phase
				// 0.9 gives (1-0.9)*4 = 0.4.
				if (frame < 0.25f)
					bri = frame * 4;
				if (frame > 0.75f)
					bri = (1 - frame) * 4;
				
				bri *= brite2;

				// The sprite grows from 2x to 4x the depth scale across each pulse cycle.
				Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector3(0, 800, 0), 0), 145,
					new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * (1 + frame) * 2, 0, bri * 0.4f, bri, bri * 0.1f, 1);
			}
        }
	}
	
	/// <summary>
	/// Bolt that travels, trails sparks and bursts on impact.
	/// </summary>
	public class AcidRainZap : BaseParticle
	{
        override public void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			// Random starting rotation and sprite index; owner is carried to the trail and burst
			// particles.
			p.rotation = Rand.GetRandomFloat(0, 6.28f);
			p.flags = Rand.GetRandomInt(52, 56);
			p.owner = owner;
			p.frame = 0.8f;
			p.draw = (int)Particle.DRAW.SPRITE;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        override public void Update(Particle p)
        {
			// Five substeps per update, each using the adjusted frame time, so the movement, life
			// and hit checks run five times per call.
			for (int j = 0; j < 5; j++)
			{
				float aniFrame = p.frame;
				float timeScale = Game1.frameTime;
				timeScale = Particle.AdjustFrameTime(timeScale, p);

				p.rotation += timeScale;
				p.loc += p.traj * timeScale;
				p.frame -= timeScale;

				// Life starts at 0.8 and falls by timeScale per substep.
				if (p.frame < 0)
					p.exists = false;

				if (!p.exists)
					return;

				// Going below Z 0 marks it dead, but the rest of this substep still runs; the next
				// substep returns.
				if (p.loc.Z < 0)
					p.exists = false;

				// On crossing 0.2, the bolt drops to a tenth of its speed for its last moments.
				if (p.frame < 0.2f && aniFrame >= 0.2f)
					p.traj *= 0.1f;

				if (HitManager.CheckHit(p))
				{
					// Owners 0 to 3 get slow reset to 0 when the bolt hits.
					if (p.owner > -1 && p.owner < 4)
						Game1.character[p.owner].slow = 0;
					
					for (int i = 0; i < 12; i++)
						Game1.pMan.AddParticle(ParticleCatalog.ACID, p.loc, 
							Rand.GetRandomVec3(-800, 800, -800, 800, -800, 800), Rand.GetRandomFloat(0.25f, 0.5f), 0, 0, p.owner);

					p.exists = false;
					return;
				}

				// Trail sparks only on 1/50 crossings that also pass CoinToss(0.2f); then a
				// further coin chooses angled or plain sparks.
				if ((int)(aniFrame * 50) == (int)(p.frame * 50) || !Rand.CoinToss(0.2f))
				{
				}
				else if (Rand.CoinToss(0.5f))
				{
					// Angled sparks shrink near the end: frame 0.1 gives scales 0.5, and above 0.2
					// it is capped at 1.
					float scales = p.frame * 5;
					if (scales > 1)
						scales = 1;

					// The spark angle comes from the trajectory with Z folded into screen Y.
					Game1.pMan.AddParticle(ParticleCatalog.ANGLE_ACID_ZAP,
						p.loc + Rand.GetRandomVec3(100, 50, 50), Rand.GetRandomVec3(-50, 50, -50, 50, 0, 100) + p.traj * 0.2f,
						Rand.GetRandomFloat(0.25f, 1) * scales * 0.5f,
						Trig.GetAngle(new Vector2(p.traj.X, p.traj.Y - p.traj.Z), new Vector2()), 0, p.owner);
				}
				else
					Game1.pMan.AddParticle(ParticleCatalog.ACID_ZAP,
						p.loc - p.traj * 0.1f + Rand.GetRandomVec3(-10, 10, -10, 10, 10, 30), Rand.GetRandomVec3(-150, 150, -50, 50, 0, 300),
						Rand.GetRandomFloat(0.5f, 1), 0, 0, p.owner);
			}
        }

        override public void Draw(Particle p, float brite)
        {
			// A small random brightness, between 0.025 and 0.05, makes the glow flicker each draw.
			float bri = Rand.GetRandomFloat(0.25f, 0.5f) * 0.1f;

			// One glow is cast on the ground below the bolt and one at its own position.
			Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1f), 
					0.3f * bri, 0.5f * bri, 1.0f * bri, 0.6f, -1);
			Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1f), 0.3f * bri, 0.5f * bri, 1.0f * bri, 0.4f, -1);
        }
	}

	/// <summary>
	/// Ground-hugging saw that only moves across flat ground.
	/// </summary>
	public class AcidSaw : BaseParticle
	{
        override public void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0, 6.28f);
			p.owner = owner;
			p.frame = 2;
			// Z is snapped to ground height under the start point.
			p.loc.Z = Game1.map.Map().GetGround(loc);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        override public void Update(Particle p)
        {
			Vector3 lastLoc = p.loc;
			float frameOld = p.frame;

			base.Update(p);

			// If the ground 100 units to either side differs from the current Z, the move is
			// undone, so the saw stays put at steps or edges.
			if (Game1.Map().GetGround(p.loc + new Vector3(-100, 0, 0)) != p.loc.Z ||
				Game1.Map().GetGround(p.loc + new Vector3(100, 0, 0)) != p.loc.Z)
			{
				p.loc = lastLoc;
			}

			// On each 1/60 crossing: a mini cloud plus one swing spark thrown from an arc around
			// the saw.
			if ((int)(frameOld * 60) != (int)(p.frame * 60))
			{
				Game1.pMan.AddParticle(ParticleCatalog.ACID_MINI_CLOUD, p.loc + Rand.GetRandomVec3(-100, 100, 0, 10, 0, 0),
					new Vector3(), 1, 0, 0, p.owner);

				// Random angle over a half circle; angle2 is a quarter turn whose sign follows the
				// travel direction, so sparks fly tangent to the arc.
				float angle = Rand.GetRandomFloat(0, 3.1415926535f);
				float angle2 = 3.1415926535f / 2;

				if (p.traj.X > 0)
					angle2 = -angle2;

				float sizeFix = 1;

				// Arc radius ramps over the first and last 0.25 of the 2-unit life, e.g. frame 1.9
				// gives (2-1.9)*4*150 = 60.
				if (p.frame < 0.25f)
					sizeFix = p.frame * 4;
				if (p.frame > 1.75f)
					sizeFix = (2 - p.frame) * 4;

				sizeFix *= 150;
				
				Game1.pMan.AddParticle(ParticleCatalog.ACID_SWING, p.loc +
					new Vector3((float)Math.Cos(angle), 0.05f, (float)Math.Sin(angle)) * sizeFix,
					new Vector3((float)Math.Cos(angle + angle2), 0, (float)Math.Sin(angle + angle2)) * 300 + new Vector3(p.traj.X, 0, 0),
					1, 3.1415926535f / 2 - angle, 0, p.owner);

			}

			// On each 0.1 crossing, the hit check runs from a point 100 higher and a tenth of a
			// second ahead on X; loc is restored afterward.
			if ((int)(frameOld * 10) != (int)(p.frame * 10))
			{
				Vector3 oldLoc = p.loc;

				p.loc.Z += 100;
				p.loc.X += p.traj.X * 0.1f;
				
				HitManager.CheckHit(p);

				p.loc = oldLoc;
			}
        }

        override public void Draw(Particle p, float brite)
        {
			// Cycles through eight sprite indices starting at 61, advancing each 1/50 of frame.
			int frame = ((int)(p.frame * 50) % 8) + 61;

			float brite2 = 1;

			if (p.frame < 0.25f)
				brite2 = p.frame * 4;
			if (p.frame > 1.75f)
				brite2 = (2 - p.frame) * 4;

			  // The sprite is flipped horizontally unless moving toward negative X.
			  DrawFromTexture(p.loc, frame, new Vector2(1, 1) * brite2 * 1.25f, 0, brite * 0.6f, brite, brite * 0.5f, 1, 
				  (p.traj.X < 0) ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
			
        }
	}

	/// <summary>
	/// Invisible lobbed glob that is seen only through its trail.
	/// </summary>
	public class AcidSpit : BaseParticle
	{
        override public void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = Rand.GetRandomFloat(0, 6.28f);
			p.owner = owner;
			// Random life from 2 to 5.
			p.frame = Rand.GetRandomFloat(2, 5);
			p.draw = (int)Particle.DRAW.NONE;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        override public void Update(Particle p)
        {
			float aniFrame = p.frame;
			// Gravity of 3000 units per second pulls traj.Z down before the move.
			p.traj.Z -= 3000 * Game1.frameTime;
			p.rotation += Game1.frameTime;

			base.Update(p);

			if (p.loc.Z < 0)
			{
				p.exists = false;
				return;
			}

			// On a hit it splashes ten unowned swing sparks; the trail step below still runs in
			// this update.
			if (HitManager.CheckHit(p))
			{
				p.exists = false;

				for (int i = 0; i < 10; i++)
					Game1.pMan.AddParticle(ParticleCatalog.ACID_SWING, p.loc, Rand.GetRandomVec3(50), 1, 0, 0, -1);
			}

			// Trail spawns only on 1/50 crossings, split by a coin between falling acid and a
			// swing spark along the path.
			if ((int)(aniFrame * 50) == (int)(p.frame * 50))
				return;

			if (Rand.CoinToss(0.5f))
				Game1.pMan.AddParticle(ParticleCatalog.ACID, p.loc, Rand.GetRandomVec3(-50, 50, -50, 50, -1000, -500), 
					Rand.GetRandomFloat(1, 2), 0, 0, -1);
			else
				Game1.pMan.AddParticle(ParticleCatalog.ACID_SWING, p.loc + Rand.GetRandomVec3(-10, 10, -10, 10, 10, 30), p.traj * 0.5f,
					Rand.GetRandomFloat(0.5f, 1), Trig.GetAngle(new Vector2(p.traj.X, p.traj.Y - p.traj.Z), new Vector2()), 0, -1);
        }

        /// <summary>
        /// Empty because draw mode is NONE; all visuals come from the spawned particles.
        /// </summary>
        override public void Draw(Particle p, float brite)
        {
        }
	}

	/// <summary>
	/// Like AcidRainFarm, but it also calls down ACID_RAIN_ZAP bolts.
	/// </summary>
	public class AcidStormFarm : BaseParticle
	{
        override public void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
			p.loc = loc;
			// Same 800 offset on Y as AcidRainFarm, undone when thisLoc is built.
			p.loc.Y -= 800;
			p.traj = traj;
			p.size = size;
			p.owner = owner;
			p.frame = 5;
			p.draw = (int)Particle.DRAW.SPRITE;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        override public void Update(Particle p)
        {
			float frameOld = p.frame;
            
			base.Update(p);
			
			Vector3 thisLoc = p.loc + new Vector3(0, 800, 0);

			if (p.frame < 4.5f && p.frame > 1)
				Sound.PlaySpre(3);

			if (p.frame > 1 && (int)(frameOld * 10) != (int)(p.frame * 10))
				Game1.pMan.AddParticle(ParticleCatalog.ACID_CLOUD,
					thisLoc + Rand.GetRandomVec3(-300, 300, -200, 200, 600, 600), 
					Rand.GetRandomVec3(-50, 50, -20, 20, -100, 0), 
					Rand.GetRandomFloat(2, 3), 0, 0, 0);

			if (p.frame >= 4)
				return;

			
			if ((int)(frameOld * 60) != (int)(p.frame * 60))
				for (int i = 0; i < 4; i++)
					Game1.pMan.AddParticle(ParticleCatalog.ACID,
						thisLoc + Rand.GetRandomVec3(-350, 350, -250, 250, 500, 600),
						Rand.GetRandomVec3(-20, 80, -20, 20, -2000, -900), 1, 0, 0, 0);
			
			// Set when any bolt spawns, so the two bolt sounds play at most once per update.
			bool bolted = false;

			// On each 1/3 crossing, a coin may drop a bolt from 700 to 800 above a random spot in
			// the area.
			if ((int)(frameOld * 3) != (int)(p.frame * 3))
				if (Rand.CoinToss(0.5f))
				{
					bolted = true;
					Game1.pMan.AddParticle(ParticleCatalog.ACID_RAIN_ZAP,
						thisLoc + Rand.GetRandomVec3(-400, 400, -300, 300, 700, 800),
						Rand.GetRandomVec3(-10, 10, 0, 0, -1000, -1000), 1, 0, 0, p.owner);
				}


			if ((int)(frameOld * 10) != (int)(p.frame * 10))
			{
				// Debuff targets follow the same team and ring-mode rule as the owned branch of
				// AcidRainFarm, with the same box around thisLoc.
				for (int i = 0; i < Game1.character.Length; i++)
				{
					if (Game1.character[i].team != Game1.character[p.owner].team ||
						(Game1.map.specialModeMgr.IsRingMode() && i != p.owner))
					{
						Vector3 tempLoc = Game1.character[i].loc - thisLoc;

						if (tempLoc.X > -400 && tempLoc.X < 400 && tempLoc.Y > -300 && tempLoc.Y < 300)
						{
							Game1.character[i].Debuff(4, 5, p.owner, 1.0f);
							
							// On 0.5 crossings, each character caught in the box also gets a bolt
							// dropped from 800 above it.
							if ((int)(frameOld * 2) != (int)(p.frame * 2))
							{
								bolted = true;
								Game1.pMan.AddParticle(ParticleCatalog.ACID_RAIN_ZAP,
									Game1.character[i].loc + new Vector3(0, 0, 800),
									Rand.GetRandomVec3(-10, 10, 0, 0, -1000, -1000), 1, 0, 0, p.owner);
							}
						}
					}
				}
			}

			if (bolted)
			{
				Sound.PlaySnd(Sound.Category.FX, "zelem");
				Sound.PlaySnd(Sound.Category.FX, "thunder");
			}
        }

        /// <summary>
        /// Same two-layer pulsing sprite as AcidRainFarm.Draw.
        /// </summary>
        override public void Draw(Particle p, float brite)
        {
			float brite2 = 1;

			if (p.frame > 4.5f)
				brite2 = (5 - p.frame) * 2;
			if (p.frame < 0.5f)
				brite2 = p.frame * 2;

			for (int i = 0; i < 2; i++)
			{ 
				float frame = p.frame;
				frame += i * 0.5f;
	
				while(frame > 1)
					frame--;

				float bri = 1;

				if (frame < 0.25f)
					bri = frame * 4;
				if (frame > 0.75f)
					bri = (1 - frame) * 4;
				
				bri *= brite2;

				Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc + new Vector3(0, 800, 0), 0), 145,
					new Vector2(1, 1) * MapEdit.ScrollManager.cannedDepth[0] * (1 + frame) * 2, 0, bri * 0.4f, bri, bri * 0.1f, 1);
			}
        }
	}
	
	/// <summary>
	/// Short spark moving in a straight line, drawn only above a height of 30.
	/// </summary>
	public class AcidSwing : BaseParticle
	{
        override public void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.flags = Rand.GetRandomInt(121, 124);
			p.owner = owner;
			p.frame = 0.3f;
			p.draw = (int)Particle.DRAW.NONE;
			p.rotation = rotation;
			// rDir here is a random 0 to 1 value passed as the first tint argument in Draw, not a
			// spin rate.
			p.rDir = Rand.GetRandomFloat(0, 1);

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        override public void Update(Particle p)
        {
			float timeScale = Game1.frameTime;
			timeScale = Particle.AdjustFrameTime(timeScale, p);

			// With over 100 particles live, life drains faster by an extra unadjusted frame time.
			if (Game1.pMan.totalParticles > 100)
				p.frame -= Game1.frameTime;

			p.loc += p.traj * timeScale;
			p.frame -= timeScale;

			if (p.frame <= 0)
				p.exists = false;
        }

        override public void Draw(Particle p, float brite)
        {
			float brite2 = 1 - p.frame;
            
			if (brite2 > 0.5f)
				brite2 = 0.5f;

			float brite3 = 1;

			// Fades out between Z 50 and 30: at Z 40, brite3 = (40-30)/20 = 0.5.
			if (p.loc.Z < 50)
				brite3 *= (p.loc.Z - 30) / 20;

			if (p.loc.Z >= 30)
				Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
					new Vector2(1, 1) * p.size * brite2 * MapEdit.ScrollManager.cannedDepth[0], p.rotation + 1.5708f, 
					p.rDir, 1.0f, 0.0f, p.frame * 2 * brite3);
        }
	}

	/// <summary>
	/// Flickering spark that keeps re-rolling its sprite and spin.
	/// </summary>
	public class AcidZap : BaseParticle
	{
        override public void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rDir = Rand.GetRandomFloat(-1, 1);
			p.flags = Rand.GetRandomInt(78, 82);
			p.owner = owner;
			p.frame = 0.5f;
			p.draw = (int)Particle.DRAW.SMALLSPRITE;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        override public void Update(Particle p)
        {
			float timeScale = Game1.frameTime;
			timeScale = Particle.AdjustFrameTime(timeScale, p);

			float aniFrame = p.frame;

			// Both load checks stack: above 100 particles, life drops by two extra frame times per
			// update, and above 50 by one.
			if (Game1.pMan.totalParticles > 100)
				p.frame -= Game1.frameTime;

			if (Game1.pMan.totalParticles > 50)
				p.frame -= Game1.frameTime;

			p.rotation += Game1.frameTime * p.rDir * 10;
			p.loc += p.traj * timeScale;
			p.frame -= timeScale;

			// On each 1/60 crossing, a coin may reset rotation, spin and sprite for a flicker.
			if ((int)(p.frame * 60) != (int)(aniFrame * 60) && Rand.CoinToss(0.5f))
			{
				p.rotation = Rand.GetRandomFloat(0, 6.28f);
				p.rDir = Rand.GetRandomFloat(-1, 1);
				p.flags = Rand.GetRandomInt(78, 82);
			}

			if (p.frame <= 0)
				p.exists = false;
        }

        override public void Draw(Particle p, float brite)
        {
			float brite2 = 1;

			// Fades over the last 0.1 of life.
			if (p.frame < 0.1f)
				brite2 = p.frame * 10;

			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1, 1) * p.size * MapEdit.ScrollManager.cannedDepth[0] * brite2, 
				p.rotation, 1, p.rotation * 0.1f, 1, p.frame * 10);

			// The glow appears only while rotation is in (0,0.5), peaking at 0.25: rotation 0.4
			// gives bit (0.5-0.4)*5 = 0.5.
			if (p.rotation > 0 && p.rotation < 0.5f)
			{
				float bit = p.rotation;
				
				if (p.rotation > 0.25f)
					bit = 0.5f - bit;

				bit *= 5;

				Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1f),
					0.1f * bit, 0.2f * bit, 0.1f * bit, 0.2f * brite2, -1);
				Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1f), 0.1f * bit, 0.2f * bit, 0.1f * bit, 0.2f * brite2, -1);
			}
        }
	}

	/// <summary>
	/// Stretched spark that spins and flickers until frame 0.3, then freezes and swells.
	/// </summary>
	public class AngleAcidZap : BaseParticle
	{
        override public void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rDir = Rand.GetRandomFloat(-1, 1);
			p.flags = Rand.GetRandomInt(78, 82);
			p.owner = owner;
			p.frame = 0.5f;
			p.rotation = rotation;
			p.draw = (int)Particle.DRAW.SMALLSPRITE;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        override public void Update(Particle p)
        {
			float timeScale = Game1.frameTime;
			timeScale = Particle.AdjustFrameTime(timeScale, p);

			float aniF = p.frame;

			if (Game1.pMan.totalParticles > 100)
				p.frame -= Game1.frameTime;

			p.loc += p.traj * timeScale;
			p.frame -= timeScale;

			// Spin and re-rolling stop below 0.3, so rDir and flags are fixed for the rest of its
			// life.
			if (p.frame > 0.3f)
			{
				p.rotation += Game1.frameTime * p.rDir;


				if ((int)(p.frame * 60) != (int)(aniF * 60) && Rand.CoinToss(0.5f))
				{
					p.rDir = Rand.GetRandomFloat(-1, 1);
					p.flags = Rand.GetRandomInt(78, 82);
				}
			}

			if (p.frame <= 0)
				p.exists = false;
        }

        override public void Draw(Particle p, float brite)
        {
			float brite2 = 1;
			if (p.frame < 0.1f)
				brite2 = p.frame * 10;

			float sizey = 1, brite3 = 1;

			// Below 0.3 the tint term brite3 is 0 and height grows, e.g. frame 0.1 gives sizey
			// 1+0.2*5 = 2; between 0.3 and 0.35 brite3 ramps, e.g. 0.32 gives 0.4.
			if (p.frame < 0.3f)
			{
				brite3 = 0;
				sizey = sizey + (0.3f - p.frame) * 5;
			}
			else if (p.frame < 0.35f)
				brite3 = (p.frame - 0.3f) * 20;

			// Width is six times the height.
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1 * 6, sizey) * p.size * brite2 *
				MapEdit.ScrollManager.cannedDepth[0], p.rotation, 0.25f + brite3 * 0.75f, brite3 * 0.1f, 
				0.25f + brite3 * 0.75f, p.frame * 10);


			// Adding 10 keeps the value positive for rDir in -1 to 1, so roughly one rDir value in
			// eight gets a glow.
			if ((int)((p.rDir + 10) * 100) % 8 == 0)
			{
				float bit = 0.5f;
				Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1f),
					0.1f * bit, 0.2f * bit, 0.1f * bit, 0.2f * brite2, -1);
				Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1f), 0.1f * bit, 0.2f * bit, 0.1f * bit, 0.2f * brite2, -1);
			}
        }
	}

	/// <summary>
	/// Same motion and shape rules as AngleAcidZap; it differs in draw mode, tint arguments and
	/// glow colour.
	/// </summary>
	public class AngleZap : BaseParticle
	{
        override public void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner)
        {
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rDir = Rand.GetRandomFloat(-1, 1);
			p.flags = Rand.GetRandomInt(78, 82);
			p.owner = owner;
			p.frame = 0.5f;
			p.rotation = rotation;
			p.draw = (int)Particle.DRAW.SPRITE;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        override public void Update(Particle p)
        {
			float timeScale = Game1.frameTime;
			timeScale = Particle.AdjustFrameTime(timeScale, p);

			float aniF = p.frame;

			if (Game1.pMan.totalParticles > 100)
				p.frame -= Game1.frameTime;

			p.loc += p.traj * timeScale;
			p.frame -= timeScale;

			if (p.frame > 0.3f)
			{
				p.rotation += Game1.frameTime * p.rDir;


				if ((int)(p.frame * 60) != (int)(aniF * 60) && Rand.CoinToss(0.5f))
				{
					p.rDir = Rand.GetRandomFloat(-1, 1);
					p.flags = Rand.GetRandomInt(78, 82);
				}
			}

			if (p.frame <= 0)
				p.exists = false;
        }

        override public void Draw(Particle p, float brite)
        {
			float brite2 = 1;
			if (p.frame < 0.1f)
				brite2 = p.frame * 10;

			float sizey = 1, brite3 = 1;

			if (p.frame < 0.3f)
			{
				brite3 = 0;
				sizey = sizey + (0.3f - p.frame) * 5;
			}
			else if (p.frame < 0.35f)
				brite3 = (p.frame - 0.3f) * 20;

			// Here brite3 drives the first two tint arguments directly, so both drop to 0 once
			// frame falls below 0.3.
			Game1.drawMgr.GetSpritesTexture().Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(1 * 6, sizey) * p.size * MapEdit.ScrollManager.cannedDepth[0] * brite2, p.rotation, brite3, brite3,
				0.25f + brite3 * 0.75f, p.frame * 10);


			// Same one-in-eight glow selection by rDir as AngleAcidZap.
			if ((int)((p.rDir + 10) * 100) % 8 == 0)
			{
				float bit = 0.5f;
				Game1.map.glowMgr.Add(0, MapEdit.ScrollManager.GetScreenLoc(new Vector3(p.loc.X, p.loc.Y, Game1.Map().GetGround(p.loc)), 1f),
					0.1f * bit, 0.15f * bit, 0.2f * bit, 0.2f * brite2, -1);
				Game1.map.glowMgr.Add(1, MapEdit.ScrollManager.GetScreenLoc(p.loc, 1f), 0.1f * bit, 0.15f * bit, 0.2f * bit, 0.2f * brite2, -1);
			}
        }
	}
}
