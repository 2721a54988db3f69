/*
 * Extension helper returning a texture's midpoint in pixels as a float vector.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RalvaVel.Core
{
    public static class Texture2DExtensions
    {
        public static Vector2 GetCenter(this Texture2D tex)
        {
            // Dividing by 2f keeps halves, so a 5-pixel-wide texture gives X = 2.5.
            return new Vector2(tex.Width / 2f, tex.Height / 2f);
        }
    }
}
