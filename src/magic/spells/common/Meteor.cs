/*
 * A one-shot spell that spawns a METEOR particle 1000 units above the ground under the cast point.
 * The particle falls toward the caster's facing.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class Meteor : Spell
	{
		public Meteor()
		{
			cost=140;
			SetFields(CharlieText.magic_meteor,CharlieText.magic_meteor_desc,100,1,7);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// Snapping Z to the ground first makes the 1000 offset relative to the terrain.
			location.Z=Game1.Map().GetGround(location);
			// Velocity is (±400, 0, -600), signed by face.
			Game1.pMan.AddParticle(ParticleCatalog.METEOR,new Vector3(location.X,location.Y,location.Z)+new Vector3(0,0,1000),new Vector3(face==1?1:-1,0,-1)*new Vector3(400,0,600),1,0,0,ID);
		}
	}
}
