using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RalvaVel.Core
{
    /// <summary>
    /// Textures drawn in code for objects that have no art of their own.
    /// </summary>
    public static class DrawingHelper
    {
        /// <summary>
        /// A filled circle with a one-pixel border, 2 * radius wide, transparent outside, so it
        /// draws centred with the origin (radius, radius).
        /// </summary>
        public static Texture2D CreateCircleTexture(GraphicsDevice graphicsDevice, int radius, Color color, Color borderColor)
        {
            int diameter = Math.Max(1, radius * 2);
            Color[] data = new Color[diameter * diameter];
            float centre = diameter * 0.5f;

            for (int y = 0; y < diameter; y++)
            {
                for (int x = 0; x < diameter; x++)
                {
                    // distance of the pixel's centre from the circle's centre
                    float distance = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), new Vector2(centre, centre));
                    if (distance <= radius - 1)
                    {
                        data[y * diameter + x] = color;
                    }
                    else if (distance <= radius)
                    {
                        data[y * diameter + x] = borderColor;
                    }
                    else
                    {
                        data[y * diameter + x] = Color.Transparent;
                    }
                }
            }

            Texture2D texture = new Texture2D(graphicsDevice, diameter, diameter);
            texture.SetData(data);
            return texture;
        }
    }
}
