namespace RalvaVel
{
    /// <summary>
    /// The kind of game being played; Unknown while in the menus.
    /// </summary>
    public enum GameType
    {
        Unknown,
        SinglePlayer,
        MultiPlayer
    }
}
