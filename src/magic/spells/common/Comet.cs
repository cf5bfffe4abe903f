/*
 * A one-shot spell that spawns a COMET particle 1000 units above the ground under the cast point.
 * The particle travels diagonally down toward the caster's facing.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class Comet : Spell
	{
		public Comet()
		{
			cost=140;
			SetFields(CharlieText.magic_comet,CharlieText.magic_comet_desc,100,5,1);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// Z is replaced by the ground height, so the drop height is measured from the terrain.
			location.Z=Game1.Map().GetGround(location);
			// Velocity is (±400, 0, -600), with the X sign taken from face.
			Game1.pMan.AddParticle(ParticleCatalog.COMET,new Vector3(location.X,location.Y,location.Z)+new Vector3(0,0,1000),new Vector3(face==1?1:-1,0,-1)*new Vector3(400,0,600),1,0,0,ID);
		}
	}
}
