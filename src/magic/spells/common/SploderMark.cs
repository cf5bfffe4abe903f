/*
 * Targets the closest character from Magic.GetKillClosest (without the extra flag). It throws the
 * target into the air, applies BUFF_SPLODING and slows both target and caster. The continuous
 * phase is empty, and a -1 result does nothing.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;

namespace CharlieWin.magic.spells.common
{
	public class SploderMark : Spell
	{
		public SploderMark()
		{
			cost=45;
			SetFields(CharlieText.magic_splodermark,CharlieText.magic_splodermark_desc,50,3,6);
		}
		//Continuing chanted
		public override void ContinuousMagic(Vector3 location,int face,int ID)
		{
		}
		//Spell Spurted
		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			int target=Magic.GetKillClosest(ID,location,face);
			if (target>-1)
			{
				Character c=Game1.character[target];
				c.face=1-face;
				// Unlike Kill, there is no canSplode check, so every target gets "jhit" and the
				// upward launch.
				c.cAnim.SetAnimation("jhit",true);
				c.state=Character.STATE_AIR;
				// The target is placed one unit above the ground with Z speed 1000 and zero
				// horizontal speed.
				c.loc.Z=Game1.Map().GetGround(c.loc)+1;
				c.traj.Z=1000;
				c.traj.X=0;
				c.traj.Y=0;
				// BUFF_SPLODING 5 is applied regardless of the target's ID.
				c.buffs.SetBuff(CharBuffs.BUFF_SPLODING,5);
				c.slow=0.2f;
				Game1.character[ID].slow=0.2f;
			}
		}
	}
}
