// Stand-in for Steamworks.NET: no server is ever contacted. Achievements unlocked are kept in memory,
// and each new one is announced on standard output, as Steam's overlay shows it.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool running { get; private set; } = true;
        public static void Shutdown()
        {
            running = false;
            Console.WriteLine("steam: shutdown");
        }
    }

    public static class SteamUserStats
    {
        static readonly List<string> unlocked = new List<string>();

        public static bool SetAchievement(string name)
        {
            if (!SteamAPI.running) return false;
            if (!unlocked.Contains(name))
            {
                unlocked.Add(name);
                Console.WriteLine("steam: achievement " + name);
            }
            return true;
        }

        public static bool StoreStats() => SteamAPI.running;
    }
}
