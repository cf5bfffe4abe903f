/*
 * A one-shot spell that releases a single CYCLONE particle from the cast point, owned by the
 * caster.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class Cyclone : Spell
	{
		public Cyclone()
		{
			cost=100;
			SetFields(CharlieText.magic_cyclone,CharlieText.magic_cyclone_desc,50,0,5);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// X speed is 1000 to 1050, signed by face, with a small random Y and a Z of -100 to
			// -80.
			Game1.pMan.AddParticle(ParticleCatalog.CYCLONE,location,new Vector3((face==1? 500:-500)*Rand.GetRandomFloat(2,2.1f),Rand.GetRandomFloat(-10,10),Rand.GetRandomFloat(-100,-80)),1,0,0,ID);
		}
	}
}
