/*
 * A one-shot spell that places a FLAME_RUNE particle on the ground 500 units ahead of the caster.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class FlameRune : Spell
	{
		public FlameRune()
		{
			cost=50;
			SetFields(CharlieText.magic_flamerune,CharlieText.magic_flamerune_desc,100,1,5);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// The shift must come first, so that the ground height is sampled at the rune's own
			// spot rather than at the caster's.
			location+=new Vector3((face==1? 1:-1)*500,0,0);
			location.Z=Game1.Map().GetGround(location);
			// Velocity is (±400, 0, -600), signed by face.
			Game1.pMan.AddParticle(ParticleCatalog.FLAME_RUNE,new Vector3(location.X,location.Y,location.Z),new Vector3(face==1? 1:-1,0,-1)*new Vector3(400,0,600),1,0,0,ID);
		}
	}
}
