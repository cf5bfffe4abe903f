/*
 * Spins a safety pin sprite around its owner on an ellipse for 10 time units, rebuilding its
 * position from the owner's location on every Update. flags sets its starting angle in steps of 60
 * degrees, so several pins can be spaced around the owner. Every third of a unit the spin speed in
 * rDir is rerolled. High speeds also jitter the position. A successful hit check removes the pin.
 * Draw renders one cell of the weapons texture centred on the pin.
 */
using System;
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles.specials
{
    public class SafetyPinShield : BaseParticle
    {
        
        public override void Init( Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner )
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.owner = owner;
            p.frame = 10;
            p.draw = 0;
            p.rotation = Rand.GetRandomFloat( 0, ( float )Math.PI * 2 );
            p.flags = flags;
            p.rDir = Rand.GetRandomFloat( 2, 30 );
            
            base.Init( p, loc, traj, size, rotation, flags, owner );
        }
        
        public override void Update( Particle p )
        {
            float oldFrame = p.frame;
            
            // ft is the frame time after the particle adjustment; both the spin and the lifetime
            // use it.
            float ft = Particle.AdjustFrameTime( Game1.frameTime, p );
            // Angle = flags/6 of a turn plus frame * 8. The orbit is 200 units wide in X, 100 in
            // Y, and 100 units up. Example: flags 3 starts half a turn from flags 0.
            p.loc = Game1.character[ p.owner ].loc + 
                new Vector3(
                    ( float )Math.Cos( p.flags / 6.0f * ( float )Math.PI * 2 + p.frame * 8 ) * 200,
                    ( float )Math.Sin( p.flags / 6.0f * ( float )Math.PI * 2 + p.frame * 8 ) * 100,
                    100 );

            p.rotation -= ft * p.rDir;
            
            if( p.rotation < ( float )Math.PI * 2 )
                p.rotation += ( float )Math.PI * 2;
            
            // traj points along the owner's facing before the hit check, rather than along the
            // orbit.
            p.traj = new Vector3( Game1.character[ p.owner ].face == 1 ? 1 : -1, 0, 0 );
            
            if( HitManager.CheckHit( p ) )
			    p.exists = false;
            
            // The jitter lasts one frame only, because the position is rebuilt from the owner on
            // the next Update.
            if( p.rDir > 10 )
                p.loc += Rand.GetRandomVec3( -15, 15, -15, 15, 0, 0 );
            
            p.frame -= ft;
            if( p.frame < 0 )
                p.exists = false;
            
            // Rerolls only when frame * 3 crosses an integer, which is three times per unit of
            // life.
            if( ( int )( oldFrame * 3 ) == ( int )( p.frame * 3 ) )
                return;
            
            p.rDir = Rand.GetRandomFloat( 2, 30 );
            
            // About one reroll in five picks a fast spin of 30 to 60, which also turns on the
            // jitter above.
            if( Rand.CoinToss( 0.2f ) )
            {
                p.rDir = Rand.GetRandomFloat( 30, 60 );
            }
        }
        
        public override void Draw( Particle p, float brite )
        {
            
            // Cell 90's source rectangle also supplies the centre of rotation, at half its width
            // and height.
            Rectangle rect = Game1.drawMgr.GetWeaponsTexture().cell[ 90 ].srcRect;
            SpriteTools.sprite.Draw( Game1.drawMgr.GetWeaponsTexture().GetTexture(), ScrollManager.GetScreenLoc( p.loc, 0 ), rect, 
                Color.White, p.rotation, new Vector2( ( float )rect.Width, ( float )rect.Height ) * 0.5f, ScrollManager.cannedDepth[ 0 ] * 0.45f, SpriteEffects.None, 1 );
            
            base.Draw( p, brite );
        }
        
    }
}
