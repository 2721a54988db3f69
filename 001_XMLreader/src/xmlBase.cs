using System.Xml.Serialization;

namespace XMLreader
{
    /// <summary>
    /// Base set of per-character multipliers; 1 leaves a base value unchanged. Public fields with a
    /// public parameterless constructor let XmlSerializer write and read each one as an element.
    /// </summary>
    public class xmlClass
    {
        public float Movement = 1;		//these are all percentage values.	
        public float JumpHeight = 1;	//This must be bigger than the base if you want to improve it..
        /// <summary>
        /// Health is a divisor, not a factor: 100 base health at 0.5 gives 200.
        /// </summary>
        public float Health = 1;		//The LOWER the value the better it is. .5 would mean double the health
        public float Reload = 1f;		//and any (positive) fraction of 1 will reduce it..
        /// <summary>
        /// FireRate scales the cooldown in xmlBase, so 0.5 turns the 0.5 second gap into 0.25
        /// seconds.
        /// </summary>
        public float Ammo = 1;			//EG: firerate on .5 would halve the time between shots.
        public float FireRate = 1f;
        public float SecondaryFireRate = 1;
        public float CameraZoom = 1;
    }
    /// <summary>
    /// Derived classes add their own fields, so a file written as one subclass carries fields the
    /// others do not read.
    /// </summary>
    public class xmlClassMedium : xmlClass
    {
        public float HoneySpeed = 900;	//this and 
        public int HoneyDamage = 25;   //this are base aim stats.
        
        public float BeeSpeed = 500f;
        public float BeeLifeTime = 2f;
    }
    /// <summary>
    /// Shared game constants. RestitutionCoefficient, Health, Ammo and Reload have no initializer,
    /// so they stay 0 unless the file supplies them.
    /// </summary>
    public class xmlBase
    {
		public float RestitutionCoefficient;  //The lower the number, the sloppier
        public int Health;
        public int Ammo;
        public float Reload;
		
        public int MoveForce = 6500;		//Force of forward input
        /// <summary>
        /// Negative because the jump pushes against the positive Gravity below.
        /// </summary>
        public int JumpForce = -7000;		//Force of Jump
        public int WalkStopForce = 18000;	//Force of braking off the ground (sliding)
        public int JumpStopForce = 1000;	//Force of braking off the ground to an Input (turning around midair)
        /// <summary>
        /// 20000 against the 18000 braking force is a gap of about 1/9, not 1/13.
        /// </summary>
        public int TurnForce = 20000;		//Force of turning on the ground (1/13 difference between braking and turning is noticable)
        public int Mass = 9;				//Of the player, not changable ingame.
        public float Friction = .4f;		//Force of friction from anything
        public int LinearDragCoefficient = 1000;//This counters the Linear velocity, so that it snaps closely
        public int Gravity = 900;				//Of the game element
        public int MaxSpeedX = 350;				//Nothing speical, clamp values.
        public int MaxSpeedY = 800;
		
        /// <summary>
        /// A cooldown in seconds, so a larger value means slower fire.
        /// </summary>
        public float FireRate = .5f;			// The COOLDOWN TIMER between shots
        public float SecondaryFireRate = .5f;	// The same, but for honey/glide..

        public float HealingRate = 1;			// How often health is added.
        public int HealingAmount = 1;			// amount of health added every x seconds
        public float HealingDistance = 300f;	// how far the beam reaches
		
        public float HoneyDuration = 3f;		// time player below is moving slower
        public float HoneyModifier = 1f;		// How much the speed has decreased
		
        public float BeeDuration = 5f;			// time player below is getting stung
        public float BeeDurationHoney = 10f;	//same, but while they're also standing in honey
        public float BeeDamageRate = 1f;		// time between each incrament of damage
        public int BeeDamage = 2;				// amount of damage per bee
        public int BeeDamageHoney = 2;			// ditto, second bee type though
        public float InvurnableDuration = 3f;	//Player is temporarily marked as without Health if they just died
    }

    public class xmlClassLight : xmlClass
    {
        public float GlideSpeed = 300;
        public float GlideFall = 75;
        
        public float SeedDeathTime = .2f;			//Lifetime of the seed on the ground
        public float SeedDeathTimeFlying = 2f;		//lifetime of the seed in the air
        public int SeedDamage = 5;					//Damage of the seed
        public int SeedSpeed = 700;					// speeds of respective materials
        public int SeedSpeedFlying = 700;
        
        public float NutDamageRadius = 100f;		//Effective radius of area of effect
        public float NutDamageRadiusFlying = 100f;
        public int NutDamage = 25;					//base damage
        public int NutSpeed = 750;					//Speed of throw.
        public int NutSpeedFlying = 1250;
    }
    /// <summary>
    /// Player preferences with no defaults: a missing element leaves an int at 0, ScreenScale at 0
    /// and voiceEnable false.
    /// </summary>
    public class xmlSettings
    {
        public int BearPlayerHead;		//XML file for the settings of the game.
        public int TigerPlayerHead;
        public int SquirrelPlayerHead;
        public int SoundVolume;
        public int MusicVolume;
        public int AmbientVolume;
        public bool voiceEnable;
        public float ScreenScale;
        public int Preset;
    }
    

    public class xmlClassHeavy : xmlClass
    {
        public float GrenadeDamageRadius = 200f;	//effective explosiion radius
        public float GrenadeSpeed = 1000f;			// Speed of the Paw Grenade
        public int GrenadeDamage = 35;				// Damage
        public int ToungeDamage = 15;				// How much damage per toungelick.
    }
}
