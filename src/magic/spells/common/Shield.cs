/*
 * A one-shot spell that emits one SHIELD_AURA particle from the cast point, owned by the caster
 * ID.
 */
using Microsoft.Xna.Framework;


using CharlieWin.character;
using CharlieWin.magic;
using CharlieWin.particles;

namespace CharlieWin.magic.spells.common
{
	public class Shield : Spell
	{
		public Shield()
		{
			cost=45;
			SetFields(CharlieText.magic_shield,CharlieText.magic_shield_desc,50,0,2);
		}

		public override void OneShotMagic(Vector3 location,int face,int ID)
		{
			// X speed is 1000 to 1050, signed by face, with a small Y jitter and Z from -100 to
			// -80.
			Game1.pMan.AddParticle(ParticleCatalog.SHIELD_AURA,location,new Vector3((face==1? 500:-500)*Rand.GetRandomFloat(2,2.1f),Rand.GetRandomFloat(-10,10),Rand.GetRandomFloat(-100,-80)),1,0,0,ID);
		}
	}
}
