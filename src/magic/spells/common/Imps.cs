/*
 * A one-shot spell that launches three IMP_SPAWN particles from the cast point, owned by the
 * caster.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class Imps : Spell
	{
		public Imps()
		{
			cost=75;
			SetFields(CharlieText.magic_imp,CharlieText.magic_imp_desc,75,1,4);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// All three share X speed ±500 by face, while Y is -100, 0 and 100, so they spread
			// sideways. They pass .35, .4 and .3 respectively in the fourth argument.
			Game1.pMan.AddParticle(ParticleCatalog.IMP_SPAWN,location,new Vector3((face==1? 1:-1)*500,-100,0),.35f,-0,0,ID);
			Game1.pMan.AddParticle(ParticleCatalog.IMP_SPAWN,location,new Vector3((face==1? 1:-1)*500,0,0),.4f,-0,0,ID);
			Game1.pMan.AddParticle(ParticleCatalog.IMP_SPAWN,location,new Vector3((face==1? 1:-1)*500,100,0),.3f,-0,0,ID);
		}
	}
}
