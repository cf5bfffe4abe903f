/*
 * Hits the closest target from Magic.GetKillClosest (with the true flag). It turns the target
 * toward the caster, plays a hit animation and sets DEBUFF_HIT_SELF to 25. It then applies
 * ATTACK_POISON four times, plays a sound and shakes the screen. A -1 result does nothing.
 */
using Microsoft.Xna.Framework;

using CharlieWin.character;
using CharlieWin.magic;

namespace CharlieWin.magic.spells.common
{
	public class MindBork : Spell
	{
		public MindBork()
		{
			cost=35;
			SetFields(CharlieText.magic_mindbork,CharlieText.magic_mindbork_desc,40,4,4);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			bool got=false;
			int target=Magic.GetKillClosest(ID,location,face,true);
			if (target>-1)
			{
				Character c=Game1.character[target];
				c.face=1-face;
				if (c.state==Character.STATE_GROUND)
					c.cAnim.SetAnimation("hit",true);
				else
					c.cAnim.SetAnimation("jhit",true);
				c.lastHitBy=ID;
				// The value 25 is applied regardless of the target's ID, unlike the ID-based
				// values in the other targeted spells.
				c.buffs.SetBuff(CharBuffs.DEBUFF_HIT_SELF,25);
				// Each Debuff call passes 5, the caster ID and the caster's GetAwesomeAttack
				// value.
				for (int f=0;f<4;f++)
					c.Debuff(ClothesEdit.clothes.ClothesAttribs.AttribSpecial.ATTACK_POISON,5,ID,Game1.character[ID].stats.GetAwesomeAttack());
				CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,"counter");
				got=true;
			}
			if (got)
				QuakeManager.SetQuake(0.5f);
		}
	}
}
