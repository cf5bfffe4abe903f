/*
 * Drops a MAGIC_BAG particle 300 units ahead of the caster, with zero velocity.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class GunBag : Spell
	{
		public GunBag(){
			cost=250;
			SetFields(CharlieText.magic_gunbag,CharlieText.magic_gunbag_desc,50,3,5);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// The argument after 1 is 0 here, while HardwareBag passes 1 for the same particle.
			Game1.pMan.AddParticle(ParticleCatalog.MAGIC_BAG,location+new Vector3((face==1? 1:-1)*300,0,0),new Vector3(),1,0,0,ID);
		}
	}
}
