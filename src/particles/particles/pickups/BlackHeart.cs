/*
 * Places a pickup that floats and bobs above its spawn point for 20 time units and can be
 * collected by any existing GoodGuys character among the first four character slots. Init fixes
 * the lifetime and clears the motion. Each Update looks for a collector; a pickup sets the frame
 * to 0.5, sprays glints, plays sound and screen effects, and curses every ordinary enemy.
 * Otherwise it runs a random blink timer kept in rotation and rDir, which Draw reads to choose the
 * sprite and to pulse the scale. Draw fades the sprites in and out and adds glows and a lens
 * flare.
 */
using System;
using CharlieWin.sfx;
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CharlieWin.particles.particles.pickups
{
    public class BlackHeart : BaseParticle
    {
        
        /// <summary>
        /// Ignores the passed trajectory, owner and rotation: the heart never moves and belongs to
        /// no one.
        /// </summary>
        public override void Init( Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner )
        {
            
            p.loc = loc;
            p.traj = new Vector3();
            p.flags = 159;
            p.owner = -1;
            // frame is the remaining life; Update counts it down and Draw fades against it.
            p.frame = 20;
            // A rotation of 0 makes the first Update roll a blink timer at once.
            p.rotation = 0;
            p.rDir = 0;
            
            base.Init( p, loc, traj, size, rotation, flags, owner );
        }
        
        public override bool NetCheck(  int type, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner )
        {
            return SyncedNetCheck( type, loc, traj, size, rotation, flags, owner );
        }
        
        public override void Update( Particle p )
        {
            // Pickup only works between 0.5 and 19.5: the first half unit is the fade-in, and
            // after a pickup frame is exactly 0.5, which fails this test, so it cannot be
            // collected twice.
            if( p.frame < 19.5f && p.frame > 0.5f )
            {
                for( int I = 0; I < 4; I++ )
                {
                    if( !Game1.character[ I ].exists )
                        continue;

                    if( Game1.character[ I ].team != character.Character.Team.GoodGuys )
                        continue;
	
                    Vector2 diff = new Vector2( Game1.character[ I ].loc.X - p.loc.X, Game1.character[ I ].loc.Y - p.loc.Y );

			        // Square catch box of 50 units each way in X and Y; height is ignored.
			        if( diff.X > -50 && diff.X < 50 && diff.Y > -50 && diff.Y < 50 )
			        {
			            for( int j = 0; j < 10; j++ )
			            {
                
                            // Each glint is owned by the collecting slot I.
                            Game1.pMan.AddParticle( ParticleCatalog.TREASURE_GLINT,
                                p.loc + new Vector3( 0, 0, 100 ) + Rand.GetRandomVec3( -50, 50, 0, 50, 0, 50 ),
                                Rand.GetRandomVec3( -100, 100, 0, 100, 0, 100 ), Rand.GetRandomFloat( 1, 2 ), 0, 3, I );
                
                        }

                        // Half a unit of life remains. Draw's sprite brightness (frame - 0.5) * 4
                        // is then at or below zero, so only the glows fade out.
                        p.frame = 0.5f;
                        Sound.PlaySnd( Sound.Category.FX, "blackheart" );
						QuakeManager.SetQuake( 1 );
                        Game1.camMgr.fxBrite[ 2 ].Set();
                        Game1.camMgr.fxBrite[ 5 ].Set();

                        // Starts at slot 4 so the player slots are never cursed; bosses,
                        // minibosses, elites, boats and minions are spared.
                        for( int k = 4; k < Game1.character.Length; k++ )
                            if( Game1.character[ k ].exists && !Game1.character[ k ].boss && !Game1.character[ k ].miniboss && !Game1.character[ k ].elite 
                                && !Game1.character[ k ].isBoat && Game1.character[ k ].team != character.Character.Team.GoodGuys && !Game1.character[ k ].minion )
                            {
								
                                Game1.character[ k ].buffs.SetBuff( character.CharBuffs.DEBUFF_CURSED, Rand.GetRandomFloat( 8, 10  ) );
                            }

						// Returning skips the timer and frame countdown for this frame only.
						return;
			        }
                }
            }
            
            // rotation is a countdown to the next blink, not an angle.
            p.rotation -= Game1.frameTime;
            if( p.rotation <= 0 )
            {
                p.rotation += Rand.GetRandomFloat( 1, 3 );
                // rDir keeps the starting value of the new countdown, so Draw can tell how long
                // ago it was reset.
                p.rDir = p.rotation;
                p.flags = Rand.GetRandomInt( 158, 161 );
            }
            
            // Once frame reaches zero, the particle is removed.
            p.frame -= Game1.frameTime;
            if( p.frame <= 0 )
            {
                p.exists = false;
            }
        }
        
        public override void Draw( Particle p, float brite )
        {
            // Bobs 90 units above the ground point, swinging 30 units either way as frame changes.
            Vector3 addLoc = new Vector3( 0, 0, 90 + ( float )Math.Sin( p.frame * 2 ) * 30 );

            // Fade-out: frame 0.75 gives 1, 0.625 gives 0.5 and 0.5 gives 0; larger values clamp
            // to 1.
            float br = ( p.frame - 0.5f ) * 4;

            if( br > 1 )
                br = 1;
                
            // Fade-in over the first half unit: frame 19.75 gives br 0.5.
            if( p.frame > 19.5f )
                br = ( 20 - p.frame ) * 2;
                
            Vector2 scale = new Vector2( 1, 1 );

            int t = p.flags;

            // Sprite 161 shows in the last 0.2 of each countdown, otherwise sprite 158; the value
            // set in p.flags is replaced here.
            t = p.rotation < 0.2f ? 161 : 158;

            if( p.rotation > p.rDir - 0.12f )
            {
                float m = 0;
                
                // Triangular pulse over the first 0.12 after a reset, peaking at 0.06. With rDir
                // 2: rotation 1.95 gives m 0.05 and scale (1.05, 1.10); rotation 1.91 gives m
                // 0.03.
                m = p.rotation > p.rDir - 0.06f ? p.rDir - p.rotation : p.rotation - ( p.rDir - 0.12f );

                if( m > 0 )
                {
                    scale.X += m;
                    scale.Y += m * 2;
                }
            }
            
            // Flip is chosen by the parity of the integer X, so it stays fixed while the heart
            // stays still.
            bool flipx = ( int )p.loc.X % 2 == 0;
            
            if( br > 0 )
            { 
                DrawFromTexture( p.loc + addLoc, ( int )ParticleSprites.Explode2, scale * 1.5f, 
                    0, 1, 0, 1, br, flipx ? SpriteEffects.None : SpriteEffects.FlipHorizontally );
                
                DrawFromTexture( p.loc + addLoc, ( int )ParticleSprites.CircleShadow, scale * 0.6f, 
                    0, 0, 0, 0, br, flipx ? SpriteEffects.None : SpriteEffects.FlipHorizontally );
                
                // Sprite 158 jitters by up to 2 units in each axis.
                DrawFromTexture( p.loc + addLoc + ( t == 158 ? Rand.GetRandomVec3( -1, 1, -1, 1, -1, 1 ) * 2 : new Vector3() ), t, scale * 0.6f, 
                    0, 1, 1, 1, br, flipx ? SpriteEffects.None : SpriteEffects.FlipHorizontally );
            }
            
            Vector2 scLoc = ScrollManager.GetScreenLoc( p.loc + addLoc, 0 );
            
            // Glows and flare run at full strength until the last half unit, then fade with frame
            // * 2.
            float pfr = p.frame * 2;
            if( pfr > 1 )
                pfr = 1;
                
            Game1.map.glowMgr.Add( MapEdit.glows.GlowMgr.GLOW_NORMAL, 
                scLoc, 
                0.2f * pfr, 
                0.01f * pfr, 
                0.2f * pfr, 1, -1 );

            Game1.map.glowMgr.Add( MapEdit.glows.GlowMgr.GLOW_FLOOR, 
                ScrollManager.GetScreenLoc( new Vector3( p.loc.X, p.loc.Y, Game1.Map().GetGround( p.loc ) ), 0 ), 
                0.2f * pfr, 
                0.01f * pfr, 
                0.2f * pfr, 0.4f, -1 );
                
            Game1.lensFlareDraw.AddLensFlare( scLoc, 0.5f * pfr, 0.1f * pfr, 0.5f * pfr, 1 );
        }
        
    }
}
