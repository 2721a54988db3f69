namespace RalvaVel
{
    /// <summary>
    /// The trigger numbers Input.IsNewTriggerPressed takes.
    /// </summary>
    public static class Triggers
    {
        public const int Left = 0;
        public const int Right = 1;
    }
}
