/*
 * Summons a "spawnogre" minion on the GoodGuys team into the first free character slot from index
 * 4 upward. If no slot is free, the cast does nothing.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;

namespace CharlieWin.magic.spells.common
{
	public class SpawnOgre : Spell
	{
		public SpawnOgre()
		{
			cost=100;
			SetFields(CharlieText.magic_goliath,CharlieText.magic_goliath_desc,100,5,5);
		}
		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			for (int i=4;i<Game1.character.Length;i++)
			{
				if (!Game1.character[i].exists)
				{
					// The spawn point is derived from the caster's location and face. The passed
					// location is discarded.
					location=base.GetSpawnLoc(Game1.character[ID].loc,face);
					Game1.character[i].Init(location,-1,"spawnogre",Character.Team.GoodGuys);
					Game1.character[i].state=Character.STATE_GROUND;
					Game1.character[i].cAnim.SetAnimation("spawn",true);
					// Ties the minion to the caster after Init. The return limits the cast to one
					// spawn.
					Game1.character[i].MinionInit(ID,true);
					return;
				}
			}
		}
	}
}
