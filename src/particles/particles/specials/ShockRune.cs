/*
 * Lays down a ground rune that lasts 60 time units and shocks the first characters that step near
 * it. Each Update scans the character slots, skipping the owner, and the four player slots outside
 * ring mode. For each character inside the box, a throwaway zap particle makes one hit check, and
 * the character takes a thunder debuff scaled by the owner's stats. The rune then drops to one
 * unit of life and only fades. Draw sets 16 flickering shock bits on an ellipse, with sparks, a
 * random chance of inner bits, and glows that fade over the final unit.
 */
using System;
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.specials
{
    public class ShockRune : BaseParticle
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
			// Removal does not end this Update; the frame <= 1 check below stops the scan.
			if( p.frame < 0 )
			{
                p.exists = false;
                
			}
			
			int sp = 0;
			// Outside ring mode the scan starts at slot 4 and skips the player slots.
			if( !Game1.map.specialModeMgr.IsRingMode() )
                sp = 4;
                
			// After it fires, the rune holds at frame 1 or below and only fades.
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
                    
                // The zap only carries a hit check and is removed at once. A return of -1 means
                // nothing was added, so no check is made.
                int hitIdx = Game1.pMan.AddParticle( ParticleCatalog.GITZAP, Game1.character[I].loc + new Vector3( 0, 0, 50 ), new Vector3( Rand.CoinToss( 0.5f ) ? 100 : -100, 0, 0), 1, 0, 0, p.owner );
	            if( hitIdx > -1 )
	            {
		            HitManager.CheckHit( Game1.pMan.particle[ hitIdx ] );
		            Game1.pMan.particle[ hitIdx ].exists = false;
	            }

	            // Game1.character[p.owner] is read, so the owner must be a valid slot.
	            Game1.character[I].Debuff( ClothesEdit.clothes.ClothesAttribs.AttribSpecial.ATTACK_THUNDER, 10, p.owner, Game1.character[ p.owner ].stats.GetAwesomeAttack() * 20 );

				// The loop goes on, so every character in range on this frame is shocked.
				p.frame = 1;
                
			}
        }
        
        public override void Draw( Particle p, float brite )
        {
            int mul = 7;
            // br starts as the fractional part of frame. It is folded below to a triangle with its
            // peak at 0.5: frame 12.3 gives 0.3, and 12.8 gives 0.2.
            float br = p.frame - ( int )p.frame;
            int sp = Rand.GetRandomInt( 1, 4 );
            
            for( int I = 0; I < 16; I++ )
            {

                if( br > 0.5f )
                    br = 1 - br;

                // One random shock sprite from ShockBit0 to ShockBit3 for each of the 16 bits.
                int tx = Rand.GetRandomInt( ( int )ParticleSprites.ShockBit0, ( int )ParticleSprites.ShockBit3 + 1 );
                
                Vector3 rp = p.loc;

                // Bits are spaced evenly around an ellipse of 175 units in X (7 * 25) and 70 units
                // in Y (7 * 10).
                float f = I / 16.0f * ( float )Math.PI * 2;
                float pos = ( float )Math.Cos( f ) * mul * 25;
                rp.X += pos;
                rp.Y += ( float )Math.Sin( f ) * mul * 10;

                float sc = ( float )Math.Sin( f );
                if( sc < 0 )
                    sc = -sc;
                // Width ranges from 0.5 at the sides to 1 at the top and bottom of the ellipse.
                sc = 0.5f + sc * 0.5f;
                
                DrawFromTexture( rp, tx, 
                    new Vector2( sc, 0.2f ), 
                    f + ( float )Math.PI * 0.5f, br * 0.5f, br * 0.5f, br, 1 );
                
                // About one bit in ten is also drawn at the centre of the rune, with a doubled
                // third colour argument.
                if( Rand.CoinToss( 0.1f ) )
                {
                    DrawFromTexture( p.loc, tx, 
                        new Vector2( sc, 0.2f ), 
                        f + ( float )Math.PI * 0.5f, br * 0.5f, br * 0.5f, br * 2, 1 );
                }
                
                
                // The random sp shifts which quarter of the bits get sparks, so the spark
                // positions change from one draw to the next.
                if( ( I + sp ) % 4 != 0 )
                    continue;

                // Sparks point up and lean by their X offset: at pos 175 they lean a further
                // -0.875 radians.
                DrawFromTexture( rp, Rand.GetRandomInt( ( int )ParticleSprites.Spark0, ( int )ParticleSprites.Spark2 + 1 ),
                    new Vector2( sc, sc ) * 0.5f , 
                    -( float )Math.PI * 0.5f + pos * -0.005f, 
                    br * 0.5f * 2, br * 0.5f * 2, br * 2, 1 );
                
            }
            
            // Glows hold at 0.2 until the final unit of life, then fade to zero with frame.
            float glowBr = p.frame;
            
            if( glowBr > 1 )
                glowBr = 1;
                
            glowBr *= 0.2f;
            
            Game1.map.glowMgr.Add( MapEdit.glows.GlowMgr.GLOW_FLOOR, 
                ScrollManager.GetScreenLoc( new Vector3( p.loc.X, p.loc.Y, Game1.Map().GetGround( p.loc ) ), 1 ), 
                0.3f * glowBr, 
                0.5f * glowBr, 
                1f * glowBr, 
                0.60f, -1 );
            
            Game1.map.glowMgr.Add( MapEdit.glows.GlowMgr.GLOW_NORMAL, 
                ScrollManager.GetScreenLoc( p.loc, 1 ), 
                0.3f * glowBr, 
                0.5f * glowBr, 
                1f * glowBr, 
                0.40f, -1 );
        }
        
    }
}
