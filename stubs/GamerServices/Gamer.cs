// Stand-in for the gamers of XNA 3.1's Microsoft.Xna.Framework.GamerServices, written from the
// game's callers: one local profile (not a LIVE account) that Guide.ShowSignIn signs in on one pad,
// its privileges and its profile. NetworkGamer (stubs/Net) derives from Gamer.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        static readonly List<SignedInGamer> s_SignedIn = new List<SignedInGamer>();
        static readonly SignedInGamerCollection s_SignedInGamers = new SignedInGamerCollection(s_SignedIn);

        /// <summary>
        /// The gamers signed in on this machine: at most the one profile there is.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return s_SignedInGamers; }
        }

        internal static void SignIn(SignedInGamer gamer)
        {
            s_SignedIn.Add(gamer);
        }

        public string Gamertag { get; protected set; }

        public object Tag { get; set; }

        /// <summary>
        /// The profile is on this machine, so it is read at once.
        /// </summary>
        public IAsyncResult BeginGetProfile(AsyncCallback callback, object state)
        {
            GuideAsyncResult result = new GuideAsyncResult(() => new GamerProfile(), callback, state);
            result.Complete();
            return result;
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return (GamerProfile)((GuideAsyncResult)result).Complete();
        }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public GamerPrivileges Privileges { get; private set; }

        /// <summary>
        /// A profile of its own, not a guest of another.
        /// </summary>
        public bool IsGuest
        {
            get { return false; }
        }

        /// <summary>
        /// A local profile: there is no LIVE here.
        /// </summary>
        public bool IsSignedInToLive
        {
            get { return false; }
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        /// <summary>
        /// The gamer signed in on that pad, or null.
        /// </summary>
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
    /// What a local profile may do: buy (the marketplace buys nothing here), but not play online.
    /// </summary>
    public class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        public bool AllowPurchaseContent
        {
            get { return true; }
        }

        public bool AllowOnlineSessions
        {
            get { return false; }
        }
    }

    /// <summary>
    /// The game reads nothing from a profile.
    /// </summary>
    public class GamerProfile
    {
        internal GamerProfile()
        {
        }
    }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException()
            : base("The gamer does not have the privilege to do this.")
        {
        }
    }
}
