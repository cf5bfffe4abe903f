/*
 * Grants the caster BUFF_GIANT on the one-shot cast. The continuous phase does nothing.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;

namespace CharlieWin.magic.spells.common
{
	public class Giant : Spell
	{
		public Giant()
		{
			cost=45;
			SetFields(CharlieText.magic_giant,CharlieText.magic_giant_desc,50,3,7);
		}
		//Continuing chanted
		public override void ContinuousMagic(Vector3 location,int face,int ID)
		{

		}
		//Spell Spurted
		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// The value 20 is set on the caster's own buffs only.
			Game1.character[ID].buffs.SetBuff(CharBuffs.BUFF_GIANT,20);
		}
	}
}
