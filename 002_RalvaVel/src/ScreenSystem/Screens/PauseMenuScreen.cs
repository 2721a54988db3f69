/*
 * Provides a popup pause menu over a network game with five entries in fixed order: resume, swap
 * team, change class, toggle voice chat, and leave or end the session. The constructor wires each
 * entry's Selected event to a handler. Those handlers change the global settings, the local player
 * from GameManager, or the screen stack. Drawing runs DrawInterface first and then the base menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using RalvaVel.Core.ScreenSystem;
using RalvaVel.Core.ScreenSystem.Screens;


using RalvaVel.ScreenSystem;
using System.Xml.Serialization;
using RalvaVel.ScreenSystem.Networking;
using RalvaVel.Globals;
using Microsoft.Xna.Framework.Net;
using RalvaVel.GameObjects.Players;

namespace RalvaVel.ScreenSystem.Screens
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {

        /// <summary>
        /// The session is used only to pick the leave entry's label by host status.
        /// </summary>
        NetworkSession networkSession;
        MenuEntry voiceEnableMenuEntry;

        public PauseMenuScreen(NetworkSession networkSession)
            : base("")
        {
            this.networkSession = networkSession;
            IsPopup = true;

            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            // Resume reuses the cancel handler, so it acts the same as backing out of the menu.
            resumeGameMenuEntry.Selected += OnCancel;

            MenuEntry swapTeam = new MenuEntry("Swap Team");
            swapTeam.Selected += swapTeamMenuEntrySelected;

            MenuEntry changeClass = new MenuEntry("Change Class");
            changeClass.Selected += changeClassMenuEntrySelected;

            // The label is filled in from the current setting below, and voiceEnableMenuSelected
            // rewrites it after each toggle.
            voiceEnableMenuEntry = new MenuEntry("");
            if (Globals.g.settings.VoiceEnabled)
            {
                voiceEnableMenuEntry.Text = "Voice Chat: Enabled";
            }
            else
            {
                voiceEnableMenuEntry.Text = "Voice Chat: Disabled";
            }
            voiceEnableMenuEntry.Selected += voiceEnableMenuSelected;

            // The host sees the EndGame text, and everyone else sees LeaveGame.
            string menuText = networkSession.IsHost ? Resources.EndGame : Resources.LeaveGame;

            MenuEntry leaveSessionMenuEntry = new MenuEntry(menuText);
            leaveSessionMenuEntry.Selected += LeaveSessionMenuEntrySelected;

            // The order of these Add calls is the order the entries appear in the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(swapTeam);
            MenuEntries.Add(changeClass);
            MenuEntries.Add(voiceEnableMenuEntry);
            MenuEntries.Add(leaveSessionMenuEntry);
        }

        void voiceEnableMenuSelected(object sender, PlayerIndexEventArgs e)
        {
            // Flips the global setting and then rewrites the label so it matches the new value.
            Globals.g.settings.VoiceEnabled = !Globals.g.settings.VoiceEnabled;
            if (Globals.g.settings.VoiceEnabled)
            {
                voiceEnableMenuEntry.Text = "Voice Chat: Enabled";
            }
            else
            {
                voiceEnableMenuEntry.Text = "Voice Chat: Disabled";
            }
        }

        void swapTeamMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            BasePlayer player = Globals.g.GameManager.Player;
            // A player who is already respawning cannot swap, and in that case the menu stays open
            // and nothing changes.
            if (player.theRespawn == false)
            {
                RalvaVel.Globals.g.ParticleManager.TriggerEmitter("Death", player.Position);

                // Any team other than Red falls to the else branch and becomes Red. The spawn
                // point is switched along with the team.
                if (player.Team == GameManager.Team.Red)
                {
                    g.StatsLogger.time_SwitchTeam("Red", "Blue");
                    player.Team = GameManager.Team.Blue;
                    player.StartPosition = Globals.g.GameManager.LevelManager.TeamSpawn_Blue;
                }
                else
                {
                    g.StatsLogger.time_SwitchTeam("Blue", "Red");
                    player.Team = GameManager.Team.Red;
                    player.StartPosition = Globals.g.GameManager.LevelManager.TeamSpawn_Red;
                }

                // The menu closes before the player respawns at the new team's spawn point.
                ExitScreen();

                player.Respawn(player.StartPosition);
            }
        }

        void changeClassMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The pause menu closes and the class selection screen opens for the same controlling
            // player.
            ExitScreen();

            ScreenManager.AddScreen(new ClassSelection(true), ControllingPlayer);
        }

        void LeaveSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The exit is logged to StatsLogger before the session is left.
            g.StatsLogger.time_Exit();
            NetworkSessionComponent.LeaveSession(ScreenManager, e.PlayerIndex);

            // Menu music is restarted after leaving the session.
            Globals.g.Game.AudioCaller.music_menu(RalvaVel.Core.SoundEngine.StateController.start);
        }


        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Globals.g.SpriteBatch;
            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;
            
            SpriteFont fnt = Globals.g.MenuFont;

            // DrawInterface runs before base.Draw, so the menu entries are drawn after it.
            DrawInterface(gameTime, sb, fnt, viewport);

            base.Draw(gameTime);
        }
    }
}
