/*
 * Holds an ordered list of menu entries and the index of the selected one, and connects them to
 * input, sound and drawing. HandleInput moves the selection with wraparound, skipping entries
 * whose isSelectAble is false. It then passes select, left and right input to the selected entry's
 * event raisers, and cancel input to OnCancel. Update runs the base transition first and then
 * updates each entry, telling it whether it is the selected one. Draw stacks the entries down from
 * a fixed start point and puts the scaled title above them. DrawInterface adds a Back prompt on
 * top of the base frame.
 */
#region Using Statements
using System; 
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace RalvaVel.ScreenSystem.Screens
{
    
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        protected List<MenuEntry> menuEntries = new List<MenuEntry>();
        protected int selectedEntry = 0;
        string menuTitle;
        private Vector2 m_PositionOffset = Vector2.Zero;
        public Vector2 PositionOffset
        {
            get { return m_PositionOffset; }
            set { m_PositionOffset = value; }
        }

        /// <summary>
        /// This initializer runs before the constructor body, so Globals.g.Game must already exist
        /// when any menu screen is constructed.
        /// </summary>
        private RalvaVel.Core.SoundEngine.AudioCaller m_AudioCaller = Globals.g.Game.AudioCaller;

        public RalvaVel.Core.SoundEngine.AudioCaller AudioCaller
        {
            get { return m_AudioCaller; }
            set { m_AudioCaller = value; }
        }

        /// <summary>
        /// When false, HandleInput never checks cancel input, so the menu can only be left through
        /// an entry's own handler.
        /// </summary>
        private bool canBeCanceled = true;

        public bool CanBeCanceled
        {
            get { return canBeCanceled; }
            set { canBeCanceled = value; }
        }

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            // With zero times, each UpdateTransition call moves the full distance in one frame,
            // and ExitScreen removes the screen at once. Subclasses can change both through the
            // protected setters.
            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0);
        }


        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        /// 
        public override void LoadContent()
        {
            base.LoadContent();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // With no entries, navigation and selection are skipped, but the cancel check below
            // still runs.
            if (menuEntries.Count > 0)
            {
                // Move to the previous menu entry?

                if (input.IsMenuUp(ControllingPlayer))
                {
                    int oldSelected = selectedEntry;

                    selectedEntry--;

                    // Wraps to the last entry. For example, with 3 entries and entry 0 selected,
                    // moving up gives -1, which becomes 2.
                    if (selectedEntry < 0)
                    {
                        selectedEntry = menuEntries.Count - 1;
                    }

                    bool UpisSelectAble = menuEntries[selectedEntry].isSelectAble;
                    // Keeps stepping up past entries that cannot be selected. At least one entry
                    // must be selectable, or this loop never ends.
                    while (!UpisSelectAble)
                    {
                        selectedEntry--;
                        if (selectedEntry < 0)
                        {
                            selectedEntry = menuEntries.Count - 1;
                        }
                        UpisSelectAble = menuEntries[selectedEntry].isSelectAble;
                    }
                    
                    // Plays the sound only if the index really changed. With a single selectable
                    // entry, moving up comes back to the same index and stays silent.
                    if (oldSelected != selectedEntry)
                    {
                        AudioCaller.SFX_Navigate_Menu(RalvaVel.Core.SoundEngine.StateController.start);
                    }
                }
                // Move to the next menu entry?
                if (input.IsMenuDown(ControllingPlayer))
                {
                    int oldSelected = selectedEntry;

                    
                    selectedEntry++;

                    // Wraps forward. With 3 entries and entry 2 selected, moving down gives 3,
                    // which becomes 0.
                    if (selectedEntry >= menuEntries.Count)
                        selectedEntry = 0;

                    bool DownisSelectAble = menuEntries[selectedEntry].isSelectAble;
                    while (!DownisSelectAble)
                    {
                        selectedEntry++;
                        if (selectedEntry >= menuEntries.Count)
                            selectedEntry = 0;
                        DownisSelectAble = menuEntries[selectedEntry].isSelectAble;
                    }
                    
                    if (oldSelected != selectedEntry)
                    {
                        AudioCaller.SFX_Navigate_Menu(RalvaVel.Core.SoundEngine.StateController.start);
                    }
                }

                // Accept the entry or move its slider?
               
                PlayerIndex playerIndex;
                // Only one of select, left or right is acted on per call, and select wins if
                // several are pressed together.
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                {
                    OnSelectEntry(selectedEntry, playerIndex);
                }
                else if (input.IsMenuLeft(ControllingPlayer, out playerIndex))
                {
                    OnSliderLeft(selectedEntry, playerIndex);
                }
                else if (input.IsMenuRight(ControllingPlayer, out playerIndex))
                {
                    OnSliderRight(selectedEntry, playerIndex);
                }
            }

            // Sits outside the count check, so an empty menu can still be cancelled.
            PlayerIndex cancelPlayerIndex;
            if (CanBeCanceled && input.IsMenuCancel(ControllingPlayer,
                                                               out cancelPlayerIndex))
            {
                OnCancel(cancelPlayerIndex);
            }
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // The sound starts before the entry's Selected handlers run, so it plays even if a
            // handler adds or exits screens.
            AudioCaller.SFX_Navigate_Menu_forward(RalvaVel.Core.SoundEngine.StateController.start);
            menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Handler for when the user has changed the slider left.
        /// </summary>
        protected virtual void OnSliderLeft(int entryIndex, PlayerIndex playerIndex)
        {
            // Left maps to SliderDown. The entry raises it only if it has sliderUse set and a
            // handler attached; otherwise the press does nothing.
            menuEntries[selectedEntry].OnSliderDown(playerIndex);
        }

        /// <summary>
        /// Handler for when the user has changed the slider right.
        /// </summary>
        protected virtual void OnSliderRight(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[selectedEntry].OnSliderUp(playerIndex);
        }





        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            
                // Plays the back sound and then exits. With the zero TransitionOffTime set in the
                // constructor, ExitScreen removes the screen immediately.
                AudioCaller.SFX_Navigate_Menu_back(RalvaVel.Core.SoundEngine.StateController.start);
                ExitScreen();
            
           
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected  void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Matches the EventHandler<PlayerIndexEventArgs> signature, so an entry's Selected
            // event can close the menu directly.
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Runs first so the screen state and focus flag are current before IsActive is read
            // below.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                
                {
                    // While the screen is inactive (covered, transitioning off or unfocused), no
                    // entry is flagged selected, so every entry's selection fade winds down.
                    bool isSelected = IsActive && (i == selectedEntry);

                    menuEntries[i].Update(this, isSelected, gameTime);
                }
            }
        }


        
        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Globals.g.SpriteBatch;
            SpriteFont font = Globals.g.MenuFont; ;

            // Start point for the first entry; each later entry is placed relative to the previous
            // one.
            Vector2 position = new Vector2(100, 180);

            // Draw each menu entry in turn.

            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);
                // The offset is added again before every entry, so it builds up. With an offset of
                // (10,0), the first entry is drawn at x 110 and the second at x 120, while Y also
                // grows by each entry's height.
                position += PositionOffset; 
                menuEntry.Draw(this, position, false, isSelected, gameTime);

                position.Y += menuEntry.GetHeight(this);
            }

            // Draw the menu title.
            Vector2 titlePosition = new Vector2(533, 80);
            // Uses half of the unscaled text size as the origin. Adding it to the position makes
            // (533,80) the top-left of the unscaled title, and the 1.25 scale then grows the title
            // around its centre.
            Vector2 titleOrigin = font.MeasureString(menuTitle) * .5f;
            titlePosition += titleOrigin;

            Color titleColor = new Color(192, 192, 192, (int)TransitionAlpha);

            float titleScale = 1.25f;




            // Black shadow offset by 2 pixels is drawn first so the grey title sits on top of it.
            spriteBatch.DrawString(font, menuTitle, titlePosition + new Vector2(2), new Color(Color.Black, TransitionAlpha), 0, titleOrigin, titleScale, SpriteEffects.None, 0); ;

            spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0, titleOrigin, titleScale, SpriteEffects.None, 0); ;

            spriteBatch.End();
        }

        /// <summary>
        /// The base call does its own Begin and End, so this method must be called while no
        /// SpriteBatch batch is open; it then opens a second batch for the prompt.
        /// </summary>
        protected override void DrawInterface(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Viewport view)
        {
            // Anchored to the viewport's bottom-right corner, 150 pixels in from the right and 130
            // up from the bottom, so it follows the resolution.
            Vector2 back = new Vector2((float)view.Width - 150,
                (float)view.Height - 130);

            Vector2 backOrigin = new Vector2(0, font.LineSpacing / 2);

            // Centre of the ")" glyph in XboxFont, used as its draw origin at half scale.
            Vector2 xOrigin = Globals.g.XboxFont.MeasureString(")") * .5f;

            base.DrawInterface(gameTime, spriteBatch, font, view);

            spriteBatch.Begin();

            spriteBatch.DrawString(Globals.g.XboxFont, ")", back,
                new Color(Color.White, TransitionAlpha), 0, xOrigin, .5f,
                SpriteEffects.None, 0);

            // Moves the label start to the right of the glyph's centre so the "Back" text sits
            // beside it.
            back.X += xOrigin.X - 12;
            spriteBatch.DrawString(font, "Back", back + Vector2.One,
               new Color(Color.Black, TransitionAlpha), 0, backOrigin, 1,
               SpriteEffects.None, 0);

            spriteBatch.DrawString(font, "Back", back,
                               new Color(Color.White, TransitionAlpha), 0, backOrigin, 1,
                               SpriteEffects.None, 0);


            spriteBatch.End();
        }

        /// <summary>
        /// Lets subclasses draw only the GameScreen frame without the Back prompt, skipping this
        /// class's override.
        /// </summary>
        protected void BaseDrawInterface(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Viewport view)
        {
            base.DrawInterface(gameTime, spriteBatch, font, view);
        }



        #endregion
    }
}
