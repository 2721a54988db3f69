/*
 * A menu where the player cycles through five head textures each for squirrel, bear and tiger. The
 * starting choices come from the settings. Selecting an entry advances its index, wrapping back to
 * 0, and swaps the entry's texture. On cancel all three choices are copied into the settings and
 * written out only if any entry was selected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.Globals;

namespace RalvaVel.ScreenSystem.Screens
{
    class PlayerCreation : MenuScreen
    {
        MenuEntry BearHeadMenuEntry = new MenuEntry("Bear Head: ");
        MenuEntry TigerHeadMenuEntry = new MenuEntry("Tiger Head: ");
        MenuEntry SquirrelHeadMenuEntry = new MenuEntry("Squirrel Head: ");

        /// <summary>
        /// Read from the settings at construction; each must be 0 to 4, or the texture lookup in
        /// LoadContent throws.
        /// </summary>
        int SelectedBearHead = g.settings.BearPlayerHead;
        int SelectedTigerHead = g.settings.TigerPlayerHead;
        int SelectedSquirrelHead = g.settings.SquirrelPlayerHead;

        /// <summary>
        /// The array length of 5 fixes the number of heads; both the loading loops and the
        /// wraparound use Length.
        /// </summary>
        private Texture2D[] m_BearHeadArray = new Texture2D[5];
        private Texture2D[] m_TigerHeadArray = new Texture2D[5];
        private Texture2D[] m_SquirrelHeadArray = new Texture2D[5];

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayerCreation()
            : base("")
        {
            // Zero transition times make the screen appear and leave at once.
            TransitionOnTime = System.TimeSpan.FromSeconds(0.0);
            TransitionOffTime = System.TimeSpan.FromSeconds(0.0);

            SquirrelHeadMenuEntry.Selected += SquirleHeadMenuEntrySelected;
            BearHeadMenuEntry.Selected += BearHeadMenuEntrySelected;
            TigerHeadMenuEntry.Selected += TigerHeadMenuEntrySelected;

            // The order of adding sets the menu order: squirrel, bear, tiger.
            MenuEntries.Add(SquirrelHeadMenuEntry);
            MenuEntries.Add(BearHeadMenuEntry);
            MenuEntries.Add(TigerHeadMenuEntry);

            PositionOffset = new Vector2(0, 50);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            for (int i = 0; i < m_SquirrelHeadArray.Length; i++)
            {
                // Content names count from 1, so index 0 loads Head_1 and index 4 loads Head_5.
                int j = i + 1;
                m_SquirrelHeadArray[i] = ScreenManager.Game.Content.Load<Texture2D>
                    ("Players/Squirrel/Heads/Head_" + j);
            }
            SquirrelHeadMenuEntry.Texture = (m_SquirrelHeadArray[SelectedSquirrelHead]);

            for (int i = 0; i < m_BearHeadArray.Length; i++)
            {
                int j = i + 1;
                m_BearHeadArray[i] = ScreenManager.Game.Content.Load<Texture2D>
                    ("Players/Bear/Heads/Head_" + j);
            }
            BearHeadMenuEntry.Texture = (m_BearHeadArray[SelectedBearHead]);

            for (int i = 0; i < m_TigerHeadArray.Length; i++)
            {
                int j = i + 1;
                m_TigerHeadArray[i] = ScreenManager.Game.Content.Load<Texture2D>
                    ("Players/Tiger/Heads/Head_" + j);
            }
            TigerHeadMenuEntry.Texture = (m_TigerHeadArray[SelectedTigerHead]);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = g.SpriteBatch;
            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;
            SpriteFont font = g.MenuFont;
            

            DrawInterface(gameTime, spriteBatch, font, viewport);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Set by any selection, even one that cycles back to the starting head, so a full loop
        /// still causes a write.
        /// </summary>
        bool changed;

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The settings take the current choices before the check, so they change in memory
            // even when nothing is written.
            g.settings.BearPlayerHead = SelectedBearHead;
            g.settings.TigerPlayerHead = SelectedTigerHead;
            g.settings.SquirrelPlayerHead = SelectedSquirrelHead;
            if (changed)
            {
                g.settings.WriteData();
            }
            base.OnCancel(playerIndex);
        }

        void SquirleHeadMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
            changed = true;
			// Example: at index 4 the increment gives 5, which is more than Length - 1 = 4, so it
			// wraps to 0.
			++SelectedSquirrelHead;
				
			if (SelectedSquirrelHead > m_SquirrelHeadArray.Length-1)
			{
				SelectedSquirrelHead = 0;
			}
            SquirrelHeadMenuEntry.Texture = m_SquirrelHeadArray[SelectedSquirrelHead];
		}

        void BearHeadMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            changed = true;
            ++SelectedBearHead;

            if (SelectedBearHead > m_BearHeadArray.Length - 1)
            {
                SelectedBearHead = 0;
            }
            BearHeadMenuEntry.Texture = m_BearHeadArray[SelectedBearHead];
        }

        void TigerHeadMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            changed = true;
            ++SelectedTigerHead;

            if (SelectedTigerHead > m_TigerHeadArray.Length - 1)
            {
                SelectedTigerHead = 0;
            }
            TigerHeadMenuEntry.Texture = m_TigerHeadArray[SelectedTigerHead];
        }
    }
}
