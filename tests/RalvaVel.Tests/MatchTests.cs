using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using RalvaVel.Core;
using RalvaVel.Core.Network;
using RalvaVel.Core.ScreenSystem.Screens;
using RalvaVel.GameObjects.Players;
using RalvaVel.Globals;
using RalvaVel.ScreenSystem;
using RalvaVel.ScreenSystem.Networking;
using RalvaVel.ScreenSystem.Screens;
using Xunit;

using static RalvaVel.Tests.TestGame;

namespace RalvaVel.Tests
{
    /// <summary>
    /// Issue 15: the match, run a frame at a time as Program.Main makes the game (needs DISPLAY).
    /// The game hosts a system-link session; the other machine is a session of the replacement in
    /// this test, which sends and reads the packets the game's Client and Server write.
    /// </summary>
    public class MatchTests : IDisposable
    {
        readonly GameCore m_Game = TestGame.Game;
        readonly NetworkSession m_Host;
        NetworkSession m_Other;
        readonly LocalNetworkGamer m_OtherGamer;

        // What the other machine has read from the game: the class of the game's player, and the
        // host's score and level.
        int m_SeenClass, m_SeenRed, m_SeenBlue, m_SeenLevel;

        public MatchTests()
        {
            TestGame.SignInWithoutScreens();
            Guide.SetLicenseForTests(false);

            // Host Game and a join, as the lobby leaves them, then the lobby's Start Game.
            m_Host = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.SystemLink,
                NetworkSessionComponent.ChooseGamers(NetworkSessionType.SystemLink, PlayerIndex.One), 8, 0, null, null, null));
            NetworkSessionComponent.Create(g.ScreenManager, m_Host);
            string hostTag = m_Host.LocalGamers[0].Gamertag;
            m_Other = NetworkSession.EndJoin(NetworkSession.BeginJoin(NetworkSession.EndFind(NetworkSession.BeginFind(
                NetworkSessionType.SystemLink, TestGame.OtherGamer(), null, null, null)).Single(s => s.HostGamertag == hostTag), null, null));
            m_OtherGamer = m_Other.LocalGamers[0];
            RunUntil(() => m_Host.AllGamers.Count == 2 && m_Other.AllGamers.Count == 2);
            m_Host.StartGame();
            g.ScreenManager.AddScreen(new GameplayScreen(m_Host, 0, GameManager.Team.Red, 300), null);

            // The first spawn asks for a class: the game's player takes the Tiger.
            RunUntil(() => Screen<ClassSelection>() != null);
            TestGame.Press(Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
            RunUntil(() => Player.CurrentClass != null);
        }

        public void Dispose()
        {
            TestGame.EndSystemLink(m_Other);
            foreach (GameScreen screen in g.ScreenManager.GetScreens())
                g.ScreenManager.RemoveScreen(screen);
        }

        #region Driving the game and the other machine

        static LocalPlayer Player
        {
            get { return g.GameManager.Player; }
        }

        /// <summary>
        /// The other machine's player as the game keeps it.
        /// </summary>
        RemotePlayer OtherPlayer
        {
            get { return (RemotePlayer)m_Host.FindGamerById(m_OtherGamer.Id).Tag; }
        }

        void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                TestGame.Frames(1);
                if (m_Other == null)
                    continue;
                m_Other.Update();
                Read();
            }
        }

        void RunUntil(Func<bool> done, Action eachFrame = null, [CallerArgumentExpression("done")] string what = null)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.ElapsedMilliseconds < 15000, "timed out: " + what);
                if (eachFrame != null)
                    eachFrame();
                Frames(1);
            }
        }

        /// <summary>
        /// The other machine's player as Client.WriteInfo sends it: the time stamp, where it is and
        /// how it aims, its class (1 Squirrel, 2 Bear, 3 Tiger) and its team.
        /// </summary>
        void SendPlayer(Vector2 position, int classId, GameManager.Team team)
        {
            PacketWriter packet = new PacketWriter();
            packet.Write((byte)Protocol.Timestamp);
            packet.Write(NetworkHelper.PackFloatToHalfSingle(0));
            packet.Write(m_OtherGamer.Id);
            packet.Write((byte)Protocol.Clientinfo);
            packet.Write(NetworkHelper.PackVector2(position));
            packet.Write((byte)0);
            packet.Write(NetworkHelper.PackVector2(Vector2.Zero));
            packet.Write(NetworkHelper.PackRotation(0));
            packet.Write(NetworkHelper.PackVector2(Vector2.Zero));
            packet.Write(NetworkHelper.PackVector2(Vector2.UnitX));
            packet.Write((byte)100);
            packet.Write(false);
            packet.Write((byte)0);
            packet.Write((byte)0);
            packet.Write((byte)Protocol.Classinfo);
            packet.Write((byte)classId);
            packet.Write((byte)1);
            packet.Write((byte)Protocol.Teaminfo);
            packet.Write((byte)team);
            packet.Write((byte)Protocol.End);
            m_OtherGamer.SendData(packet, SendDataOptions.InOrder);
        }

        /// <summary>
        /// A primary shot from the other machine's player, as Client.WriteShootInfo sends it.
        /// </summary>
        void SendShot(Vector2 position, Vector2 direction)
        {
            PacketWriter packet = new PacketWriter();
            packet.Write((byte)Protocol.Shootinfo);
            packet.Write(NetworkHelper.PackVector2(position));
            packet.Write(NetworkHelper.PackVector2(direction));
            packet.Write(false);
            packet.Write((byte)Protocol.End);
            m_OtherGamer.SendData(packet, SendDataOptions.ReliableInOrder);
        }

        /// <summary>
        /// Reads the game's packets part by part, as Client.ReadInfo does.
        /// </summary>
        void Read()
        {
            PacketReader packet = new PacketReader();
            while (m_OtherGamer.IsDataAvailable)
            {
                NetworkGamer sender;
                m_OtherGamer.ReceiveData(packet, out sender);
                while (packet.Position < packet.Length)
                {
                    switch ((Protocol)packet.ReadByte())
                    {
                        case Protocol.Timestamp:
                            packet.ReadBytes(3);
                            break;
                        case Protocol.Clientinfo:
                            packet.ReadBytes(22);
                            break;
                        case Protocol.Shootinfo:
                            packet.ReadBytes(9);
                            break;
                        case Protocol.Deathinfo:
                            packet.ReadBytes(2);
                            break;
                        case Protocol.Teaminfo:
                            packet.ReadByte();
                            break;
                        case Protocol.Classinfo:
                            m_SeenClass = packet.ReadByte();
                            packet.ReadByte();
                            break;
                        case Protocol.Serverinfo:
                            packet.ReadUInt16();
                            m_SeenLevel = packet.ReadByte();
                            m_SeenRed = packet.ReadUInt16();
                            m_SeenBlue = packet.ReadUInt16();
                            break;
                        case Protocol.Statsinfo:
                            packet.ReadBytes(5);
                            break;
                    }
                }
            }
        }

        #endregion

        [Fact]
        public void EachPlayerAppearsOnTheOtherSideWithTheClassChosen()
        {
            RunUntil(() => OtherPlayer.CurrentClass.ClassType == ClassType.Light && m_SeenClass == 3,
                () => SendPlayer(new Vector2(2000, 700), 1, GameManager.Team.Blue));

            // Further class packets of the same class keep the body that was built.
            var body = OtherPlayer.CurrentClass.theBody;
            for (int i = 0; i < 3; i++)
            {
                SendPlayer(new Vector2(2000, 700), 1, GameManager.Team.Blue);
                Frames(2);
            }
            Assert.Same(body, OtherPlayer.CurrentClass.theBody);
            Assert.Equal(GameManager.Team.Blue, OtherPlayer.Team);
        }

        [Fact]
        public void EnemyShotsLowerTheVictimsHealthAndTheKillScoresForTheKillersTeamOnBoth()
        {
            // A Bear of the other team beside the game's Tiger, once its spawn shield is gone.
            RunUntil(() => !Player.tag_Invurnable && !Player.theRespawn);
            Vector2 target = Player.CurrentClass.theBody.Position;
            Vector2 shooter = target - new Vector2(150, 0);
            RunUntil(() => OtherPlayer.Team == GameManager.Team.Blue
                && Vector2.Distance(OtherPlayer.CurrentClass.theBody.Position, shooter) < 2,
                () => SendPlayer(shooter, 2, GameManager.Team.Blue));

            SendShot(shooter, Vector2.UnitX);
            RunUntil(() => Player.Health < 100);
            Assert.True(Player.Health > 0);

            // More honey until the Tiger dies: the host counts it and sends the score.
            RunUntil(() => Player.theRespawn, () =>
            {
                if (g.GameManager.Bullets.Count == 0)
                    SendShot(shooter, Vector2.UnitX);
            });
            Assert.Equal(1, Player.Deaths);
            Assert.Equal(1, OtherPlayer.Kills);
            Assert.Equal(1, g.GameManager.BlueScore);
            Assert.Contains(g.GameManager.FeedBackList, feedback => feedback is DeathFeedback);
            RunUntil(() => m_SeenBlue == 1);
            Assert.Equal(0, m_SeenRed);

            // The kill logged in the debug stats is in the file they save.
            RalvaVel.Debug.xmlStats stats = new RalvaVel.Debug.xmlStats();
            stats.AddKill(Player.Position, "Honey", Player.GamerTag, OtherPlayer.GamerTag);
            stats.Save();
            Assert.Contains("<killer>" + OtherPlayer.GamerTag + "</killer>", File.ReadAllText("Stats"));
            File.Delete("Stats");

            // Back at the spawn after 2 s, shielded.
            RunUntil(() => !Player.theRespawn);
            Assert.True(Player.tag_Invurnable);
            Assert.Equal(100, Player.Health);
        }

        [Fact]
        public void KillsCountedOnTheHostStandThroughItsOwnScoreAndStatsPackets()
        {
            KillEachUpdate kills = new KillEachUpdate(m_Game);
            m_Game.Components.Add(kills);
            try
            {
                // Past a hundred updates: the host sends its score and stats at least once.
                RunUntil(() => kills.Count > 110);
            }
            finally
            {
                m_Game.Components.Remove(kills);
            }
            Assert.Equal(kills.Count, g.GameManager.BlueScore);
            Assert.Equal(kills.Count, Player.Deaths);
        }

        // A kill for Blue on the game's player in every update, as the bullets count one.
        class KillEachUpdate : GameComponent
        {
            public int Count;

            public KillEachUpdate(Game game) : base(game) { }

            public override void Update(GameTime gameTime)
            {
                g.GameManager.AddScore(GameManager.Team.Blue);
                Player.Deaths++;
                Count++;
            }
        }

        [Fact]
        public void TheRoundsEndChangesTheLevelAndResetsTheScores()
        {
            g.GameManager.RedScore = 3;
            RunUntil(() => m_SeenRed == 3);
            g.GameManager.GameTimer = 0.1f;
            RunUntil(() => Screen<ScoreBoard>() != null);
            RunUntil(() => g.GameManager.LevelManager.ActiveLevel == 1);
            Assert.Equal(0, g.GameManager.RedScore);
            Assert.Equal(300, g.GameManager.GameTimer, 0);
            RunUntil(() => m_SeenLevel == 1 && m_SeenRed == 0);
            Assert.Null(Screen<ScoreBoard>());
        }

        [Fact]
        public void TheClientLeavingRemovesItsPlayerFromTheHostsMatch()
        {
            Vector2 where = new Vector2(2000, 700);
            RunUntil(() => Vector2.Distance(OtherPlayer.CurrentClass.theBody.Position, where) < 2,
                () => SendPlayer(where, 1, GameManager.Team.Blue));
            Assert.True(Touches(where));

            m_Other.Dispose();
            m_Other = null;
            RunUntil(() => m_Host.AllGamers.Count == 1);
            Assert.False(Touches(where));
            Assert.NotNull(Screen<GameplayScreen>());
        }

        // Steps the match a frame with a small probe at the point: true if any geom touched it.
        bool Touches(Vector2 point)
        {
            return GameplayTests.Touches(point, () => Frames(2));
        }
    }
}
