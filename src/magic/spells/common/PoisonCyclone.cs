/*
 * A one-shot spell that releases a single POISON_CYCLONE particle from the cast point, owned by
 * the caster.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class PoisonCyclone : Spell
	{
		public PoisonCyclone()
		{
			cost=200;
			SetFields(CharlieText.magic_poisoncyclone,CharlieText.magic_poisoncyclone_desc,50,0,7);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// X speed is 1000 to 1050, signed by face. Y varies between -10 and 10, and Z between
			// -100 and -80.
			Game1.pMan.AddParticle(ParticleCatalog.POISON_CYCLONE,location,new Vector3((face==1? 500:-500)*Rand.GetRandomFloat(2,2.1f),Rand.GetRandomFloat(-10,10),Rand.GetRandomFloat(-100,-80)),1,0,0,ID);
		}
	}
}
