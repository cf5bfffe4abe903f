/*
 * Places a stationary QUAKE particle on the ground 500 units ahead of the caster.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class Quake : Spell
	{
		public Quake()
		{
			cost=120;
			SetFields(CharlieText.magic_quake,CharlieText.magic_quake_desc,50,2,3);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// Ground height is sampled at the cast point before the forward shift, so the quake
			// sits at the caster's ground level.
			location.Z=Game1.Map().GetGround(location);
			Game1.pMan.AddParticle(ParticleCatalog.QUAKE,new Vector3(location.X,location.Y,location.Z)+new Vector3((face==1? 1:-1)*500,0,0),new Vector3(),1,0,0,ID);
		}
	}
}
