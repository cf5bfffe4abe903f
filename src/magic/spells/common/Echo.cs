/*
 * A one-shot spell that applies BUFF_DOUBLE to the caster only, with the value 15.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;

namespace CharlieWin.magic.spells.common
{
	public class Echo : Spell
	{
		public Echo()
		{
			cost=60;
			SetFields(CharlieText.magic_echo,CharlieText.magic_echo_desc,50,4,5);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// Only the caster's own buffs change, and no particle or sound is produced.
			Game1.character[ID].buffs.SetBuff(CharBuffs.BUFF_DOUBLE,15);
		}
	}
}
