/*
 * A popup menu where the player picks the squirrel, bear or tiger class, with an animated head
 * preview and a description for the highlighted entry. The constructor links each entry's Selected
 * event to either the multiplayer or the single-player handlers, based on Globals.g.GameType at
 * that moment. Update swaps the preview and text when the highlight moves, and Draw renders
 * heading, preview and text between its own backdrop and the base menu drawing. Multiplayer
 * handlers opened mid-game tear down the current body, create a new local gamer and respawn it
 * with the old health. Every handler then closes the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RalvaVel.Core.Graphics;
using Microsoft.Xna.Framework.Content;
using RalvaVel.GameObjects.Players;
using RalvaVel.Levels;
using RalvaVel.Core.ScreenSystem.Screens;
using RalvaVel.ScreenSystem.Screens;

namespace RalvaVel.Core.ScreenSystem.Screens
{
    class ClassSelection : MenuScreen
    {
        #region Fields
        //Boolean trigger if game is currently playing
        private bool m_inGame;

        //Attribute for class choice and description string
        private MenuEntry m_Light;
        /// <summary>
        /// The three entries are kept as fields so Update can test which one is highlighted.
        /// </summary>
        private MenuEntry m_Medium;
        private MenuEntry m_Heavy;
        /// <summary>
        /// Preview animation. It is never null after the constructor, and it is replaced each time
        /// the highlight lands on a different entry.
        /// </summary>
        private Animation_Collection m_Selected;
        /// <summary>
        /// Always refers to one of the three description strings below.
        /// </summary>
        private string m_Description;

        //Strings for class descriptions
        private string m_dLight = "Squirrels are quick and nimble little fellows. \nAlthough they're always gathering various nuts \nthey won't hesitate to use them as ammunition. \n\nThey can fire small bursts of peanuts from\ntheir mouth or throw burst acorns that \ncause a minor explosion. \n\nSquirrels can glide through the air and \nmay attack while airborne.";
        /// <summary>
        /// Like the squirrel text, line breaks are typed in by hand. SpriteFont.DrawString only
        /// breaks at \n and never wraps, so longer lines would run off the panel.
        /// </summary>
        private string m_dMedium = "Bears love bees and their honey. So much \nin fact, they domesticated them and carry \nthem around wherever they go. \n\nBears can throw honeyat their enemies to \nslow them down. They may also release a swarm \nof angry bees at their enemies.\n\nThe bees become stronger if enemies\nare covered in honey.";
        private string m_dHeavy = "Tigers are big and strong. They wield large \ncarnivorous plants that they keep as pets.  \n\nThe plant can either fire stinkbombs which \nexplode on impact or use it's tounge to push \nenemies away from the Tiger.\n\nTigers are vulnerable at close range but can\nattack many enemies at once.";

        //Screen background
        private Texture2D m_Tex = Globals.g.Game.Content.Load<Texture2D>("Screen/Blank");
        #endregion

        #region Properties
        //if game is currently playing
        public bool InGame
        {
            get { return m_inGame; }
            // Changing this after construction changes the multiplayer handlers' in-game path, but
            // not CanBeCanceled, which keeps the constructor's value.
            set { m_inGame = value; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// inGame picks the in-game path of the multiplayer handlers and also sets whether the
        /// screen can be cancelled. Opened with false, it cannot be backed out of. The heading is
        /// drawn by Draw, not passed to the base.
        /// </summary>
        public ClassSelection(bool inGame)
            : base("")
        {

            m_inGame = inGame;
            // Text and preview start on the squirrel, the first entry added below.
            m_Description = m_dLight;
            IsPopup = true;
            CanBeCanceled = inGame;
            // The second argument is 1, 2 or 3 for squirrel, bear and tiger, here and in Update.
            // The third is the head setting plus one, the same value the handlers pass to the
            // class constructors.
            m_Selected = new Animation_Collection(0.0f, 1, (Globals.g.settings.SquirrelPlayerHead + 1));
            m_Selected.PlayAnimation("idle", false, false);

            m_Light = new MenuEntry("Squirrel");
            m_Medium = new MenuEntry("Bear");
            m_Heavy = new MenuEntry("Tiger");
            
            //assign events depending on type of game(multiplayer or singleplayer)
            if (Globals.g.GameType == GameType.MultiPlayer)
            {
                m_Light.Selected += LightClassSelected;
                m_Medium.Selected += MediumClassSelected;
                m_Heavy.Selected += HeavyClassSelected;
            }
            else
            {
                m_Light.Selected += spLightClassSelected;
                m_Medium.Selected += spMediumClassSelected;
                m_Heavy.Selected += spHeavyClassSelected;
            }
            

            // The order of adding sets the on-screen order: squirrel, bear, tiger.
            MenuEntries.Add(m_Light);
            MenuEntries.Add(m_Medium);
            MenuEntries.Add(m_Heavy);
        }
        #endregion

        #region Events

        /// <summary>
        /// Branches are tested in squirrel, bear, tiger order and at most one runs per call. A
        /// preview is rebuilt only when an entry is IsSelected and not PreSelected; otherwise the
        /// current animation keeps playing.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (m_Light.IsSelected && !m_Light.PreSelected)
            {
                m_Description = m_dLight;
                m_Selected = new Animation_Collection(0.0f, 1, (Globals.g.settings.SquirrelPlayerHead + 1));
                m_Selected.PlayAnimation("idle", false, false);
            }
            else if (m_Medium.IsSelected && !m_Medium.PreSelected)
            {
                m_Description = m_dMedium;
                m_Selected = new Animation_Collection(0.0f, 2, (Globals.g.settings.BearPlayerHead + 1));
                m_Selected.PlayAnimation("idle", false, false);
            }
            else if (m_Heavy.IsSelected && !m_Heavy.PreSelected)
            {
                m_Description = m_dHeavy;
                m_Selected = new Animation_Collection(0.0f, 3, (Globals.g.settings.TigerPlayerHead + 1));
                m_Selected.PlayAnimation("idle", false, false);
            }
            // Runs after any swap, so a newly built preview is advanced in the same frame it was
            // created.
            m_Selected.Update(gameTime);
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        public override void Draw(GameTime gameTime)
        {
            // Makes the background go darker
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;
            // The backdrop is drawn first so the heading, preview and text land on top of it.
            DrawInterface(gameTime, spriteBatch, Globals.g.MenuFont, viewport);

            String header = "Class Selection";

            // The origin is half the measured string size, which centres the heading on x. For
            // example, a 1280-wide viewport puts its centre at x 640, y 145.
            Vector2 titlePosition = new Vector2(viewport.Width / 2, 145);
            Vector2 titleOrigin = Globals.g.MenuFont28.MeasureString(header) * 0.5f;
            // On a 720-high screen this gives y = 360 - 150 = 210, to the right of the preview
            // drawn at x 150.
            Vector2 descriptionPosition = new Vector2(430,Globals.g.ScreenView.Height * 0.5f - 150.0f);
            
            Globals.g.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            // A black copy offset by one pixel at depth 0.1 forms a drop shadow. BackToFront sorts
            // it behind the white copy at depth 0.
            spriteBatch.DrawString(Globals.g.MenuFont28, header, titlePosition + Vector2.One, new Color(Color.Black, TransitionAlpha), 0, titleOrigin, 1f, SpriteEffects.None,0.1f);
            // Header Text
            spriteBatch.DrawString(Globals.g.MenuFont28, header, titlePosition, new Color(Color.White, TransitionAlpha), 0, titleOrigin, 1f, SpriteEffects.None, 0);
            //Draw current class animation
            m_Selected.Draw(gameTime, Globals.g.SpriteBatch, new Vector2(150, 360), 0, 1, SpriteEffects.None, new Color(255, 255, 255, (int)TransitionAlpha), 0);
            //Class description
            Globals.g.SpriteBatch.DrawString(Globals.g.MenuFont20, m_Description, descriptionPosition, new Color(255, 255, 255, (int)TransitionAlpha), 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            Globals.g.SpriteBatch.End();
            // Draws the menu
            base.Draw(gameTime);
        }
        protected override void DrawInterface(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Viewport view)
        {
            // Opened mid-game, the screen uses the base backdrop. Otherwise it draws its own band
            // and borders below.
            if (CanBeCanceled)
            {
                base.DrawInterface(gameTime, spriteBatch, font, view);
                return;
            }

            byte alpha = TransitionAlpha;
            // Caps the band's opacity at 170 of 255, so even fully transitioned in it stays
            // see-through. TransitionAlpha 255 becomes 170, while 100 stays 100.
            if (alpha > 170)
            {
                alpha = 170;
            }

            spriteBatch.Begin();
            // The band leaves 100 pixels at top and bottom. On a 720-high viewport it spans y 100
            // to 620, exactly where the two borders sit.
            Rectangle rect = new Rectangle(0, 100, view.Width, view.Height - 200);
            spriteBatch.Draw(blank, rect, null, new Color(Color.Black, alpha));

            // Both borders use the full viewport width, the border texture's own height and the
            // uncapped TransitionAlpha. blank, border and borderOrigin come from the base class.
            rect = new Rectangle(0, 100, view.Width, border.Height);
            spriteBatch.Draw(border, rect, null, new Color(Color.White, TransitionAlpha), 0, borderOrigin, SpriteEffects.None, 0);

            rect = new Rectangle(0, view.Height - 100, view.Width, border.Height);
            spriteBatch.Draw(border, rect, null, new Color(Color.White, TransitionAlpha), 0, borderOrigin, SpriteEffects.None, 0);

            spriteBatch.End();
        }
        #endregion

        #region Handle Input

        // Event when a specific class is selected in multiplayer
        private void LightClassSelected(object sender, PlayerIndexEventArgs e)
        {
            int health = 100;
            // If you are in game then destroy the current body etc.
            if (m_inGame)
            {
                // The current health is kept so switching class mid-game neither heals nor hurts
                // the player.
                health = Globals.g.GameManager.Player.Health;
                // The death effect plays at the old position before the body is removed.
                Globals.g.ParticleManager.TriggerEmitter("Death", Globals.g.GameManager.Player.Position);

                // Must run before CurrentClass is nulled, since it reads the old class type. It
                // logs a change from old to "Light". Outside a game only the new class is logged.
                Globals.g.StatsLogger.time_ChangeClass(Globals.g.GameManager.Player.CurrentClass.ClassType.ToString(), "Light");
                // The old body is destroyed and the class cleared before CreateLocalGamer builds
                // the replacement.
                Globals.g.GameManager.Player.CurrentClass.DestroyBody();
                Globals.g.GameManager.Player.CurrentClass = null;
            }
            else
            {
                Globals.g.StatsLogger.time_ChangeClass("Light");
            }
            // The head setting plus one matches the value used for the squirrel preview.
            Globals.g.GameManager.CreateLocalGamer(new Light(Globals.g.settings.SquirrelPlayerHead + 1));

            // If you are in game then Respawn
            if (m_inGame)
            {

                // Reads Player again after CreateLocalGamer and places it at its start position
                // with the saved health.
                Globals.g.GameManager.Player.Respawn(Globals.g.GameManager.Player.StartPosition, health);
            }
            // Runs on both paths, so the popup closes after any choice.
            ExitScreen();
        }
        // Event when a specific class is selected in multiplayer
        private void MediumClassSelected(object sender, PlayerIndexEventArgs e)
        {
            // Same sequence as LightClassSelected, using the bear head setting, the Medium class
            // and the "Medium" log label.
            int health = 100;
            // If you are in game then destroy the current body etc.
            if (m_inGame)
            {
                health = Globals.g.GameManager.Player.Health;
                Globals.g.ParticleManager.TriggerEmitter("Death", Globals.g.GameManager.Player.Position);

                Globals.g.StatsLogger.time_ChangeClass(Globals.g.GameManager.Player.CurrentClass.ClassType.ToString(), "Medium");
                Globals.g.GameManager.Player.CurrentClass.DestroyBody();
                Globals.g.GameManager.Player.CurrentClass = null;
            }
            else
            {
                Globals.g.StatsLogger.time_ChangeClass("Medium");
            }
            Globals.g.GameManager.CreateLocalGamer(new Medium(Globals.g.settings.BearPlayerHead + 1));

            // If you are in game then Respawn
            if (m_inGame)
            {

                Globals.g.GameManager.Player.Respawn(Globals.g.GameManager.Player.StartPosition, health);
            }
            ExitScreen();
        }
        // Event when a specific class is selected in multiplayer
        private void HeavyClassSelected(object sender, PlayerIndexEventArgs e)
        {
            // Same sequence as LightClassSelected, using the tiger head setting, the Heavy class
            // and the "Heavy" log label.
            int health = 100;
            // If you are in game then destroy the current body etc.
            if (m_inGame)
            {
                health = Globals.g.GameManager.Player.Health;
                Globals.g.ParticleManager.TriggerEmitter("Death", Globals.g.GameManager.Player.Position);

                Globals.g.StatsLogger.time_ChangeClass(Globals.g.GameManager.Player.CurrentClass.ClassType.ToString(), "Heavy");
                Globals.g.GameManager.Player.CurrentClass.DestroyBody();
                Globals.g.GameManager.Player.CurrentClass = null;
            }
            else
            {
                Globals.g.StatsLogger.time_ChangeClass("Heavy");
            }
            Globals.g.GameManager.CreateLocalGamer(new Heavy(Globals.g.settings.TigerPlayerHead + 1));

            // If you are in game then Respawn
            if (m_inGame)
            {

                Globals.g.GameManager.Player.Respawn(Globals.g.GameManager.Player.StartPosition, health);
            }
            ExitScreen();
        }
        // Event when a specific class is selected in singleplayer
        private void spLightClassSelected(object sender, PlayerIndexEventArgs e)
        {
            // In single-player the choice only creates the player through spManager: no stats
            // logging, teardown or respawn.
            Globals.g.spManager.CreatePlayer(new Light(Globals.g.settings.SquirrelPlayerHead + 1));
            ExitScreen();
        }
        // Event when a specific class is selected in singleplayer
        private void spMediumClassSelected(object sender, PlayerIndexEventArgs e)
        {
            Globals.g.spManager.CreatePlayer(new Medium(Globals.g.settings.BearPlayerHead + 1));
            ExitScreen();
        }
        // Event when a specific class is selected in singleplayer
        private void spHeavyClassSelected(object sender, PlayerIndexEventArgs e)
        {
            Globals.g.spManager.CreatePlayer(new Heavy(Globals.g.settings.TigerPlayerHead + 1));
            ExitScreen();
        }

        #endregion
    }
}
