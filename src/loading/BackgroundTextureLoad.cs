/*
 * Loads textures and character definitions on a worker thread while drawing an animated loading
 * indicator. Load(LoadGroup, bool) queues a group's texture and definition names, unloads loaded
 * textures of types 2, 4 and 5 that the group does not list, and then calls Update. Update starts
 * a worker thread when no pass is active and either queue has entries. The worker waits for the
 * main loader, loads each queued item under a lock on that item and, in a net session, waits for
 * the load manager's ok before clearing active. Draw animates five icons from the shared static
 * frame clock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using CharlieWin.loading.loadgroup;
using SheetEdit.TextureSheet;
using System.Text;
using CharlieWin.netplay;
using CharlieWin.text;
using IniParser.Model;
using IniParser;
namespace CharlieWin.loading
{
    public class BackgroundTextureLoad
    {
        /// <summary>
        /// Status texts drawn under the icons; Draw shows waitStr instead of loadStr once the
        /// worker is waiting on the net load manager.
        /// </summary>
        public static StringBuilder loadStr = new StringBuilder(CharlieText.loitering);
        public static StringBuilder waitStr = new StringBuilder(CharlieText.brm_waiting);
        /// <summary>
        /// Animation clock for Draw: grows by frameTime while idle until Game1.loader.isDone, then
        /// resets to zero, and grows by realTime while a pass is active.
        /// </summary>
        static float frame;
        public const int LOAD_NORMAL = 0;
        public const int LOAD_MAP = 1;
        public const int LOAD_CLOTHES = 2;
        /// <summary>
        /// Texture keys into Game1.textures waiting for the worker, which loads each one and clears
        /// the list at the end.
        /// </summary>
        static List<string> load;
        /// <summary>
        /// Names resolved through Game1.charDefList.list to an index into Game1.charDef.
        /// </summary>
        static List<string> charload;
        /// <summary>
        /// Set by Update before the worker starts and cleared by the worker as its last step;
        /// Update starts no new thread while it is true.
        /// </summary>
        public static bool active;
        /// <summary>
        /// Set by the worker after local loading in a net session, so Draw switches to waitStr.
        /// </summary>
        public static bool waintForRemoteDone = false;
        public static int activeType;
        static String mapToCache;
        public static bool needsRemoval = false;
        /// <summary>
        /// Keys of loaded textures to unload; rebuilt by Load(LoadGroup, bool) and read by
        /// RemoveFlagged.
        /// </summary>
        public static List<string> flagForRemoval;
        /// <summary>
        /// When true, Draw fills the screen white and draws the icons and text in black.
        /// </summary>
        public static bool white;
        static float writingPlayersFrame;
        /// <summary>
        /// Fade clock for DrawWritingPlayers: 0 means hidden, and any value between 0 and 5 grows
        /// by frameTime on each Update.
        /// </summary>
        public static float writingPlayersAlpha;
        
        /// <summary>
        /// Creates the three lists that Update and the Load methods use, so it must run before
        /// either of them.
        /// </summary>
        public static void Init()
        {
            load = new List<string>();
            charload = new List<string>();
            flagForRemoval = new List<string>();
        }

        static private void AddLoad(string s)
        {
            if (!load.Contains(s))
            {
                // Queues a key that is missing from Game1.textures, or present but not loaded and
                // of a type other than 3; loaded textures and unloaded type-3 textures are
                // skipped.
                if (!Game1.textures.ContainsKey(s)||(!Game1.textures[s].IsContentLoaded()&&Game1.textures[s].type!=3)) {  load.Add(s); }
            }
        }

        static private void AddCharLoad(string s)
        {
            if (!charload.Contains(s))
            {
                // Only duplicates are filtered; unlike AddLoad there is no loaded-state check.
                charload.Add(s);
            }
        }

        static public void CheckMapLoad()
        {
        }




        public static void Update()
        {
            // The clock stops on its own past 5 and never starts from 0, so something else must
            // set it to a positive value to begin the fade.
            if (writingPlayersAlpha > 0 && writingPlayersAlpha < 5)
            {
                writingPlayersAlpha += Game1.frameTime;
            }
            if (writingPlayersAlpha > 0.0f)
            {
                // The angle grows by twice frameTime and wraps at 2π, so it stays in [0, 2π).
                writingPlayersFrame += Game1.frameTime * 2;
                if (writingPlayersFrame > MathHelper.TwoPi) writingPlayersFrame -= MathHelper.TwoPi;
            }
            if (!active)
            {
                
                if (!Game1.loader.isDone) { frame+=Game1.frameTime; }
                else frame = 0.0f;
                // The net load manager is reset before the worker runs, so the GetOk poll in Load
                // starts from a reset state for this pass.
                if (load.Count > 0 || charload.Count > 0)
                {
                    if (NetSession.IsActive())
                    {
                        NetSession.netGame.netLoadMgr.Reset();
                    }
                    waintForRemoteDone = false;
                    // active is set on this thread before the thread starts, so a second Update in
                    // the same frame starts no second worker.
                    active = true;
                    Thread th = new Thread(Load);
                    th.Start();
                }
            }
            else
            {
                // While a pass runs, the clock uses realTime rather than frameTime.
                frame += Game1.realTime;
            }
        }

        /// <summary>
        /// Worker body: spins until Game1.loader.isTotallyLoaded, then loads all queued textures
        /// before any character definitions, sleeping 1 ms between items to give up the CPU.
        /// </summary>
        static private void Load()
        {
            while (!Game1.loader.isTotallyLoaded) Thread.Sleep(1);
            // The list lock is held for the whole loop, and entries are cleared only after every
            // one of them has loaded.
            lock (load)
            {
                foreach (string str in load)
                {
                    // Locking the texture makes Draw, which locks the same object, wait rather
                    // than draw it half loaded.
                    lock(Game1.textures[str])
                    { 
                        Game1.textures[str].LoadContent();
                    }
                    Thread.Sleep(1);
                }
                load.Clear();
            }
            lock (charload)
            {
                foreach (string str in charload)
                {
                    lock (Game1.charDef[Game1.charDefList.list[str]])
                    {
                        Game1.charDef[Game1.charDefList.list[str]].Load();
                    }
                    Thread.Sleep(1);
                }
                charload.Clear();
                // In a net session the manager is flagged to send a loaded message, then polled
                // every millisecond; the loop ends only when GetOk returns true.
                if (NetSession.IsActive())
                {
                    lock (NetSession.netGame.netLoadMgr)
                    {
                        NetSession.netGame.netLoadMgr.needsNetSendLoaded = true;
                    }
                    waintForRemoteDone = true;
                    bool waiting = true;
                    while (waiting)
                    {
                        Thread.Sleep(1);
                        lock (NetSession.netGame.netLoadMgr)
                        {
                            if (NetSession.netGame.netLoadMgr.GetOk())
                            {
                                waiting = false;
                            }
                        }
                    }
                }
                // Cleared last, after any network wait, so Update cannot start the next pass
                // earlier.
                active = false;
            }
        }

        public static void Draw()
        {
            // Nothing is drawn when activeType is 2, the value of LOAD_CLOTHES.
            if (activeType == 2) return;
            SpriteTools.BeginAlpha();
            if (white)
            {
                SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X,(int) MapEdit.ScrollManager.screenSize.Y), new Color(1.0f,1.0f,1.0f,1.0f));
            }
            // Default layout centres the icons at full scale with text; LOAD_MAP moves them 100
            // pixels in from the bottom-right corner at scale 0.4, without text.
            Vector2 loc = MapEdit.ScrollManager.screenSize / 2.0f;
            float scale = 1.0f;
            bool writeText = true;
            if (activeType == LOAD_MAP)
            {
                loc = MapEdit.ScrollManager.screenSize - new Vector2(100, 100);
                scale = 0.4f;
                writeText = false;
            }
            float distFactor = 70;
            // Black icons on the white background, white icons otherwise.
            float col = white ? 0.0f : 1.0f;
            var parser = new FileIniDataParser();
            // The ini file is read on each call; bool.Parse throws unless Gameplay/PaxDemoMode is
            // "true" or "false" in any letter case. Demo mode hides text, sets y to 680, shifts x
            // by 50 and narrows spacing to 40.
            IniData data = parser.ReadFile("Revamp_Configuration.ini");
            if (bool.Parse(data["Gameplay"]["PaxDemoMode"]))
            {
                writeText = false;
                loc.Y = 680;
                loc.X += 50;
                scale = 0.5f;
                distFactor = 40;
            }
            
            for (int i = 0; i < 5; i++)
            {
                // Icons light in a moving wave: posMod = frame*4 - i, dist is its truncated value
                // mod 8, and only dist 0 to 3 is drawn. At frame 0.5, i=0 gives 2 (drawn) and i=4
                // gives -2 (skipped); at frame 2, i=0 gives 0 (drawn) and i=4 gives 4 (skipped).
                float posMod = frame * 4 - ((float)i);
                int dist = (int)posMod % 8;
                int texFrame = 85 + i;
                float dless_frame_modifier = 0.0f;
                // The fifth icon uses frame 156 and is pushed right by the same amount as the
                // spacing, 70 or 40 in demo mode.
                if (i >= 4)
                {
                    texFrame = 156;
                    dless_frame_modifier = 70;
                    if (bool.Parse(data["Gameplay"]["PaxDemoMode"]))
                    {
                        dless_frame_modifier = 40;
                    }
                }
                if (dist >= 4 || dist < 0) continue;
                XTexture tex = Game1.textures["sprites"];
                lock (tex)
                {
                    if (tex.IsContentLoaded())
                    {
                        // x offset = distFactor*(i - 1.5) + modifier - 70; with spacing 70 the
                        // first icon sits at -175 and the fifth at +175, centred on loc.
                        tex.Draw(loc + new Vector2((distFactor * -1.5f) + distFactor * i+ dless_frame_modifier - 70, 0), texFrame, scale * new Vector2(1.0f, 1.0f), 0, col, col, col);
                    }
                }
            }
            if (writeText)
            {
                // The text sits 50 pixels below the icons.
                if (waintForRemoteDone)
                {
                    Text.DrawText(waitStr, loc + new Vector2(0, 50), new Color(col,col,col,1.0f),1.0f,1);
                }
                else
                {
                    Text.DrawText(loadStr, loc + new Vector2(0, 50), new Color(col, col, col, 1.0f), 1.0f, 1);
                }
            }
            SpriteTools.End();
        }

        /// <summary>
        /// Starts a normal load of a group; white selects the white-screen style for Draw.
        /// </summary>
        internal static void Load(LoadGroup loadGroup, bool _white)
        {
            activeType = LOAD_NORMAL;
            white = _white;
            flagForRemoval = new List<string>();
            // Unload candidates are textures that are loaded, not neverUnload, and of type 2, 4 or
            // 5; every other type stays in memory.
            foreach (var z in Game1.textures)
            {
                if (!z.Value.IsContentLoaded()) continue;
                if (z.Value.neverUnload) continue;
                switch (z.Value.type)
                {
                    case 2:
                    case 4:
                    case 5:
                        break;
                    default:
                        continue;
                }
                flagForRemoval.Add(z.Key);
            }
            System.Console.Write("New textures: ");
            // Group textures skip AddLoad's checks, so loaded ones are queued again, and each is
            // taken off the removal list so it stays in memory.
            foreach (string str in loadGroup.textures)
            {
                System.Console.Write(str + " ");
                load.Add(str);
                if (flagForRemoval.Contains(str))
                {
                    flagForRemoval.Remove(str);
                }
            }
            System.Console.WriteLine();
            foreach (string str in loadGroup.defs)
            {
                charload.Add(str);
            }
            // Unloading happens right away on the calling thread, before the worker is started.
            if (flagForRemoval.Count > 0)
            {
                RemoveFlagged();
            }
            // Counts loaded textures only for the console log.
            int amt = 0;
            foreach (var z in Game1.textures)
            {

                if (z.Value.IsContentLoaded())
                {
                    amt++;
                }
            }
            System.Console.WriteLine("Textures in memory: " + amt+"/"+Game1.textures.Count);
            // Calling Update here starts the worker at once rather than on the next frame, unless
            // a pass is already active.
            Update();
        }

        public static void RemoveFlagged()
        {
            // Logs every name before unloading any of them; the list itself is not cleared here.
            System.Console.Write("Flagged for removal: ");
            foreach (string str in flagForRemoval)
            {
                System.Console.Write(str + " ");
            }
            System.Console.WriteLine();
            foreach (string str in flagForRemoval)
            {
                Game1.textures[str].UnloadTexture();
            }
            // needsRemoval is cleared even when the list was empty.
            needsRemoval = false;
        }

        /// <summary>
        /// Draws two sprites 100 pixels in from the bottom-right corner at angle
        /// writingPlayersFrame: frame 14 in black at scale 0.45, then frame 157 in white at scale
        /// 0.3.
        /// </summary>
        internal static void DrawWritingPlayers(XTexture xTexture)
        {
            SpriteTools.BeginAlpha();
            float alpha = writingPlayersAlpha;
            // Up to 4 the clock is used as is; above 4 it is mirrored as 5 - alpha, so 4.5 draws
            // at 0.5 and 5 at 0.
            if (alpha > 4)
            {
                alpha = 5 - alpha;
            }
            xTexture.Draw(MapEdit.ScrollManager.screenSize - new Vector2(1, 1) * 100, 14, new Vector2(1.0f,1.0f) * 0.45f, writingPlayersFrame, 0, 0, 0, alpha);
            xTexture.Draw(MapEdit.ScrollManager.screenSize - new Vector2(1, 1) * 100, 157, new Vector2(1.0f,1.0f) * 0.3f, writingPlayersFrame, 1, 1, 1, alpha);
            SpriteTools.End();
        }
    }
}
