/*
 * Signs the player in through Facebook or Google and registers the identity with ParseClient while
 * a busy indicator is shown. Each provider path ends in syncDataToParse with email, display name,
 * provider name and provider user id. In the Windows editor the SDK is skipped and fixed test
 * values are sent instead. Cancellations and errors on either path go to onSignInFault, which
 * shows a localized error dialog. The code ParseClient returns decides whether to hide the
 * indicator, close this dialog, reload the song list, sign out of the provider or open the
 * first-login reward scene.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook.Unity;
using Google;
using Lean.Localization;
using QuaroNor;
using QuaroNor.TwistTheBall;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI {
    public class DialogLoginScript : Dialog {
        /// <summary>
        /// Shown when syncDataToParse starts; hidden only by the result codes that close this
        /// dialog.
        /// </summary>
        public GameObject indicator;

        #region facebook

        public void signInFacebook() {
            try {
                if (Application.platform == RuntimePlatform.WindowsEditor) {
                    syncDataToParse("tester@mail.example", "Test User", "Facebook", "1000000000000001");
                }
                else {
                    var permisions = new List<string>() { "public_profile", "email" };
                    // Login runs asynchronously and reports to facebookLoginCallback; the
                    // surrounding try catches only exceptions thrown while starting it, not errors
                    // reported later.
                    FB.LogInWithReadPermissions(permisions, facebookLoginCallback);
                }
                // Plays after the login starts, so it is skipped when starting throws.
                SoundManager.playDefaultSoundOnClick();
            }
            catch {
                onSignInFault(string.Empty);
            }
        }

        private void facebookLoginCallback(ILoginResult result) {
            // A cancelled login and a non-empty error are both failures and show the default
            // network error message.
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
                onSignInFault(string.Empty);
            }
            else {
                FetchFBProfile();
            }
        }

        void FetchFBProfile() {
            // Graph API request for the user's name, email and id with no extra parameters; the
            // reply goes to FetchProfileCallback.
            FB.API("/me?fields=name,email, id", HttpMethod.GET, FetchProfileCallback, new Dictionary<string, string>());
        }

        void FetchProfileCallback(IGraphResult result) {
            if (!string.IsNullOrEmpty(result.Error)) {
                onSignInFault(string.Empty);
                return;
            }
            var dict = result.ResultDictionary;
            Debug.Log("Profile: name:  xxx " + dict["name"]);
            Debug.Log("Profile: email:xxx " + (dict.ContainsKey("email") ? dict["email"] : null));
            Debug.Log("Profile: id:xxx " + dict["id"]);
            var name = dict["name"].ToString();
            // If the profile has no email key, null is sent as the email.
            var email = dict.ContainsKey("email") ? dict["email"].ToString() : null;
            var id = dict["id"].ToString();
            syncDataToParse(email, name, "Facebook", id);
        }

        #endregion

        #region Google

        public void signInGoogle() {
            try {
                if (Application.platform == RuntimePlatform.WindowsEditor) {
                    syncDataToParse("sample@mail.example", "Jane Sample", "Google", "100000000000000000002");
                }
                else {
                    // The manager's sign-in hands a Task to onSignInGoogleFish.
                    GoogleSignInManager.getInstance().signIn(onSignInGoogleFish);
                }
                SoundManager.playDefaultSoundOnClick();
            }
            catch(System.Exception e) {
                Debug.Log("xxx 1 "+e.Message);
                onSignInFault(string.Empty);
            }
        }

        void onSignInGoogleFish(Task<GoogleSignInUser> task) {
            if (task.IsFaulted) {
                // Only the first inner exception is logged, read as a SignInException for its
                // Status; in every failure case the user sees onSignInFault.
                using(IEnumerator<System.Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator()) {
                    if(enumerator.MoveNext()) {
                        GoogleSignIn.SignInException error = (GoogleSignIn.SignInException)enumerator.Current;
                        Debug.Log("xxx Got Error: " + error.Status + " " + error.Message);
                    }
                    else {
                        Debug.Log("xxx Got Unexpected Exception?!?" + task.Exception);
                    }
                }
                onSignInFault(string.Empty);
            }
            else if (task.IsCanceled) {
                Debug.Log("xxx Canceled");
                onSignInFault(string.Empty);
            }
            else {
                var name = task.Result.DisplayName;
                var email = task.Result.Email;
                var id = task.Result.UserId;
                Debug.Log("xxx: " + name);
                Debug.Log("xxx: " + email);
                Debug.Log("xxx: " + id);
                syncDataToParse(email, name, "Google", id);
            }
        }

        #endregion

        /// <summary>
        /// Sends the four identity fields to ParseClient.signup; the callback receives one result
        /// code, and codes not handled below do nothing, leaving the indicator shown.
        /// </summary>
        void syncDataToParse(string email, string name, string providerId, string providerUid) {
            indicator.SetActive(true);
            ParseClient.signup(new Dictionary<string,string>() {
                {"displayName", name},
                { "providerId", providerId},
                { "providerUid", providerUid},
                { "email", email}
            }, code => {
                switch (code) {
                    case ParseClient.CODE_USER_EXISTED:
                        indicator.SetActive(false);
                        closeDialog();
                        break;
                    // Signs out of the provider named by providerId; the indicator and dialog are
                    // left as they are.
                    case ParseClient.CODE_DENIED_LOGIN:
                        if (@"Google".Equals(providerId)) {
                            GoogleSignInManager.getInstance().signOut();
                        } else if (@"Facebook".Equals(providerId)) {
                            FB.LogOut();
                        }
                        break;
                    // Reloads the song list but keeps the indicator and the dialog.
                    case ParseClient.CODE_ACCEPTED_LOGIN:
                        Songbook.reloadSongList();
                        break;
                    case ParseClient.CODE_PARSE_CLOUD_SUCCESS:
                        indicator.SetActive(false);
                        closeDialog();
                        Songbook.reloadSongList();
                        break;
                    case ParseClient.CODE_PARSE_FIRST_LOGIN:
                        indicator.SetActive(false);
                        closeDialog();
                        Songbook.reloadSongList();
                        // A first login also starts the reward coroutine on this component.
                        StartCoroutine(showRewardForFirstLogin());
                        break;
                    case ParseClient.CODE_PARSE_CLOUD_ERROR:
                        indicator.SetActive(false);
                        closeDialog();
                        break;
                }
            });
        }

        System.Collections.IEnumerator showRewardForFirstLogin() {
            // After 0.2 seconds the reward scene loads additively, on top of the scenes already
            // open.
            yield return new WaitForSeconds(.2f);
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/FirstLoginReward", LoadSceneMode.Additive);
        }

        /// <summary>
        /// A null or empty message is replaced by the localized network error text; every caller
        /// here passes an empty string.
        /// </summary>
        void onSignInFault(string mss) {
            if (string.IsNullOrEmpty(mss)) {
                mss = LeanLocalization.GetTranslationText("network_error_msg");
            }
            DialogUtil.showDialogConfirm(LeanLocalization.GetTranslationText("error"), mss, LeanLocalization.GetTranslationText("ok"));
        }

        protected override void removeSelf() {
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogLogin");
        }
    }
}
