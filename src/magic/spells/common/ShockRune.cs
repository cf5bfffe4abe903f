/*
 * A one-shot spell that places a SHOCK_RUNE particle on the ground 500 units ahead of the caster.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class ShockRune : Spell
	{
		public ShockRune()
		{
			cost=60;
			SetFields(CharlieText.magic_shockrune,CharlieText.magic_shockrune_desc,100,1,5);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// The shift happens before the ground lookup, so the height matches the rune's own
			// spot.
			location+=new Vector3((face==1? 1:-1)*500,0,0);
			location.Z=Game1.Map().GetGround(location);
			// Velocity is (±400, 0, -600), signed by face.
			Game1.pMan.AddParticle(ParticleCatalog.SHOCK_RUNE,new Vector3(location.X,location.Y,location.Z),new Vector3(face==1? 1:-1,0,-1)*new Vector3(400,0,600),1,0,0,ID);
		}
	}
}
