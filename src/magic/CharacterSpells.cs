/*
 * Holds a character's spell array, by default eight empty slots.
 */
using CharlieWin.magic.spells;

namespace CharlieWin.magic
{
	public class CharacterSpells
	{
		public Spell[] spell;

		public CharacterSpells()
		{
			spell = new Spell[8];
		}

		public CharacterSpells(Spell[] s)
		{
			spell = s;
		}
	}
}
