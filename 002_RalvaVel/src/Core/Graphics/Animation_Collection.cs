/*
 * Loads and drives the layered sprite animations for one player character: head, body, hand (gun)
 * and feet, plus a tongue for class 3. The constructor picks a texture set by Class (1, 2 or 3)
 * from the game's content manager and starts the gun on the hand control. Callers change pose
 * through PlayAnimation, Jump, Fall, BeginFly, Fly, QuitFly, Land and the attack methods, which
 * swap the animations held by four AnimationControl objects and set State plus private jump, fall
 * and fly flags. Update advances the controls each frame, and Draw renders them at stacked layer
 * depths, with a jump or fall leg texture replacing the feet animation while those flags are set.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace RalvaVel.Core.Graphics
{
    /// <summary>
    /// Holds one character's animation set and the controls that play it; an instance keeps one
    /// Class for its lifetime because Class has no setter.
    /// </summary>
    public class Animation_Collection
    {
        /// <summary>
        /// Set by ToungeUpdate and cleared by StopTounge; Draw renders the tongue only while it is
        /// true.
        /// </summary>
        bool m_toungeAtk = false;
        public bool ToungeAtk
        {
            get { return m_toungeAtk; }
            set { m_toungeAtk = value; }
        }
        /// <summary>
        /// Base depth for Draw; each part is drawn a fixed 0.0001 step above it.
        /// </summary>
        float m_BaseLayer = 0;
        public float BaseLayer
        {
            get { return m_BaseLayer; }
            set { m_BaseLayer = value; }
        }

        /// <summary>
        /// Current pose, written by the pose methods; PlayAnimation and Update both treat
        /// AnimationState.Tounge specially, and SqurrielAttack picks its shoot pose from it.
        /// </summary>
        AnimationState m_State = AnimationState.Idle;
        public AnimationState State
        {
            get { return m_State; }
            set { m_State = value; }
        }

        AnimationState m_PrevState = AnimationState.Idle;
        public AnimationState PrevState
        {
            get { return m_PrevState; }
            set { m_PrevState = value; }
        }

        /// <summary>
        /// Set only by the constructor: 1, 2 and 3 each load a different texture set, and Jump,
        /// Fall and ChangeBodyDirection treat 3 apart from the rest.
        /// </summary>
        int m_Class = 0;
        public int Class
        {
            get { return m_Class; }
        }

        /// <summary>
        /// Single leg textures that Draw renders whole in place of the feet animation while jumping
        /// or falling.
        /// </summary>
        Texture2D m_jumping;
        Texture2D m_falling;
        /// <summary>
        /// Jump and Fall each set one of these and clear the other; idle, run, BeginFly, QuitFly
        /// and Land clear both.
        /// </summary>
        bool m_jump;
        bool m_fall;
        /// <summary>
        /// Set by BeginFly and cleared only by QuitFly; while set, Jump and Fall do nothing and
        /// Draw skips the hand.
        /// </summary>
        bool m_fly;
        /// <summary>
        /// When true, Draw skips the head.
        /// </summary>
        bool m_options;
        public bool Options
        {
            get { return m_options; }
            set { m_options = value; }
        }

        /// <summary>
        /// Added to the draw position of the hand; the constructor sets it per class and
        /// ChangeBodyDirection mirrors its X for class 3.
        /// </summary>
        Vector2 m_ArmOffest;
        public Vector2 ArmOffest
        {
            get { return m_ArmOffest; }
            set { m_ArmOffest = value; }
        }

        /// <summary>
        /// Set only for class 3; Draw uses it as the tongue's position.
        /// </summary>
        Vector2 m_ToungeOffset;
        public Vector2 ToungeOffset
        {
            get { return m_ToungeOffset; }
            set { m_ToungeOffset = value; }
        }
        /// <summary>
        /// Gets the origin for positioning the gun
        /// </summary>
        public Vector2 WeaponOrigion
        {
            // Reads the gun animation itself, not whatever the hand control is showing, and needs
            // one of the constructor's class branches to have assigned m_animAtk.
            get { return m_animAtk.Origin; }
        }

        #region animation controlls

        /// <summary>
        /// The four controls are created in the constructor for every class and each plays one body
        /// part; the pose methods swap which Animation each one holds.
        /// </summary>
        AnimationControl m_animHeadControl;
        public AnimationControl Animation_Head_Control
        {
            get { return m_animHeadControl; }
            set { m_animHeadControl = value; }
        }

        AnimationControl m_animBodyControl;
        public AnimationControl Animation_Body_Control
        {
            get { return m_animBodyControl; }
            set { m_animBodyControl = value; }
        }

        AnimationControl m_animHandControl;
        public AnimationControl Animation_Hand_Control
        {
            get { return m_animHandControl; }
            set { m_animHandControl = value; }
        }

        AnimationControl m_animFeetControl;
        public AnimationControl Animation_Feet_Control
        {
            get { return m_animFeetControl; }
            set { m_animFeetControl = value; }
        }

        #endregion

        #region animations
        /// <summary>
        /// Tiger tongue animation
        /// </summary>
        Animation m_animTigerTounge;
        public Animation Animation_TigerTounge
        {
            get { return m_animTigerTounge; }
            set { m_animTigerTounge = value; }
        }
        /// <summary>
        /// Created only for class 3; ToungeUpdate writes its frame directly because Update never
        /// advances it.
        /// </summary>
        AnimationControl m_ToungeControl;
        public AnimationControl ToungeControl
        {
            get { return m_ToungeControl; }
            set { m_ToungeControl = value; }
        }
        /// <summary>
        /// Hand image shown during the tongue attack in place of the gun; ToungeUpdate recognises
        /// it on the hand control by its name "ToungeAttack".
        /// </summary>
        Animation m_animTigerHandTounge;
        public Animation Animation_TigerHandTounge
        {
            get { return m_animTigerHandTounge; }
            set { m_animTigerHandTounge = value; }
        }
        /// <summary>
        /// Gun atk animation
        /// </summary>
        Animation m_animAtk;
        public Animation Animation_Attack
        {
            get { return m_animAtk; }
            set { m_animAtk = value; }
        }
        /// <summary>
        /// The idle animation for the head
        /// </summary>
        Animation m_animIdleHead;
        public Animation Animation_Idle_Head
        {
            get { return m_animIdleHead; }
            set { m_animIdleHead = value; }
        }
        /// <summary>
        /// The idle animation for the body
        /// </summary>
        Animation m_animIdleBody;
        public Animation Animation_Idle_Body_Left
        {
            get { return m_animIdleBody; }
            set { m_animIdleBody = value; }
        }
        /// <summary>
        /// The idle animation for the feet
        /// </summary>
        Animation m_animIdleFeet;
        public Animation Animation_Idle_Feet
        {
            get { return m_animIdleFeet; }
            set { m_animIdleFeet = value; }
        }
        /// <summary>
        /// The run animation for the head
        /// </summary>
        Animation m_animRunHead;
        public Animation Animation_Run_Head
        {
            get { return m_animRunHead; }
            set { m_animRunHead = value; }
        }
        /// <summary>
        /// The run animation for the body
        /// </summary>
        Animation m_animRunBody;
        public Animation Animation_Run_Body_Left
        {
            get { return m_animRunBody; }
            set { m_animRunBody = value; }
        }
        /// <summary>
        /// The run animation for the feet
        /// </summary>
        Animation m_animRunFeet;
        public Animation Animation_Run_Feet
        {
            get { return m_animRunFeet; }
            set { m_animRunFeet = value; }
        }
        /// <summary>
        /// The begin fly animation for the head
        /// </summary>
        Animation m_animBeginFlyHead;
        /// <summary>
        /// The begin-fly and fly animations are assigned only in the class 1 branch; for classes 2
        /// and 3 they stay null.
        /// </summary>
        public Animation Animation_BeginFly_Head
        {
            get { return m_animBeginFlyHead; }
            set { m_animBeginFlyHead = value; }
        }
        /// <summary>
        /// The begin fly animation for the body
        /// </summary>
        Animation m_animBeginFlyBody;
        public Animation Animation_BeginFly_Body
        {
            get { return m_animBeginFlyBody; }
            set { m_animBeginFlyBody = value; }
        }
        /// <summary>
        /// The begin fly animation for the feet
        /// </summary>
        Animation m_animBeginFlyFeet;
        public Animation Animation_BeginFly_Feet
        {
            get { return m_animBeginFlyFeet; }
            set { m_animBeginFlyFeet = value; }
        }
        /// <summary>
        /// The fly animation for the head
        /// </summary>
        Animation m_animFlyHead;
        public Animation Animation_Fly_Head
        {
            get { return m_animFlyHead; }
            set { m_animFlyHead = value; }
        }
        /// <summary>
        /// The fly animation for the body
        /// </summary>
        Animation m_animFlyBody;
        public Animation Animation_Fly_Body
        {
            get { return m_animFlyBody; }
            set { m_animFlyBody = value; }
        }
        /// <summary>
        /// The fly animation for the feet
        /// </summary>
        Animation m_animFlyFeet;
        public Animation Animation_Fly_Feet
        {
            get { return m_animFlyFeet; }
            set { m_animFlyFeet = value; }
        }
        /// <summary>
        /// The begin fly shoot animation for the body
        /// </summary>
        Animation m_animBeginFlyShootBody;
        public Animation Animation_BeginFlyShoot_Body
        {
            get { return m_animBeginFlyShootBody; }
            set { m_animBeginFlyShootBody = value; }
        }
        /// <summary>
        /// The three attack bodies are assigned only in the class 1 branch; SqurrielAttack plays
        /// them on the body control over the normal body.
        /// </summary>
        Animation m_animFlyingAttackBody;
        public Animation AnimFlyingAttackBody
        {
            get { return m_animFlyingAttackBody; }
            set { m_animFlyingAttackBody = value; }
        }
        Animation m_animRunningAttackBody;
        public Animation AnimRunningAttackBody
        {
            get { return m_animRunningAttackBody; }
            set { m_animRunningAttackBody = value; }
        }
        Animation m_animIdleAttackBody;
        public Animation AnimIdleAttackBody
        {
            get { return m_animIdleAttackBody; }
            set { m_animIdleAttackBody = value; }
        }
        #endregion

        /// <summary>
        /// Holds the layer passed to the constructor.
        /// </summary>
        float Layer = 0.3f;

        #region animation management
        /// <summary>
        /// Builds the four controls, then loads textures through the game's content manager from a
        /// folder chosen by Class; a Class other than 1, 2 or 3 matches no branch and leaves every
        /// animation null. Each branch plays the gun on the hand control, so the hand holds an
        /// animation before the first Update.
        /// </summary>
        public Animation_Collection(float layer, int Class, int Head)
        {
            Layer = layer;
            m_animBodyControl = new AnimationControl();
            m_animHandControl = new AnimationControl();
            m_animFeetControl = new AnimationControl();
            m_animHeadControl = new AnimationControl();
            m_Class = Class;
            // Head is clamped to at least 1 for the head texture names of classes 2 and 3; e.g.
            // Head 0 or -4 becomes 1 and selects "Heads/bear_head_idle_1".
            if (Head <= 0)
            {
                Head = 1;
            }
            if (Class == 1)
            {
                // Class 1 ignores the Head argument and takes the head number from the saved
                // settings plus one; a setting of 0 loads "Heads/squirrel_head_idle_1".
                int headNumber = RalvaVel.Globals.g.settings.SquirrelPlayerHead + 1;
                string Path = "Players/Squirrel/";
                m_animAtk = new Animation("Attack", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_gun"), new Point(39, 39), new Point(1, 1), 40, 0, 1, false);
                m_animHandControl.PlayAnimation(m_animAtk);
                m_ArmOffest = new Vector2(0, 20);
                #region Idle
                // Head, body and feet of each pose get the same numeric arguments, and the idle
                // and run attack bodies below repeat the idle and run ones; this is what lets
                // SqurrielAttack copy a feet frame index onto a body.
                m_animIdleBody = new Animation("Idle_Body_Left", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_body_idle"), new Point(100, 100), new Point(3, 4), 50, 1, 12, true);
                m_animIdleFeet = new Animation("Idle_Feet", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_legs_idle"), new Point(100, 100), new Point(3, 4), 50, 1, 12, true);
                m_animIdleHead = new Animation("Idle_Head", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "Heads/squirrel_head_idle_" + headNumber.ToString()), new Point(100, 100), new Point(3, 4), 50, 1, 12, true);
                #endregion
                #region Run
                m_animRunBody = new Animation("Run_Body_Left", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_body_run"), new Point(100, 100), new Point(3, 4), 40, 1, 12, true);
                m_animRunFeet = new Animation("Run_Feet", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_legs_run"), new Point(100, 100), new Point(3, 4), 40, 1, 12, true);
                m_animRunHead = new Animation("Run_Head", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "Heads/squirrel_head_run_" + headNumber.ToString()), new Point(100, 100), new Point(3, 4), 40, 1, 12, true);
                #endregion
                #region Begin Fly
                // Fly moves from this set to the fly set once the head control's frame index
                // reaches the begin-fly head's TotalFrames.
                m_animBeginFlyBody = new Animation("BeginFly_Body_Left", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_body_begin_fly"), new Point(100, 100), new Point(3, 3), 40, 1, 8, false);
                m_animBeginFlyFeet = new Animation("BeginFly_Feet", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_legs_begin_fly"), new Point(100, 100), new Point(3, 3), 40, 1, 8, false);
                m_animBeginFlyHead = new Animation("BeginFly_Head", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "Heads/squirrel_head_begin_fly_" + headNumber.ToString()), new Point(100, 100), new Point(3, 3), 40, 1, 8, false);
                #endregion
                #region Fly
                m_animFlyBody = new Animation("Fly_Body_Left", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_body_fly"), new Point(100, 100), new Point(1, 1), 25, 1, 1, false);
                m_animFlyFeet = new Animation("Fly_Feet", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_legs_fly"), new Point(100, 100), new Point(3, 4), 25, 1, 12, true);
                m_animFlyHead = new Animation("Fly_Head", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "Heads/squirrel_head_fly_" + headNumber.ToString()), new Point(100, 100), new Point(3, 4), 25, 1, 12, true);
                #endregion

                m_animIdleAttackBody = new Animation("Idle_Attack", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_body_idle_shoot"), new Point(100, 100), new Point(3, 4), 50, 1, 12, true);
                m_animRunningAttackBody = new Animation("Run_Attack", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_body_run_shoot"), new Point(100, 100), new Point(3, 4), 40, 1, 12, true);
                m_animFlyingAttackBody = new Animation("Fly_Attack", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_body_fly_shoot"), new Point(100, 100), new Point(1, 1), 40, 1, 0, true);

                #region Jump&Falling
                // Jump and fall legs are plain textures, not animations, and Draw centres them on
                // the character position.
                m_jumping = RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_legs_jump");
                m_falling = RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "squirrel_legs_falling");
                #endregion
            }
            if (Class == 2)
            {
                string Path = "Players/Bear/";
                int headNumber = Head;
                m_animAtk = new Animation("Attack", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "bear_gun"), new Point(128, 128), new Point(1, 1), 40, 0, 1, false);
                m_animHandControl.PlayAnimation(m_animAtk);
                // The bear's hand is drawn at the body position with no offset.
                m_ArmOffest = new Vector2(0, 0);
                #region Idle
                m_animIdleBody = new Animation("Idle_Body_Left", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "bear_body_idle"), new Point(128, 128), new Point(3, 4), 50, 1, 12, true);
                m_animIdleFeet = new Animation("Idle_Feet", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "bear_legs_idle"), new Point(128, 128), new Point(3, 4), 50, 1, 12, true);
                m_animIdleHead = new Animation("Idle_Head", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "Heads/bear_head_idle_" + headNumber.ToString()), new Point(128, 128), new Point(3, 4), 50, 1, 12, true);
                #endregion
                #region Run
                m_animRunBody = new Animation("Run_Body_Left", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "bear_body_run"), new Point(128, 128), new Point(3, 4), 40, 1, 12, true);
                m_animRunFeet = new Animation("Run_Feet", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "bear_legs_run"), new Point(128, 128), new Point(3, 4), 40, 1, 12, true);
                m_animRunHead = new Animation("Run_Head", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "Heads/bear_head_run_" + headNumber.ToString()), new Point(128, 128), new Point(3, 4), 40, 1, 12, true);
                #endregion
                #region Jump&Falling
                m_jumping = RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "bear_legs_jump");
                m_falling = RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "bear_legs_falling");
                #endregion
            }
            if (Class == 3)
            {
                string Path = "Players/Tiger/";
                int headNumber = Head;
                m_animAtk = new Animation("Attack", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "tiger_gun_idle"), new Point(400, 400), new Point(3, 4), 40, 0, 11, false);
                m_animHandControl.PlayAnimation(m_animAtk);
                // Facing-right arm offset; ChangeBodyDirection flips it to (11, -10) when facing
                // left.
                m_ArmOffest = new Vector2(-11, -10);
                m_ToungeOffset = new Vector2(-3, 0);
                // Only class 3 gets the tongue, its tongue hand image and its own control, which
                // ToungeAttack, ToungeUpdate and StopTounge need.
                m_animTigerTounge = new Animation("Tounge", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "tiger_tunga"), new Point(580, 100), new Point(1, 11), 40, 0, 11, false);
                m_animTigerHandTounge = new Animation("ToungeAttack", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "tiger_gun_utan_tunga"), new Point(400, 400), new Point(1, 1), 40, 0, 1, false);
                m_ToungeControl = new AnimationControl();
                #region Idle
                m_animIdleBody = new Animation("Idle_Body_Left", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "tiger_body_idle"), new Point(200, 200), new Point(3, 4), 50, 1, 12, true);
                m_animIdleFeet = new Animation("Idle_Feet", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "tiger_legs_idle"), new Point(200, 200), new Point(3, 4), 50, 1, 12, true);
                m_animIdleHead = new Animation("Idle_Head", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "Heads/tiger_head_idle_" + headNumber.ToString()), new Point(200, 200), new Point(3, 4), 50, 1, 12, true);
                #endregion
                #region Run
                m_animRunBody = new Animation("Run_Body_Left", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "tiger_body_run"), new Point(200, 200), new Point(3, 4), 40, 1, 12, true);
                m_animRunFeet = new Animation("Run_Feet", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "tiger_legs_run"), new Point(200, 200), new Point(3, 4), 40, 1, 12, true);
                m_animRunHead = new Animation("Run_Head", RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "Heads/tiger_head_run_" + headNumber.ToString()), new Point(200, 200), new Point(3, 4), 40, 1, 12, true);
                #endregion
                #region Jump&Falling
                m_jumping = RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "tiger_legs_jump");
                m_falling = RalvaVel.Globals.g.Game.Content.Load<Texture2D>(Path + "tiger_legs_falling");
                #endregion
            }
        }
        public void PlayAnimation(string animation, bool facingRight, bool reversed)
        {

            // While in the Tounge state no idle or run request is applied, so the pose held for
            // the tongue attack is not replaced.
            if (State == AnimationState.Tounge)
            {
                return;
            }

            // Only "idle" and "run" are matched, exactly and case-sensitively; any other string
            // changes nothing, not even State.
            switch (animation)
            {
                case "idle":
                    {
                        // Clearing both flags makes Draw go back to the feet animation instead of
                        // a jump or fall leg texture.
                        m_jump = false;
                        m_fall = false;
                        m_animHeadControl.PlayAnimation(m_animIdleHead);
                        m_animBodyControl.PlayAnimation(m_animIdleBody);
                        m_animFeetControl.PlayAnimation(m_animIdleFeet);
                        State = AnimationState.Idle;
                        break;
                    }
                case "run":
                    {
                        m_jump = false;
                        m_fall = false;
                        // Reversed is set on the shared run animation objects before they are
                        // played, so the value stays on them when Jump and Fall replay the run
                        // head or body.
                        m_animRunHead.Reversed = reversed;
                        m_animRunBody.Reversed = reversed;
                        m_animRunFeet.Reversed = reversed;
                        m_animHeadControl.PlayAnimation(m_animRunHead);
                        m_animBodyControl.PlayAnimation(m_animRunBody);
                        m_animFeetControl.PlayAnimation(m_animRunFeet);
                        State = AnimationState.Run;
                        break;
                    }
            }
        }

        /// <summary>
        /// Only class 3 changes anything: right gives arm offset (-11, -10), left gives (11, -10);
        /// the Y stays -10, and other classes keep the offset from the constructor.
        /// </summary>
        public void ChangeBodyDirection(bool right)
        {

            if (Class == 3)
            {
                if (right)
                {
                    m_ArmOffest = new Vector2(-11, -10);
                }
                else
                {
                    m_ArmOffest = new Vector2(11, -10);
                }
            }
        }

        /// <summary>
        /// Advances head, body and feet each frame; the hand is frozen while State is Tounge, and
        /// the tongue control is not advanced here because ToungeUpdate sets its frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            m_animHeadControl.Update(gameTime);
            m_animBodyControl.Update(gameTime);
            m_animFeetControl.Update(gameTime);
            if (State != AnimationState.Tounge)
            {
                m_animHandControl.Update(gameTime);
            }
        }
        /// <summary>
        /// Ignored while flying. Sets the jump flag so Draw shows the jump legs, and freezes head
        /// and body on one frame: class 3 uses idle frame 0, the other classes run frame 2; Land
        /// clears these locks.
        /// </summary>
        public void Jump()
        {
            if (!m_fly)
            {
                m_jump = true;
                m_fall = false;
                State = AnimationState.Jump;
                if (Class == 3)
                {
                    m_animHeadControl.PlayAnimation(m_animIdleHead);
                    m_animHeadControl.Animation.LockFrame(0);
                    m_animBodyControl.PlayAnimation(m_animIdleBody);
                    m_animBodyControl.Animation.LockFrame(0);
                }
                else
                {
                    m_animHeadControl.PlayAnimation(m_animRunHead);
                    m_animHeadControl.Animation.LockFrame(2);
                    m_animBodyControl.PlayAnimation(m_animRunBody);
                    m_animBodyControl.Animation.LockFrame(2);
                }
            }
        }
        /// <summary>
        /// Works like Jump with the fall flag; for classes other than 3 the head freezes on idle
        /// frame 0 while the body uses run frame 0.
        /// </summary>
        public void Fall()
        {
            if (!m_fly)
            {
                m_jump = false;
                m_fall = true;
                State = AnimationState.Fall;
                if (Class == 3)
                {
                    m_animHeadControl.PlayAnimation(m_animIdleHead);
                    m_animHeadControl.Animation.LockFrame(0);
                    m_animBodyControl.PlayAnimation(m_animIdleBody);
                    m_animBodyControl.Animation.LockFrame(0);
                }
                else
                {
                    m_animHeadControl.PlayAnimation(m_animIdleHead);
                    m_animHeadControl.Animation.LockFrame(0);
                    m_animBodyControl.PlayAnimation(m_animRunBody);
                    m_animBodyControl.Animation.LockFrame(0);
                }
            }
        }
        /// <summary>
        /// Has no m_fly guard, so a second call plays the begin-fly set again; nothing here moves
        /// on to the fly loop, so Fly must be called afterwards.
        /// </summary>
        public void BeginFly()
        {
            State = AnimationState.BeginFly;
            m_fly = true;
            m_fall = false;
            m_jump = false;
            m_animHeadControl.PlayAnimation(m_animBeginFlyHead);
            m_animBodyControl.PlayAnimation(m_animBeginFlyBody);
            m_animFeetControl.PlayAnimation(m_animBeginFlyFeet);
        }
        public void Fly()
        {
            // Does nothing until the head control's frame index reaches the begin-fly head's
            // TotalFrames; e.g. with TotalFrames 8, calls at index 0 through 7 change nothing and
            // the first call at 8 or more switches all three parts. Later calls compare the fly
            // head's index against the same count.
            if (m_animHeadControl.FrameIndex >= m_animBeginFlyHead.TotalFrames)
            {
                State = AnimationState.Fly;
                m_animHeadControl.PlayAnimation(m_animFlyHead);
                m_animBodyControl.PlayAnimation(m_animFlyBody);
                m_animFeetControl.PlayAnimation(m_animFlyFeet);
            }
        }
        /// <summary>
        /// Clears the flags and State but leaves the controls holding whatever they last played;
        /// the next PlayAnimation, Jump or Fall call sets the parts.
        /// </summary>
        public void QuitFly()
        {
            State = AnimationState.Idle;
            m_jump = false;
            m_fall = false;
            m_fly = false;
        }
        /// <summary>
        /// Unlocks whatever each control currently holds, then ZeroFrames unlocks the idle and run
        /// animations, because Jump and Fall lock those and an attack body may since have replaced
        /// one on the body control. The flags are cleared, the played animations stay, and m_fly is
        /// left as it is.
        /// </summary>
        public void Land(bool facing)
        {
            State = AnimationState.Idle;
            m_jump = false;
            m_fall = false;
            m_animBodyControl.Animation.Unlock();
            m_animHeadControl.Animation.Unlock();
            m_animFeetControl.Animation.Unlock();
            ZeroFrames();
        }
        /// <summary>
        /// Unlocks the six idle and run animations whichever control holds them.
        /// </summary>
        private void ZeroFrames()
        {
            m_animIdleBody.Unlock();
            m_animIdleFeet.Unlock();
            m_animIdleHead.Unlock();
            m_animRunBody.Unlock();
            m_animRunFeet.Unlock();
            m_animRunHead.Unlock();
        }
        public void SqurrielAttack()
        {
            // Maps each plain pose to its shoot pose; any other State, including a shoot state
            // already set, leaves everything unchanged, so repeated calls do nothing.
            if (State == AnimationState.Idle)
            {
                State = AnimationState.IdleShoot;
                m_animBodyControl.PlayAnimation(m_animIdleAttackBody);
                // The idle attack body is built like the idle body, so copying the idle feet index
                // keeps the shooting body in step with the legs; e.g. feet on frame 5 puts the
                // body on frame 5.
                m_animBodyControl.Animation.FrameIndex = m_animIdleFeet.FrameIndex;
            }
            else if (State == AnimationState.Run)
            {
                State = AnimationState.RunShoot;
                // The frame is copied onto the run-attack animation after it is played, since a
                // newly played animation starts at its first frame. The unlock clears any lock
                // left from a jump or fall, so the body loops with the legs.
                m_animBodyControl.PlayAnimation(m_animRunningAttackBody);
                m_animRunningAttackBody.FrameIndex = m_animRunFeet.FrameIndex;
                m_animBodyControl.Animation.Unlock();
            }
            else if (State == AnimationState.Jump)
            {
                State = AnimationState.JumpShoot;
                m_animBodyControl.PlayAnimation(m_animRunningAttackBody);
                // Frame 2 matches the run frame on which Jump locks the body for classes other
                // than 3.
                m_animBodyControl.Animation.LockFrame(2);
            }
            else if (State == AnimationState.Fall)
            {
                State = AnimationState.FallShoot;
                m_animBodyControl.PlayAnimation(m_animRunningAttackBody);
                // Frame 0 matches the body frame that Fall locks.
                m_animBodyControl.Animation.LockFrame(0);
            }
            else if (State == AnimationState.Fly)
            {
                State = AnimationState.FlyShoot;
                // The flying attack body is played with no frame copy or lock.
                m_animBodyControl.PlayAnimation(m_animFlyingAttackBody);
            }
        }
        /// <summary>
        /// Swaps the gun on the hand for the tongue hand image and starts the tongue animation;
        /// both exist only for class 3.
        /// </summary>
        public void ToungeAttack()
        {
            m_animHandControl.PlayAnimation(m_animTigerHandTounge);
            m_ToungeControl.PlayAnimation(m_animTigerTounge);
        }
        /// <summary>
        /// Takes the tongue frame from the caller rather than letting Update advance it. The two
        /// checks come first so the tongue control holds an animation before its FrameIndex is
        /// written; the second covers a tongue control that has never played anything.
        /// </summary>
        public void ToungeUpdate(int frameIndex)
        {
            ToungeAtk = true;
            if (m_animHandControl.Animation.Name != "ToungeAttack")
            {
                ToungeAttack();
            }
            if (m_ToungeControl.Animation == null)
            {
                ToungeAttack();
            }
            m_ToungeControl.Animation.FrameIndex = frameIndex;
        }
        /// <summary>
        /// Clears the tongue flag, puts the gun animation back on the hand and sets the tongue's
        /// frame back to 0.
        /// </summary>
        public void StopTounge()
        {
            ToungeAtk = false;
            m_animHandControl.PlayAnimation(m_animAtk);
            m_ToungeControl.Animation.FrameIndex = 0;
        }
        #endregion

        #region draw
        /// <summary>
        /// Draws head, body, hand, tongue and either the feet or the jump or fall legs around one
        /// shared position at stacked layer depths.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float rotation, float scale, SpriteEffects effects, Color color, float armRotation)
        {
            // Vector2 is a struct, so lifting by 12 changes only this copy, not the caller's
            // position.
            position.Y -= 12f;
            // Each part sits one 0.0001 step above the previous; with m_BaseLayer 0.5, headLayer
            // is 0.5001, armLayer 0.5002, bodyLayer 0.5003 and jumpFallLayer 0.5004.
            float headLayer = m_BaseLayer, armLayer = m_BaseLayer, bodyLayer = m_BaseLayer, jumpFallLayer = m_BaseLayer;
            if (effects == SpriteEffects.None)
            {
                headLayer = m_BaseLayer + 0.0001f;
                armLayer = headLayer + 0.0001f;
                bodyLayer = armLayer + 0.0001f;
                jumpFallLayer = bodyLayer + 0.0001f;
            }
            else
            {

                headLayer = m_BaseLayer + 0.0001f;
                armLayer = headLayer + 0.0001f;
                bodyLayer = armLayer + 0.0001f;
                jumpFallLayer = bodyLayer + 0.0001f;
            }

            if (!m_options)
            {
                // The head control is drawn with armLayer, and the hand below with headLayer.
                m_animHeadControl.Draw(gameTime, spriteBatch, new Vector2(position.X, position.Y), rotation, scale, effects, armLayer, color);
            }
            m_animBodyControl.Draw(gameTime, spriteBatch, position, rotation, scale, effects, bodyLayer, color);

            if (!m_fly)
            {
                // The hand is placed at position plus ArmOffest and turned by armRotation,
                // separately from the rotation used for the body.
                m_animHandControl.Draw(gameTime, spriteBatch, position + ArmOffest, armRotation, scale, effects, headLayer, color);
            }
            //Draw tongue connected to arm
            if (ToungeAtk == true)
            {
                // Only class 3 assigns the tongue animation, so other classes skip this draw; the
                // tongue goes at ToungeOffset moved down 10, one step above headLayer.
                if (m_animTigerTounge != null)
                {
                    m_ToungeControl.Draw(gameTime, spriteBatch, m_ToungeOffset + new Vector2(0, 10), armRotation, scale, effects, headLayer + 0.0001f, color);
                }
            }

            // Jump wins if both flags were set, though Jump and Fall each clear the other; the leg
            // texture is centred by an origin of half its size using integer division, e.g. width
            // 101 gives 50.
            if (m_jump == true)
            {
                spriteBatch.Draw(m_jumping, position, null, color, rotation, new Vector2(m_jumping.Width / 2, m_jumping.Height / 2), new Vector2(scale, scale), effects, jumpFallLayer);
            }
            else if (m_fall == true)
            {
                spriteBatch.Draw(m_falling, position, null, color, rotation, new Vector2(m_falling.Width / 2, m_falling.Height / 2), new Vector2(scale, scale), effects, jumpFallLayer);
            }
            else
            {
                // With neither flag set the feet animation is drawn at jumpFallLayer.
                m_animFeetControl.Draw(gameTime, spriteBatch, new Vector2(position.X, position.Y), rotation, scale, effects, jumpFallLayer, color);
            }
        }
        #endregion
    }
}
