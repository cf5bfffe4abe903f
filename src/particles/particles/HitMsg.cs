/*
 * Shows a floating number that pops up at a point and fades out, in a style chosen by p.flags.
 * Init sets the starting motion and lifetime for each kind and ignores the traj argument. Update
 * moves the particle and counts p.frame down by Game1.frameTime until it reaches zero. Draw picks
 * a colour, a scale and text flags, then hands a number to Text.DrawDamage. That number is p.size,
 * except for FOLLOWERSUP, which shows the hp counter that Update raises, and LEVUP, which shows an
 * entry looked up from CharStats.levelUp.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SheetEdit;
using MapEdit;
using CharlieWin.debug;
using CharlieWin.sfx;
using CharlieWin.text;
using CharlieWin.player.squiddlus;
using CharlieWin.character;

namespace CharlieWin.particles.particles {
	public class HitMsg : BaseParticle {
		/// <summary>
		/// These values are read from p.flags in all three methods. Kinds with no case of their own
		/// get the default motion and colour.
		/// </summary>
		public const int NORMAL = 0;
		public const int FIRE = 1;
		public const int LIGHTNING = 2;
		public const int POISON = 3;
		public const int ACID = 4;
		public const int WOUND = 5;
		public const int HEALTH = 6;
		public const int MPUP = 7;
		public const int FOLLOWERSUP = 8;
		public const int LEVUP = 9;
		public const int ICE = 10;
		public const int DARK_FIRE = 11;
		
		public override void Init(Particle p, Vector3 loc, Vector3 traj, float size, float rotation, int flags, int owner) {
			p.loc=loc;
			p.flags=flags;
			// p.frame is the remaining life. LEVUP raises it to 2 further down, so that kind lasts
			// twice as long.
			p.frame=1f;
			p.size=size;
			// Only FOLLOWERSUP uses hp. Update raises it toward p.size, and Draw shows it as the
			// number.
			p.hp=1;
			
			switch (p.flags) {
			case LEVUP:
			case FOLLOWERSUP:
			case HEALTH:
				// These pickup messages rise straight up at a steady speed and are not affected by
				// gravity in Update.
				p.traj=new Vector3(0,0,100);
				break;
			case FIRE:
				// The X range is biased to one side (-400 to 200). Update draws from the same
				// range again every half unit of life.
				p.traj=Rand.GetRandomVec3(-400,200,-200,300,0,400);
				break;
			case POISON:
				// The start point is jittered so that poison numbers which appear together don't
				// overlap, and each one rises at its own slow speed.
				p.loc+=Rand.GetRandomVec3(-50,50,0,50,0,50);
				p.traj=new Vector3(0,0,Rand.GetRandomFloat(0,200));
				break;
			default:
				// The default is a random upward toss of up to 700 in Z. Update then pulls it down
				// with gravity and bounces it off the ground.
				p.traj=Rand.GetRandomVec3(-300,300,-200,300,0,700);
				break;
			}
			
			switch( p.flags ){
			case FIRE:
				p.draw=1;
				// rDir is a random value from 0 to 1. Draw uses it as one colour channel, so each
				// number gets its own shade.
				p.rDir=Rand.GetRandomFloat(0,1);
				break;
			case ACID:
				p.draw=1;
				p.rDir=Rand.GetRandomFloat(0,1);
				break;
			case LIGHTNING:
				p.draw=1;
				p.rDir=Rand.GetRandomFloat(0,1);
				break;
			
			}
			
			if (p.flags == LEVUP){
				// Draw's pop-in thresholds for LEVUP are raised by 1 (1.85 instead of 0.85) to
				// match this longer life.
				p.frame=2;
			}
			
			base.Init(p, loc, traj, size, rotation, flags, owner);
		}
		
		public override void Update(Particle p) {
			switch (p.flags){
			case FOLLOWERSUP:
				p.loc+=p.traj*Game1.frameTime;
				// Each update adds 1 + (int)size/21 to hp, capped at size; the int cast happens
				// before the division. For example, with size 42 hp goes 1, 4, 7, … 40, then 43,
				// which is capped to 42 on the 14th update.
				p.hp+=1;
				p.hp+=(int)p.size/21;
				if (p.hp > (int)p.size){
					p.hp=(int)p.size;
				}
				break;
			case POISON:
			case HEALTH:
			case LEVUP:
				p.loc+=p.traj*Game1.frameTime;
				break;
			case LIGHTNING:
				p.loc+=p.traj*Game1.frameTime;
				// Once p.frame drops below 0.8, the trajectory is replaced with a small random
				// jitter on every update, so the number hovers and shakes.
				if(p.frame < 0.8f) {
					p.traj = Rand.GetRandomVec3( -50,50, -50,50, -50,50 );
				}
				break;
			case FIRE:
				// This fires when frame*2 crosses a whole number, which happens once every half
				// unit of life. p.frame has not yet been decremented, so p.frame - frameTime gives
				// its value after this update.
				if( (int)(p.frame*2) != (int)((p.frame-Game1.frameTime)*2)){
					p.traj=Rand.GetRandomVec3(-400,200,-200,300,0,400);
				}
				p.loc+=p.traj*Game1.frameTime;
				break;
			default:
				if(!p.grounded){
					// Gravity is 1800 per unit of time squared. Particles that have settled skip
					// all movement.
					p.traj.Z -= Game1.frameTime*1800;
					p.loc += p.traj*Game1.frameTime;
					float ground =  Game1.Map().GetGround(p.loc);
					
					if(p.loc.Z < ground) {
						switch (p.flags){
						case ACID:
							break;
						default:
							// A landing faster than 300 downward bounces. For example, traj.Z of
							// -800 becomes +400, and X and Y are halved too. A slower landing
							// settles the particle and sets grounded. ACID has an empty case, so
							// it keeps falling below ground level.
							if (p.traj.Z < -300){
								// The particle is placed 1 above the ground so the next update
								// starts from above it.
								p.loc.Z = ground+1;
								p.traj /= 2;
								p.traj.Z = -p.traj.Z;
							} else {
								p.loc.Z = ground;
								p.grounded=true;
							}
							break;
						}
					}
				}
				break;
			}
			
			// All kinds share this countdown. Clearing exists ends the particle.
			p.frame -= Game1.frameTime;
			if (p.frame <= 0f)
				p.exists = false;
		}
		
		public override void Draw(Particle p, float brite) {
			if (DebugMgr.vidRecordMode || DebugCam.hideHud){
				return;
			}
			
			
			Vector3 loc = p.loc;
			Vector2 scale = new Vector2(1,1);
			
			// During the first 0.15 of its life the number is stretched and shaken. For example,
			// at frame 0.95 the scale is Y 2 and X 1.2, with up to 3 units of jitter.
			if(p.flags==LEVUP){ //just for lev up
				if (p.frame>1.85f){
					scale.Y+=(p.frame-1.85f)*10;
					scale.X+=(p.frame-1.85f)*2;
					loc+=Rand.GetRandomVec3(-1,1,0,0,-1,1)*(p.frame-1.85f)*30;
				}
			} else {
				if (p.frame>0.85f){
					scale.Y+=(p.frame-0.85f)*10;
					scale.X+=(p.frame-0.85f)*2;
					loc+=Rand.GetRandomVec3(-1,1,0,0,-1,1)*(p.frame-0.85f)*30;
				}
			}
			
			scale*=1.1f;
			
			// The number is fully opaque until the last 0.25 of its life, then fades linearly to
			// 0.
			float fade = p.frame*4;
			if( fade > 1) {
				fade = 1;
			}
			Color c = new Color(1,1,1,fade);
			int textFlags = 0;
			float format = 1.0f;
			
			switch( p.flags ) {
			case NORMAL: // enemy hit-message, normal
				if( p.frame > 0.9f ) {
					// This changes p.loc, not the local copy, so the jitter carries over into
					// later frames.
					p.loc += Rand.GetRandomVec3(-1,1,-1,1,0,0)*(1.0f - p.frame)*50;
				}
				break;
			case FIRE: // player hit-message, fire
				c = new Color(1,p.rDir,0,fade);
				break;
			case DARK_FIRE:
				c = new Color(1,0,1, fade);
				break;
			case LIGHTNING: // player hit-message, lightning
				c = new Color(p.rDir,p.rDir,1,fade);
				break;
			case ICE:
				c=new Color(0.6f,0.8f,1f,fade);
				break;
			case POISON: // player hit-message, poison
				c = new Color(0,1,0, fade*0.7f);
				// The fractional part of frame*3 is folded into a triangle wave, so format swings
				// between 0.5 and 1.0 three times per unit of life. For example, at frame 0.6: 1.8
				// gives 0.8, which folds to 0.2, giving 0.7.
				format = (p.frame*3);
				format -= (int)format;
				if (format>0.5f){
					format=1-format;
				}
				format = 0.5f + format;
				break;
			case ACID: // player hit-message, acid
				c = new Color(p.rDir,1,0,fade);
				// Acid numbers grow taller and narrower as frame falls toward 0.
				scale.Y +=1-p.frame;
				scale.X *=p.frame;
				break;
			case WOUND: // player hit-message, wound
				c = new Color(1,0,0,fade);
				break;
			case HEALTH: // player pick-message, +health
				c = new Color(0.5f,1,0.5f,fade);
				textFlags = 1;
				break;
			case MPUP: // player pick-message, +mp
				c = new Color(0.5f,1,0.5f,fade);
				textFlags = 1;
				break;
			case FOLLOWERSUP: // player pick-message, +follower
				c = new Color(1,1,1,fade);
				textFlags = 2;
				break;
			case LEVUP:
				c=new Color(1,1,1,fade);
				
				textFlags=3;
				format=2f;
				int lev=(int)p.size;
				Game1.drawMgr.GetSpritesTexture().Draw(ScrollManager.GetScreenLoc(loc, 0), 14, new Vector2(3,2), 0, 1,1,1, fade);
				// The level index is taken modulo the length of levStr, so any size value stays
				// inside the array.
				Text.DrawText(PlayerSquiddlus.levStr[lev%PlayerSquiddlus.levStr.Length], ScrollManager.GetScreenLoc(loc, 0)+new Vector2(0,50), c, ScrollManager.cannedDepth[0]*0.85f*format ,1);
				break;
			}
			
			// The shown value is floored at 1, so a fractional or zero size still draws as 1.
			int damage = (int)p.size;
			if( damage < 1 )
				damage = 1;
			
			switch (p.flags){
			case FOLLOWERSUP:
				damage = p.hp;
				break;
			case LEVUP:
				int levIndex=(int)p.size;
				// Indexes past the end of the table are clamped to its last entry.
				if (levIndex>=CharStats.levelUp.Length){
					levIndex=CharStats.levelUp.Length-1;
				}
				damage=CharStats.levelUp[levIndex];
				break;
			
			
			}
			
			Text.DrawDamage( damage, ScrollManager.GetScreenLoc(loc,0), c, scale*ScrollManager.cannedDepth[0]*0.75f*format, textFlags );
		}
	}
}
