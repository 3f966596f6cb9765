using System;

namespace FoxOnTheRun
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // using disposes the game and its graphics resources when Run returns.
            using (Game1 game = new Game1())
                game.Run();
        }
    }
}
