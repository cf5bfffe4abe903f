/*
 * Owns the four local Player objects and ties them to the four shared character slots in
 * Game1.character, which Game1.gamerPlayerMap maps to players. Each frame, Update runs every
 * player. While the game state is 2, Update also runs the in-game join menu and then
 * CheckConflicts, which lays out the players' inventory panels on screen. CharSelectUpdate drives
 * the same join flow from the character-select screen, and Player.state carries each player
 * through these flows. Most other members act only on players in state 3 or on characters that
 * exist, and input queries, flag checks, shop conflict checks, map start placement and a
 * background save all read the same player array.
 */
using Microsoft.Xna.Framework;
using System;
using System.Threading;

namespace CharlieWin.player
{
    public class PlayerMgr
    {
        /// <summary>
        /// Fifteen slots in groups of five per band. The constructor fills slots 0, 1 and 4 from
        /// the clothes library, then derives band 1 into slots 5, 6 and 9 and band 2 into slots 10,
        /// 11 and 14; the other slots stay null.
        /// </summary>
        public ClothesEdit.clothes.Clothes[] hair;

        /// <summary>
        /// Number of existing characters, recounted on every Update and never below 1.
        /// </summary>
        public int heroCount;
        /// <summary>
        /// Damped hero count, 1 + (heroCount - 1) * 0.25; four heroes give 1.75.
        /// </summary>
        public float softHeroCount;
        /// <summary>
        /// Damped again, 1 + (softHeroCount - 1) * 0.5; four heroes give 1.375.
        /// </summary>
        public float softerHeroCount;
        /// <summary>
        /// Always four entries, created once in the constructor and indexed by player ID; Reset
        /// locks on this array.
        /// </summary>
        private Player[] player;

        /// <summary>
        /// Character slot indices of the drawn inventory panels, sorted left to right by anchor X,
        /// with -1 in unused entries; rebuilt on every CheckConflicts call.
        /// </summary>
        private int[] invOrder;

        /// <summary>
        /// Writes each player's inv.nudgeGoalVec so that visible inventory panels don't overlap
        /// horizontally, stay within screen margins and are lifted if they would run off the
        /// bottom. A panel's anchor is its character's screen X, pushed 200 px toward the facing
        /// side when the panel width is 160: face 1 gives +200 and face 0 gives -200.
        /// </summary>
        public void CheckConflicts()
        {
            // Allocated on first use and cleared to -1 so that the insertion below can find free
            // entries.
            if (invOrder == null) invOrder = new int[4];
            for (int i = 0; i < invOrder.Length; i++) invOrder[i] = -1;

            int drawees = 0;
            for (int i = 0; i < 4; i++)
            {
                // Only existing characters that have a player and a panel width above -1 take
                // part; the others keep their nudges untouched.
                if (!Game1.character[i].exists) continue;
                Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[i]);
                if (p == null) continue;
                if (p.GetInvWidth() <= -1) continue;
                // The horizontal nudge is reset before the layout is recomputed, so the passes
                // below start from the raw anchor.
                p.inv.nudgeGoalVec.X = 0;
                drawees++;
                float x = MapEdit.ScrollManager.GetScreenLoc(Game1.character[i].loc + new Vector3(p.GetInvWidth() == 160 ? (Game1.character[i].face - 0.5f) * 400 : 0, 0, 0), 0).X;
                // Insertion sort. The panel takes the first free entry, or the first entry whose
                // occupant lies further right, after the later entries shift one place toward
                // index 3.
                for (int j = 0; j < invOrder.Length; j++)
                {
                    if (invOrder[j] == -1)
                    {
                        invOrder[j] = i;
                        break;
                    }
                    else
                    {
                        Player p1 = Game1.gamerPlayerMap.GetPlayer(Game1.character[invOrder[j]]);
                        float x1 = MapEdit.ScrollManager.GetScreenLoc(Game1.character[invOrder[j]].loc + new Vector3(p1.GetInvWidth() == 160 ? (Game1.character[invOrder[j]].face - 0.5f) * 400 : 0, 0, 0), 0).X;
                        if (x1 > x)
                        {
                            // Entry 3 is still -1 whenever a shift happens, because at most four
                            // panels are inserted, so no index is lost.
                            for (int k = 3; k > j; k--) invOrder[k] = invOrder[k - 1];
                            invOrder[j] = i;
                            break;
                        }
                    }
                }
            }

            float maxNudge = 0;
            float lmostX = 0;
            float rmostX = 0;
            // Each panel is compared only with its left neighbour, whose nudge is already final,
            // so pushes accumulate from left to right.
            if (drawees > 1)
            {
                for (int j = 1; j < drawees; j++)
                {
                    Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[invOrder[j]]);
                    Player pm1 = Game1.gamerPlayerMap.GetPlayer(Game1.character[invOrder[j - 1]]);

                    float w = p.GetInvWidth();
                    float Wm1 = pm1.GetInvWidth();
                    float xm1 = MapEdit.ScrollManager.GetScreenLoc(Game1.character[invOrder[j - 1]].loc + new Vector3(Wm1 == 160 ? (Game1.character[invOrder[j - 1]].face - 0.5f) * 400 : 0, 0, 0), 0).X + pm1.inv.nudgeGoalVec.X;
                    float x = MapEdit.ScrollManager.GetScreenLoc(Game1.character[invOrder[j]].loc + new Vector3(w == 160 ? (Game1.character[invOrder[j]].face - 0.5f) * 400 : 0, 0, 0), 0).X;
                    // A width-160 panel uses an effective width of 180 + keyZoom * 50 and leans a
                    // further 30 px toward its facing side. All widths are then scaled by 0.85, so
                    // the overlap test uses 85 percent of each width.
                    if (w == 160)
                    {
                        w = 180 + Game1.character[invOrder[j]].charKeys.keyZoom * 50;
                        x += 30 * (Game1.character[invOrder[j]].face - 0.5f);
                    }
                    if (Wm1 == 160)
                    {
                        Wm1 = 180 + Game1.character[invOrder[j - 1]].charKeys.keyZoom * 50;
                        xm1 += 30 * (Game1.character[invOrder[j - 1]].face - 0.5f);
                    }
                    w *= 0.85f;
                    Wm1 *= 0.85f;
                    // Example with two width-350 panels anchored at X 400 and 500. Both widths
                    // become 297.5, the left panel's right edge is 548.75 and the right panel's
                    // left edge is 351.25, so the right panel gets a nudge of 197.5.
                    if ((x - w / 2) < (xm1 + Wm1 / 2))
                    {
                        p.inv.nudgeGoalVec.X = (xm1 + Wm1 / 2) - (x - w / 2);
                        if (p.inv.nudgeGoalVec.X > maxNudge) maxNudge = p.inv.nudgeGoalVec.X;
                    }
                    // lmostX and rmostX hold the outermost anchor centres, not panel edges, for
                    // the margin clamp below.
                    if (j == 1) lmostX = xm1;
                    if (j == drawees - 1) rmostX = x + p.inv.nudgeGoalVec.X;
                }
                // Every panel moves left by half the largest nudge so the group stays roughly
                // centred. In the example above, the panels end at 301.25 and 598.75, exactly
                // 297.5 apart. Width-350 panels at odd positions drop 50 px, staggering alternate
                // panels.
                for (int j = 0; j < drawees; j++)
                {
                    Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[invOrder[j]]);
                    p.inv.nudgeGoalVec.X -= maxNudge / 2;
                    if (j == 0) lmostX -= maxNudge / 2;
                    if (j == drawees - 1) rmostX -= maxNudge / 2;
                    if (j % 2 == 1 && p.GetInvWidth() == 350)
                    {
                        p.inv.nudgeGoalVec.Y = 50;
                    }
                    else
                    {
                        p.inv.nudgeGoalVec.Y = 0;
                    }
                }
                // Keeps anchor centres between 150 and the screen width minus 200. When both
                // limits are crossed, the right-side shift wins because it is assigned last.
                float xShift = 0;
                if (lmostX < 150) xShift = 150 - lmostX;
                if (rmostX > MapEdit.ScrollManager.screenSize.X - 200) xShift = -(rmostX - (MapEdit.ScrollManager.screenSize.X - 200));
                if (xShift != 0)
                {
                    for (int j = 0; j < drawees; j++)
                    {
                        Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[invOrder[j]]);
                        p.inv.nudgeGoalVec.X += xShift;
                    }
                }
            }
            else if (drawees == 1)
            {
                // A lone panel gets only the same margin clamp. Its nudge was just reset to 0, so
                // lmostX is its anchor.
                Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[invOrder[0]]);
                float w = p.GetInvWidth();
                lmostX = MapEdit.ScrollManager.GetScreenLoc(Game1.character[invOrder[0]].loc + new Vector3(w == 160 ? (Game1.character[invOrder[0]].face - 0.5f) * 400 : 0, 0, 0), 0).X + p.inv.nudgeGoalVec.X;
                rmostX = lmostX;
                float xShift = 0;
                if (lmostX < 150) xShift = 150 - lmostX;
                if (rmostX > MapEdit.ScrollManager.screenSize.X - 200) xShift = -(rmostX - (MapEdit.ScrollManager.screenSize.X - 200));
                if (xShift != 0)
                {
                    for (int j = 0; j < drawees; j++)
                    {
                        Player p1 = Game1.gamerPlayerMap.GetPlayer(Game1.character[invOrder[j]]);
                        p1.inv.nudgeGoalVec.X += xShift;
                    }
                }
            }

            // Vertical pass over all drawn panels. The reference Y is the screen Y plus the
            // vertical nudge, plus 180 for width-160 panels or minus 80 otherwise. Any amount past
            // the screen height is subtracted from the vertical nudge.
            for (int j = 0; j < drawees; j++)
            {
                Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[invOrder[j]]);

                float w = p.GetInvWidth();
                float y = MapEdit.ScrollManager.GetScreenLoc(Game1.character[invOrder[j]].loc + new Vector3(w == 160 ? (Game1.character[invOrder[j]].face - 0.5f) * 400 : 0, 0, 0), 0).Y + p.inv.nudgeGoalVec.Y;
                if (w != 160)
                {
                    y += -80;
                }
                else
                {
                    y += 180;
                }
                float yShift = y - MapEdit.ScrollManager.screenSize.Y;
                if (yShift > 0)
                {
                    p.inv.nudgeGoalVec.Y -= yShift;
                }
            }
        }

        /// <summary>
        /// Creates the four Player objects with IDs 0 to 3 and builds the hair table, whose base
        /// entries are looked up by name in Game1.clothes. heroCount and softHeroCount start at 1,
        /// the same floor Update applies.
        /// </summary>
        public PlayerMgr()
        {
            player = new Player[4];
            for (int i = 0; i < player.Length; i++)
            {
                player[i] = new Player(i);
            }
            hair = new ClothesEdit.clothes.Clothes[15];
            hair[0] = new ClothesEdit.clothes.Clothes(Game1.clothes.GetClothes("Charlie's Hair"));
            hair[1] = new ClothesEdit.clothes.Clothes(Game1.clothes.GetClothes("Lester's Hair"));
            hair[4] = new ClothesEdit.clothes.Clothes(Game1.clothes.GetClothes("Kelly's Hair"));

            SetClothesHair(1);
            SetClothesHair(2);

            heroCount = 1;
            softHeroCount = 1;
        }

        /// <summary>
        /// Fills this band's group of five hair slots (band * 5 plus 0, 1 and 4) from base slots 0,
        /// 1 and 4; band 2 writes slots 10, 11 and 14.
        /// </summary>
        private void SetClothesHair(int band)
        {
            hair[band * 5] = BandManager.GetNewHairClothes(hair[0], band);
            hair[1 + band * 5] = BandManager.GetNewHairClothes(hair[1], band);
            hair[4 + band * 5] = BandManager.GetNewHairClothes(hair[4], band);
        }

        /// <summary>
        /// Looks up the player ID that owns the character slot through gamerPlayerMap and returns
        /// that player.
        /// </summary>
        public Player LocalCharPlayer(int charID)
        {
            return player[Game1.gamerPlayerMap.GetCharPlayerID(charID)];
        }

        /// <summary>
        /// Playthrough 0 is always available. Playthrough n needs some existing character's player
        /// to have a flag formed from playthroughStr[n - 1] plus a fixed suffix.
        /// </summary>
        public bool GetPlaythroughAvailable(int ptod)
        {
            if (ptod == 0) return true;

            for (int i = 0; i < 4; i++)
            {
                CharlieWin.character.Character c = Game1.character[i];
                if (c.exists)
                {
                    Player p = Game1.gamerPlayerMap.GetPlayer(c);
                    if (p != null && p.flags.Contains(GameStateManager.playthroughStr[ptod - 1] + "***wongame***")) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Falls back to player 0 when Game1.mainPlayerIndex is negative.
        /// </summary>
        public Player GetMainPlayer()
        {
            if (Game1.mainPlayerIndex < 0) return player[0];
            return player[Game1.mainPlayerIndex];
        }

        public Player GetLocalPlayer(int playerID)
        {
            return player[playerID];
        }

        /// <summary>
        /// While holding the lock on the player array, clears band unlocks, zeroes each player's
        /// state, band and character choice, and runs the map's ClearClear; other code locking the
        /// same array waits until this finishes.
        /// </summary>
        public void Reset()
        {
            lock (player)
            {
                ResetBandUnlocks(null);
                for (int i = 0; i < player.Length; i++)
                {
                    player[i].state = 0;
                    player[i].bandIdx = 0;
                    player[i].charIdx = 0;
                }
                Game1.map.ClearClear();
            }
        }

        /// <summary>
        /// Order matters here. Players update first, so the in-game join menu and then
        /// CheckConflicts see this frame's keys and states. The hero counts are taken last, so they
        /// include characters that joined this frame.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < player.Length; i++)
            {
                player[i].Update();
            }
            if (GameStateManager.gameState == 2)
            {
                InGameCharSelectUpdate();
                CheckConflicts();
            }
            heroCount = 0;
            for (int i = 0; i < 4; i++)
            {
                if (Game1.character[i].exists) heroCount++;
            }
            if (heroCount < 1) heroCount = 1;

            softHeroCount = heroCount;
            // Example with three heroes: softHeroCount becomes 1.5 and softerHeroCount 1.25.
            softHeroCount = ((softHeroCount - 1) * 0.25f) + 1;
            softerHeroCount = ((softHeroCount - 1) * 0.5f) + 1;
        }

        /// <summary>
        /// Players in state 3 or 4 move to state 6 with initialsCursor rewound to 0; other players
        /// are left alone.
        /// </summary>
        internal void EndGame()
        {
            for (int i = 0; i < player.Length; i++)
            {
                if ((player[i].state == 3) || (player[i].state == 4))
                {
                    player[i].state = 6;
                    player[i].initialsCursor = 0;
                }
            }
        }

        /// <summary>
        /// Like EndGame, but state-2 players also move to 6, and any player not already in state 6
        /// returns to state 0.
        /// </summary>
        internal void CreditsUpdate()
        {
            for (int i = 0; i < player.Length; i++)
            {
                if (player[i].state == 3 || player[i].state == 2 || player[i].state == 4)
                {
                    player[i].state = 6;
                    player[i].initialsCursor = 0;
                }
                else if (player[i].state != 6)
                {
                    player[i].state = 0;
                }
            }
        }

        /// <summary>
        /// Places joined players starting from the map's left side.
        /// </summary>
        internal void LeftMapInit()
        {
            MapInit(false);
        }

        /// <summary>
        /// Places joined players mirrored from the map's right side.
        /// </summary>
        internal void RightMapInit()
        {
            MapInit(true);
        }

        /// <summary>
        /// For each state-3 player, places the character at a staggered start point and moves it if
        /// that spot is blocked. It then raises HP, refreshes the health item and flags clothes for
        /// network sync. Finally it sends every player's scores to Game1.leader. The map is xSize *
        /// 1280 px wide in 128 px cells, so a right-side start mirrors X as xSize * 1280 - X.
        /// </summary>
        internal void MapInit(bool right)
        {
            for (int i = 0; i < 4; i++)
            {
                CharlieWin.character.Character ply = Game1.character[i];
                Player pllr = Game1.gamerPlayerMap.GetPlayer(ply);
                if (pllr != null && pllr.state == 3)
                {
                    // Slot i starts at (500 + 100i, 700 + 90i); slot 2, for instance, starts at
                    // (700, 880).
                    Vector3 loc = new Vector3(500 + i * 100, 700 + i * 90, 0);
                    if (right) loc.X = (Game1.Map().xSize * 1280) - loc.X;
                    int upper = -1;
                    int lower = -1;
                    bool gotFloor = false;
                    // Column of the probe point, clamped to the map's xSize * 10 columns.
                    int col = (int)(loc.X / 128);
                    if (col < 0) col = 0;
                    if (col >= Game1.Map().xSize * 10) col = (Game1.Map().xSize * 10) - 1;

                    // Scans the column from top to bottom. Cells in the second case group, or with
                    // any unlisted code, set gotFloor. After that, each cell in the first group
                    // updates upper (first such row) and lower (last such row).
                    for (int j = 0; j < Game1.Map().ySize * 10; j++)
                    {
                        switch (Game1.Map().col[col, j])
                        {
                            case 0:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                            case 17:
                            case 18:
                            case 19:
                            case 20:
                            case 24:
                            case 25:
                            case 26:
                            case 27:
                            case 28:
                            case 29:
                            case 30:
                            case 31:
                            case 32:
                                if (gotFloor)
                                {
                                    if (upper == -1) upper = j;
                                    lower = j;
                                }
                                break;
                            case 1:
                            case 2:
                            case 11:
                            case 12:
                            case 21:
                            case 22:
                            case 23:
                            case 33:
                            case 34:
                            case 35:
                            case 36:
                            case 37:
                            case 38:
                            default:
                                gotFloor = true;
                                break;
                        }
                    }

                    // Init receives the unmirrored start point, so the mirror is applied again to
                    // ply.loc afterwards. Remote slots pass -1 where local slots pass the player's
                    // ID.
                    ply.Init(new Vector3(500 + i * 100, 700 + i * 90, 0), (Game1.gamerPlayerMap.charID[i].local ? pllr.ID : -1), pllr.GetMonsterdefFromIdx(), CharlieWin.character.Character.Team.GoodGuys, true);
                    if (right) ply.loc.X = (Game1.Map().xSize * 1280) - ply.loc.X;

                    // Moves the character when its spot collides, its ground is negative, or the
                    // probe column collides at Y 970. With a found range, Y becomes upper * 128 +
                    // 64 plus (ID + 1) / 6 of the range height: with upper 3, lower 7 and ID 0, Y
                    // is about 533. Without a range, Y moves down 100 px if it is still above
                    // 1100.
                    if (Game1.Map().TestCol(ply.loc) || Game1.Map().GetGround(ply.loc) < 0 || Game1.Map().TestCol(new Vector3(loc.X, 970, 0)))
                    {
                        if (upper > -1 && lower > -1)
                        {
                            ply.loc.Y = (upper * 128) + 64 + ((ply.ID + 1) / 6f * (lower - upper) * 128);
                        }
                        else if (ply.loc.Y < 1100)
                        {
                            ply.loc.Y += 100;
                        }
                    }
                    // X is then snapped with the map's GetMinimumX at the final location.
                    ply.loc.X = Game1.Map().GetMinimumX(ply.loc);

                    ply.controlIdx = (Game1.gamerPlayerMap.charID[i].local ? pllr.ID : -1);
                    ply.state = 0;
                    ply.cAnim.SetAnimation("idle");
                    // HP is raised to at least 10 before the health item is refreshed.
                    if (ply.hp < 10) ply.hp = 10;

                    pllr.UpdateHealthItem();
                    pllr.net.needsNetWriteClothes = true;
                }
            }
            // Five score arrays in player order, with 0 for any player not in state 3.
            Game1.leader.Write(0,
                new long[] {
                    (player[0].state == 3 ? player[0].score_damage : 0),
                    (player[1].state == 3 ? player[1].score_damage : 0),
                    (player[2].state == 3 ? player[2].score_damage : 0),
                    (player[3].state == 3 ? player[3].score_damage : 0)
                }, 
                new long[] {
                    (player[0].state == 3 ? player[0].score_hocked : 0),
                    (player[1].state == 3 ? player[1].score_hocked : 0),
                    (player[2].state == 3 ? player[2].score_hocked : 0),
                    (player[3].state == 3 ? player[3].score_hocked : 0)
                }, 
                new long[] {
                    (player[0].state == 3 ? player[0].score_looted : 0),
                    (player[1].state == 3 ? player[1].score_looted : 0),
                    (player[2].state == 3 ? player[2].score_looted : 0),
                    (player[3].state == 3 ? player[3].score_looted : 0)
                }, 
                new long[] {
                    (player[0].state == 3 ? player[0].score_brains : 0),
                    (player[1].state == 3 ? player[1].score_brains : 0),
                    (player[2].state == 3 ? player[2].score_brains : 0),
                    (player[3].state == 3 ? player[3].score_brains : 0)
                }, 
                new long[] {
                    (player[0].state == 3 ? player[0].score_food : 0),
                    (player[1].state == 3 ? player[1].score_food : 0),
                    (player[2].state == 3 ? player[2].score_food : 0),
                    (player[3].state == 3 ? player[3].score_food : 0)
                });
        }

        /// <summary>
        /// Draws the player of each active character slot. melvelinPort.RenderingPlayer is set to
        /// that player's ID (0 if negative) for the call and back to 0 afterwards.
        /// </summary>
        internal void Draw()
        {
            for (int i = 0; i < 4; i++)
            {
                if (Game1.gamerPlayerMap.charID[i].active)
                {
                    Player p = Game1.gamerPlayerMap.GetPlayer(Game1.character[i]);
                    melvelinPort.RenderingPlayer = (p.ID >= 0 ? p.ID : 0);
                    p.Draw(i, i);
                }
            }
            melvelinPort.RenderingPlayer = 0;
        }

        /// <summary>
        /// Turns every state-5 player into a state-3 player: their tutorials are cleared and the
        /// chosen charIdx becomes the character's definition index.
        /// </summary>
        internal void NewGame()
        {
            for (int i = 0; i < 4; i++)
            {
                CharlieWin.character.Character ply = Game1.character[i];
                Player pllr = Game1.gamerPlayerMap.GetPlayer(ply);
                if (pllr != null && pllr.state == 5)
                {
                    pllr.tut.KillAll();
                    pllr.state = 3;
                    ply.defIdx = pllr.charIdx;
                    Game1.debug.AddConsole("Inited " + (Game1.gamerPlayerMap.charID[i].local ? "local" : "remote") + " " + pllr.ID + ": " + i);
                }
            }
        }

        /// <summary>
        /// For each state-3 player: marks the character as existing and gives it the player's ID as
        /// control index (local slots) or -1 (remote slots). It then sets character state 1 at Z
        /// 9000 with full MP and refreshes the health item.
        /// </summary>
        internal void NewGameCharsInit()
        {
            for (int i = 0; i < 4; i++)
            {
                CharlieWin.character.Character ply = Game1.character[i];
                Player player = Game1.gamerPlayerMap.GetPlayer(ply);
                if (player != null && player.state == 3)
                {
                    Game1.debug.AddConsole("Char Inited " + (Game1.gamerPlayerMap.charID[i].local ? "local" : "remote") + " " + player.ID + ": " + i);
                    ply.exists = true;
                    if (Game1.gamerPlayerMap.charID[i].local)
                    {
                        ply.controlIdx = player.ID;
                    }
                    else
                    {
                        ply.controlIdx = -1;
                    }
                    ply.state = 1;
                    ply.loc.Z = 9000;
                    ply.mp = ply.GetMaxMP();

                    player.UpdateHealthItem();
                }
            }
        }

        /// <summary>
        /// Does nothing while the game state is 3. A first pass issues every tutorial draw before
        /// the second pass draws each player's game view, charDefib and post screen.
        /// </summary>
        internal void GameDraw()
        {
            if (GameStateManager.gameState == 3) return;
            for (int i = 0; i < 4; i++)
            {
                CharlieWin.character.Character ply = Game1.character[i];
                if (ply.exists)
                {
                    Player player = Game1.gamerPlayerMap.GetPlayer(ply);
                    if (player != null)
                    {
                        melvelinPort.RenderingPlayer = (player.ID >= 0 ? player.ID : 0);
                        player.GameDrawTut(ply);
                    }
                }
            }
            for (int i = 0; i < 4; i++)
            {
                if (!Game1.character[i].exists) continue;
                CharlieWin.character.Character ply = Game1.character[i];
                Player player = Game1.gamerPlayerMap.GetPlayer(ply);
                if (player == null) continue;

                melvelinPort.RenderingPlayer = (player.ID >= 0 ? player.ID : 0);
                player.GameDraw(ply);
                ply.charDefib.Draw(player);
                if (Game1.map.postScreen.active)
                {
                    if (Game1.map.postScreen.mode == 0)
                    {
                        Vector2 loc = new Vector2();
                        // Post screens sit 300 px apart around X 640, so slots 0 to 3 get X 190,
                        // 490, 790 and 1090.
                        loc.X = (640) + ((-1.5f + i) * 300);
                        loc.Y = 80;
                        player.postScreen.Draw(loc);
                    }
                }
            }
            melvelinPort.RenderingPlayer = 0;
        }

        /// <summary>
        /// The input helpers below share one shape. A negative idx returns the lowest player index
        /// whose key flag is set. Otherwise the helper returns idx if that player's flag is set. -1
        /// means no press.
        /// </summary>
        internal int GetUp(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyUp) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyUp) return idx;
            }
            return -1;
        }

        /// <summary>
        /// Same pattern, reading keyDown.
        /// </summary>
        internal int GetDown(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyDown) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyDown) return idx;
            }
            return -1;
        }

        /// <summary>
        /// Same pattern, reading keyLeftShoulder; GetRightShoulder reads keyRightShoulder.
        /// </summary>
        internal int GetLeftShoulder(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyLeftShoulder) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyLeftShoulder) return idx;
            }
            return -1;
        }

        internal int GetRightShoulder(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyRightShoulder) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyRightShoulder) return idx;
            }
            return -1;
        }

        /// <summary>
        /// Same pattern for keyLeft and, in the next method, keyRight.
        /// </summary>
        internal int GetLeft(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyLeft) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyLeft) return idx;
            }
            return -1;
        }

        internal int GetRight(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyRight) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyRight) return idx;
            }
            return -1;
        }

        /// <summary>
        /// Same pattern for the trigger flags.
        /// </summary>
        internal int GetLeftTrigger(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyLeftTrigger) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyLeftTrigger) return idx;
            }
            return -1;
        }

        internal int GetRightTrigger(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyRightTrigger) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyRightTrigger) return idx;
            }
            return -1;
        }

        /// <summary>
        /// Reads keyA. The parameterless GetAccept overload behaves like GetAccept(-1).
        /// </summary>
        internal int GetAccept(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyA) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyA) return idx;
            }
            return -1;
        }

        /// <summary>
        /// Reads keyUnlock.
        /// </summary>
        internal int GetUnlock(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyUnlock) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyUnlock) return idx;
            }
            return -1;
        }

        internal int GetY(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyY) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyY) return idx;
            }
            return -1;
        }

        internal int GetAccept()
        {
            for (int i = 0; i < player.Length; i++)
            {
                if (player[i].keyA)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reads keyBack.
        /// </summary>
        internal int GetCancel(int idx)
        {
            if (idx < 0)
            {
                for (int i = 0; i < player.Length; i++)
                {
                    if (player[i].keyBack) return i;
                }
                return -1;
            }
            else
            {
                if (player[idx].keyBack) return idx;
            }
            return -1;
        }

        /// <summary>
        /// The save runs on a new thread so the caller returns at once.
        /// </summary>
        internal void WritePlayers()
        {
            Thread objThread = new Thread(ThreadedPlayerWrite);
            objThread.Start();
        }

        /// <summary>
        /// Uses the store of the first local state-3 player as the target, copies in data from
        /// every later local state-3 player, and writes it once to slot 1, the slot NewPlayerClick
        /// reads back. If no local player is in state 3, nothing is written.
        /// </summary>
        internal void ThreadedPlayerWrite()
        {
            Player store = null;
            int i = 0;
            for (; i < player.Length; i++)
            {
                if (player[i].state == 3 && !player[i].remote)
                {
                    store = player[i];
                    break;
                }
            }
            if (store == null) return;

            // The pre-increment starts the scan one index past the chosen player.
            while (++i < player.Length)
            {
                if (player[i].state == 3 && !player[i].remote)
                {
                    store.CopyDataFromOtherPlayer(player[i]);
                }
            }
            store.store.Write(1, false, false);
        }

        /// <summary>
        /// Gives the player a fresh PlayerInv, replacing the previous one, and initialises its
        /// local character. Does nothing if the player has no character slot.
        /// </summary>
        internal void InitPlayerCharacter(int i)
        {
            CharlieWin.character.Character ply = Game1.gamerPlayerMap.GetLocalPlayerGamer(player[i]);
            if (ply != null)
            {
                player[i].inv = new CharlieWin.player.inv.PlayerInv(player[i]);
                InitCharacter(ply.ID, player[i], true);
            }
        }

        /// <summary>
        /// Remote counterpart, keyed by network ID. It also refreshes the character-select display
        /// and sets controlIdx to -1 last, so -1 is the final value whatever InitCharacter left.
        /// </summary>
        internal void InitRemotePlayerCharacter(byte pID)
        {
            Player player = Game1.gamerPlayerMap.GetNetPlayer(pID);
            CharlieWin.character.Character ply = Game1.gamerPlayerMap.GetRemotePlayerGamer(pID);
            if (player != null && ply != null)
            {
                player.inv = new CharlieWin.player.inv.PlayerInv(player);
                InitCharacter(ply.ID, player, false);
                SetCharSelectChar(ply.ID);
                ply.controlIdx = -1;
            }
        }

        /// <summary>
        /// Zeroes every magic cooldown and re-inits the character at the origin on the good team
        /// with the player's monster definition. Then it applies, in this order: band, looping fly
        /// animation, face 1, default clothes, icon and health item.
        /// </summary>
        private void InitCharacter(int cIdx, Player p, bool local)
        {
            CharlieWin.character.Character ply = Game1.character[cIdx];
            for (int i = 0; i < p.magic.coolDown.Length; i++)
            {
                p.magic.coolDown[i] = 0;
            }
            ply.Init(new Vector3(), p.ID, p.GetMonsterdefFromIdx(), CharlieWin.character.Character.Team.GoodGuys);
            ply.SetBand(p.bandIdx);
            ply.cAnim.SetAnimation("fly", true);
            ply.face = 1;
            ply.SetDefaultClothes(local);
            p.SetIcon(ply);
            p.UpdateHealthItem();
        }

        internal void PlayerCharacterAtk(int playerID)
        {
            CharacterAtk(Game1.gamerPlayerMap.GetLocalPlayerGamer(player[playerID]));
        }

        /// <summary>
        /// A null character is ignored; otherwise the factivate animation is forced.
        /// </summary>
        internal void CharacterAtk(CharlieWin.character.Character me)
        {
            if (me == null)
            {
                return;
            }
            me.cAnim.SetAnimation("factivate", true);
        }

        internal void PlayerCharacterUnatk(int playerID)
        {
            CharacterUnatk(Game1.gamerPlayerMap.GetLocalPlayerGamer(player[playerID]));
        }

        /// <summary>
        /// A null character is ignored; otherwise the fdeactivate animation is forced.
        /// </summary>
        internal void CharacterUnatk(CharlieWin.character.Character me)
        {
            if (me == null)
            {
                return;
            }
            me.cAnim.SetAnimation("fdeactivate", true);
        }

        /// <summary>
        /// In-game join menu, run every frame while the game state is 2. cantJoin is computed once
        /// per call from the special mode manager and applies to all four players.
        /// </summary>
        internal void InGameCharSelectUpdate()
        {
            CharlieWin.character.Character ply = null;

            bool cantJoin = !Game1.map.specialModeMgr.CanJoin() || Game1.map.specialModeMgr.GetHideHUD();

            for (int i = 0; i < player.Length; i++)
            {
                Player p = player[i];
                switch (p.state)
                {
                    // State 9 polls the store device until it appears or fails.
                    case 9:
                        UpdateGettingDevice(i, true);
                        break;
                    // State 0 keeps this player's character slot inactive. Pressing A starts the
                    // join flow or, when joining is blocked, enters state 8 with
                    // cantBringupInvFrame set to 1.
                    case 0:
                        {
                            ply = Game1.gamerPlayerMap.GetLocalPlayerGamer(p);
                            if (ply != null)
                            {
                                Game1.gamerPlayerMap.charID[ply.ID].active = false;
                            }
                            if (player[i].keyA)
                            {
                                if (cantJoin)
                                {
                                    p.state = 8;
                                    p.cantBringupInvFrame = 1;
                                }
                                else
                                {
                                    NewPlayerClick(player[i], true);
                                }
                            }
                        }
                        break;
                    // In-game picking. The preview character is rebuilt on every change but kept
                    // non-existent until A confirms.
                    case 2:
                        {
                            if (cantJoin)
                            {
                                p.state = 8;
                                p.cantBringupInvFrame = 1;
                                break;
                            }
                            ply = Game1.gamerPlayerMap.GetLocalPlayerGamer(p);
                            if (ply != null)
                            {
                                // Five characters to choose from. Adding ncs - 1 steps back with
                                // wraparound, so charIdx 0 becomes 4, and choices that conflict
                                // with another slot are skipped.
                                int ncs = 5;

                                if (p.keyUp)
                                {
                                    p.charIdx = (p.charIdx + (ncs - 1)) % ncs;
                                    while (Game1.gamerPlayerMap.GetSelectedCharConflict(ply, p))
                                    {
                                        p.charIdx = (p.charIdx + (ncs - 1)) % ncs;
                                    }
                                    InitPlayerCharacter(i);
                                    ply.exists = false;
                                    SetCharSelectCharFromPlayer(i);
                                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "throw");
                                }
                                else if (p.keyDown)
                                {
                                    p.charIdx = (p.charIdx + 1) % ncs;
                                    while (Game1.gamerPlayerMap.GetSelectedCharConflict(ply, p))
                                    {
                                        p.charIdx = (p.charIdx + 1) % ncs;
                                    }
                                    InitPlayerCharacter(i);
                                    ply.exists = false;
                                    SetCharSelectCharFromPlayer(i);
                                    CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "swing");
                                }
                                else if (p.keyLeft)
                                {
                                    // Band cycling keeps stepping (left adds 1, right adds 3, i.e.
                                    // subtracts 1, modulo 4) until GetBandUnlocked accepts bandIdx
                                    // - 1. Nothing is rebuilt if it wraps back to the starting
                                    // band.
                                    int startBand = p.bandIdx;
                                    do
                                    {
                                        p.bandIdx = (p.bandIdx + 1) % 4;
                                    }
                                    while (!p.GetBandUnlocked(p.bandIdx - 1));
                                    if (startBand != p.bandIdx)
                                    {
                                        InitPlayerCharacter(i);
                                        ply.exists = false;
                                        SetCharSelectCharFromPlayer(i);
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "swing");
                                    }
                                }
                                else if (p.keyRight)
                                {
                                    int startBand = p.bandIdx;
                                    do
                                    {
                                        p.bandIdx = (p.bandIdx + 3) % 4;
                                    }
                                    while (!p.GetBandUnlocked(p.bandIdx - 1));
                                    if (startBand != p.bandIdx)
                                    {
                                        InitPlayerCharacter(i);
                                        ply.exists = false;
                                        SetCharSelectCharFromPlayer(i);
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "throw");
                                    }
                                }
                                else if (p.keyBack)
                                {
                                    Game1.gamerPlayerMap.charID[ply.ID].active = false;
                                    p.state = 0;
                                    CharlieXBLA.xdktools.PresenceMgr.SetMode(CharlieXBLA.xdktools.PresenceMgr.QUESTING);
                                }
                                else if (p.keyA)
                                {
                                    // On confirm, the character joins at the average location of
                                    // the characters that already exist, placed at Z 2000 with
                                    // trajectory Y -100. For the hell and street nodes, when
                                    // GetMapIsNode reports them, completion is recorded through
                                    // Game1.player.SetCompletedMap.
                                    if (!Game1.gamerPlayerMap.GetSelectedCharConflict(ply, p))
                                    {
                                        {
                                            p.state = 3;
                                            Vector3 centerLoc = new Vector3();
                                            int count = 0;
                                            for (int j = 0; j < 4; j++)
                                            {
                                                if (Game1.character[j].exists)
                                                {
                                                    centerLoc += Game1.character[j].loc;
                                                    count++;
                                                }
                                            }
                                            centerLoc /= count;
                                            ply.exists = true;
                                            ply.loc.X = centerLoc.X;
                                            ply.loc.Y = centerLoc.Y;
                                            ply.loc.Z = 2000;
                                            ply.cAnim.SetAnimation("fly");
                                            ply.state = 1;
                                            ply.traj = new Vector3();
                                            ply.traj.Y = -100;
                                            ply.charVox.Fierce();
                                            if (Game1.worldMap.GetMapIsNode("hell")) Game1.player.SetCompletedMap("hell");
                                            if (Game1.worldMap.GetMapIsNode("street")) Game1.player.SetCompletedMap("street");
                                        }
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "hit");
                                    }
                                }
                            }
                            else
                            {
                                // A state-2 player without a character slot returns to state 0.
                                p.state = 0;
                            }
                        }
                        break;
                    // State 8 counts cantBringupInvFrame down by frameTime and returns to 0 once
                    // joining is allowed again or the count runs out.
                    case 8:
                        p.cantBringupInvFrame -= Game1.frameTime;
                        if (!cantJoin || player[i].cantBringupInvFrame <= 0) p.state = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// While the device is neither present nor failed, the player stays in state 9 and this
        /// runs again next frame.
        /// </summary>
        private void UpdateGettingDevice(int i, bool inGame)
        {
            if (player[i].store.hasDevice)
            {
                NewPlayerClick(player[i], inGame);
            }
            else if (player[i].store.CheckDeviceFail())
            {
                player[i].state = 0;
            }
        }

        /// <summary>
        /// Finds a character slot for the player. In network mode it uses the slot assigned to the
        /// local gamer, calling LocalJoin first when outside the game. In local play it takes the
        /// slot from GetAvailable. With no slot, nothing changes.
        /// </summary>
        private void NewPlayerClick(Player p, bool inGame)
        {
            int charSlot = -1;

            if (CharlieWin.netplay.NetSession.IsNetMode())
            {
                if (!inGame)
                {
                    CharlieWin.netplay.NetSession.LocalJoin(p.ID);
                    CharlieWin.character.Character ply = Game1.gamerPlayerMap.GetLocalPlayerGamer(p);
                    if (ply != null)
                    {
                        charSlot = ply.ID;
                    }
                }
                else
                {
                    CharlieWin.character.Character ply = Game1.gamerPlayerMap.GetLocalPlayerGamer(p);
                    if (ply != null)
                    {
                        charSlot = ply.ID;
                    }
                }
            }
            else
            {
                charSlot = Game1.gamerPlayerMap.GetAvailable();
            }

            if (charSlot > -1)
            {
                // The slot is mapped to this player as local and active before the character is
                // built.
                p.state = 2;
                Game1.gamerPlayerMap.charID[charSlot].playerID = p.ID;
                Game1.gamerPlayerMap.charID[charSlot].local = true;
                Game1.gamerPlayerMap.charID[charSlot].active = true;

                if (inGame)
                {
                    CharlieWin.character.Character ply = Game1.gamerPlayerMap.GetPlayerGamer(p);

                    // In game, charIdx steps forward modulo 4 past conflicts, band unlocks are
                    // cleared, and the character stays hidden until confirmed.
                    while (Game1.gamerPlayerMap.GetSelectedCharConflict(ply, p))
                    {
                        p.charIdx = (p.charIdx + 1) % 4;
                    }
                    p.unlockedBand = null;
                    InitPlayerCharacter(p.ID);
                    ply.exists = false;
                }
                else
                {
                    InitPlayerCharacter(p.ID);
                }
                // Loads saved data from slot 1, the slot ThreadedPlayerWrite writes.
                p.store.Read(1);
                SetCharSelectCharFromPlayer(p.ID);
                CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "hit");
            }
        }

        /// <summary>
        /// Join flow for the character-select screen. State 0 joins on A, and state 2 picks
        /// character and band. A locks the choice into state 5 unless it conflicts, and state 5 can
        /// step back to 2.
        /// </summary>
        internal void CharSelectUpdate()
        {
            for (int i = 0; i < player.Length; i++)
            {
                Player p = player[i];
                switch (p.state)
                {
                    case 9:
                        UpdateGettingDevice(i, false);
                        break;
                    case 0:
                        {
                            if (player[i].keyA)
                            {
                                NewPlayerClick(player[i], false);
                            }
                        }
                        break;
                    case 2:
                        {
                            CharlieWin.character.Character ply = Game1.gamerPlayerMap.GetLocalPlayerGamer(p);
                            if (ply != null)
                            {
                                int ncs = 5;
                                if (p.keyUp)
                                {
                                    p.charIdx = (p.charIdx + (ncs - 1)) % ncs;
                                    while (Game1.gamerPlayerMap.GetSelectedCharConflict(ply, p))
                                    {
                                        p.charIdx = (p.charIdx + (ncs - 1)) % ncs;
                                    }
                                    InitPlayerCharacter(i);
                                    SetCharSelectCharFromPlayer(i);
                                }
                                else if (p.keyDown)
                                {
                                    p.charIdx = (p.charIdx + 1) % ncs;
                                    while (Game1.gamerPlayerMap.GetSelectedCharConflict(ply, p))
                                    {
                                        p.charIdx = (p.charIdx + 1) % ncs;
                                    }
                                    InitPlayerCharacter(i);
                                    SetCharSelectCharFromPlayer(i);
                                }
                                else if (p.keyLeft)
                                {
                                    int startBand = p.bandIdx;
                                    do
                                    {
                                        p.bandIdx = (p.bandIdx + 1) % 4;
                                    }
                                    while (!p.GetBandUnlocked(p.bandIdx - 1));
                                    if (startBand != p.bandIdx)
                                    {
                                        InitPlayerCharacter(i);
                                        SetCharSelectCharFromPlayer(i);
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "swing");

                                    }
                                }
                                else if (p.keyRight)
                                {
                                    int startBand = p.bandIdx;
                                    do
                                    {
                                        p.bandIdx = (p.bandIdx + 3) % 4;
                                    }
                                    while (!p.GetBandUnlocked(p.bandIdx - 1));
                                    if (startBand != p.bandIdx)
                                    {
                                        InitPlayerCharacter(i);
                                        SetCharSelectCharFromPlayer(i);
                                        CharlieWin.sfx.Sound.PlaySnd(CharlieWin.sfx.Sound.Category.FX, "throw");
                                    }
                                }
                                else if (p.keyBack)
                                {
                                    // In a network lobby, Back is ignored. In local play it also
                                    // releases the slot; in network play outside the lobby, only
                                    // the state changes.
                                    bool canReturn = true;
                                    if (CharlieWin.netplay.NetSession.IsNetMode())
                                    {
                                        if (CharlieWin.netplay.NetSession.session.SessionState == Microsoft.Xna.Framework.Net.NetworkSessionState.Lobby)
                                        {
                                            canReturn = false;
                                        }
                                    }
                                    else
                                    {
                                        if (ply.ID > -1)
                                        {
                                            Game1.gamerPlayerMap.charID[ply.ID].active = false;
                                        }
                                    }
                                    if (canReturn)
                                    {
                                        p.state = 0;
                                    }
                                }
                                else if (p.keyA)
                                {
                                    if (!Game1.gamerPlayerMap.GetSelectedCharConflict(ply, p))
                                    {
                                        p.state = 5;
                                        PlayerCharacterAtk(i);
                                    }
                                    else
                                    {
                                        // A conflicting confirm only sets cantBringupInvFrame to
                                        // 0.6.
                                        p.cantBringupInvFrame = 0.6f;
                                    }
                                }
                            }
                            else
                            {
                                p.state = 0;
                            }
                        }
                        break;
                    case 5:
                        // On a client, a locked choice that now conflicts with another slot drops
                        // back to state 2.
                        if (CharlieWin.netplay.NetSession.IsClient())
                        {
                            CharlieWin.character.Character ply = Game1.gamerPlayerMap.GetLocalPlayerGamer(p);
                            if (ply != null)
                            {
                                if (Game1.gamerPlayerMap.GetSelectedCharConflict(ply, p))
                                {
                                    p.state = 2;
                                    PlayerCharacterUnatk(i);
                                }
                            }
                        }
                        if (p.keyBack)
                        {
                            bool canDeact = true;
                            if (CharlieWin.netplay.NetSession.IsNetMode() && CharlieWin.netplay.NetSession.session.SessionState == Microsoft.Xna.Framework.Net.NetworkSessionState.Lobby)
                            {
                                canDeact = false;
                            }
                            if (canDeact)
                            {
                                p.state = 2;
                                PlayerCharacterUnatk(i);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Refreshes the player's character from roster data and passes the slot to the
        /// character-select menu; a slot ID below 0 is skipped.
        /// </summary>
        private void SetCharSelectCharFromPlayer(int playerID)
        {
            CharlieWin.character.Character selectedChar = Game1.gamerPlayerMap.GetLocalPlayerGamer(player[playerID]);
            int cIdx = selectedChar.ID;
            if (cIdx > -1)
            {
                player[playerID].RefreshCharacterFromRosterData();
                SetCharSelectChar(cIdx);
            }
        }

        /// <summary>
        /// Level 5 of Game1.menu is cast to CharSelect, so the cast throws if that level is another
        /// type.
        /// </summary>
        public void SetCharSelectChar(int cIdx)
        {
            ((CharlieWin.menu.levels.CharSelect)Game1.menu.level[5]).UpdateCharSelect(cIdx);
        }

        internal void ResetPlayer(Player p)
        {
            p.Reset();
        }

        /// <summary>
        /// Restores full HP to the character of every state-3 player.
        /// </summary>
        internal void DeathReset()
        {
            for (int i = 0; i < player.Length; i++)
            {
                Player p = player[i];
                if (p.state == 3)
                {
                    CharlieWin.character.Character ply = Game1.gamerPlayerMap.GetLocalPlayerGamer(p);
                    ply.hp = ply.GetMaxHP();
                }
            }
        }

        /// <summary>
        /// Null or empty paths are ignored. Otherwise the path is recorded for every mapped player,
        /// whether or not its character exists.
        /// </summary>
        internal void SetCompletedMap(string path)
        {
            if (path == null || path == "") return;
            for (int i = 0; i < 4; i++)
            {
                CharlieWin.character.Character ply = Game1.character[i];
                Player pllr = Game1.gamerPlayerMap.GetPlayer(ply);
                if (pllr != null)
                {
                    pllr.SetCompletedMap(path);
                }
            }
        }

        /// <summary>
        /// True when another slot's player is selling the same index.
        /// </summary>
        internal bool CheckSellConflict(CharlieWin.character.Character me, int sellIdx)
        {
            for (int i = 0; i < 4; i++)
            {
                if (i != me.ID)
                {
                    CharlieWin.character.Character ply = Game1.character[i];
                    Player pllr = Game1.gamerPlayerMap.GetPlayer(ply);
                    if (pllr != null)
                    {
                        if (pllr.sell.GetSellingIdx() == sellIdx) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same check for buying, but remote players never count.
        /// </summary>
        internal bool CheckBuyConflict(CharlieWin.character.Character me, int buyIdx)
        {
            for (int i = 0; i < 4; i++)
            {
                if (i != me.ID)
                {
                    CharlieWin.character.Character ply = Game1.character[i];
                    Player pllr = Game1.gamerPlayerMap.GetPlayer(ply);
                    if (pllr != null)
                    {
                        if (pllr.buy.GetBuyingIdx() == buyIdx && !pllr.remote) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns at the first other player on the same ink index: false if that player's
        /// character already has that tattoo, true otherwise.
        /// </summary>
        internal bool CheckInkConflict(CharlieWin.character.Character me, int inkIdx)
        {
            for (int i = 0; i < 4; i++)
            {
                if (i != me.ID)
                {
                    CharlieWin.character.Character ply = Game1.character[i];
                    Player pllr = Game1.gamerPlayerMap.GetPlayer(ply);
                    if (pllr != null)
                    {
                        if (pllr.ink.GetInkIdx() == inkIdx)
                        {
                            if (ply.stats.tattoo[inkIdx]) return false;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resets the post screens of all four players, whatever their state.
        /// </summary>
        internal void ResetPostScreens()
        {
            for (int i = 0; i < player.Length; i++)
            {
                player[i].postScreen.Reset();
            }
        }

        /// <summary>
        /// Only state-3 players' post screens advance.
        /// </summary>
        internal void UpdatePostScreens()
        {
            for (int i = 0; i < player.Length; i++)
            {
                if (player[i].state == 3)
                {
                    player[i].postScreen.Tick();
                }
            }
        }

        /// <summary>
        /// True when every state-3 player's post screen is complete, including when no player is in
        /// state 3.
        /// </summary>
        internal bool AllPostScreensComplete()
        {
            for (int i = 0; i < player.Length; i++)
            {
                if (player[i].state == 3)
                {
                    if (!player[i].postScreen.complete) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Queues an achievement retry for each state-3 player.
        /// </summary>
        internal void RetryAllAchievements()
        {
            for (int i = 0; i < player.Length; i++)
            {
                if (player[i].state == 3)
                {
                    player[i].achievements.PushRetry();
                }
            }
        }

        /// <summary>
        /// Clears unlockedBand on all four players.
        /// </summary>
        internal void ResetBandUnlocks(string flag)
        {
            for (int i = 0; i < player.Length; i++)
            {
                player[i].unlockedBand = null;
            }
        }

        /// <summary>
        /// Sets the flag on the player of each existing character.
        /// </summary>
        internal void SetFlags(string flag)
        {
            for (int i = 0; i < 4; i++)
            {
                CharlieWin.character.Character ply = Game1.character[i];
                if (ply.exists)
                {
                    Player pllr = Game1.gamerPlayerMap.GetPlayer(ply);
                    if (pllr != null)
                    {
                        pllr.SetFlag(flag);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false as soon as an existing character's player lacks the band. It returns true
        /// only when every such player has it, or when no character exists.
        /// </summary>
        internal bool CheckAnyBandUnlocked(int bandIdx)
        {
            for (int i = 0; i < 4; i++)
            {
                CharlieWin.character.Character ply = Game1.character[i];
                if (ply.exists)
                {
                    Player pllr = Game1.gamerPlayerMap.GetPlayer(ply);
                    if (pllr != null)
                    {
                        if (!pllr.GetBandUnlocked(bandIdx)) return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True if at least one existing character's player has the flag.
        /// </summary>
        internal bool CheckAnyFlag(string flag)
        {
            for (int i = 0; i < 4; i++)
            {
                CharlieWin.character.Character ply = Game1.character[i];
                if (ply.exists)
                {
                    Player pllr = Game1.gamerPlayerMap.GetPlayer(ply);
                    if (pllr != null)
                    {
                        if (pllr.GetFlag(flag)) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the four players rather than the characters. Every player in state 3 or 10 must
        /// have the flag, and the result is true when there are none.
        /// </summary>
        internal bool CheckFlag(string flag)
        {
            for (int i = 0; i < player.Length; i++)
            {
                if ((player[i].state == 3 || player[i].state == 10) && !player[i].GetFlag(flag))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Forwards the notice to every player's network component.
        /// </summary>
        internal void NotifyNewGamerJoined()
        {
            for (int i = 0; i < player.Length; i++)
            {
                player[i].net.NotifyNewGamerJoined();
            }
        }
    }
}
