using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RalvaVel.Core.Graphics
{
    /// <summary>
    /// Plays one Animation at a time for one body part. Asking for the animation already
    /// playing changes nothing, so callers may ask for it every frame; a different one starts
    /// at its first frame. Before the first PlayAnimation, Animation is null and Update and Draw
    /// do nothing.
    /// </summary>
    public class AnimationControl
    {
        private Animation m_Animation;

        #region accessors
        public Animation Animation
        {
            get { return m_Animation; }
        }

        /// <summary>
        /// The one-based frame of the animation playing, 0 when none plays.
        /// </summary>
        public int FrameIndex
        {
            get { return m_Animation == null ? 0 : m_Animation.FrameIndex; }
        }
        #endregion

        public AnimationControl()
        {
        }

        public void PlayAnimation(Animation animation)
        {
            if (animation == m_Animation)
            {
                return;
            }
            m_Animation = animation;
            if (m_Animation != null)
            {
                m_Animation.FrameIndex = 1;
                m_Animation.Time = 0;
            }
        }

        public void Update(GameTime gameTime)
        {
            if (m_Animation != null)
            {
                m_Animation.Update(gameTime);
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float rotation, float scale, SpriteEffects effects, float layerdepth, Color color)
        {
            if (m_Animation != null)
            {
                m_Animation.Draw(gameTime, spriteBatch, position, rotation, scale, effects, layerdepth, color);
            }
        }
    }
}
