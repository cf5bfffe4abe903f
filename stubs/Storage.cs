// Stands in for XNA's Microsoft.Xna.Framework.Storage, which MonoGame lacks. There is one device,
// always connected, chosen at once; the saves themselves are plain files under
// melvelinPort.SaveDir, so a container only opens and closes.
using System;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The machine's own storage, the one device there is to select.
    /// </summary>
    public class StorageDevice
    {
        public bool IsConnected => true;

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return AsyncCall.Run(true, () => new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result) => AsyncCall.End<StorageDevice>(result);

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return AsyncCall.Run(true, () => new StorageContainer(), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result) => AsyncCall.End<StorageContainer>(result);
    }

    /// <summary>
    /// An open container; it holds nothing itself and is closed by Dispose.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        internal StorageContainer() { }

        public bool IsDisposed { get; private set; }

        public void Dispose() => IsDisposed = true;
    }
}
