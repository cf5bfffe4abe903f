/*
 * Ice spike that sits on the ground for 5 units of life. While frame is above 0.2, each update
 * checks every character that exists, is on a different team from the owner and is in
 * STATE_GROUND, within ±40 X and ±30 Y. A hit damages and debuffs that character using the owner's
 * GetAwesomeAttack, plays a sound, spawns an ICE_SMASH and drops frame to 0.2, which ends hit
 * checks and starts the fade. p.owner must be a valid index into Game1.character.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;
using MapEdit;
using CharlieWin.character;
using CharlieWin.sfx;

namespace CharlieWin.particles.particles {
	public class IceSpike : BaseParticle {
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.traj=traj;
			p.size=size;
			p.rotation=Rand.GetRandomFloat(-0.1f,0.1f);
			p.owner=owner;
			p.frame=5;
			p.draw = 0;
			p.flags = Rand.GetRandomInt( 121, 124 );
			// Z is snapped to ground + 16 once, at spawn.
			p.loc.Z = Game1.Map().GetGround( p.loc ) + 16;
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p) {
			float frameTime = Game1.frameTime;
			
			frameTime = Particle.AdjustFrameTime( frameTime, p );
			p.frame-=frameTime;
			
			// The frame test is done once, before the loop. Every character in range during the
			// hit update is still hit, even after frame is set to 0.2.
			if( p.frame > 0.2f) {
				// check for hits
				for( int i = 0; i < Game1.character.Length; i++ ) {
					if( Game1.character[i].exists &&
						Game1.character[i].team != Game1.character[p.owner].team &&
						Game1.character[i].state == Character.STATE_GROUND ) {
						Vector3 diff = Game1.character[i].loc - p.loc;
						
						if( diff.X > -40 && diff.X < 40 && 
							diff.Y > -30 && diff.Y < 30 ) {
							
							Game1.character[i].Damage( Game1.character[p.owner].stats.GetAwesomeAttack(), Game1.character[p.owner], 10, 50 );
							Game1.character[i].Debuff( 15, 1, p.owner, Game1.character[p.owner].stats.GetAwesomeAttack() );
							Sound.PlaySnd( Sound.Category.FX, "elec" );
							Game1.pMan.AddParticle(ParticleCatalog.ICE_SMASH, p.loc+Rand.GetRandomVec3(0,0,0,0,10,80), 
						                 new Vector3(), 3, 0, 0, p.owner );
							// Setting frame to 0.2 stops hit checks from the next update on and
							// leaves 0.2 units for the fade below.
							p.frame = 0.2f;
						}
					}
				}
			}
			
			if (p.frame <= 0)
				p.exists = false;
		}
		
		public override void Draw(Particle p, float brite) {
			
			SheetEdit.TextureSheet.XTexture tex = Game1.drawMgr.GetSpritesTexture();
			SheetEdit.TextureSheet.XSprite sprite = tex.cell[p.flags];
			
			float heightScale = 1;
			
			// The spike rises during the first 0.1 of life. For example, at frame 4.95 heightScale
			// is 0.5, and both the source rectangle height and the vertical scale follow it.
			if( p.frame > 4.9f) {
				heightScale = (5-p.frame)*10;
			}
			
			Vector2 scale = new Vector2(1,heightScale);
			
			float fade = 1;
			// The spike fades linearly over the last 0.2 of life.
			if( p.frame < 0.2f ) {
				fade = p.frame * 5;
			}
			
			SpriteTools.sprite.Draw(tex.GetTexture(),
				ScrollManager.GetScreenLoc(p.loc, 0),
				new Rectangle( sprite.srcRect.X, sprite.srcRect.Y, sprite.srcRect.Width, (int)(heightScale*sprite.srcRect.Height/2) ),
				new Color(1,1,1,fade),
				p.rotation,
				new Vector2((float)sprite.srcRect.Width/2,(float)sprite.srcRect.Height/2*heightScale),
				scale*ScrollManager.cannedDepth[0]*p.size, SpriteEffects.None, 1);
			// A second sprite, squashed to 0.3 of its height, is drawn at the same point and grows
			// with heightScale.
			DrawFromTexture(p.loc, 14, new Vector2(1,1)*p.size*scale.Y*new Vector2(1,0.3f), p.rotation, 1, 1,1, fade );
		}
	}
}
