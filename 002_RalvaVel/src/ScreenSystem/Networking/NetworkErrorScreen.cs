using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace RalvaVel.ScreenSystem.Networking
{
    /// <summary>
    /// Screen for displaying error information after a network session
    /// fails for some reason.
    /// </summary>
    class NetworkErrorScreen : Screens.MessageBoxScreen
    {
        /// <summary>
        /// Constructs an error screen from an exception thrown while making a network session.
        /// </summary>
        public NetworkErrorScreen(Exception exception)
            : base(GetErrorMessage(exception), false)
        {
        }
        

        /// <summary>
        /// Converts an exception thrown while making a network session into
        /// a user friendly error message.
        /// </summary>
        private static string GetErrorMessage(Exception exception)
        {
            // The full exception, including its type, goes to the trace log; only the friendly
            // text below reaches the player.
            Trace.WriteLine("Network operation threw " + exception);

            // Privilege failures are checked first so a trial build gets its own message instead
            // of the general privilege one.
            if (exception is GamerPrivilegeException)
            {
                if (Guide.IsTrialMode)
                {
                    return Resources.ErrorTrialMode;
                }
                else
                {
                    return Resources.ErrorGamerPrivilege;
                }
            }

            NetworkSessionJoinException joinException = exception as NetworkSessionJoinException;

            if (joinException != null)
            {
                // Join errors not listed here fall through to the broader network checks below.
                switch (joinException.JoinError)
                {
                    case NetworkSessionJoinError.SessionFull:
                        return Resources.ErrorSessionFull;
                    case NetworkSessionJoinError.SessionNotFound:
                        return Resources.ErrorSessionNotFound;
                    case NetworkSessionJoinError.SessionNotJoinable:
                        return Resources.ErrorSessionNotJoinable;
                }
            }

            // This test must stay ahead of the NetworkException test, which would otherwise also
            // match it and give the generic network message.
            if (exception is NetworkNotAvailableException)
            {
                return Resources.ErrorNetworkNotAvailable;
            }

            if (exception is NetworkException)
            {
                return Resources.ErrorNetwork;
            }

            // Anything that is not a recognised network exception, including a null exception,
            // ends here.
            return Resources.ErrorUnknown;
        }
    }
}
