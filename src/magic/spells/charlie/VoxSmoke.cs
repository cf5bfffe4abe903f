/*
 * A continuous spell with hard-coded name and description strings. Each ContinuousMagic call emits
 * one particle of type TOTAL_PARTICLES, owned by the caster.
 */
using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

using Microsoft.Xna.Framework;


namespace CharlieWin.magic.spells.charlie
{
	public class VoxSmoke : Spell
	{
		public VoxSmoke()
		{
			cost=35;
			SetFields("Smoker","Blow a puff of smoke at your enemies",50,0,0);
		}

		public override void ContinuousMagic(Vector3 location,int face,int ID)
		{
			// When the caster's grabbedBy is above -1, Z drops by a further 300, so a drawn -90
			// becomes -390. X follows face as in the other vox spells.
			Game1.pMan.AddParticle(ParticleCatalog.TOTAL_PARTICLES,location,new Vector3((face==1? 500:-500)*Rand.GetRandomFloat(2,2.1f),Rand.GetRandomFloat(-10,10),
            Rand.GetRandomFloat(-100,-80)+(Game1.character[ID].grabbedBy>-1?-300:0)),1,0,0,ID);
		}
	}
}
