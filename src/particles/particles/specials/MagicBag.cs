/*
 * Shows a bag that fades in, then throws random weapon pickups from its position, and fades out
 * over five time units. flags selects the kind of weapon: GUNS or HARDWARE. Update throws one
 * weapon each time the frame crosses a half unit between 4 and 1, and sets rotation to 0.4. Draw
 * uses that value to squash and drop the coin sprite, and it then relaxes as rotation drains.
 */
using System;
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.specials
{
    public class MagicBag : BaseParticle
    {
        
        /// <summary>
        /// Values for flags; any other value leaves weaponId at 0.
        /// </summary>
        public const int GUNS = 0;
        public const int HARDWARE = 1;

        public override void Init( Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner )
        {
            p.loc = loc;
            p.traj = traj;
            p.frame = 5;
            p.flags = flags;
            p.exists = true;
            p.draw = 0;
            p.owner = owner;
            p.rotation = 0;
            
            base.Init( p, loc, traj, size, rotation, flags, owner );
        }
        
        public override void Update( Particle p )
        {
            float oldFrame = p.frame;
            
            base.Update( p );
            
            // rotation is reused as the coin bounce timer and can end slightly below zero.
            if( p.rotation > 0 )
                p.rotation -= Game1.frameTime;

            // Throws only while frame is strictly between 1 and 4.
            if( p.frame >= 4 || p.frame <= 1 )
                return;
            
            // One throw per half-unit crossing. If frame falls steadily from 5, throws happen at
            // 4, 3.5, 3, 2.5, 2 and 1.5, which makes six weapons.
            if( ( int )( p.frame * 2 ) == ( int )( oldFrame * 2 ) )
                return;
            
            int weaponId = 0;

            p.rotation = 0.4f;
            switch( p.flags )
            {
                
                case GUNS:
                    weaponId = Game1.weapons.GetRandomGun();
                    break;
                    
                case HARDWARE:
                    weaponId = Game1.weapons.GetRandomHardware();
                    break;
                    
            }
            
            // The weapon id travels in the flags argument; the launch sends it upward by 400 to
            // 1400 with a random sideways spread.
            int part = Game1.pMan.AddParticle( ParticleCatalog.WEAPON, p.loc,
                 Rand.GetRandomVec3( -200, 200, -200, 200, 400, 1400 ), 0, 0, weaponId, p.owner );
            
            // A negative index means no particle was added.
            if( part < 0 )
                return;
            
            // The new pickup starts with the catalog's hp and ammo for that weapon.
            Game1.pMan.particle[ part ].hp = Game1.weapons.catalog[ weaponId ].hp;
            Game1.pMan.particle[ part ].ammo = Game1.weapons.catalog[ weaponId ].ammo;
        }
        
        public override void Draw( Particle p, float brite )
        {
            float br = 1;

            // Fades in over the first quarter unit (frame 4.875 gives 0.5) and fades out over the
            // last unit.
            if( p.frame > 4.75f )
                br = ( 5 - p.frame ) * 4;
                
            if( p.frame < 1 )
                br = p.frame;
            
            DrawFromTexture( p.loc, ( int )ParticleSprites.MagicBag, new Vector2( 1, 1 ) * br * 2 * ( 1 + ( float )Math.Cos( p.frame * 3 ) * 0.1f ), 0f, 1f, 1f, 1f, p.frame * 3 );
            // At rotation 0.4 the coin sits 16 units lower and is scaled (1.2, 0.8); both return
            // to normal as rotation falls to 0.
            DrawFromTexture( p.loc + new Vector3( 0, 0, -p.rotation * 40 ), ( int )ParticleSprites.Coin, new Vector2( 1, 1 ) * br * new Vector2( 1 + p.rotation * 0.5f, 1 - p.rotation * 0.5f ), ( float )Math.Cos( p.frame * 2 ) * 0.1f, 1f, 1f, 1f, 1f );
			
			base.Draw( p, brite );
        }
        
    }
}
