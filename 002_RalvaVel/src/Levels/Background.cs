/*
 * Builds a level backdrop from two parallax layers picked by level number, forwards each frame's
 * update to them, and draws them at depths that step down from this object's Layer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.GameObjects.BaseObjects;
using RalvaVel.Globals;

namespace RalvaVel.Levels
{
    public class Background : GraphObject
    {
        private const float Width = 3072;
        private const float Height = 1792;

        private string Levelpath;
        private Vector2 StartPosition = new Vector2(-1024, 0);
        private Vector2 Offset = new Vector2(0);
        private List<Texture2D> Backgrounds = new List<Texture2D>();

        private List<ParallaxLayer> ParallaxLayers  = new List<ParallaxLayer>();


        public Background(string levelpath,int level)
        {
            Levelpath = levelpath;

            // Levels 0 and 1 differ only in the backdrop's vertical scale and the trees' start Y;
            // any other level number leaves the list empty, so Update and Draw do nothing.
            if(level==0)
        {

                // Arguments are the top and bottom textures, start position, scale, horizontal
                // repeat count and the factor applied to camera velocity.
                ParallaxLayers.Add(new ParallaxLayer(Levelpath + "BackGround\\bakgrund_01", Levelpath + "BackGround\\bakgrund_02", new Vector2(-1024, -750), new Vector2(2, 2), 3, 0.3f));
                ParallaxLayers.Add(new ParallaxLayer(Levelpath + "Background\\tree_01", Levelpath + "BackGround\\tree_02", new Vector2(-1024, 292), new Vector2(1, 1), 6, 0.2f));

            }

            if(level==1)
            {
                ParallaxLayers.Add(new ParallaxLayer(Levelpath + "BackGround\\bakgrund_01", Levelpath + "BackGround\\bakgrund_02", new Vector2(-1024, -750), new Vector2(2, 1.5f), 3, 0.3f));
                ParallaxLayers.Add(new ParallaxLayer(Levelpath + "Background\\tree_01", Levelpath + "BackGround\\tree_02", new Vector2(-1024, -260), new Vector2(1, 1), 6, 0.2f));
            }
        }

    protected override void Initialize()
        {
            base.Initialize();
            // Draw derives every layer's depth from this value.
            Layer = 1.0f;

        }

        public void Update(GameTime gameTime)
        {
            foreach (ParallaxLayer iter in ParallaxLayers)
            {
                iter.Update(gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Depth drops by 0.1 per layer in list order: with Layer 1.0 the backdrop draws at 1.0
            // and the trees at 0.9.
            int count = 0;
            foreach (ParallaxLayer iter in ParallaxLayers)
            {
                iter.Draw(gameTime, (float)(Layer - 0.1*count));
                count ++;
            }
        }
    }
}
