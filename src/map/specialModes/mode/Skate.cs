/*
 * Runs a rail-style skateboard sequence for up to four player slots. Init places a board character
 * in slot i+4 beside each existing player, near the first node of the map's skate sequence. Update
 * in BOARDING waits for each player to step onto their board and press attack, then switches to
 * MODE_NORMAL. There, each player walks to node 0, gets a SkateRider that moves along the
 * sequence, and must press the prompted key near each SkateJump; a missed or wrong press costs
 * health. Per-slot jumpState is sent over the network after the base and in-pre data, and Kill
 * runs once every player has finished or been removed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using static melvelinPort;
using CharlieWin.map;
using CharlieWin.map.sequence;
using CharlieWin.character;
using CharlieWin.sfx;
using CharlieWin.netplay;
using CharlieWin.map.sequence.skate;
using MapEdit;
using MapEdit.map.sequence;
using MapEdit.map;
using CharlieWin.debug;

namespace CharlieWin.map.specialModes.mode {
    public class Skate : SpecialMode {
        /// <summary>
        /// Animation names passed to SetAnimation. SKATE_JUMP is also used as a sound effect name,
        /// both when boarding and when a jump type begins.
        /// </summary>
        public const string SKATE = "skate";
        public const string SKATE_KICK = "skatekick";
        public const string SKATE_GRIND = "skategrind";
        public const string SKATE_JUMP = "skatejump";
        public const string SKATE_FLY = "skatefly";
        public const string SKATE_PIPE_D = "skatepiped";
        public const string SKATE_CROUCH = "skatecrouch";
        public const string SKATE_PIPE_U = "skatepipeu";
        public const string SKATE_PIPE_FLIP = "skatepipeflip";
        public const string SKATE_PIPE_VERT = "skatepipevert";
        public const string SKATE_PIPE_FLIP_D = "skatepipeflipd";
        public const string SKATE_HIT = "skatehit";
        public const string SKATEBOARD = "skateboard";
        public const string SKATE_UP = "skateup";

        /// <summary>
        /// BOARDING is its own mode value; it is checked before MODE_IN and MODE_NORMAL in every
        /// branch of this class.
        /// </summary>
        private const int BOARDING = 3;

        /// <summary>
        /// Values compared against SkateRider.type; Update picks animations, looping sounds,
        /// particles and the spacing rule from them. JUMP, PIPE_FLIP, PIPE_FLIP_D and PIPE_VERT
        /// count as airborne, so no jump prompt is offered while a rider is in one of them.
        /// </summary>
        private const int NORMAL = 0;
        private const int JUMP = 1;
        private const int PIPE_U = 2;
        private const int PIPE_FLIP = 3;
        private const int PIPE_FLIP_D = 4;
        private const int PIPE_VERT = 5;
        private const int GRIND = 6;
        private const int CROUCH = 7;
        private const int PIPE_D = 8;
        
        /// <summary>
        /// Built in Init from the map's skate sequence; its skateJump list is walked in order
        /// through each rider's jumpNode index.
        /// </summary>
        private SkateJumpMgr skateJumpMgr;
        /// <summary>
        /// Indexed by player slot 0-3. An entry stays null until that player reaches node 0 in
        /// MODE_IN or MODE_NORMAL, and a null entry sends a jump state of 0.
        /// </summary>
        private SkateRider[] rider = new SkateRider[4];

        internal override void DrawBack() {
            base.DrawBack();
        }

        /// <summary>
        /// Reads in the same order the other side writes: base data, the in-pre block, then four
        /// jump-state bytes. ClearPlusFours runs between the in-pre block and the jump states.
        /// </summary>
        internal override void HostNetReceive(PacketReader reader) {
            base.HostNetReceive(reader);
            RecvInPre(reader);
            ClearPlusFours();
            ReadJumpStates(reader);
        }
        /// <summary>
        /// Must mirror the receive order; a mismatch would shift the four jump bytes onto the wrong
        /// fields. Always returns false.
        /// </summary>
        internal override bool HostNetSend(PacketWriter writer) {
            base.HostNetSend(writer);
            SendInPre(writer);
            WriteJumpStates(writer);
            return false;
        }
        /// <summary>
        /// Always writes exactly four bytes, one per slot, so the reader can consume a fixed count
        /// whether or not riders exist.
        /// </summary>
        private void WriteJumpStates(PacketWriter writer) {
            for (int i = 0; i < 4; i++) {
                if (rider[i] != null)
                    NetPacker.WriteByte(writer, rider[i].jumpState);
                else
                    NetPacker.WriteByte(writer, 0);
            }
        }

        /// <summary>
        /// Same sequence as HostNetReceive, so host and client packets share one layout.
        /// </summary>
        internal override void ClientNetReceive(PacketReader reader) {
            base.ClientNetReceive(reader);
            RecvInPre(reader);
            ClearPlusFours();
            ReadJumpStates(reader);
        }
        /// <summary>
        /// Consumes all four bytes unconditionally to keep the stream aligned, but applies a value
        /// only to an existing remote character that already has a rider. Local riders keep their
        /// own input-driven state.
        /// </summary>
        private void ReadJumpStates(PacketReader reader) {
            for (int i = 0; i < 4; i++) {
                int jumpState = NetPacker.ReadByte(reader);
                if (Game1.character[i].exists && Game1.character[i].charUpdate.IsRemoteCharacter()) {
                    if (rider[i] != null)
                        rider[i].jumpState = jumpState;
                }
            }
        }
        internal override void ClientNetSend(PacketWriter writer) {
            base.ClientNetSend(writer);
            SendInPre(writer);
            WriteJumpStates(writer);
        }

        /// <summary>
        /// Riders are cleared so a restarted sequence begins with every player walking to node 0
        /// again.
        /// </summary>
        public override void Init() {
            frame = 3;
            mode = BOARDING;
            for (int i = 0; i < rider.Length; i++)
                rider[i] = null;

            // Clients make sure the skate sequence exists and has nodes before the jump manager
            // and the board placement below read node[0].
            if (NetSession.IsClient()) {
                if (Game1.Map().sequenceMgr.skate == null)
                    Game1.Map().sequenceMgr.skate = new SkateSequence();
                if (Game1.Map().sequenceMgr.skate.node.Count <= 0)
                    Game1.map.mapScript.SkateFix();
            }
            skateJumpMgr = new SkateJumpMgr(Game1.Map().sequenceMgr.skate);
            // The board for player i goes in slot i+4, at node[0] shifted 100 left plus a
            // staggered offset: i=0 gives (0,-100), i=1 (-100,100), i=2 (-200,-100), i=3
            // (-300,100). Slot 3's board therefore lands 400 left of the node and 100 further in
            // Y.
            for (int i = 0; i < 4; i++) {
                if (Game1.character[i].exists) {
                    Game1.character[i + 4].Init(new Vector3(Game1.Map().sequenceMgr.skate.node[0].loc.X - 100, Game1.Map().sequenceMgr.skate.node[0].loc.Y, 0) + new Vector3(i / 2 * -200 - ((i % 2) * 100), (i % 2) * 200 - 100, 0), -1, Game1.character[i].monsterDef, Character.Team.GoodGuys);
                    Game1.character[i + 4].cAnim.SetAnimation(SKATEBOARD, true);
                    Game1.character[i + 4].face = 1;
                }
            }

            base.Init();
        }
        /// <summary>
        /// Resets frame to 3 and moves to MODE_OUT before the base exit logic runs.
        /// </summary>
        public override void Outit() {
            frame = 3;
            mode = MODE_OUT;
            base.Outit();
        }

        /// <summary>
        /// Inventory use and display are switched off for the whole mode.
        /// </summary>
        public override bool IsAnimatedInvUse() { return false; }
        public override bool CanShowInv(int ID) { return false; }
        /// <summary>
        /// While no transition runs and the player has not boarded, the action prompt moves to the
        /// board's screen position once the player stands inside the same 200 by 100 box that
        /// Update uses to accept boarding. Otherwise the base position is used.
        /// </summary>
        internal override Vector2 GetXActionVec(Character c) {
            if (Game1.map.transMgr.trans != TransitionMgr.TRANS_NONE) {
                return base.GetXActionVec(c);
            } else {
                if (Game1.character[c.ID + 4].exists && inReady[c.ID] <= 0) {
                    Vector3 vec = c.loc - Game1.character[c.ID + 4].loc;
                    if (vec.X > -100 && vec.X < 100 && vec.Y < 50 && vec.Y > -50) {
                        return ScrollManager.GetScreenLoc(Game1.character[c.ID + 4].loc, 0);
                    }
                }
            }
            return base.GetXActionVec(c);
        }
        /// <summary>
        /// In BOARDING, each unboarded player whose board exists gets a marker linking slot i+4 to
        /// i. Markers are skipped during transitions, in video-record mode and when the debug
        /// camera hides the HUD.
        /// </summary>
        public override void DrawMarkers() {
            if (Game1.map.transMgr.trans == TransitionMgr.TRANS_NONE && !DebugMgr.vidRecordMode && !DebugCam.hideHud) {
                if (mode == BOARDING) {
                    for (int i = 0; i < 4; i++) {
                        if (Game1.character[i + 4].exists && Game1.character[i].exists && inReady[i] <= 0)
                            DrawCharMarker(i + 4, i);
                    }
                }
                base.DrawMarkers();
            }
        }

        /// <summary>
        /// Movement is CHAR_MOVE_SKATE only in MODE_IN or MODE_NORMAL, and only while at least one
        /// existing player has no rider yet, so those players can walk to node 0. It is
        /// CHAR_MOVE_NONE throughout BOARDING, once every existing player rides, and when no player
        /// exists.
        /// </summary>
        public override int GetCharMove(int ID) {
            if (mode == BOARDING) return CHAR_MOVE_NONE;
            bool allDead = true;
            for (int i = 0; i < 4; i++) {
                if (Game1.character[i].exists) {
                    if (rider[i] == null)
                        allDead = false; 
                }
            }
            if (allDead) return CHAR_MOVE_NONE;

            if (mode == MODE_IN || mode == MODE_NORMAL) return CHAR_MOVE_SKATE;
            return CHAR_MOVE_NONE;
        }
        /// <summary>
        /// The ceiling is open only in MODE_NORMAL, while barriers are lifted in both MODE_IN and
        /// MODE_NORMAL.
        /// </summary>
        internal override bool GetOpenCeiling() {
            return mode == MODE_NORMAL;
        }
        /// <summary>
        /// Nothing is drawn in BOARDING, not even the base foreground. Otherwise each rider with a
        /// pending prompt gets the button for its jumpKey, drawn with a small random wobble in
        /// rotation and scale. A jumpState of 2 adds sprite 107 on top, and a jumpState of 1 adds
        /// sprite 108.
        /// </summary>
        internal override void DrawFore() {
            if (mode == BOARDING) {
            } else {
                SpriteTools.BeginAlpha();
                for (int i = 0; i < 4; i++) {
                    if (rider[i] == null) continue;

                    // Offline every rider counts as local; in a host or client session, prompts
                    // for remote characters are not drawn on this machine.
                    bool remoteChar = false;
                    if (NetSession.IsHost() || NetSession.IsClient())
                        remoteChar = Game1.character[i].charUpdate.IsRemoteCharacter();

                    if (!remoteChar && rider[i].jumpKey > -1) {
                        Vector2 p = ScrollManager.GetScreenLoc(rider[i].location, 0);
                        p.Y += 80;
                        // Keeps the prompt from going below screen y 620. A rider at screen y 600
                        // would put the prompt at 680, which is clamped to 620.
                        if (p.Y > 620)
                            p.Y = 620;
                        InputAction ia = InputAction.JumpAccept;
                        // jumpKey 0-3 maps to jump, grab, normal attack and heavy attack, matching
                        // the key checks in Update. Any other value leaves JumpAccept.
                        switch (rider[i].jumpKey) {
                            case 0:
                                ia = InputAction.JumpAccept;
                                break;
                            case 1:
                                ia = InputAction.GrabCancel;
                                break;
                            case 2:
                                ia = InputAction.NormalAttack;
                                break;
                            case 3:
                                ia = InputAction.HeavyAttack;
                                break;
                        }
                        melvelinPort.DrawButtonAttrib(ia, p, Color.White, Rand.GetRandomFloat(-0.1f, 0.1f), new Vector2(64, 64), Rand.GetRandomFloat(0.8f, 0.81f), SpriteEffects.None, 1f);
                        switch (rider[i].jumpState) {
                            case 2:
                                Game1.drawMgr.GetSpritesTexture().Draw(p, 107, new Vector2(1, 1) * Rand.GetRandomFloat(0.8f, 0.81f), Rand.GetRandomFloat(-0.1f, 0.1f), 1, 1, 1, 1);
                                break;
                            case 1:
                                Game1.drawMgr.GetSpritesTexture().Draw(p, 108, new Vector2(1, 1) * Rand.GetRandomFloat(0.8f, 0.81f), Rand.GetRandomFloat(-0.1f, 0.1f), 1, 1, 1, 1);
                                break;
                        }
                    }
                }
                SpriteTools.End();
                base.DrawFore();
            }
        }
        /// <summary>
        /// Barriers are lifted only while riders can be active.
        /// </summary>
        internal override bool GetNoBarriers() {
            switch (mode) {
                case MODE_IN:
                case MODE_NORMAL:
                    return true;
            }
            return false;
        }
        internal override bool GetFriendlyFireBlock() { return true; }

        public override void Update() {
            switch (mode) {
                // In BOARDING, FixDeadChars runs first, then a board is respawned for any player
                // who has not boarded. Boarding needs the player inside the box around the board,
                // attack pressed, and both teamup state and character state at 0.
                case BOARDING: {
                        FixDeadChars();
                        bool alldone = true;
                        for (int i = 0; i < 4; i++) {
                            // Boards are marked ethereal every frame. A player in
                            // teamupEndSelfDestructMode gets no board refresh here.
                            if (Game1.character[i].exists && !Game1.character[i].teamupEndSelfDestructMode) {
                                Game1.character[i + 4].ethereal = true;
                                if (inReady[i] <= 0)
                                    if (!Game1.character[i + 4].exists) {
                                    Game1.character[i + 4].Init(new Vector3(Game1.Map().sequenceMgr.skate.node[0].loc.X - 100, Game1.Map().sequenceMgr.skate.node[0].loc.Y, 0) + new Vector3(i / 2 * -200 - ((i % 2) * 100), (i % 2) * 200 - 100, 0), -1, Game1.character[i].monsterDef, Character.Team.GoodGuys);
                                    Game1.character[i + 4].cAnim.SetAnimation(SKATEBOARD, true);
                                    Game1.character[i + 4].face = 1;
                                }
                            }
                        }
                        // During a transition, boards are refreshed but no boarding or completion
                        // check runs.
                        if (Game1.map.transMgr.trans != TransitionMgr.TRANS_NONE) break;
                        for (int i = 0; i < 4; i++) {
                            if (!Game1.character[i].exists) continue;
                            Game1.character[i + 4].ethereal = true;
                            // inReady <= 0 means the player has not boarded. Boarding snaps the
                            // player onto the board, removes the board and sets inReady to 0.5.
                            // The else branch then adds frameTime until inReady reaches 1, so each
                            // player counts as done about half a second after boarding.
                            if (inReady[i] <= 0) {
                                alldone = false;
                                Vector3 aDist = Game1.character[i].loc - Game1.character[i + 4].loc;
                                if (aDist.X > -100 && aDist.X < 100 && aDist.Y < 50 && aDist.Y > -50 &&
                                    Game1.character[i].charKeys.keyAttack && Game1.character[i].charTeamup.state == 0 &&
                                    Game1.character[i].state == 0) {

                                    Sound.PlaySnd(Sound.Category.FX, SKATE_JUMP);

                                    Game1.character[i].loc = Game1.character[i + 4].loc;
                                    Game1.character[i].face = 1;
                                    Game1.character[i + 4].exists = false;
                                    Game1.character[i].cAnim.SetAnimation(SKATE_UP, true);
                                    // Leaving to the left is disabled as soon as anyone boards.
                                    inReady[i] = .5f;
                                    Game1.map.transMgr.canTransLeft = false;
                                }
                            } else {
                                inReady[i] += Game1.frameTime;
                                if (inReady[i] < 1) alldone = false;
                            }
                        }
                        // Waits until every existing player has boarded and finished the
                        // half-second delay. With no existing players, the mode switches on the
                        // first frame without a transition.
                        if (!alldone) break;

                        // The switch to MODE_NORMAL sets the "active" map flag, starts the "beats"
                        // track, removes all four boards and starts each player's kick animation.
                        Game1.map.mapScript.SetFlag("active");
                        Music.SetMusic("beats");
                        mode = MODE_NORMAL;
                        for (int i = 0; i < 4; i++) {
                            Game1.character[i + 4].exists = false;
                            if (Game1.character[i].exists)
                                Game1.character[i].cAnim.SetAnimation(SKATE_KICK, true);
                        }
                        break;
                    }
                case MODE_IN:
                // MODE_IN and MODE_NORMAL share this loop. alldone stays true only if every
                // existing player has a finished rider, so one walking, riding or falling player
                // keeps the mode alive.
                case MODE_NORMAL: {
                        bool alldone = true;
                        for (int i = 0; i < 4; i++) {
                            Character c = Game1.character[i];
                            if (!c.exists) continue;
                            // A player with hp below 0 is shown in jhit with state 1 and kept
                            // until loc.Z is 100 or below, then removed. While the player is above
                            // 100, the mode cannot end.
                            if (c.hp < 0) {
                                c.cAnim.SetAnimation("jhit");
                                c.state = 1;
                                if (c.loc.Z > 100) alldone = false; else c.exists = false;
                                continue;
                            }

                            // A riderless player walks toward node 0 at 300 units per second on
                            // each axis, stopping within 4 units. Within 8 units on both axes the
                            // player gets a new SkateRider, and MODE_IN becomes MODE_NORMAL.
                            if (rider[i] == null) {
                                alldone = false;
                                Vector2 dest = Game1.Map().sequenceMgr.skate.node[0].loc;
                                if (c.loc.X < dest.X - 4) c.loc.X += Game1.frameTime * 300;
                                if (c.loc.Y < dest.Y - 4) c.loc.Y += Game1.frameTime * 300;
                                if (c.loc.X > dest.X + 4) c.loc.X -= Game1.frameTime * 300;
                                if (c.loc.Y > dest.Y + 4) c.loc.Y -= Game1.frameTime * 300;
                                if (c.loc.X > dest.X - 8 && c.loc.X < dest.X + 8 &&
                                    c.loc.Y > dest.Y - 8 && c.loc.Y < dest.Y + 8) {
                                    rider[i] = new SkateRider();
                                    if (mode == MODE_IN)
                                        mode = MODE_NORMAL;
                                }
                                continue;
                            }

                            // A finished rider is skipped here; the player was already launched on
                            // the frame the rider finished.
                            if (rider[i].done) continue;
                            alldone = false;

                            // Reset every frame, so a prompt exists only while the rider is within
                            // range of its next jump.
                            rider[i].jumpKey = -1;
                            // jumpNode indexes the next SkateJump; after the last one, no more
                            // prompts or hits occur.
                            if (rider[i].jumpNode < skateJumpMgr.skateJump.Count) {
                                SkateJump skateJump = skateJumpMgr.skateJump[rider[i].jumpNode];
                                float skateDist = (skateJump.loc - rider[i].location).Length();
                                // Within 20 units the jump is resolved. No input counts as a fail
                                // (2), the result is kept in lastState for the animations, and
                                // jumpState is cleared for the next jump. A fail plays the hit
                                // sound and voice and deals damage scaled by CharStats.levelFac
                                // for the map level.
                                if (skateDist < 20) {
                                    rider[i].jumpNode++;
                                    if (rider[i].jumpState == 0) rider[i].jumpState = 2;
                                    rider[i].lastState = rider[i].jumpState;
                                    rider[i].jumpState = 0;
                                    if (rider[i].lastState == 2) {
                                        Sound.PlaySnd(Sound.Category.FX, "hit");
                                        c.charVox.Hit();
                                        c.Damage(CharStats.levelFac[Game1.Map().level], null, c.loc.Z + Rand.GetRandomFloat(50, 100));
                                        if (c.hp < 0) {
                                            c.cAnim.SetAnimation("jhit");
                                            c.state = 1;
                                            c.traj = new Vector3();
                                            // A player killed by the fail is stopped and pushed to
                                            // at least Y 1600, with the difference turned into
                                            // height. At Y 1500 the player moves to Y 1600 and Z
                                            // rises by 100, so the hp branch above keeps them
                                            // until they drop to Z 100.
                                            if (c.loc.Y < 1600) {
                                                c.loc.Z += 1600 - c.loc.Y;
                                                c.loc.Y = 1600;
                                            }
                                        }
                                    }
                                } else if (skateDist < 1200) {
                                    // Between 20 and 1200 units, a grounded rider (not JUMP,
                                    // PIPE_FLIP, PIPE_FLIP_D or PIPE_VERT) is shown the jump's
                                    // key.
                                    bool airborne = false;
                                    switch (rider[i].type) {
                                        case JUMP:
                                        case PIPE_FLIP:
                                        case PIPE_FLIP_D:
                                        case PIPE_VERT:
                                            airborne = true;
                                            break;
                                    }
                                    if (!airborne) {
                                        rider[i].jumpKey = skateJump.key;
                                        // The first press decides: the matching button sets 1, and
                                        // any of the other three buttons sets 2. The wrong-key
                                        // test runs second, so pressing both at once gives 2. Once
                                        // nonzero, jumpState holds until the jump is passed.
                                        if (rider[i].jumpState == 0) {
                                            switch (rider[i].jumpKey) {
                                                case 0:
                                                    if (c.charKeys.keyJump) rider[i].jumpState = 1;
                                                    if (c.charKeys.keyAttack || c.charKeys.keyStrong || c.charKeys.keyGrab) rider[i].jumpState = 2;
                                                    break;
                                                case 1:
                                                    if (c.charKeys.keyGrab) rider[i].jumpState = 1;
                                                    if (c.charKeys.keyAttack || c.charKeys.keyStrong || c.charKeys.keyJump) rider[i].jumpState = 2;
                                                    break;
                                                case 2:
                                                    if (c.charKeys.keyAttack) rider[i].jumpState = 1;
                                                    if (c.charKeys.keyJump || c.charKeys.keyStrong || c.charKeys.keyGrab) rider[i].jumpState = 2;
                                                    break;
                                                case 3:
                                                    if (c.charKeys.keyStrong) rider[i].jumpState = 1;
                                                    if (c.charKeys.keyAttack || c.charKeys.keyJump || c.charKeys.keyGrab) rider[i].jumpState = 2;
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                            // The type before rider.Update is kept so that a change of type can
                            // trigger the takeoff and landing sounds below.
                            int lastType = rider[i].type;
                            rider[i].Update(Game1.frameTime, Game1.Map().sequenceMgr.skate);

                            // A player in jhit is left to fall and is not placed back on the
                            // rider.
                            if (c.cAnim.animName == "jhit") continue;
                            // A rider that has just finished throws its player off with the fly
                            // animation and a velocity of (100, 0, 600). The done check at the top
                            // of the loop skips that player afterward.
                            if (rider[i].done) {
                                c.cAnim.SetAnimation("fly", true);
                                c.loc.Z = 1;
                                c.traj = new Vector3(100, 0, 600);
                                c.state = 1;
                                continue;
                            }

                            // Entering JUMP, PIPE_FLIP or PIPE_FLIP_D plays the jump sound, and
                            // leaving one plays skateland. Changes into or out of PIPE_VERT play
                            // neither.
                            if (rider[i].type != lastType) {
                                switch (rider[i].type) {
                                    case JUMP:
                                    case PIPE_FLIP:
                                    case PIPE_FLIP_D:
                                        Sound.PlaySnd(Sound.Category.FX, SKATE_JUMP);
                                        break;
                                }
                                switch (lastType) {
                                    case JUMP:
                                    case PIPE_FLIP:
                                    case PIPE_FLIP_D:
                                        Sound.PlaySnd(Sound.Category.FX, "skateland");
                                        break;
                                }
                            }

                            // Looping sound 6 plays while grinding and 7 on the other grounded
                            // types; airborne types request neither.
                            switch (rider[i].type) {
                                case GRIND:
                                    Sound.PlaySpre(6);
                                    break;
                                case NORMAL:
                                case PIPE_U:
                                case CROUCH:
                                case PIPE_D:
                                    Sound.PlaySpre(7);
                                    break;
                            }

                            // Slots 1-3 keep pace with a leader. mult steps back from i with
                            // wraparound (for i=2: 1, 0, 3, 2) to the first slot whose character
                            // has hp >= 0. At the latest it reaches i itself, which gives a zero
                            // gap.
                            if (i > 0) {
                                int mult = i;
                                bool findNext = true;
                                for (int k = 0; k < 4; k++) {
                                    mult = (mult + 3) % 4;
                                    if (Game1.character[mult].hp >= 0) {
                                        findNext = true;
                                        break;
                                    }
                                }
                                if (findNext) {
                                    if (rider[i].type == NORMAL || rider[i].type == GRIND || rider[i].type == CROUCH) {
                                        if (rider[mult] != null && rider[i] != null)
                                            if (rider[mult].node == rider[i].node) {
                                                // Applies only to grounded types, and only when both
                                                // riders are on the same node. The gap, (leader.prog
                                                // - follower.prog) / lastlength * 100, is compared
                                                // with 30 / lastlength plus or minus 10 /
                                                // lastlength. With lastlength 100 the band is 0.2 to
                                                // 0.4. A prog gap of 0.1 moves the follower back by
                                                // 5 * frameTime, never below 0. A gap of 0.5 moves
                                                // it forward by the same amount.
                                                float prog = rider[mult].prog - rider[i].prog;
                                                prog /= rider[i].lastlength;
                                                prog *= 100;

                                                float dest = 30f;

                                                dest /= rider[i].lastlength;
                                                if (prog < dest - (10f / rider[i].lastlength)) {
                                                    rider[i].prog -= Game1.frameTime * 500 / rider[i].lastlength;
                                                    if (rider[i].prog < 0)
                                                        rider[i].prog = 0;
                                                }
                                                if (prog > dest + (10f / rider[i].lastlength)) {
                                                    rider[i].prog += Game1.frameTime * 500 / rider[i].lastlength;
                                                }
                                            }
                                    }
                                }
                            }

                            // The player's position follows the rider with Z reset to 0, so the
                            // per-type Z jitter below is applied fresh each frame.
                            c.loc = new Vector3(rider[i].location.X, rider[i].location.Y, 0);
                            c.face = rider[i].face;
                            // Airborne types add a woosh particle at a random offset within plus
                            // or minus 100 in X, plus or minus 50 in Y, and 0-150 in height.
                            if (rider[i].type == JUMP || rider[i].type == PIPE_FLIP ||
                                rider[i].type == PIPE_FLIP_D || rider[i].type == PIPE_VERT) {
                                Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.WOOSH, c.loc + Rand.GetRandomVec3(-100, 100, -50, 50, 0, 150), new Vector3(), Rand.GetRandomFloat(0.15f, 1f), 0, 0, 0);
                            }
                            // JUMP and the three pipe air types show SKATE_HIT when the last
                            // resolved jump failed (lastState 2).
                            switch (rider[i].type) {
                                case NORMAL:
                                    c.cAnim.SetAnimation(SKATE_KICK);
                                    c.loc.Z += Rand.GetRandomFloat(-2f, 2f);
                                    break;
                                case JUMP:
                                    if (rider[i].lastState == 2) {
                                        c.cAnim.SetAnimation(SKATE_HIT);
                                    } else {
                                        c.cAnim.SetAnimation(SKATE_JUMP);
                                    }
                                    break;
                                case PIPE_U:
                                    c.cAnim.SetAnimation(SKATE_PIPE_U);
                                    c.loc.Z += Rand.GetRandomFloat(-5f, 5f);
                                    // During the first part of PIPE_U and PIPE_D, prog drives the
                                    // animation: key = int(prog * 2) and frame = fractional part *
                                    // 10. For example, prog 0.7 gives key 1 and frame 4.
                                    if (rider[i].prog < 1) {
                                        c.cAnim.key = (int)(rider[i].prog * 2);
                                        c.cAnim.frame = (rider[i].prog * 2) - c.cAnim.key;
                                        c.cAnim.frame *= 10;
                                    }
                                    Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.WOOSH, c.loc, new Vector3(), Rand.GetRandomFloat(0.15f, 1f), 0, 0, 0);
                                    break;
                                case PIPE_FLIP:
                                    if (rider[i].lastState == 2) {
                                        c.cAnim.SetAnimation(SKATE_HIT);
                                    } else {
                                        c.cAnim.SetAnimation(SKATE_PIPE_FLIP);
                                    }
                                    break;
                                case PIPE_FLIP_D:
                                    if (rider[i].lastState == 2) {
                                        c.cAnim.SetAnimation(SKATE_HIT);
                                    } else {
                                        c.cAnim.SetAnimation(SKATE_PIPE_FLIP_D);
                                    }
                                    break;
                                case PIPE_VERT:
                                    if (rider[i].lastState == 2) {
                                        c.cAnim.SetAnimation(SKATE_HIT);
                                    } else {
                                        c.cAnim.SetAnimation(SKATE_PIPE_VERT);
                                    }
                                    break;
                                case GRIND:
                                    c.cAnim.SetAnimation(SKATE_GRIND);
                                    c.loc.Z += Rand.GetRandomFloat(-5f, 5f);
                                    break;
                                case CROUCH:
                                    c.cAnim.SetAnimation(SKATE_CROUCH);
                                    break;
                                case PIPE_D:
                                    c.cAnim.SetAnimation(SKATE_PIPE_D);
                                    c.loc.Z += Rand.GetRandomFloat(-5f, 5f);
                                    if (rider[i].prog < 1) {
                                        c.cAnim.key = (int)(rider[i].prog * 2);
                                        c.cAnim.frame = (rider[i].prog * 2) - c.cAnim.key;
                                        c.cAnim.frame *= 10;
                                    }
                                    Game1.pMan.AddParticle(CharlieWin.particles.ParticleCatalog.WOOSH, c.loc, new Vector3(), Rand.GetRandomFloat(0.15f, 1f), 0, 0, 0);
                                    break;
                            }
                            // Non-grinding riders are spread in Y by -7.5 + 5i, giving -7.5, -2.5,
                            // 2.5 and 7.5 for slots 0-3; a grinding rider keeps the rider's Y.
                            if (rider[i].type != GRIND) {
                                c.loc.Y += -7.5f + i * 5;
                            }
                        }
                        // Kill runs once no existing player is still walking, riding or falling,
                        // which includes the case with no players at all.
                        if (alldone) {
                            Kill();
                        }
                    }
                    break;
            }
            base.Update();
        }
    }
}
