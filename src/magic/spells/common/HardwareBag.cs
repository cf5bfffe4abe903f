/*
 * Drops a stationary MAGIC_BAG particle 300 units ahead of the caster, in the direction of face.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class HardwareBag : Spell
	{
		public HardwareBag()
		{
			cost=250;
			SetFields(CharlieText.magic_hardwarebag,CharlieText.magic_hardwarebag_desc,50,3,4);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// This passes 1 in the argument slot where GunBag passes 0. Everything else matches.
			Game1.pMan.AddParticle(ParticleCatalog.MAGIC_BAG,location+new Vector3((face==1?1:-1)*300,0,0),new Vector3(),1,0,1,ID);
		}
	}
}
