/*
 * Moves a spawn marker across level ground and, when its timer runs out, turns it into a punkimp
 * minion for its owner. Init pins the marker to the ground. Each Update runs 16 substeps, and each
 * substep advances the position and the timer by a full frameTime. A step is undone if it would
 * change ground height or hit a collision. At expiry the first free character slot from 4 upward
 * gets the minion. If no slot is free, the marker simply disappears.
 */
using Microsoft.Xna.Framework;

namespace CharlieWin.particles.particles.specials
{
    public class GitImpSpawn : BaseParticle
    {
        
        public override void Init( Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner )
        {
            p.loc = loc;
            p.traj = traj;
            p.owner = owner;
            // The lifetime is taken from the particle's current size field, not from the size
            // argument.
            p.frame = p.size;
            p.draw = 0;
            
            p.loc.Z = Game1.Map().GetGround( p.loc );
            
            base.Init( p, loc, traj, size, rotation, flags, owner );
        }
        
        public override void Update( Particle p )
        {
            
            // With 16 substeps the marker travels, and its timer runs, 16 times faster than
            // frameTime alone: frame 0.5 at a frameTime of 1/60 drains about 0.267 per Update and
            // expires on the second Update.
            for( int j = 0; j < 16; j++ )
            {
                Vector3 oldloc = p.loc;

                float z = Game1.Map().GetGround( oldloc );

                p.loc += p.traj *Game1.frameTime;

                float z2 = Game1.Map().GetGround( p.loc );

                // Refusing any step that changes ground height keeps the marker on the level it
                // started on.
                if( z2 != z || Game1.Map().TestCol( p.loc ) )
                {
                    p.loc = oldloc;
                }

                p.frame -= Game1.frameTime;
                if( p.frame <= 0 )
                {
                        
                    // Slots 0 to 3 are never used for the minion.
                    for (int i = 4; i < Game1.character.Length; i++)
                    {
                        if( !Game1.character[ i ].exists )
                        {
                            Vector3 newLoc = p.loc;
                            // z is the ground height before the last step; the step was undone if
                            // that height changed.
                            newLoc.Z = z;
                            // The new minion is put on the GoodGuys team, placed on the ground,
                            // plays its fire spawn animation, and is bound to the marker's owner.
                            Game1.character[ i ].Init( newLoc, -1, "punkimp", character.Character.Team.GoodGuys );
                            Game1.character[ i ].state = character.Character.STATE_GROUND;
                            Game1.character[ i ].cAnim.SetAnimation( "firespawn", true );
                            Game1.character[ i ].MinionInit( p.owner, true );
                            p.exists = false;
                            return;
                        }
                                
                    }

                    // No free slot was found, so nothing is spawned.
                    p.exists = false;
                    return;
                }
            }
        }
        
    }
}
