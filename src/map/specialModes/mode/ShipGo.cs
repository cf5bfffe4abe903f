/*
 * Keeps a scene looping sideways. Each Update slides map layers 0 and 2, and every existing actor
 * with a bIdx of 0 or more, left at 90 units per second. Anything that passes X -1000 is moved
 * 8000 to the right and comes back from the far side. Players beyond X 2800 are pulled back left
 * at 500 per second.
 */
#region

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonsterEdit.monsters;
using MapEdit;

#endregion

namespace CharlieWin.map.specialModes.mode
{
public class ShipGo : SpecialMode
{
	#region Methods

	#region Action Methods

	internal override bool LootDropOk()
	{
		return true;
	}

	#endregion Action Methods

	#region Draw Methods

	internal override void DrawBack()
	{
		Game1.map.mapBack.Draw(1, 1);
	}

	#endregion Draw Methods

	#region Initialization Methods

	public override void Init()
	{
		Game1.map.Map().weatherMgr.splashMgr.active = true;
		mode = 0;
		frame = 0;
		base.Init();
	}

	#endregion Initialization Methods

	#region Misc Methods

	public override int GetCamSpecial()
	{
		return 2;
	}

	#endregion Misc Methods

	#region Update Methods

	public override void Update()
	{
		for (int i = 0; i < Game1.actorMgr.actor.Length; i++)
		{
			if (Game1.actorMgr.actor[i].exists &&
					Game1.actorMgr.actor[i].bIdx > -1)
			{
				Game1.actorMgr.actor[i].loc.X -= Game1.frameTime * 90;
				if (Game1.actorMgr.actor[i].loc.X < -1000)
				{
					// For example, an actor at X -1001 jumps to 6999, so the loop is 8000 wide.
					Game1.actorMgr.actor[i].loc.X += 8000;
				}
			}
		}
		// Unlike the actor loop, this one checks every slot without testing exists.
		for (int i = 0; i < Game1.character.Length; i++)
		{
			if (Game1.character[i].loc.X > 2800)
			{
				Game1.character[i].loc.X -= Game1.frameTime * 500;
			}
		}
		for (int i = 0; i < 3; i++)
		{
			if (i == 1)
			{
				continue;
			}
			else
			{
				MapEdit.map.Layer workLayer = Game1.Map().layer[i];
				for (int j = 0; j < workLayer.seg.Length; j++)
				{
					MapEdit.map.Seg seg = workLayer.seg[j];
					if (seg == null)
					{
						continue;
					}
					seg.loc.X -= Game1.frameTime * 90;
					if (seg.loc.X < -1000)
					{
						seg.loc.X += 8000;
					}
				}
			}
		}
		base.Update();
	}

	#endregion Update Methods

	#endregion Methods
}
}
