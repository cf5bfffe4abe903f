/*
 * Drives a spinning comet that falls until it passes below the ground, then explodes. While it
 * flies it keeps the camera brightened and shaking, and about 30 times per unit of frame it plays
 * a sound and leaves a smoke or sparkle trail. On impact it hurts through its owner's character,
 * sets off an explosion, and drops money and quake particles around the point of impact. Draw
 * stacks eight counter-rotating layers and adds flickering glows sized by p.size.
 */
using CharlieWin.sfx;
using MapEdit;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.specials
{
    //## Particle like object that moves mostly in one direction
    public class Comet : BaseParticle
    {
        
        /// <summary>
        /// rDir is +1 or -1 so that the spin follows the horizontal direction of travel: a zero
        /// traj.X counts as leftward.
        /// </summary>
        public override void Init( Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner )
        {
            
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = Rand.GetRandomFloat( 0, 6.28f );
            p.flags = Rand.GetRandomInt( 52, 56 );
            p.owner = owner;
            // frame starts at 5; Update compares it before and after base.Update to pace the
            // trail.
            p.frame = 5;
            p.draw = 0;

            p.rDir = p.traj.X > 0 ? 1 : -1;
            
            base.Init( p, loc, traj, size, rotation, flags, owner );
        }
        
        public override void Update( Particle p )
        {
            float oldFrame = p.frame;
            
            p.rotation += p.rDir * Game1.frameTime;
            
             base.Update( p );

            Game1.camMgr.fxBrite[7].Set();
            QuakeManager.SetQuake( 0.5f );

            // Impact happens once the comet is below the ground height at its X/Y. p.owner must
            // index a valid character, because it supplies the attacker for the explosion damage.
            if( p.loc.Z < Game1.Map().GetGround( p.loc ) )
            {
            
                HitManager.MakeExplodeHurt( Game1.character[ p.owner ], p );
                
                Game1.pMan.MakeExplode( p.loc + new Vector3( 0, 0, 50 ) );
                Game1.camMgr.fxBrite[ 3 ].Set();

                // Four rounds, each adding one money particle high above the impact (1000 to 1500
                // up) that falls fast, and one quake particle 500 up.
                for( int I = 0; I < 4; I++ )
                {
                    Game1.pMan.AddParticle( ParticleCatalog.MONEY,
                        p.loc + Rand.GetRandomVec3( -800, 800, -400, 400, 1000, 1500 ),
                        Rand.GetRandomVec3( -500, 500, -100, 100, 0, -5000 ),
                        1, 0, 0, p.owner );

                    Game1.pMan.AddParticle( ParticleCatalog.QUAKE,
                        p.loc + Rand.GetRandomVec3( -800, 800, -300, 300, 500, 500 ),
                        new Vector3(), 1, 1, 0, p.owner );
                }

                // After removal the rest of this Update still runs, so a trail puff can still be
                // added on the impact frame.
                p.exists = false;
                
            }

            // Trail pacing: the trail only fires when frame * 30 crosses an integer. Frame 4.99 to
            // 4.97 gives 149.7 to 149.1, both 149, so nothing is added.
            if( ( int )( oldFrame * 30 ) == ( int )( p.frame * 30 ) )
                return;
            
            Sound.PlaySpre( 4 );

            // 85% of the ticks add smoke; the rest add a sparkle.
            if( Rand.CoinToss( 0.85f ) )
            {
                Game1.pMan.AddParticle( ParticleCatalog.SMOKE, p.loc + Rand.GetRandomVec3( -50, 50, -25, 25, -25, 25 ),
                    Rand.GetRandomVec3( -50, 50, -50, 50, 0, 100 ),
                    Rand.GetRandomFloat( 2, 3 ), 0, 0, -1 );
                return;
                
            }
            
            // Sparkles start at p.loc - traj * 0.1, the point the comet passed a tenth of a time
            // unit earlier, raised 10 to 30 units.
            Game1.pMan.AddParticle( ParticleCatalog.SPARKLE,
                p.loc - p.traj * 0.1f + Rand.GetRandomVec3( -10, 10, -10, 10, 10, 30 ),
                Rand.GetRandomVec3( -50, 50, -50, 50, 0, 200 ),
                Rand.GetRandomFloat( 0.5f, 1 ), 0, 0, -1 );
        }

        public override void Draw( Particle p, float brite )
        {
            // Rerolled on every draw; the value set in Init is not kept.
            p.flags = Rand.GetRandomInt( 27, 31 );
            
            float br = 1;

            for( int I = 0; I < 8; I++ )
            {

                // Sprite indices 27 to 30, each used by two consecutive layers.
                int t = I / 2 + 27;

                // Even layers use full colour arguments and turn with the spin; odd layers get
                // zero colour arguments and turn the other way. Each layer is offset by its index
                // in radians.
                br = I % 2 == 0 ? 1 : 0;
                DrawFromTexture( p.loc, t, new Vector2( 1, 1 ), 
                    p.rotation * ( I % 2 == 0 ? 1 : -1 ) + I, 
                    br * 0.4f, br * 0.5f, br, 1 );
                
            }
            
            // A random strength on each draw makes both glows flicker.
            br = Rand.GetRandomFloat( 0.25f, 0.5f );
            
            Game1.map.glowMgr.Add( MapEdit.glows.GlowMgr.GLOW_FLOOR, 
                ScrollManager.GetScreenLoc( new Vector3( p.loc.X, p.loc.Y, Game1.Map().GetGround( p.loc ) ), 1 ), 
                0.05f * br, 
                0.07f * br, 
                0.10f * br, 
                0.40f * p.size, -1 );
            
            Game1.map.glowMgr.Add( MapEdit.glows.GlowMgr.GLOW_NORMAL, 
                ScrollManager.GetScreenLoc( p.loc, 1 ), 
                0.05f * br, 
                0.07f * br, 
                0.10f * br, 
                0.60f * p.size, -1 );
        }
        
    }
}
