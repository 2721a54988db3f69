using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using RalvaVel.GameObjects.Bullets;
using RalvaVel.GameObjects.Players;


namespace RalvaVel.Core.SoundEngine
{
    /// <summary>
    /// This is an XACT sound manager that plays sound through groud XACT.
    /// Supports playing 3D sounds with a listner and multiple emmitters.
    /// </summary>
    public class AudioManager : Microsoft.Xna.Framework.GameComponent
    {
        #region managment
        private AudioEngine audioengine;
        private WaveBank wavebank;
        private SoundBank soundbank;
        /// <summary>
        /// XACT engine that drives sound playback
        /// </summary>
        public AudioEngine audioEngine { get { return audioengine; } set { audioengine = value; } }
        /// <summary>
        /// Contains wav files ready for XACT to create sounds
        /// </summary>
        public WaveBank waveBank { get { return wavebank; } set { wavebank = value; } }
        /// <summary>
        /// Hold sounds to be played
        /// </summary>
        public SoundBank soundBank { get { return soundbank; } set { soundbank = value; } }
        /// <summary>
        /// This is the ears in the scene (usually on the player)
        /// </summary>
        public AudioListener Listener { get { return listener; } }
        #endregion
        #region 3D audio
        /// <summary>
        /// Hear sound from in scene
        /// </summary>
        public AudioListener listener = new AudioListener();       
        AudioEmitter emitter = new AudioEmitter();
        List<AudioEmitter> activeEmitters = new List<AudioEmitter>();
        #endregion
        
        /// <summary>
        /// Finished cues are returned to these pools, and Play3DCue and PlayNormalCue reuse their
        /// holders.
        /// </summary>
        private List<Cue3D> activeCues = new List<Cue3D>();
        private List<JFCue> activeNormalCues = new List<JFCue>();
        Stack<Cue3D> cuePool = new Stack<Cue3D>();
        Stack<JFCue> NormalCuePool = new Stack<JFCue>();

        private class Cue3D
        {
            public Cue Cue;
            public IEmitter Emitter;
        }

        private class JFCue
        {
            public Cue Cue;
        }

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AudioManager"/> class
        /// </summary>
        /// <param name="game">The game.</param>
        public AudioManager(Game game)
            : base(game)
        { }
        #endregion
        #region fuctions
        public override void Initialize()
        {
            // The engine must be created before the banks, because both banks take it as a
            // constructor argument.
            audioEngine = new AudioEngine("Content/Sound.xgs");
            waveBank = new WaveBank(audioEngine,"Content/wavebank.xwb");
            soundBank = new SoundBank(audioEngine, "Content/soundbank.xsb");

            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The banks are disposed before the engine that owns them.
                    soundBank.Dispose();
                    waveBank.Dispose();
                    audioEngine.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// Both loops advance i only when nothing was removed, so RemoveAt does not skip the next
        /// entry.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //Normal sounds
            for (int i = 0; i < activeNormalCues.Count; )
            {
                JFCue currentCue = activeNormalCues[i];
                //removes sounds that are done
                if (currentCue.Cue.IsStopped)
                {
                    currentCue.Cue.Dispose();   //distory the cue
                    NormalCuePool.Push(currentCue);   //remove from pool
                    activeNormalCues.RemoveAt(i);       //remove from current sounds being played
                }
                else
                {
                    i++;
                }
            }

            //removes sounds that are done
            for (int i = 0; i < activeCues.Count; )
            {
                Cue3D currentCue = activeCues[i];
                //removes sounds that are done
                if (currentCue.Cue.IsStopped)
                {
                    currentCue.Cue.Dispose();           //distroy the cue =
                    cuePool.Push(currentCue);           //remove from pool
                    activeCues.RemoveAt(i);             //remove from current sounds being played

                }
                else
                {
                    Apply3D(currentCue);    //update the 3D locations
                    i++;
                }
            }
            // The engine update runs after all cues have their 3D values applied this frame.
            audioEngine.Update();   //update the engine for playing sounds
            
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Plays a 2d sound
        /// </summary>
        /// <param name="cueName"></param>
        /// <returns></returns>
        public Cue PlayNormalCue(string cueName)
        {
                //create a new cue and add it too the pool
                JFCue theCue = NormalCuePool.Count > 0 ? NormalCuePool.Pop() : new JFCue();
                theCue.Cue =  soundBank.GetCue(cueName);
                activeNormalCues.Add(theCue);
                activeNormalCues[activeNormalCues.Count - 1].Cue.Play();
                return theCue.Cue;
        }

        /// <summary>
        /// Only the most recently added cue with a matching name is stopped. The cue is not
        /// returned to the pool.
        /// </summary>
        public void StopNormalCue(string cueName)
        {
            for (int i = activeNormalCues.Count - 1; i >= 0; i--)
            {
                if (activeNormalCues[i].Cue.Name == cueName)
                {
                    activeNormalCues[i].Cue.Stop(AudioStopOptions.Immediate);
                    activeNormalCues[i].Cue.Dispose();
                    activeNormalCues.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Only the most recently added matching 3D cue is stopped and removed. Its holder is not
        /// pooled.
        /// </summary>
        public void Stop3DCue(string cueName)
        {
            for (int i = activeCues.Count - 1; i >= 0; i--)
            {
                if (activeCues[i].Cue.Name == cueName)
                {
                    activeCues[i].Cue.Stop(AudioStopOptions.Immediate);
                    activeCues[i].Cue.Dispose();
                    activeCues.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Play a cue in 3d space
        /// </summary>
        /// <param name="cueName">name of sound in sound bank</param>
        /// <param name="emitter">The emmitter to play from</param>
        /// <returns></returns>
        public Cue Play3DCue(string cueName, IEmitter emitter)
        {
            Cue3D playingCue;

            //get a qued cue of this type
            if (cuePool.Count > 0)
            {
                playingCue = cuePool.Pop();
            }
            //or create a new one
            else
            {
                playingCue = new Cue3D();
            }

            //get attributes
            playingCue.Cue = soundBank.GetCue(cueName);
            playingCue.Emitter = emitter;
            // The distance is taken in 2D from the listener to the emitter's position. For
            // example, listener (0,0) and emitter (3,4) give a DistanceVolume of 5.
            playingCue.Cue.SetVariable("DistanceVolume", CalculateDistance(listener.Position, new Vector3(playingCue.Emitter.Position, 0.0f)));
            
            // 3D values are applied before Play, so the first audible frame already uses the
            // emitter position.
            Apply3D(playingCue);
            playingCue.Cue.Play();
            activeCues.Add(playingCue);
            return playingCue.Cue;
        }

        /// <summary>
        /// Check distance between two points (for sound falloff)
        /// </summary>
        /// <param name="listenerx">player position</param>
        /// <param name="emitterx">sound position</param>
        /// <returns></returns>
        public float CalculateDistance(Vector3 listenerx,Vector3 emitterx)
        {
            // Z is dropped, so only X and Y distance counts.
            Vector2 l = new Vector2(listenerx.X, listenerx.Y);
            Vector2 e = new Vector2(emitterx.X, emitterx.Y);
            return Vector2.Distance(l,e);
        }

        /// <summary>
        /// This updates the 3D sounds to make them always move the emmiter coords to the player
        /// so that it appears the sound is actualy coming from the source
        /// </summary>
        private void Apply3D(Cue3D cue3D)
        {
            // The shared emitter starts at the cue's own emitter for this cue.
            emitter.Position = cue3D.Emitter.Emulated3DPosition;
            emitter.Velocity = cue3D.Emitter.Velocity;
            //loop until you find a bullet owned by the emitter owner to get the proper emit position
            if (Globals.g.GameType == GameType.MultiPlayer)
            {
                // When bullets exist, the shared emitter takes the position of the last matching
                // bee or flying nut in the list. The later items overwrite the earlier ones, and
                // with none matching it keeps the cue's own position.
                if (Globals.g.GameManager.Bullets.Count >= 1)
                {
                    foreach (var item in Globals.g.GameManager.Bullets)
                    {
                        if (item.BulletType == BulletType.Bee)
                        {
                            // A bee counts only if its owner matches the cue's emitter owner. Any
                            // flying nut counts regardless of owner.
                            if (item.Owner == cue3D.Emitter.Owner)
                            {
                                emitter.Position = item.Emitter.Emulated3DPosition;
                                emitter.Velocity = item.Emitter.Velocity;
                                cue3D.Cue.SetVariable("LoopVolume", CalculateDistance(listener.Position, new Vector3(item.theBody.Position, 0.0f)));
                            }
                        }
                        else if (item.BulletType == BulletType.Nut)
                        {
                            if (((Nuts)item).Flying)
                            {
                                emitter.Position = item.Emitter.Emulated3DPosition;
                                emitter.Velocity = item.Emitter.Velocity;
                                cue3D.Cue.SetVariable("LoopVolume", CalculateDistance(listener.Position, new Vector3(item.theBody.Position, 0.0f)));
                            }
                        }
                    }
                }
                else
                {
                    //set the emmiter positions to the approp player (XACT does not play sounds if no owner
                    emitter.Position = cue3D.Emitter.Emulated3DPosition;
                    emitter.Velocity = cue3D.Emitter.Velocity;
                }
            }
            else if (Globals.g.GameType == GameType.SinglePlayer)
            {
                if (Globals.g.spManager.Bullets.Count >= 1)
                {
                    foreach (var item in Globals.g.spManager.Bullets)
                    {
                        if (item.BulletType == BulletType.Bee)
                        {
                            if (item.Owner == cue3D.Emitter.Owner)
                            {
                                emitter.Position = item.Emitter.Emulated3DPosition;
                                emitter.Velocity = item.Emitter.Velocity;
                                cue3D.Cue.SetVariable("LoopVolume", CalculateDistance(listener.Position, new Vector3(item.theBody.Position, 0.0f)));
                            }
                        }
                        else if (item.BulletType == BulletType.Nut)
                        {
                            if (((Nuts)item).Flying)
                            {
                                emitter.Position = item.Emitter.Emulated3DPosition;
                                emitter.Velocity = item.Emitter.Velocity;
                                cue3D.Cue.SetVariable("LoopVolume", CalculateDistance(listener.Position, new Vector3(item.theBody.Position, 0.0f)));
                            }
                        }
                    }
                }
                else
                {
                    //set the emmiter positions to the approp player (XACT does not play sounds if no owner
                    emitter.Position = cue3D.Emitter.Emulated3DPosition;
                    emitter.Velocity = cue3D.Emitter.Velocity;
                }
            }


            //send data to engine
            cue3D.Cue.Apply3D(listener, emitter);
        }
        #endregion
    }
}
