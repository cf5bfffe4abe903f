/*
 * Summons a "goliath" minion on the GoodGuys team into the first free character slot from index 4
 * upward. If every slot exists, the cast does nothing.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;

namespace CharlieWin.magic.spells.common
{
	public class Goliath : Spell
	{
		public Goliath()
		{
			cost=100;
			SetFields(CharlieText.magic_goliath,CharlieText.magic_goliath_desc,100,1,6);
		}
		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			for (int i=4;i<Game1.character.Length;i++)
			{
				if (!Game1.character[i].exists)
				{
					// The spawn point comes from the caster's location and facing, not from the
					// cast location.
					location=base.GetSpawnLoc(Game1.character[ID].loc,face);
					Game1.character[i].Init(location,-1,"goliath",Character.Team.GoodGuys);
					Game1.character[i].state=Character.STATE_GROUND;
					Game1.character[i].cAnim.SetAnimation("firespawn",true);
					// Links the minion to the caster after Init has reset the character. The
					// return stops the loop after one spawn.
					Game1.character[i].MinionInit(ID,true);
					return;
				}
			}
		}
	}
}
