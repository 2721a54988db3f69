/*
 * Builds one kill-feed entry that shows the killer name, a weapon icon and the victim name,
 * right-aligned against the screen's right edge. The constructor does all layout and asset work
 * once. It measures both gamertags with the feedback font, fixes the x positions of the two names
 * and of the icon rectangle, colours each name by team, and loads the icon chosen by the bullet
 * type. Draw then only shifts everything down by the entry's row index, fades it with the
 * inherited Alpha, and draws killer, icon and victim in that order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using RalvaVel.GameObjects.Bullets;

namespace RalvaVel.Core
{
    public class DeathFeedback : Feedback
    {
        /// <summary>
        /// Both gamers are kept so callers can read them back; the name strings are copied from
        /// their gamertags once, at construction.
        /// </summary>
        private NetworkGamer m_Killer;
        private string m_KillerName;
        private Vector2 m_KillerPos, m_KillerOrigin;
        private Color m_KillerColor;

        private NetworkGamer m_Victim;
        private string m_VictimName;
        private Vector2 m_VictimPos, m_VictimOrigin;
        private Color m_VictimColor;

        /// <summary>
        /// The icon texture and its screen rectangle; X is fixed in the constructor and Y is
        /// rewritten on every Draw.
        /// </summary>
        private Texture2D m_Texture;
        private Rectangle m_Rect;
        private Color m_TextureColor;

        public NetworkGamer Killer
        {
            get { return m_Killer; }
        }

        public NetworkGamer Victim
        {
            get { return m_Victim; }
        }

        public Texture2D Texture
        {
            get { return m_Texture; }
        }

        public Rectangle Rect
        {
            get { return m_Rect; }
        }

        public Color TextureColor
        {
            get { return m_TextureColor; }
        }

        public DeathFeedback(NetworkGamer victim, NetworkGamer killer, BulletType type)
        {
            m_Victim = victim;
            m_Killer = killer;
            m_VictimName = Victim.Gamertag;
            m_KillerName = Killer.Gamertag;

            float lenght = 0;

            // Total row width is the victim text, a 60 px gap for the icon, the killer text and a
            // 10 px right margin. With a 1280 px screen, a 100 px victim name and an 80 px killer
            // name this is 250, so the killer starts at x = 1030.
            lenght = Globals.g.FeedbackFont.MeasureString(m_VictimName).X + 60 + Globals.g.FeedbackFont.MeasureString(m_KillerName).X + 10;

            m_KillerPos = new Vector2(Globals.g.ScreenView.Width - lenght, 15);
            // An origin at half the text height centres each name vertically on y = 15 instead of
            // hanging it below that line.
            m_KillerOrigin = new Vector2(0.0f, Globals.g.FeedbackFont.MeasureString(m_KillerName).Y * 0.5f);
            // Removing the killer width and the gap leaves victim width + 10, so the victim name
            // ends 10 px from the right edge; in the example it starts at 1280 - 110 = 1170.
            lenght -= Globals.g.FeedbackFont.MeasureString(m_KillerName).X + 60;
            m_VictimPos = new Vector2(Globals.g.ScreenView.Width - lenght, 15);
            m_VictimOrigin = new Vector2(0.0f, Globals.g.FeedbackFont.MeasureString(m_VictimName).Y * 0.5f);

            m_KillerColor = Color.Red;
            m_VictimColor = Color.Red;

            // Team is read from the BasePlayer object held in each gamer's Tag; any team other
            // than Blue keeps the red default.
            if ((killer.Tag as RalvaVel.GameObjects.Players.BasePlayer).Team == GameManager.Team.Blue)
                m_KillerColor = Color.CornflowerBlue;
            if ((victim.Tag as RalvaVel.GameObjects.Players.BasePlayer).Team == GameManager.Team.Blue)
                m_VictimColor = Color.CornflowerBlue;

            // Any bullet type without its own case falls back to the generic none icon.
            switch (type)
            {
                case BulletType.Honey:
                    m_Texture = Globals.g.Game.Content.Load<Texture2D>(@"Projectiles/Icons/bear_honey");
                    break;
                case BulletType.Grenade:
                    m_Texture = Globals.g.Game.Content.Load<Texture2D>(@"Projectiles/Icons/tiger_grenade");
                    break;
                case BulletType.Bee:
                    m_Texture = Globals.g.Game.Content.Load<Texture2D>(@"Projectiles/Icons/bear_bees");
                    break;
                case BulletType.Nut:
                    m_Texture = Globals.g.Game.Content.Load<Texture2D>(@"Projectiles/Icons/squirrel_nuts");
                    break;
                case BulletType.Seed:
                    m_Texture = Globals.g.Game.Content.Load<Texture2D>(@"Projectiles/Icons/squirrel_seeds");
                    break;
                case BulletType.Tounge:
                    m_Texture = Globals.g.Game.Content.Load<Texture2D>(@"Projectiles/Icons/tiger_tongue");
                    break;
                default:
                    m_Texture = Globals.g.Game.Content.Load<Texture2D>(@"Projectiles/Icons/none");
                    break;

            }

            // Adding 30 and then moving left by half the 30 px width puts the icon 55 px left of
            // the victim start. In the example it spans x = 1125 to 1155, leaving 15 px to the
            // killer's end at 1110 and 15 px to the victim at 1170.
            lenght += 30;
            m_Rect = new Rectangle((int)(Globals.g.ScreenView.Width - lenght),15,30,30);
            m_TextureColor = Color.White;

            m_Rect.X -= (int)(m_Rect.Width * 0.5f);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spritebatch, int yPos)
        {
            // yPos is the row index given by the caller; each row sits 35 px below the previous
            // one, starting at y = 15.
            float yOffset = yPos * 35;

            Vector2 killerPos = new Vector2(m_KillerPos.X, m_KillerPos.Y + yOffset);
            Vector2 victimPos = new Vector2(m_VictimPos.X, m_VictimPos.Y + yOffset);
            // The icon is 30 px tall, so placing its top 15 px above the text line centres it on
            // the same line as the names.
            m_Rect.Y = (int)killerPos.Y - 15;

            // The stored name colours take the current Alpha here and are combined with Alpha
            // again in the draw calls below.
            m_KillerColor = new Color(m_KillerColor, Alpha);
            m_VictimColor = new Color(m_VictimColor, Alpha);

            
            spritebatch.DrawString(Globals.g.FeedbackFont, m_KillerName, killerPos, new Color(m_KillerColor, Alpha), 0.0f, m_KillerOrigin, 1.0f, SpriteEffects.None, 0.0f);
            spritebatch.Draw(this.Texture, this.Rect, null, new Color(TextureColor, Alpha), 0.0f, Vector2.Zero, SpriteEffects.None, 0.0f);
            spritebatch.DrawString(Globals.g.FeedbackFont, m_VictimName, victimPos, new Color(m_VictimColor, Alpha), 0.0f, m_VictimOrigin, 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
