namespace RalvaVel.Core.SoundEngine
{
    /// <summary>
    /// Starts or stops a cue; AudioCaller treats anything but start as stop.
    /// </summary>
    public enum StateController
    {
        start,
        stop
    }

    /// <summary>
    /// Footstep, landing and jump events per ground material (keys of AudioCaller's EventDictionary).
    /// </summary>
    public enum EventController
    {
        move_grass,
        move_stone,
        move_dirt,
        move_wood,
        land_grass,
        land_stone,
        land_dirt,
        land_wood,
        jump_grass,
        jump_stone,
        jump_dirt,
        jump_wood
    }

    /// <summary>
    /// The steps of planting a seed, for AudioCaller.SFX_Plant.
    /// </summary>
    public enum PlantController
    {
        hold,
        release,
        retrieve
    }
}
