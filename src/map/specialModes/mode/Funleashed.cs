/*
 * Runs a leash-and-bulldozer set piece: each player grabs a baby on a leash, throws it right into
 * a field of trash, reels it back, and repeats until a baby swallows the trash key, after which
 * that baby leaps onto a bulldozer that drives right through the smashables. Update drives it
 * through mode (MODE_PRE waits for grabs, then MODE_NORMAL, REWIND and MODE_OUT) and, inside
 * MODE_NORMAL, through throwPhase, which runs NONE, WINDUP, THROW, REEL_IN and CAM_BACK, then
 * either loops back to NONE or goes on through HASKEY, JUMP_DOZER and DOZER_KILL into MODE_OUT.
 * Player i owns baby slot i+4 and the bulldozer sits in slot 8. Update sets the shared frame timer
 * and the origVec/destVec and origZoom/destZoom pairs, and UpdateScroll reads them to ease the
 * camera; the small Get and Can methods report per-phase rules from the same state. The host makes
 * the trash and sends throwPhase, throwCount and, once per throw, the trash list to clients, which
 * replace their own weapon particles with it.
 */
using System;
using SheetEdit.TextureSheet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonsterEdit.monsters;
using CharlieWin.netplay;
using CharlieWin.character;

namespace CharlieWin.map.specialModes.mode
{
    public class Funleashed : SpecialMode
    {
        /// <summary>
        /// Player animation names: LEASH_THROW is the windup that WINDUP waits on, and
        /// LEASH_THROW_END marks the release; LEASH_THROW_IN is played when the leash is first
        /// grabbed in MODE_PRE.
        /// </summary>
        private const string LEASH_THROW = "leashthrow";
        private const string LEASH_THROW_IN = "leashthrowin";
        private const string LEASH_THROW_END = "leashthrowend";
        private const string GRABBED = "jhitgrabbed";
        /// <summary>
        /// BABY is put in front of the player's monsterDef to name the baby's definition, so each
        /// baby is built from its own player's monster.
        /// </summary>
        private const string BABY = "baby";

        /// <summary>
        /// REWIND is a mode value. Update handles it by sliding the players back behind their
        /// babies and then starting a windup directly, and GetCharMove, GetHideCharMarkers and
        /// GetHideHUD treat it like MODE_OUT.
        /// </summary>
        private const int REWIND = 0;

        /// <summary>
        /// The throw phases are listed in the order MODE_NORMAL steps through them. CAM_BACK either
        /// returns to NONE for another throw or, once a baby has eaten the key, moves on to HASKEY.
        /// </summary>
        private const int THROW_PHASE_NONE = 0;
        private const int THROW_PHASE_WINDUP = 1;
        private const int THROW_PHASE_THROW = 2;
        private const int THROW_PHASE_REEL_IN = 3;
        private const int THROW_PHASE_CAM_BACK = 4;
        private const int THROW_PHASE_HASKEY = 5;
        private const int THROW_PHASE_JUMP_DOZER = 6;
        private const int THROW_PHASE_DOZER_KILL = 7;
        private const int THROW_PHASE_DONE = 8;

        /// <summary>
        /// The bulldozer uses character slot 8, just past the four baby slots 4-7. FastForward and
        /// the MODE_OUT cleanup clear slots 4 through 8 as one block.
        /// </summary>
        private const int DOZER_IDX = 8;

        /// <summary>
        /// Sent to clients as a byte in HostNetSend and overwritten from it in ClientNetReceive, so
        /// a client's phase follows the host's.
        /// </summary>
        private int throwPhase = THROW_PHASE_NONE;

        /// <summary>
        /// Start point of the key baby's jump. HASKEY rewrites it every frame from that baby's
        /// location with Z forced to 0, and JUMP_DOZER interpolates from it to a point 500 above
        /// the dozer.
        /// </summary>
        private Vector3 jumpVec;

        /// <summary>
        /// Per-slot sit animation: index i is used for baby slot i+4, so each of the four babies
        /// sits in its own pose.
        /// </summary>
        static string[] SIT = new string[] { "sit1", "sit2", "sit3", "sit4" };

        /// <summary>
        /// Per-baby time since landing. THROW holds it at 0 while the baby is airborne, REEL_IN
        /// adds frameTime until it reaches 10, and DrawLeash adds landFrame*1000 to the leash
        /// points before clamping them, so 0.05 after landing the offset is already 50 and every
        /// point rests on its slack limit.
        /// </summary>
        float[] landFrame = new float[4];

        /// <summary>
        /// Counts windups: it goes up each time a windup starts in NONE or at the end of REWIND.
        /// MakeTrash only adds the key when it exceeds 2, so the first possible key appears on the
        /// third throw.
        /// </summary>
        private int throwCount = 0;

        /// <summary>
        /// Set to 1 for a baby that swallowed the trashkey. It picks the keypuke animation in
        /// CAM_BACK, starts HASKEY, chooses which baby jumps, and decides which babies survive the
        /// end of DOZER_KILL. Only Init resets it.
        /// </summary>
        int[] eaten = new int[4];

        /// <summary>
        /// Looks only at throwPhase, not mode. Since throwPhase stays at DOZER_KILL after the
        /// switch to MODE_OUT, the bars stay up through MODE_OUT too.
        /// </summary>
        internal override bool GetCinemaBars()
        {
            switch (throwPhase)
            {
                case THROW_PHASE_HASKEY:
                case THROW_PHASE_JUMP_DOZER:
                case THROW_PHASE_DOZER_KILL: return true;
            }

            return false;
        }

        internal override void DrawBack()
        {
            Game1.map.mapBack.Draw(1, 1);
        }

        /// <summary>
        /// Raised by the host when a throw makes new trash; HostNetSend writes the trash list while
        /// it is set and then clears it, so the list goes out in a single packet.
        /// </summary>
        private bool needsNetSendTrash = false;
        public override void Init()
        {
            // Every piece of per-run state is reset here, because the same instance may be started
            // again.
            throwCount = 0;
            throwPhase = THROW_PHASE_NONE;

            needsNetSendTrash = false;

            // MODE_PRE uses frame as a 0..1 loop timer, so it starts above 1 and wraps to 0 on the
            // first Update.
            frame = 3;
            mode = MODE_PRE;

            // For each existing player: clear mp, drop them to the ground in a running pose, and
            // seat their baby in slot i+4 facing right. Slots of absent players get no baby.
            for (int i = 0; i < 4; i++)
            {
                landFrame[i] = 0;
                eaten[i] = 0;
                if (Game1.character[i].exists)
                {
                    Game1.character[i].mp = 0;
                    Game1.character[i].loc.Z = 0;
                    Game1.character[i].state = Character.STATE_GROUND;
                    Game1.character[i].cAnim.SetAnimation("run");
                    // The babies are staggered by player index. Slots 2 and 3 are shifted 320 left
                    // so they sit behind slots 0 and 1. Example: i=2 gives (400+200-320+300,
                    // 700+180-10) = (580, 870). Update in MODE_PRE repeats this same
                    // formula, so change both together.
                    Game1.character[i + 4].Init(new Vector3(400 + i * 100 + (i >= 2 ? -320 : 0), 700 + i * 90, 0) + new Vector3(300, -10, 0), -1,
                        BABY + Game1.character[i].monsterDef, Character.Team.GoodGuys);
                    Game1.character[i + 4].cAnim.SetAnimation(SIT[i], true);
                    Game1.character[i + 4].face = Character.FACE_RIGHT;
                }
            }
            // The dozer starts idle at a fixed spot left of where the babies sit and only moves
            // once DOZER_KILL has run for 2 seconds.
            Game1.character[DOZER_IDX].Init(new Vector3(350, 600, 0), -1, "bulldozer", Character.Team.GoodGuys);
            Game1.character[DOZER_IDX].face = Character.FACE_RIGHT;
            Game1.character[DOZER_IDX].cAnim.SetAnimation("idle", true);

            // base.Init runs last, after this mode's own fields and characters are set.
            base.Init();
        }
        /// <summary>
        /// While a player is close to their ungrabbed baby, the action prompt is anchored to the
        /// baby's screen position. The box (within 100 in X and 50 in Y) matches the grab test in
        /// Update, so the prompt shows exactly where pressing attack would grab. During a map
        /// transition the base vector is always used.
        /// </summary>
        internal override Vector2 GetXActionVec(Character c)
        {
            if (Game1.map.transMgr.trans != TransitionMgr.TRANS_NONE)
            {
                return base.GetXActionVec(c);
            }
            else
            {
                // inReady at or below 0 means this player has not grabbed yet; the grab sets it to
                // 0.5.
                if (Game1.character[c.ID + 4].exists
                    && inReady[c.ID] <= 0)
                {
                    Vector3 gap = c.loc - Game1.character[c.ID + 4].loc;
                    if (gap.X > -100 && gap.X < 100
                        && gap.Y < 50 && gap.Y > -50)
                    {
                        return MapEdit.ScrollManager.GetScreenLoc(Game1.character[c.ID + 4].loc, 0);
                    }
                }

                return base.GetXActionVec(c);
            }
        }
        /// <summary>
        /// Reads in the same order that ClientNetSend writes: first the base data, then the
        /// MODE_PRE ready data.
        /// </summary>
        internal override void HostNetReceive(Microsoft.Xna.Framework.Net.PacketReader reader)
        {
            base.HostNetReceive(reader);
            RecvInPre(reader);
        }

        /// <summary>
        /// Write order is base data, throwPhase, throwCount, a bool for whether a trash list
        /// follows, the list itself, then the MODE_PRE ready data. ClientNetReceive reads in this
        /// exact order, so both must change together. Returns true only on the call that carried
        /// the trash list.
        /// </summary>
        internal override bool HostNetSend(Microsoft.Xna.Framework.Net.PacketWriter writer)
        {
            base.HostNetSend(writer);
            NetPacker.WriteByte(writer, throwPhase);
            NetPacker.WriteByte(writer, throwCount);

            // The bool is written on every call, so the reader always knows whether a list
            // follows.
            if (needsNetSendTrash)
            {
                writer.Write(true);
                // Only live particles of type WEAPON are sent. Each entry is an index, an XY position
                // and the flags byte naming the trash weapon. The list ends with -1, which
                // ClientNetReceive reads until it finds.
                for(int i=0; i<Game1.pMan.particle.Length; i++)
                {
                    if(Game1.pMan.particle[i].exists
                        && Game1.pMan.particle[i].type == CharlieWin.particles.ParticleCatalog.WEAPON)
                    {
                        NetPacker.WriteSmallInt(writer, i);
                        NetPacker.WriteVec2(writer, new Vector2(Game1.pMan.particle[i].loc.X, Game1.pMan.particle[i].loc.Y));
                        NetPacker.WriteByte(writer, Game1.pMan.particle[i].flags);
                    }
                }
                NetPacker.WriteSmallInt(writer, -1);
            }
            else
            {
                writer.Write(false);
            }

            SendInPre(writer);

            // The flag is cleared only after SendInPre, once the whole packet is written, so the
            // list goes out once per throw.
            if (needsNetSendTrash)
            {
                needsNetSendTrash = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors HostNetSend field for field. throwPhase and throwCount are overwritten from the
        /// host, so a client can jump straight into a phase whose setup in Update it never ran.
        /// </summary>
        internal override void ClientNetReceive(Microsoft.Xna.Framework.Net.PacketReader reader)
        {
            base.ClientNetReceive(reader);
            throwPhase = NetPacker.ReadByte(reader);
            throwCount = NetPacker.ReadByte(reader);

            if (reader.ReadBoolean())
            {
                // Every local weapon particle is removed first, so the client ends up with just
                // the host's list and not a mix with trash from its own MakeTrash call, which does
                // nothing on a client.
                for (int i = 0; i < Game1.pMan.particle.Length; i++)
                {
                    if (Game1.pMan.particle[i].exists
                        && Game1.pMan.particle[i].type == CharlieWin.particles.ParticleCatalog.WEAPON)
                    {
                        Game1.pMan.particle[i].exists = false;
                    }
                }
                while (true)
                {
                    // The slot index is only checked against the -1 end marker; it is not passed
                    // to AddParticle.
                    int idx = NetPacker.ReadSmallInt(reader);
                    if(idx == -1)
                    {
                        break;
                    }
                    Vector2 loc = NetPacker.ReadVec2(reader);
                    int weaponIdx = NetPacker.ReadByte(reader);

                    // Rebuilt on the ground (Z 0) with no velocity, carrying the host particle's
                    // flags byte as the weapon index, the same argument MakeTrash uses.
                    Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.WEAPON, new Vector3(loc.X, loc.Y, 0), Vector3.Zero, 0f, 0f, weaponIdx, -1);
                }
            }


            RecvInPre(reader);
        }

        /// <summary>
        /// Writes base data and then the ready data, which HostNetReceive reads back in the same
        /// order.
        /// </summary>
        internal override void ClientNetSend(Microsoft.Xna.Framework.Net.PacketWriter writer)
        {
            base.ClientNetSend(writer);

            SendInPre(writer);
        }

        /// <summary>
        /// Nothing is drawn during a map transition, not even the base markers. In MODE_PRE each
        /// existing player that has not grabbed yet gets a marker on their own baby.
        /// </summary>
        public override void DrawMarkers()
        {
            if(Game1.map.transMgr.trans != TransitionMgr.TRANS_NONE)
            {
                return;
            }
            switch (mode)
            {
                case MODE_PRE:
                    for (int i = 0; i < 4; i++)
                    {
                        if (Game1.character[i + 4].exists
                            && Game1.character[i].exists
                            && inReady[i] <= 0)
                        {
                            DrawCharMarker(i + 4, i, 60);
                        }
                    }
                    break;
            }

            base.DrawMarkers();
        }

        /// <summary>
        /// Because frame starts at 3, the first MODE_OUT Update already passes its frame &gt; 2
        /// test and runs the final cleanup at once. The DOZER_KILL path differs: it enters MODE_OUT
        /// with frame 0 and plays 2 seconds of driving first.
        /// </summary>
        public override void Outit()
        {
            frame = 3;
            mode = MODE_OUT;

            base.Outit();
        }
        /// <summary>
        /// True only for THROW and REEL_IN in MODE_NORMAL, the same phases in which DrawLeash draws
        /// the leash.
        /// </summary>
        internal override bool GetOpenCeiling()
        {
            switch (mode)
            {
                case MODE_NORMAL:
                    return throwPhase == THROW_PHASE_THROW || throwPhase == THROW_PHASE_REEL_IN;
            }

            return false;
        }

        /// <summary>
        /// Each case blends the camera from origVec/origZoom toward destVec/destZoom with
        /// Trig.GetCosProg over a progress value made from frame; Update sets the endpoints when it
        /// changes phase.
        /// </summary>
        internal override void UpdateScroll()
        {
            switch (mode)
            {
                case MODE_NORMAL:
                    {
                        switch (throwPhase)
                        {
                            // On entry from REEL_IN, origVec is the camera where reeling ended and
                            // destVec is the view captured when the babies were released, so this
                            // eases back to the pre-throw view. frame runs 0 to 2, giving progress
                            // 0 to 1; frame 1 gives GetCosProg(0.5).
                            case THROW_PHASE_CAM_BACK:
                                {
                                    //frame = 2 secs
                                    MapEdit.ScrollManager.scroll = origVec + (
                                        (destVec - origVec) * Trig.GetCosProg(
                                            (frame) / 2));
                                    MapEdit.ScrollManager.zoom = origZoom + (
                                        (destZoom - origZoom) * Trig.GetCosProg(
                                            (frame) / 2));
                                }
                                break;
                            case THROW_PHASE_HASKEY:
                                {
                                    // Progress is frame/5 capped at 1, but HASKEY ends once frame
                                    // passes 3, so progress only reaches about 0.6 (3/5) before
                                    // JUMP_DOZER takes over. destVec follows the key baby each
                                    // frame, so the target keeps moving.
                                    float usedFrame = frame / 5;
                                    if(usedFrame > 1)
                                    {
                                        usedFrame = 1;
                                    }

                                    MapEdit.ScrollManager.scroll = origVec + (
                                        (destVec - origVec) * Trig.GetCosProg(usedFrame));
                                    MapEdit.ScrollManager.zoom = origZoom + (
                                        (destZoom - origZoom) * Trig.GetCosProg(usedFrame));
                                }
                                break;
                            case THROW_PHASE_JUMP_DOZER:
                                {
                                    // frame starts at -0.1 and grows at half speed, so progress is
                                    // held at 0 for the first 0.2 seconds and reaches 1 after 2
                                    // more seconds.
                                    float usedFrame = frame;
                                    if(usedFrame < 0)
                                    {
                                        usedFrame = 0;
                                    }

                                    MapEdit.ScrollManager.scroll = origVec + (
                                        (destVec - origVec) * Trig.GetCosProg(usedFrame));
                                    MapEdit.ScrollManager.zoom = origZoom + (
                                        (destZoom - origZoom) * Trig.GetCosProg(usedFrame));
                                }
                                break;
                            case THROW_PHASE_DOZER_KILL:
                                {
                                    // The camera snaps to destVec instead of easing. Update
                                    // rebuilds destVec over the dozer each frame and then adds
                                    // shake, so the jitter shows up directly.
                                    MapEdit.ScrollManager.scroll = destVec;
                                    MapEdit.ScrollManager.zoom = destZoom;
                                }
                                break;
                        }
                    }
                    break;
                case MODE_OUT:
                    {
                        // MODE_OUT eases from the dozer view back to the pre-cutscene camera. The
                        // values were swapped at the end of DOZER_KILL, and this runs for 2
                        // seconds.
                        MapEdit.ScrollManager.scroll = origVec + (
                            (destVec - origVec) * Trig.GetCosProg(
                                (frame) / 2));
                        MapEdit.ScrollManager.zoom = origZoom + (
                            (destZoom - origZoom) * Trig.GetCosProg(
                                (frame) / 2));
                    }
                    break;
            }
        }
        /// <summary>
        /// Locks players in place during every MODE_NORMAL phase that is listed. MODE_PRE is not
        /// listed, so it returns CHAR_MOVE_NONE like REWIND and MODE_OUT.
        /// </summary>
        public override int GetCharMove(int ID)
        {
            switch (mode)
            {
                case REWIND:
                case MODE_OUT:
                    return CHAR_MOVE_NONE;
                case MODE_NORMAL:
                    {
                        // REEL_IN and DONE are left out and fall through to CHAR_MOVE_NONE, so
                        // the keys stand; during the reel Update pins players' X instead.
                        switch (throwPhase)
                        {
                            case THROW_PHASE_NONE:
                            case THROW_PHASE_WINDUP:
                            case THROW_PHASE_THROW:
                            case THROW_PHASE_CAM_BACK:
                            case THROW_PHASE_HASKEY:
                            case THROW_PHASE_JUMP_DOZER:
                            case THROW_PHASE_DOZER_KILL:
                                return CHAR_MOVE_LOCK;
                        }
                    }
                    break;
            }

            return CHAR_MOVE_NONE;
        }
        /// <summary>
        /// Sprinting and jumping are allowed only while players are walking over to grab their
        /// babies in MODE_PRE.
        /// </summary>
        public override bool GetNoSprintOrJump()
        {
            if (mode == MODE_PRE)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Character markers show only in MODE_PRE, the mode in which DrawMarkers adds the baby
        /// markers.
        /// </summary>
        internal override bool GetHideCharMarkers()
        {
            switch (mode)
            {
                case MODE_PRE:
                    return false;
                case REWIND:
                case MODE_OUT:
                    return true;
                case MODE_NORMAL:
                    return true;
            }

            return false;
        }
        internal override bool CanJoin()
        {
            return false;
        }
        /// <summary>
        /// Hides the HUD in REWIND and MODE_OUT, and in MODE_NORMAL during the three key and dozer
        /// cutscene phases, the same phases GetCinemaBars covers.
        /// </summary>
        internal override bool GetHideHUD()
        {
            switch (mode)
            {
                case MODE_PRE:
                    return false;
                case REWIND:
                case MODE_OUT:
                    return true;
                case MODE_NORMAL:
                    {
                        switch (throwPhase)
                        {
                            case THROW_PHASE_HASKEY:
                            case THROW_PHASE_JUMP_DOZER:
                            case THROW_PHASE_DOZER_KILL:
                                return true;
                        }
                    }
                    break;
            }

            return false;
        }
        public override bool IsAnimatedInvUse()
        {
            return false;
        }
        /// <summary>
        /// Inventory is available only in MODE_PRE and only to a player who has not grabbed their
        /// baby yet; the grab sets inReady to 0.5, which closes it.
        /// </summary>
        public override bool CanShowInv(int ID)
        {
            if (mode == MODE_PRE
                && inReady[ID] <= 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Skipping the stage removes the smashables the dozer would have cleared. These are the
        /// ones left of X=1400. The babies and the dozer are removed the same way as at the end of
        /// MODE_OUT.
        /// </summary>
        public override void FastForward()
        {
            for (int i = 0; i < Game1.sMan.smashable.Length; i++)
            {
                if (Game1.sMan.smashable[i].exists && Game1.sMan.smashable[i].loc.X < 1400)
                {
                    Game1.sMan.smashable[i].exists = false;
                }
            }
            Kill();
            for (int i = 4; i < 9; i++)
            {
                Game1.character[i].exists = false;
            }
        }

        internal override bool GetFriendlyFireBlock()
        {
            return true;
        }

        /// <summary>
        /// Called once per frame. It runs the step for the current mode, and base.Update then runs
        /// in every mode.
        /// </summary>
        public override void Update()
        {
            // The dozer is turned right on every frame and in every mode, so nothing during this
            // mode can leave it facing left.
            Game1.character[DOZER_IDX].face = Character.FACE_RIGHT;
            switch (mode)
            {
                case MODE_PRE:
                    {
                        FixDeadChars();
                        frame += Game1.frameTime;
                        // This is a 0..1 looping timer for the waiting state. It is reset to 1
                        // before switching to MODE_NORMAL.
                        if (frame > 1)
                        {
                            frame = 0;
                        }
                        bool allReady = true;

                        // During the wait every smashable is raised back to 50 hp whenever it
                        // drops lower, so damage done before the dozer run can't take any of them
                        // below 50.
                        for (int i = 0; i < Game1.sMan.smashable.Length; i++)
                        {
                            if (Game1.sMan.smashable[i].exists
                                && Game1.sMan.smashable[i].hp < 50)
                            {
                                Game1.sMan.smashable[i].hp = 50;
                            }
                        }

                        for (int i = 0; i < 4; i++)
                        {
                            if (Game1.character[i].exists)
                            {
                                // The right edge slopes with depth. Example: Y 700 gives maxX 800
                                // + 100/4 = 825. The X clamp uses Y before Y is raised to 630, so
                                // a player at Y 600 is held to X 800 on that frame.
                                float maxX = 800 + (Game1.character[i].loc.Y - 600) / 4;
                                if (Game1.character[i].loc.X > maxX)
                                {
                                    Game1.character[i].loc.X = maxX;
                                }
                                if (Game1.character[i].loc.Y < 630)
                                {
                                    Game1.character[i].loc.Y = 630;
                                }

                                // Babies are made ethereal again on every frame, which also covers
                                // any baby that was just rebuilt.
                                Game1.character[i + 4].ethereal = true;

                                // A baby that has vanished before its player grabbed it is rebuilt
                                // at its Init seat.
                                if (inReady[i] <= 0
                                    && !Game1.character[i + 4].exists)
                                {
                                    Game1.character[i + 4].Init(new Vector3(400 + i * 100 + (i >= 2 ? -320 : 0), 700 + i * 90, 0) + new Vector3(300, -10, 0), -1,
                                        BABY + Game1.character[i].monsterDef, Character.Team.GoodGuys);
                                    Game1.character[i + 4].cAnim.SetAnimation(SIT[i], true);
                                    Game1.character[i + 4].face = Character.FACE_RIGHT;
                                }
                            }
                        }

                        // During a transition the grab checks and the allReady test are skipped,
                        // so the mode can't start mid-transition.
                        if(Game1.map.transMgr.trans != TransitionMgr.TRANS_NONE)
                        {
                            break;
                        }

                        // Only existing players count toward allReady. If no player exists,
                        // allReady stays true and MODE_NORMAL starts on the first frame without a
                        // transition.
                        for (int i = 0; i < 4; i++)
                        {
                            if (!Game1.character[i].exists)
                            {
                                continue;
                            }

                            Game1.character[i + 4].ethereal = true;
                            if (inReady[i] <= 0)
                            {
                                allReady = false;
                                Vector3 gap = Game1.character[i].loc - Game1.character[i + 4].loc;
                                // The grab needs the attack key, no active teamup and STATE_GROUND
                                // state, so a player mid-hit or mid-teamup can't latch on.
                                if (gap.X > -100 && gap.X < 100
                                    && gap.Y < 50 && gap.Y > -50
                                    && Game1.character[i].charKeys.keyAttack
                                    && Game1.character[i].charTeamup.state == CharTeamup.STATE_OFF
                                    && Game1.character[i].state == Character.STATE_GROUND)
                                {
                                    // The player is moved onto the baby's spot and turned right,
                                    // so the windup starts from the baby's seat.
                                    Game1.character[i].loc = Game1.character[i + 4].loc;
                                    Game1.character[i].face = Character.FACE_RIGHT;
                                    Game1.character[i + 4].cAnim.SetAnimation(GRABBED, true);
                                    Game1.character[i + 4].grabbedBy = i;
                                    Game1.character[i + 4].grabbable = true;
                                    
                                    Game1.character[i].cAnim.SetAnimation(LEASH_THROW_IN, true);
                                    Game1.character[i].grabbing = i + 4;

                                    // Starting at 0.5, the else branch below adds frameTime until
                                    // inReady reaches 1, so a player counts as ready half a second
                                    // of frameTime after grabbing.
                                    inReady[i] = 0.5f;

                                    // Once anyone grabs, players can no longer leave the screen to
                                    // the left. MODE_OUT restores this.
                                    Game1.map.transMgr.canTransLeft = false;
                                }
                            }
                            else
                            {
                                inReady[i] += Game1.frameTime;
                                if (inReady[i] < 1)
                                {
                                    allReady = false;
                                }
                            }
                        }
                        // Once every existing player has been ready long enough, the map script
                        // gets the "active" flag, music changes, and NONE starts with frame 1,
                        // giving a one-second pause before the first windup.
                        if (allReady)
                        {
                            Game1.map.mapScript.SetFlag("active");
                            CharlieWin.sfx.Music.SetMusic("beats");
                            mode = MODE_NORMAL;
                            throwPhase = THROW_PHASE_NONE;
                            frame = 1; mode = MODE_NORMAL;
                        }
                    }
                    break;
                case REWIND:
                    // frame counts down at double speed. tUse places each player tUse+80 left of
                    // their baby; frame 1 gives 230, and frame 0 gives 80.
                    frame -= Game1.frameTime * 2;
                    float tUse = frame * 150;
                    for (int i = 0; i < 4; i++)
                    {
                        if (Game1.character[i].exists)
                        {
                            // The baby is rebuilt if it is missing or if its defIdx differs from
                            // its player's; the rebuilt baby's seat does not have the -320 shift
                            // that Init gives slots 2 and 3.
                            if (!Game1.character[i + 4].exists
                                || Game1.character[i + 4].defIdx != Game1.character[i].defIdx)
                            {
                                Game1.character[i + 4].Init(new Vector3(400 + i * 100, 700 + i * 90, 0) + new Vector3(300, -10, 0), -1,
                                    BABY + Game1.character[i].monsterDef, Character.Team.GoodGuys);
                                Game1.character[i + 4].cAnim.SetAnimation(SIT[i], true);
                                Game1.character[i + 4].face = Character.FACE_RIGHT;
                            }

                            if (Game1.character[i + 4].exists)
                            {
                                Game1.character[i + 4].cAnim.SetAnimation(SIT[i], true);
                            }

                            Game1.character[i].loc = Game1.character[i + 4].loc - new Vector3(tUse + 80, 10, 0);
                        }
                    }

                    // When the rewind ends it skips NONE and goes straight to WINDUP, counting a
                    // new throw and regrabbing every existing player's baby.
                    if (frame <= 0)
                    {
                        throwPhase = THROW_PHASE_WINDUP;
                        frame = 1; mode = MODE_NORMAL;
                        throwCount++;

                        for (int i = 0; i < 4; i++)
                        {
                            if (Game1.character[i].exists)
                            {
                                Game1.character[i].face = Character.FACE_RIGHT;

                                Game1.character[i + 4].cAnim.SetAnimation(GRABBED, true);
                                Game1.character[i + 4].grabbedBy = i;
                                Game1.character[i + 4].grabbable = true;

                                Game1.character[i].cAnim.SetAnimation(LEASH_THROW, true);
                                Game1.character[i].grabbing = i + 4;

                                // Five steps of 0.033 move the throw animation about 0.165 ahead,
                                // so this windup starts partway in.
                                for (int m = 0; m < 5; m++)
                                {
                                    Game1.character[i].cAnim.Update(0.033f); //skip a frame or two
                                }
                            }
                        }
                    }
                    break;
                case MODE_NORMAL:
                    switch (throwPhase)
                    {
                        case THROW_PHASE_NONE:
                            {
                                // frame counts down from the 1 set by MODE_PRE or CAM_BACK. At 0
                                // every existing player regrabs their baby and starts the throw
                                // animation.
                                frame -= Game1.frameTime;
                                if (frame <= 0)
                                {
                                    for (int i = 0; i < 4; i++)
                                    {
                                        if (Game1.character[i].exists)
                                        {
                                            Game1.character[i].face = Character.FACE_RIGHT;

                                            Game1.character[i + 4].cAnim.SetAnimation(GRABBED, true);
                                            Game1.character[i + 4].grabbedBy = i;
                                            Game1.character[i + 4].grabbable = true;

                                            Game1.character[i].cAnim.SetAnimation(LEASH_THROW, true);
                                            Game1.character[i].grabbing = i + 4;
                                        }
                                    }
                                    throwPhase = THROW_PHASE_WINDUP;
                                    throwCount++;
                                }
                            }
                            break;
                        case THROW_PHASE_WINDUP:
                            {
                                //wait til LEASH_THROW_END
                                bool isWindup = false;
                                bool isThrow = false;
                                for (int i = 0; i < 4; i++)
                                {
                                    if (Game1.character[i].exists)
                                    {
                                        if (Game1.character[i].cAnim.animName == LEASH_THROW)
                                        {
                                            isWindup = true;
                                        }
                                        if (Game1.character[i].cAnim.animName == LEASH_THROW_END)
                                        {
                                            isThrow = true;
                                        }
                                    }
                                }

                                if (!isThrow && isWindup)
                                {
                                    break;
                                }

                                for (int i = 0; i < 4; i++)
                                {
                                    if (Game1.character[i].exists)
                                    {
                                        // Each baby is let go and launched right with X speed 1100
                                        // and a random upward Z speed from 600 to 700;
                                        // GetRandomFloat picks a different height for each baby.
                                        Game1.character[i].grabbing = -1;
                                        Game1.character[i + 4].grabbedBy = -1;
                                        Game1.character[i + 4].state = Character.STATE_AIR;
                                        Game1.character[i + 4].traj = new Vector3(1100, 0, Rand.GetRandomFloat(600, 700));
                                        Game1.character[i + 4].cAnim.SetAnimation("fly", true);
                                        Game1.character[i + 4].face = Character.FACE_RIGHT;

                                        Game1.character[i].cAnim.SetAnimation(LEASH_THROW_END, true);

                                        CharlieWin.sfx.Sound.PlaySnd(sfx.Sound.Category.Vox, "fallbaby");
                                    }
                                }

                                CharlieWin.sfx.Sound.SetBabyFall(true);

                                throwPhase = THROW_PHASE_THROW;
                                // The current camera is saved as destVec/destZoom. CAM_BACK later
                                // eases back to this view, and HASKEY starts from it.
                                destVec = MapEdit.ScrollManager.scroll;
                                destZoom = MapEdit.ScrollManager.zoom;

                                // MakeTrash does nothing on a client. The host's new trash reaches
                                // clients through the list HostNetSend writes next.
                                MakeTrash();

                                if (NetSession.IsHost())
                                {
                                    needsNetSendTrash = true;
                                }
                            }
                            break;
                        case THROW_PHASE_THROW:
                            bool isStillFlying = false;

                            // In netplay, any baby whose X speed is below 1100 while it is still
                            // left of X 2000 is launched again as WINDUP does it. A client that
                            // gets THROW from the host without having run WINDUP's launch catches
                            // up here.
                            if (NetSession.IsHost()
                                || NetSession.IsClient())
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    if (Game1.character[i].exists
                                        && Game1.character[i + 4].traj.X < 1100
                                        && Game1.character[i + 4].loc.X < 2000)
                                    {
                                        Game1.character[i].grabbing = -1;
                                        Game1.character[i + 4].grabbedBy = -1;
                                        Game1.character[i + 4].state = Character.STATE_AIR;
                                        Game1.character[i + 4].traj = new Vector3(1100, 0, Rand.GetRandomFloat(600, 700));
                                        Game1.character[i + 4].cAnim.SetAnimation("fly", true);
                                        Game1.character[i + 4].face = Character.FACE_RIGHT;

                                        Game1.character[i].cAnim.SetAnimation(LEASH_THROW_END, true);
                                    }
                                }
                            }
                            // Babies that don't exist are skipped, so a game with no babies at all
                            // passes straight to REEL_IN.
                            for (int i = 0; i < 4; i++)
                            {
                                if (Game1.character[i + 4].exists)
                                {
                                    if (Game1.character[i + 4].state == Character.STATE_AIR)
                                    {
                                        isStillFlying = true;
                                        landFrame[i] = 0;
                                    }
                                    // Each baby's Y is pinned to 5 above its player's on every
                                    // frame, so in flight the baby moves only in X and height.
                                    Game1.character[i + 4].loc.Y = Game1.character[i].loc.Y - 5;
                                }
                            }

                            // The phase moves on only when no baby is still in the STATE_AIR state,
                            // meaning all have landed.
                            if (!isStillFlying)
                            {
                                CharlieWin.sfx.Sound.SetBabyFall(false);
                                throwPhase = THROW_PHASE_REEL_IN;
                            }
                            break;
                        case THROW_PHASE_REEL_IN:
                            // Players are pinned to fixed lanes (X 400 + i*100, Y at least 625)
                            // while each baby is dragged back left toward its player.
                            bool anyOnScreen = false;
                            for (int i = 0; i < 4; i++)
                            {
                                if (Game1.character[i].exists)
                                {
                                    Game1.character[i].loc.X = 400 + i * 100;
                                    if (Game1.character[i].loc.Y < 625)
                                    {
                                        Game1.character[i].loc.Y = 625;
                                    }
                                }
                                if (Game1.character[i + 4].exists)
                                {
                                    if (landFrame[i] < 10)
                                    {
                                        landFrame[i] += Game1.frameTime;
                                    }
                                    // A baby more than 50 right of its player is pulled left.
                                    // Unless it is eating, it moves 300 per second, plus (2700 -
                                    // scroll.X) * 2 per second while the camera's scroll X is
                                    // below 2700. Example: scroll.X 2200 adds 1000, for 1300 per
                                    // second in all.
                                    if (Game1.character[i + 4].loc.X > Game1.character[i].loc.X + 50)
                                    {
                                        Game1.character[i + 4].charKeys.keyRight = true;

                                        if (Game1.character[i + 4].cAnim.animName != "eat")
                                        {
                                            Game1.character[i + 4].loc.X -= 300 * Game1.frameTime;

                                            if (MapEdit.ScrollManager.scroll.X < 2700)
                                            {
                                                Game1.character[i + 4].loc.X -= (2700 - MapEdit.ScrollManager.scroll.X) * Game1.frameTime * 2;
                                            }
                                        }


                                        Game1.character[i + 4].loc.Y = Game1.character[i].loc.Y;
                                        // Once the pull brings the baby within 50 of its player,
                                        // it switches to its seat pose.
                                        if (Game1.character[i + 4].loc.X < Game1.character[i].loc.X + 50)
                                        {
                                            Game1.character[i + 4].cAnim.SetAnimation(SIT[i], true);
                                        }
                                    }

                                    // anyOnScreen is true while any baby is still right of
                                    // screen X -50, meaning still visible. The phase waits
                                    // until every baby is off the left edge.
                                    if (MapEdit.ScrollManager.GetScreenLoc(Game1.character[i + 4].loc, 0).X > -50)
                                    {
                                        anyOnScreen = true;
                                    }

                                    //check cash
                                    for (int j = 0; j < Game1.pMan.particle.Length; j++)
                                    {
                                        if (Game1.pMan.particle[j].exists
                                            && Game1.pMan.particle[j].type == CharlieWin.particles.ParticleCatalog.WEAPON)
                                        {
                                            Vector3 gap = Game1.pMan.particle[j].loc - Game1.character[i + 4].loc;
                                            if (gap.X < 70 && gap.X > -5
                                                && gap.Y < 40 && gap.Y > -40)
                                            {
                                                Game1.character[i + 4].cAnim.SetAnimation("eat");
                                                Game1.character[i + 4].weapon = Game1.pMan.particle[j].flags;

                                                if (Game1.weapons.catalog[Game1.pMan.particle[j].flags].name == "trashkey")
                                                {
                                                    eaten[i] = 1;

                                                }
                                                Game1.pMan.particle[j].exists = false;
                                                Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.MONEYMSG,
                                                    Game1.character[i + 4].loc + new Vector3(70, 20, 120),
                                                    Vector3.Zero, 5, 0, 0, i);
                                                // GetPlayer is checked for null first, so a
                                                // character with no mapped player gets no cash.
                                                if(Game1.gamerPlayerMap.GetPlayer(Game1.character[i]) != null)
                                                {
                                                    Game1.gamerPlayerMap.GetPlayer(Game1.character[i]).AddCash(.05f);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The phase waits until every baby has left the screen to the left,
                            // and then records the current camera as the start of the ease back.
                            if (anyOnScreen)
                            {
                                break;
                            }
                            origVec = MapEdit.ScrollManager.scroll;
                            origZoom = MapEdit.ScrollManager.zoom;
                            throwPhase = THROW_PHASE_CAM_BACK;
                            frame = 0;
                            for (int i = 0; i < 4; i++)
                            {
                                if (Game1.character[i + 4].exists)
                                {
                                    // Babies are moved next to their players (50 right, 10 down)
                                    // and set idle, which CAM_BACK uses as the cue to spit out
                                    // what they ate.
                                    Game1.character[i + 4].loc = Game1.character[i].loc + new Vector3(50, 10, 0);
                                    Game1.character[i + 4].cAnim.SetAnimation("idle");
                                }
                            }
                            break;
                        case THROW_PHASE_CAM_BACK:
                            // For the first 1.5 seconds the camera only eases back; after that,
                            // babies are held beside their players.
                            frame += Game1.frameTime;
                            if (frame > 1.5f)
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    if (Game1.character[i + 4].exists)
                                    {
                                        Game1.character[i + 4].loc = Game1.character[i].loc + new Vector3(50, 10, 0);
                                        // The puke animation is set only while the baby is still
                                        // idle. Once that animation replaces idle, the check no
                                        // longer matches, so it starts a single time unless the
                                        // baby goes back to idle.
                                        if (Game1.character[i + 4].cAnim.animName == "idle")
                                        {
                                            //spit out the trash
                                            if (eaten[i] == 1)
                                            {
                                                Game1.character[i + 4].cAnim.SetAnimation("keypuke", false);
                                                Game1.character[i + 4].weapon = Game1.weapons.GetWeapon("key");
                                            }
                                            else
                                            {
                                                Game1.character[i + 4].cAnim.SetAnimation("puke", false);
                                            }
                                        }
                                    }
                                }
                            }
                            // At frame 2 the UpdateScroll ease (frame/2) is complete, so the phase
                            // decides on the next step.
                            if (frame < 2)
                            {
                                break;
                            }
                            bool hasKey = false;
                            for (int i = 0; i < 4; i++)
                            {
                                if (eaten[i] == 1)
                                {
                                    hasKey = true;
                                }
                            }

                            if (hasKey)
                            {
                                throwPhase = THROW_PHASE_HASKEY;
                                frame = 0;
                                // origVec is set to destVec, the view the camera just reached, so
                                // HASKEY zooms in from there. When several slots have eaten set,
                                // the highest one wins, because each match overwrites destVec.
                                origVec = destVec;
                                origZoom = destZoom;
                                for (int i = 0; i < 4; i++)
                                {
                                    if (eaten[i] == 1)
                                    {
                                        destVec = new Vector2(Game1.character[i + 4].loc.X, Game1.character[i + 4].loc.Y - 100);
                                        destZoom = -8;
                                    }
                                }
                            }
                            else
                            {
                                // Without the key, the next windup begins after another one-second
                                // countdown in NONE.
                                throwPhase = THROW_PHASE_NONE;
                                frame = 1;
                            }

                            break;
                        case THROW_PHASE_HASKEY:
                            frame += Game1.frameTime;
                            for (int i = 0; i < 4; i++)
                            {
                                if (eaten[i] == 1)
                                {
                                    // The key baby walks right at 200 per second until X 800. The
                                    // camera target tracks a point 100 above it, and jumpVec
                                    // records where the jump will start.
                                    if (Game1.character[i + 4].loc.X < 800)
                                    {
                                        Game1.character[i + 4].loc.X += Game1.frameTime * 200;
                                    }

                                    destVec = new Vector2(Game1.character[i + 4].loc.X, Game1.character[i + 4].loc.Y - 100);

                                    jumpVec = Game1.character[i + 4].loc;
                                    jumpVec.Z = 0;
                                }
                            }

                            // After 3 seconds the camera begins its move to the dozer view,
                            // starting from wherever HASKEY's partial ease left it.
                            if (frame > 3)
                            {
                                throwPhase = THROW_PHASE_JUMP_DOZER;
                                frame = -0.1f;
                                origVec = MapEdit.ScrollManager.scroll;
                                origZoom = MapEdit.ScrollManager.zoom;
                                destVec = new Vector2(Game1.character[DOZER_IDX].loc.X + 300, Game1.character[DOZER_IDX].loc.Y - 300);
                                destZoom = -8;
                            }
                            break;
                        case THROW_PHASE_JUMP_DOZER:
                            // Half speed: frame runs from -0.1 up to 1 in about 2.2 seconds, and
                            // the first 0.2 seconds are a jump windup.
                            frame += Game1.frameTime * 0.5f;
                            // The jumper is the highest baby slot that ate the key, or else the
                            // first existing baby slot from 4 to 7.
                            int jumpDude = -1;
                            for (int i = 0; i < 4; i++)
                            {
                                if (eaten[i] == 1)
                                {
                                    jumpDude = i + 4;
                                }
                            }
                            if (jumpDude == -1)
                            {
                                for(int i=4; i < 8; i++)
                                {
                                    if(Game1.character[i].exists)
                                    {
                                        jumpDude = i;
                                        break;
                                    }
                                }
                            }
                            
                            if (frame < 0)
                            {
                                Game1.character[jumpDude].face = Character.FACE_RIGHT;
                                Game1.character[jumpDude].cAnim.SetAnimation("jumpw");
                            }
                            else
                            {
                                Game1.character[jumpDude].cAnim.SetAnimation("flyw");
                                // The baby moves in a straight line from jumpVec to 500 above the
                                // dozer, with a sine arc added to height that peaks at frame 0.5.
                                // Example: with the dozer at Z 0, frame 0.5 gives Z 250 + 500 =
                                // 750.
                                Game1.character[jumpDude].loc = jumpVec + (
                                    (Game1.character[DOZER_IDX].loc + new Vector3(0, 0, 500) - jumpVec) * (frame));
                                Game1.character[jumpDude].loc.Z += (float)
                                    Math.Sin((frame) * MathHelper.Pi) * 500;
                                Game1.character[jumpDude].state = Character.STATE_AIR;
                                Game1.character[jumpDude].face = Character.FACE_RIGHT;

                                // Landing hands the baby to the dozer as a grab and resets frame
                                // for the drive.
                                if (frame > 1)
                                {
                                    throwPhase = THROW_PHASE_DOZER_KILL;
                                    frame = 0;

                                    if (jumpDude > -1)
                                    {
                                        Game1.character[DOZER_IDX].grabbing = jumpDude;
                                        Game1.character[jumpDude].grabbedBy = DOZER_IDX;
                                        Game1.character[jumpDude].grabbable = true;

                                        Game1.character[DOZER_IDX].cAnim.SetAnimation("sit");
                                        Game1.character[jumpDude].cAnim.SetAnimation("jmidgrabbed");
                                    }
                                }

                            }

                            break;
                        case THROW_PHASE_DOZER_KILL:
                            // destVec is rebuilt over the dozer at the start of each frame, so the
                            // shake added below lasts one frame and does not build up.
                            destVec = new Vector2(Game1.character[DOZER_IDX].loc.X + 300, Game1.character[DOZER_IDX].loc.Y - 300);
                            destZoom = -8;
                            // This check runs before frame is advanced, so the drive sound starts
                            // one frame after the driving itself does.
                            if (frame > 2)
                            {
                                CharlieWin.sfx.Sound.PlaySpre(sfx.Sound.SPRE_DOZER_DRIVE);
                            }
                            for (int i = 0; i < 4; i++)
                            {
                                if (eaten[i] == 1)
                                {
                                    Game1.character[i + 4].face = Character.FACE_RIGHT;
                                    Game1.character[i + 4].loc.Y = Game1.character[DOZER_IDX].loc.Y - 2;
                                    
                                }
                            }

                            frame += Game1.frameTime;
                            if (frame > 2)
                            {
                                // After a 2-second pause the dozer drives right at 200 per second.
                                // driveFrame wraps at 2π, and at 0.4 per second one cycle takes
                                // about 15.7 seconds.
                                Game1.character[DOZER_IDX].loc.X += Game1.frameTime * 200;
                                Game1.character[DOZER_IDX].driveFrame += Game1.frameTime * 0.4f;
                                if (Game1.character[DOZER_IDX].driveFrame > (float)Math.PI * 2)
                                {
                                    Game1.character[DOZER_IDX].driveFrame -= (float)Math.PI * 2;
                                }

                                // Smash points are placed ahead of the dozer: three around 300 in
                                // front at different heights, and one further ahead and lower.
                                Game1.sMan.DoSmash(new Vector3(Game1.character[DOZER_IDX].loc.X + 300, Game1.character[DOZER_IDX].loc.Y, 10));
                                Game1.sMan.DoSmash(new Vector3(Game1.character[DOZER_IDX].loc.X + 300, Game1.character[DOZER_IDX].loc.Y - 100, 10));
                                Game1.sMan.DoSmash(new Vector3(Game1.character[DOZER_IDX].loc.X + 300, Game1.character[DOZER_IDX].loc.Y - Rand.GetRandomFloat(0,100), 10));
                                Game1.sMan.DoSmash(new Vector3(Game1.character[DOZER_IDX].loc.X + 400, Game1.character[DOZER_IDX].loc.Y + 500, 10));


                                destVec += Rand.GetRandomVec2(-1, 1, -1, 1);

                                if(QuakeManager.quake > 0)
                                {
                                    // On top of the ±1 jitter, the shake grows with
                                    // QuakeManager.quake at up to 85 units per unit of quake.
                                    destVec += QuakeManager.quake * Rand.GetRandomVec2(-1, 1, -1, 1) * 85;

                                }
                            }
                            

                            // After 20 seconds, origin and destination are swapped so MODE_OUT eases
                            // the camera back to its pre-cutscene view. Babies without the key are
                            // removed; the rider stays on the dozer.
                            if (frame > 20)
                            {
                                Vector2 tVec = origVec;
                                float tZoom = origZoom;
                                origVec = destVec;
                                origZoom = destZoom;
                                destVec = tVec;
                                destZoom = tZoom;
                                mode = MODE_OUT;
                                frame = 0;
                                for (int i = 0; i < 4; i++)
                                {
                                    if (eaten[i] != 1)
                                    {
                                        Game1.character[i + 4].exists = false;
                                    }
                                }
                            }
                            break;
                    }
                    break;
                case MODE_OUT:
                    // The dozer keeps driving and smashing at two points while the camera eases
                    // back over 2 seconds.
                    Game1.character[DOZER_IDX].loc.X += Game1.frameTime * 200;
                    Game1.character[DOZER_IDX].driveFrame += Game1.frameTime * 0.4f;
                    if (Game1.character[DOZER_IDX].driveFrame > (float)Math.PI * 2)
                    {
                        Game1.character[DOZER_IDX].driveFrame -= (float)Math.PI * 2;
                    }

                    Game1.sMan.DoSmash(new Vector3(Game1.character[DOZER_IDX].loc.X + 300, Game1.character[DOZER_IDX].loc.Y, 10));
                    Game1.sMan.DoSmash(new Vector3(Game1.character[DOZER_IDX].loc.X + 300, Game1.character[DOZER_IDX].loc.Y - 100, 10));

                    frame += Game1.frameTime;
                    // After 2 seconds the map script gets "fundone", leaving to the left is
                    // allowed again, the mode is killed, slots 4 to 8 are cleared, and every
                    // particle is removed, not only the trash.
                    if (frame > 2)
                    {
                        Game1.map.mapScript.SetFlag("fundone");
                        Game1.map.transMgr.canTransLeft = true;
                        Kill();
                        for(int i=4; i < 9; i++)
                        {
                            Game1.character[i].exists = false;
                        }
                        for(int i=0; i < Game1.pMan.particle.Length; i++)
                        {
                            Game1.pMan.particle[i].exists = false;
                        }
                    }
                    break;
            }
            
            base.Update();
        }
        /// <summary>
        /// Reports true only while the dozer is actually driving in DOZER_KILL, using the same
        /// frame &gt; 2 test that starts the drive. It stays false in MODE_OUT even though the
        /// dozer is still moving.
        /// </summary>
        internal bool KillDozering()
        {
            if(mode == MODE_NORMAL
                && throwPhase == THROW_PHASE_DOZER_KILL)
            {
                return frame > 2;
            }
            return false;
        }

        private void MakeTrash()
        {
            // Runs only on the host or offline. Every particle, not only trash, is cleared before
            // 32 random trash weapons are scattered over X 2000 to 6000 and Y 600 to 1150 at
            // ground height.
            if (!NetSession.IsClient())
            {
                for (int i = 0; i < Game1.pMan.particle.Length; i++)
                {
                    Game1.pMan.particle[i].exists = false;
                }
                for (int i = 0; i < 32; i++)
                {
                    Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.WEAPON, Rand.GetRandomVec3(2000, 6000, 600, 1150, 0, 0), Vector3.Zero, 0, 0,
                        Game1.weapons.GetWeapon("trash" + Rand.GetRandomInt(1, 4).ToString()), -1);
                }

                // throwCount is already incremented when the windup starts, so the first throw
                // sees 1 and the key first appears on the third throw, placed closer, between X
                // 2000 and 4000.
                if (throwCount > 2)
                {
                    Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.WEAPON, Rand.GetRandomVec3(2000, 4000, 600, 1150, 0, 0), Vector3.Zero, 0, 0,
                        Game1.weapons.GetWeapon("trashkey"), -1);
                }
            }
        }

        /// <summary>
        /// Covers the same phases as GetOpenCeiling, but checks throwPhase alone, without checking
        /// mode.
        /// </summary>
        internal bool Throwing()
        {
            return throwPhase == THROW_PHASE_THROW
                || throwPhase == THROW_PHASE_REEL_IN;
        }

        /// <summary>
        /// Draws the leash for baby c from its player in slot c.ID-4 as a chain of 21 stretched,
        /// rotated sprites, and only during THROW and REEL_IN. It also writes to characters: it
        /// lifts c.loc.Z to at least 0, and on the ground it pins one end's Y to the other.
        /// </summary>
        internal void DrawLeash(Character c)
        {
            if (mode != MODE_NORMAL
                || (throwPhase != THROW_PHASE_THROW
                && throwPhase != THROW_PHASE_REEL_IN))
            {
                return;
            }
            MonsterDef md = Game1.monsterMgr.GetMonsterDef(c.monsterDef);
            if (md == null)
            {
                return;
            }

            // Sprite 18 of the monster's first texture is the leash segment. Its origin is shifted
            // so it is measured from the sprite rectangle's corner.
            int leashType = 18;
            XTexture tex = Game1.textures[md.tex[0]];
            Rectangle rect = tex.GetSpriteRect(leashType);
            Vector2 origin = tex.GetSpriteOrigin(leashType);

            origin.X -= rect.X;
            origin.Y -= rect.Y;

            float dif = c.loc.X - Game1.character[c.ID - 4].loc.X;
            int parts = 22;

            // The mid-leash arc grows with distance and is capped at 600. Example: a gap of 3000
            // gives a hill of 300, and any gap of 6000 or more gives 600.
            float hill = dif * 0.1f;
            if (hill > 600)
            {
                hill = 600;
            }
            // Divisor that turns a segment's world length into an X scale for the sprite; at a
            // screen width of 1280 it is 70.
            float scale = 70 * (1280 / MapEdit.ScrollManager.screenSize.X);

            if (c.state == Character.STATE_AIR)
            {
                if (c.loc.Z < 0)
                {
                    c.loc.Z = 0;
                }
                for (int i = 1; i < parts; i++)
                {
                    // Point i is at fraction i/22 along the line from player to baby. It is raised
                    // by that fraction of the baby's height and by a sine hump that peaks
                    // mid-leash.
                    Vector2 pos = new Vector2(Game1.character[c.ID - 4].loc.X + dif * ((float)i / parts),
                        Game1.character[c.ID - 4].loc.Y - c.loc.Z * ((float)i / parts) - (float)Math.Sin(((float)i / parts) * 3.14f) * hill);
                    Vector2 posNext = new Vector2(Game1.character[c.ID - 4].loc.X + dif * ((float)(i + 1) / parts),
                        Game1.character[c.ID - 4].loc.Y - c.loc.Z * ((float)(i + 1) / parts) - (float)Math.Sin((((float)(i + 1)) / parts) * 3.14f) * hill);

                    // The final segment ends exactly at the baby's drawn position, so the chain
                    // reaches the baby with no gap.
                    if(i == parts - 1)
                    {
                        posNext = new Vector2(c.loc.X, c.loc.Y - c.loc.Z);
                    }
                    SpriteTools.sprite.Draw(tex.GetTexture(),
                        MapEdit.ScrollManager.GetScreenLoc(pos + new Vector2(0, -80), 0),
                        rect, Color.White, Trig.GetAngle(posNext, pos), origin,
                        new Vector2(Trig.GetDist(pos, posNext) / scale, MapEdit.ScrollManager.cannedDepth[0] * 0.5f),
                        SpriteEffects.None, 1);
                }
            }
            else
            {
                if (c.loc.Z < 0)
                {
                    c.loc.Z = 0;
                }
                // While eating, the player's Y follows the baby; otherwise the baby's Y follows
                // the player.
                bool didEat = c.cAnim.animName == "eat";
                if (didEat)
                {
                    Game1.character[c.ID - 4].loc.Y = c.loc.Y;
                }
                else
                {
                    c.loc.Y = Game1.character[c.ID - 4].loc.Y;
                }

                for (int i = 1; i < parts; i++)
                {
                    Vector2 pos = new Vector2(Game1.character[c.ID - 4].loc.X + dif * ((float)i / parts),
                        Game1.character[c.ID - 4].loc.Y - c.loc.Z * ((float)i / parts) - (float)Math.Sin(((float)i / parts) * 3.14f) * hill);
                    Vector2 posNext = new Vector2(Game1.character[c.ID - 4].loc.X + dif * ((float)(i + 1) / parts),
                        Game1.character[c.ID - 4].loc.Y - c.loc.Z * ((float)(i + 1) / parts) - (float)Math.Sin((((float)(i + 1)) / parts) * 3.14f) * hill);

                    if (i == parts - 1)
                    {
                        posNext = new Vector2(c.loc.X, c.loc.Y - c.loc.Z);
                    }

                    // Adding landFrame*1000 lets the flight arc drop onto the ground within a few
                    // hundredths of a second of landing, since the clamp below then caps each
                    // point at the player's Y plus its slack.
                    pos.Y += landFrame[c.ID - 4] * 1000;
                    posNext.Y += landFrame[c.ID - 4] * 1000;
                    float slack = GetSlack(parts - 1 - i);
                    if (didEat)
                    {
                        // This keeps slack 45 at about 45 and lifts the small slacks near the
                        // baby: 5 becomes 17.
                        slack = 13.500001f + slack * 0.7f;
                    }

                    if (pos.Y > Game1.character[c.ID - 4].loc.Y + slack)
                    {
                        pos.Y = Game1.character[c.ID - 4].loc.Y + slack;
                    }
                    // posNext is one step nearer the baby, so it uses the next smaller slack
                    // index. For the last segment the index is -1, which gives about -10.3.
                    slack = GetSlack(parts - 2 - i);
                    if (didEat)
                    {
                        slack = 13.500001f + slack * 0.7f;
                    }
                    if (posNext.Y > Game1.character[c.ID - 4].loc.Y + slack)
                    {
                        posNext.Y = Game1.character[c.ID - 4].loc.Y + slack;
                    }

                    SpriteTools.sprite.Draw(tex.GetTexture(),
                        MapEdit.ScrollManager.GetScreenLoc(pos + new Vector2(0, -60), 0),
                        rect, Color.White, Trig.GetAngle(posNext, pos), origin,
                        new Vector2(Trig.GetDist(pos, posNext) / scale, MapEdit.ScrollManager.cannedDepth[0] * 0.5f),
                        SpriteEffects.None, 1);
                }
            }
            
        }

        /// <summary>
        /// Slack below the player's Y, by a segment's distance from the baby end. Distances 0 to 3
        /// follow a quarter sine from 5: 0 gives 5, 2 gives about 33.3 and 3 gives about 42. From 4
        /// on it is 45, and negative distances go below 5.
        /// </summary>
        private float GetSlack(int dif)
        {
            if (dif < 4)
            {
                return ((float)Math.Sin(dif / 4.0f * (float)(Math.PI / 2)) * 40f) + 5;
            }
            return 45;
        }

        /// <summary>
        /// Reports the reel-in only in MODE_NORMAL, so a leftover REEL_IN value in another mode
        /// reads false.
        /// </summary>
        internal bool GetReelin()
        {
            if (mode == MODE_NORMAL)
            {
                return throwPhase == THROW_PHASE_REEL_IN;
            }

            return false;
        }
    }
}
