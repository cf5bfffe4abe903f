/*
 * A one-shot spell that strikes the closest target returned by Magic.GetKillClosest (called with
 * the extra true flag). It makes the target face the caster and plays a hit animation. It sets
 * DEBUFF_EYE_FROZEN and DEBUFF_WOUND, then plays a sound, adds an ICE_QUEEN particle and shakes
 * the screen. With no target (-1), nothing happens.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class EvilEye : Spell
	{
		public EvilEye()
		{
			cost=85;
			SetFields(CharlieText.magic_evil_eye,CharlieText.magic_evil_eye_desc,30,4,2);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			bool evil=false;
			// A result of -1 means no target was found.
			int target=Magic.GetKillClosest(ID,location,face,true);
			if (target>-1)
			{
				Character c=Game1.character[target];
				// Assumes face is 0 or 1, so 1-face flips it.
				c.face=1-face;
				if (c.state==Character.STATE_GROUND)
					c.cAnim.SetAnimation("hit",true);
				else
					c.cAnim.SetAnimation("jhit",true);
				c.lastHitBy=ID;
				// Targets with ID under 4 get 5, and all others get 15.
				c.buffs.SetBuff(CharBuffs.DEBUFF_EYE_FROZEN,c.ID<4?5:15);

				// SetBuff is called five times with the caster's GetAwesomeAttack value.
				for (int f=0;f<5;f++)
					c.buffs.SetBuff(CharBuffs.DEBUFF_WOUND,Game1.character[ID].stats.GetAwesomeAttack());

				Sound.PlaySnd(Sound.Category.FX,"counter");
				// The particle appears up to 400 units to either side of the target and 500 units
				// above it.
				Game1.pMan.AddParticle(ParticleCatalog.ICE_QUEEN,c.loc+(new Vector3(Rand.GetRandomFloat(-400,400),0,500)),new Vector3(0,0,0),1,0,0,ID);
				evil=true;
			}
			if (evil)
				QuakeManager.SetQuake(0.5f);
		}
	}
}
