/*
 * Casting once emits a HEAL_AURA particle, passing the caster's GetAwesomeMagic value. The
 * continuous phase is empty.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class HealAura : Spell
	{
		public HealAura()
		{
			cost=45;
			SetFields(CharlieText.magic_healaura,CharlieText.magic_healaura_desc,50,0,3);
		}
		//Continuing chanted
		public override void ContinuousMagic(Vector3 location,int face,int ID)
		{

		}
		//Spell Spurted
		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// The owner argument is the caster ID only in ring mode and -1 otherwise. That is the
			// one difference from Heal.
			Game1.pMan.AddParticle(ParticleCatalog.HEAL_AURA,location,new Vector3((face==1? 500:-500)*Rand.GetRandomFloat(2,2.1f)*1,Rand.GetRandomFloat(-10,10),Rand.GetRandomFloat(-100,-80)),Game1.character[ID].stats.GetAwesomeMagic(),0,0,Game1.map.specialModeMgr.IsRingMode()?ID:-1);
		}
	}
}
