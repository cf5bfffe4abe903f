/*
 * Decides whether a particle's position counts as touching a smashable object or a character. Both
 * overloads test an axis-aligned box around the target. For owned particles, some kinds are also
 * tested at X positions sampled about every 40 units between the owner's X and the particle's X,
 * so a strike that passes through a target still registers. The character overload lets special
 * map modes answer first. It then widens the box by particle type and flags, rejects hits on
 * targets in certain animations, and ends with the sweep and a plain point test. The pod branch
 * also changes the target's pod state.
 */
using Microsoft.Xna.Framework;
using CharlieWin.character;
using CharlieWin.netplay;
using CharlieWin.sfx;
using CharlieWin.smashable;
using SmashEdit.smashables;

namespace CharlieWin.particles.particles.hit;

public class HitPoint
{
	/// <summary>
	/// The box is centered on the smashable in X and Y with 5 units of slack on each side. In Z it
	/// runs from the base (inclusive) up to size.Z plus reachZ; for example, size.X 100 centered at
	/// X 0 accepts -55 &lt; X &lt; 55.
	/// </summary>
	public static bool CheckHitPoint(Particle p, Character owner, Smashable smash)
	{
		Vector3 loc = smash.loc;
		SmashDef smashDef = Game1.sMan.catalog.smash[smash.def];
		float reachZ = 150f;
		// These liftable values lower the test center by 80% of the definition's Y offset and cut
		// the vertical reach from 150 to 40.
		if (smashDef.liftable == 4 || smashDef.liftable == 5 || smashDef.liftable == 6)
		{
			loc.Y -= smashDef.offset.Y * 0.8f;
			reachZ = 40f;
		}
		if (owner == null)
		{
			if (p.loc.X > loc.X - smash.size.X / 2f - 5f && p.loc.X < loc.X + smash.size.X / 2f + 5f && p.loc.Y > loc.Y - smash.size.Y / 2f - 5f && p.loc.Y < loc.Y + smash.size.Y / 2f + 5f && p.loc.Z < loc.Z + smash.size.Z + reachZ && p.loc.Z >= loc.Z)
			{
				return true;
			}
			return false;
		}
		float dx = p.loc.X - owner.loc.X;
		float dist = ((dx < 0f) ? (0f - dx) : dx);
		// Sample count for the sweep. With under 40 units of separation, steps is 0, so i/steps is
		// NaN on the single pass, every comparison fails, and only the final point test can hit.
		int steps = (int)(dist / 40f);
		Vector3 testLoc = p.loc;
		if (p.type == ParticleCatalog.HIT)
		{
			for (int i = 0; i <= steps; i++)
			{
				float x = (float)i / (float)steps * dx + owner.loc.X;
				testLoc.X = x;
				if (testLoc.X > loc.X - smash.size.X / 2f - 5f && testLoc.X < loc.X + smash.size.X / 2f + 5f && p.loc.Y > loc.Y - smash.size.Y / 2f - 5f && p.loc.Y < loc.Y + smash.size.Y / 2f + 5f && p.loc.Z < loc.Z + smash.size.Z + reachZ && p.loc.Z >= loc.Z)
				{
					return true;
				}
			}
		}
		if (p.loc.X > loc.X - smash.size.X / 2f - 5f && p.loc.X < loc.X + smash.size.X / 2f + 5f && p.loc.Y > loc.Y - smash.size.Y / 2f - 5f && p.loc.Y < loc.Y + smash.size.Y / 2f + 5f && p.loc.Z < loc.Z + smash.size.Z + reachZ && p.loc.Z >= loc.Z)
		{
			return true;
		}
		return false;
	}

	public static bool CheckHitPoint(Particle p, Character owner, Character targ)
	{
		// Creature type 7 is never hit by any particle.
		if (targ.creature == 7)
		{
			return false;
		}
		if (owner == null)
		{
			// Without an owner there is no sweep, and Y uses a fixed 30-unit half-depth.
			if (p.loc.X > targ.loc.X - targ.width && p.loc.Y > targ.loc.Y - 30f && p.loc.X < targ.loc.X + targ.width && p.loc.Y < targ.loc.Y + 30f && p.loc.Z > targ.loc.Z && p.loc.Z < targ.loc.Z + targ.height)
			{
				return true;
			}
			return false;
		}
		// Broom mode, while the broom is not down, ignores Y. Only the X half-width and a Z band
		// starting 50 above the target's base count. Godzilla reach shrinks as godzillaInFrame
		// grows, e.g. 4 gives (10 - 4) * 150 = 900; bosses get 400.
		if (Game1.map.specialModeMgr.IsBrooms() && !Game1.map.specialModeMgr.GetBroomDown())
		{
			if (targ.hp < -50f)
			{
				return false;
			}
			float broomReachZ = 300f;
			float broomHalfWidth = 150f;
			if (targ.godzilla)
			{
				broomReachZ = (10f - targ.godzillaInFrame) * 150f;
				broomHalfWidth = 100f;
			}
			else if (targ.boss)
			{
				broomReachZ += 100f;
			}
			if (p.loc.X > targ.loc.X - broomHalfWidth && p.loc.X < targ.loc.X + broomHalfWidth && p.loc.Z > targ.loc.Z + 50f && p.loc.Z < targ.loc.Z + broomReachZ)
			{
				return true;
			}
			return false;
		}
		if (Game1.map.specialModeMgr.IsSharkShooter())
		{
			// In shark-shooter mode only IDs 4 and up can be hit, and the answer is final. The
			// tentacle check runs after the godzilla one, so it overrides it.
			if (targ.ID >= 4)
			{
				if (!targ.canPods)
				{
					float sharkHalfWidth = 280f;
					float sharkReachZ = 300f;
					if (targ.godzilla)
					{
						sharkReachZ = 2000f;
						sharkHalfWidth = 400f;
						if (p.loc.Z > 950f)
						{
							sharkHalfWidth = 700f;
						}
					}
					if (targ.monsterDef == "tentacle")
					{
						sharkReachZ = 1800f;
						sharkHalfWidth = 100f;
					}
					if (p.loc.X > targ.loc.X - sharkHalfWidth && p.loc.X < targ.loc.X + sharkHalfWidth && p.loc.Z > targ.loc.Z + 50f && p.loc.Z < targ.loc.Z + sharkReachZ)
					{
						return true;
					}
					return false;
				}
				// A podBit above -1 means a pod is present. Its X is used directly and its Z
				// becomes 1200 minus its Y, giving a 192-unit square in X/Z.
				if (targ.charTrigs.podBit > -1)
				{
					Vector3 podLoc = targ.loc;
					podLoc.X = targ.charTrigs.podLoc.X;
					podLoc.Y = 1200f;
					podLoc.Z = 1200f - targ.charTrigs.podLoc.Y;
					if (p.loc.X > podLoc.X - 96f && p.loc.X < podLoc.X + 96f && p.loc.Z > podLoc.Z - 96f && p.loc.Z < podLoc.Z + 96f)
					{
						Sound.PlaySnd(Sound.Category.FX, "chunk");
						// podHP is only read here. At zero or below, a hit bursts the pod, and
						// setting podBit to -1 keeps later hits out of this branch. Any pod hit
						// returns true, burst or not.
						if (targ.charTrigs.podHP <= 0f)
						{
							Sound.PlaySnd(Sound.Category.FX, "crush");
							for (int i = 0; i < 5; i++)
							{
								Game1.pMan.AddParticle(ParticleCatalog.BLOOD_SMASH, podLoc, Rand.GetRandomVec3(-300f, 300f, 0f, 300f, 0f, 300f), Rand.GetRandomFloat(1f, 2f), 0f, 0, targ.ID);
							}
							targ.charTrigs.podBit = -1;
							targ.charTrigs.podFrame = Rand.GetRandomFloat(1f, 2f);
							if (targ.hp > 0f)
							{
								targ.cAnim.SetAnimation("hit");
							}
						}
						return true;
					}
				}
			}
			return false;
		}
		// An owner hitting the character it holds with a flags-0 HIT always connects, skipping
		// every range check.
		if (owner.grabbing == targ.ID && targ.grabbedBy == owner.ID && p.type == ParticleCatalog.HIT && p.flags == 0)
		{
			return true;
		}
		float dx = p.loc.X - owner.loc.X;
		float dist = ((dx < 0f) ? (0f - dx) : dx);
		int steps = (int)(dist / 40f);
		// Y reach is built up additively below and the bonuses stack, e.g. a boat target with ID 4
		// or more gets 30 + 5 + 60 = 95.
		float rangeY = 30f;
		if (targ.ID >= 4)
		{
			rangeY += 5f;
		}
		float rangeX = targ.width;
		float rangeZ = targ.height;
		if (targ.isBoat)
		{
			rangeY += 60f;
		}
		if (targ.creature == 10)
		{
			rangeY += 500f;
		}
		if (owner.creature == 10)
		{
			rangeY += 100f;
		}
		switch (p.type)
		{
		case ParticleCatalog.SPINE_SPIKE:
		case ParticleCatalog.FLESH_SPIKE:
			rangeY += 30f;
			rangeX += 80f;
			break;
		case ParticleCatalog.VOX:
		case ParticleCatalog.POISON_VOX:
		case ParticleCatalog.FIRE_VOX:
		case ParticleCatalog.ICE_VOX:
		case ParticleCatalog.LEECH_VOX:
			// The vox Y range shrinks with frame: frame 0 adds 40, 0.5 adds nothing, 1 subtracts
			// 40.
			rangeY += (0.5f - p.frame) * 80f;
			break;
		case ParticleCatalog.SAW:
		case ParticleCatalog.ACID_SAW:
			rangeY += 30f;
			break;
		case ParticleCatalog.HIT:
			switch (p.flags)
			{
			case 3:
				if (owner.stats.GetDUpper() > 0)
				{
					rangeX += 200f;
				}
				break;
			case 1:
			case 47:
				if (owner.stats.GetDKick() > 0)
				{
					rangeX += 300f;
				}
				break;
			case 81:
			case 82:
				rangeY += 80f;
				rangeX += 100f;
				break;
			case 109:
				rangeY += 100f;
				rangeX += 100f;
				break;
			}
			break;
		}
		if (Game1.map.specialModeMgr.IsBirdemic())
		{
			rangeY += 60f;
		}
		// A car-capable target on the highway replaces rangeX and rangeZ with its car size,
		// discarding the X bonuses above; the Y bonuses stay.
		if (targ.cAnim.canCar && Game1.map.specialModeMgr.IsHighway() && targ.hp >= 0f)
		{
			rangeX = targ.carWidth;
			rangeZ = targ.carHeight;
			if (targ.boss)
			{
				rangeY += 60f;
			}
		}
		// Padding applied after every other X change, car sizes included; e.g. width 40 with a
		// spike particle gives 40 + 80 + 20 = 140.
		rangeX += 20f;
		Vector3 loc = targ.loc;
		Vector3 testLoc = p.loc;
		// Bullet-like particles pass over a target with hp below zero that is in a hit or fall
		// animation or is being held.
		bool ignoreDowned = targ.hp < 0f && (p.type == ParticleCatalog.BULLET || p.type == ParticleCatalog.CYCLONE || p.type == ParticleCatalog.POISON_CYCLONE || p.type == ParticleCatalog.MINIBULLET || p.type == ParticleCatalog.SHOTTY_BULLET || p.type == ParticleCatalog.ROCKET) && ((targ.cAnim.animName == "jhit" || targ.cAnim.animName == "jmid" || targ.cAnim.animName == "jfall" || targ.cAnim.animName == "carhit" || targ.cAnim.animName == "hit") || targ.grabbedBy > -1);
		if (ignoreDowned)
		{
			return false;
		}
		if (p.type == ParticleCatalog.HIT && p.flags == 24 && owner.buffs.electroShield && targ.team == owner.team)
		{
			return false;
		}
		// These two types never hit a target in a hit animation. A Baalfire with traj.Z of 500 or
		// more uses an enlarged box with no sweep, and its answer is final. Otherwise a sweep miss
		// falls through to the checks below.
		if (p.type == ParticleCatalog.BAALFIRE || p.type == ParticleCatalog.SAFETY_PIN_SHIELD)
		{
			if ((targ.cAnim.animName == "jhit" || targ.cAnim.animName == "jmid" || targ.cAnim.animName == "jfall" || targ.cAnim.animName == "carhit") || targ.cAnim.animName == "hit")
			{
				return false;
			}
			if (p.type == ParticleCatalog.BAALFIRE && p.traj.Z >= 500f)
			{
				if (testLoc.X > loc.X - rangeX - 180f && testLoc.Y > loc.Y - rangeY - 120f && testLoc.X < loc.X + rangeX + 180f && testLoc.Y < loc.Y + rangeY + 120f && testLoc.Z > loc.Z && testLoc.Z < loc.Z + rangeZ)
				{
					return true;
				}
				return false;
			}
			for (int j = 0; j <= steps; j++)
			{
				float x = (float)j / (float)steps * dx + owner.loc.X;
				testLoc.X = x;
				if (testLoc.X > loc.X - rangeX && testLoc.Y > loc.Y - rangeY && testLoc.X < loc.X + rangeX && testLoc.Y < loc.Y + rangeY && testLoc.Z > loc.Z && testLoc.Z < loc.Z + rangeZ)
				{
					return true;
				}
			}
		}
		// Flag 46 hits count only while the owner is thrown, and never against the character that
		// threw it.
		if (p.type == ParticleCatalog.HIT && p.flags == 46)
		{
			if (!owner.charUpdate.thrown)
			{
				return false;
			}
			if (targ.ID == owner.charUpdate.thrownBy)
			{
				return false;
			}
		}
		bool thrownHit = p.type == ParticleCatalog.HIT && (p.flags == 22 || p.flags == 105 || p.flags == 46);
		// During an active net session, thrown-hit particles do not register against remote
		// characters.
		if (thrownHit && NetSession.IsActive() && targ.charUpdate.IsRemoteCharacter())
		{
			return false;
		}
		if ((p.type == ParticleCatalog.HIT && (p.flags == 18 || p.flags == 22 || p.flags == 105 || p.flags == 46 || p.flags == 82 || p.flags == 81 || (p.flags == 24 && owner.buffs.electroShield)) || p.type == ParticleCatalog.SAW || p.type == ParticleCatalog.ACID_SAW || p.type == ParticleCatalog.GITFLAME || p.type == ParticleCatalog.GITICE || p.type == ParticleCatalog.GITZAP || p.type == ParticleCatalog.ACID_RAIN_ZAP || p.type == ParticleCatalog.WEAPON || p.type == ParticleCatalog.VOX || p.type == ParticleCatalog.POISON_VOX || p.type == ParticleCatalog.FIRE_VOX || p.type == ParticleCatalog.LEECH_VOX || p.type == ParticleCatalog.ICE_VOX || p.type == ParticleCatalog.GARBAGE || p.type == ParticleCatalog.CYCLONE || p.type == ParticleCatalog.POISON_CYCLONE || p.type == ParticleCatalog.BLADE_GARBAGE) || p.type == ParticleCatalog.POISON_BLADE)
		{
			// Listed types get 40 extra units of X slack, but they cannot hit a target that is in
			// a hit or die animation, in hitland after a thrown hit, or held outside a stomp
			// animation.
			bool ignoreHit = (((((targ.cAnim.animName == "jhit" || targ.cAnim.animName == "jmid" || targ.cAnim.animName == "jfall" || targ.cAnim.animName == "carhit") || targ.cAnim.animName == "hit") || (thrownHit && targ.cAnim.animName == "hitland")) || targ.cAnim.animName == "die") || (targ.grabbedBy > -1 && targ.cAnim.animName != "grabstompw" && targ.cAnim.animName != "grabstomp"));
			if (ignoreHit)
			{
				return false;
			}
			if (p.loc.X > loc.X - rangeX - 40f && p.loc.Y > loc.Y - rangeY && p.loc.X < loc.X + rangeX + 40f && p.loc.Y < loc.Y + rangeY && p.loc.Z > loc.Z && p.loc.Z < loc.Z + rangeZ)
			{
				return true;
			}
			if (p.type == ParticleCatalog.HIT && p.flags == 18)
			{
				// Flag 18 stretches only the right edge by twice the owner-to-particle X distance,
				// e.g. 50 adds 100; a negative distance shrinks it.
				float reach = p.loc.X - owner.loc.X;
				if (p.loc.X > loc.X - rangeX - 40f && p.loc.Y > loc.Y - rangeY && p.loc.X < loc.X + rangeX + 40f + reach * 2f && p.loc.Y < loc.Y + rangeY && p.loc.Z > loc.Z && p.loc.Z < loc.Z + rangeZ)
				{
					return true;
				}
			}
		}
		// Swept kinds are most HIT flags, plus several projectile types once frame passes a
		// per-type threshold.
		bool sweep = (p.type == ParticleCatalog.HIT && p.flags != 18 && p.flags != 22 && p.flags != 46) || (p.type == ParticleCatalog.WEAPON && p.frame > 999.8f && owner.ID < 4) || (p.type == ParticleCatalog.BULLET && p.frame > 0.8f) || (p.type == ParticleCatalog.CROSSBOW && p.frame > 4.8f) || (p.type == ParticleCatalog.NAIL && p.frame > 4.8f) || (p.type == ParticleCatalog.FLAMETHROWER && p.frame > 0.3f) || (p.type == ParticleCatalog.SOUL_SKULL && p.frame > 4.85f) || (p.type == ParticleCatalog.SHOTTY_BULLET && p.frame > 0.8f) || (p.type == ParticleCatalog.MINIBULLET && p.frame > 0.8f) || (p.type == ParticleCatalog.ROCKET && p.frame > 0.75f);
		if (sweep)
		{
			for (int k = 0; k <= steps; k++)
			{
				float x = (float)k / (float)steps * dx + owner.loc.X;
				testLoc.X = x;
				if (testLoc.X > loc.X - rangeX && testLoc.Y > loc.Y - rangeY && testLoc.X < loc.X + rangeX && testLoc.Y < loc.Y + rangeY && testLoc.Z > loc.Z && testLoc.Z < loc.Z + rangeZ)
				{
					return true;
				}
			}
		}
		if (p.loc.X > loc.X - rangeX && p.loc.Y > loc.Y - rangeY && p.loc.X < loc.X + rangeX && p.loc.Y < loc.Y + rangeY && p.loc.Z > loc.Z && p.loc.Z < loc.Z + rangeZ)
		{
			return true;
		}
		return false;
	}
}
