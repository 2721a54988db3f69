namespace RalvaVel.GameObjects.Bullets
{
    /// <summary>
    /// What a bullet is, and what a player died by. Sent over the network as a byte; None (0)
    /// means the player has not died by anything.
    /// </summary>
    public enum BulletType : byte
    {
        None,
        Honey,
        Grenade,
        Bee,
        Nut,
        Seed,
        Tounge
    }
}
