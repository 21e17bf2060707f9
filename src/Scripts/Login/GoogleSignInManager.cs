/*
 * Wraps the Google Sign-In plugin's default instance in a lazily created singleton. signIn starts
 * a sign-in and passes the finished task to the callback; that task may be faulted or cancelled,
 * so the callback has to check it. signOut forwards straight to the plugin.
 */
using System;
using System.Threading.Tasks;
using Google;

namespace QuaroNor.UI
{
    public class GoogleSignInManager
    {
        private static GoogleSignInManager instance;

        public static GoogleSignInManager getInstance()
        {
            if (instance == null)
            {
                instance = new GoogleSignInManager();
            }
            return instance;
        }

        // the callback runs where the sign-in task completes (the player loop)
        public void signIn(Action<Task<GoogleSignInUser>> callback)
        {
            GoogleSignIn.DefaultInstance.SignIn().ContinueWith(callback, TaskContinuationOptions.ExecuteSynchronously);
        }

        public void signOut()
        {
            GoogleSignIn.DefaultInstance.SignOut();
        }
    }
}
