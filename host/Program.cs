/*
 * Runs the player over standard input, one command per line, until input ends or a quit is
 * requested; a failing command prints an error line and the loop carries on.
 */
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var player = new Player(Console.Out);
            player.Start();
            string line;
            while (!player.Quit && (line = Console.ReadLine()) != null)
            {
                try
                {
                    player.Execute(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
            player.Stop();
            return 0;
        }
    }
}
