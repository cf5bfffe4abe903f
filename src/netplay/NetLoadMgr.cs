using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;

namespace CharlieWin.netplay
{
    /// <summary>
    /// Load handshake for online play: after a background load this machine says it is done,
    /// and the loader waits until every remote gamer has said the same. Callers lock on it.
    /// </summary>
    public class NetLoadMgr
    {
        // A gamer that has not answered after this many seconds of loading is no longer waited for.
        private const float TIMEOUT = 30f;

        public bool needsNetSendLoaded;
        public float timeout;
        private List<byte> remoteLoaded = new List<byte>();

        public void Reset()
        {
            needsNetSendLoaded = false;
            timeout = 0f;
            remoteLoaded.Clear();
        }

        public void SetRemoteLoaded(NetworkGamer gamer)
        {
            if (!remoteLoaded.Contains(gamer.Id))
                remoteLoaded.Add(gamer.Id);
        }

        /// <summary>
        /// True once every remote gamer in the session has finished loading, when there is no
        /// session left, or after the timeout.
        /// </summary>
        public bool GetOk()
        {
            if (timeout > TIMEOUT || !NetSession.IsActive() || NetSession.session == null || NetSession.session.IsDisposed)
                return true;
            foreach (NetworkGamer gamer in NetSession.session.RemoteGamers)
            {
                if (!remoteLoaded.Contains(gamer.Id))
                    return false;
            }
            return true;
        }
    }
}
