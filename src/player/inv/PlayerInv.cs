/*
 * Keeps one player's inventory: 101 loot slots and 8 spell slots, shown as a seven-row menu
 * (edibles, hats, shirts, gloves, relics, misc items, spells). Rows are not stored; GetRowItems
 * and GetItemIdx rebuild each row every time by scanning the slots, so selX/selY are a position
 * inside a filtered view. Update runs once per frame and reads input to open or close the menu,
 * move the selection, use, equip, drop, combine or hold-to-sell items. Draw then renders the same
 * state using the eased values Update leaves behind (alpha, invScroll, selFrame, sellAmt,
 * combineResultFrame). AddLoot and AddItem stack or place new items within the level-based
 * capacity, and the slots can be copied, saved or sent over the network.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using CharlieWin;
using CharlieWin.character;
using CharlieWin.netplay;
using MapEdit;
using CharlieWin.loot.miscItems;
using CharlieWin.text;
using ClothesEdit.clothes;
using CharlieWin.sfx;
using CharlieWin.magic.spells;
using CharlieWin.magic;
using CharlieWin.loot;
using CharlieWin.xdktools.achievements;

namespace CharlieWin.player.inv {
    public class PlayerInv {

        /// <summary>
        /// Inventory sub-modes set from outside. SELL removes the spells row from navigation and
        /// enables hold-to-sell. MASH and FERMENT lock the selection to the misc-items row and
        /// filter that row to brewing ingredients.
        /// </summary>
        public const int INV_MODE_NORMAL = 0;
        public const int INV_MODE_SELL = 1;
        public const int INV_MODE_MASH = 2;
        public const int INV_MODE_FERMENT = 3;

        public const int MODE_NORMAL = 0;
        public const int MODE_MAGIC = 1;
        public const int MODE_INFO = 2;

        const int INFO_STATS = 0;
        const int INFO_MODS = 1;

        /// <summary>
        /// Row ids double as the vertical selection index selY, so their order sets the up/down
        /// wrap order and the row icon drawn from the atlas. ROW_SPELLS must stay last: sell mode
        /// hides it by cycling over only TOTAL_ROWS - 1 rows.
        /// </summary>
        const int ROW_EDIBLES = 0;
        const int ROW_HATS = 1;
        const int ROW_SHIRTS = 2;
        const int ROW_GLOVES = 3;
        const int ROW_RELICS = 4;
        const int ROW_MISC_ITEMS = 5;
        const int ROW_SPELLS = 6;
        const int TOTAL_ROWS = 7;

        /// <summary>
        /// One particle of the burst spawned by SellItem. frame runs from 1 down to 0, and a slot
        /// with frame &lt;= 0 is free for reuse by AddSprite.
        /// </summary>
        struct InvSprite {
            public Vector2 loc;
            public Vector2 traj;
            public float frame;
            public int idx;

            /// <summary>
            /// The decay rate depends on idx: (idx + 40) % 10 + 5 divided by 5 gives 1.0 to 2.8 per
            /// second. The +40 keeps the left side of % non-negative for the idx range -10..10 that
            /// SellItem passes. Example: idx -10 gives 30 % 10 = 0, so the rate is 1.0; idx 4 gives
            /// 9 / 5 = 1.8. Velocity gains 800 units/s² downward, so particles arc and fall.
            /// </summary>
            public void Update() {
                float delta = (this.idx + 40) % 10 + 5;
                delta /= 5f;
                this.loc += this.traj * Game1.frameTime;
                this.traj.Y += Game1.frameTime * 800;
                this.frame -= Game1.frameTime * delta;
            }

            /// <summary>
            /// Scale pops at the start: above frame 0.9 it grows by 18 per unit, so at frame 1
            /// delta is 2.8 and the drawn scale is 1.4, settling to 0.5. Alpha is frame * 4, so the
            /// sprite stays opaque until frame drops below 0.25. Rotation grows as frame falls,
            /// with speed and direction set by idx.
            /// </summary>
            public void Draw() {
                float delta = 1;
                if(this.frame > 0.9f) {
                    delta += (this.frame - 0.9f) * 18;
                }
                SpriteTools.sprite.Draw(
                    Game1.attribsTex,
                    this.loc,
                    new Rectangle(640, 512, 128, 128),
                    new Color(1, 1, 1, this.frame * 4),
                    (1 - frame) * idx * 0.1f,
                    new Vector2(64, 64),
                    delta * 0.5f,
                    SpriteEffects.None,
                    1
                );
            }
        }

        /// <summary>
        /// Owning player, used for network dirty flags, cash, achievements and the other panels
        /// this menu closes or avoids.
        /// </summary>
        Player p;

        /// <summary>
        /// Fixed 101 slots. Each slot holds at most one kind of item (clothes, food, relic id &gt;
        /// -1, or misc item), and an all-empty slot is free. Slot index is the item's identity for
        /// equip, relic and combine bookkeeping.
        /// </summary>
        public InvLoot[] invLoot;
        public MagicItem[] magic;
        /// <summary>
        /// active is the logical open state; alpha eases toward it at 10 per second and drives the
        /// pop-in scale in every draw method.
        /// </summary>
        public bool active;
        public float alpha;

        float nudgeRightFrame;
        float nudgeLeftFrame;

        /// <summary>
        /// Column and row of the selection. selX counts matching slots within the row, not slot
        /// indices; GetItemIdx turns the pair into a slot.
        /// </summary>
        public int selX;
        public int selY;

        public int invMode;
        public int mode;
        /// <summary>
        /// Hold-to-sell progress. A sale fires when it crosses 1, and 2 marks an item that cannot
        /// be sold because it is equipped or activated.
        /// </summary>
        public float sellAmt;
        /// <summary>
        /// Sell-button state from the previous frame, used to detect the press edge that starts
        /// clickState.
        /// </summary>
        bool pClick;
        bool clickState;

        StringBuilder[] infoText = new StringBuilder[5];
        bool[] infoGreen = new bool[5];

        /// <summary>
        /// Screen position of the enlarged (selected) item, written by DrawItem and used by
        /// SellItem as the particle origin, so it reflects the last drawn frame.
        /// </summary>
        Vector2 selectedDrawLoc;

        /// <summary>
        /// Eased scroll offset in grid cells. Y follows selY, and X keeps selX inside a four-column
        /// window that DrawItem uses for culling and fading.
        /// </summary>
        Vector2 invScroll;

        /// <summary>
        /// While true on the spells row, the face buttons assign the selected spell to a special
        /// slot instead of navigating or closing.
        /// </summary>
        public bool editSpellMode;
        /// <summary>
        /// upFrame and downFrame are 0.1 s kicks set on a row change or a spell assignment,
        /// shifting the drawn menu sideways by up to 2 pixels. rtFrame cycles 0..1 each second to
        /// time the arrow bump.
        /// </summary>
        float upFrame;
        float downFrame;
        float ltFrame;
        float rtFrame;

        int infoScreen;
        float infoSwitch;
        int totalScreens;

        /// <summary>
        /// nudgeVec is an extra offset added to the menu position, eased toward nudgeGoalVec by
        /// CheckConflicts; Activate zeroes both. drawVec records the menu origin minus 200 on x for
        /// outside use.
        /// </summary>
        public Vector2 nudgeVec;
        public Vector2 drawVec;
        public Vector2 nudgeGoalVec;
        /// <summary>
        /// Running animation clock, wrapped in Update at 4π.
        /// </summary>
        public float delta;
        /// <summary>
        /// Slot of the first item picked for combining, or -1 when no combine is pending. A pending
        /// combine changes what the grab button and the prompts do.
        /// </summary>
        public int combineSrc;
        /// <summary>
        /// Slot to showcase after JumpToAdd, with a 2-second countdown. While it runs, it overrides
        /// the highlighted slot and the info panel.
        /// </summary>
        int combineResultIdx;
        float combineResultFrame;
        /// <summary>
        /// Fixed pool of 32 sell particles; bursts beyond free slots are dropped.
        /// </summary>
        InvSprite[] invSprite;

        /// <summary>
        /// Where the last new-slot pickup landed. Activate moves the selection there once, then
        /// resets both to -1.
        /// </summary>
        private int latestAddRow = -1;
        private int latestAddIdx = -1;

        /// <summary>
        /// Every slot is filled with an empty InvLoot carrying its own index, so later code can
        /// index any slot without null checks.
        /// </summary>
        public PlayerInv(Player p) {
            this.p = p;
            this.invLoot = new InvLoot[101];
            this.magic = new MagicItem[8];
            for(int i = 0; i < this.invLoot.Length; i++) {
                this.invLoot[i] = new InvLoot(i);
            }
            for(int i = 0; i < this.magic.Length; i++) {
                this.magic[i] = new MagicItem(i);
            }
            this.invSprite = new InvSprite[32];
        }

        /// <summary>
        /// Overwrites slots 0–11 with random clothes: five of type 0, two of type 1 and five of
        /// type 2. GetRowItems puts these in the shirts, hats and gloves rows. Item level is drawn
        /// from the current map level up to four above it, and attributes are randomized at that
        /// level with a third argument from Rand.GetRandomInt(0, 3).
        /// </summary>
        public void GiveRandomInventory() {
            int minRarity = 0;
            int maxRarity = 20;
            int mapLev = Game1.Map().level;
            for(int i = 0; i < 5; i++) {
                int level = Rand.GetRandomInt(mapLev, mapLev + 4);
                Clothes clothes = new Clothes();
                int rarity = Rand.GetRandomInt(minRarity, maxRarity);
                clothes = new Clothes(Game1.clothes.GetRandomClothes(0, false, level));
                clothes.attribs.Randomize(level, 0, Rand.GetRandomInt(0, 3));
                clothes.SetRandomColor();
                this.invLoot[i] = new InvLoot(clothes, i);
            }
            for(int i = 5; i < 7; i++) {
                int level = Rand.GetRandomInt(mapLev, mapLev + 4);
                Clothes clothes = new Clothes();
                int rarity = Rand.GetRandomInt(minRarity, maxRarity);
                clothes = new Clothes(Game1.clothes.GetRandomClothes(1, false, level));
                clothes.attribs.Randomize(level, 1, Rand.GetRandomInt(0, 3));
                clothes.SetRandomColor();
                this.invLoot[i] = new InvLoot(clothes, i);
            }
            for(int i = 7; i < 12; i++) {
                int level = Rand.GetRandomInt(mapLev, mapLev + 4);
                Clothes clothes = new Clothes();
                int rarity = Rand.GetRandomInt(minRarity, maxRarity);
                clothes = new Clothes(Game1.clothes.GetRandomClothes(2, false, level));
                clothes.attribs.Randomize(level, 2, Rand.GetRandomInt(0, 3));
                clothes.SetRandomColor();
                this.invLoot[i] = new InvLoot(clothes, i);
            }
        }

        /// <summary>
        /// Per-frame input and animation. The order is: forced toggle, open/close, panel nudge,
        /// navigation, selection easing, actions, then the sell hold. The open/close toggle runs
        /// first, so a frame that opens the menu also processes navigation.
        /// </summary>
        public void Update(Character me) {
            // When the current special mode forbids the inventory, the toggle key is forced on if
            // the menu is open (so the toggle below closes it) and off if it is closed (so it
            // cannot open).
            if(!Game1.map.specialModeMgr.CanShowInv(me)) {
                if(this.active) {
                    me.charKeys.keyInv = true;
                } else {
                    me.charKeys.keyInv = false;
                }
            }
            if(this.combineResultFrame > 0) {
                this.combineResultFrame -= Game1.frameTime;
            }
            // Closing always succeeds, but opening needs Player.TryShowInv. Clearing the particle
            // frames on either edge frees the whole pool.
            if(me.charKeys.keyInv) {
                this.p.net.needsNetWriteStatus = true;
                if(this.active || this.p.TryShowInv(me)) {
                    this.active = !this.active;
                    if(this.active) {
                        this.Activate(me);
                    }
                    for(int i = 0; i < this.invSprite.Length; i++) {
                        this.invSprite[i].frame = 0;
                    }
                }
            }
            this.CheckConflicts();
            if(this.active) {
                this.p.net.needsNetWriteStatus = true;
                this.delta += Game1.frameTime;
                // Wrapping at 4π keeps the phase continuous for every use of delta: its multiples
                // 0.5, 1, 5 and 8 all turn 4π into whole turns of 2π, so no animation jumps at the
                // wrap.
                if(this.delta > Microsoft.Xna.Framework.MathHelper.TwoPi * 2) {
                    this.delta -= Microsoft.Xna.Framework.MathHelper.TwoPi * 2;
                }
                // Number of rows navigation cycles through: 7 normally, and 6 in sell mode, which
                // drops ROW_SPELLS because it is the last row.
                int bottom = TOTAL_ROWS;
                switch(this.invMode) {
                    case INV_MODE_SELL:
                        bottom = TOTAL_ROWS - 1;
                        break;
                    default:
                        break;
                }
                this.rtFrame += Game1.frameTime;
                if(this.rtFrame > 1f) {
                    this.rtFrame = 0;
                }
                if(this.upFrame > 0) {
                    this.upFrame -= Game1.frameTime;
                    if(this.upFrame < 0) {
                        this.upFrame = 0;
                    }
                }
                if(this.downFrame > 0) {
                    this.downFrame -= Game1.frameTime;
                    if(this.downFrame < 0) {
                        this.downFrame = 0;
                    }
                }
                // Row navigation is frozen while assigning a spell slot. Example with bottom 7:
                // selY 0 moving up gives (0 + 6) % 7 = 6, the spells row. In sell mode the same
                // move gives (0 + 5) % 6 = 5.
                if(this.selY != ROW_SPELLS || !this.editSpellMode) {
                    if(this.invMode == INV_MODE_MASH || this.invMode == INV_MODE_FERMENT) {
                        this.selY = ROW_MISC_ITEMS;
                    } else {
                        if(me.charKeys.keyMP) {
                            Sound.PlaySnd(Sound.Category.FX, "throw");
                            this.selY = (this.selY + bottom - 1) % bottom;
                            this.upFrame = 0.1f;
                        }
                        if(me.charKeys.keyHealth) {
                            Sound.PlaySnd(Sound.Category.FX, "throw");
                            this.selY = (this.selY + 1) % bottom;
                            this.downFrame = 0.1f;
                        }
                    }
                }
                // Guards the easing below, which would keep a NaN forever because every step adds
                // to the current value.
                if(float.IsNaN(this.invScroll.Y)) {
                    this.invScroll.Y = 0;
                }
                // Exponential easing: each frame closes frameTime * 20 of the remaining gap. With
                // frameTime 0.02 that is 40% per frame.
                if(this.invScroll.Y < this.selY) {
                    this.invScroll.Y += (this.selY - this.invScroll.Y) * Game1.frameTime * 20;
                }
                if(this.invScroll.Y > this.selY) {
                    this.invScroll.Y += (this.selY - this.invScroll.Y) * Game1.frameTime * 20;
                }
                // Keeps the selected column between invScroll.X and invScroll.X + 3. Example:
                // moving to selX 6 with scroll 0 eases X toward 3, so columns 3–6 are the fully
                // visible window in DrawItem.
                if(this.invScroll.X < this.selX - 3) {
                    this.invScroll.X += (this.selX - 3 - this.invScroll.X) * Game1.frameTime * 20;
                }
                if(this.invScroll.X > this.selX) {
                    this.invScroll.X += (this.selX - this.invScroll.X) * Game1.frameTime * 20;
                }
                // Column movement and the highlight are suppressed while the character plays an
                // eat, drink or dress animation.
                int maxSelX = this.GetRowItems(this.selY, me);
                bool list = true;
                switch(me.cAnim.animName) {
                    case "food":
                    case "drink":
                    case "hat":
                    case "clothes":
                        list = false;
                        break;
                    default:
                        break;
                }
                // Columns wrap. After a row shrinks (an item eaten, sold or dropped) the clamp
                // moves selX onto the new last column. An empty row (maxSelX 0) skips this, and
                // GetItemIdx then returns -1.
                if((this.selY != ROW_SPELLS || !this.editSpellMode) && maxSelX > 0 && list) {
                    if(me.charKeys.keyTapLeft) {
                        this.selX = (this.selX + maxSelX - 1) % maxSelX;
                        Sound.PlaySnd(Sound.Category.FX, "swing");
                    }
                    if(me.charKeys.keyTapRight) {
                        this.selX = (this.selX + 1) % maxSelX;
                        Sound.PlaySnd(Sound.Category.FX, "swing");
                    }
                    if(this.selX >= maxSelX) {
                        this.selX = maxSelX - 1;
                    }
                }
                int itemIdx = this.GetItemIdx(this.selX, this.selY, me);
                // During the 2-second pickup showcase the new slot stays highlighted, whatever the
                // row selection says.
                if(this.combineResultFrame > 0 && this.combineResultIdx > -1) {
                    itemIdx = this.combineResultIdx;
                }
                // sellFrame always decays. selFrame grows at 15 per second toward 1 on the
                // highlighted slot and shrinks elsewhere. When nothing is selected, the continue
                // skips the selFrame part, so those values stay where they were.
                for(int i = 0; i < this.invLoot.Length; i++) {
                    if(this.invLoot[i].sellFrame > 0) {
                        this.invLoot[i].sellFrame -= Game1.frameTime;
                    }
                    if(itemIdx <= -1) {
                        continue;
                    }
                    if(this.combineResultFrame > 0 && this.combineResultIdx > -1) {
                        if(i == this.combineResultIdx) {
                            if(this.invLoot[i].selFrame < 1) {
                                this.invLoot[i].selFrame += Game1.frameTime * 15;
                                if(this.invLoot[i].selFrame > 1) {
                                    this.invLoot[i].selFrame = 1;
                                }
                            }
                        } else {
                            if(this.invLoot[i].selFrame > 0) {
                                this.invLoot[i].selFrame -= Game1.frameTime * 15;
                                if(this.invLoot[i].selFrame < 0) {
                                    this.invLoot[i].selFrame = 0;
                                }
                            }
                        }
                    } else if(itemIdx == i && this.active && list) {
                        if(this.invLoot[i].selFrame < 1) {
                            this.invLoot[i].selFrame += Game1.frameTime * 15;
                            if(this.invLoot[i].selFrame > 1) {
                                this.invLoot[i].selFrame = 1;
                            }
                        }
                    } else {
                        if(this.invLoot[i].selFrame > 0) {
                            this.invLoot[i].selFrame -= Game1.frameTime * 15;
                            if(this.invLoot[i].selFrame < 0) {
                                this.invLoot[i].selFrame = 0;
                            }
                        }
                    }
                }
                for(int i = 0; i < this.invSprite.Length; i++) {
                    if(this.invSprite[i].frame > 0) {
                        this.invSprite[i].Update();
                    }
                }
                // Grab first cancels a pending combine and only closes the menu when none is
                // pending. On the spells row in edit mode it is left to the slot assignment below.
                if(me.charKeys.keyGrab && (this.selY != ROW_SPELLS || !this.editSpellMode)) {
                    if(this.combineSrc > -1) {
                        this.combineSrc = -1;
                    } else {
                        this.active = false;
                        for(int i = 0; i < this.invSprite.Length; i++) {
                            this.invSprite[i].frame = 0;
                        }
                    }
                }
                // Sell mode has no case here; its input is handled by the hold logic further down.
                switch(this.invMode) {
                    case INV_MODE_MASH:
                    case INV_MODE_FERMENT:
                        if(itemIdx > -1 && me.charKeys.keyAttack) {
                            this.TryCombine(itemIdx, me);
                        }
                        break;
                    case INV_MODE_NORMAL:
                        if(itemIdx > -1) {
                            // For the spells row GetItemIdx returns a spell slot 0..7, not a loot
                            // slot. The first jump enters edit mode; then attack, strong, jump or
                            // grab assigns the spell to special slot 0, 1, 2 or 3 and leaves edit
                            // mode.
                            if(this.selY == ROW_SPELLS) {
                                int index = this.GetItemIdx(this.selX, this.selY, me);
                                if(index > -1) {
                                    if(this.editSpellMode) {
                                        if(me.charKeys.keyAttack) {
                                            this.magic[index].SetSlot(0, me, this.p);
                                            this.editSpellMode = false;
                                            upFrame = 0.1f;
                                        }
                                        if(me.charKeys.keyStrong) {
                                            this.magic[index].SetSlot(1, me, this.p);
                                            this.editSpellMode = false;
                                            upFrame = 0.1f;
                                        }
                                        if(me.charKeys.keyJump) {
                                            this.magic[index].SetSlot(2, me, this.p);
                                            this.editSpellMode = false;
                                            upFrame = 0.1f;
                                        }
                                        if(me.charKeys.keyGrab) {
                                            this.magic[index].SetSlot(3, me, this.p);
                                            this.editSpellMode = false;
                                            upFrame = 0.1f;
                                        }
                                    } else if(me.charKeys.keyJump) {
                                        Sound.PlaySnd(Sound.Category.FX, "hit");
                                        this.editSpellMode = true;
                                        upFrame = 0.1f;
                                    }
                                }
                            } else {
                                if(me.charKeys.keyJump) {
                                    this.invLoot[itemIdx].Use(me, this.p);
                                }
                                // Attack first tries to combine. Only the clothes path of
                                // TryCombine returns true, so attack on a misc item also reaches
                                // ToggleVis.
                                bool combine = false;
                                if(me.charKeys.keyAttack) {
                                    combine = this.TryCombine(itemIdx, me);
                                }
                                if(me.charKeys.keyAttack && !combine) {
                                    this.invLoot[itemIdx].ToggleVis(me);
                                    this.p.net.needsNetWriteClothes = true;
                                }
                                // A relic's activation flag is cleared before the slot is dropped,
                                // and the health item is recomputed because the dropped slot may
                                // have been food.
                                if(me.charKeys.keyStrong) {
                                    if(this.invLoot[itemIdx].relic > -1) {
                                        me.stats.relics.activated[this.invLoot[itemIdx].relic] = false;
                                        this.p.net.needsNetWriteRelics = true;
                                    }
                                    this.invLoot[itemIdx].Drop(me);
                                    this.p.UpdateHealthItem();
                                }
                            }
                        }
                        break;
                }
            }
            if(this.active) {
                // clickState turns true on the frame the button goes down while open, stays true
                // while it is held, and turns false on release. So a sale needs a fresh press
                // while the inventory is showing.
                bool activeBtn = me.charKeys.keyHoldY;
                if(this.alpha < 1) {
                    this.alpha += Game1.frameTime * 10;
                    if(this.alpha > 1) {
                        this.alpha = 1;
                    }
                }
                if(!this.pClick && activeBtn) {
                    this.clickState = true;
                }
                if(this.pClick && !activeBtn) {
                    this.clickState = false;
                }
                if(!this.pClick && !activeBtn) {
                    this.clickState = false;
                }
                // Sell mode: an empty slot resets progress, and an equipped garment or an
                // activated relic raises warn.
                if(this.invMode == INV_MODE_SELL) {
                    int idx = this.GetItemIdx(this.selX, this.selY, me);
                    bool warn = false;
                    if(idx > -1) {
                        if(this.invLoot[idx].clothes == null &&
                           this.invLoot[idx].food == null &&
                           this.invLoot[idx].relic < 0 &&
                           this.invLoot[idx].miscItem == null) {
                            this.sellAmt = 0;
                        }
                        if(this.invLoot[idx].clothes != null) {
                            // Clothes in any of the four equip slots are refused; dropping
                            // clickState stops the hold from advancing.
                            if(me.stats.clothesInvIdx[0] == idx ||
                               me.stats.clothesInvIdx[1] == idx ||
                               me.stats.clothesInvIdx[2] == idx ||
                               me.stats.clothesInvIdx[3] == idx) {
                                warn = true;
                                this.clickState = false;
                            }
                        } else if(this.invLoot[idx].relic > -1) {
                            for(int i = 0; i < me.stats.relics.activated.Length; i++) {
                                if(me.stats.relics.activated[i] &&
                                   me.stats.relics.index[i] == idx) {
                                    warn = true;
                                    activeBtn = false;
                                }
                            }
                        }
                    }
                    // Progress rises 4 per second from at least 0.1, so a sale takes about a
                    // quarter second of holding. It fires only on the frame amt < 1 turns into
                    // sellAmt >= 1, so each press sells one unit. Example: 0.96 + 4 * 0.02 = 1.04
                    // sells; the next frame starts at 1.04 and does not sell again.
                    if(this.clickState) {
                        float amt = this.sellAmt;
                        this.sellAmt += Game1.frameTime * 4;
                        if(this.sellAmt < 0.1f) {
                            this.sellAmt = 0.1f;
                        }
                        if(amt < 1 && this.sellAmt >= 1) {
                            this.SellItem(me);
                        }
                    } else {
                        this.sellAmt = 0;
                    }
                    // The 2 tells DrawPrice to hide the progress wheel. On the next frame amt
                    // starts at 2, so the crossing test cannot fire.
                    if(warn) {
                        this.sellAmt = 2;
                    }
                }
                this.pClick = activeBtn;
            } else {
                // Closed: all sell state resets at once. alpha and the highlight frames fade out
                // so the menu can animate away.
                this.clickState = false;
                this.pClick = false;
                this.sellAmt = 0;
                if(this.alpha > 0) {
                    this.alpha -= Game1.frameTime * 10;
                    if(this.alpha < 0) {
                        this.alpha = 0;
                    }
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.invLoot[i].selFrame > 0) {
                            this.invLoot[i].selFrame -= Game1.frameTime * 15;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two-step combine. The first call records combineSrc; the second, on a misc item or a
        /// garment, applies the source item's definition. A result of 1 means success and consumes
        /// one unit of each misc stack involved, and emptying a stack clears its slot. Returns true
        /// only when a garment was the target.
        /// </summary>
        private bool TryCombine(int itemIdx, Character me) {
            bool ret = false;
            if(this.invLoot[itemIdx].miscItem != null) {
                if(MiscItemCatalog.itemDef[this.invLoot[itemIdx].miscItem.def].combinable) {
                    bool doCombine = true;
                    // brewOnly items can only combine in the mash or ferment screens. Outside
                    // them, picking a normal combinable item jumps the selection to the shirts
                    // row, ready for a garment target.
                    if(MiscItemCatalog.itemDef[this.invLoot[itemIdx].miscItem.def].brewOnly) {
                        doCombine = this.invMode == INV_MODE_FERMENT || this.invMode == INV_MODE_MASH;
                    }
                    if(doCombine) {
                        if(this.combineSrc == -1) {
                            this.combineSrc = itemIdx;
                            if(!MiscItemCatalog.itemDef[this.invLoot[itemIdx].miscItem.def].brewOnly) {
                                this.selY = ROW_SHIRTS;
                            }
                        } else {
                            int comb = MiscItemCatalog.itemDef[this.invLoot[itemIdx].miscItem.def].Combine(
                                me, this.p, this.invLoot[itemIdx].miscItem, this.invLoot[this.combineSrc].miscItem
                            );
                            // combineResultIdx is the slot last passed to JumpToAdd. If it holds
                            // food whose image matches any of the eight beer crafts, achievement
                            // 15 unlocks.
                            if(this.combineResultIdx > -1 && this.invLoot[this.combineResultIdx].food != null) {
                                for(int i = 0; i < 8; i++) {
                                    if(Game1.food.GetBeerCraft(i).image == this.invLoot[this.combineResultIdx].food.image) {
                                        this.p.achievements.achievement[15].Unlock(false);
                                    }
                                }
                            }
                            if(comb == 1) {
                                // When both picks are the same slot, that slot loses two units
                                // here.
                                this.invLoot[itemIdx].count--;
                                if(this.invLoot[itemIdx].count <= 0) {
                                    this.invLoot[itemIdx].miscItem = null;
                                }
                                this.invLoot[this.combineSrc].count -= 1;
                                if(this.invLoot[this.combineSrc].count <= 0) {
                                    this.invLoot[this.combineSrc].miscItem = null;
                                }
                            }
                            this.combineSrc = -1;
                        }
                    }
                }
            } else if(this.invLoot[itemIdx].clothes != null) {
                // A garment is only a target while a misc source is pending. Source defs 11–21
                // also count toward achievement 28 on success. The pending combine is cleared
                // whatever the result.
                if(this.combineSrc > -1) {
                    bool combineResult = false;
                    switch(this.invLoot[this.combineSrc].miscItem.def) {
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 15:
                        case 16:
                        case 17:
                        case 18:
                        case 19:
                        case 20:
                        case 21:
                            combineResult = true;
                            break;
                    }
                    int result = MiscItemCatalog.itemDef[this.invLoot[this.combineSrc].miscItem.def].Combine(
                        me, this.p, this.invLoot[this.combineSrc].miscItem, this.invLoot[itemIdx].clothes, itemIdx
                    );
                    if(result == 1) {
                        if(combineResult) {
                            this.p.achievements.achievement[28].Unlock(false);
                        }
                        this.invLoot[this.combineSrc].count -= 1;
                        if(this.invLoot[this.combineSrc].count <= 0) {
                            this.invLoot[this.combineSrc].miscItem = null;
                        }
                    }
                    this.combineSrc = -1;
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Opens the menu in a known state: other player panels close, a phone animation switches
        /// to putting the phone away, and all modes reset to normal. invMode is set to normal here,
        /// so callers wanting sell, mash or ferment must set it after calling this.
        /// </summary>
        internal void Activate(Character me) {
            this.active = true;
            this.nudgeVec = new Vector2();
            this.nudgeGoalVec = new Vector2();
            this.combineSrc = -1;
            this.p.camPhone.active = false;
            this.p.levUp.active = false;
            this.p.email.active = false;
            this.p.squiddlus.active = false;
            this.p.tut.InvClick();
            if(me.cAnim.animName == "phone") {
                me.cAnim.SetAnimation("phoneout");
            }
            this.invMode = INV_MODE_NORMAL;
            this.mode = MODE_NORMAL;
            this.editSpellMode = false;
            for(int i = 0; i < this.invLoot.Length; i++) {
                this.invLoot[i].selFrame = 0;
            }
            for(int i = 0; i < this.magic.Length; i++) {
                this.magic[i].selFrame = 0;
            }
            // Jumps to the last item AddLoot placed in a new slot by finding which column of its
            // row maps to that slot. If the item has since left the row, selX is left as it was.
            if(this.latestAddRow > -1) {
                this.selY = this.latestAddRow;
                int total = this.GetRowItems(this.selY, me);
                for(int i = 0; i < total; i++) {
                    if(this.GetItemIdx(i, this.selY, me) == this.latestAddIdx) {
                        this.selX = i;
                        break;
                    }
                }
                this.latestAddRow = -1;
                this.latestAddIdx = -1;
            }
        }

        /// <summary>
        /// Eases nudgeVec toward nudgeGoalVec while the menu, another panel or the shop is showing.
        /// goalDist only gates the easing here; its numeric value is not used.
        /// </summary>
        private void CheckConflicts() {
            float goalDist = -1;
            if(this.active) {
                goalDist = 350;
            }
            if(this.p.camPhone.active || this.p.email.active || this.p.squiddlus.active || this.p.levUp.active) {
                goalDist = 160;
            }
            if(this.p.buy.Shopping()) {
                goalDist = 200;
            }
            if(goalDist >= 0) {
                this.nudgeVec += (this.nudgeGoalVec - this.nudgeVec) * Game1.frameTime * 10;
            }
        }

        /// <summary>
        /// Counts the slots belonging to a row, using the same tests as GetItemIdx. The two must
        /// stay identical or column indices stop matching slots. The spells row counts filled
        /// entries of me.stats.magic, and clothes rows split by type: 1 hats, 2 gloves, 0 shirts.
        /// </summary>
        private int GetRowItems(int selY, Character me) {
            int count = 0;
            switch(selY) {
                case ROW_SPELLS:
                    for(int i = 0; i < 8; i++) {
                        if(me.stats.magic[i] > -1) {
                            count++;
                        }
                    }
                    break;
                case ROW_HATS:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.invLoot[i].clothes != null &&
                           this.invLoot[i].clothes.type == 1) {
                            count++;
                        }
                    }
                    break;
                case ROW_GLOVES:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.invLoot[i].clothes != null &&
                           this.invLoot[i].clothes.type == 2) {
                            count++;
                        }
                    }
                    break;
                case ROW_SHIRTS:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.invLoot[i].clothes != null &&
                           this.invLoot[i].clothes.type == 0) {
                            count++;
                        }
                    }
                    break;
                case ROW_EDIBLES:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.invLoot[i].food != null) {
                            count++;
                        }
                    }
                    break;
                case ROW_RELICS:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.invLoot[i].relic > -1) {
                            count++;
                        }
                    }
                    break;
                case ROW_MISC_ITEMS:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.IsInvItemMiscItem(i)) {
                            count++;
                        }
                    }
                    break;
            }
            return count;
        }

        /// <summary>
        /// Maps a column within a row to a slot by counting matching slots in index order. Example:
        /// if me.stats.magic is [-1, 3, 5, -1, ...], selX 0 gives 1 and selX 1 gives 2. Returns -1
        /// when the column is past the end of the row.
        /// </summary>
        private int GetItemIdx(int selX, int selY, Character me) {
            int pos = -1;
            switch(selY) {
                case ROW_SPELLS:
                    for(int i = 0; i < 8; i++) {
                        if(me.stats.magic[i] > -1) {
                            pos++;
                            if(pos == selX) {
                                return i;
                            }
                        }
                    }
                    break;
                case ROW_HATS:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.invLoot[i].clothes != null &&
                           this.invLoot[i].clothes.type == 1) {
                            pos++;
                            if(pos == selX) {
                                return i;
                            }
                        }
                    }
                    break;
                case ROW_GLOVES:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.invLoot[i].clothes != null &&
                           this.invLoot[i].clothes.type == 2) {
                            pos++;
                            if(pos == selX) {
                                return i;
                            }
                        }
                    }
                    break;
                case ROW_SHIRTS:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.invLoot[i].clothes != null &&
                           this.invLoot[i].clothes.type == 0) {
                            pos++;
                            if(pos == selX) {
                                return i;
                            }
                        }
                    }
                    break;
                case ROW_EDIBLES:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.invLoot[i].food != null) {
                            pos++;
                            if(pos == selX) {
                                return i;
                            }
                        }
                    }
                    break;
                case ROW_RELICS:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.invLoot[i].relic > -1) {
                            pos++;
                            if(pos == selX) {
                                return i;
                            }
                        }
                    }
                    break;
                case ROW_MISC_ITEMS:
                    for(int i = 0; i < this.invLoot.Length; i++) {
                        if(this.IsInvItemMiscItem(i)) {
                            pos++;
                            if(pos == selX) {
                                return i;
                            }
                        }
                    }
                    break;
            }
            return -1;
        }

        /// <summary>
        /// Decides misc-row membership. Mash shows defs 1, 2, 5 and 6, ferment shows 3, 4 and 7–10,
        /// and every other mode shows all misc items. Changing invMode therefore changes both the
        /// row's length and which slot each column maps to.
        /// </summary>
        private bool IsInvItemMiscItem(int i) {
            if(this.invLoot[i].miscItem != null) {
                if(this.invMode == INV_MODE_MASH) {
                    switch(this.invLoot[i].miscItem.def) {
                        case 1:
                        case 2:
                        case 5:
                        case 6:
                            return true;
                    }
                    return false;
                } else if(this.invMode == INV_MODE_FERMENT) {
                    switch(this.invLoot[i].miscItem.def) {
                        case 3:
                        case 4:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                            return true;
                    }
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sells one unit of the selected slot for a quarter of its price. Food, misc and relic
        /// stacks lose one unit and clear at zero, and a garment is removed whole. Then 32
        /// particles burst from the last drawn selection point with speeds up to 200 on each axis.
        /// </summary>
        private void SellItem(Character me) {
            int idx = this.GetItemIdx(this.selX, this.selY, me);
            if(idx < 0) {
                return;
            }
            InvLoot item = this.invLoot[idx];
            if(item == null &&
               item.relic < 0) {
                return;
            }
            item.sellFrame = 0.3f;
            Sound.PlaySnd(Sound.Category.FX, "buy");
            if(item.food != null) {
                this.p.AddCash(item.food.price / 4f);
                this.p.score_hocked += (long)(item.food.price / 4f);
                item.count--;
                if(item.count <= 0) {
                    item.food = null;
                }
            } else if(item.clothes != null) {
                this.p.AddCash(item.clothes.attribs.price / 4f);
                this.p.score_hocked += (long)(item.clothes.attribs.price / 4f);
                item.clothes = null;
            } else if(item.miscItem != null) {
                this.p.AddCash(MiscItemCatalog.itemDef[item.miscItem.def].price / 4f);
                item.count--;
                if(item.count <= 0) {
                    item.miscItem = null;
                }
            } else if(item.relic > -1) {
                this.p.AddCash(RelicMgr.relicDesc[item.relic].cost / 4f);
                this.p.score_hocked += (long)(RelicMgr.relicDesc[item.relic].cost / 4f);
                item.count--;
                if(item.count <= 0) {
                    item.relic = -1;
                }
            }
            for(int i = 0; i < 32; i++) {
                this.AddSprite(
                    this.selectedDrawLoc,
                    Rand.GetRandomVec2(-1, 1, -1, 1) * 200,
                    Rand.GetRandomInt(-10, 10)
                );
            }
        }

        /// <summary>
        /// Claims the first finished particle slot; when all are live the particle is silently
        /// dropped.
        /// </summary>
        private void AddSprite(Vector2 loc, Vector2 traj, int idx) {
            for(int i = 0; i < this.invSprite.Length; i++) {
                if(this.invSprite[i].frame <= 0) {
                    this.invSprite[i].frame = 1;
                    this.invSprite[i].loc = loc;
                    this.invSprite[i].traj = traj;
                    this.invSprite[i].idx = idx;
                    return;
                }
            }
        }

        /// <summary>
        /// Draws the open or closing menu around the character. It uses the background sprites, the
        /// three rows around selY, the info panel of the highlighted item, then the highlighted row
        /// again on top, the pickup showcase and the sell particles. Nothing is drawn once alpha
        /// reaches 0.
        /// </summary>
        public void Draw(Character me) {
            if(this.alpha <= 0) {
                return;
            }
            Vector2 loc = ScrollManager.GetScreenLoc(me.loc, 0);
            // In sell mode the menu is kept at least 370 pixels down. Otherwise it is kept within
            // 100 pixels of the bottom and right screen edges.
            if(this.invMode == INV_MODE_SELL) {
                if(loc.Y < 370) {
                    loc.Y = 370;
                }
            } else {
                if(loc.Y > ScrollManager.screenSize.Y - 100) {
                    loc.Y = ScrollManager.screenSize.Y - 100;
                }
                if(loc.X > ScrollManager.screenSize.X + 100) {
                    loc.X = ScrollManager.screenSize.X + 100;
                }
            }
            loc.X += this.upFrame * 20;
            loc.X += this.downFrame * -20;
            Vector2 nudgeLoc = loc + new Vector2(0, -115);
            float alpha = this.alpha;
            // Overshoot pop-in: alpha 0.5 gives 0.5 + sin(1.57) * 0.7 ≈ 1.2, and alpha 1 settles
            // back to about 1. The same formula recurs in the other draw helpers.
            float scale = alpha + (float)Math.Sin(alpha * 3.14f) * 0.7f;
            Vector2 realScale = new Vector2(scale, scale) * new Vector2(1.25f, 1.25f);
            realScale.X *= 1.4f;
            // The menu centre sits 315 pixels above the character but never above y 196, then
            // takes the panel nudge.
            nudgeLoc.Y -= 200;
            if(nudgeLoc.Y < 196) {
                nudgeLoc.Y = 196;
            }
            nudgeLoc += this.nudgeVec;
            if(Game1.player.heroCount > 2) {
                this.p.DrawIcon(nudgeLoc + new Vector2(0, -50), me, scale * 0.6f, false, true);
            }
            Game1.drawMgr.GetSpritesTexture().Draw(
                nudgeLoc + new Vector2(0, -50),
                14,
                new Vector2(1f, 1f) * scale * 0.75f,
                this.delta * -0.5f,
                0,
                0,
                0,
                1
            );
            Game1.drawMgr.GetSpritesTexture().Draw(
                nudgeLoc,
                157,
                new Vector2(1f, 1f) * scale * 0.5f,
                this.delta * 0.5f,
                0,
                0,
                0,
                0.1f
            );
            Game1.drawMgr.GetSpritesTexture().Draw(
                nudgeLoc + new Vector2(10, -50),
                157,
                new Vector2(1f, 1f) * scale * 0.25f,
                this.delta * -0.5f,
                0,
                0,
                0,
                0.1f
            );
            Game1.drawMgr.GetSpritesTexture().Draw(
                nudgeLoc + new Vector2(-8, -70),
                157,
                new Vector2(1f, 1f) * scale * 0.2f,
                this.delta * 0.5f,
                0,
                0,
                0,
                0.1f
            );
            Game1.drawMgr.GetSpritesTexture().Draw(
                nudgeLoc + new Vector2(-30, 20),
                157,
                new Vector2(1f, 1f) * scale * 0.4f,
                this.delta * -0.5f,
                0,
                0,
                0,
                0.1f
            );
            Game1.drawMgr.GetSpritesTexture().Draw(
                nudgeLoc + new Vector2(40, 20),
                157,
                new Vector2(1f, 1f) * scale * 0.5f,
                this.delta * -0.5f,
                0,
                0,
                0,
                0.1f
            );
            Game1.drawMgr.GetSpritesTexture().Draw(
                nudgeLoc + new Vector2(-120, 10),
                157,
                new Vector2(1f, 1f) * scale * 0.3f,
                this.delta * 0.5f,
                0,
                0,
                0,
                0.1f
            );
            Game1.drawMgr.GetSpritesTexture().Draw(
                nudgeLoc + new Vector2(120, 10),
                157,
                new Vector2(1f, 1f) * scale * 0.2f,
                this.delta * 0.5f,
                0,
                0,
                0,
                0.1f
            );
            SpriteTools.sprite.Draw(
                Game1.attribsTex,
                nudgeLoc,
                new Rectangle(576, 0, 192, 160),
                new Color(0, 0, 0, 0.8f),
                (float)Math.Cos(this.delta * 1) * 0.015f,
                new Vector2(96, 64),
                1.5f * scale,
                SpriteEffects.None,
                1
            );
            loc = nudgeLoc;
            this.drawVec = loc - new Vector2(200, 0);
            // left
            for(int row = this.selY - 1; row < this.selY + 2; row++) {
                int realRow = (row + 7) % 7;
                int total = this.GetRowItems(realRow, me);
                if(realRow == this.selY) {
                    if(this.alpha >= 0.9f) {
                        // Arrow bump: rtFrame's fractional part is 0 until 0.9, rises to 1 at
                        // 0.95, and falls back by 1.0. The arrows twitch outward up to 4 pixels
                        // once a second.
                        float arrowDelta = this.rtFrame;
                        arrowDelta -= (int)arrowDelta;
                        if(arrowDelta > 0.95f) {
                            arrowDelta = (1 - arrowDelta) * 20;
                        } else if(arrowDelta > 0.9f) {
                            arrowDelta = (arrowDelta - 0.9f) * 20;
                        } else {
                            arrowDelta = 0;
                        }
                        if(this.selY != ROW_SPELLS || !this.editSpellMode) {
                            this.DrawArrow(loc + new Vector2(-140 - arrowDelta * 4, 130), MathHelper.Pi - 0.1f);
                            this.DrawArrow(loc + new Vector2(140 + arrowDelta * 4, 130), 0.1f);
                            // The up/down prompts are hidden in mash and ferment, where Update
                            // locks the row.
                            if(this.invMode != INV_MODE_FERMENT &&
                               this.invMode != INV_MODE_MASH) {
                                this.DrawArrow(loc + new Vector2(-60 - arrowDelta * 4, 50), false);
                                this.DrawArrow(loc + new Vector2(60 + arrowDelta * 4, 50), true);
                            }
                        }
                    }
                }
                for(int col = 0; col < total; col++) {
                    int itemIdx = this.GetItemIdx(col, realRow, me);
                    if(itemIdx > -1 && this.invLoot[itemIdx].selFrame <= 0) {
                        this.DrawItem(loc, itemIdx, col, realRow,
                            1,
                            this.invLoot[itemIdx].clothes != null ? this.invLoot[itemIdx].clothes.attribs.rarity : 0,
                            me
                        );
                    }
                }
                // Row icons fade with distance from the scrolled row. Example: dy 0.3 gives alpha
                // 0.7 and a 9-pixel slide. Spells use icon 13, so the atlas cell is x = (icon % 2)
                // * 64 + 1024 and y = (icon / 2) * 64 + 256, e.g. icon 3 → (1088, 320).
                float dy = realRow - this.invScroll.Y;
                if(dy >= -1 && dy <= 1) {
                    float alphaReal = dy < 0 ? dy + 1 : 1 - dy;
                    int icon = realRow;
                    if(realRow == ROW_SPELLS) {
                        icon += 7;
                    }
                    SpriteTools.sprite.Draw(
                        Game1.attribsTex,
                        loc + new Vector2(dy * 30, -50),
                        new Rectangle((icon % 2) * 64 + 1024, (icon / 2) * 64 + 256, 64, 64),
                        new Color(1, 1, 1, alphaReal * 1),
                        0,
                        new Vector2(32, 32),
                        alphaReal * 1 * scale,
                        SpriteEffects.None,
                        1
                    );
                }
            }
            int infoIdx = this.GetItemIdx(this.selX, this.selY, me);
            // The pickup showcase also takes over the info panel for its 2 seconds.
            if(this.combineResultIdx > -1 && this.combineResultFrame > 0) {
                infoIdx = this.combineResultIdx;
            }
            if(infoIdx > -1) {
                InvLoot pi = this.invLoot[infoIdx];
                // Spell info. infoIdx here is a spell slot. The box grows with selFrame's
                // overshoot, spell text appears only once selFrame passes 0.99, and the special
                // slot (0..3) already holding the spell is passed to the magic drawer, or -1.
                if(this.selY == ROW_SPELLS) {
                    float selFrame = this.invLoot[infoIdx].selFrame;
                    float realFrame = selFrame + (float)Math.Sin(selFrame * 3.14f) * 0.5f;
                    if(me.stats.magic[infoIdx] > -1) {
                        if(me.defIdx >= 0 &&
                           me.defIdx < 5) {
                            Spell realSpell = Magic.charSpellCatalog[me.defIdx + me.band * 5].spell[me.stats.magic[infoIdx]];
                            if(realSpell.cost > 0) {
                                Vector2 invChatSize = new Vector2(270, 120) * realFrame;
                                Vector2 invChatLoc = loc + new Vector2(0, 90 + invChatSize.Y / 2);
                                InvFunc.DrawRect(invChatLoc + new Vector2(0, -10), invChatSize, realFrame, new Color(0, 0, 0, 0.8f), true);
                                if(me.stats.magic[infoIdx] > -1 && selFrame > 0.99f) {
                                    this.p.ink.DrawSpellData(
                                        me.stats.magic[infoIdx],
                                        me,
                                        invChatLoc - invChatSize / 2
                                    );
                                }
                                int invSlot = -1;
                                for(int j = 0; j < 4; j++) {
                                    if(me.stats.specialSlot[j] == me.stats.magic[infoIdx]) {
                                        invSlot = j;
                                        break;
                                    }
                                }
                                this.p.magic.Draw(
                                    me,
                                    invChatLoc + new Vector2(0, 140),
                                    true,
                                    invSlot
                                );
                            }
                        }
                    }
                } else if((pi.clothes != null || pi.food != null || pi.relic > -1 || pi.miscItem != null) && pi.selFrame > 0.5f) {
                    int strs = 0;
                    float selFrame = pi.selFrame;
                    float realFrame = selFrame + (float)Math.Sin(selFrame * 3.14f) * 0.7f;
                    float fillWidth = 180;
                    if(pi.food != null) {
                        float maxWidth = InvFunc.GetMaxFoodWidth(pi.food);
                        if(maxWidth > fillWidth) {
                            fillWidth = (fillWidth + maxWidth) / 2;
                        }
                        strs = InvFunc.GetFoodLines(pi.food);
                        strs *= 2;
                    } else if(pi.clothes != null) {
                        float maxWidth = InvFunc.GetMaxClothesWidth(pi.clothes);
                        if(maxWidth > fillWidth) {
                            fillWidth = (fillWidth + maxWidth) / 2;
                        }
                        strs = InvFunc.GetClothesLines(pi.clothes.attribs);
                        strs *= 2;
                    } else if(pi.miscItem != null) {
                        float maxWidth = InvFunc.GetMaxMiscItemWidth(pi.miscItem);
                        if(maxWidth > fillWidth) {
                            fillWidth = (fillWidth + maxWidth) / 2;
                        }
                        strs = MiscItemCatalog.itemDef[pi.miscItem.def].strs.Length;
                    } else if(pi.relic > -1) {
                        float maxWidth = InvFunc.GetMaxRelicWidth(pi.relic);
                        if(maxWidth > fillWidth) {
                            fillWidth = (fillWidth + maxWidth) / 2;
                        }
                        strs = 2;
                        if(RelicMgr.relicDesc[pi.relic].desc.Length > 1) {
                            strs = 3;
                        }
                    }
                    if(strs > 0) {
                        // Height uses integer division: (strs - 1) / 2 * 30 + 60. Example: strs 6
                        // → 5 / 2 = 2 → 120 pixels, scaled by the pop-in frame.
                        Vector2 invChatSize = new Vector2(fillWidth, (strs - 1) / 2 * 30 + 60) * realFrame;
                        Vector2 invChatLoc = loc + new Vector2(0, 90 + invChatSize.Y / 2);
                        if(this.combineResultIdx > -1 && this.combineResultFrame > 0) {
                            invChatLoc.Y += 40;
                        }
                        InvFunc.DrawRect(invChatLoc + new Vector2(0, -10), invChatSize, realFrame, new Color(0, 0, 0, 0.8f), true);
                        if(pi.food != null) {
                            InvFunc.DrawFood(me, invChatLoc - invChatSize / 2, pi.food, strs, fillWidth);
                            if(this.invMode == INV_MODE_SELL) {
                                this.DrawPrice(invChatLoc + invChatSize / 2, pi.food.price / 4f);
                            } else {
                                this.DrawIcons(invChatLoc + invChatSize / 2, 0, true);
                            }
                        } else if(pi.clothes != null) {
                            ClothesAttribs attribs = pi.clothes.attribs;
                            InvFunc.DrawClothes(
                                invChatLoc - invChatSize / 2,
                                attribs,
                                strs,
                                me.stats.GetFirstStatUp(pi.clothes),
                                true,
                                me.stats.GetGoodEnough(pi.clothes),
                                fillWidth
                            );
                            if(this.invMode == INV_MODE_SELL) {
                                this.DrawPrice(invChatLoc + invChatSize / 2, attribs.price / 4f);
                            } else {
                                // iconVis is 1 when this slot is worn and visible, 2 when it is
                                // worn but hidden, and 0 when it is not worn. DrawIcons uses it to
                                // pick the visibility prompt.
                                int iconVis = 0;
                                for(int i = 0; i < me.stats.clothes.Length; i++) {
                                    if(me.stats.clothes[i] != null &&
                                       me.stats.clothesInvIdx[i] == infoIdx) {
                                        iconVis = 2;
                                        if(me.stats.clothesVis[i]) {
                                            iconVis = 1;
                                        }
                                    }
                                }
                                this.DrawIcons(invChatLoc + invChatSize / 2, iconVis, false);
                            }
                        } else if(pi.miscItem != null) {
                            if(MiscItemCatalog.itemDef[pi.miscItem.def].strs != null) {
                                Vector2 start = invChatLoc - new Vector2(0, invChatSize.Y) / 2;
                                if(MiscItemCatalog.itemDef[pi.miscItem.def].strs.Length > 0) {
                                    Text.DrawText(
                                        MiscItemCatalog.itemDef[pi.miscItem.def].strs[0],
                                        start,
                                        new Color(1f, 1f, 1f, 1),
                                        0.55f,
                                        1,
                                        fillWidth
                                    );
                                }
                                for(int i = 0; i < MiscItemCatalog.itemDef[pi.miscItem.def].strs.Length - 1; i++) {
                                    Text.DrawText(
                                        MiscItemCatalog.itemDef[pi.miscItem.def].strs[i + 1],
                                        start + new Vector2(0, (i + 1) * 30),
                                        new Color(0.5f, 1f, 0.5f, 1),
                                        0.55f,
                                        1,
                                        fillWidth
                                    );
                                }
                                // Prompt codes for DrawIcons: 10 is a plain misc item, 11 is
                                // combinable, and 12 is a brew-only item outside the brewing
                                // screens.
                                int icon = MiscItemCatalog.itemDef[pi.miscItem.def].combinable ? 1 : 0;
                                if(icon == 1 && MiscItemCatalog.itemDef[pi.miscItem.def].brewOnly && 
                                   this.invMode != INV_MODE_FERMENT &&
                                   this.invMode != INV_MODE_MASH) {
                                    icon = 2;
                                }
                                if(this.invMode == INV_MODE_SELL) {
                                    this.DrawPrice(invChatLoc + invChatSize / 2, MiscItemCatalog.itemDef[pi.miscItem.def].price / 4f);
                                } else {
                                    this.DrawIcons(invChatLoc + invChatSize / 2, 10 + icon, false);
                                }
                            }
                        } else if(pi.relic > -1) {
                            Vector2 start = invChatLoc - new Vector2(0, invChatSize.Y) / 2;
                            float invChatWidth = invChatSize.X - 25;
                            Text.DrawText(
                                RelicMgr.relicDesc[pi.relic].name,
                                start,
                                new Color(1f, 1f, 1f, 1),
                                0.55f,
                                1,
                                invChatWidth
                            );
                            // The first description line is green. Later lines are red unless the
                            // relic is marked allGreen.
                            for(int i = 0; i < RelicMgr.relicDesc[pi.relic].desc.Length; i++) {
                                Text.DrawText(
                                    RelicMgr.relicDesc[pi.relic].desc[i],
                                    start + new Vector2(0, (i + 1) * 30),
                                    i == 0 || RelicMgr.relicDesc[pi.relic].allGreen ? new Color(0.5f, 1f, 0.5f, 1) : new Color(1f, 0.5f, 0.5f, 1),
                                    0.55f,
                                    1,
                                    invChatWidth
                                );
                            }
                            if(this.invMode == INV_MODE_SELL) {
                                this.DrawPrice(invChatLoc + invChatSize / 2, RelicMgr.relicDesc[pi.relic].cost / 4f);
                            } else if(!RelicMgr.relicDesc[pi.relic].equippable) {
                                this.DrawIcons(invChatLoc + invChatSize / 2, 12, false);
                            } else {
                                this.DrawIcons(invChatLoc + invChatSize / 2, 0, false);
                            }
                        }
                    }
                }
            }
            // center
            for(int row = this.selY; row < this.selY + 1; row++) {
                int realRow = (row + 7) % 7;
                int total = this.GetRowItems(realRow, me);
                for(int col = 0; col < total; col++) {
                    int itemIdx = this.GetItemIdx(col, realRow, me);
                    if(itemIdx > -1 && this.invLoot[itemIdx].selFrame > 0) {
                        this.DrawItem(loc, itemIdx, col, realRow,
                            1 + this.invLoot[itemIdx].selFrame * 0.85f + this.invLoot[itemIdx].sellFrame,
                            this.invLoot[itemIdx].clothes != null ? this.invLoot[itemIdx].clothes.attribs.rarity : 0,
                            me
                        );
                    }
                }
            }
            // combine
            if(this.combineResultFrame > 0) {
                float p = 1;
                if(this.combineResultFrame > 1.9f) {
                    p = (2 - this.combineResultFrame) * 10;
                }
                if(this.combineResultFrame < 0.1f) {
                    p = this.combineResultFrame * 10;
                }
                p += (float)Math.Sin(p * 3.14f) * 0.7f;
                Game1.drawMgr.GetSpritesTexture().Draw(
                    loc,
                    14,
                    new Vector2(1f, 1f) * p * 2.5f,
                    0,
                    1,
                    1,
                    1,
                    1
                );
                this.invLoot[this.combineResultIdx].Draw(
                    loc,
                    p * 3
                );
            }
            for(int i = 0; i < this.invSprite.Length; i++) {
                if(this.invSprite[i].frame > 0) {
                    this.invSprite[i].Draw();
                }
            }
        }

        /// <summary>
        /// Draws the action prompts twice, first a shadow (offset 2 pixels, 20% larger, 40% black),
        /// then the real icons. A pending combine shows only the combine prompt. showVis ≥ 10
        /// selects misc-item prompts, 0 the plain use prompt, and 1 or 2 adds the visibility prompt
        /// on the left.
        /// </summary>
        private void DrawIcons(Vector2 dloc, int showVis, bool food) {
            for(int show = 0; show < 2; show++) {
                Color color = show == 0 ? new Color(0, 0, 0, 0.4f) : new Color(1, 1, 1, 1);
                Vector2 staggar = show == 0 ? new Vector2(2, 2) : new Vector2(0, 0);
                float ratio = show == 0 ? 1.2f : 1f;
                float ratio2 = 0.4f * ratio;
                float ratio3 = 0.6f * ratio;
                float offset = 32;
                Vector2 locX = dloc + new Vector2(-16, 0) + staggar;
                if(this.combineSrc > -1) {
                    SpriteTools.sprite.Draw(
                        Game1.attribsTex,
                        locX + new Vector2(offset, 0),
                        new Rectangle(17 * 64, 11 * 64, 64, 64),
                        color,
                        0,
                        new Vector2(32, 32),
                        ratio3,
                        SpriteEffects.None,
                        1
                    );
                    melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.NormalAttack, locX, color, 0, new Vector2(64, 64), ratio2, SpriteEffects.None, 1);
                    // Setting showVis to -1 stops the visibility prompt below from drawing during
                    // a combine.
                    showVis = -1;
                } else if(showVis >= 10) {
                    switch(showVis) {
                        case 10:
                            SpriteTools.sprite.Draw(
                                Game1.attribsTex,
                                locX + new Vector2(offset, 0),
                                new Rectangle(16 * 64, 11 * 64, 64, 64),
                                color,
                                0,
                                new Vector2(32, 32),
                                ratio3,
                                SpriteEffects.None,
                                1
                            );
                            melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.JumpAccept, locX, color, 0, new Vector2(64, 64), ratio2, SpriteEffects.None, 1);
                            break;
                        case 11:
                            SpriteTools.sprite.Draw(
                                Game1.attribsTex,
                                locX + new Vector2(offset, 0),
                                new Rectangle(17 * 64, 11 * 64, 64, 64),
                                color,
                                0,
                                new Vector2(32, 32),
                                ratio3,
                                SpriteEffects.None,
                                1
                            );
                            melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.NormalAttack, locX, color, 0, new Vector2(64, 64), ratio2, SpriteEffects.None, 1);
                            break;
                    }
                } else {
                    SpriteTools.sprite.Draw(
                        Game1.attribsTex,
                        locX + new Vector2(offset, 0),
                        new Rectangle(7 * 64 - (food ? 64 : 0), 6 * 64 + (food ? 64 : 0), 64, 64),
                        color,
                        0,
                        new Vector2(32, 32),
                        ratio3,
                        SpriteEffects.None,
                        1
                    );
                    melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.JumpAccept, locX, color, 0, new Vector2(64, 64), ratio2, SpriteEffects.None, 1);
                }
                // The drop prompt is hidden while brewing or combining. Code 12 has no case above,
                // so nothing fills the first position, and the drop prompt moves 80 pixels right
                // into it.
                if(this.invMode != INV_MODE_FERMENT &&
                   this.invMode != INV_MODE_MASH &&
                   this.combineSrc == -1) {
                    float extra = 0;
                    if(showVis == 12) {
                        extra = 80;
                    }
                    SpriteTools.sprite.Draw(
                        Game1.attribsTex,
                        locX + new Vector2(-80 + extra + offset, 0),
                        new Rectangle(9 * 64, 6 * 64, 64, 64),
                        color,
                        0,
                        new Vector2(32, 32),
                        ratio3,
                        SpriteEffects.None,
                        1
                    );
                    melvelinPort.DrawButtonAttrib(melvelinPort.InputAction.HeavyAttack, locX + new Vector2(-80 + extra, 0), color, 0, new Vector2(64, 64), ratio2, SpriteEffects.None, 1);
                }
                // The visibility icon cell steps diagonally with showVis: 1 gives (512, 384) and 2
                // gives (384, 512).
                if(showVis > 0 && showVis < 10) {
                    SpriteTools.sprite.Draw(
                        Game1.attribsTex,
                        locX + new Vector2(-160 + offset, 0),
                        new Rectangle(
                            8 * 64 - 2 * 64 * (showVis - 1),
                            6 * 64 + 2 * 64 * (showVis - 1),
                            64,
                            64
                        ),
                        color,
                        0,
                        new Vector2(32, 32),
                        ratio3,
                        SpriteEffects.None,
                        1
                    );
                    melvelinPort.DrawButtonAttrib(
                        melvelinPort.InputAction.NormalAttack,
                        locX + new Vector2(-160, 0),
                        color,
                        0,
                        new Vector2(64, 64),
                        ratio2,
                        SpriteEffects.None,
                        1
                    );
                }
            }
        }

        /// <summary>
        /// Draws one of two trigger-button prompts, placed relative to loc and scaled with the
        /// pop-in.
        /// </summary>
        private void DrawTrigger(Vector2 loc, bool right) {
            float alpha = this.alpha;
            float scale = alpha + (float)Math.Sin(alpha * 3.14f) * 0.7f;
            Vector2 p = new Vector2(scale, scale) * new Vector2(1.25f, 1.25f);
            if(right) {
                melvelinPort.DrawButtonAttrib(
                    melvelinPort.InputAction.AnarChi,
                    loc + new Vector2(scale * 260, 0),
                    new Color(1, 1, 1, 1),
                    0,
                    new Vector2(0, 64),
                    0.65f * scale,
                    SpriteEffects.None,
                    1
                );
            } else {
                melvelinPort.DrawButtonAttrib(
                    melvelinPort.InputAction.Block,
                    loc + new Vector2(scale * 70, 0),
                    new Color(1, 1, 1, 1),
                    0,
                    new Vector2(128, 64),
                    0.65f * scale,
                    SpriteEffects.None,
                    1
                );
            }
        }

        /// <summary>
        /// Draws the column arrow sprite rotated by angle plus a quarter turn, 100 pixels above
        /// loc.
        /// </summary>
        private void DrawArrow(Vector2 loc, float angle) {
            float alpha = this.alpha;
            float scale = alpha + (float)Math.Sin(alpha * 3.14f) * 0.7f;
            Vector2 p = new Vector2(scale, scale) * new Vector2(1.25f, 1.25f);
            SpriteTools.sprite.Draw(
                Game1.attribsTex,
                loc + default(Vector2) + new Vector2(0, -100),
                new Rectangle(14 * 64, 2 * 64, 128, 128),
                new Color(1, 1, 1, 1),
                MathHelper.PiOver2 + angle,
                new Vector2(64, 64),
                0.45f * scale,
                SpriteEffects.None,
                1
            );
        }

        /// <summary>
        /// Draws the health-item or cooldown-item button prompt 100 pixels above loc. Update reads
        /// these same buttons as row up and down.
        /// </summary>
        private void DrawArrow(Vector2 loc, bool up) {
            float alpha = this.alpha;
            float scale = alpha + (float)Math.Sin(alpha * 3.14f) * 0.7f;
            Vector2 p = new Vector2(scale, scale) * new Vector2(1.25f, 1.25f);
            Vector2 loc2 = loc + default(Vector2) + new Vector2(0, -100);
            melvelinPort.DrawButtonAttrib(
                up ? melvelinPort.InputAction.UseHealthItem : melvelinPort.InputAction.UseCooldownItem,
                loc2,
                new Color(1, 1, 1, 1),
                0,
                new Vector2(64, 32),
                0.45f * scale,
                SpriteEffects.None,
                1
            );
        }

        /// <summary>
        /// Price box anchored at its right edge to loc, widened 20 pixels for prices of 10 or more
        /// and again at 100 or more. The price goes to Text.DrawPrice in hundredths. Example: 12.5
        /// → 1250, in a 100-pixel box with the narrower font.
        /// </summary>
        private void DrawPrice(Vector2 loc, float price) {
            Vector2 priceSize = new Vector2(80, 30);
            if(price >= 10) {
                priceSize.X += 20;
            }
            if(price >= 100) {
                priceSize.X += 20;
            }
            loc.X -= priceSize.X;
            InvFunc.DrawRect(loc, priceSize, 1, new Color(0, 0, 0, 0.8f), false);
            price *= 100;

            int priceInt = (int)price;
            Text.DrawPrice(
                priceInt,
                loc + priceSize + new Vector2(-4, -20),
                new Color(0.5f, 1f, 0.5f, 1),
                price >= 100 ? new Vector2(0.6f, 0.75f) : new Vector2(0.75f, 0.75f)
            );
            // Once a sale or a warning has pushed sellAmt to 1 or more, only the price shows and
            // the hold wheel is hidden.
            if(this.sellAmt >= 1) {
                return;
            }
            for(int shadow = 0; shadow < 2; shadow++) {
                float shadowC = shadow == 0 ? 0f : 1f;
                float alphaF = shadow == 0 ? 0.4f : 1;
                // Hold wheel: one 45° wedge per eighth of progress, plus a trailing wedge that
                // turns smoothly with sellAmt. Example: sellAmt 0.5 draws 4 wedges, the last at π
                // - π/4.
                int amt = (int)(this.sellAmt * 8);
                Vector2 iconLoc = loc + priceSize / 2 + new Vector2(-16, 32);
                Vector2 iconOffs = shadow != 0 ? default(Vector2) : new Vector2(4, 4);
                Vector2 drawLoc = iconLoc + iconOffs;

                if(shadow == 1) {
                    for(int i = 0; i < amt; i++) {
                        float rot = i * MathHelper.PiOver4;
                        float scale = 0.5f;
                        SpriteTools.sprite.Draw(
                            Game1.attribsTex,
                            drawLoc,
                            new Rectangle(1 * 64, 8 * 64, 64, 64),
                            new Color(1, 1, 1, 1),
                            rot,
                            new Vector2(0, 64),
                            scale,
                            SpriteEffects.None,
                            1
                        );
                        if(i == amt - 1) {
                            SpriteTools.sprite.Draw(
                                Game1.attribsTex,
                                drawLoc,
                                new Rectangle(1 * 64, 8 * 64, 64, 64),
                                new Color(1, 1, 1, 1),
                                (this.sellAmt * (MathHelper.TwoPi)) - MathHelper.PiOver4,
                                new Vector2(0, 64),
                                scale,
                                SpriteEffects.None,
                                1
                            );
                        }
                    }
                }

                melvelinPort.DrawButtonAttrib(
                    melvelinPort.InputAction.HeavyAttack,
                    drawLoc,
                    new Color(shadowC, shadowC, shadowC, alphaF),
                    0,
                    new Vector2(64, 64),
                    0.4f,
                    SpriteEffects.None,
                    1
                );
                SpriteTools.sprite.Draw(
                    Game1.attribsTex,
                    drawLoc + new Vector2(38, 0),
                    new Rectangle(0, 9 * 64, 64, 64),
                    new Color(shadowC, shadowC, shadowC, alphaF),
                    0,
                    new Vector2(32, 32),
                    0.6f,
                    SpriteEffects.None,
                    1
                );
            }
        }

        /// <summary>
        /// Places slot itemIdx at cell (x, y) of a 60-pixel grid, scaled toward the menu centre by
        /// the pop-in and shifted by invScroll. Cells more than one row or outside -1..4 columns
        /// from the scroll are skipped, and edge cells fade. scale &gt; 1 marks the highlighted
        /// item and records selectedDrawLoc.
        /// </summary>
        public void DrawItem(Vector2 loc, int itemIdx, int x, int y, float scale, int rarity, Character me) {
            float invItemSize = 60;
            Vector2 xy = loc - new Vector2(1.5f * invItemSize, invItemSize) + new Vector2(x * invItemSize, y * invItemSize);
            float alpha = this.alpha;
            alpha += (float)Math.Sin(alpha * 3.14f) * 0.7f;
            xy = loc + ((xy - loc) * alpha);
            xy -= this.invScroll * invItemSize * alpha;
            float dy = y - this.invScroll.Y;
            if(dy < -1) {
                return;
            }
            if(dy < 0) {
                float dx = (1 + dy) / 1;
                alpha *= dx;
                xy.Y += (1 - dx) * invItemSize * 0.5f;
            }
            if(dy > 1) {
                return;
            }
            if(dy > 0) {
                float dx = (1 - dy) / 1;
                alpha *= dx;
                xy.Y += (1 - dx) * invItemSize * -0.5f;
            }
            dy = x - this.invScroll.X;
            if(dy < -1) {
                return;
            }
            if(dy < 0) {
                float dx = (1 + dy) / 1;
                alpha *= dx;
                xy.X += (1 - dx) * invItemSize * 0.5f;
            }
            if(dy > 4) {
                return;
            }
            if(dy > 3) {
                float dx = (4 - dy) / 1;
                alpha *= dx;
                xy.X += (1 - dx) * invItemSize * -0.5f;
            }
            // Bends rows into an arc. With d = x distance / 90, y += 90 - sin(d·π/2 + π/2) * 40,
            // so the centre item drops 50 and one 90 pixels away drops 90.
            float localXDist = xy.X - loc.X;
            localXDist /= 90;
            xy.Y += 90 - ((float)Math.Sin(localXDist * MathHelper.PiOver2 + MathHelper.PiOver2)) * 40;
            if(scale > 1) {
                this.selectedDrawLoc = xy;
            }
            // On the spells row itemIdx is a spell slot and only the magic item is drawn.
            if(y == ROW_SPELLS) {
                if(scale > 1) {
                    float scale2 = scale - 1;
                    scale2 *= 2;
                    if(scale2 > 1) {
                        scale2 = 1;
                    }
                    Game1.drawMgr.GetSpritesTexture().Draw(
                        xy,
                        157,
                        new Vector2(1f, 1f) * scale2 * 0.5f,
                        x,
                        1,
                        1,
                        1,
                        0.2f
                    );
                    Game1.drawMgr.GetSpritesTexture().Draw(
                        xy,
                        14,
                        new Vector2(1f, 1f) * alpha * 0.85f,
                        x,
                        1,
                        1,
                        1,
                        0.2f
                    );
                }
                this.DrawMagicItem(xy, itemIdx, alpha * scale * 0.65f, me);
            } else {
                float red = 1;
                float green = 1;
                float blue = 1;
                // Rarity tints the backing disc. Rarity 0 and unknown values stay white. Clothes
                // the character cannot yet wear override this with dark red.
                switch(rarity) {
                    case 1:
                        red = 0.7f;
                        green = 0.75f;
                        blue = 1;
                        break;
                    case 2:
                        red = 0.8f;
                        green = 1;
                        blue = 0.8f;
                        break;
                    case 3:
                        red = 1f;
                        green = 1;
                        blue = 0.8f;
                        break;
                    case 4:
                        red = 1;
                        green = 0.8f;
                        blue = 1;
                        break;
                    case -1:
                        red = 0.8f;
                        green = 0.8f;
                        blue = 0.8f;
                        break;
                    default:
                        break;
                }
                InvLoot item = this.invLoot[itemIdx];
                if(item.clothes != null &&
                   !me.stats.GetGoodEnough(item.clothes)) {
                    red = 0.5f;
                    green = 0.1f;
                    blue = 0.1f;
                }
                Game1.drawMgr.GetSpritesTexture().Draw(
                    xy,
                    14,
                    new Vector2(1f, 1f) * alpha * 0.55f,
                    x,
                    red,
                    green,
                    blue,
                    1
                );
                if(scale > 1) {
                    if(item.clothes != null ||
                       item.food != null ||
                       item.miscItem != null ||
                       item.relic > -1) {
                        float scale2 = scale - 1;
                        scale2 *= 2;
                        if(scale2 > 1) {
                            scale2 = 1;
                        }
                        Game1.drawMgr.GetSpritesTexture().Draw(
                            xy,
                            157,
                            new Vector2(1f, 1f) * scale2 * 0.5f,
                            x,
                            red,
                            green,
                            blue,
                            1
                        );
                        Game1.drawMgr.GetSpritesTexture().Draw(
                            xy,
                            14,
                            new Vector2(1f, 1f) * alpha * 0.85f,
                            x,
                            red,
                            green,
                            blue,
                            1
                        );
                    }
                } else {
                    Game1.drawMgr.GetSpritesTexture().Draw(
                        xy,
                        157,
                        new Vector2(1f, 1f) * alpha * 0.35f,
                        x,
                        red,
                        green,
                        blue,
                        0.5f
                    );
                }
                if(item != null) {
                    // The pending combine source pulses green in place.
                    if(this.combineSrc == itemIdx) {
                        Game1.drawMgr.GetSpritesTexture().Draw(
                            xy,
                            157,
                            new Vector2(1f, 1f) * 0.5f * alpha * ((float)Math.Cos(this.delta * 8) * 0.05f + 1),
                            x + (float)Math.Cos(this.delta * 5) * 0.05f,
                            0.1f,
                            1,
                            0.1f,
                            0.5f
                        );
                    }
                    item.Draw(xy, alpha * scale * 0.75f);
                }
                // Worn garments get a corner marker, plus a second marker when that equip slot is
                // hidden.
                if(item.clothes != null) {
                    for(int j = 0; j < 4; j++) {
                        if(me.stats.clothesInvIdx[j] == itemIdx) {
                            SpriteTools.sprite.Draw(
                                Game1.attribsTex,
                                xy,
                                new Rectangle(6 * 64, 6 * 64, 64, 64),
                                Color.White,
                                0,
                                new Vector2(64, 0),
                                alpha * scale * 0.5f,
                                SpriteEffects.None,
                                1
                            );
                            if(!me.stats.clothesVis[j]) {
                                SpriteTools.sprite.Draw(
                                    Game1.attribsTex,
                                    xy,
                                    new Rectangle(8 * 64, 6 * 64, 64, 64),
                                    Color.White,
                                    0,
                                    new Vector2(64, 64),
                                    alpha * scale * 0.5f,
                                    SpriteEffects.None,
                                    1
                                );
                            }
                        }
                    }
                } else if(item.relic > -1) {
                    // A relic shows the active marker only when the recorded activation slot is
                    // this slot's ID. Drawing clears any activation flag whose recorded slot no
                    // longer matches.
                    if(me.stats.relics.activated[item.relic]) {
                        if(me.stats.relics.index[item.relic] == item.ID) {
                            SpriteTools.sprite.Draw(
                                Game1.attribsTex,
                                xy,
                                new Rectangle(6 * 64, 6 * 64, 64, 64),
                                Color.White,
                                0,
                                new Vector2(64, 0),
                                alpha * scale * 0.5f,
                                SpriteEffects.None,
                                1
                            );
                        } else {
                            me.stats.relics.activated[item.relic] = false;
                        }
                    }
                } 
                // Stack counts above 1 get a badge, drawn twice for a shadow. Clothes never stack.
                if(item.relic > -1 ||
                   item.food != null ||
                   item.miscItem != null) {
                    if(item.count > 1) {
                        SpriteTools.sprite.Draw(
                            Game1.attribsTex,
                            xy,
                            new Rectangle(16 * 64, 8 * 64, 128, 128),
                            new Color(0, 0, 0, 0.7f),
                            0,
                            new Vector2(0, 0),
                            alpha * scale * 0.25f,
                            SpriteEffects.None,
                            1
                        );
                        Text.DrawScore(
                            item.count,
                            xy + new Vector2(18, 18) * alpha * scale,
                            new Color(0, 0, 0, 0.7f),
                            alpha * scale * 0.425f,
                            1
                        );
                        Text.DrawScore(
                            item.count,
                            xy + new Vector2(16, 16) * alpha * scale,
                            new Color(1, 1, 1, 1),
                            alpha * scale * 0.425f,
                            1
                        );
                    }
                }
                // While a combine is pending, a small copy of the source item rides at the
                // highlighted item's top-left.
                if(scale > 1 &&
                   this.combineSrc > -1) {
                    Game1.drawMgr.GetSpritesTexture().Draw(
                        xy + new Vector2(-40, -40),
                        14,
                        new Vector2(1f, 1f) * (scale - 1) * 1.1f,
                        0,
                        1,
                        1,
                        1,
                        1
                    );
                    Game1.drawMgr.GetSpritesTexture().Draw(
                        xy + new Vector2(-40, -40),
                        157,
                        new Vector2(1f, 1f) * 0.5f * (scale - 1) * 0.8f * ((float)Math.Cos(this.delta * 8) * 0.05f + 1),
                        x + (float)Math.Cos(this.delta * 5) * 0.05f,
                        0.1f,
                        1,
                        0.1f,
                        0.5f
                    );
                    this.invLoot[this.combineSrc].Draw(xy + new Vector2(-40, -40), (scale - 1) * 1);
                }
            }
        }

        /// <summary>
        /// Draws spell slot i with the same pop-in overshoot as the loot items.
        /// </summary>
        public void DrawMagicItem(Vector2 loc, int i, float scale, Character me) {
            float alpha = this.alpha;
            alpha += (float)Math.Sin(alpha * 3.14f) * 0.7f;
            this.magic[i].Draw(loc, alpha * scale, me);
        }

        internal int AddLoot(Loot loot) {
            return this.AddLoot(
                loot,
                false
            );
        }

        /// <summary>
        /// Returns the slot the loot landed in, or -1. Stacking into a matching misc, food or relic
        /// slot is always tried first, across all 101 slots. A new slot is only taken when HasSpace
        /// allows it (with combining, one slot past the cap). The first empty slot is then filled
        /// and remembered for Activate.
        /// </summary>
        internal int AddLoot(Loot loot, bool combining) {
            // Relic achievements are checked before the relic is stored, passing its id so it
            // already counts as owned.
            if(this.HasSpace(combining)) {
                if(loot.relic > -1) {
                    this.CheckRelicAchieves(loot.relic);
                }
                for(int i = 0; i < this.invLoot.Length; i++) {
                    if(this.invLoot[i].CheckMatch(loot.miscItem)) {
                        this.invLoot[i].count += 1;
                        this.p.SetInvLimit();
                        return i;
                    }
                    if(this.invLoot[i].CheckMatch(loot.food)) {
                        this.invLoot[i].count++;
                        this.p.UpdateHealthItem();
                        this.p.SetInvLimit();
                        return i;
                    }
                    // A relic slot may hold a count below 1, so it is raised to 1 first. Adding a
                    // second copy then yields 2, not 1.
                    if(loot.relic > -1 &&
                       this.invLoot[i].relic == loot.relic) {
                        if(this.invLoot[i].count < 1) {
                            this.invLoot[i].count = 1;
                        }
                        this.invLoot[i].count += 1;
                        this.p.SetInvLimit();
                        return i;
                    }
                }
                // The empty-slot scan runs over all 101 slots, while HasSpace checked only the
                // first GetMaxSpace() (+1) slots.
                for(int i = 0; i < this.invLoot.Length; i++) {
                    if(this.invLoot[i].clothes != null ||
                       this.invLoot[i].food != null ||
                       this.invLoot[i].relic > -1 ||
                       this.invLoot[i].miscItem != null) {
                        continue;
                    }
                    this.invLoot[i].count = 1;
                    if(loot.food != null) {
                        this.invLoot[i].food = new FoodEdit.food.Food(loot.food);
                        this.p.score_looted += (long)this.invLoot[i].food.price;
                        this.p.UpdateHealthItem();
                        this.latestAddRow = ROW_EDIBLES;
                        this.latestAddIdx = i;
                        this.p.SetInvLimit();
                    } else if(loot.clothes != null) {
                        this.invLoot[i].clothes = new Clothes(loot.clothes);
                        this.AddEmail(loot.clothes);
                        this.p.score_looted += (long)this.invLoot[i].clothes.attribs.price;
                        this.latestAddRow = ROW_SHIRTS;
                        switch(loot.clothes.type) {
                            case 0:
                                this.latestAddRow = ROW_SHIRTS;
                                break;
                            case 2:
                                this.latestAddRow = ROW_GLOVES;
                                break;
                            case 1:
                                this.latestAddRow = ROW_HATS;
                                break;
                        }
                        this.latestAddIdx = i;
                        this.p.SetInvLimit();
                    } else if(loot.miscItem != null) {
                        this.invLoot[i].miscItem = new MiscItem(loot.miscItem);
                        this.latestAddRow = ROW_MISC_ITEMS;
                        this.latestAddIdx = i;
                        this.p.SetInvLimit();
                    } else if(loot.relic > -1) {
                        this.invLoot[i].count = 1;
                        this.invLoot[i].relic = loot.relic;
                        this.latestAddRow = ROW_RELICS;
                        this.latestAddIdx = i;
                        this.p.SetInvLimit();
                    }
                    return i;
                }
            } else {
                // Full inventory: loot can still join an existing stack but never opens a new
                // slot.
                for(int i = 0; i < this.invLoot.Length; i++) {
                    if(this.invLoot[i].CheckMatch(loot.miscItem)) {
                        this.invLoot[i].count += 1;
                        this.p.SetInvLimit();
                        return i;
                    }
                    if(this.invLoot[i].CheckMatch(loot.food)) {
                        this.invLoot[i].count++;
                        this.p.UpdateHealthItem();
                        this.p.SetInvLimit();
                        return i;
                    }
                    if(loot.relic > -1 &&
                       this.invLoot[i].relic == loot.relic) {
                        if(this.invLoot[i].count < 1) {
                            this.invLoot[i].count = 1;
                        }
                        this.invLoot[i].count += 1;
                        this.p.SetInvLimit();
                        return i;
                    }
                }
            }
            // Reached when nothing could be placed, or when the loot matched no kind while space
            // was available.
            this.p.UpdateHealthItem();
            return -1;
        }

        /// <summary>
        /// Awards achievement 16 when every relic id 0..54 is owned, counting the incoming one and
        /// exempting id 2. Then, if the incoming relic is one of 17, 15, 37, 10 or 36 and the
        /// inventory now holds all five, achievement 27 unlocks.
        /// </summary>
        private void CheckRelicAchieves(int relic) {
            if(relic < 0) {
                return;
            }
            bool hasAll = true;
            for(int i = 0; i < 55; i++) {
                bool any = false;
                if(relic == i ||
                   i == 2) {
                    any = true;
                } else {
                    for(int j = 0; j < this.invLoot.Length; j++) {
                        if(this.invLoot[j] != null &&
                           this.invLoot[j].relic == i) {
                            any = true;
                            break;
                        }
                    }
                }
                if(!any) {
                    hasAll = false;
                    break;
                }
            }
            if(hasAll) {
                AchievementAwarder.AwardAll(16);
            }
            switch(relic) {
                case 17:
                case 15:
                case 37:
                case 10:
                case 36:
                    break;
                default:
                    return;
            }
            bool b0 = relic == 17;
            bool b1 = relic == 15;
            bool b2 = relic == 37;
            bool b3 = relic == 10;
            bool b4 = relic == 36;
            for(int i = 0; i < this.invLoot.Length; i++) {
                if(this.invLoot[i] != null) {
                    if(this.invLoot[i].relic == 17) {
                        b0 = true;
                    }
                    if(this.invLoot[i].relic == 15) {
                        b1 = true;
                    }
                    if(this.invLoot[i].relic == 37) {
                        b2 = true;
                    }
                    if(this.invLoot[i].relic == 10) {
                        b3 = true;
                    }
                    if(this.invLoot[i].relic == 36) {
                        b4 = true;
                    }
                    if(b0 && b1 && b2 && b3 && b4) {
                        this.p.achievements.achievement[27].Unlock(false);
                        break;
                    }
                }
            }
        }

        internal bool HasSpace() {
            return this.HasSpace(false);
        }

        /// <summary>
        /// Capacity starts at 50 slots and rises to 60, 70, 80 or 90 with level-up unlocks 6, 10,
        /// 15 and 18. The highest unlocked tier wins because later checks overwrite earlier ones.
        /// </summary>
        public int GetMaxSpace() {
            int maxSpace = 50;
            if(this.p.levUp.unlock[6]) {
                maxSpace = 60;
            }
            if(this.p.levUp.unlock[10]) {
                maxSpace = 70;
            }
            if(this.p.levUp.unlock[15]) {
                maxSpace = 80;
            }
            if(this.p.levUp.unlock[18]) {
                maxSpace = 90;
            }
            return maxSpace;
        }

        /// <summary>
        /// Counts occupied slots only within the current capacity.
        /// </summary>
        internal int GetItemCount() {
            int maxSpace = this.GetMaxSpace();
            int count = 0;
            for(int i = 0; i < maxSpace; i++) {
                if(this.invLoot[i].clothes != null ||
                   this.invLoot[i].food != null ||
                   this.invLoot[i].relic > -1 ||
                   this.invLoot[i].miscItem != null) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// True when an empty slot exists within capacity, or one slot beyond it when plusOne is
        /// set. It always answers true when no Game1.player exists.
        /// </summary>
        internal bool HasSpace(bool plusOne) {
            if(Game1.player == null) {
                return true;
            }
            int maxSpace = this.GetMaxSpace();
            if(plusOne) {
                maxSpace++;
            }
            for(int i = 0; i < maxSpace; i++) {
                if(this.invLoot[i].clothes == null &&
                   this.invLoot[i].food == null &&
                   this.invLoot[i].relic < 0 && 
                   this.invLoot[i].miscItem == null) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Places a copy of the garment in the first empty slot of all 101 and checks it for
        /// special-attribute emails. Returns the slot, or -1 when full.
        /// </summary>
        internal int AddItem(Clothes clothes) {
            if(this.HasSpace()) {
                for(int i = 0; i < this.invLoot.Length; i++) {
                    if(this.invLoot[i].clothes != null ||
                       this.invLoot[i].food != null ||
                       this.invLoot[i].relic > -1 ||
                       this.invLoot[i].miscItem != null) {
                        continue;
                    }
                    this.invLoot[i].clothes = new Clothes(clothes);
                    this.AddEmail(clothes);
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Each special attribute of the garment queues one of three emails (68, 69 or 70) by type.
        /// A garment with several matching attributes queues several.
        /// </summary>
        private void AddEmail(Clothes clothes) {
            if(Game1.player == null) {
                return;
            }
            for(int i = 0; i < clothes.attribs.attribSpecial.Length; i++) {
                switch(clothes.attribs.attribSpecial[i].type) {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 12:
                    case 15:
                    case 16:
                    case 22:
                    case 24:
                    case 27:
                        this.p.email.AddEmail(68);
                        break;
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 23:
                    case 25:
                    case 26:
                        this.p.email.AddEmail(70);
                        break;
                    case 9:
                    case 10:
                    case 11:
                    case 13:
                    case 14:
                    case 17:
                    case 28:
                        this.p.email.AddEmail(69);
                        break;
                }
            }
        }

        /// <summary>
        /// Slots are scanned in index order, and the first slot that either matches this food or is
        /// empty wins. So a new stack starts in an earlier empty slot rather than joining a
        /// matching stack further on.
        /// </summary>
        internal int AddItem(FoodEdit.food.Food food) {
            if(this.HasSpace()) {
                for(int i = 0; i < this.invLoot.Length; i++) {
                    if(this.invLoot[i].CheckMatch(food)) {
                        this.invLoot[i].count++;
                        this.p.UpdateHealthItem();
                        this.p.SetInvLimit();
                        return i;
                    }
                    if(this.invLoot[i].clothes == null &&
                       this.invLoot[i].food == null &&
                       this.invLoot[i].relic < 0 &&
                       this.invLoot[i].miscItem == null) {
                        this.invLoot[i].count = 1;
                        this.invLoot[i].food = new FoodEdit.food.Food(food);
                        this.p.UpdateHealthItem();
                        this.p.SetInvLimit();
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Prefers the first food that only heals (hp &gt; 0 and no strength, speed, defense or
        /// anarchi). Otherwise it falls back to the first food without mp. Returns -1 when there is
        /// none.
        /// </summary>
        internal int GetHealthIdx() {
            int alt = -1;
            for(int i = 0; i < invLoot.Length; i++) {
                if(this.invLoot[i].food != null) {
                    if(this.invLoot[i].food.strength == 0 &&
                       this.invLoot[i].food.speed == 0 &&
                       this.invLoot[i].food.defense == 0 &&
                       this.invLoot[i].food.anarchi == 0 &&
                       this.invLoot[i].food.hp > 0) {
                        return i;
                    }
                    if(alt == -1 &&
                       this.invLoot[i].food.mp <= 0) {
                        alt = i;
                    }
                }
            }
            return alt;
        }

        /// <summary>
        /// Tries each food slot's own UseHealth in order. The first success starts a 9.9-second
        /// quick-heal cooldown; if none succeeds, any food without mp is eaten instead.
        /// </summary>
        internal void UseHealth(Character me) {
            for(int i = 0; i < invLoot.Length; i++) {
                if(this.invLoot[i].food != null &&
                   this.invLoot[i].UseHealth(me, this.p)) {
                    me.charUpdate.quickHPCooldown = 9.9f;
                    return;
                }
            }
            this.EatSomething(me);
        }

        internal void EatSomething(Character me) {
            for(int i = 0; i < invLoot.Length; i++) {
                if(this.invLoot[i].food != null &&
                   this.invLoot[i].food.mp <= 0) {
                    this.invLoot[i].Use(me, this.p);
                    me.charUpdate.quickHPCooldown = 9.9f;
                    return;
                }
            }
        }

        /// <summary>
        /// Uses the mp food with the smallest positive mp, so larger restores are kept. Example: mp
        /// 30 and 10 → the 10 is used; on a tie the earlier slot wins.
        /// </summary>
        internal void UseMP(Character me) {
            int idx = -1;
            int mp = -1;
            for(int i = 0; i < invLoot.Length; i++) {
                if(this.invLoot[i].food != null &&
                   this.invLoot[i].food.mp > 0) {
                    if(idx == -1) {
                        idx = i;
                        mp = this.invLoot[i].food.mp;
                    } else if(this.invLoot[i].food.mp < mp) {
                        idx = i;
                        mp = this.invLoot[i].food.mp;
                    }
                }
            }
            if(idx > -1) {
                this.invLoot[idx].Use(me, this.p);
            }
        }

        /// <summary>
        /// Saves all 101 slots in index order. Read must consume them in the same order and count.
        /// </summary>
        internal void Write(System.IO.BinaryWriter writer) {
            for(int i = 0; i < this.invLoot.Length; i++) {
                this.invLoot[i].Write(writer);
            }
        }

        internal void Read(System.IO.BinaryReader reader) {
            for(int i = 0; i < this.invLoot.Length; i++) {
                this.invLoot[i].Read(reader);
            }
        }

        /// <summary>
        /// Deep-copies each source slot, clearing the other item kinds so the destination slot
        /// holds only one. When a source slot has several kinds set, food wins, then clothes, misc
        /// and relic.
        /// </summary>
        internal void CopyFrom(PlayerInv src) {
            for(int i = 0; i < this.invLoot.Length; i++) {
                if(src.invLoot[i].food != null) {
                    this.invLoot[i].food = new FoodEdit.food.Food(src.invLoot[i].food);
                    this.invLoot[i].count = src.invLoot[i].count;
                    this.invLoot[i].clothes = null;
                    this.invLoot[i].miscItem = null;
                    this.invLoot[i].relic = -1;
                } else if(src.invLoot[i].clothes != null) {
                    this.invLoot[i].clothes = new Clothes(src.invLoot[i].clothes);
                    this.invLoot[i].food = null;
                    this.invLoot[i].miscItem = null;
                    this.invLoot[i].relic = -1;
                } else if(src.invLoot[i].miscItem != null) {
                    this.invLoot[i].miscItem = new MiscItem(src.invLoot[i].miscItem);
                    this.invLoot[i].count = src.invLoot[i].count;
                    this.invLoot[i].food = null;
                    this.invLoot[i].clothes = null;
                    this.invLoot[i].relic = -1;
                } else if(src.invLoot[i].relic > -1) {
                    this.invLoot[i].relic = src.invLoot[i].relic;
                    this.invLoot[i].count = src.invLoot[i].count;
                    this.invLoot[i].food = null;
                    this.invLoot[i].miscItem = null;
                    this.invLoot[i].clothes = null;
                } else {
                    this.invLoot[i].food = null;
                    this.invLoot[i].clothes = null;
                    this.invLoot[i].miscItem = null;
                    this.invLoot[i].relic = -1;
                }
            }
        }

        /// <summary>
        /// The tattoo coupon is relic 31 in a slot holding nothing else.
        /// </summary>
        internal bool HasTattooCoupon() {
            for(int i = 0; i < this.invLoot.Length; i++) {
                if(this.invLoot[i].clothes == null &&
                   this.invLoot[i].food == null &&
                   this.invLoot[i].relic > -1 &&
                   this.invLoot[i].miscItem == null &&
                   this.invLoot[i].relic == 31) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Consumes one coupon from the first coupon slot and frees the slot when the count reaches
        /// zero.
        /// </summary>
        internal void UseTattooCoupon() {
            for(int i = 0; i < this.invLoot.Length; i++) {
                if(this.invLoot[i].clothes == null &&
                   this.invLoot[i].food == null &&
                   this.invLoot[i].relic > -1 &&
                   this.invLoot[i].miscItem == null &&
                   this.invLoot[i].relic == 31) {
                    this.invLoot[i].count--;
                    if(this.invLoot[i].count <= 0) {
                        this.invLoot[i].relic = -1;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Sends only the selection so other machines can mirror the cursor; NetReadUpdate reads
        /// the two values in the same order.
        /// </summary>
        internal void NetWriteUpdate(Microsoft.Xna.Framework.Net.PacketWriter writer) {
            NetPacker.WriteByte(writer, this.selX);
            NetPacker.WriteByte(writer, this.selY);
        }

        internal void NetReadUpdate(Microsoft.Xna.Framework.Net.PacketReader reader) {
            this.selX = NetPacker.ReadByte(reader);
            this.selY = NetPacker.ReadByte(reader);
        }

        /// <summary>
        /// The leading 8 precedes the slots. NetReadEntireInventory starts directly at the slots,
        /// so this value must be read before it is called.
        /// </summary>
        internal void NetWriteEntireInventory(PacketWriter writer) {
            NetPacker.WriteByte(writer, 8);
            for(int i = 0; i < this.invLoot.Length; i++) {
                this.invLoot[i].Write(writer);
            }
        }

        internal void NetReadEntireInventory(PacketReader reader) {
            for(int i = 0; i < this.invLoot.Length; i++) {
                this.invLoot[i].Read(reader);
            }
        }

        /// <summary>
        /// Showcases a freshly added slot p for 2 seconds and moves the selection to its row and
        /// column. The parameter p shadows the player field, which is reached through this.p.
        /// Returns true when the item was found in its row, or always in mash or ferment. When it
        /// is not found, selX is left on the row's last column.
        /// </summary>
        internal bool JumpToAdd(int p, Character me) {
            if(p > -1) {
                this.p.invLimitFrame = 0;
                this.combineResultIdx = p;
                this.combineResultFrame = 2;
                Sound.PlaySnd(Sound.Category.FX, "pickup");
                if(this.invLoot[p].clothes != null) {
                    switch(this.invLoot[p].clothes.type) {
                        case 0:
                            this.selY = ROW_SHIRTS;
                            break;
                        case 2:
                            this.selY = ROW_GLOVES;
                            break;
                        case 1:
                            this.selY = ROW_HATS;
                            break;
                    }
                } else if(this.invLoot[p].food != null) {
                    this.selY = ROW_EDIBLES;
                } else if(this.invLoot[p].miscItem != null) {
                    this.selY = ROW_MISC_ITEMS;
                } else if(this.invLoot[p].relic > -1) {
                    this.selY = ROW_RELICS;
                }
                this.selX = 0;
                int maxSelX = this.GetRowItems(this.selY, me);
                for(int j = 0; j < maxSelX; j++) {
                    this.selX = j;
                    if(this.GetItemIdx(this.selX, this.selY, me) == p) {
                        return true;
                    }
                }
                if(this.invMode == INV_MODE_FERMENT || 
                   this.invMode == INV_MODE_MASH) {
                    return true;
                }
            }
            return false;
        }
    }
}
