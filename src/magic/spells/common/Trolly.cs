/*
 * Summons a "punktroll" minion on the GoodGuys team into the first free character slot from index
 * 4 upward. If none is free, the cast does nothing.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;

namespace CharlieWin.magic.spells.common
{
	public class Trolly : Spell
	{
		public Trolly()
		{
			cost=50;
			SetFields(CharlieText.magic_trolly,CharlieText.magic_trolly_desc,50,1,2);
		}
		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			for (int i=4;i<Game1.character.Length;i++)
			{
				if (!Game1.character[i].exists)
				{
					// The spawn point comes from the caster's location and face. The passed
					// location is overwritten.
					location=base.GetSpawnLoc(Game1.character[ID].loc,face);
					Game1.character[i].Init(location,-1,"punktroll",Character.Team.GoodGuys);
					Game1.character[i].state=Character.STATE_GROUND;
					Game1.character[i].cAnim.SetAnimation("firespawn",true);
					// Links the minion to the caster after Init. The return limits the cast to a
					// single troll.
					Game1.character[i].MinionInit(ID,true);
					return;
				}
			}
		}
	}
}
