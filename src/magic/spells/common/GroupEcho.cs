/*
 * A one-shot spell that gives BUFF_DOUBLE 15 to every existing character in slots 0 to 3.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;

namespace CharlieWin.magic.spells.common
{
	public class GroupEcho : Spell
	{
		public GroupEcho()
		{
			cost=120;
			SetFields(CharlieText.magic_groupecho,CharlieText.magic_groupecho_desc,100,4,6);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// In ring mode, only the caster's own slot qualifies, so just one character is buffed.
			for (int i=0;i<4;i++)
				if (Game1.character[i].exists && (!Game1.map.specialModeMgr.IsRingMode() || ID==i))
					Game1.character[i].buffs.SetBuff(CharBuffs.BUFF_DOUBLE,15);
		}
	}
}
