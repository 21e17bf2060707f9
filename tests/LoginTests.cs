/*
 * Checks signing in from the song book's login dialog with a Facebook or Google account, set in
 * FB.configuredAccount or GoogleSignIn.configuredAccount before boot. signInWith opens the dialog
 * and taps a provider. Each test then compares the server's copy of the user from GameHost.server
 * with the local one in User.main, PlayerPrefs and Score. A new account takes up the local
 * progress. An existing account replaces local progress only when the player says Yes or no
 * question is asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Google;
using Host;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LoginTests : GameTest
    {
        // the song book's login item opens the login dialog, then the player picks a provider
        static void signInWith(string provider)
        {
            // Login's dialog is a separate object, so the provider button is looked up only after
            // DialogLoginScript exists.
            button("Button Login").onClick.Invoke();
            runUntil(() => find<DialogLoginScript>() != null);
            button("Button " + provider).onClick.Invoke();
        }

        static string newEmail()
        {
            return Guid.NewGuid().ToString("N") + "@mail.example";
        }

        [Fact]
        public void newFacebookUserIsCreatedWithTheLocalDiamondsAndRecords()
        {
            string email = newEmail();
            // The Facebook id comes from the email's hash, so each run's random address gives a
            // different id.
            FB.configuredAccount = new Dictionary<string, object> { { "id", "fb" + email.GetHashCode() }, { "name", "Fay Book" }, { "email", email } };
            PlayerPrefs.SetInt("user_diamonds", 40);
            // Local progress before boot: 40 diamonds, a best of 1200 with 3 stars, and ball 2
            // bought. All of it must reach the new server account.
            Score.checkToSaveScore("encrypted/EDM Party", 1200);
            Score.saveBestStars("encrypted/EDM Party", 3);
            PlayerPrefs.SetInt("ball_active_2", 1);
            boot();
            signInWith("Facebook");
            runUntil(() => User.main.isSignedIn() && find<DialogLoginScript>() == null);

            var user = GameHost.server.getUser(User.main.id);
            Assert.Equal(("Fay Book", "Facebook", 40), (user.displayName, user.providerId, user.diamonds));
            // Bought balls and records may reach the server after sign-in ends, so the test waits
            // for both before reading them.
            runUntil(() => user.purchasedBalls.Count > 0 && GameHost.server.records(user.objectId).Count > 0);
            var record = GameHost.server.records(user.objectId).Single();
            Assert.Equal(("encrypted/EDM Party", 1200, 3), (record.songId, record.score, record.stars));
            Assert.Equal(new[] { 2 }, user.purchasedBalls);
            Assert.Equal(user.objectId, PlayerPrefs.GetString("user_uid"));
            Assert.Equal(email, PlayerPrefs.GetString("user_email"));
        }

        // a cancelled Facebook login shows the error; an account without an email signs in by its Facebook id
        [Fact]
        public void cancelledFacebookLoginShowsTheErrorAndAnAccountWithoutEmailSignsInByItsId()
        {
            // No Facebook account is configured in this test, so the login fails and the network
            // error text shows in a one-button dialog.
            boot();
            signInWith("Facebook");
            runUntil(() => find<DialogSampleScript>() != null);
            Assert.Equal(Lean.Localization.LeanLocalization.GetTranslationText("network_error_msg"), find<DialogSampleScript>().dialogBody.text);
            find<DialogSampleScript>().group1Button.GetComponentInChildren<Button>().onClick.Invoke();
            runUntil(() => find<DialogSampleScript>() == null);
            Assert.False(User.main.isSignedIn());

            string id = "fb" + Guid.NewGuid().ToString("N");
            FB.configuredAccount = new Dictionary<string, object> { { "id", id }, { "name", "No Mail" } };
            button("Button Facebook").onClick.Invoke();
            runUntil(() => User.main.isSignedIn() && find<DialogLoginScript>() == null);
            // With no email, the username comes from "ruby_u_Facebook" plus the Facebook id, where
            // serverUser builds it from "ruby_u_" plus the email.
            Assert.Equal(Utils.Md5Sum("ruby_u_Facebook" + id), GameHost.server.getUser(User.main.id).username);
        }

        // 202: an account that exists; with local data the player is asked before the local data is replaced
        [Theory]
        [InlineData(25, "Yes", 70)]
        [InlineData(25, "No", 25)]
        [InlineData(0, null, 70)]
        public void existingGoogleUserReplacesLocalDataOnlyWhenThePlayerAgrees(int localDiamonds, string answer, int diamondsAfter)
        {
            // Three cases. With 25 local diamonds, Yes brings in the server's 70, while No keeps
            // 25 on a different account. With 0 local diamonds no question is asked, and the
            // result is 70.
            string email = newEmail();
            var existing = serverUser(70, email);
            GameHost.server.call("updateNewSongRecord", new Newtonsoft.Json.Linq.JObject { ["uid"] = existing.objectId, ["songId"] = "encrypted/Make Them Move", ["score"] = 800, ["stars"] = 2 });
            GoogleSignIn.configuredAccount = new GoogleSignInUser("g" + email.GetHashCode(), "Gus Gle", email);
            PlayerPrefs.SetInt("user_diamonds", localDiamonds);
            Score.checkToSaveScore("encrypted/EDM Party", 300);
            boot();
            signInWith("Google");
            if (answer != null)
            {
                runUntil(() => find<DialogSampleScript>() != null && find<DialogSampleScript>().dialogTitle.text == "Warning");
                // In the Warning dialog, index 1 of the two-button group is Yes and index 0 is No.
                find<DialogSampleScript>().group2Buttons.transform.GetChild(answer == "Yes" ? 1 : 0).GetComponent<Button>().onClick.Invoke();
            }
            // The expected diamonds tell which case this is: 70 means the existing account took
            // over, bringing its 800 record and dropping the local 300.
            bool replaced = diamondsAfter == 70;
            runUntil(() => find<DialogSampleScript>() == null && find<DialogLoginScript>() == null && Score.loadBestScore("encrypted/Make Them Move") == (replaced ? 800 : 0));
            EngineHost.Run(1);
            Assert.Equal(diamondsAfter, User.main.diamonds);
            Assert.Equal(replaced, User.main.id == existing.objectId);
            Assert.Equal(replaced ? 800 : 0, Score.loadBestScore("encrypted/Make Them Move"));
            Assert.Equal(replaced ? 0 : 300, Score.loadBestScore("encrypted/EDM Party"));
            // The server account keeps 70 in every case, so declining never pushes the local
            // diamonds up to it.
            Assert.Equal(70, existing.diamonds);
        }
    }
}
