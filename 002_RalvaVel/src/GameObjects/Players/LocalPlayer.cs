/*
 * Drives the player who uses this machine's gamepad. Each Update clears the per-frame flags and
 * toggles the scoreboard or the controls screen on Y. It then either runs the respawn countdown or
 * reads aim, jump and fire input, caps the fall speed and moves the class. Timed status tags are
 * booleans whose setters restart their own timers, and the Update* overrides advance those timers
 * and clear each tag at its limit. CreateBody must run before firing because it copies the reload
 * times.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;
using RalvaVel.Core;
using RalvaVel.GameObjects.Bullets;
using RalvaVel.Globals;

namespace RalvaVel.GameObjects.Players
{
    public class LocalPlayer : BasePlayer
    {
        private bool showedScore;
        public bool showedControls;
        private PlayerIndex controllingPlayer;
        /// <summary>
        /// Seconds since the last fire attempt. Fire input is only read once this reaches 0.5, so
        /// no two shots come closer than half a second, whatever the class fire rates are.
        /// </summary>
        private float overallShoot;
        private float shootStartTimer;
        private float shootTimer;
        private float shootSecStartTimer;
        private float shootSecTimer;
        private float spawnEmitterTimer;

        public PlayerIndex ControllingPlayer
        {
            get { return controllingPlayer; }
        }
        
		#region --==EMITTER-EFFECT-TAGS==--
		
		#region --==HONEY-TAG==--
		
		private float m_HoneyMaxTimer = g.gameStats.HoneyDuration;
		private float m_HoneyTimer;
		/// <summary>
		/// Turning honey on slows the class through EffectModSpeed; turning it off restores 1.
		/// Either way the honey timer restarts, so a second hit while honeyed gives a full new
		/// duration.
		/// </summary>
		public bool tag_Honey
		{
			get { return HoneyTag; }
			set 
			{ 				
				HoneyTag = value;
				if (HoneyTag)
				{
					CurrentClass.EffectModSpeed = g.gameStats.HoneyModifier;
				}
				else
				{
					CurrentClass.EffectModSpeed = 1f;
					// Reset the HoneyEmitter Timer
					m_HoneyEmitterTimer = 0;
				}
				m_HoneyTimer = 0;
			}
		}
		
		#endregion
		
		#region --==BEE-TAG==--
		private float m_BeeDamageTimer;
		private float m_BeeDamageMaxTimer = g.gameStats.BeeDamageRate;
		private float m_BeeTimer;
		private float m_BeeMaxTimer;
		/// <summary>
		/// Duration and damage are chosen from whether honey is active when this is set. Honey and
		/// then bee gives the Honey values; bee and then honey keeps the plain ones. Setting it
		/// false keeps the last values but zeroes the timers.
		/// </summary>
		public bool tag_Bee
		{
			get { return BeeTag; }
			set 
			{ 
				BeeTag = value; 
				if (BeeTag)
				{
					if (tag_Honey)
					{
						m_BeeMaxTimer = g.gameStats.BeeDurationHoney;
						m_BeeDamage = g.gameStats.BeeDamageHoney;
					}
					else
					{
						m_BeeMaxTimer = g.gameStats.BeeDuration;
						m_BeeDamage = g.gameStats.BeeDamage;
					}
				}
				// Start the timers off (so on impact they get them selves ready
				// to start ticking). After this, set all emitters to 0 also.
				m_BeeTimer = m_BeeDamageTimer = m_BeeEmitterTimer = 0f;
			}
		}
		private BasePlayer m_BeeOwner;
		/// <summary>
		/// Must hold the attacker whenever the bee tag is on, because a lethal tick in UpdateBee
		/// credits this player's Kills, Team and GamerID.
		/// </summary>
		public BasePlayer BeeOwner
		{
			get { return m_BeeOwner; }
			set { m_BeeOwner = value; }
		}
		private int m_BeeDamage;
		#endregion
		
		#region --==HEAL-TAG==--
		// this is for each player updating.
		private float m_HealTimer;
		private float m_HealTimerMax = g.gameStats.HealingRate;
		// These are the setup values
		private int m_HealAmount = g.gameStats.HealingAmount;
		private float m_HealDistance = g.gameStats.HealingDistance;
		
		/// <summary>
		/// Only turning healing off clears its timers. UpdateHeal sets this true on every
		/// qualifying call, so the heal timer keeps accumulating while a teammate stays near.
		/// </summary>
		public bool tag_Heal
		{
			get { return HealTag; }
			set 
			{
				HealTag = value;
				if(!HealTag)
				{
					m_HealTimer = 0f;
					m_healEmitterTimer = 0f;
				}
			}
		}
		#endregion
		
		#region --==INVURNABLE-TAG==--
		private float m_InvurnableTimer;
		private float m_InvurnableTimerMax = g.gameStats.InvurnableDuration;
		/// <summary>
		/// Only turning the tag on restarts its timers, so each grant gives the full
		/// InvurnableDuration.
		/// </summary>
		public bool tag_Invurnable
		{
			get { return InvurnableTag; }
			set 
			{
				InvurnableTag = value;
				if(InvurnableTag)
				{
					m_InvurnableTimer = 0f;
					m_InvurnableEmitterTimer = 0f;	
				}
			}
		}
		#endregion
		
		#region --==FREEZE-TAG==--
		private bool m_FreezeTag;
		/// <summary>
		/// Turning freeze on does not reset m_FreezeTimer, so a second freeze while frozen does not
		/// lengthen it.
		/// </summary>
		public bool tag_Freeze
		{
			get { return m_FreezeTag; }
			set
			{
				m_FreezeTag = value;
				if(!m_FreezeTag)
				{
					m_FreezeTimer = 0f;
				}
				
			}
		}
		private float m_FreezeTimer;
		private float m_FreezeTimerMax = 0.5f;
		#endregion
		#endregion
		
        /// <summary>
        /// Sets up the player and add the PlayerindexConnection 
        /// that is kept on this level
        /// </summary>
        public LocalPlayer(Byte gamerid, string gamertag) : base(gamerid, gamertag)
        {
            // In multiplayer GameManager chooses each player's draw layer; otherwise a fixed 0.3
            // is used.
            isLocal = true;
			if (g.GameType == GameType.MultiPlayer)
			{
				Layer = g.GameManager.CalculateLayer(this);
			}
			else
			{
				Layer = 0.3f;
			}
            controllingPlayer = g.ControllingPlayer;
            Direction = new Vector2(1, 0);
            ArmVector = new Vector2(1, 0);
        }

        /// <summary>
        /// Initializes player
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            TurnRate = .1f;
			m_CoolDownRec = new Rectangle(0, 0, 0, 5);
        }
		
        public void CreateBody(Vector2 startposition, BaseClass newclass)
        {
			// The class is set before base.CreateBody runs. The reload times are copied
			// afterwards, so changing CurrentClass without calling this again keeps the old rates.
			CurrentClass = newclass;
			base.CreateBody(startposition);
			
			shootStartTimer = CurrentClass.FireRate;
			shootSecStartTimer = CurrentClass.SecFireRate;
        }

        public override void Update(GameTime gameTime)
        {
            Respawned = false;
            PacketTimeStamp = (float)gameTime.TotalGameTime.TotalSeconds;
            createdShot = false;
			
			#region --==SCOREBOARD==--
			PlayerIndex ignoreMe;
            // The showed flags stop the screen being added again on every frame while Y stays
            // down; releasing Y removes it. No screen is added while another screen has focus.
            if (g.GameType == GameType.MultiPlayer)
            {
                if (Input.IsButtonDown(Buttons.Y, controllingPlayer,
                                   out ignoreMe) && !showedScore)
                {
                    if (!g.OtherScreenHasFocus)
                    {
                        g.ScreenManager
                            .AddScreen(g.GameManager.ScoreBoard, controllingPlayer);
                        showedScore = true;
                    }
                }

                else if (Input.IsButtonUp(Buttons.Y, controllingPlayer,
                                      out ignoreMe) && showedScore)
                {
                    g.GameManager.ScoreBoard.ExitScreen();
                    showedScore = false;
                }
            }
			#endregion
            else if (g.GameType == GameType.SinglePlayer)
            {
                if (Input.IsButtonDown(Buttons.Y, controllingPlayer,
                out ignoreMe) && !showedControls)
                {
                    if (!g.OtherScreenHasFocus)
                    {
                        g.ScreenManager
                            .AddScreen(g.spManager.Controls, controllingPlayer);
                        showedControls = true;
                    }
                }

                else if (Input.IsButtonUp(Buttons.Y, controllingPlayer,
                                      out ignoreMe) && showedControls)
                {
                    g.spManager.Controls.ExitScreen();
                    showedControls = false;
                }
            }
            
			float leftTrigger;
			if(CurrentClass != null)
			{	
				// While respawning, the pre-spawn emitter fires every 0.02 seconds, offset 50
				// along Y. Once respawnTimer reaches respawnTimerMax, health returns, the player
				// becomes invulnerable and is moved to a spawn point. Any team other than Red uses
				// the blue spawn.
				if(theRespawn)
				{
					// Grab delta
					respawnTimer +=(float)gameTime.ElapsedGameTime.TotalSeconds;
					// this is for the pre-spawn emitter 
					spawnEmitterTimer += g.DeltaTime;
					if (spawnEmitterTimer >= 0.02f)
					{
						spawnEmitterTimer = 0f;
						g.ParticleManager.TriggerEmitter("preSpawn",new Vector2(
						CurrentClass.theBody.Position.X,
						CurrentClass.theBody.Position.Y + 50)); 
					}
					// Respawn the player when the timer reaches 2 seconds
					if(respawnTimer >=respawnTimerMax)
					{
						g.ParticleManager.TriggerEmitter("Spawn",new Vector2(
						CurrentClass.theBody.Position.X,
						CurrentClass.theBody.Position.Y + 50)); 
						respawnTimer = 0;
						// Set the Current health of the class to max health
						Health = 100;
						if (isLocal)
						{
							Health = preHealth;
						}
						
						// set theRespawn to false
						theRespawn = false;
						Respawned = true;
						
						// Invurnable when respawn, doh!
						tag_Invurnable = true;
						if (Team == GameManager.Team.Red)
						{
							RespawnBody(g.GameManager.LevelManager.TeamSpawn_Red);
						}
						else
						{
							RespawnBody(g.GameManager.LevelManager.TeamSpawn_Blue);
						}
					}
				}
				
				// Update the players class
				else if(!theRespawn)
				{
	                // Input is read when no other screen has focus, or when the focused screen is
	                // this player's own scoreboard or controls, so holding Y does not freeze the
	                // player.
	                if (!g.OtherScreenHasFocus || showedScore || showedControls)
	                {		
	                    // MOVEMENT
	                    MoveVector = Input.GetLeftThumbStickVector(
	                        controllingPlayer, out ignoreMe);
						// ARM ROTATION
						if (g.settings.Preset == 1)
			            {
			                ArmVector = MoveVector;
			                if (Input.IsNewButtonPressed(Buttons.A, controllingPlayer, out ignoreMe))
							{				
								if (CurrentClass.Jumping == false)
									CurrentClass.Jump();
							}
			            }
			            else
			            {
			                ArmVector = Input.GetRightThumbStickVector(controllingPlayer, out ignoreMe);
							leftTrigger = Input.IsNewTriggerPressed(Triggers.Left,controllingPlayer, out ignoreMe);
				
				        	if (leftTrigger > 0.5f)
							{
								if (CurrentClass.Jumping == false)
									CurrentClass.Jump();
							}
			            }
						// FIRING
						shootTimer -= g.DeltaTime;
						shootSecTimer -= g.DeltaTime;
						
						overallShoot += g.DeltaTime;
						// Example: with FireRate 0.2 a held trigger fires every 0.5 seconds
						// because of this gate. With FireRate 1.0, shootTimer stays positive for a
						// second while overallShoot keeps growing, so the reload sets the pace.
						if (overallShoot >= 0.5f)
						{
							if (Input.GetRightTriggerValue(controllingPlayer, out ignoreMe) > 0)
							{
								if (shootTimer <= 0)
								{
									// A Light class that is not busy with its secondary only
									// raises Firing and creates no bullet. Any other class, or a
									// Light with SecFiring set, calls Shoot.
									if (CurrentClass.ClassType == ClassType.Light && 
									(CurrentClass as Light).SecFiring == false)
									{
											(CurrentClass as Light).Firing = true;
											shootTimer = shootStartTimer;
									}
									else
									{
										Shoot(Position, Direction, false);
										createdShot = true;
										shootTimer = shootStartTimer;
									}
									overallShoot = 0f;
								}
							}
							else if (Input.IsButtonDown(Buttons.RightShoulder, 
							ControllingPlayer, out ignoreMe))
							{
								// The Heavy secondary needs a finished reload and no running
								// tongue attack. If the Heavy reload is still counting, the else
								// branch also finds it positive and nothing happens.
								if (CurrentClass.ClassType == ClassType.Heavy&&
								shootSecTimer <=0)
								{
									if ((CurrentClass as Heavy).ToungeAttack == false)
									{
										(CurrentClass.ClassAnimtation).ToungeAttack();
										Shoot(Position, Direction, true);
										createdShot = true;
										shootSecTimer = shootSecStartTimer;
									}
								}
								else
								{
									if (shootSecTimer <= 0)
									{
										// if trying to throw or bodyslamming
										if (CurrentClass.ClassType == ClassType.Light &&
										(CurrentClass as Light).Firing == false)
										{
											(CurrentClass as Light).SecFiring = true;
											shootSecTimer = shootSecStartTimer;
										}
										else// We havent thrown or body slammed
										{
											Shoot(Position, Direction, true);
											createdShot = true;
											shootSecTimer = shootSecStartTimer;
										}
									}
								}
								// Any shoulder press past the gate resets overallShoot even when
								// nothing fired. While the shoulder is held, the secondary is
								// therefore checked only every 0.5 seconds and fires at the first
								// check after its reload ends.
								overallShoot = 0f;
							}
						}
						if (tag_Freeze)
						{
							m_FreezeTimer += g.DeltaTime;
							if (m_FreezeTimer >= m_FreezeTimerMax)
							{
								tag_Freeze = false;
							}
						}
					}
	                // max momentum
	                if (CurrentClass.theBody.LinearVelocity.Y > CurrentClass.MaxSpeed.Y)
	                {
	                    CurrentClass.theBody.LinearVelocity.Y = CurrentClass.MaxSpeed.Y;
	                }
					// body slammer falling
	                if (CurrentClass.theBody.LinearVelocity.Y > 100 && 
					CurrentClass.Jumping == true)
	                {
	                    CurrentClass.ClassAnimtation.Fall();
	                }		
					
	                if (MoveVector.X != 0)
	                {
	                    CurrentClass.Move(MoveVector.X);
	                }
	                else
	                {
	                    CurrentClass.StopMoving();
	                }
					CurrentClass.Facing = facing;
					CurrentClass.Update(gameTime);
					ChangeDirection();
				}
				
				// Runs in both the respawn and the live branch; nothing updates while CurrentClass
				// is null.
				base.Update(gameTime);
			}
		}
		
		#region --==EMITTER-EFFECT-FUNCTIONS==--	
		protected override void UpdateHeal(float dt)
		{
			if (g.GameType == GameType.SinglePlayer)
			{
				return;
			}
			// Counts teammates within HealingDistance; the squared distance is compared to the
			// squared range to avoid a square root. This player is excluded by the
			// otherPlayer != this check.
			int friendlies = 0;
			foreach (NetworkGamer gamer in g.GameManager.Session.AllGamers)
			{				
				// Every gamer in the session must carry a BasePlayer tag, or otherPlayer is null and
				// the distance call fails.
				BasePlayer otherPlayer = gamer.Tag as BasePlayer;
				float distanceSquared = Vector2.DistanceSquared(otherPlayer.Position,Position);
				if (distanceSquared <= Math.Pow(m_HealDistance,2) && otherPlayer != this && otherPlayer.Team == Team)
				{
					friendlies++;
				}
			}
			
			// Needs at least one teammate in range and Health other than 100; if either fails, the
			// setter clears the heal timers.
			if (friendlies >= 1 && Health != 100)
			{
				tag_Heal = true;
			}
			else
			{
				tag_Heal = false;
			}
			// the actions
			if (tag_Heal == true)
			{
				m_healEmitterTimer = m_healEmitterTimer + dt;
				if (m_healEmitterTimer >= .2) // amount of time till resets
				{
					g.ParticleManager.TriggerEmitter("Heal",Position);
					g.Game.AudioCaller.SFX_Power_Heal(Core.SoundEngine.StateController.start);
					m_healEmitterTimer = 0f; // number between reset
				}
				
				m_HealTimer += dt;
				
				if (m_HealTimer >= m_HealTimerMax)
				{
					// Example: with HealingAmount 10, Health 95 becomes 105 and the clamp brings
					// it back to 100.
					Health += m_HealAmount;
					// Bind them damage bounds
					Health = (int) MathHelper.Clamp(Health, 0, 100);
					m_HealTimer = 0f;
				}
			}
		}
		
		protected override void UpdateInvurnable(float dt)
		{
			if (this.tag_Invurnable == true)
			{
				m_InvurnableTimer += dt;
				base.UpdateInvurnable(dt);
				if (m_InvurnableTimer >= m_InvurnableTimerMax)
				{
					tag_Invurnable = false;
				}
				
			}
		}
		
		/// <summary>
		/// Clearing the tag at the limit goes through the setter, which restores the speed modifier
		/// to 1.
		/// </summary>
		protected override void UpdateHoney(float dt)
		{
			if (tag_Honey == true)
			{
				m_HoneyTimer += dt;
				// Run update from base, and this will be ontop of it!
				base.UpdateHoney(dt);
				if (m_HoneyTimer >= m_HoneyMaxTimer)
				{
					tag_Honey = false;
				}
			}
		}
		
		protected override void UpdateBee(float dt)
		{
			if(tag_Bee == true)
			{
				m_BeeDamageTimer += dt;
				// Run update from base, and this will be ontop of it!
				base.UpdateBee(dt);
				
				// A tick that takes Health to 0 or below counts as a kill by BeeOwner. Health is
				// pinned to 0 and the player respawns at StartPosition. Deaths, the owner's kills
				// and the team score rise, and a feed entry and a stats line are added. This path
				// does not clear the bee tag.
				if (m_BeeDamageTimer >= m_BeeDamageMaxTimer)
				{
					Health -= m_BeeDamage;
					m_BeeDamageTimer = 0f;
					g.Game.AudioCaller.SFX_Powers_hurt(Core.SoundEngine.StateController.start);
					if (Health <= 0) // killed by bee
					{
						g.Game.AudioCaller.SFX_Player_death(Core.SoundEngine.StateController.start, this.CurrentClass.ClassType);
						Health = 0;
						// Dead
						Respawn(StartPosition);
						Deaths++;
						BeeOwner.Kills++;
						KilledBy = BeeOwner.GamerID;
						DiedBy = BulletType.Bee;
						
						// add to the score of the team in charge for this kill
						g.GameManager.AddScore(BeeOwner.Team);
						
						// Add killfeed
						g.GameManager.FeedBackList.Add((new DeathFeedback(g.GameManager.Session.FindGamerById(GamerID),
						g.GameManager.Session.FindGamerById(BeeOwner.GamerID), BulletType.Bee)));
						
						g.StatsLogger.time_Death(BeeOwner.GamerTag, BulletType.Bee.ToString());
					}
				}
				
				m_BeeTimer += g.DeltaTime;
				if (m_BeeTimer >= m_BeeMaxTimer)
				{
					tag_Bee = false;
				}
			}
		}
		#endregion
		
		/// <summary>
		/// Does nothing without a class; otherwise stops the main body's forces, impulses and
		/// velocity and the segway body's spin.
		/// </summary>
		public void Reset()
		{
			if(CurrentClass != null)
			{
				CurrentClass.theBody.ClearForce();
				CurrentClass.theBody.ClearImpulse();
				CurrentClass.theBody.LinearVelocity = Vector2.Zero;
				CurrentClass.segwayBody.AngularVelocity = 0f;	
			}
		}

		public override void Draw(GameTime gameTime)
		{
			// Body
			if (CurrentClass != null && !theRespawn)
			{
			base.Draw(gameTime);
			CurrentClass.ClassAnimtation.BaseLayer = Layer;
			CurrentClass.ClassAnimtation.Draw(gameTime, g.SpriteBatch, CurrentClass.theBody.Position, CurrentClass.theBody.Rotation, 1f, SpriteEffect, Color.White, ArmRotation);
			}
		}
		
		#region --==SPECIAL_COOLDOWN==--
		private Rectangle m_CoolDownRec;
		public void DrawCoolDown(GameTime gameTime)
		{
				if (CurrentClass == null || theRespawn)
				{
					return;
				}
				Color middleC = Color.Black;
				
				// Fill is the share of the secondary reload already done. With shootSecStartTimer
				// 3 and shootSecTimer 0.75, 0.75/3 is 25 %, so the bar is 75 wide. A timer at or
				// below zero gives 100 or more, which is clamped to 100 and drawn violet.
				float percColdown = (shootSecTimer/shootSecStartTimer);
				percColdown *= 100;
				percColdown = 100 - percColdown;
				if (percColdown >= 100)
				{
					percColdown = 100;
					middleC = Color.DarkViolet;
				}
				m_CoolDownRec.Width = (int)(percColdown);
				m_CoolDownRec.X =(int) Position.X;
				if(CurrentClass.ClassType != ClassType.Heavy)
				{
					m_CoolDownRec.Y =(int) Position.Y-55;
				}
				else
				{
					m_CoolDownRec.Y =(int) Position.Y-85;
				}
				// The origin is the rectangle's centre, so the bar is centred on Position.X.
				g.SpriteBatch.Draw(m_hpTexture, m_CoolDownRec, m_CoolDownRec,new Color(middleC, 150),0f, new Vector2(m_CoolDownRec.Width * .5f, m_CoolDownRec.Height * .5f), SpriteEffects.None, 0f);
		}
		#endregion
    }
    
}
