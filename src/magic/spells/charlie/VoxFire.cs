/*
 * A continuous spell: each ContinuousMagic call emits one FIRE_VOX particle, owned by the caster
 * ID, aimed along the caster's facing.
 */
using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

using Microsoft.Xna.Framework;


namespace CharlieWin.magic.spells.charlie
{
	public class VoxFire : Spell
	{
		public VoxFire()
		{
			cost=40;
			SetFields(CharlieText.magic_vox_fire,CharlieText.magic_vox_fire_desc,50,1,0);
		}

		public override void ContinuousMagic(Vector3 location,int face,int ID)
		{
			// face 1 gives an X speed of 1000 to 1050. Any other face gives -1000 to -1050. Y is a
			// small jitter and Z is -100 to -80.
			Game1.pMan.AddParticle(ParticleCatalog.FIRE_VOX,location,new Vector3((face==1? 500:-500)*Rand.GetRandomFloat(2,2.1f),Rand.GetRandomFloat(-10,10),Rand.GetRandomFloat(-100,-80)),1,0,0,ID);
		}
	}
}
