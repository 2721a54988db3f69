namespace RalvaVel
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns.
            using (GameCore game = new GameCore())
            {
                // These machines have no Xbox 360 controller: the stand-in pad follows the keyboard.
                if (System.Array.IndexOf(args, "--virtual-pad") >= 0)
                    game.Components.Add(new Stubs.Input.VirtualGamePad(game));
                game.Run();
            }
        }
    }
}
