/*
 * A one-shot spell that plays the "saw" sound and emits a SAW particle plus a TRIPLE_SAW_FARM
 * particle. Both start from the cast point and move horizontally.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class TripleSaw : Spell
	{
		public TripleSaw()
		{
			cost=50;
			SetFields(CharlieText.magic_triple_saw,CharlieText.magic_triple_saw_desc,100,2,6);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			Sound.PlaySnd(Sound.Category.FX,"saw");
			// Z is forced to 0 rather than the map's ground height.
			location.Z=0;
			// Both particles move at X ±500 by face, with no Y or Z motion.
			Game1.pMan.AddParticle(ParticleCatalog.SAW,location,new Vector3((face==1? 500:-500),0,0),1,0,0,ID);
			Game1.pMan.AddParticle(ParticleCatalog.TRIPLE_SAW_FARM,location,new Vector3((face==1? 500:-500),0,0),1,0,0,ID);
		}
	}
}
