/*
 * Shows a controller reference chart for one of two control presets and, as a full screen, lets
 * the player pick the preset. Both preset fields copy g.settings.Preset when the screen is built.
 * The Simple and Advanced entries set the local copy, which Draw reads to choose a layout, and the
 * global setting, which OnCancel saves only if it differs from the starting value. In popup mode
 * no entries are added, the base popup interface is drawn, and the chart moves down instead of
 * right.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.Globals;
using RalvaVel.GameObjects;
using RalvaVel.GameObjects.Players;
using RalvaVel.ScreenSystem.Screens;

namespace RalvaVel.Core.ScreenSystem.Screens
{
    class Controls:MenuScreen
    {
        #region variables
        /// <summary>
        /// Never read or written.
        /// </summary>
        private bool changed;
        #endregion
        #region constructors

        /// <summary>
        /// Parameterless construction gives the full, non-popup screen with both preset entries.
        /// </summary>
        public Controls()
            :this(false)
        {
        }

        /// <summary>
        /// Horizontal offsets from the glyph column: labels end LeftMargin pixels left of it, and
        /// action text begins RightMargin pixels right of it.
        /// </summary>
        int LeftMargin = 120;
        int RightMargin = 120;
        /// <summary>
        /// These are field initializers, so both copy the stored preset before the constructor body
        /// runs. Preset is what Draw lays out; a value other than 1 or 2 draws no rows, only the
        /// interface and the base screen.
        /// </summary>
        int Preset = g.settings.Preset;
        /// <summary>
        /// Baseline for OnCancel: the preset as it stood when the screen was created, never changed
        /// afterwards.
        /// </summary>
        int prePreset = g.settings.Preset;

        public Controls(bool isPopup)
            : base("")
        {
            // Set first, since the entry setup below and Draw both branch on it.
            this.IsPopup = isPopup;

            // Both transition times are zero, so the screen has no timed transition in or out.
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            // Only the full screen offers the preset entries; a popup just shows whichever preset
            // is current and cannot change it.
            if (!isPopup)
            {
                MenuEntry preset1 = new MenuEntry("Simple");
                MenuEntry preset2 = new MenuEntry("Advanced");

                // Each handler sets a fixed preset number, so choosing the same entry twice has no
                // further effect.
                preset1.Selected += presetOneMenuEntrySelected;
                preset2.Selected += presetTwoMenuEntrySelected;

                MenuEntries.Add(preset1);
                MenuEntries.Add(preset2);
            }
        }

        #endregion
        #region methods

        public override void Initialize()
        {
            base.Initialize();
        }


        /// <summary>
        /// Defers entirely to the base update.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                               bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion
        #region Draw
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = g.SpriteBatch;
            SpriteFont font = g.MenuFont;
            // The viewport width is used to center the chart horizontally.
            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;

            // Starting point at the horizontal center, 120 pixels down; only its Y is used below,
            // as the base for the first row.
            Vector2 pos = new Vector2(viewport.Width / 2, 120);
            Vector2 origin = g.MenuFont28.MeasureString("Controls") * 0.5f;

            if(!IsPopup)
                DrawInterface(gameTime, spriteBatch, font, viewport);
            else
                BaseDrawInterface(gameTime, spriteBatch, font, viewport);

            // Every glyph and label below is drawn inside this Begin/End pair; SpriteBatch throws
            // if DrawString is called outside it.
            spriteBatch.Begin();

            // Rows are spaced by a quarter of the glyph font's line spacing plus 10 pixels, since
            // each step adds halfLineSpacing * 0.5f + 10.
            float halfLineSpacing = g.XboxFont.LineSpacing * 0.5f;
            Vector2 controlPos = new Vector2();

            // Simple preset: six rows, each a centered glyph with a right-aligned button name to
            // its left and a left-aligned action to its right.
            if (Preset == 1)
            {
                // The first row sits one step below Y 120. If XboxFont.LineSpacing were 40,
                // halfLineSpacing is 20, the step is 20 * 0.5 + 10 = 20, and the row lands at Y
                // 140. The full screen then moves the column 100 pixels right of center, while the
                // popup keeps it centered and moves it 40 down to Y 180.
                controlPos = new Vector2(viewport.Width / 2, pos.Y + halfLineSpacing * 0.5f + 10);
                if (!IsPopup)
                    controlPos.X += 100;
                else
                    controlPos.Y += 40;

                // Using half the measured size as the origin centers the glyph on controlPos. Each
                // row's glyph has its own scale (0.28, 0.3 or 0.5 here).
                origin = g.XboxFont.MeasureString(" ") * 0.5f;
                // Every draw uses white with TransitionAlpha as its alpha, so glyphs and text fade
                // together with the screen's transition.
                spriteBatch.DrawString(g.XboxFont, " ", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.28f, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X -= LeftMargin;
                // The origin is the full text width and half its height, so the label's right edge
                // ends at pos and the label is centered vertically on the row. For a label 150 by
                // 24 pixels the origin is (150, 12), and the text spans pos.X - 150 to pos.X.
                origin = g.MenuFont20.MeasureString("Left ThumbStick");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Left ThumbStick", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                // Zeroing the X origin leaves only the half height, so the action text starts at
                // pos and is centered vertically like the label.
                origin = g.MenuFont20.MeasureString("Move/Turn/Aim") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Move/Turn/Aim", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);


                // Each later row moves down by the same step while X stays put, so the glyphs form
                // one column.
                controlPos.Y += halfLineSpacing * 0.5f + 10;
                origin = g.XboxFont.MeasureString("'") * 0.5f;
                // Glyph scale changes only the glyph's size; row spacing comes from
                // halfLineSpacing alone.
                spriteBatch.DrawString(g.XboxFont, "'", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.5f, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("A");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "A", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                origin = g.MenuFont20.MeasureString("Jump") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Jump", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                controlPos.Y += halfLineSpacing * 0.5f + 10;
                origin = g.XboxFont.MeasureString("+") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, "+", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.28f, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("Right Trigger");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Right Trigger", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                origin = g.MenuFont20.MeasureString("Fire") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Fire", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);


                controlPos.Y += halfLineSpacing * 0.5f + 10;
                origin = g.XboxFont.MeasureString("*") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, "*", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.3f, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("Right Shoulder");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Right Shoulder", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                origin = g.MenuFont20.MeasureString("Secondary Fire") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Secondary Fire", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);


                controlPos.Y += halfLineSpacing * 0.5f + 10;
                origin = g.XboxFont.MeasureString("(") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, "(", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.5f, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("Y");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Y", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                origin = g.MenuFont20.MeasureString("Show Scoreboard") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Show Scoreboard", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                // The last row holds two glyphs: step left 25, draw, step right 50, draw, then
                // step back left 25. The pair straddles the column, and the labels below use the
                // same X as every other row.
                controlPos.X -= 25;
                controlPos.Y += halfLineSpacing * 0.5f + 10;
                origin = g.XboxFont.MeasureString("#") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, "#", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.5f, SpriteEffects.None, 0);

                controlPos.X += 50;
                origin = g.XboxFont.MeasureString("%") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, "%", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.5f, SpriteEffects.None, 0);
                controlPos.X -= 25;

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("Back/Start");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Back/Start", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                origin = g.MenuFont20.MeasureString("Pause/In-game Menu") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Pause/In-game Menu", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);
            }
            else if (Preset == 2)
            {
                // Advanced preset: seven rows that follow the same layout rules. Here the popup
                // shifts the column down only 20 instead of 40, so its last row ends (step - 20)
                // pixels lower than in the Simple popup; with a 20-pixel step, both end at the
                // same Y.
                controlPos = new Vector2(viewport.Width / 2, pos.Y + halfLineSpacing * 0.5f + 10);
                if (!IsPopup)
                    controlPos.X += 100;
                else
                    controlPos.Y += 20;

                origin = g.XboxFont.MeasureString(" ") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, " ", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.28f, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("Left ThumbStick");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Left ThumbStick", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                // Unlike in the Simple preset, movement and turning are split: the left stick only
                // moves, the right stick turns and aims, and jump moves to the left trigger.
                origin = g.MenuFont20.MeasureString("Move your character") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Move your character", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                controlPos.Y += halfLineSpacing * 0.5f + 10;
                origin = g.XboxFont.MeasureString("\"") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, "\"", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.28f, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("Right ThumbStick");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Right ThumbStick", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                origin = g.MenuFont20.MeasureString("Turn/Aim") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Turn/Aim", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);


                controlPos.Y += halfLineSpacing * 0.5f + 10;
                origin = g.XboxFont.MeasureString(",") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, ",", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.28f, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("Left Trigger");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Left Trigger", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                origin = g.MenuFont20.MeasureString("Jump") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Jump", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                controlPos.Y += halfLineSpacing * 0.5f + 10;
                origin = g.XboxFont.MeasureString("+") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, "+", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.28f, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("Right Trigger");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Right Trigger", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                origin = g.MenuFont20.MeasureString("Fire") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Fire", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);


                controlPos.Y += halfLineSpacing * 0.5f + 10;
                origin = g.XboxFont.MeasureString("*") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, "*", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.3f, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("Right Shoulder");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Right Shoulder", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                origin = g.MenuFont20.MeasureString("Secondary Fire") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Secondary Fire", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);


                controlPos.Y += halfLineSpacing * 0.5f + 10;
                origin = g.XboxFont.MeasureString("(") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, "(", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.5f, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("Y");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Y", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                origin = g.MenuFont20.MeasureString("Show Scoreboard") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Show Scoreboard", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                // This is the same two-glyph row as in the Simple layout, and X is restored to the
                // column before the labels are placed.
                controlPos.X -= 25;
                controlPos.Y += halfLineSpacing * 0.5f + 10;
                origin = g.XboxFont.MeasureString("#") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, "#", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.5f, SpriteEffects.None, 0);

                controlPos.X += 50;
                origin = g.XboxFont.MeasureString("%") * 0.5f;
                spriteBatch.DrawString(g.XboxFont, "%", controlPos, new Color(Color.White, TransitionAlpha), 0, origin, 0.5f, SpriteEffects.None, 0);
                controlPos.X -= 25;

                pos = controlPos;
                pos.X -= LeftMargin;
                origin = g.MenuFont20.MeasureString("Back/Start");
                origin.Y = origin.Y * 0.5f;
                spriteBatch.DrawString(g.MenuFont20, "Back/Start", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);

                pos = controlPos;
                pos.X += RightMargin;
                origin = g.MenuFont20.MeasureString("Pause/In-game Menu") * 0.5f;
                origin.X = 0;
                spriteBatch.DrawString(g.MenuFont20, "Pause/In-game Menu", pos, new Color(Color.White, TransitionAlpha), 0, origin, 1, SpriteEffects.None, 0);
            }
            // Closes this batch before base.Draw runs, so the base screen's drawing comes after
            // the chart and falls outside this pair.
            spriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion
        #region Responce
        /// <summary>
        /// Settings are written only when the preset differs from the one at construction. Choosing
        /// Advanced and then Simple on a screen opened with Simple leaves 1 == 1, so nothing is
        /// written.
        /// </summary>
        protected override void OnCancel(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            if (prePreset != g.settings.Preset)
                g.settings.WriteData();

            base.OnCancel(playerIndex);
        }

        private void presetOneMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Updates both copies: the local one so the next Draw shows the new chart, and the
            // global one so OnCancel sees the change and other readers of g.settings get it at
            // once.
            Preset = 1;
            g.settings.Preset = 1;
        }

        private void presetTwoMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Preset = 2;
            // Mirror of the Simple handler, for preset 2.
            g.settings.Preset = 2;
        }
        #endregion
    }
}
