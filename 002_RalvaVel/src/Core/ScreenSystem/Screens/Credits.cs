/*
 * Draws a static credits screen on top of the menu screen's interface. It shows a centered title,
 * four role headings each followed by one or two names, and a closing line, all fading with the
 * screen transition. Every string is measured, and half its size is used as the origin, so each
 * line is centered on the middle of the viewport. The section helpers are chained: each takes the
 * vertical position returned by the one before, moves it down, draws its lines and hands back the
 * position of its last line. Every string is drawn twice, first a black copy one pixel down and
 * right, then a white copy on top, which gives a drop shadow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.ScreenSystem.Screens;

namespace RalvaVel.Core.ScreenSystem.Screens
{
    class Credits : MenuScreen
    {
        public Credits()
            : base("")
        {


        }
        /// <summary>
        /// Adds no setup of its own; everything comes from MenuScreen's Initialize.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();






        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = RalvaVel.Globals.g.SpriteBatch;

            Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;
            SpriteFont font = Globals.g.MenuFont;

            // The base interface is drawn before this batch begins, so the credits text is
            // submitted after it.
            base.DrawInterface(gameTime, spriteBatch, font, viewport);

            spriteBatch.Begin();

            // The title is centered at half the viewport width and y = 125. For an 800-wide
            // viewport its center sits at x = 400.
            Vector2 pos = new Vector2(viewport.Width / 2, 100 + 25);
            Vector2 origin = RalvaVel.Globals.g.MenuFont28.MeasureString("Credits") * 0.5f;

            // The black copy is drawn first, offset by (1,1), so the white copy drawn next covers
            // it and the black shows as a shadow. TransitionAlpha supplies the alpha, so the text
            // fades with the screen transition.
            spriteBatch.DrawString(RalvaVel.Globals.g.MenuFont28, "Credits", pos + Vector2.One, new Color(Color.Black, TransitionAlpha),
                                                   0, origin, 1.0f, SpriteEffects.None, 0);
            spriteBatch.DrawString(RalvaVel.Globals.g.MenuFont28, "Credits", pos, new Color(Color.White, TransitionAlpha), 0,
                                   origin, 1.0f, SpriteEffects.None, 0);


            // Line spacing is read from MenuFont before font is switched to MenuFont24. Every gap
            // between sections therefore uses the menu font's spacing, not the spacing of the
            // size-24 font.
            int lineSpace = font.LineSpacing;
            font = RalvaVel.Globals.g.MenuFont24;

            // Starts 10 above the title. Traced with a line spacing of 30: designers heading/name
            // at 175/205, graphics at 259/289, sound at 343/373/403, programming at 457/487/517,
            // and the last line at 571.
            pos = DrawDesigners(spriteBatch, font, new Vector2(pos.X, pos.Y - 10), origin, (float)lineSpace);
            pos = DrawGraphics(spriteBatch, font, pos, origin, (float)lineSpace);
            pos = DrawSounds(spriteBatch, font, pos, origin, (float)lineSpace);
            pos = DrawProgrammers(spriteBatch, font, pos, origin, (float)lineSpace);
            pos = DrawAdress(spriteBatch, font, pos, origin, (float)lineSpace);


            // The batch is ended before base.Draw, so this screen's Begin/End pair is closed
            // before the base class draws.
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Moves down two line spacings, draws the heading in the caller's font, moves down one
        /// more spacing and draws the name in MenuFont20. The incoming origin is replaced before
        /// use. Reassigning font changes only this method's copy, so the caller's font stays
        /// MenuFont24 for the next heading. Returns the name's position, which becomes the next
        /// section's start.
        /// </summary>
        private Vector2 DrawDesigners(SpriteBatch batch, SpriteFont font, Vector2 pos, Vector2 origin, float offset)
        {
            pos.Y += (offset * 2);
            origin = font.MeasureString("Lead Designer") * 0.5f;
            batch.DrawString(font, "Lead Designer", pos + Vector2.One,
                new Color(Color.Black, TransitionAlpha),
                0, origin, 1.0f, SpriteEffects.None, 0);
            batch.DrawString(font, "Lead Designer", pos, new Color(Color.White, TransitionAlpha), 0,
                origin, 1.0f, SpriteEffects.None, 0);
            
            pos.Y += offset;
            font = RalvaVel.Globals.g.MenuFont20;

            origin = font.MeasureString("Sam Porter") * 0.5f;
            batch.DrawString(font, "Sam Porter", pos + Vector2.One,
                new Color(Color.Black, TransitionAlpha),
                0, origin, 1.0f, SpriteEffects.None, 0);
            batch.DrawString(font, "Sam Porter", pos, new Color(Color.White, TransitionAlpha), 0,
                origin, 1.0f, SpriteEffects.None, 0);
            return pos;
        }
    
        /// <summary>
        /// Same layout as DrawDesigners, but the gap before the heading is 1.8 line spacings, e.g.
        /// 54 for a spacing of 30.
        /// </summary>
        private Vector2 DrawGraphics(SpriteBatch batch, SpriteFont font, Vector2 pos, Vector2 origin, float offset)
        {
            pos.Y += (offset * 1.8f);
            origin = font.MeasureString("Graphics") * 0.5f;
            batch.DrawString(font, "Graphics", pos + Vector2.One,
                new Color(Color.Black, TransitionAlpha),
                0, origin, 1.0f, SpriteEffects.None, 0);
            batch.DrawString(font, "Graphics", pos, new Color(Color.White, TransitionAlpha), 0,
                origin, 1.0f, SpriteEffects.None, 0);
            
            pos.Y += offset;
            font = RalvaVel.Globals.g.MenuFont20;

            origin = font.MeasureString("Robin Hale") * 0.5f;
            batch.DrawString(font, "Robin Hale", pos + Vector2.One,
                new Color(Color.Black, TransitionAlpha),
                0, origin, 1.0f, SpriteEffects.None, 0);
            batch.DrawString(font, "Robin Hale", pos, new Color(Color.White, TransitionAlpha), 0,
                origin, 1.0f, SpriteEffects.None, 0);
            return pos;
        }
        /// <summary>
        /// Draws a heading and two names, moving down one line spacing before each name. The
        /// position returned is that of the second name.
        /// </summary>
        private Vector2 DrawSounds(SpriteBatch batch, SpriteFont font, Vector2 pos, Vector2 origin, float offset)
        {
            pos.Y += (offset * 1.8f);
            origin = font.MeasureString("Sound & Music") * 0.5f;
            batch.DrawString(font, "Sound & Music", pos + Vector2.One,
                new Color(Color.Black, TransitionAlpha),
                0, origin, 1.0f, SpriteEffects.None, 0);
            batch.DrawString(font, "Sound & Music", pos, new Color(Color.White, TransitionAlpha), 0,
                origin, 1.0f, SpriteEffects.None, 0);

            pos.Y += offset;
            font = RalvaVel.Globals.g.MenuFont20;

            origin = font.MeasureString("Jamie Cole") * 0.5f;
            batch.DrawString(font, "Jamie Cole", pos + Vector2.One,
                new Color(Color.Black, TransitionAlpha),
                0, origin, 1.0f, SpriteEffects.None, 0);
            batch.DrawString(font, "Jamie Cole", pos, new Color(Color.White, TransitionAlpha), 0,
                origin, 1.0f, SpriteEffects.None, 0);

            pos.Y += offset;

            origin = font.MeasureString("Casey Ward") * 0.5f;
            batch.DrawString(font, "Casey Ward", pos + Vector2.One,
                new Color(Color.Black, TransitionAlpha),
                0, origin, 1.0f, SpriteEffects.None, 0);
            batch.DrawString(font, "Casey Ward", pos, new Color(Color.White, TransitionAlpha), 0,
                origin, 1.0f, SpriteEffects.None, 0);
            return pos;
        }
        /// <summary>
        /// Same two-name layout as DrawSounds, with the same 1.8-spacing gap before the heading.
        /// </summary>
        private Vector2 DrawProgrammers(SpriteBatch batch, SpriteFont font, Vector2 pos, Vector2 origin, float offset)
        {
            pos.Y += (offset * 1.8f);
            origin = font.MeasureString("Programming") * 0.5f;
            batch.DrawString(font, "Programming", pos + Vector2.One,
                new Color(Color.Black, TransitionAlpha),
                0, origin, 1.0f, SpriteEffects.None, 0);
            batch.DrawString(font, "Programming", pos, new Color(Color.White, TransitionAlpha), 0,
                origin, 1.0f, SpriteEffects.None, 0);

            pos.Y += offset;
            font = RalvaVel.Globals.g.MenuFont20;

            origin = font.MeasureString("Taylor Brooks") * 0.5f;
            batch.DrawString(font, "Taylor Brooks", pos + Vector2.One,
                new Color(Color.Black, TransitionAlpha),
                0, origin, 1.0f, SpriteEffects.None, 0);
            batch.DrawString(font, "Taylor Brooks", pos, new Color(Color.White, TransitionAlpha), 0,
                origin, 1.0f, SpriteEffects.None, 0);

            pos.Y += offset;

            origin = font.MeasureString("Morgan Reed") * 0.5f;
            batch.DrawString(font, "Morgan Reed", pos + Vector2.One,
                new Color(Color.Black, TransitionAlpha),
                0, origin, 1.0f, SpriteEffects.None, 0);
            batch.DrawString(font, "Morgan Reed", pos, new Color(Color.White, TransitionAlpha), 0,
                origin, 1.0f, SpriteEffects.None, 0);
            return pos;

        }
        /// <summary>
        /// Draws a single line in the caller's size-24 font after the usual 1.8-spacing gap, with
        /// no font switch and no names.
        /// </summary>
        private Vector2 DrawAdress(SpriteBatch batch, SpriteFont font, Vector2 pos, Vector2 origin, float offset)
        {
            pos.Y += (offset * 1.8f);
            origin = font.MeasureString("www.game-studio.example") * 0.5f;
            batch.DrawString(font, "www.game-studio.example", pos + Vector2.One,
                new Color(Color.Black, TransitionAlpha),
                0, origin, 1.0f, SpriteEffects.None, 0);
            batch.DrawString(font, "www.game-studio.example", pos, new Color(Color.White, TransitionAlpha), 0,
                origin, 1.0f, SpriteEffects.None, 0);
            return pos;
        }

    }
}
