/*
 * Picks the closest target using Magic.GetKillClosest without the extra flag. It either plays
 * "sploded" on the target or launches it upward, then applies DEBUFF_CURSED and slows both sides.
 * A hit adds a quake, a DARK_FIRE flash and a large SOUL_FIRE burst. A miss emits only a small
 * burst.
 */
using Microsoft.Xna.Framework;

using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class Kill : Spell
	{
		public Kill()
		{
			cost=85;
			SetFields(CharlieText.magic_kill,CharlieText.magic_kill_desc,100,1,3);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			bool killed=false;
			int target=Magic.GetKillClosest(ID,location,face);
			if (target>-1)
			{
				Character c=Game1.character[target];
				c.face=1-face;
				// Targets that cannot splode are instead thrown straight up. They are placed one
				// unit above the ground with Z speed 1000 and zero horizontal speed.
				if (c.cAnim.canSplode)
					c.cAnim.SetAnimation("sploded",true);

				else
				{
					c.cAnim.SetAnimation("jhit",true);
					c.state=Character.STATE_AIR;
					c.loc.Z=Game1.Map().GetGround(c.loc)+1;
					c.traj.Z=1000;
					c.traj.X=0;
					c.traj.Y=0;
				}
				c.buffs.SetBuff(CharBuffs.DEBUFF_CURSED,5);
				// IDs under 4 get five more SetBuff calls. All others instead have hp set to -5.
				if(c.ID<4)
					for (int i=0;i<5;i++)
						c.buffs.SetBuff(CharBuffs.DEBUFF_CURSED,5);
				else
					c.hp=-5;
				// Both the target and the caster get slow 0.2.
				c.slow=0.2f;
				Game1.character[ID].slow=0.2f;
				killed=true;
			}
			if (killed)
			{
				QuakeManager.SetQuake(0.5f);
				Game1.camMgr.fxBrite[director.CamMgr.DARK_FIRE].Set();
				// A hit emits 15 particles with X speed up to ±4000 and a random fourth argument
				// from 1 to 3.
				for (int j=0;j<15;j++)
					Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE,location,new Vector3((face==1? 500:-500)*Rand.GetRandomFloat(0,8),Rand.GetRandomFloat(-100,100),Rand.GetRandomFloat(-100,100)),Rand.GetRandomFloat(1,3),0,0,ID);
			}
			else
				for (int j=0;j<11;j++)
					Game1.pMan.AddParticle(ParticleCatalog.SOUL_FIRE,location,new Vector3((face==1? 500:-500)*Rand.GetRandomFloat(0,1),Rand.GetRandomFloat(-100,100),Rand.GetRandomFloat(-100,100)),Rand.GetRandomFloat(0.1f,0.2f),0,0,ID);
		}
	}
}
