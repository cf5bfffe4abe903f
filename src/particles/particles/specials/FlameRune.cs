/*
 * Lays down a ground rune that lasts 60 time units and burns the first characters that step near
 * it. Each Update scans the character slots, skipping the owner, and the four player slots outside
 * ring mode. For each character inside the box, a throwaway flame particle makes a single hit
 * check, and the character takes a fire debuff scaled by the owner's stats. The rune then drops to
 * one unit of life and only fades. Draw shows two pulsing rings half a cycle apart.
 */
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.specials
{
    public class FlameRune : BaseParticle
    {
        
        public override void Init( Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner )
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat( 0, 6.28f );
            p.flags = Rand.GetRandomInt( 52, 56 );
            p.owner = owner;
            p.frame = 60;
            // rotation and flags are rolled here but nothing in Update or Draw reads them.
            p.draw = 1;
            
            base.Init( p, loc, traj, size, rotation, flags, owner );
        }
        
        public override void Update( Particle p )
        {
            
            p.frame -= Game1.frameTime;
			// Removal does not end this Update, but the frame <= 1 check below stops the scan.
			if( p.frame < 0 )
			{
                p.exists = false;
                
			}
			
			int sp = 0;
			// Outside ring mode, slots 0 to 3 are skipped.
			if( !Game1.map.specialModeMgr.IsRingMode() )
                sp = 4;
                
			// Once the rune has fired it holds at frame 1 or below and only fades out.
			if( p.frame <= 1 )
			    return;
			    
			for( int I = sp; I < Game1.character.Length; I++ )
			{
			    if( !Game1.character[I].exists )
			        continue;
			        
			    if( I == p.owner )
                    continue;
                    
                Vector3 diff = Game1.character[I].loc - p.loc;

                // Hit box of 100 units in X and 60 units in Y; height is ignored.
                if( diff.X <= -100 || diff.X >= 100 || diff.Y <= -60 || diff.Y >= 60 )
                    continue;
                    
                // The flame exists only to carry a hit check; it is removed straight after. A
                // return of -1 means no particle was added, and no check is made.
                int hitIdx = Game1.pMan.AddParticle( ParticleCatalog.GITFLAME, Game1.character[I].loc + new Vector3( 0, 0, 50 ), new Vector3( Rand.CoinToss( 0.5f ) ? 100 : -100, 0, 0), 1, 0, 0, p.owner );
	            if( hitIdx > -1 )
	            {
		            HitManager.CheckHit( Game1.pMan.particle[ hitIdx ] );
		            Game1.pMan.particle[ hitIdx ].exists = false;
	            }
	            
	            // Game1.character[p.owner] is read, so the owner must be a valid slot.
	            Game1.character[I].Debuff( ClothesEdit.clothes.ClothesAttribs.AttribSpecial.ATTACK_FIRE, 10, p.owner, Game1.character[ p.owner ].stats.GetAwesomeAttack() * 20 );

				// The loop goes on, so every character in range on this frame is hit, not only the
				// first.
				p.frame = 1;
                
			}
        }
        
        public override void Draw( Particle p, float brite )
        {
            float a = 1;
            
            // Fade-in over the first half unit and fade-out over the last half unit.
            if( p.frame > 59.5f )
                a = ( 60 - p.frame ) * 2;

            if( p.frame < 0.5f )
                a = p.frame * 2;
                
            for( int I = 0; I < 2; I++ )
            {

                float fr = p.frame;

                fr += I * 0.5f;

                // Reduces fr to the range (0, 1]: frame 10.3 gives 0.3 for ring 0 and 0.8 for ring
                // 1.
                while( fr > 1 )
                    fr -= 1;

                float br = 1;

                // Each ring brightens over its first quarter and dims over its last: fr 0.8 gives
                // br 0.8.
                if( fr < 0.25f )
					br = fr * 4;

                if( fr > 0.75f )
					br = ( 1 - fr ) * 4;
					
				br *= a;
				
			    // As frame falls, fr falls, so each ring shrinks from 2.5 to 1.25 times the depth
			    // scale and then restarts.
			    Game1.drawMgr.GetSpritesTexture().Draw( ScrollManager.GetScreenLoc( p.loc + new Vector3( 0, 0, 0 ), 0 ),
				145,
				new Vector2( 1, 1 ) * ScrollManager.cannedDepth[ 0 ] * ( 1 + fr ) * 1.25f,
				0,
				1 * br,
				0.1f * br,
				0 * br,
				1
				);
                
            }

        }
        
    }
}
