/*
 * Builds cue names from game enums and strings and hands them to an AudioManager, so game code
 * asks for sounds by material, player class, bullet type or state instead of by cue name. Three
 * dictionaries, filled once in the constructor, map events, classes and bullet types to name
 * fragments. Each method joins a fixed prefix, a fragment and a suffix, then calls Play3DCue or
 * Stop3DCue with an emitter, or PlayNormalCue or StopNormalCue without one. Most methods take a
 * StateController, so a stop call must rebuild exactly the name its start used. Volume and
 * stop-all methods reach categories by name through the manager's audioEngine.
 */
#region Using Statements
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using RalvaVel;
#endregion

namespace RalvaVel.Core.SoundEngine
{
    /// <summary>
    /// This class makes it easier to call methods in the audiomanager connected to 
    /// objects in the game themselves.
    /// </summary>
    public class AudioCaller
    {
        #region Private members
        /// <summary>
        /// This dictionary contains all the gameobjectsevents with corresponding sound soutions
        /// </summary>
        private Dictionary<EventController, string> EventDictionary = new Dictionary<EventController, string>();
        /// <summary>
        /// This dictionary contains subclass names for each class of player
        /// </summary>
        private Dictionary<GameObjects.Players.ClassType, string> ClassDictionary = new Dictionary<GameObjects.Players.ClassType, string>();
        /// <summary>
        /// This dictionary contains the different bullettype and correseponfing string.
        /// </summary>
        private Dictionary<GameObjects.Bullets.BulletType, string> BulletExpDictionary = new Dictionary<GameObjects.Bullets.BulletType, string>(); 
        
        /// <summary>
        /// Audiomanager object storage.
        /// </summary>
        private AudioManager audiomanager;

        /// <summary>
        /// Category for changing volume
        /// </summary>
        AudioCategory category;
        #endregion

        /// <summary>
        /// A method for initializing the events and dictionary content
        /// </summary>
        public void InitEventDictionary() 
        {
            // The move events map to "move_" fragments, and the dirt event maps to the "gravel"
            // text, so move_dirt yields the cue name "sfx_player_move_gravel". Only these twelve
            // events get entries; looking up any value without one throws KeyNotFoundException.
            EventDictionary.Add(EventController.move_grass, "move_grass");
            EventDictionary.Add(EventController.move_stone, "move_stone");
            EventDictionary.Add(EventController.move_dirt, "move_gravel");
            EventDictionary.Add(EventController.move_wood, "move_wood");

            // Land events follow the same pattern, with land_dirt mapped to "land_gravel".
            EventDictionary.Add(EventController.land_grass, "land_grass");
            EventDictionary.Add(EventController.land_stone, "land_stone");
            EventDictionary.Add(EventController.land_dirt, "land_gravel");
            EventDictionary.Add(EventController.land_wood, "land_wood");

            // Jump events likewise, with jump_dirt mapped to "jump_gravel"; SFX_Player_jump and
            // SFX_3D_PlayerJump read these entries.
            EventDictionary.Add(EventController.jump_grass, "jump_grass");
            EventDictionary.Add(EventController.jump_stone, "jump_stone");
            EventDictionary.Add(EventController.jump_dirt, "jump_gravel");
            EventDictionary.Add(EventController.jump_wood, "jump_wood");
        }
        /// <summary>
        /// A method for initializing the Subclassdictionary that contains all subclasses of players
        /// </summary>
        public void InitClassDictionary() 
        {
            // Class fragments end in an underscore so callers can append a suffix directly. For
            // example, Heavy gives "large_", which SFX_3D_PlayShot turns into
            // "sfx_weapon_large_shoot". A ClassType without an entry throws on lookup.
            ClassDictionary.Add(GameObjects.Players.ClassType.Light, "small_");
            ClassDictionary.Add(GameObjects.Players.ClassType.Medium, "medium_");
            ClassDictionary.Add(GameObjects.Players.ClassType.Heavy, "large_");
        }
        /// <summary>
        /// A method for initializing the Weaponclassdictionary that contains all weapons exposion sounds.
        /// </summary>
        public void InitBulletExpDictionary() 
        {
            // Bullet fragments also end in an underscore. SFX_3D_ShootExplosion appends
            // "explosion", so Bee becomes "sfx_weapon_bee_explosion".
            BulletExpDictionary.Add(GameObjects.Bullets.BulletType.Bee, "bee_");
            // The Grenade entry uses the fragment "painapple_" exactly as written, so its cue name
            // is "sfx_weapon_painapple_explosion". The audio project must hold a cue under that
            // exact spelling.
            BulletExpDictionary.Add(GameObjects.Bullets.BulletType.Grenade, "painapple_");
            BulletExpDictionary.Add(GameObjects.Bullets.BulletType.Honey, "honey_");
            BulletExpDictionary.Add(GameObjects.Bullets.BulletType.Nut, "nut_");
            BulletExpDictionary.Add(GameObjects.Bullets.BulletType.Seed, "seed_");
        }

        /// <summary>
        /// A constructor creating an instance of the audiocaller class
        /// It also initates the dictionaries used in the class.
        /// </summary>
        /// <param name="audiomanager">The audiomanager.</param>
        public AudioCaller(AudioManager audiomanager) 
        {
            // The manager is stored before the dictionaries are filled. The constructor never
            // dereferences it, so a null manager only fails at the first sound call.
            this.audiomanager = audiomanager;
            //Initializes the dictionaries.
            InitEventDictionary();
            // The Init methods use Dictionary.Add, which throws ArgumentException on a duplicate
            // key. Each can therefore run only once per instance, and the constructor already runs
            // all three.
            InitClassDictionary();
            InitBulletExpDictionary();
        }

		/// <summary>
		/// Looks up the event's fragment and plays it as a positioned cue at the emitter; for
		/// example, move_wood gives "sfx_player_move_wood".
		/// </summary>
		public void SFX_3D_PlayFootSteps(EventController material, IEmitter emitter)
		{
            audiomanager.Play3DCue("sfx_player_" + EventDictionary[material], emitter);
		}
        /// <summary>
        /// A method for calling the audiomanagers playcue belonging to the shoot sound of the player
        /// </summary>
        /// <param name="m_class">The playerclass</param>
        /// <param name="emitter">The emitter.</param>
        public void SFX_3D_PlayShot(GameObjects.Players.ClassType m_class, IEmitter emitter) 
        {
            // Positioned shot sound: Medium gives "sfx_weapon_medium_shoot", played at the
            // emitter.
            audiomanager.Play3DCue("sfx_weapon_" + ClassDictionary[m_class] + "shoot", emitter);
        }
        /// <summary>
        /// A method for calling the audiomanagers playcue belonging to the player dying in practice mode
        /// </summary>
        /// <param name="emitter">The emitter.</param>
        public void SFX_PracticeDie(IEmitter emitter)
        {
            // The cue name is used as is, without the "sfx_" prefix the other 3D methods add.
            audiomanager.Play3DCue("practice_hit", emitter);
        }
        /// <summary>
        /// A method for calling the audiomanagers playcue belonging to the alt shoot sound of the player
        /// </summary>
        /// <param name="emitter">The emitter.</param>
        public Cue SFX_3D_PlayShotAlt(StateController state, GameObjects.Players.ClassType m_class, IEmitter emitter, bool isFlying)
        {
            // Only start returns a Cue, the one Play3DCue hands back, so the caller can keep it;
            // stop and any other state fall through to the null return. Start and stop pick
            // "shootAlt" or "shootAlt_flying" from isFlying, so the stop call must pass the
            // isFlying value used at start.
            switch (state)
            {
                case StateController.start:
                    if (!isFlying)
                    {
                        return audiomanager.Play3DCue("sfx_weapon_" + ClassDictionary[m_class] + "shootAlt", emitter);
                    }
                    else
                    {
                        // For example, Light while flying plays
                        // "sfx_weapon_small_shootAlt_flying".
                        return audiomanager.Play3DCue("sfx_weapon_" + ClassDictionary[m_class] + "shootAlt_flying", emitter);
                    }
                case StateController.stop:
                    if (!isFlying)
                        audiomanager.Stop3DCue("sfx_weapon_" + ClassDictionary[m_class] + "shootAlt");
                    else
                        audiomanager.Stop3DCue("sfx_weapon_" + ClassDictionary[m_class] + "shootAlt_flying");
                    break;
                default:
                    // Any state other than start or stop stops only the ground cue, whatever
                    // isFlying says, so a flying cue keeps running here.
                    audiomanager.Stop3DCue("sfx_weapon_" + ClassDictionary[m_class] + "shootAlt");
                    break;
            }
            return null;
        }

        /// <summary>
        /// A method for calling the audiomanagers playcue belonging to the jump sound of the player.
        /// </summary>
        /// <param name="m_event">E_event.</param>
        /// <param name="emitter">The emitter.</param>
        public void SFX_3D_PlayerJump(EventController m_event, IEmitter emitter) 
        {
            // Uses the same lookup as the footstep method and accepts any EventController with an
            // entry, so a move or land event passed here plays that cue instead of a jump.
            audiomanager.Play3DCue("sfx_player_" + EventDictionary[m_event], emitter);
        }
        /// <summary>
        /// A method for calling the audiomanagers playcue belonging to the hurt sound of the player
        /// </summary>
        /// <param name="m_class">The playerclass</param>
        /// <param name="emitter">The emitter.</param>
        public void SFX_3D_PlayerHurt(GameObjects.Players.ClassType m_class, IEmitter emitter) 
        {
            // Heavy gives "sfx_player_large_hurt"; these player sounds use the "sfx_player_"
            // prefix, not the "sfx_weapon_" one the shot cues use.
            audiomanager.Play3DCue("sfx_player_" + ClassDictionary[m_class] +"hurt", emitter);

        }
        /// <summary>
        /// A method for calling the audiomanagers playcue belonging to the death sound of the player
        /// </summary>
        /// <param name="m_class">The playerclass</param>
        /// <param name="emitter">The emitter.</param>
        public void SFX_3D_PlayerDeath(GameObjects.Players.ClassType m_class, IEmitter emitter) 
        {
            // For example, Light gives "sfx_player_small_death".
            audiomanager.Play3DCue("sfx_player_" + ClassDictionary[m_class] + "death", emitter);
        }
        /// <summary>
        /// A method for calling the audiomanagers playcue belonging to the explotions of the bullets of the player
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="emitter">The emitter.</param>
        public void SFX_3D_ShootExplosion(GameObjects.Bullets.BulletType type, IEmitter emitter) 
        {
            // Nut gives "sfx_weapon_nut_explosion". A BulletType with no entry throws
            // KeyNotFoundException before any sound starts.
            audiomanager.Play3DCue("sfx_weapon_" + BulletExpDictionary[type] + "explosion", emitter);
        }
        
        /// <summary>
        /// A method for setting the volume for GUI sound effects
        /// </summary>
        /// <param name="vol">The volume,from 0 to 1.</param>
        public void SetGUIVolume(float vol) 
        {
            // The category is looked up by name on each call. The name must exist in the audio
            // engine's project, or GetCategory fails.
            category = audiomanager.audioEngine.GetCategory("Gui");
            // The looked-up category is kept in the shared category field, which every volume call
            // overwrites, so after a later SetMusicVolume it holds Music rather than Gui. The
            // value is passed to SetVolume without clamping.
            category.SetVolume(vol);
        }

        /// <summary>
        /// A method for setting the volume for Music
        /// </summary>
        /// <param name="vol">The volume,from 0 to 1.</param>
        public void SetMusicVolume(float vol)
        {
            // Same lookup-and-set pattern for the "Music" category, which StopAll also halts.
            category = audiomanager.audioEngine.GetCategory("Music");
            category.SetVolume(vol);
        }

        /// <summary>
        /// A method for setting the volume for Soundeffects 
        /// </summary>
        /// <param name="vol">The volume,from 0 to 1.</param>
        public void SetSoundEffectsVolume(float vol)
        {
            // Volume for the "Sfx" category, which StopAll also halts.
            category = audiomanager.audioEngine.GetCategory("Sfx");
            category.SetVolume(vol);
        }

        /// <summary>
        /// A method for setting the volume for Ambience
        /// </summary>
        /// <param name="vol">The volume,from 0 to 1.</param>
        public void SetAmbienceVolume(float vol)
        {
            // Volume for "Ambience"; after this call the shared field holds the Ambience category.
            category = audiomanager.audioEngine.GetCategory("Ambience");
            category.SetVolume(vol);
        }
        /// <summary>
        /// A method for playing a soundeffect on navigating the menu
        /// </summary>
        /// <param name="state">Controlls the sound</param>
        public void SFX_Navigate_Menu(StateController state)
        {
            // This is the two-state pattern the methods below share: start plays the named cue,
            // while stop and any other StateController value both stop it, so only start ever
            // begins a sound.
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_menu_nav");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_menu_nav");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_menu_nav");
                    break;
            }
        }
        /// <summary>
        /// A method for playing a soundeffect on navigatinng backwards in the menu
        /// </summary>
        /// <param name="state">Controlls the sound</param>
        public void SFX_Navigate_Menu_back(StateController state)
        {
            // Same pattern as SFX_Navigate_Menu, with the fixed cue "sfx_menu_back".
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_menu_back");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_menu_back");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_menu_back");
                    break;
            }
        }
        /// <summary>
        /// A method for playing a soundeffect on navigating forwards in the menu
        /// </summary>
        /// <param name="state">Controlls the sound</param>
        public void SFX_Navigate_Menu_forward(StateController state)
        {
            // Same pattern with "sfx_menu_forward".
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_menu_forward");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_menu_forward");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_menu_forward");
                    break;
            }
        }
        /// <summary>
        /// A method for playing a soundeffect on when a player disappears
        /// </summary>
        /// <param name="state">Controlls the sound</param>
        public void SFX_Player_Gone_Like_The_Wind(StateController state)
        {
            // The cue name "death_dissapear" is used as spelled and carries no "sfx_" prefix.
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("death_dissapear");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("death_dissapear");
                    break;
                default:
                    audiomanager.StopNormalCue("death_dissapear");
                    break;
            }
        }


        /// <summary>
        /// calls AudioManager object and plays a 2D Cue.
        /// 
        /// </summary>
        /// <param name="material"></param>
        public void SFX_Player_jump(string material, StateController state)
        {
            // Material strings are matched exactly and case-sensitively. "Dirt", "Grass" and
            // "Wood" pick their events, while any other text, including "Stone", "dirt" or null,
            // keeps the stone default. For example, "Dirt" with start plays
            // "sfx_player_jump_gravel".
            EventController eventController = EventController.jump_stone;
            switch (material)
            {
                case "Dirt":
                    eventController = EventController.jump_dirt;
                    break;
                case "Grass":
                    eventController = EventController.jump_grass;
                    break;
                case "Wood":
                    eventController = EventController.jump_wood;
                    break;
                default:
                    break;
            }
            // Play and stop both rebuild the name from the material, so stopping needs the
            // material used at start; a different material targets a different cue name.
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_player_" + EventDictionary[eventController]);
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_player_" + EventDictionary[eventController]);
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_player_" + EventDictionary[eventController]);
                    break;
            }
        }

        /// <summary>
        /// Non-positioned counterpart of SFX_3D_PlayerHurt, built from the same "sfx_player_" plus
        /// class fragment plus "hurt" name but played without an emitter.
        /// </summary>
        public void SFX_Player_hurt(StateController state, GameObjects.Players.ClassType m_class)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_player_" + ClassDictionary[m_class] + "hurt");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_player_" + ClassDictionary[m_class] + "hurt");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_player_" + ClassDictionary[m_class] + "hurt");
                    break;
            }
        }

        /// <summary>
        /// Non-positioned counterpart of SFX_3D_PlayerDeath; Medium with start plays
        /// "sfx_player_medium_death".
        /// </summary>
        public void SFX_Player_death(StateController state, GameObjects.Players.ClassType m_class)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_player_" + ClassDictionary[m_class] + "death");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_player_" + ClassDictionary[m_class] + "death");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_player_" + ClassDictionary[m_class] + "death");
                    break;
            }
        }

        /// <summary>
        /// Fixed cue "sfx_powers_heal" under the shared start/stop pattern.
        /// </summary>
        public void SFX_Power_Heal(StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_powers_heal");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_powers_heal");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_powers_heal");
                    break;
            }
        }

        public void SFX_LogoSound(StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_jalverixlogo");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_jalverixlogo");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_jalverixlogo");
                    break;
            }
        }
        /// <summary>
        /// The network methods each use a fixed "sfx_network_" cue name with the shared start/stop
        /// pattern.
        /// </summary>
        public void SFX_Network_foundserver(StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_network_foundserver");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_network_foundserver");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_network_foundserver");
                    break;
            }
        }
        public void SFX_network_working(StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_network_working");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_network_working");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_network_working");
                    break;
            }
        }
        public void SFX_Network_newplayer(StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_network_newplayer");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_network_newplayer");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_network_newplayer");
                    break;
            }
        }

        /// <summary>
        /// Non-positioned shot sound: Heavy with start plays "sfx_weapon_large_shoot", and stop
        /// with the same class stops that name.
        /// </summary>
        public void SFX_PlayerFire(GameObjects.Players.ClassType m_class, StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_weapon_" + ClassDictionary[m_class] + "shoot");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_weapon_" + ClassDictionary[m_class] + "shoot");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_weapon_" + ClassDictionary[m_class] + "shoot");
                    break;
            }
        }
        public void SFX_PlayerFireAlt(GameObjects.Players.ClassType m_class, StateController state, bool isFlying)
        {
            switch (state)
            {
                // Start and stop pick the flying or ground cue, so stop must pass the isFlying
                // value that start used. Default stops only the ground cue "shootAlt".
                case StateController.start:
                    if (!isFlying)
                        audiomanager.PlayNormalCue("sfx_weapon_" + ClassDictionary[m_class] + "shootAlt");
                    else
                        audiomanager.PlayNormalCue("sfx_weapon_" + ClassDictionary[m_class] + "shootAlt_flying");
                    break;
                case StateController.stop:
                    if (!isFlying)
                        audiomanager.StopNormalCue("sfx_weapon_" + ClassDictionary[m_class] + "shootAlt");
                    else
                        audiomanager.StopNormalCue("sfx_weapon_" + ClassDictionary[m_class] + "shootAlt_flying");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_weapon_" + ClassDictionary[m_class] + "shootAlt");
                    break;
            }
        }
        public void SFX_Powers_hurt(StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_powers_hurt");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_powers_hurt");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_powers_hurt");
                    break;
            }
        }
        /// <summary>
        /// The plant stage is tested with three separate ifs, not else branches. One value equals
        /// at most one stage, so at most one cue plays or stops, and a value other than hold,
        /// release or retrieve does nothing.
        /// </summary>
        public void SFX_Plant(PlantController m_plant, StateController state)
        {
            switch (state)
            {
                case StateController.start:

                    if (m_plant == PlantController.hold)
                    {
                        audiomanager.PlayNormalCue("sfx_weapon_plant_hold");
                    }
                    if (m_plant == PlantController.release)
                    {
                        audiomanager.PlayNormalCue("sfx_weapon_plant_release");
                    }
                    if (m_plant == PlantController.retrieve)
                    {
                        audiomanager.PlayNormalCue("sfx_weapon_plant_retrieve");
                    }
                    break;
                // Stop mirrors start stage by stage, so the stage passed must match the one that
                // started the cue.
                case StateController.stop:
                    if (m_plant == PlantController.hold)
                    {
                        audiomanager.StopNormalCue("sfx_weapon_plant_hold");
                    }
                    if (m_plant == PlantController.release)
                    {
                        audiomanager.StopNormalCue("sfx_weapon_plant_release");
                    }
                    if (m_plant == PlantController.retrieve)
                    {
                        audiomanager.StopNormalCue("sfx_weapon_plant_retrieve");
                    }
                    break;
                default:
                    if (m_plant == PlantController.hold)
                    {
                        audiomanager.StopNormalCue("sfx_weapon_plant_hold");
                    }
                    if (m_plant == PlantController.release)
                    {
                        audiomanager.StopNormalCue("sfx_weapon_plant_release");
                    }
                    if (m_plant == PlantController.retrieve)
                    {
                        audiomanager.StopNormalCue("sfx_weapon_plant_retrieve");
                    }
                    break;
            }
        }
        /// <summary>
        /// Same material mapping as SFX_Player_jump but for move events. The default is move_stone,
        /// so an unmatched string plays "sfx_player_move_stone".
        /// </summary>
        public void SFX_Player_Move(string material, StateController state)
        {
            EventController eventController = EventController.move_stone;
            switch (material)
            {
                case "Dirt":
                    eventController = EventController.move_dirt;
                    break;
                case "Grass":
                    eventController = EventController.move_grass;
                    break;
                case "Wood":
                    eventController = EventController.move_wood;
                    break;
                default:
                    break;
            }
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_player_" + EventDictionary[eventController]);
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_player_" + EventDictionary[eventController]);
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_player_" + EventDictionary[eventController]);
                    break;
            }
        }
        /// <summary>
        /// Land version of the mapping; "Grass" with start gives "sfx_player_land_grass", and
        /// unmatched text falls back to land_stone.
        /// </summary>
        public void SFX_Player_Land(string material, StateController state)
        {
            EventController eventController = EventController.land_stone;
            switch (material)
            {
                case "Dirt":
                    eventController = EventController.land_dirt;
                    break;
                case "Grass":
                    eventController = EventController.land_grass;
                    break;
                case "Wood":
                    eventController = EventController.land_wood;
                    break;
                default:
                    break;
            }
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_player_" + EventDictionary[eventController]);
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_player_" + EventDictionary[eventController]);
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_player_" + EventDictionary[eventController]);
                    break;
            }
        }
        /// <summary>
        /// Fixed cue "sfx_weapon_gun_hit_take" under the shared start/stop pattern.
        /// </summary>
        public void SFX_Weapon_Gun_Hit_take(StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("sfx_weapon_gun_hit_take");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("sfx_weapon_gun_hit_take");
                    break;
                default:
                    audiomanager.StopNormalCue("sfx_weapon_gun_hit_take");
                    break;
            }
        }

        /// <summary>
        /// Menu music starts and stops through the one fixed cue name "music_menu".
        /// </summary>
        public void music_menu(StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("music_menu");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("music_menu");
                    break;
                default:
                    audiomanager.StopNormalCue("music_menu");
                    break;
            }
        }
        public void music_practice(StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("music_practice");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("music_practice");
                    break;
                default:
                    audiomanager.StopNormalCue("music_practice");
                    break;
            }
        }
        /// <summary>
        /// The cue name here is a fixed string that does not follow the method name, so renaming
        /// either side needs care.
        /// </summary>
        public void music_ralvavelslogo(StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("music_jalverixgameslogo");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("music_jalverixgameslogo");
                    break;
                default:
                    audiomanager.StopNormalCue("music_jalverixgameslogo");
                    break;
            }
        }
        public void ambience_jungle(StateController state)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("amb_jungle");
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("amb_jungle");
                    break;
                default:
                    audiomanager.StopNormalCue("amb_jungle");
                    break;
            }
        }
        /// <summary>
        /// The level text is appended unchanged, so level "2" gives "music_ingame_2". Stop must
        /// pass the same level string, or it targets a different cue name.
        /// </summary>
        public void music_inGame(StateController state,string level)
        {
            switch (state)
            {
                case StateController.start:
                    audiomanager.PlayNormalCue("music_ingame_" + level);
                    break;
                case StateController.stop:
                    audiomanager.StopNormalCue("music_ingame_" + level);
                    break;
                default:
                    audiomanager.StopNormalCue("music_ingame_" + level);
                    break;
            }
        }
        /// <summary>
        /// Stops all ongoing sounds in different categories
        /// </summary>
        public void StopAll()
        {
            // Only the Sfx, Music and Ambience categories are stopped, so Gui sounds keep playing.
            // AsAuthored lets each cue end as set up in the audio project rather than cutting off
            // at once, and each category is looked up by name on every call.
            audiomanager.audioEngine.GetCategory("Sfx").Stop(AudioStopOptions.AsAuthored);
            audiomanager.audioEngine.GetCategory("Music").Stop(AudioStopOptions.AsAuthored);
            audiomanager.audioEngine.GetCategory("Ambience").Stop(AudioStopOptions.AsAuthored);
        }
    }
    
}
