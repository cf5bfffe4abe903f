/*
 * Loads and saves one player's data to two files under melvelinPort.SaveDir: settings in
 * scores.sav for type 0 and the game save in game.sav for type 1. GetDevice starts the storage
 * selector, and Update, run repeatedly, finishes it and then reads or writes each type, with only
 * the main player handling the settings file. Failures are kept as per-type flags that Update
 * turns into messages and later retries, holding off while another message is shown or a selector
 * is pending. Reset and Abandon clear that state and drop the device and container.
 */
using System;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using CharlieWin.loading;
using CharlieWin.xdktools;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;

namespace CharlieWin.settings
{
    public class Store
    {
        /// <summary>
        /// Type values index storeStr and the two-entry flag arrays, so only 0 and 1 can be used
        /// there.
        /// </summary>
        public const int STORE_SETTINGS = 0;
        public const int STORE_GAME = 1;
        public const int STORE_MAP = 2;

        Player p;

        public StorageDevice device;
        IAsyncResult deviceResult;

        public StorageContainer container;
        public bool pendingDevice = false;

        public bool pendingDeviceForWrite = false;

        bool containerOpen = false;
        public bool retry = false;
        bool rewriteCreate = false;

        public bool hasDevice = false;
        /// <summary>
        /// Each flag array is indexed by type: failed flags lead to a message, pending flags to a
        /// Read or Write on a later Update once no message is up.
        /// </summary>
        bool[] failedWrite = new bool[2];
        bool[] pendingReWrite = new bool[2];
        bool[] pendingConfirmReWrite = new bool[2];
        bool[] failedRead = new bool[2];
        bool[] pendingReRead = new bool[2];

        public bool abandonedDevice = false;
        public bool deviceStuffDone = false;

        bool[] confirmRewrite = new bool[2];

        string[] storeStr = { "scores.sav", "game.sav" };

        public Store(Player p)
        {
            this.p = p;
        }

        public void LoseDevice()
        {
            hasDevice = false;
        }

        /// <summary>
        /// Trial mode and guest gamers never get a selector. While the guide is visible the request
        /// is deferred through retry, and Update repeats it with false, so a deferred write request
        /// comes back as a read request. abandonedDevice is cleared only when a selector actually
        /// starts.
        /// </summary>
        public void GetDevice(bool pendingDeviceForRewrite)
        {
            if (GuideStuff.GetTrial())
                return;

            var sg = GuideStuff.GetSignedInGamerAtIndex(p.ID);
            if ((sg != null) && (sg.IsGuest)) 
                return;
                    
            if (GuideStuff.GuideNotVisible())
            {
                if (!pendingDevice)
                {
                    abandonedDevice = false;
                    deviceResult = StorageDevice.BeginShowSelector((PlayerIndex)p.ID, null, null);
                    pendingDevice = true;
                    pendingDeviceForWrite = pendingDeviceForRewrite;
                }
            }
            else
                retry = true;
        }
        /// <summary>
        /// Turns each confirmRewrite flag into a queued write that Update runs with
        /// checkForOverwrite false; NoConfirm turns it into a failed write instead, which shows the
        /// write-failed message and then queues a write with checkForOverwrite true.
        /// </summary>
        public void Confirm()
        {
            for (int i = 0; i < confirmRewrite.Length; i++)
            {
                if (confirmRewrite[i])
                {
                    pendingConfirmReWrite[i] = true;
                    confirmRewrite[i] = false;
                }
            }
        }
        public void NoConfirm()
        {
            for (int i = 0; i < confirmRewrite.Length; i++)
            {
                if (confirmRewrite[i])
                {
                    failedWrite[i] = true;
                    confirmRewrite[i] = false;
                }
            }
        }

        public void Update()
        {
            for (int i = 0; i < failedWrite.Length; i++)
            {
                if (failedWrite[i])
                {
                    hasDevice = false;
                    // failedWrite stays set until the message can be shown, so the report waits
                    // for the message box to be free; the read-failure loop below clears its flag
                    // even when no message could be shown.
                    if (!Game1.menu.messageMgr.GetActive())
                    {
                        Game1.menu.messageMgr.AddMsg(CharlieText.write_failed, new string[] { CharlieText.cant_access_1, CharlieText.cant_access_2, "", CharlieText.write_failed_1, CharlieText.write_failed_2 }, true, false, 0, 1);
                        failedWrite[i] = false;
                        pendingReWrite[i] = true;
                    }
                }
            }
            for (int i = 0; i < confirmRewrite.Length; i++)
            {
                if (confirmRewrite[i] && !Game1.menu.messageMgr.GetActive())
                    Game1.menu.messageMgr.AddMsg(CharlieText.confirm_rewrite, new string[] { CharlieText.confirm_rewrite_desc_1, CharlieText.confirm_rewrite_desc_2 }, true, false, 0, 2);
            }
            for (int i = 0; i < pendingReWrite.Length; i++)
            {
                // Queued rewrites wait for any message to close and for no selector to be open, so
                // they run after the player has dismissed the failure message.
                if (pendingReWrite[i] && !Game1.menu.messageMgr.GetActive() && 
                     (!pendingDevice))
                {
                    Write(i, rewriteCreate, true);
                    pendingReWrite[i] = false;
                }
            }
            for (int i = 0; i < pendingConfirmReWrite.Length; i++)
            {
                if (pendingConfirmReWrite[i] && !Game1.menu.messageMgr.GetActive() &&
                    (!pendingDevice))
                {
                    Write(i, rewriteCreate, false);
                    pendingConfirmReWrite[i] = false;
                }
            }
            for (int i = 0; i < failedRead.Length; i++)
            {
                if (failedRead[i])
                {
                    hasDevice = false;
                    if (!Game1.menu.messageMgr.GetActive())
                    {
                        Game1.menu.messageMgr.AddMsg(CharlieText.read_failed, new string[] { CharlieText.cant_access_1, CharlieText.cant_access_2, "", CharlieText.read_failed_1, CharlieText.read_failed_2 }, true, false, 0, 1);
                    }
                    failedRead[i] = false;
                    pendingReRead[i] = true;
                }
            }
            for (int i = 0; i < pendingReRead.Length; i++)
            {
                if (pendingReRead[i] && !Game1.menu.messageMgr.GetActive()
                    && (!pendingDevice))
                {
                    Read(i);
                    pendingReRead[i] = false;
                }
            }
            // retry is cleared before GetDevice, which sets it again if the guide is still
            // visible, so the request repeats each Update until it goes through.
            if (retry)
            {
                retry = false;
                GetDevice(false);
            }
            // Completes the selector started by GetDevice. With a usable device, the main player
            // reads or writes settings and every player reads or writes the game file, each
            // skipped when a rewrite for that type is already queued; Read or Write is chosen by
            // the flag GetDevice stored.
            if (pendingDevice && deviceResult.IsCompleted)
            {
                device = StorageDevice.EndShowSelector(deviceResult);
                pendingDevice = false;
                deviceStuffDone = true;
                // pendingDevice was cleared just above, so here the check comes down to a null or
                // disconnected device.
                if (!CheckDeviceFail())
                {
                    if (p.ID == Game1.mainPlayerIndex)
                    {
                        if (!(pendingReWrite[0]))
                        {
                            if (pendingDeviceForWrite)
                                Write(0, false, true);
                            else
                                Read(0);
                        }
                    }
                    if (!(pendingReWrite[1]))
                    {
                        if (pendingDeviceForWrite)
                            Write(1, false, true);
                        else
                            Read(1);
                    }
                    pendingDeviceForWrite = false;
                    hasDevice = true;
                }
                else
                {
                    Game1.menu.messageMgr.AddMsg(CharlieText.no_storage_selected, new string[] { CharlieText.no_storage_selected_1, CharlieText.no_storage_selected_2 }, true, false, 0, 1);
                }
            }
        }

        /// <summary>
        /// True while a selector is still open or when there is no connected device; Update treats
        /// true as no usable storage.
        /// </summary>
        public bool CheckDeviceFail()
        {
            if (pendingDevice)
                return true;
            if (device == null)
                return true;
            if (!device.IsConnected)
                return true;
            return false;
        }

        void OpenContainerForRead()
        {
            OpenContainer(false);
        }

        void OpenContainerForWrite()
        {
            OpenContainer(true);
        }


        /// <summary>
        /// Opens the Game Data container once and keeps it until CloseContainer. The wait is a busy
        /// loop timed in DateTime ticks of 100 ns, 10,000,000 per second, so it gives up after
        /// 100,000,000 ticks; at 120,000,000 ticks elapsed, 12 s, it throws.
        /// </summary>
        void OpenContainer(bool write)
        {
            bool notEnoughSpace = false;
            if (!containerOpen)
            {
                Game1.debug.AddConsole("Player " + p.ID.ToString() + " reading...");
                IAsyncResult openResult = device.BeginOpenContainer("Game Data", null, null);
                long driveOpenStartTime = System.DateTime.UtcNow.Ticks;
                while (!openResult.IsCompleted)
                {
                    long timeNow = System.DateTime.UtcNow.Ticks;
                    long elapsed = timeNow - driveOpenStartTime;
                    float elapsedSeconds = (float)(elapsed / 10000000f);
                    if (elapsedSeconds > 10f)
                    {
                        throw new Exception("Open container timed out.");
                    }
                }
                container = device.EndOpenContainer(openResult);
            }

            containerOpen = true;
            if (notEnoughSpace)
            {
                Game1.menu.messageMgr.AddMsg(CharlieText.storage_device_error, 
                    new string[] { CharlieText.storage_device_error_1, CharlieText.storage_device_error_2, "", CharlieText.storage_device_error_3, 
                    CharlieText.storage_device_error_4, CharlieText.storage_device_error_5 });
                container.Dispose();
                containerOpen = false;
                throw new Exception();
            }
        }
        public bool Write(int type)
        {
            return Write(type, false, false);
        }

        /// <summary>
        /// Writes straight to a file under melvelinPort.SaveDir, not through the container.
        /// OpenOrCreate does not truncate, so a shorter write leaves old trailing bytes, which
        /// readers here ignore. The file stays open if a writer throws.
        /// </summary>
        public bool Write(int type, bool create, bool checkForOverwrite)
        {
            BinaryWriter bw = new BinaryWriter(File.Open(Path.Combine(melvelinPort.SaveDir, storeStr[type]), FileMode.OpenOrCreate, FileAccess.Write));
            switch (type)
            {
                case STORE_SETTINGS:
                    {
                        Game1.settings.Write(bw);
                        BackgroundTextureLoad.writingPlayersAlpha = 0.01f;
                    }
                    break;
                case STORE_GAME:
                    {
                        // The game file starts with this marker int and the signed-in gamertag, an
                        // empty string when none is found, before the player data; Read consumes
                        // both in this order.
                        bw.Write(5143132);
                        var gp = GuideStuff.GetSignedInGamerAtIndex(p.ID);
                        if (gp != null)
                            bw.Write(gp.Gamertag);//write gamertag
                        else
                            bw.Write("");
                        // create is passed on to the player's own writer; Read's missing-file path
                        // sets it to true.
                        p.Write(bw, create);
                        BackgroundTextureLoad.writingPlayersAlpha = 0.01f;
                    }
                    break;
            }
            // Closing the writer also closes the file stream it was built on.
            bw.Close();
            return true;
        }

        void ResetFromType(int type)
        {
            //Called on failed read. Gives player defaults.
            if (type == STORE_GAME) //Only if user failed to read save (dne, corrupted, etc.)
                Game1.player.ResetPlayer(p);
            if (type == STORE_SETTINGS) //Only if user failed to read settings
                Game1.settings.Reset();
        }

        public bool CheckFailedRead(int type)
        {
            return failedRead[type];
        }

        /// <summary>
        /// A missing file is not a failure. Defaults are applied and then written with create set.
        /// Any exception while opening or parsing applies the defaults and sets failedRead, and
        /// the next Update reports it and queues a reread.
        /// </summary>
        public void Read(int type)
        {
            // ResetFromType runs before Write, so the file created here holds the defaults just
            // set.
            if (!File.Exists(Path.Combine(melvelinPort.SaveDir, storeStr[type])))
            {
                ResetFromType(type);

                Write(type, true, false);
                return;
            }
            bool rewrite = false;
            bool playSuccessRead = false;
            try
            {
                // File.Exists was checked just above, so OpenOrCreate normally opens the existing
                // file; open errors land in the outer catch and parse errors in the inner one,
                // which still lets the reader be closed.
                BinaryReader br = new BinaryReader(File.Open(Path.Combine(melvelinPort.SaveDir, storeStr[type]), FileMode.OpenOrCreate, FileAccess.Read));
                try
                {
                    switch (type)
                    {
                        case STORE_SETTINGS:
                            {
                                Game1.settings.Read(br);
                            }
                            break;
                        case STORE_GAME:
                            {
                                // The marker and gamertag are read to move past them; the gamertag
                                // is only logged, and p.Read runs the same way whether or not the
                                // marker matches.
                                int hh = br.ReadInt32();
                                var peekstuff = br.ReadString();
                                Game1.debug.AddConsole("Read gamertag: " + peekstuff);

                                if (hh != 5143132)
                                    p.Read(br);
                                else
                                {
                                    p.Read(br);
                                }
                            }
                            break;
                    }
                    // Set only when parsing reached the end without throwing, so any exception
                    // leaves it false.
                    playSuccessRead = true;
                }
                catch { }
                br.Close();
            }
            catch { }
            // A failed read leaves the defaults in place and sets failedRead, which
            // CheckFailedRead reports until the next Update turns it into a queued reread.
            if (!playSuccessRead)
            {
                ResetFromType(type);
                failedRead[type] = true;
            }
            if (rewrite)
            {
                Write(STORE_GAME, true, false);
            }
        }

        /// <summary>
        /// Spins until the container reports disposed, so callers go on only after it is closed.
        /// </summary>
        void CloseContainer()
        {
            containerOpen = false;
            container.Dispose();
            while (!container.IsDisposed) ;
        }

        /// <summary>
        /// Clears the failure and retry flags and drops the device and container; confirmRewrite,
        /// pendingConfirmReWrite and pendingDevice are not touched.
        /// </summary>
        internal void Reset()
        {
            for (int i = 0; i < failedWrite.Length; i++)
                failedWrite[i] = false;
            for (int i = 0; i < pendingReWrite.Length; i++)
                pendingReWrite[i] = false;
            for (int i = 0; i < failedRead.Length; i++)
                failedRead[i] = false;
            for (int i = 0; i < pendingReRead.Length; i++)
                pendingReRead[i] = false;
            
            hasDevice = false;
            abandonedDevice = false;
            if (container != null)
            {
                CloseContainer();
            }
            if (device != null)
            {
                device = null;
            }
        }

        /// <summary>
        /// Same clearing as Reset, but sets abandonedDevice, which stays set until GetDevice next
        /// starts a selector.
        /// </summary>
        internal void Abandon()
        {
            for (int i = 0; i < failedWrite.Length; i++)
                failedWrite[i] = false;
            for (int i = 0; i < pendingReWrite.Length; i++)
                pendingReWrite[i] = false;
            for (int i = 0; i < failedRead.Length; i++)
                failedRead[i] = false;
            for (int i = 0; i < pendingReRead.Length; i++)
                pendingReRead[i] = false;
            hasDevice = false;
            abandonedDevice = true;
            if (container != null)
            {
                CloseContainer();
            }
            if (device != null)
            {
                device = null;
            }
        }


    }
}
