namespace RalvaVel.Debug
{
    /// <summary>
    /// One line of the match time line kept by DeathKillStats.
    /// </summary>
    public class TimeLine
    {
        public string text;
    }
}
