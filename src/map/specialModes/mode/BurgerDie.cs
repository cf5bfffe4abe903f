/*
 * Stages a cutscene where a burger character runs right and bursts, with the camera zooming in.
 * Init picks or spawns the burger and records the camera. Update uses mode and frame to steer the
 * burger, trigger the burst and end the mode. UpdateScroll turns frame into the camera path. Mode
 * 2 is the run and mode 1 follows the burst; once frame passes 32 the mode sets the "burgerkill"
 * flag and ends.
 */
using CharlieWin.draw;
using CharlieWin.sfx;
using CharlieWin.character;
using CharlieWin.map;
using MapEdit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace CharlieWin.map.specialModes.mode{
public class BurgerDie : SpecialMode{
	int idx;

	public override void Init(){
		// Camera position and zoom are saved so UpdateScroll can return to them.
		this.origVec = ScrollManager.scroll;
		this.origZoom = ScrollManager.zoom;
		this.idx = -1;
		// Uses the highest-numbered existing character with defIdx 64. If there is none, a burger
		// enemy is spawned in slot 4 at the first existing player's location.
		for (int i = 4; i < Game1.character.Length; i++){
			if (! Game1.character[i].exists || Game1.character[i].defIdx != 64){
				continue;
			}
			this.idx = i;
		}
		if (this.idx == -1){
			for (int i = 0; i < 4; i++){
				if (! Game1.character[i].exists){
					continue;
				}
				Game1.character[4].Init(Game1.character[i].loc, -1, "burger", Character.Team.BadGuys);
				Game1.character[4].flags = "burger";
				this.idx = 4;
				break;
			}
		}
		Game1.character[this.idx].hp = 1.0f;
		Game1.character[this.idx].dyingFrame = 0.0f;
		this.frame = 0.0f;
		this.mode = 2;
		this.destVec = new Vector2(Game1.character[this.idx].loc.X, Game1.character[this.idx].loc.Y - 100.0f);
		this.destZoom = -8.0f;
		base.Init();
	}

	internal override void UpdateScroll(){
		// Keeps the camera target 600 short of the map's right edge, which is xSize·1280.
		if (this.destVec.X > Game1.Map().xSize * 1280.0f - 600){
			this.destVec.X = Game1.Map().xSize * 1280.0f - 600;
		}
		// Camera timeline: ease in over frames 0–2, hold until 30, then ease back by 32. The shake
		// fades from ±5 at frame 30 to nothing at 30.5.
		if (this.frame < 2.0f)
		{
			ScrollManager.scroll.X = this.origVec.X + ((this.destVec.X - this.origVec.X) * Trig.GetCosProg((this.frame / 2.0f)));
			ScrollManager.scroll.Y = this.origVec.Y + ((this.destVec.Y - this.origVec.Y) * Trig.GetCosProg((this.frame / 2.0f)));
			ScrollManager.zoom = this.origZoom + ((this.destZoom - this.origZoom) * Trig.GetCosProg((this.frame / 2.0f)));
		}
		else if (this.frame < 30.0f)
		{
			ScrollManager.scroll.X = this.destVec.X;
			ScrollManager.scroll.Y = this.destVec.Y;
			ScrollManager.zoom = this.destZoom;
		}
		else if (this.frame < 32.0f)
		{
			ScrollManager.scroll.X = this.origVec.X + ((this.destVec.X - this.origVec.X) * Trig.GetCosProg((32.0f - this.frame) / 2.0f));
			ScrollManager.scroll.Y = this.origVec.Y + ((this.destVec.Y - this.origVec.Y) * Trig.GetCosProg((32.0f - this.frame) / 2.0f));
			ScrollManager.zoom = this.origZoom + ((this.destZoom - this.origZoom) * Trig.GetCosProg((32.0f - this.frame) / 2.0f));
			if (this.frame < 30.5f){
				ScrollManager.scroll += Rand.GetRandomVec2(-1, 1, -1, 1) * (30.5f - this.frame) * 10;
			}
		}
		else
		{
			ScrollManager.scroll.X = this.origVec.X;
			ScrollManager.scroll.Y = this.origVec.Y;
			ScrollManager.zoom = this.origZoom;
		}
	}

	internal override bool GetGrindDraw(){
		return (this.mode == 1);
	}

	/// <summary>
	/// After the burst, a 1×1 texel scaled to 300×240 draws a black box centred on blackVec.
	/// </summary>
	internal override void DrawFore(){
		if (this.mode == 1){
			SpriteTools.BeginAlpha();
			SpriteTools.sprite.Draw(Game1.nullTex, this.blackVec, new Rectangle(0, 0, 1, 1),
				new Color(0, 0, 0, 1.0f), 0.0f, new Vector2(0.5f, 0.5f), new Vector2(300, 240), SpriteEffects.None, 1);
			SpriteTools.End();
		}
	}

	internal override bool GetHideCharMarkers(){
		return true;
	}

	public override void Update(){
		this.frame += Game1.frameTime;
		CharlieWin.character.Character burger = Game1.character[this.idx];
		switch(this.mode){
			// The burger is kept alive and sent toward a random far-right target until it passes X
			// 3900. It then trips, with slow motion while rising. Otherwise its X velocity pulls
			// it toward 4200: at X 4000 the velocity is 400.
			case 2:
				burger.hp = 1.0f;
				burger.dyingFrame = 0.0f;
				burger.charAI.job = 14;
				burger.charAI.vtarg = Rand.GetRandomVec2(4000.0f, 4000.0f, 500.0f, 800.0f);
				burger.charAI.jobFrame = 1.0f;
				this.destVec = new Vector2(burger.loc.X, burger.loc.Y - 100.0f - burger.loc.Z);
				this.destZoom = -8.0f;
				if (burger.loc.X > 3900)
				{
					if (burger.state == 0){
						burger.state = 1;
						burger.loc.Z = 10.0f;
						burger.traj = new Vector3(500.0f, 0.0f, 1200.0f);
						burger.cAnim.SetAnimation("trip");
					}else if (burger.traj.Z > 0){
						Game1.slowTime = 0.1f;
					}
					// When the hit animation starts, the burst animation's first keyframe triggers
					// and script run immediately. frame jumps to 28, leaving 2 s of hold before
					// the camera eases back.
					if (burger.cAnim.animName == "jhit"){
						burger.cAnim.SetAnimation("fsploded");
						burger.charTrigs.UpdateTrigs(burger.loc, 0.8f, burger.face, Game1.charDef[burger.defIdx].GetAnimation(burger.cAnim.anim).keyFrame[burger.cAnim.key].frameRef, burger, burger.ID);
						burger.charScript.DoScript(Game1.charDef[burger.defIdx].GetAnimation(burger.cAnim.anim).keyFrame[burger.cAnim.key], burger);
						burger.cAnim.key++;
						burger.ethereal = true;
						burger.traj.X = 1000.0f;
						this.mode = 1;
						this.frame = 28;
						for (int i = 0; i < 32; i++){
							Game1.pMan.AddCamSplat(CharlieWin.particles.CamSplat.TYPE_BLOOD, burger.creature);
						}
						this.blackVec = ScrollManager.GetScreenLoc(burger.loc + new Vector3(0, 0, 170), 0);
						Sound.PlaySnd(Sound.Category.FX, "chunk");
						Sound.PlaySnd(Sound.Category.FX, "spray");
						Sound.PlaySnd(Sound.Category.FX, "crush");
						Sound.PlaySnd(Sound.Category.FX, "brainsplode");
					}
					if (burger.cAnim.animName == "fsploded"){
						burger.traj.X = 1000.0f;
						burger.ethereal = true;
					}else{
						burger.traj.X = (4200 - burger.loc.X) * 2.0f;
					}
				}
				break;
			case 1:
				// Camera target and zoom drift toward jittered offsets at rate 4 per second. The
				// black box follows a point 170 above the burger in the same way.
				this.offVec = new Vector2(burger.loc.X, burger.loc.Y - 100.0f - burger.loc.Z) + Rand.GetRandomVec2(-30, 30, -30, 30);
				this.offZoom = Rand.GetRandomFloat(-7, -8);
				this.destVec += (this.offVec - this.destVec) * Game1.frameTime * 4;
				this.destZoom += (this.offZoom - this.destZoom) * Game1.frameTime * 4;
				Vector2 toBlackVec = ScrollManager.GetScreenLoc(burger.loc + new Vector3(0, 0, 170), 0) + Rand.GetRandomVec2(-20, 20, -20, 20);
				this.blackVec += (toBlackVec - this.blackVec) * Game1.frameTime * 4;
				if (this.frame < 28.5f){
					Game1.slowTime = 0.1f;
				}
				burger.hp = -1.0f;
				break;
		}
		if (this.frame > 32)
		{
			Game1.map.mapScript.SetFlag("burgerkill");
			this.Kill();
		}
		base.Update();
	}

	internal override bool GetCinemaBars(){
		return true;
	}

	/// <summary>
	/// The burger's value alternates between 8 and 9 every half second. All other characters get 3.
	/// </summary>
	public override int GetCharMove(int ID){
		if (ID == this.idx){
			if ((int)(this.frame * 2) % 2 == 0){
				return 8;
			}else{
				return 9;
			}
		}
		return 3;
	}

	Vector2 blackVec;
	Vector2 offVec;
	float offZoom;
}
}
