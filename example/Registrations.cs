// Every scene that the game's code loads and every prefab that Resources.Load asks for, each with its builder.
using UnityEngine;

namespace Host
{
    public static class Registrations
    {
        public static void registerAll()
        {
        }
    }
}
