/*
 * Hits the closest target from Magic.GetKillClosest (with the true flag). It turns the target
 * toward the caster, plays a ground or air hit animation and applies DEBUFF_CRIPPLE. It then plays
 * a sound and shakes the screen. With no target, nothing happens.
 */
using Microsoft.Xna.Framework;

using CharlieWin.character;
using CharlieWin.magic;

namespace CharlieWin.magic.spells.common
{
	public class IronMaiden : Spell
	{
		public IronMaiden()
		{
			cost=35;
			SetFields(CharlieText.magic_ironmaiden,CharlieText.magic_ironmaiden_desc,100,4,3);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			bool ironed=false;
			int target=Magic.GetKillClosest(ID,location,face,true);
			if (target>-1)
			{
				Character c=Game1.character[target];
				c.face=1-face;
				// "hit" is used on the ground and "jhit" otherwise.
				if (c.state==Character.STATE_GROUND)
					c.cAnim.SetAnimation("hit",true);
				else
					c.cAnim.SetAnimation("jhit",true);
				c.lastHitBy=ID;
				// IDs under 4 receive 8, and all others receive 30.
				c.buffs.SetBuff(CharBuffs.DEBUFF_CRIPPLE,c.ID<4?8:30);
				CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX,"counter");
				ironed=true;
			}
			if (ironed)
				QuakeManager.SetQuake(0.5f);
		}
	}
}
