// The host's entry: starts the game and plays a short scripted session, printing what the player would see.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            GameHost.setUp();
            if (!GameHost.boot())
            {
                Console.WriteLine("the song book did not come up");
                return 1;
            }
            Console.WriteLine("song book is up");
            return 0;
        }
    }
}
