namespace QuaroNor.UI
{
    public static class GameManagerSetting
    {
        /// <summary>How far (world units) ahead of the ball the platforms are built.</summary>
        public static float platformsSize = 30f;
        /// <summary>The most platforms active at once.</summary>
        public static int platformsNumber = 15;
        public static bool effectParticle = true;
        public static bool effectStarFly = true;
    }
}
