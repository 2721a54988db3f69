namespace RalvaVel.Levels
{
    /// <summary>
    /// Draw orders of a level's parts. Background takes the parallax one as its level number,
    /// so it stays 0: Level_00's parallax set.
    /// </summary>
    public enum ZIndex
    {
        ParallaxBackground = 0
    }
}
