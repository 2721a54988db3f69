namespace RalvaVel.Core.Graphics
{
    /// <summary>
    /// What a player's animations show. Sent over the network as a byte, so both peers must
    /// keep this order; Idle (0) is the start.
    /// </summary>
    public enum AnimationState : byte
    {
        Idle,
        Run,
        Jump,
        Fall,
        BeginFly,
        Fly,
        EndFly,
        IdleShoot,
        RunShoot,
        JumpShoot,
        FallShoot,
        BeginFlyShoot,
        FlyShoot,
        Tounge
    }
}
