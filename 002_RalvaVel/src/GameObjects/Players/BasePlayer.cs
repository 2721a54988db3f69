/*
 * Keeps the state of one player, local or remote, and drives a swappable class object (Light,
 * Medium or Heavy) that holds that player's physics bodies, geoms and animation. Each Update
 * advances the class animation, turns the arm toward the aim input and clamps it per class, copies
 * the body's position and rotation back onto the player, moves the sound emitter and listener,
 * then updates the class and the status-particle timers. Shoot builds a direction and spawn point
 * from facing and arm rotation and adds a bullet to the multiplayer or single-player bullet list,
 * after which the host advances the shared bullet id. Respawn freezes all bodies at a point with
 * gravity off and sets the respawn flag, RespawnBody turns gravity back on, and ChangeCurrentClass
 * and ChangeClass tear down and rebuild the class at StartPosition. Update expects CurrentClass to
 * be set already, so a class is chosen before the first frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.Core.Graphics;
using RalvaVel.Core;
using RalvaVel.GameObjects.Bullets;
using RalvaVel.GameObjects.BaseObjects;
using RalvaVel.Core.SoundEngine;

namespace RalvaVel.GameObjects.Players
{
    /// <summary>
    /// Holds per-player state shared by local and remote players; Respawn casts to LocalPlayer
    /// whenever isLocal is true, so any player flagged local must be a LocalPlayer instance.
    /// </summary>
    public class BasePlayer : GameObject
    {
        #region Declarations
        
        /// <summary>
        /// Determines whether the player's voice can be heard in the room; uses the pull
        /// to talk mechanic.
        /// </summary>
        public bool VoiceEnable;

        /// <summary>
        /// The starting position of the player each time they respawn
        /// </summary>
        public Vector2 StartPosition;

        /// <summary>
        /// Who the player was last killed by, if the player is killed
        /// </summary>
        public byte KilledBy ;

        /// <summary>
        /// Bullet type which killed the player
        /// </summary>
        public BulletType DiedBy;

        /// <summary>
        /// Whether this player is local (you), or a nonlocal/remote player
        /// </summary>
        public bool isLocal;

        /// <summary>
        /// Set by Respawn and read through theRespawn; while true, further Respawn calls return
        /// early, Update skips the tag particle timers, and Draw and DrawHealth draw nothing.
        /// Nothing in this class clears it, so it is reset through theRespawn.
        /// </summary>
        private bool respawn;

        private GameManager.Team m_Team;
        /// <summary>
        /// Written directly by Initialize, bypassing the Health setter so no death particles fire
        /// there, and read by DrawHealth as the health bar width in pixels.
        /// </summary>
        private int m_Health;

        //Timer
        protected const float respawnTimerMax = 2f;
        public bool theRespawn
        {
            get { return respawn; }
            set { respawn = value; }
        }
        protected float respawnTimer = 0f;
        public bool Updated;

        #region Team

        /// <summary>
        /// Compared against the main player's team in Draw and passed to the class's collision
        /// category every frame; Red gets a red bar and name, any other team blue.
        /// </summary>
        public GameManager.Team Team
        {
            get { return m_Team; }
            set { m_Team = value; }
        }

        #endregion

        #region Health

        /// <summary>
        /// Every assignment of zero or less fires the Death emitter at the current Position,
        /// including repeated assignments while already dead; the stored value is not clamped.
        /// </summary>
        public int Health
        {
            get 
            {
                return m_Health;
            }

            set
            {
                m_Health = value;

                if(m_Health <= 0)
                {
                    Globals.g.ParticleManager.TriggerEmitter("Death", Position);
                }
            }
        }

        #endregion

        #region Body
        private BaseClass m_currentClass;

        public BaseClass CurrentClass
        {
            get { return m_currentClass; }
            set { m_currentClass = value; }
        }

        #endregion

        #region Movevector

        /// <summary>
        /// Tracks whether ArmRotation is currently mirrored for a left-facing sprite;
        /// ChangeDirection negates the rotation only when this flag changes, so repeated calls
        /// facing the same way do not flip the arm back and forth.
        /// </summary>
        private bool m_reverseArm;

        private float m_ArmRotation;
        public float ArmRotation
        {
            get { return m_ArmRotation; }
            set 
            {
                m_ArmRotation = value; 
            }
        }

        /// <summary>
        /// Fraction of the remaining angle Aim turns per call; Aim multiplies it by the absolute
        /// angle difference and caps the step at that difference.
        /// </summary>
        private float m_turnRate;
        public float TurnRate
        {
            get { return m_turnRate; }
            set { m_turnRate = value; }
        }


        /// <summary>
        /// Read by ChangeAnimation to decide whether the run animation plays reversed: a move sign
        /// opposite to the facing Direction means running backwards.
        /// </summary>
        private Vector2 m_MoveVector;
        public Vector2 MoveVector
        {
            get { return m_MoveVector; }
            set { m_MoveVector = value; }
        }


        /// <summary>
        /// Aim input direction; its X sign picks the facing side in ChangeDirection, and a purely
        /// vertical value (X zero) makes Update turn the arm to a fixed diagonal.
        /// </summary>
        private Vector2 m_ArmVector;
        public Vector2 ArmVector
        {
            get { return m_ArmVector; }
            set { m_ArmVector = value; }
        }
        #endregion

        #region PacketTimeStamp
        protected float m_PacketTimeStamp;
        public float PacketTimeStamp
        {
            get { return m_PacketTimeStamp; }
            set { m_PacketTimeStamp = value; }
        }
        #endregion

        #region Emitter

        /// <summary>
        /// Sound emitter for this player; Update keeps its position on the player each frame and
        /// Respawn passes it to the remote death sound.
        /// </summary>
        private IEmitter m_emitter;
        public IEmitter Emitter
        {
            get { return m_emitter; }
            set { m_emitter = value; }
        }

        #endregion

        #region Gamer

        private string m_Gamertag;
        public string GamerTag
        {
            get { return m_Gamertag; }
            set { m_Gamertag = value; }
        }

        /// <summary>
        /// Written into the class geoms' Tag by CreateBody, so the geoms carry this player's id.
        /// </summary>
        private byte m_GamerID;
        public byte GamerID
        {
            get { return m_GamerID; }
            set { m_GamerID = value; }
        }

        #endregion

        public bool createdShot;

        /// <summary>
        /// Recorded by Shoot before any early return, so it reflects the latest requested shot even
        /// when a Heavy only starts its tongue attack.
        /// </summary>
        public bool secondaryShot;

        public int Kills;

        public int Deaths;

        /// <summary>
        /// Defaults to 100; Respawn overwrites it with the requested health for local players only.
        /// </summary>
        protected int preHealth = 100;

        /// <summary>
        /// True when facing right; ChangeDirection keeps it in step with SpriteEffect and
        /// Direction.
        /// </summary>
        protected bool facing = true;
        #endregion

        #region Health ui

        private bool m_respawned;
        public bool Respawned
        {
            get { return m_respawned; }
            set { m_respawned = value; }
        }

        /// <summary>
        /// One rectangle reused for both health bar layers; DrawHealth rewrites its size and
        /// position before each of the two draws.
        /// </summary>
        Rectangle m_hpBar;
        protected Texture2D m_hpTexture;

        #endregion

        #region Honey/Bee tag

        /// <summary>
        /// The four tag flags and their emitter timers are protected; in this class the flags are
        /// only stored, while the timers are advanced by the Update methods for heal,
        /// invulnerability, honey and bee.
        /// </summary>
        protected bool m_HoneyTag;
        protected float m_HoneyEmitterTimer;
        public bool HoneyTag
        {
            get { return m_HoneyTag; }
            set{ m_HoneyTag = value; }
        }

        protected bool m_BeeTag;
        protected float m_BeeEmitterTimer;
        public bool BeeTag
        {
            get { return m_BeeTag; }
            set { m_BeeTag = value; }
        }

        protected bool m_HealTag;
        protected float m_healEmitterTimer;
        public bool HealTag
        {
            get { return m_HealTag; }
            set { m_HealTag = value; }
        }

        protected bool m_InvurnableTag;
        protected float m_InvurnableEmitterTimer;
        public bool InvurnableTag
        {
            get { return m_InvurnableTag; }
            set { m_InvurnableTag = value; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Stores only the identity; health, the bar texture and the bar rectangle are set in
        /// Initialize, and the class and its bodies come later through ChangeCurrentClass.
        /// </summary>
        public BasePlayer(byte gamerid, string gamertag)
        {
            GamerID = gamerid;
            GamerTag = gamertag;
        }

        #endregion

        #region Methods

        protected override void Initialize()
        {
            base.Initialize();

            // Health starts from the shared game stats value rather than the Respawn default of
            // 100.
            m_Health = Globals.g.gameStats.Health;
            m_hpTexture = Globals.g.Game.Content.Load<Texture2D>("Screen/blank");
            // Initial bar is 100 by 5 pixels, 100 pixels above the position; DrawHealth recomputes
            // its size and position before drawing.
            m_hpBar = new Rectangle((int)Position.X, (int)Position.Y - 100, 100, 5);
        }

        /// <summary>
        /// Updates the player, animation, body, and the arm
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Pushes the health to the audio engine's global "Health" variable every frame,
            // whether or not the player is local.
            Globals.g.Game.AudioManager.audioEngine.SetGlobalVariable("Health", Health);

            // Expects CurrentClass to be set before the first Update, since its body is read here.
            if(CurrentClass.theBody != null)
            {
                #region Update Body

                // The animation advances before the arm is aimed, and ClampRotation first brings
                // the stored angle back into -pi..pi so the Aim wrap and the per-class clamps
                // below start from a normalized value.
                CurrentClass.ClassAnimtation.Update(gameTime);
                ArmRotation = ClampRotation(ArmRotation);
               
                // Moved the aim code down here to make sure it's using the latest
                // Body position to aim it at.



                if (ArmVector.X == 0 && ArmVector.Y != 0)
                {
                     // A pure up or down input turns the arm toward a fixed diagonal about 41
                     // degrees from horizontal (atan of 0.65 over 0.75), except while a Heavy's
                     // tongue attack runs. In a flipped sprite the local angle is mirrored, so the
                     // up and down targets swap.
                     if (!(CurrentClass.ClassType == ClassType.Heavy && ((Heavy)CurrentClass).ToungeAttack))
                     {
                        if (SpriteEffect == SpriteEffects.None)
                        {
                            if (ArmVector.Y < 0)
                            {
                                // Example: target (.75, -.65) gives a desired angle of
                                // -atan2(-.65, .75), about 0.714 rad; from a rotation of 0 with
                                // TurnRate 0.1 the first step is 0.1 * 0.714, about 0.071 rad.
                                ArmRotation = Aim(ArmRotation, new Vector2(.75f, -.65f), TurnRate);
                            }
                            else if (ArmVector.Y > 0)
                            {
                                ArmRotation = Aim(ArmRotation, new Vector2(.75f, .65f), TurnRate);
                            }
                        }
                        else
                        {
                            if (ArmVector.Y < 0)
                            {
                                ArmRotation = Aim(ArmRotation, new Vector2(.75f, .65f), TurnRate);
                            }
                            else if (ArmVector.Y > 0)
                            {
                                ArmRotation = Aim(ArmRotation, new Vector2(.75f, -.65f), TurnRate);
                            }
                        }
                     }
                }

                //Giving character clamping angles for pitch
                if (CurrentClass.ClassType == ClassType.Medium)
                {
                    // Per-class pitch limits: Medium plus or minus 45 degrees, Heavy plus or minus
                    // 30 degrees. These clamps run after Aim, so whatever Aim returns is cut back
                    // to the class range.
                    ArmRotation = MathHelper.Clamp(ArmRotation, MathHelper.ToRadians(-45), MathHelper.ToRadians(45));
                }
                else if (CurrentClass.ClassType == ClassType.Heavy)
                {
                    ArmRotation = MathHelper.Clamp(ArmRotation, MathHelper.ToRadians(-30), MathHelper.ToRadians(30));
                }
                else if (CurrentClass.ClassType == ClassType.Light)
                {
                    // Light gets a one-sided range that depends on facing: when Direction.X is
                    // exactly 1 the arm stays between -45 degrees and 0, otherwise between 0 and
                    // 45 degrees.
                    if (Direction.X == 1)
                    {
                        ArmRotation = MathHelper.Clamp(ArmRotation, MathHelper.ToRadians(-45), 0);
                    }
                    else
                    {
                        ArmRotation = MathHelper.Clamp(ArmRotation, 0, MathHelper.ToRadians(45));
                    }
                }

                // The player's Position and Rotation follow the physics body, not the other way
                // round; the emitter, listener and everything drawn from Position use the body's
                // value from this frame.
                Position = CurrentClass.theBody.Position;
                Rotation = CurrentClass.theBody.Rotation;

                m_emitter.Position = Position;
                // The emulated 3D position is derived from Position.X only, as X plus cos(X) and X
                // plus sin(X); Y does not enter it.
                m_emitter.Emulated3DPosition = new Vector3(Position.X + (float)Math.Cos(Position.X), 0, Position.X + (float)Math.Sin(Position.X));

                // Only the local player moves the audio listener, so 3D sounds are heard relative
                // to this player's body.
                if (isLocal)
                {
                    Globals.g.Game.AudioManager.listener.Position = new Vector3(Position.X, Position.Y, 0);
                }

                #endregion

            }

            if(CurrentClass != null)
            {
                // Collision category is reapplied every frame from Team and isLocal, so a team
                // change takes effect on the next Update without rebuilding the class.
                CurrentClass.ChangeCollisionCategory(Team, isLocal);
                CurrentClass.Update(gameTime);

                // Status particle timers only advance while not respawning. The base versions do
                // not check the tag flags, so each of the four emits on its own timer every frame
                // this branch runs.
                if (!theRespawn)
                {
                    UpdateHeal(Globals.g.DeltaTime);
                    UpdateInvurnable(Globals.g.DeltaTime);
                    UpdateHoney(Globals.g.DeltaTime);
                    UpdateBee(Globals.g.DeltaTime);
                }
            }
        }

        /// <summary>
        /// Draws the health bar and name of players on the other team
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Only opposing players in multiplayer are drawn from here, and only while not
            // respawning; teammates, single player and respawning players draw nothing through
            // this method, body included, because CurrentClass.Draw is called inside DrawHealth.
            if (CurrentClass != null && (!theRespawn && Globals.g.GameType == GameType.MultiPlayer && Team != Globals.g.GameManager.Player.Team))
            {
                DrawHealth(gameTime);
            }
        }

        public void DrawHealth(GameTime gameTime)
        {
            if (CurrentClass != null && (!theRespawn))
            {
                // Default colors are a black outline and a blue fill for any team other than Red.
                Color teamHealthColor = Color.Black;
                Color teamColor = Color.CornflowerBlue;

                if (Team == GameManager.Team.Red)
                {
                    teamColor = Color.Red;
                }

                // The local player's own bar and name are drawn at alpha 96 of 255, roughly 38
                // percent opacity.
                if (isLocal)
                {
                    teamHealthColor = new Color(Color.Black,(byte)96);
                    teamColor = new Color(teamColor, (byte)96);
                }

                // The class itself is drawn here, so DrawHealth is also the path that renders the
                // player's body.
                CurrentClass.Draw(gameTime);


                // Draw this health bar
                m_hpBar.Width = m_Health;
                // Fill width is the raw health in pixels: 100 health gives a 100-pixel bar, 50
                // gives 50. Heavy bars sit 95 pixels above the position, others 65.
                m_hpBar.Height = 5;
                m_hpBar.X = (int)Position.X;
                if (CurrentClass.ClassType == ClassType.Heavy)
                {
                    m_hpBar.Y = (int)(Position.Y - 95);
                }
                else
                {
                    m_hpBar.Y = (int)(Position.Y - 65);
                }
                // The origin is half the rectangle's size, so the bar is centered on Position.X
                // rather than starting there; the same rectangle is also passed as the source area
                // of the blank texture.
                Globals.g.SpriteBatch.Draw(m_hpTexture, m_hpBar, m_hpBar, teamColor, 0.0f,
                       new Vector2(m_hpBar.Width * .5f, m_hpBar.Height * .5f), SpriteEffects.None, 0.0f);

                // Draw this health bar.
                m_hpBar.Width = m_Health + 2;
                // The outline is 2 pixels wider and 2 taller around the same center, leaving a
                // 1-pixel border, and is drawn at depth 0.00001 instead of 0 so it is ordered
                // apart from the fill.
                m_hpBar.Height = 7;
                Globals.g.SpriteBatch.Draw(m_hpTexture, m_hpBar, m_hpBar, teamHealthColor, 0.0f,
                       new Vector2(m_hpBar.Width * .5f, m_hpBar.Height * .5f), SpriteEffects.None, 0.00001f);
               
                // Vector offset for the following text.
                Vector2 offset;
                // Name text sits 20 pixels above the bar: Y minus 115 for Heavy, Y minus 85 for
                // others.
                if (CurrentClass.ClassType == ClassType.Heavy)
                {
                    offset = new Vector2(Position.X, Position.Y - 115);
                }
                else
                {
                    offset = new Vector2(Position.X, Position.Y - 85);
                }
                // Half the measured string size is used as the origin, so the name is centered on
                // the offset point.
                Vector2 measure = Globals.g.GameFont.MeasureString(GamerTag) * 0.5f;
                Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, GamerTag, offset, teamColor, 0.0f, measure, 1, SpriteEffects.None, 0);
                // A second copy one pixel down and to the right in the outline color, at a
                // different depth, gives the name a drop shadow.
                Globals.g.SpriteBatch.DrawString(Globals.g.GameFont, GamerTag, offset + Vector2.One, teamHealthColor, 0.0f, measure, 1, SpriteEffects.None, 0.001f);
            }
        }

        #region Public Member Functions

        /// <summary>
        /// Rotates the arms and aim them to the target vector
        /// </summary>
        /// <param name="rotation"></param>
        /// <param name="target"></param>
        /// <param name="turnRate"></param>
        /// <returns></returns>
        public float Aim(float rotation, Vector2 target, float turnRate)
        {
            // A zero target has no direction, so the current rotation is returned unchanged.
            if (target == Vector2.Zero)
                return rotation;

            //Compute desired angle
            float desAngle = -(float)Math.Atan2(target.Y, target.X);
            //Compute difference
            float difference = rotation - desAngle;

            //Wrap the difference into -pi..pi so rotation values
            //that are out of bounds can be handled
            for (; difference > (float)Math.PI; difference -= (float)Math.PI * 2f) { }
            // Wrapping keeps the arm on the shorter way round: a raw difference of 5 rad becomes 5
            // minus 2pi, about -1.28 rad.
            for (; difference < -(float)Math.PI; difference += (float)Math.PI * 2f) { }

            //Update rotation based on how far off we are and how fast we can turn
            turnRate *= Math.Abs(difference);
            // The step is turnRate times the remaining angle, capped at that angle so it never
            // overshoots; with turnRate 0.1 and 1 rad left the arm turns 0.1 rad, with 0.2 rad
            // left only 0.02 rad, so it slows as it closes in.
            if (difference < 0)
            {
                rotation += MathHelper.Min(turnRate, -difference);
            }
            else
            {
                rotation -= MathHelper.Min(turnRate, difference);
            }

            // The result is not wrapped here; Update runs ClampRotation on ArmRotation at the
            // start of the next frame.
            return rotation;
        }


        /// <summary>
        /// Respawn the player. put the player at the dest position and ignore gravity
        /// </summary>
        /// <param name="position"></param>
        public void Respawn(Vector2 position)
        {
            // Defaults the respawn health to 100, which only ends up in preHealth for a local
            // player.
            Respawn(position, 100);
        }

        public void Respawn(Vector2 position, int health)
        {
            // Does nothing without a class, and a second call while the respawn flag is still set
            // is ignored, so the freeze below runs once per respawn cycle.
            if (CurrentClass == null)
                return;
            
            if (respawn)
                return;

            respawn = true;

            


            // Each body has its velocity, force and impulse zeroed before being moved, so it
            // arrives at the spawn point at rest; gravity is turned off to hold it there until
            // RespawnBody turns it back on.
            CurrentClass.theBody.LinearVelocity = Vector2.Zero;
            CurrentClass.theBody.ClearForce();
            CurrentClass.theBody.ClearImpulse();
            CurrentClass.theBody.Position = position;
            CurrentClass.theBody.IgnoreGravity = true;

            // segwayBody and feetBody are reset for remote players too, so both bodies must exist
            // on any class that respawns.
            CurrentClass.segwayBody.LinearVelocity = Vector2.Zero;
            CurrentClass.segwayBody.ClearForce();
            CurrentClass.segwayBody.ClearImpulse();
            CurrentClass.segwayBody.Position = position;
            CurrentClass.segwayBody.IgnoreGravity = true;

            // The segway's spin is cleared here; the angular velocity of the other two bodies is
            // not touched.
            CurrentClass.segwayBody.AngularVelocity = 0.0f;

            CurrentClass.feetBody.LinearVelocity = Vector2.Zero;
            CurrentClass.feetBody.ClearForce();
            CurrentClass.feetBody.ClearImpulse();
            CurrentClass.feetBody.Position = position;
            CurrentClass.feetBody.IgnoreGravity = true;


            // These casts require a local player to be a LocalPlayer instance, otherwise they
            // throw InvalidCastException; its power-up tags are cleared on respawn.
            if (isLocal)
            {
                ((LocalPlayer)this).tag_Honey = false;
                ((LocalPlayer)this).tag_Bee = false;
                ((LocalPlayer)this).tag_Heal = false;


                // A Light stops firing and leaves any glide it was in, so it does not respawn
                // mid-flight.
                if (CurrentClass.ClassType == ClassType.Light)
                {
                    ((Light)CurrentClass).Firing = false;
                    if (((Light)CurrentClass).GlideFly)
                        ((Light)CurrentClass).EndGlide();
                }
                CurrentClass.theBody.LinearVelocity = Vector2.Zero;
                // The requested health is kept in preHealth; Health itself is not changed here.
                preHealth = health;  
            }
            else
            {
                // Remote deaths play the death sound of the player's class.
                Globals.g.Game.AudioCaller.SFX_3D_PlayerDeath(CurrentClass.ClassType, Emitter);
            }
        }

        /// <summary>
        /// Create body for the player
        /// </summary>
        /// <param name="startposition"></param>
        public virtual void CreateBody(Vector2 startposition)
        {

            // The class builds its bodies and geoms at the given start position; the main geom's
            // Tag is then set to GamerID, so code holding that geom can read the owning player's
            // id.
            CurrentClass.Initialize(isLocal, startposition);
            CurrentClass.theGeom.Tag = GamerID;

            // Only local players get the segway and feet geoms tagged, matching ChangeClass, which
            // removes those objects only for local players.
            if(isLocal)
            {
                CurrentClass.segwayGeom.Tag = GamerID;
                CurrentClass.feetGeom.Tag = GamerID;
            }
        }

        /// <summary>
        /// Respawn the body of the player. Let gravity act on the bodies again
        /// </summary>
        /// <param name="pos"></param>
        public void RespawnBody(Vector2 pos)
        {

            // Undoes the gravity freeze that Respawn put on all three bodies; the respawn flag is
            // left as it is.
            CurrentClass.theBody.IgnoreGravity = false;

            CurrentClass.segwayBody.IgnoreGravity = false;

            CurrentClass.feetBody.IgnoreGravity = false;
        }

        /// <summary>
        /// Clamp the rotation to convert rotation from -pi and pi
        /// </summary>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public float ClampRotation(float rotation)
        {
            // A single wrap in each direction: 4.0 becomes 4.0 minus 2pi, about -2.28, and -3.5
            // becomes about 2.78. Inputs more than one full turn outside -pi..pi come back still
            // outside it.
            if (rotation >= Math.PI)
            {
                rotation -= MathHelper.TwoPi;
            }
            if (rotation < -Math.PI)
            {
                rotation += MathHelper.TwoPi;
            }
            return rotation;
        }

        /// <summary>
        /// upon shooting, create a bullet for the current class and add it to the bullet list. 
        /// </summary>
        /// <param name="position"></param>
        /// <param name="direction"></param>
        /// <param name="Secondary"></param>
        public void Shoot(Vector2 position, Vector2 direction, bool Secondary)
        {
            secondaryShot = Secondary;

            if (CurrentClass != null)
            {
                // A Heavy has no secondary bullet: a secondary shot starts its tongue attack
                // instead, and while that attack runs no shot of either kind fires. Heavy
                // therefore reaches the bullet code below only for primary fire.
                if (CurrentClass.ClassType == ClassType.Heavy)
                {
                    if (((Heavy)CurrentClass).ToungeAttack)
                    {
                        return;
                    }
                    else
                    {
                        if (Secondary)
                        {
                            ((Heavy)CurrentClass).ToungeAttack = true;
                            return;
                        }
                    }
                }
            }

            // The base angle is plus or minus pi/2 from the sign of direction.X; rotating the
            // default (0, -1) by pi/2 gives (1, 0) and by -pi/2 gives (-1, 0), so the shot starts
            // level toward that side. A direction.X of 0 counts as right.
            float angle = 0;

            if (direction.X < 0)
            {
                angle = -MathHelper.PiOver2;
            }
            else
            {
                angle = MathHelper.PiOver2;
            }

            Vector2 pos = Vector2.Zero;
            Vector2 dir = Vector2.Zero;
            Vector2 defaultDir = new Vector2(0, -1);

            bool isFlying = false;

            // A Light counts as flying while gliding or while its animation is in the Fly state;
            // this changes both the direction tweak and the spawn point below.
            if (CurrentClass.ClassType == ClassType.Light)
            {
                if (((Light)CurrentClass).GlideFly || CurrentClass.ClassAnimtation.State == AnimationState.Fly)
                    isFlying = true;

                // Light primary fire ignores ArmRotation and always starts level; its spread comes
                // from the BulletsFired table below.
                if (Secondary == false)
                {
                        Matrix aimMat = Matrix.CreateRotationZ(angle);
                        dir = Vector2.Transform(defaultDir, aimMat);
                }
                else
                {
                    Matrix aimMat;
                    // Light secondary fire follows the arm except while gliding, where it starts
                    // level like primary fire.
                    if (((Light)CurrentClass).GlideFly == false)
                    {
                        aimMat = Matrix.CreateRotationZ(ArmRotation + angle);
                    }
                    else
                    {
                        aimMat = Matrix.CreateRotationZ(angle);
                    }

                    dir = Vector2.Transform(defaultDir, aimMat);
                }
            }
            else
            {
                // Medium and Heavy shots follow the arm: ArmRotation is added to the side angle,
                // so facing right with ArmRotation 0.3 rotates (0, -1) by pi/2 + 0.3, giving about
                // (0.955, 0.296).
                Matrix aimMat = Matrix.CreateRotationZ(ArmRotation + angle);
                dir = Vector2.Transform(defaultDir, aimMat);
            }

            if (CurrentClass.ClassType == ClassType.Heavy)
            {
                // Heavy's spawn point starts from a root 35 units along the default direction
                // rotated by ArmRotation plus 165 degrees, added to the body position and the
                // animation's arm offset, then pushed 145 units along the shot direction.
                Matrix mattongue = Matrix.CreateRotationZ(ArmRotation + MathHelper.ToRadians(165));
                Vector2 rootPos = Vector2.Transform(defaultDir, mattongue);

                rootPos *= 35;

                Vector2 rootposition = CurrentClass.theBody.Position + CurrentClass.ClassAnimtation.ArmOffest + rootPos;

                rootposition += (dir * 145);

                pos = rootposition;
            }
            else
            {
                if (CurrentClass.ClassType == ClassType.Light)
                {
                    // Light secondary fire bends the direction by subtracting a Y amount and
                    // renormalizing: on foot NutsFired 0 to 3 picks 0.2, 0.4, 0.5 or 0.1, any
                    // other count 0.4, and in flight it is a fixed 0.4. Example: (1, 0) minus (0,
                    // 0.2) normalizes to about (0.981, -0.196).
                    if (Secondary)
                    {
                        if(isFlying)
                        {
                            dir -= new Vector2(0, 0.4f);
                            dir = Vector2.Normalize(dir);
                        }
                        else
                        {
                            switch (((Light)CurrentClass).NutsFired)
                            {
                                case 0:
                                    dir -= new Vector2(0, 0.2f);
                                    dir = Vector2.Normalize(dir);
                                    break;
                                case 1:
                                    dir -= new Vector2(0, 0.4f);
                                    dir = Vector2.Normalize(dir);
                                    break;
                                case 2:
                                    dir -= new Vector2(0, 0.5f);
                                    dir = Vector2.Normalize(dir);
                                    break;
                                case 3:
                                    dir -= new Vector2(0, 0.1f);
                                    dir = Vector2.Normalize(dir);
                                    break;
                                default:
                                    dir -= new Vector2(0, 0.4f);
                                    dir = Vector2.Normalize(dir);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Light primary fire adds 0.4 in Y while flying; on foot BulletsFired 0 to
                        // 4 nudges Y by +0.05, -0.05, +0.02, -0.1 and 0, and any other count
                        // leaves the level direction as it is.
                        if (isFlying)
                        {
                            dir += new Vector2(0, 0.4f);
                             dir = Vector2.Normalize(dir);
                        }
                        else
                        {
                            switch (((Light)CurrentClass).BulletsFired)
                            {
                                case 0:
                                    dir += new Vector2(0, 0.05f);
                                    dir = Vector2.Normalize(dir);
                                    break;
                                case 1:
                                    dir -= new Vector2(0, 0.05f);
                                    dir = Vector2.Normalize(dir);
                                    break;
                                case 2:
                                    dir += new Vector2(0, 0.02f);
                                    dir = Vector2.Normalize(dir);
                                    break;
                                case 3:
                                    dir -= new Vector2(0, 0.1f);
                                    dir = Vector2.Normalize(dir);
                                    break;
                                case 4:
                                    dir -= new Vector2(0, 0.0f);
                                    dir = Vector2.Normalize(dir);
                                    break;
                            }
                        }
                    }
                }

                if (CurrentClass.ClassType == ClassType.Light)
                {
                    if (Secondary == false)
                    {
                        // Light primary fire spawns 15 units to the side opposite the facing sign
                        // and 5 in +Y, then 60 along the shot; facing right from (100, 100) with
                        // dir (1, 0) gives (85, 105) plus (60, 0), which is (145, 105).
                        if (Direction.X < 0)
                        {
                            pos = position + new Vector2(15, 5);
                        }
                        else
                        {
                            pos = position + new Vector2(-15, 5);
                        }

                        pos +=  (dir * 60);
                    }
                    else
                    {
                        // Light secondary fire spawns 60 units in +Y from the given position when
                        // flying, 13 on foot, then 60 along the shot direction.
                        if (isFlying)
                        {
                            pos = position + new Vector2(0, 60);
                            pos += (dir * 60);
                        }
                        else
                        {
                            pos = position + new Vector2(0, 13);
                            pos += (dir * 60);
                        }
                    }
                }
                else
                {
                    // Medium spawns 13 units in +Y from the given position and 60 along the shot
                    // direction.
                    pos = position + new Vector2(0, 13);
                    pos += (dir * 60);
                }
            }

            // Primary fire: Light shoots Seeds, Medium Honey, Heavy Greaned. Multiplayer bullets
            // take the current shared bullet id; single-player bullets all use id 0 and go to the
            // single-player manager's list.
            if (Secondary == false)
            {
                if (Globals.g.GameType == GameType.MultiPlayer)
                {
                    if (CurrentClass.ClassType == ClassType.Light)
                    {
                        // The id is cast to byte, so it has to stay within 0 to 255; the host's
                        // wrap below keeps it there.
                        Globals.g.GameManager.Bullets.Add(new Seeds((byte)Globals.g.GameManager.CurrentBulletID, 6, pos, dir, this, isFlying));
                    }
                    else if (CurrentClass.ClassType == ClassType.Medium)
                    {
                        Globals.g.GameManager.Bullets.Add(new Honey((byte)Globals.g.GameManager.CurrentBulletID, 6, pos, dir, this, ArmRotation));
                    }
                    else if (CurrentClass.ClassType == ClassType.Heavy)
                    {
                        Globals.g.GameManager.Bullets.Add(new Greaned((byte)Globals.g.GameManager.CurrentBulletID, 6, pos, dir, this));
                    }
                }
                else if (Globals.g.GameType == GameType.SinglePlayer)
                {
                    if (CurrentClass.ClassType == ClassType.Light)
                    {
                        Globals.g.spManager.Bullets.Add(new Seeds(0, 6, pos, dir, this, isFlying));
                    }
                    else if (CurrentClass.ClassType == ClassType.Medium)
                    {
                        Globals.g.spManager.Bullets.Add(new Honey(0, 6, pos, dir, this, ArmRotation));
                    }
                    else if (CurrentClass.ClassType == ClassType.Heavy)
                    {
                        Globals.g.spManager.Bullets.Add(new Greaned(0, 6, pos, dir, this));
                    }
                }
            }
            else
            {
                // Secondary fire: Light shoots Nuts and Medium Bees; Heavy never gets here because
                // of the early return above.
                if (Globals.g.GameType == GameType.MultiPlayer)
                {
                    if (CurrentClass.ClassType == ClassType.Light)
                    {
                        Globals.g.GameManager.Bullets.Add(new Nuts((byte)Globals.g.GameManager.CurrentBulletID, 6, pos, dir, this, isFlying));
                    }
                    else if (CurrentClass.ClassType == ClassType.Medium)
                    {
                        Globals.g.GameManager.Bullets.Add(new Bees((byte)Globals.g.GameManager.CurrentBulletID, 30, pos, dir, this));
                    }
                }
                else if (Globals.g.GameType == GameType.SinglePlayer)
                {
                    if (CurrentClass.ClassType == ClassType.Light)
                    {
                        Globals.g.spManager.Bullets.Add(new Nuts(0, 6, pos, dir, this, isFlying));
                    }
                    else if (CurrentClass.ClassType == ClassType.Medium)
                    {
                        Globals.g.spManager.Bullets.Add(new Bees(0, 30, pos, dir, this));
                    }
                }
            }

            // Only the host advances the shared id after each shot: it counts up to 255 and then
            // goes back to 1, so the wrap never produces 0 again.
            if (Globals.g.GameType == GameType.MultiPlayer && Globals.g.GameManager.Session.IsHost == true)
            {
                Globals.g.GameManager.CurrentBulletID += 1;
                if (Globals.g.GameManager.CurrentBulletID > 255)
                {
                    Globals.g.GameManager.CurrentBulletID = 1;
                }
            }

        }

        /// <summary>
        /// ChangeDirection
        /// </summary>
        public virtual void ChangeDirection()
        {
            // While a Light glides, facing follows the glide direction instead of ArmVector; a
            // glide direction of exactly zero, or on foot an ArmVector.X of zero, leaves facing
            // unchanged.
            if (CurrentClass != null && CurrentClass.ClassType == ClassType.Light && ((Light)CurrentClass).GlideFly)
            {
                if (((Light)CurrentClass).GlidingDirection < 0.0f)
                {
                    facing = false;
                    SpriteEffect = SpriteEffects.FlipHorizontally;
                    CurrentClass.ClassAnimtation.ChangeBodyDirection(false);
                    Direction = new Vector2(-1, 0);
                    CurrentClass.Direction = Direction;
                    // When turning left the arm angle is negated once to mirror it into the
                    // flipped sprite, then aimed at -ArmVector, the input mirrored to match; an
                    // ArmVector of (-1, 0) becomes (1, 0), a target angle of 0, so the arm levels
                    // out.
                    if (m_reverseArm == false)
                    {
                        ArmRotation = -ArmRotation;
                        m_reverseArm = true;
                    }
                    ArmRotation = Aim(ArmRotation, -ArmVector, TurnRate);
                }
                else if (((Light)CurrentClass).GlidingDirection > 0.0f)
                {
                    facing = true;
                    SpriteEffect = SpriteEffects.None;
                    CurrentClass.ClassAnimtation.ChangeBodyDirection(true);
                    Direction = new Vector2(1, 0);
                    CurrentClass.Direction = Direction;
                    if (m_reverseArm == true)
                    {
                        ArmRotation = -ArmRotation;
                        m_reverseArm = false;
                    }
                    ArmRotation = Aim(ArmRotation, ArmVector, TurnRate);
                }
            }
            else
            {
                // Without a glide, the sign of ArmVector.X picks the side, with the same
                // mirror-then-aim steps as the glide branch.
                if (ArmVector.X < 0)
                {
                    facing = false;
                    SpriteEffect = SpriteEffects.FlipHorizontally;
                    CurrentClass.ClassAnimtation.ChangeBodyDirection(false);
                    Direction = new Vector2(-1, 0);
                    CurrentClass.Direction = Direction;
                    if (m_reverseArm == false)
                    {
                        ArmRotation = -ArmRotation;
                        m_reverseArm = true;
                    }
                    ArmRotation = Aim(ArmRotation, -ArmVector, TurnRate);
                }
                else if (ArmVector.X > 0)
                {
                    facing = true;
                    SpriteEffect = SpriteEffects.None;
                    CurrentClass.ClassAnimtation.ChangeBodyDirection(true);
                    Direction = new Vector2(1, 0);
                    CurrentClass.Direction = Direction;
                    if (m_reverseArm == true)
                    {
                        ArmRotation = -ArmRotation;
                        m_reverseArm = false;
                    }
                    ArmRotation = Aim(ArmRotation, ArmVector, TurnRate);
                }
            }
        }

        /// <summary>
        /// ChangeDirection
        /// </summary>
        public virtual void ChangeDirection(bool right)
        {
            // Same turning steps as the parameterless overload, but the side comes from the
            // argument rather than from input, so a caller can force the facing.
            if (right == false)
            {
                facing = false;
                SpriteEffect = SpriteEffects.FlipHorizontally;
                CurrentClass.ClassAnimtation.ChangeBodyDirection(false);
                Direction = new Vector2(-1, 0);
                CurrentClass.Direction = Direction;
                if (m_reverseArm == false)
                {
                    ArmRotation = -ArmRotation;
                    m_reverseArm = true;
                }
                ArmRotation = Aim(ArmRotation, -ArmVector, TurnRate);
            }
            else if (right == true)
            {
                facing = true;
                SpriteEffect = SpriteEffects.None;
                CurrentClass.ClassAnimtation.ChangeBodyDirection(true);
                Direction = new Vector2(1, 0);
                CurrentClass.Direction = Direction;
                if (m_reverseArm == true)
                {
                    ArmRotation = -ArmRotation;
                    m_reverseArm = false;
                }
                ArmRotation = Aim(ArmRotation, ArmVector, TurnRate);
            }
        }

        /// <summary>
        /// ChangeAnimation to default
        /// </summary>
        public virtual void ChangeAnimation(AnimationState state)
        {
            // The previous state is saved before the new one plays, so the tongue case can tell a
            // fresh request from a repeated one.
            CurrentClass.ClassAnimtation.PrevState = CurrentClass.ClassAnimtation.State;

            switch (state)
            {
                case AnimationState.Idle:
                    CurrentClass.ClassAnimtation.PlayAnimation("idle", false, false);
                    break;
                case AnimationState.Run:

                    // Run plays reversed when the move sign disagrees with facing; moving left
                    // (MoveVector.X -1) while facing right (Direction.X 1) plays the run
                    // backwards.
                    bool flip = false;

                    if (MoveVector.X < 0 && Direction.X > 0)
                    {
                        flip = true;
                    }
                    else if (MoveVector.X > 0 && Direction.X < 0)
                    {
                        flip = true;
                    }
                    CurrentClass.ClassAnimtation.PlayAnimation("run", false, flip);
                    break;
                case AnimationState.Jump:
                    CurrentClass.ClassAnimtation.Jump();
                    break;
                case AnimationState.Fall:
                    CurrentClass.ClassAnimtation.Fall();
                    break;
                // Flying animations exist only for Light and the tongue only for Heavy; for other
                // classes these states change nothing except PrevState.
                case AnimationState.BeginFly:
                    if (CurrentClass.ClassType == ClassType.Light)
                        CurrentClass.ClassAnimtation.BeginFly();
                    break;
                case AnimationState.Fly:
                    if (CurrentClass.ClassType == ClassType.Light)
                        CurrentClass.ClassAnimtation.Fly();
                    break;
                case AnimationState.Tounge:
                    if (CurrentClass.ClassType == ClassType.Heavy)
                    {
                        // The tongue animation starts only when the state saved above is not
                        // already Tounge, so repeated requests do not restart it.
                        if (CurrentClass.ClassAnimtation.PrevState != AnimationState.Tounge)
                        {
                            CurrentClass.ClassAnimtation.ToungeAttack();
                        }
                    }
                    break;
                // The shooting and end-fly states have no handling here and leave the current
                // animation playing.
                case AnimationState.EndFly:
                    break;
                case AnimationState.IdleShoot:
                    break;
                case AnimationState.RunShoot:
                    break;
                case AnimationState.FlyShoot:
                    break;
                case AnimationState.BeginFlyShoot:
                    break;
                case AnimationState.JumpShoot:
                    break;
                case AnimationState.FallShoot:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ChangeClass
        /// </summary>
        public virtual void ChangeCurrentClass(int classtype, int theHead)
        {
            // Without a class one is always built; with a class, a rebuild happens only when the
            // id differs.
            if (CurrentClass == null)
            {
                ChangeClass(classtype, theHead);
            }
            else
            {
                // Choosing the same class keeps the existing bodies. Only a Medium then reloads
                // its animation when the head changes. Class ids are the ClassType plus one.
                if ((int)CurrentClass.ClassType + 1 != classtype)
                {
                    ChangeClass(classtype, theHead);
                }
            }

            if (CurrentClass.ClassType == ClassType.Medium)
            {
                if (theHead != CurrentClass.Head)
                {
                    ((Medium)CurrentClass).reloadAnimation(theHead);
                    // Head is updated after the reload, so a later call with the same head skips
                    // it.
                    CurrentClass.Head = theHead;
                }
            }
        }

        private void ChangeClass(int classtype, int theHead)
        {
            // The feedback text gets a class name for ids 1 to 3; the default Medium branch adds
            // none, so the message then ends after "changed class to ".
            string feedBackText = "changed class to ";
            // The old class's physics objects are removed when there is one; on the null path of
            // ChangeCurrentClass there is nothing to remove.
            if (CurrentClass != null)
            {
                // The joint is removed before the bodies and geoms; the segway and feet objects
                // are removed only for local players, matching CreateBody, which tags them only
                // then.
                Globals.g.PhysicSimulator.Remove(CurrentClass.angleJoint);
                Globals.g.PhysicSimulator.Remove(CurrentClass.theBody);
                Globals.g.PhysicSimulator.Remove(CurrentClass.theGeom);
                if (isLocal)
                {
                    Globals.g.PhysicSimulator.Remove(CurrentClass.segwayBody);
                    Globals.g.PhysicSimulator.Remove(CurrentClass.segwayGeom);
                    Globals.g.PhysicSimulator.Remove(CurrentClass.feetBody);
                    Globals.g.PhysicSimulator.Remove(CurrentClass.feetGeom);
                }
            }

            CurrentClass = null;
            // Ids 1, 2 and 3 build Light, Medium and Heavy with the chosen head; any other id
            // falls back to Medium.
            switch (classtype)
            {
                case 1:
                    CurrentClass = new Light(theHead);
                    feedBackText += "Squirell";
                    break;
                case 2:
                    CurrentClass = new Medium(theHead);
                    feedBackText += "Bear";
                    break;
                case 3:
                    CurrentClass = new Heavy(theHead);
                    feedBackText += "Tiger";
                    break;
                default:
                    CurrentClass = new Medium(theHead);
                    break;
            }

            // Only remote class changes are announced in the session feedback list.
            if (!isLocal)
            {
                Globals.g.GameManager.FeedBackList.Add(new SessionFeedback(GamerTag, feedBackText, Color.White));
            }

            // The new class is always built at StartPosition, not at the player's current
            // position, and Owner is assigned only after its Initialize has run through
            // CreateBody.
            CreateBody(StartPosition);
            
            CurrentClass.Owner = this;
        }

        protected virtual void UpdateHeal(float dt)
        {
             // Update emitter timer.
            m_healEmitterTimer += dt;
            // Resetting to 0 drops any overshoot; at 60 fps (dt about 0.0167) this fires about
            // every 12 frames and plays the heal sound with each burst.
            if (m_healEmitterTimer >= .2)
            {
                Globals.g.ParticleManager.TriggerEmitter("Heal", Position);
                Globals.g.Game.AudioCaller.SFX_Power_Heal(StateController.start); 
                m_healEmitterTimer = 0f;
            }
        }

        protected virtual void UpdateInvurnable(float dt)
        {
            m_InvurnableEmitterTimer += dt;
            // At 60 fps the 0.03 threshold is crossed every second frame; the burst is placed at
            // Position plus the class's particle offset.
            if (m_InvurnableEmitterTimer >= .03)
            {
                m_InvurnableEmitterTimer = 0.0f;
                Globals.g.ParticleManager.TriggerEmitter("Invurnable", Position + CurrentClass.ParticleOffset);
            }
        }

        protected virtual void UpdateHoney(float dt)
        {
            // Update emitter timer
            m_HoneyEmitterTimer += dt;
            // The Honey emitter fires about every 0.01 seconds.
            if (m_HoneyEmitterTimer >= .01f)
            {
                // At 60 fps every frame's dt is above 0.01, so Honey particles fire every frame;
                // at 120 fps they fire every second frame.
                m_HoneyEmitterTimer = 0.0f;
                Globals.g.ParticleManager.TriggerEmitter("Honey", Position);
            }
        }

        protected virtual void UpdateBee(float dt)
        {
            // Update emitter timer
            m_BeeEmitterTimer += dt;
            // At 60 fps a dt of about 0.0167 already exceeds 0.015, so Bee particles also fire
            // every frame; at 120 fps (dt about 0.0083) they fire every second frame.
            if (m_BeeEmitterTimer >= .015f)
            {
                m_BeeEmitterTimer = 0.0f;
                Globals.g.ParticleManager.TriggerEmitter("Bee", Position);
            }
        }

        #endregion
        #endregion
    }
}
