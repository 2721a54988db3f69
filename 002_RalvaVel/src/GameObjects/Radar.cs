using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using RalvaVel.GameObjects.Players;


namespace RalvaVel.GameObjects
{
    /// <summary>
    /// The radar shows what lies within m_RadarRange world units of the local player, scaled into a
    /// circle in the bottom-right corner of the screen.
    /// </summary>
    class Radar
    {
        /// <summary>
        /// With the scale factor of 0.075, the edge of this range maps to 1200 * 0.075 = 90 pixels.
        /// That keeps every dot inside the 100 pixel radius.
        /// </summary>
        const float m_RadarRange = 1200;
        /// <summary>
        /// This is a float so that the division by texture height in Draw is not an integer
        /// division.
        /// </summary>
        const float m_RadarScreenRadius = 100;
        Texture2D m_TexRadar;
        Texture2D m_TexDot;
        Vector2 m_RadarImageCenter;
        /// <summary>
        /// This field is static, so each new Radar overwrites the shared centre with the current
        /// screen size.
        /// </summary>
        static Vector2 m_RadarCenterPos;

        public Radar()
        {
            m_TexRadar = Globals.g.Game.Content.Load<Texture2D>("radarDotLarge");
            m_TexDot = Globals.g.Game.Content.Load<Texture2D>("radarDotSmall");
            m_RadarImageCenter = new Vector2(m_TexRadar.Width / 2f, m_TexRadar.Height / 2f);
            // The centre is placed one radius plus a 20 pixel margin in from the right and bottom
            // edges.
            m_RadarCenterPos = new Vector2(Globals.g.ScreenView.Width - m_RadarScreenRadius - 20,
                                            Globals.g.ScreenView.Height - m_RadarScreenRadius - 20);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (Globals.g.GameType == GameType.MultiPlayer)
            {
                // The local player's position is the origin for every dot, so nothing is drawn
                // until the player and its class exist.
                if (Globals.g.GameManager.Player == null || Globals.g.GameManager.Player.CurrentClass == null)
                    return;
                // The texture height is scaled to twice the radius. For example, a 50 pixel
                // texture gets scale 2 * (100 / 50) = 4 and is drawn 200 pixels across, centred by
                // m_RadarImageCenter.
                spriteBatch.Draw(m_TexRadar, m_RadarCenterPos, null, new Color((byte)100,(byte)100,(byte)100,(byte)150), 0.0f, m_RadarImageCenter, 2.0f * (m_RadarScreenRadius / m_TexRadar.Height), SpriteEffects.None, 0.1f);
                foreach (NetworkGamer gamer in Globals.g.GameManager.Session.AllGamers)
                {
                    // Gamers whose Tag is not a BasePlayer, who have no class yet, or who are
                    // respawning are left off the radar.
                    BasePlayer player = gamer.Tag as BasePlayer;
                    if (player != null && player.CurrentClass != null && !player.theRespawn)
                    {
                        //Get position in relation to the player
                        Vector2 gamerPos = player.Position - Globals.g.GameManager.Player.Position;

                        // The distance is checked before scaling, so the range is measured in
                        // world units.
                        float dist = gamerPos.Length();
                        //Cull any gamers that are too far away
                        if (dist < m_RadarRange)
                        {
                            //scale object down to fit radar screen
                            gamerPos *= 0.075f;
                            //Add center screen coords of radar to draw in correct screen space based on player
                            gamerPos += m_RadarCenterPos;
                            //if you are the local gamer draw your dot in white
                            if (player == Globals.g.GameManager.Player)
                                spriteBatch.Draw(m_TexDot, gamerPos, null, new Color(Color.White, (byte)100), 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                            else if (player.Team == GameManager.Team.Red)
                                spriteBatch.Draw(m_TexDot, gamerPos, null, Color.Red, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                            else
                                spriteBatch.Draw(m_TexDot, gamerPos, null, Color.SkyBlue, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                        }
                    }
                }
            }
            else if (Globals.g.GameType == GameType.SinglePlayer)
            {
                if (Globals.g.spManager.Player == null)
                    return;
                spriteBatch.Draw(m_TexRadar, m_RadarCenterPos, null, new Color((byte)100, (byte)100, (byte)100, (byte)150), 0.0f, m_RadarImageCenter, 2.0f * (m_RadarScreenRadius / m_TexRadar.Height), SpriteEffects.None, 0.1f);
                // Targets are culled with the same world-unit range and scale as players online.
                foreach (Target t in Globals.g.spManager.Targets)
                {
                    //Get position in relation to the player
                    Vector2 gamerPos = t.Position - Globals.g.spManager.Player.Position;
                    float dist = gamerPos.Length();
                    //Cull any targets that are too far away
                    if (dist < m_RadarRange)
                    {
                        //scale object down to fit radar screen
                        gamerPos *= 0.075f;
                        //Add center screen coords of radar to draw in correct screen space based on player
                        gamerPos += m_RadarCenterPos;
                        //Target
                        spriteBatch.Draw(m_TexDot, gamerPos, null, Color.Yellow, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                    }
                }
                // The player is always at zero offset from itself, so the white dot lands on the
                // radar centre. Dots are drawn from their top-left corner (origin Vector2.Zero),
                // so the dot sits slightly below and to the right of the exact centre.
                Vector2 selfPos = Vector2.Zero;
                //scale object down to fit radar screen
                selfPos *= 0.075f;
                //Add center screen coords of radar to draw in correct screen space based on player
                selfPos += m_RadarCenterPos;
                //You
                spriteBatch.Draw(m_TexDot, selfPos, null, new Color(Color.White, (byte)100), 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }
        }

    }
}
