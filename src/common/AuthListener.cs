/*
 * Static events through which any code can learn of a login or of updated song records. The notify
 * methods raise them and do nothing when no handler is subscribed.
 */
using System;

namespace QuaroNor
{
    public class AuthListener
    {
        public static event Action onLoggedIn;
        public static event Action onSongRecordsUpdated;

        public static void notifyOnLoggedIn()
        {
            if (onLoggedIn != null)
            {
                onLoggedIn();
            }
        }

        public static void notifyOnSongRecordsUpdated()
        {
            if (onSongRecordsUpdated != null)
            {
                onSongRecordsUpdated();
            }
        }
    }
}
