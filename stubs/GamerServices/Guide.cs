// Stand-in for the Guide of XNA 3.1's Microsoft.Xna.Framework.GamerServices (the Xbox sign-in,
// message boxes, storage selector, trial licence and marketplace), written from the game's callers.
// Sign-in completes at once; a Begin* call keeps the Guide visible until GamerServicesComponent's
// next Update completes it on the game thread. The game always answers unpaid: only a test can
// set the licence.

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Alert,
    }

    public static class Guide
    {
        #region Fields
        // Dialogs the Guide shows, oldest first, until the component's next Update.
        static readonly List<GuideAsyncResult> s_Pending = new List<GuideAsyncResult>();
        static bool s_IsTrialMode = true;
        #endregion

        #region Licence
        /// <summary>
        /// True until the game is bought, and it can't be bought here: no start, setting or
        /// SimulateTrialMode unlocks it.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return s_IsTrialMode; }
        }

        /// <summary>
        /// Only asks for a simulated licence in the debugger, so it changes nothing here.
        /// </summary>
        public static bool SimulateTrialMode { get; set; }

        /// <summary>
        /// For tests only: sets the licence the Guide answers with.
        /// </summary>
        internal static void SetLicenseForTests(bool isTrialMode)
        {
            s_IsTrialMode = isTrialMode;
        }

        /// <summary>
        /// Would open the marketplace offer; nothing can be bought, so the licence stays as it is.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
        #endregion

        #region Sign-in
        /// <summary>
        /// Signs the one local profile in on the pad that asks (the pad holding Start, else player
        /// one). It isn't a LIVE profile, so an online-only pane signs nobody in.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (onlineOnly || Gamer.SignedInGamers.Count > 0)
                return;

            PlayerIndex player = PlayerIndex.One;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (GamePad.GetState(i).IsButtonDown(Buttons.Start))
                {
                    player = i;
                    break;
                }
            }

            string gamertag = Environment.GetEnvironmentVariable("RALVAVEL_GAMERTAG");
            if (string.IsNullOrEmpty(gamertag))
                gamertag = "Player" + Environment.ProcessId;

            Gamer.SignIn(new SignedInGamer(gamertag, player));
        }
        #endregion

        #region Dialogs
        /// <summary>
        /// True while a dialog begun here waits for the component's Update.
        /// </summary>
        public static bool IsVisible
        {
            get { return s_Pending.Count > 0; }
        }

        /// <summary>
        /// Nobody can press a button on it, so it closes with the focus button.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return Show(() =>
            {
                Console.WriteLine("[Guide] {0}: {1} -> {2}", title, text, new List<string>(buttons)[focusButton]);
                return (int?)focusButton;
            }, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)End(result);
        }

        /// <summary>
        /// The selector picks the one device there is: the folder named by RALVAVEL_STORAGE, else
        /// RalvaVel in the user's data folder. It gives null when that folder can't be made.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Show(() =>
            {
                string folder = Environment.GetEnvironmentVariable("RALVAVEL_STORAGE");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalvaVel");

                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return null;
                }
                return new StorageDevice(folder);
            }, callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)End(result);
        }
        #endregion

        #region Completion
        static IAsyncResult Show(Func<object> answer, AsyncCallback callback, object state)
        {
            GuideAsyncResult result = new GuideAsyncResult(answer, callback, state);
            s_Pending.Add(result);
            return result;
        }

        /// <summary>
        /// Waiting would never end on the game thread, so an End* before the Update completes the
        /// dialog at once.
        /// </summary>
        static object End(IAsyncResult result)
        {
            GuideAsyncResult guideResult = (GuideAsyncResult)result;
            s_Pending.Remove(guideResult);
            return guideResult.Complete();
        }

        /// <summary>
        /// Completes the dialogs begun before this Update; those their callbacks begin wait for
        /// the next.
        /// </summary>
        internal static void Update()
        {
            foreach (GuideAsyncResult result in s_Pending.ToArray())
            {
                s_Pending.Remove(result);
                result.Complete();
            }
        }
        #endregion
    }

    /// <summary>
    /// An operation of the stand-in: its answer is worked out, and its callback run, when it is
    /// completed, on the thread that completes it.
    /// </summary>
    class GuideAsyncResult : IAsyncResult
    {
        readonly Func<object> m_AnswerFunc;
        readonly AsyncCallback m_Callback;
        readonly ManualResetEvent m_Done = new ManualResetEvent(false);
        object m_Answer;

        public GuideAsyncResult(Func<object> answer, AsyncCallback callback, object state)
        {
            m_AnswerFunc = answer;
            m_Callback = callback;
            AsyncState = state;
        }

        public object AsyncState { get; private set; }
        public bool IsCompleted { get; private set; }
        public bool CompletedSynchronously { get { return false; } }
        public WaitHandle AsyncWaitHandle { get { return m_Done; } }

        /// <summary>
        /// Works the answer out once; a callback that calls End* gets it too.
        /// </summary>
        public object Complete()
        {
            if (!IsCompleted)
            {
                m_Answer = m_AnswerFunc();
                IsCompleted = true;
                m_Done.Set();
                if (m_Callback != null)
                    m_Callback(this);
            }
            return m_Answer;
        }
    }

    /// <summary>
    /// Runs the Guide: completes its dialogs on the game thread, once a frame.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            Guide.Update();
            base.Update(gameTime);
        }
    }
}
