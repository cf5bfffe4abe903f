// Stands in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame lacks. Sign-in and Live
// are not rebuilt: no profile is signed in at start, Guide.ShowSignIn signs in one local profile,
// the Guide shows nothing, the game always answers trial, and there are no friends.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Stands for XNA's gamer services pump; sign-in here needs no pumping, but an accepted invite
    /// is raised from here.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        public override void Update(GameTime gameTime) => Microsoft.Xna.Framework.Net.NetworkSession.CheckInvite();
    }

    /// <summary>
    /// A profile, a player in a session or a friend, known by gamertag.
    /// </summary>
    public abstract class Gamer
    {
        static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();

        // The local profiles signed in, in PlayerIndex order.
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection(signedIn);

        public string Gamertag { get; internal set; }

        // Signs in a profile at the lowest free PlayerIndex, if any is free, and raises SignedIn.
        internal static void SignIn()
        {
            int index = 0;
            while (index < signedIn.Count && (int)signedIn[index].PlayerIndex == index)
                index++;
            if (index < 4)
            {
                SignedInGamer gamer = new SignedInGamer((PlayerIndex)index);
                signedIn.Insert(index, gamer);
                SignedInGamer.OnSignedIn(gamer);
            }
        }

        // Signs a profile out, as a player could in the Guide, and raises SignedOut. The game
        // never signs anyone out; the tests do.
        internal static void SignOut(SignedInGamer gamer)
        {
            if (signedIn.Remove(gamer))
                SignedInGamer.OnSignedOut(gamer);
        }
    }

    /// <summary>
    /// The signed-in profiles, by position or by PlayerIndex (null where nobody is signed in).
    /// </summary>
    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> list) : base(list) { }

        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// A local profile: never a guest, alone in its party, online and allowed to play online and
    /// to buy.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal SignedInGamer(PlayerIndex index)
        {
            PlayerIndex = index;
            Gamertag = "Player" + ((int)index + 1);
        }

        public PlayerIndex PlayerIndex { get; }
        public bool IsSignedInToLive => true;
        public bool IsGuest => false;
        public int PartySize => 1;
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();

        public FriendCollection GetFriends() => new FriendCollection();

        internal static void OnSignedIn(SignedInGamer gamer) => SignedIn?.Invoke(gamer, new SignedInEventArgs(gamer));

        internal static void OnSignedOut(SignedInGamer gamer) => SignedOut?.Invoke(gamer, new SignedOutEventArgs(gamer));
    }

    public class SignedInEventArgs : EventArgs
    {
        internal SignedInEventArgs(SignedInGamer gamer) => Gamer = gamer;

        public SignedInGamer Gamer { get; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        internal SignedOutEventArgs(SignedInGamer gamer) => Gamer = gamer;

        public SignedInGamer Gamer { get; }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions => true;
        public bool AllowPurchaseContent => true;
    }

    /// <summary>
    /// What the profile shows others it is doing; here it only keeps the string.
    /// </summary>
    public class GamerPresence
    {
        internal string PresenceModeString { get; private set; }

        public void SetPresenceModeStringEXT(string mode) => PresenceModeString = mode;
    }

    /// <summary>
    /// A profile's friends list. There is no friends service, so it is empty.
    /// </summary>
    public class FriendCollection : ReadOnlyCollection<FriendGamer>
    {
        internal FriendCollection() : base(new List<FriendGamer>()) { }
    }

    public class FriendGamer : Gamer
    {
        public bool FriendRequestReceivedFrom { get; }
        public bool FriendRequestSentTo { get; }
    }

    /// <summary>
    /// The system overlay. It never shows; ShowSignIn signs a profile in at once.
    /// </summary>
    public static class Guide
    {
        public static bool IsVisible => false;

        // Kept, but clearing it does not buy the game: IsTrialMode stays true.
        public static bool SimulateTrialMode { get; set; }

        // Always trial. Only a test may mark the game paid, through the internal setter.
        public static bool IsTrialMode { get; internal set; } = true;

        // No index is passed, so the profile signs in at the lowest free PlayerIndex.
        public static void ShowSignIn(int paneCount, bool onlineOnly) => Gamer.SignIn();

        public static void ShowGamerCard(PlayerIndex player, Gamer gamer) { }

        public static void ShowFriends(PlayerIndex player) { }
    }

    /// <summary>
    /// Runs the work of a Begin call and hands back the task as the IAsyncResult to poll; End
    /// returns its result or throws its error.
    /// </summary>
    internal static class AsyncCall
    {
        internal static IAsyncResult Run<T>(bool atOnce, Func<T> work, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> done = new TaskCompletionSource<T>(state);
            Action run = () =>
            {
                try
                {
                    done.SetResult(work());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
                callback?.Invoke(done.Task);
            };
            if (atOnce)
                run();
            else
                Task.Run(run);
            return done.Task;
        }

        internal static T End<T>(IAsyncResult result) => ((Task<T>)result).GetAwaiter().GetResult();
    }
}
