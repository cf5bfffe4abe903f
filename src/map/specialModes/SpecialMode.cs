/*
 * Base for a map's special mode. It holds a phase (mode), a phase timer (frame), an active flag
 * and a readiness value for each of four character slots. It also exposes many virtual hooks whose
 * defaults describe ordinary play, so a derived mode overrides only the queries it changes, and
 * other game code polls these hooks for camera, movement, drawing, physics, loot and HUD choices.
 * Kill and SetMode hand control to Game1.map.specialModeMgr. Phase and timer go from host to
 * client through HostNetSend and ClientNetReceive, while readiness during MODE_PRE is swapped by
 * SendInPre and RecvInPre.
 */
namespace CharlieWin.map.specialModes;

using CharlieWin.character;
using CharlieWin.netplay;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

public class SpecialMode {
	/// <summary>
	/// Phase values stored in mode; MODE_PRE is the only phase in which ClearPlusFours acts and
	/// SendInPre writes readiness data.
	/// </summary>
	public const int MODE_IN = 0;
	public const int MODE_OUT = 1;
	public const int MODE_NORMAL = 2;
	public const int MODE_PRE = 3;
	public const int MODE_AUX = 4;

	/// <summary>
	/// Values a mode reports from GetCamSpecial; the base reports CAM_NORMAL.
	/// </summary>
	public const int CAM_NORMAL = 0;
	public const int CAM_MOAT_BOB = 1;
	public const int CAM_SHIP_BOB = 2;
	public const int CAM_CABIN = 3;
	public const int CAM_GROCERY = 4;
	public const int CAM_LIVEDEVIL = 5;
	public const int CAM_MALLENTRANCE = 6;

	/// <summary>
	/// Values a mode reports from GetCharMove for a character ID; the base reports CHAR_MOVE_NONE.
	/// </summary>
	public const int CHAR_MOVE_NONE = 0;
	public const int CHAR_MOVE_RIGHT = 1;
	public const int CHAR_MOVE_LEFT = 2;
	public const int CHAR_MOVE_LOCK = 3;
	public const int CHAR_MOVE_SKATE = 4;
	public const int CHAR_MOVE_SHOOTER = 5;
	public const int CHAR_MOVE_UP = 6;
	public const int CHAR_MOVE_DOWN = 7;
	public const int CHAR_MOVE_RIGHT_UP = 8;
	public const int CHAR_MOVE_RIGHT_DOWN = 9;

	public int mode;
	/// <summary>
	/// Phase timer; DrawCharMarker reads it for its pop-in scale and HostNetSend sends it to
	/// clients.
	/// </summary>
	public float frame;
	public bool active;
	/// <summary>
	/// Readiness per character slot 0-3, where a value above zero counts as ready. RecvInPre treats
	/// a change from zero or less to above 0.5 as the moment to seat that character.
	/// </summary>
	public float[] inReady = new float[4];

	public Vector2 origVec;
	public Vector2 destVec;
	public float origZoom;
	public float destZoom;

	public virtual bool IsAnimatedInvUse() {
		return true;
	}

	public virtual bool CanShowInv(int ID) {
		return true;
	}

	public virtual void Update() {
	}

	public virtual bool GetCanTransition() {
		return true;
	}
	/// <summary>
	/// Clears every slot's readiness, so a derived Init that skips this call keeps stale ready
	/// slots from an earlier run.
	/// </summary>
	public virtual void Init() {
		for (int idx = 0; idx < inReady.Length; idx++) {
			inReady[idx] = 0;
		}
	}

	public virtual void Outit() {
	}

	public virtual void DrawMarkers() {
	}

	public virtual bool GetNoGroundBlood() {
		return false;
	}

	public virtual void Pause() {
	}

	public virtual int GetOthelloMode() {
		return MODE_IN;
	}

	internal virtual bool GetLipSync() {
		return false;
	}

	internal virtual int GetLipSyncIdx() {
		return -1;
	}

	internal virtual float GetLipSyncFrame() {
		return 0;
	}

	public virtual void EarlyEnd() {
	}

	public virtual void Unpause() {
	}

	public virtual bool GetAuxDraw() {
		return false;
	}

	public virtual bool GetRingMode() {
		return false;
	}

	public virtual void AuxDraw(RenderTarget2D rTarg, GraphicsDevice gd) {
	}

	public virtual void AuxPrepare(RenderTarget2D rTarg, GraphicsDevice gd) {
	}

	/// <summary>
	/// On the host, the manager's current mode is stored in needsSendNetKill before the kill;
	/// clients only kill locally.
	/// </summary>
	protected void Kill() {
		if (NetSession.IsHost()) {
			Game1.map.specialModeMgr.needsSendNetKill = Game1.map.specialModeMgr.mode;
		}
		Game1.map.specialModeMgr.Kill();
	}

	public virtual float GetMusicFilter() {
		return 1;
	}

	public virtual float GetMusicVol() {
		return 1;
	}

	public virtual bool GetBlockBucketEndBurst() {
		return false;
	}

	public virtual float GetGradientFactor() {
		return 1;
	}

	/// <summary>
	/// Revives characters only when at least one existing slot is ready. Example: slot 2 exists
	/// with inReady 0.8 and slot 0 exists with hp 0, so slot 0 gets dyingFrame 0 and hp 1. With no
	/// ready existing slot nothing changes.
	/// </summary>
	public void FixDeadChars() {
		bool killPlusFours = false;
		for (int idx = 0; idx < 4; idx++) {
			if (Game1.character[idx].exists && inReady[idx] > 0) {
				killPlusFours = true;
			}
		}
		if (!killPlusFours) {
			return;
		}
		for (int idx = 0; idx < 4; idx++) {
			if (Game1.character[idx].exists) {
				if (Game1.character[idx].dyingFrame > 0 || Game1.character[idx].hp < 1) {
					Game1.character[idx].dyingFrame = 0;
					Game1.character[idx].hp = 1;
				}
			}
		}
	}

	/// <summary>
	/// Acts only in MODE_PRE. For each ready slot idx, character idx+4 is hidden if it exists and
	/// either shares slot idx's defIdx or the manager's mode is 50; for example, ready slot 1 with
	/// character 5 sharing its defIdx hides character 5.
	/// </summary>
	internal void ClearPlusFours() {
		if (mode != SpecialMode.MODE_PRE) {
			return;
		}
		for (int idx = 0; idx < 4; idx++) {
			if ((inReady[idx] > 0) && (Game1.character[idx + 4].defIdx == Game1.character[idx].defIdx || Game1.map.specialModeMgr.mode == 50) && Game1.character[idx + 4].exists) {
				Game1.character[idx + 4].exists = false;
			}
		}
	}

	/// <summary>
	/// Starts mode i through the manager's Init instead of changing this object's mode field.
	/// </summary>
	protected void SetMode(int i) {
		Game1.map.specialModeMgr.Init(i);
	}

	public virtual int GetCamSpecial() {
		return CAM_NORMAL;
	}


	public virtual int GetCharMove(int ID) {
		return CHAR_MOVE_NONE;
	}

	public virtual bool GetNoSprintOrJump() {
		return false;
	}

	internal virtual bool GetBucketBlock() {
		return false;
	}

	internal virtual void UpdateScroll() {
	}

	internal virtual bool LootDropOk() {
		return false;
	}

	internal virtual bool NoBreakdowns() {
		return false;
	}

	internal virtual bool GetBlockAI() {
		return false;
	}

	internal virtual bool GetHideHUD() {
		return false;
	}

	internal virtual bool GetOpenCeiling() {
		return false;
	}

	internal virtual void DrawFore() {
	}

	internal virtual bool GetFriendlyFireBlock() {
		return false;
	}

	internal virtual float GetBright() {
		return 1;
	}

	internal virtual float GetCeilingHeight() {
		return 0;
	}

	/// <summary>
	/// Draws the map's background layer only when an index is set; -1 means none.
	/// </summary>
	internal virtual void DrawBack() {
		if (Game1.map.background > -1) {
			Game1.map.mapBack.Draw(Game1.map.background, 1);
		}
	}

	internal virtual bool MoneyDropOk() {
		return true;
	}

	internal virtual float GetBurnBrite() {
		return 1;
	}

	internal virtual bool GetFloorIsLava() {
		return false;
	}

	internal virtual bool GetNoBarriers() {
		return false;
	}

	internal virtual bool GetNoFloor(Character c) {
		return false;
	}

	public virtual void FastForward() {
	}

	internal virtual bool GetBlackTrans() {
		return false;
	}

	internal virtual bool GetNoDamageNumbers() {
		return false;
	}

	internal virtual bool GetNoHealthBars() {
		return false;
	}

	internal void DrawCharMarker(int targ, int src) {
		DrawCharMarker(targ, src, 0);
	}

	/// <summary>
	/// Draws a marker above character targ with the icon of the player who controls src, raised by
	/// z pixels.
	/// </summary>
	internal void DrawCharMarker(int targ, int src, float z) {
		Character t = Game1.character[targ];
		Character s = Game1.character[src];

		// Pop-in scale rises from 1 to 1.1 while frame goes from 0 to 0.1, falls back to 1 by
		// frame 0.2, then stays at 1. Example: frame 0.15 gives 1.05.
		float scale = 1;
		if (frame < 0.1f) {
			scale += frame;
		} else if (frame < 0.2f) {
			scale += 0.2f - frame;
		}

		Vector2 screen = MapEdit.ScrollManager.GetScreenLoc(t.loc, 0);
		screen += new Vector2(10, -10);

		// The player is null when no player maps to src; then only the two marker sprites are
		// drawn.
		Player p = Game1.gamerPlayerMap.GetPlayer(s);

		SpriteTools.sprite.Draw(Game1.attribsTex, screen + new Vector2(32, -65 - z), new Rectangle(448, 448, 192, 192),
						Color.White, 0, new Vector2(48 * 2, 48 * 2), 0.5f * scale, SpriteEffects.None, 1);

		SpriteTools.sprite.Draw(Game1.attribsTex, screen + new Vector2(32, -65 - z), new Rectangle(384, 576, 64, 64),
					Color.White, 0, new Vector2(54, -64), 0.5f * scale, SpriteEffects.None, 1);

		if (p != null) {
			p.DrawIcon(screen + new Vector2(32, -65 - z), s, 0.5f * scale, false, false);
		}
	}

	internal virtual Vector2 GetXActionVec(Character c) {
		return new Vector2(-1, -1);
	}

	internal virtual void UpdateEndScroll(Vector2 gScroll) {
	}

	internal virtual bool GetForcedDolls() {
		return false;
	}

	internal virtual bool GetNoForcedDolls() {
		return false;
	}

	internal virtual bool GetTunnelBright() {
		return false;
	}

	internal virtual float GetTunnelBrightAlpha(Vector2 loc) {
		return 1;
	}

	internal virtual float GetLayerBrite(int l) {
		return 1;
	}

	internal virtual bool GetGrindDraw() {
		return false;
	}

	internal virtual bool GetSlowDown() {
		return false;
	}

	internal virtual void SetGradients(MapEdit.map.MapFX mapFx) {
	}

	internal virtual bool GetHideCharMarkers() {
		return false;
	}

	internal virtual bool CanJoin() {
		return true;
	}

	/// <summary>
	/// Writes the phase as a byte and then the frame, and the base returns false. ClientNetReceive
	/// reads them in the same order, so an override must keep its writes and reads aligned.
	/// </summary>
	internal virtual bool HostNetSend(PacketWriter writer) {
		NetPacker.WriteByte(writer, mode);
		writer.Write(frame);
		return false;
	}

	/// <summary>
	/// The phase must fit in a byte, since the host wrote it with WriteByte.
	/// </summary>
	internal virtual void ClientNetReceive(PacketReader reader) {
		mode = NetPacker.ReadByte(reader);
		frame = reader.ReadSingle();
	}
	internal virtual void HostNetReceive(PacketReader reader) {
	}

	internal virtual void ClientNetSend(PacketWriter writer) {
	}


	/// <summary>
	/// Writes a flag and then, in MODE_PRE only, four floats. A client sends real values only for
	/// its local characters while the host sends every slot, and the other slots carry NaN so the
	/// receiver leaves them alone.
	/// </summary>
	public void SendInPre(PacketWriter writer) {
		if (mode == SpecialMode.MODE_PRE) {
			writer.Write(true);
			for (int idx = 0; idx < inReady.Length; idx++) {
				if (Game1.gamerPlayerMap.IsLocalChar(idx) || NetSession.IsHost()) {
					writer.Write(inReady[idx]);
				} else {
					writer.Write(float.NaN);
				}
			}
		} else {
			writer.Write(false);
		}
	}
	/// <summary>
	/// Reads exactly what SendInPre wrote, so the two calls must sit at the same place in the
	/// packet. NaN entries and this machine's local slots are skipped, so a peer never overwrites
	/// its own readiness.
	/// </summary>
	public void RecvInPre(PacketReader reader) {
		if (!reader.ReadBoolean()) {
			return;
		}
		for (int idx = 0; idx < inReady.Length; idx++) {
			float temp = reader.ReadSingle();
			if (!float.IsNaN(temp) && !Game1.gamerPlayerMap.IsLocalChar(idx)) {
				// Seats the character only on the change into readiness, so repeated packets with
				// the same value do not seat it again.
				if (inReady[idx] <= 0 && temp > 0.5f) {
					SitCharacter(idx);
				}
				inReady[idx] = temp;
			}
		}
	}

	/// <summary>
	/// Called from RecvInPre when a remote slot becomes ready; the base does nothing.
	/// </summary>
	internal virtual void SitCharacter(int i) {
	}

	internal virtual bool NoMonsterFriendlyFire() {
		return false;
	}

	internal virtual void GrinderDrop(CharlieWin.particles.Particle p) {
	}

	internal virtual bool GetNoToasts() {
		return false;
	}

	internal virtual bool GetCinemaBars() {
		return false;
	}

	internal virtual bool IsTrip() {
		return false;
	}

	internal virtual float GetGravity() {
		return 1;
	}

	internal virtual float GetFriction() {
		return 1;
	}

	internal virtual bool OverrideWaitForRight() {
		return false;
	}

	internal virtual void SetTints() {
	}

	internal virtual float GetAuxFilter() {
		return 1;
	}

	internal virtual bool IsPlusFourCharFocus() {
		return false;
	}

	/// <summary>
	/// By default the scroll passes through unchanged.
	/// </summary>
	internal virtual Vector2 GetUpdatedGScroll(Vector2 gScroll) {
		return gScroll;
	}

	internal virtual bool NoSmashAdd() {
		return false;
	}

	internal virtual bool IsAgua() {
		return false;
	}

	internal virtual int GetPlaythroughOnDoor() {
		return -1;
	}

	internal virtual bool GetHomeDoors() {
		return false;
	}

	internal virtual bool CanPotato() {
		return true;
	}

	internal virtual bool GetClientCanSmash() {
		return false;
	}
}
