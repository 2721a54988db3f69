using Microsoft.Xna.Framework;
using RalvaVel.GameObjects.Players;

namespace RalvaVel.Core.SoundEngine
{
    /// <summary>
    /// Where a 3D sound comes from; AudioManager copies it into an XNA AudioEmitter. A value
    /// type: every player, bullet and target holds one from the start without creating it, and
    /// a cue keeps the copy it was started with.
    /// </summary>
    public struct IEmitter
    {
        // position in the level, used for the distance volume
        public Vector2 Position;
        // position handed to the audio emitter
        public Vector3 Emulated3DPosition;
        public Vector3 Velocity;
        // the player whose sounds these are; a bullet's emitter names the shooter
        public BasePlayer Owner;
    }
}
