// Stand-in for the Google Sign-In plugin (Google namespace): SignIn answers with the account that the host or a test set in GoogleSignIn.configuredAccount; none: the task faults with SignInException(Canceled), as when the user backs out.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Google
{
    public enum GoogleSignInStatusCode { Canceled }

    public class GoogleSignInUser
    {
        public string UserId { get; private set; }
        public string DisplayName { get; private set; }
        public string Email { get; private set; }

        // The stand-in's own: an account to configure.
        public GoogleSignInUser(string userId, string displayName, string email)
        {
            UserId = userId;
            DisplayName = displayName;
            Email = email;
        }
    }

    public class GoogleSignIn
    {
        // The stand-in's own (not Google's): the device's Google account (null: none).
        public static GoogleSignInUser configuredAccount;
        public static GoogleSignIn DefaultInstance { get; } = new GoogleSignIn();

        // Stand-in only: no account.
        public static void standInReset()
        {
            configuredAccount = null;
        }

        public Task<GoogleSignInUser> SignIn()
        {
            var answer = new TaskCompletionSource<GoogleSignInUser>();
            GoogleSignInUser account = configuredAccount;
            if (account != null) answer.SetResult(account);
            else answer.SetException(new SignInException(GoogleSignInStatusCode.Canceled, "No account signed in"));
            Debug.Log("GoogleSignIn: sign in " + (account != null ? "as " + account.Email : "canceled, no account"));
            return answer.Task;
        }

        public void SignOut()
        {
            Debug.Log("GoogleSignIn: signed out");
        }

        public class SignInException : Exception
        {
            public GoogleSignInStatusCode Status { get; private set; }

            public SignInException(GoogleSignInStatusCode status, string message) : base(message)
            {
                Status = status;
            }
        }
    }
}
