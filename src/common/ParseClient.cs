/*
 * Calls server cloud functions for sign-up, song records, diamonds, purchased balls, unlocked
 * songs, achievements, user info, the song list, in-app products and language revisions. Most
 * calls are wrapped in a DelegateAction and added to the shared sendingQueue, and each such action
 * invokes its onComplete on both success and error. Sign-up decides whether local progress is
 * pushed up to a new account or replaced by an existing account's data. Diamond changes that fail
 * to reach the server are kept in unupdatedDiamonds and persisted so a later call can resend them.
 */
using System;
using System.Collections.Generic;
using QuaroNor;
using QuaroNor.Parse;
using QuaroNor.UI;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public class ParseClient
{
    /// <summary>
    /// Receives one of the CODE_ constants below as the signup outcome.
    /// </summary>
    public delegate void Callback(int code);
    /// <summary>
    /// Used by getLanguageRevision to hand back the parsed response.
    /// </summary>
    public delegate void Callback<T>(T value);

    /// <summary>
    /// Result codes passed to the signup callback: a failed request reports CODE_PARSE_CLOUD_ERROR,
    /// and CODE_USER_EXISTED is also compared against the code in the server's signup result.
    /// </summary>
    public const int CODE_PARSE_CLOUD_ERROR = 141;
    public const int CODE_PARSE_CLOUD_SUCCESS = 200;
    public const int CODE_PARSE_FIRST_LOGIN = 201;
    public const int CODE_USER_EXISTED = 202;
    public const int CODE_ACCEPTED_LOGIN = 250;
    public const int CODE_DENIED_LOGIN = 140;
    /// <summary>
    /// Shared by all queued server calls in this class; each enqueued DelegateAction calls
    /// onComplete when its request finishes, whatever the outcome.
    /// </summary>
    private static ActionQueue sendingQueue = new ActionQueue();
    /// <summary>
    /// Diamond change the server has not yet accepted, read from PlayerPrefs when the class loads
    /// so a pending amount survives restarts; updateUserDiamond adds it to the next request.
    /// </summary>
    private static int unupdatedDiamonds = PlayerPrefs.GetInt("ATTL_update_diamond", 0);

    /// <summary>
    /// Shape of a successful signup response: result.code tells whether the account already
    /// existed, and result.user is the server's user.
    /// </summary>
    private class SignupResponseSuccess
    {
        public Signup result;

        public class Signup
        {
            public int code;
            public ParseUser user;
        }
    }

    private class RecordResponseSuccess
    {
        public List<Record> result;
    }

    /// <summary>
    /// Shape of the error body from updateUserDiamond; CODE_NOT_ENOUGH_DIAMOND is an instance field
    /// with a default value, compared against code after deserialization.
    /// </summary>
    private class DiamondResponseError
    {
        public int CODE_NOT_ENOUGH_DIAMOND = 1010;
        public int code;
        public Error error;

        public class Error
        {
            public int current;
            public int amount;
            public String message;
        }
    }

    /// <summary>
    /// This and the request classes below are serialized with JsonWriter and sent as raw JSON
    /// through sendRequestWithUploadHandler, unlike the flat string dictionaries the other calls
    /// use.
    /// </summary>
    private class PurchasedBallRequest
    {
        public List<int> ballIds;
        public String uid;
    }

    private class AchievementRequest
    {
        /// <summary>
        /// Keyed by achievement id; updateAchievementsFromLocalToServer sets p to the local level
        /// and s to the claimed flag.
        /// </summary>
        public Dictionary<String, AchievementStatus> achievements;
        public String uid;
    }

    private class AchievementProgressRequest
    {
        public String uid;
        public List<Achievement> achievements;
        public class Achievement
        {
            public String id;
            public int progress;
        }
    }

    private class UserInfoRequest
    {
        public String uid;
        public Dictionary<String, String> data;
    }

    private class UnlockedSongRequest
    {
        public List<string> songIds;
        public String uid;
    }

    /// <summary>
    /// Registers or logs in the user described by userParams and reports the outcome through
    /// callback, which can be invoked twice for an existing account. userParams must contain
    /// providerId, providerUid and displayName, and must not already contain username, password or
    /// diamonds, because Dictionary.Add throws on a duplicate key. The same dictionary, with the
    /// added keys, is later sent by updateUserInfo.
    /// </summary>
    public static void signup(Dictionary<string, string> userParams, Callback callback)
    {
        string[] requiredKeys = {"providerId", "providerUid", "displayName"};
        foreach (var key in requiredKeys)
        {
            if (!userParams.ContainsKey(key))
            {
                // Returns without invoking callback, so the caller gets no code for missing
                // parameters.
                Debug.LogError("signup pamams missing: requires " + string.Join(", ", requiredKeys));
                return;
            }
        }

        // A non-null email identifies the account; otherwise providerId concatenated with
        // providerUid does. The same name always yields the same hashed username and password.
        string name = userParams.ContainsKey("email") && userParams["email"] != null ? userParams["email"] : userParams["providerId"] + userParams["providerUid"];
        string username = Utils.Md5Sum("ruby_u_" + name);
        string password = Utils.Md5Sum("ruby_p_" + name);

        userParams.Add("username", username);
        userParams.Add("password", password);
        // The current local diamond count goes along with the signup.
        userParams.Add("diamonds", User.main.diamonds.ToString());

        Debug.Log("begin signup: username = " + username);
        ParseConnection.sendRequest("signup", userParams)
            .OnSuccess(response =>
            {
                var signupResponse = JsonReader.Deserialize<SignupResponseSuccess>(response);
                // Only CODE_USER_EXISTED selects the existing-account path; any other code is
                // handled as a new user.
                if (signupResponse.result.code == CODE_USER_EXISTED) //existed user
                {
                    Debug.Log("signup: username existed: ");
                    // If the user has local diamonds or stars, they choose whether the server data
                    // replaces them.
                    if (hasLocalData())
                    {
                        // The callback first gets CODE_USER_EXISTED, then a second call with
                        // CODE_DENIED_LOGIN or CODE_ACCEPTED_LOGIN depending on the button
                        // pressed.
                        callback.Invoke(CODE_USER_EXISTED);
                        DialogUtil.showDialog2Buttons("Warning", "This account already exists, your local data will be replaced by account data. Do you want to continue?", "No", "Yes").setOnButton1Click(() =>
                        {
                            callback.Invoke(CODE_DENIED_LOGIN);
                        }).setOnButton2Click(() =>
                        {
                            // Accepting makes the server's user the main user and queues a
                            // download that clears the local song records before writing the
                            // server's.
                            signupResponse.result.user.castToMainUser();
                            updateUserRecordsFromServerToLocal();

                            callback.Invoke(CODE_ACCEPTED_LOGIN);
                            AuthListener.notifyOnLoggedIn();
                            updateUserInfo(userParams);
                        });
                    }
                    else
                    {
                        // There is no local progress to lose, so the server account is adopted
                        // without asking.
                        signupResponse.result.user.castToMainUser();
                        updateUserRecordsFromServerToLocal();

                        callback.Invoke(CODE_PARSE_CLOUD_SUCCESS);
                        AuthListener.notifyOnLoggedIn();
                        updateUserInfo(userParams);
                    }
                }
                else
                {
                    Debug.Log("signup: new user: ");
                    // New account: the local profile takes the server id and the signup fields,
                    // then all local progress is queued for upload.
                    User.main.id = signupResponse.result.user.objectId;
                    User.main.displayName = userParams["displayName"];
                    User.main.providerId = userParams["providerId"];
                    User.main.providerUid = userParams["providerUid"];
                    if (userParams.ContainsKey("email"))
                    {
                        User.main.email = userParams["email"];
                    }

                    User.main.saveUserData();

                    // These enqueue actions that read User.main.id when they run, so the id must
                    // be set above first.
                    updateUserRecordsFromLocalToServer();
                    updatePurchasedBallsFromLocalToServer();
                    updateAchievementsFromLocalToServer();

                    updateUnlockedSongsFromLocalToServer();

                    callback.Invoke(CODE_PARSE_FIRST_LOGIN);
                    AuthListener.notifyOnLoggedIn();
                }
            })
            .OnError((reason, error) =>
            {
                Debug.Log("signup: reason = " + reason + ", error = " + error);
                // Network and HTTP failures both map to CODE_PARSE_CLOUD_ERROR.
                callback.Invoke(CODE_PARSE_CLOUD_ERROR);
            });
    }

    /// <summary>
    /// Sends the signup fields as the user's info after an existing account is adopted; the
    /// response only completes the queued action.
    /// </summary>
    private static void updateUserInfo(Dictionary<string, string> userParams)
    {
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            var req = new UserInfoRequest();
            req.uid = User.main.id;
            req.data = userParams;
            var jsonParams = JsonWriter.Serialize(req);
            ParseConnection.sendRequestWithUploadHandler("updateUserInfo", jsonParams)
                .OnSuccess(response => { onComplete.Invoke(); })
                .OnError((reason, error) => { onComplete.Invoke(); });
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Any positive diamonds or stars count as progress that needs a confirmation before it is
    /// overwritten.
    /// </summary>
    private static bool hasLocalData()
    {
        return User.main.diamonds > 0 || User.main.stars > 0;
    }

    /// <summary>
    /// Enqueues one updateNewSongRecord per song whose best score is above zero, along with the
    /// locally stored best stars.
    /// </summary>
    private static void updateUserRecordsFromLocalToServer()
    {
        foreach (SongData song in SongData.songList)
        {
            var score = Score.loadBestScore(song.file);
            if (score > 0)
            {
                Debug.Log("updateUserRecordsFromLocalToServer: " + song.file + " - " + score);
                updateNewSongRecord(song.file, score, Score.loadBestStars(song.file));
            }
        }
    }

    /// <summary>
    /// Sends a song result and copies the server's record to local storage when it is better. Does
    /// nothing when not signed in. Example: sending score 900 with 2 stars and receiving 1200 with
    /// 3 stars saves the server's score and stars locally.
    /// </summary>
    public static void updateNewSongRecord(string songId, int score, int stars)
    {
        if (!User.main.isSignedIn()) return;
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            ParseConnection.sendRequest("updateNewSongRecord", new Dictionary<string, string>
                {
                    {"uid", User.main.id},
                    {"songId", songId},
                    {"score", score.ToString()},
                    {"stars", stars.ToString()}
                })
                .OnSuccess(response =>
                {
                    // Completion is signalled before parsing, so any exception while parsing
                    // happens after the action has already reported completion.
                    onComplete.Invoke();

                    var res = JsonReader.Deserialize<Dictionary<string, Record>>(response);
                    Record parseRecord = res["result"];

                    // If either value from the server is higher, both saves run.
                    if (parseRecord.stars > stars || parseRecord.score > score)
                    {
                        Score.checkToSaveScore(songId, parseRecord.score);
                        Score.saveBestStars(songId, parseRecord.stars);
                    }
                })
                .OnError((reason, error) => { onComplete.Invoke(); });
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Replaces every local song record with the server's, then raises the records-updated
    /// notification.
    /// </summary>
    private static void updateUserRecordsFromServerToLocal()
    {
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            ParseConnection.sendRequest("getSongRecords", "uid", User.main.id)
                .OnSuccess(response =>
                {
                    onComplete.Invoke();
                    try
                    {
                        // Deserializing happens first, so a malformed response goes to the catch
                        // before any local record is deleted.
                        var data = JsonReader.Deserialize<RecordResponseSuccess>(response);
                        List<Record> parseRecords = data.result;

                        foreach (SongData song in SongData.songList)
                        {
                            // Every song's local record is cleared, so songs with no server record
                            // end up with none locally; a null or empty server list still clears
                            // everything.
                            Score.deleteRecord(song.file);
                        }

                        if (parseRecords != null && parseRecords.Count > 0)
                        {
                            foreach (Record record in parseRecords)
                            {
                                Debug.Log("updateUserRecordsFromServerToLocal: " + record.songId + " - " + record.score);
                                // The server score is written directly under the BEST_SCORE key
                                // for the song id, so it is stored as received.
                                PlayerPrefs.SetInt("BEST_SCORE" + record.songId, record.score);
                                Score.saveBestStars(record.songId, record.stars);
                            }
                        }

                        AuthListener.notifyOnSongRecordsUpdated();
                    }
                    catch
                    {
                        Debug.LogWarning("User have no record in the server");
                    }
                })
                .OnError((reason, error) => { onComplete.Invoke(); });
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Reports a diamond change, adds any amount left over from earlier failed calls, and adopts
    /// the server's balance on success. It sends at once instead of using the queue. Example: with
    /// 5 pending and an amount of -3, the request carries 2; if it fails for any reason other than
    /// insufficient diamonds, pending becomes 2 plus anything added in the meantime.
    /// </summary>
    public static void updateUserDiamond(int amount)
    {
        if (!User.main.isSignedIn()) return;
        var unupdated = unupdatedDiamonds;
        // Pending is cleared before sending so another call does not resend the same amount; the
        // failure paths add amountToSend back.
        unupdatedDiamonds = 0;
        var amountToSend = amount + unupdated;
        ParseConnection.sendRequest("updateUserDiamond", "uid", User.main.id, "amount", amountToSend)
            .OnSuccess(response =>
            {
                // Persists whatever is pending now, which is zero unless another call failed in
                // the meantime.
                PlayerPrefs.SetInt("ATTL_update_diamond", unupdatedDiamonds);
                PlayerPrefs.Save();
                try
                {
                    var res = JsonReader.Deserialize<Dictionary<string, ParseUser>>(response);
                    var diamondsFromServer = res["result"].diamonds;
                    Debug.Log("updateUserDiamond: diamond from server = " + diamondsFromServer);
                    // The server balance overrides the local one; a response that cannot be parsed
                    // is ignored.
                    if (diamondsFromServer != User.main.diamonds) User.main.diamonds = diamondsFromServer;
                }
                catch
                {

                }
            })
            .OnError((reason, error) =>
            {
                try
                {
                    var errorRes = JsonReader.Deserialize<DiamondResponseError>(error);
                    // When the server lacks enough diamonds, the local balance is set to zero and
                    // amountToSend is dropped rather than kept pending.
                    if (errorRes.code == errorRes.CODE_NOT_ENOUGH_DIAMOND) //not enough diamond
                    {
                        Debug.Log("message = " + errorRes.error.message + ", diamondsFromServer = " + errorRes.error.current);
                        User.main.diamonds = 0; //set local diamond = 0
                    }
                    else
                    {
                        // Any other error keeps the amount pending and persisted for a later
                        // resend, such as the one from tryToExecuteATTLs.
                        unupdatedDiamonds = unupdatedDiamonds + amountToSend;
                        PlayerPrefs.SetInt("ATTL_update_diamond", unupdatedDiamonds);
                        PlayerPrefs.Save();
                    }
                }
                catch
                {
                    // An error body that cannot be parsed is treated like any other failure, and
                    // the amount stays pending.
                    Debug.LogError("reason = " + reason + ", error = " + error);

                    unupdatedDiamonds = unupdatedDiamonds + amountToSend;
                    PlayerPrefs.SetInt("ATTL_update_diamond", unupdatedDiamonds);
                    PlayerPrefs.Save();
                }
            });
    }

    /// <summary>
    /// Uploads the full set of active ball ids, excluding id 0, as one list; an empty list is still
    /// sent.
    /// </summary>
    private static void updatePurchasedBallsFromLocalToServer()
    {
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            var req = new PurchasedBallRequest();
            req.ballIds = new List<int>();
            req.uid = User.main.id;
            foreach (BallData ball in BallHelper.ballList)
            {
                if (ball.isActive && ball.id != 0)
                {
                    req.ballIds.Add(ball.id);
                }
            }

            Debug.Log("ballIds = " + Utils.stringify(req.ballIds));

            var jsonParams = JsonWriter.Serialize(req);

            Debug.Log("jsonParams = " + jsonParams);

            ParseConnection.sendRequestWithUploadHandler("setUserPurchasedBalls", jsonParams)
                .OnSuccess(response =>
                {
                    onComplete.Invoke();
                    Debug.Log("updatePurchasedBallsFromLocalToServer: response = " + response);
                })
                .OnError((reason, error) =>
                {
                    onComplete.Invoke();
                    Debug.Log("updatePurchasedBallsFromLocalToServer: reason = " + reason + ", error = " + error);
                });
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Adds one purchased ball on the server, then sets the local active balls from the list the
    /// server returns.
    /// </summary>
    public static void addPurchasedBall(int ballId)
    {
        if (!User.main.isSignedIn()) return;
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            ParseConnection.sendRequest("addPurchasedBall", "uid", User.main.id, "ballId", ballId)
                .OnSuccess(response =>
                {
                    onComplete.Invoke();
                    var res = JsonReader.Deserialize<Dictionary<string, ParseUser>>(response);
                    var purchasedBallsFromServer = res["result"].purchasedBalls;
                    Debug.Log("addPurchasedBall: purchasedBalls from server = " + Utils.stringify(purchasedBallsFromServer));
                    BallHelper.setActiveInLocal(purchasedBallsFromServer);
                    PlayerPrefs.Save();
                })
                .OnError((reason, error) => { onComplete.Invoke(); });
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Uploads the ids of ad-type songs unlocked by watching ads; if there are none, the action
    /// completes without sending a request.
    /// </summary>
    private static void updateUnlockedSongsFromLocalToServer()
    {
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            var req = new UnlockedSongRequest();
            req.songIds = new List<string>();
            req.uid = User.main.id;
            foreach (SongData song in SongData.songList)
            {
                // The type must equal "ads" exactly, since Equals is case-sensitive.
                if (song.type.Equals("ads") && SongHelper.isUnlockedByWatchingAds(song.songId))
                {
                    req.songIds.Add(song.songId);
                }
            }

            if (req.songIds.Count == 0)
            {
                onComplete.Invoke();
                return;
            }

            Debug.Log("songIds = " + Utils.stringify(req.songIds));

            var jsonParams = JsonWriter.Serialize(req);

            Debug.Log("jsonParams = " + jsonParams);

            ParseConnection.sendRequestWithUploadHandler("setUserUnlockedSongs", jsonParams)
                .OnSuccess(response =>
                {
                    onComplete.Invoke();
                    Debug.Log("updateUnlockedSongsFromLocalToServer: response = " + response);
                })
                .OnError((reason, error) =>
                {
                    onComplete.Invoke();
                    Debug.Log("updateUnlockedSongsFromLocalToServer: reason = " + reason + ", error = " + error);
                });
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Adds one ad-unlocked song on the server, then unlocks locally every song in the list the
    /// server returns.
    /// </summary>
    public static void addUnlockedSong(String songId)
    {
        if (!User.main.isSignedIn()) return;
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            ParseConnection.sendRequest("addUnlockedSongs", "uid", User.main.id, "songId", songId)
                .OnSuccess(response =>
                {
                    onComplete.Invoke();
                    var res = JsonReader.Deserialize<Dictionary<string, ParseUser>>(response);
                    var unlockedSongsFromServer = res["result"].unlockedSongs;
                    Debug.Log("addUnlockedSong: unlockedSongs from server = " + Utils.stringify(unlockedSongsFromServer));
                    SongHelper.unlockAdSongsInLocal(unlockedSongsFromServer);
                })
                .OnError((reason, error) => { onComplete.Invoke(); });
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Sends one achievement's progress. isClaimed adds the flag only when true, so false is never
    /// sent explicitly. The achievements the server returns are only logged.
    /// </summary>
    public static void updateUserAchievement(string id, int progress, bool isClaimed = false)
    {
        if (!User.main.isSignedIn()) return;
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            var dict = new Dictionary<String, String>
            {
                {"uid", User.main.id},
                {"achievementId", id},
                {"progress", progress.ToString()}
            };
            if (isClaimed)
            {
                dict.Add("isClaimed", "true");
            }
            ParseConnection.sendRequest("updateUserAchievement", dict)
                .OnSuccess(response =>
                {
                    onComplete.Invoke();
                    Debug.Log("updateUserAchievement: " + response);

                    var res = JsonReader.Deserialize<Dictionary<string, ParseUser>>(response);
                    var achievements = res["result"].achievements;

                    foreach (string _id in achievements.Keys)
                    {
                        Debug.Log("achievement from server: id = " + _id + ", progress = " + achievements[_id].p + ", isClaimed = " + achievements[_id].s);
                    }

                    PlayerPrefs.Save();
                })
                .OnError((reason, error) => { onComplete.Invoke(); });
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Sends several achievement progress values in one JSON body; returns before queueing when not
    /// signed in or when the dictionary is empty.
    /// </summary>
    public static void updateUserAchievements(Dictionary<string, int> sendingAchievements)
    {
        if (!User.main.isSignedIn() || sendingAchievements.Keys.Count == 0) return;
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            var req = new AchievementProgressRequest();
            req.uid = User.main.id;
            req.achievements = new List<AchievementProgressRequest.Achievement>();
            foreach (string id in sendingAchievements.Keys)
            {
                AchievementProgressRequest.Achievement achievement = new AchievementProgressRequest.Achievement();
                achievement.id = id;
                achievement.progress = sendingAchievements[id];
                req.achievements.Add(achievement);
            }

            var jsonParams = JsonWriter.Serialize(req);

            Debug.Log("updateUserAchievements: jsonParams = " + jsonParams);

            ParseConnection.sendRequestWithUploadHandler("updateUserAchievements", jsonParams)
                .OnSuccess(response =>
                {
                    onComplete.Invoke();
                    Debug.Log("updateUserAchievements: response = " + response);
                })
                .OnError((reason, error) =>
                {
                    onComplete.Invoke();
                    Debug.Log("updateUserAchievements: reason = " + reason + ", error = " + error);
                });
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Uploads every achievement whose local level is above zero; s is true only when the stored
    /// claim flag equals 1. Skips the request when no achievement qualifies.
    /// </summary>
    private static void updateAchievementsFromLocalToServer()
    {
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            AchievementRequest req = new AchievementRequest();
            req.uid = User.main.id;
            req.achievements = new Dictionary<string, AchievementStatus>();
            foreach (AchievementItemData achievementItemData in AchievementHelper.achievementItemData)
            {
                var localLevel = achievementItemData.achievement.getLocalLevel();
                if (localLevel > 0)
                {
                    AchievementStatus achievementStatus = new AchievementStatus();
                    achievementStatus.p = localLevel;
                    achievementStatus.s = PlayerPrefs.GetInt("achievement_" + achievementItemData.id, 0)==1;
                    req.achievements.Add(achievementItemData.id, achievementStatus);
                }
            }

            if (req.achievements.Keys.Count > 0)
            {
                var jsonParams = JsonWriter.Serialize(req);

                Debug.Log("AchievementRequest: jsonParams = " + jsonParams);

                ParseConnection.sendRequestWithUploadHandler("setUserAchievements", jsonParams)
                    .OnSuccess(response =>
                    {
                        onComplete.Invoke();
                        Debug.Log("updateAchievementsFromLocalToServer: response = " + response);
                    })
                    .OnError((reason, error) =>
                    {
                        onComplete.Invoke();
                        Debug.Log("updateAchievementsFromLocalToServer: reason = " + reason + ", error = " + error);
                    });
            }
            else onComplete.Invoke();
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Sent directly rather than through sendingQueue, with no success or error handling.
    /// </summary>
    public static void updateUserCountry(string country)
    {
        if (User.main.isSignedIn())
        {
            ParseConnection.sendRequest("updateUserCountry", "uid", User.main.id, "country", country);
        }
    }

    /// <summary>
    /// Fetches the song list, using the testing function for admin users, and merges it into
    /// SongData.songList. This call is not queued.
    /// </summary>
    public static void getSongListFromServer()
    {
        Debug.Log("getSongListFromServer");
        string function = User.main.isAdmin ? "getSongListForTesting" : "getSongList";
        ParseConnection.sendRequest(function, null)
            .OnSuccess(response =>
            {
                try
                {
                    var songlistFromServer = SongData.parseSongListFromServer(response);
                    Debug.Log("getSongListFromServer song count = " + songlistFromServer.Count);
                    // An empty server list leaves the current song list and the cache untouched.
                    if (songlistFromServer.Count == 0)
                    {
                        return;
                    }

                    // Keeps only songs whose revision equals LOCAL_SONG_REVISION and drops every
                    // other entry; iterating backwards keeps the indices valid during RemoveAt.
                    for (var i = SongData.songList.Count - 1; i >= 0; i--)
                    {
                        if (SongData.songList[i].revision != SongData.LOCAL_SONG_REVISION)
                        {
                            SongData.songList.RemoveAt(i);
                        }
                    }

                    SongData.songList.AddRange(songlistFromServer);
                    // Sorted in ascending order of stars needed to unlock, so local and server
                    // songs are interleaved.
                    SongData.songList.Sort((a, b) => a.starsToUnlock.CompareTo(b.starsToUnlock));

                    // The raw response is cached only after it has parsed.
                    PlayerPrefs.SetString("song_list_from_server", response);
                    PlayerPrefs.Save();

                    Songbook.reloadSongList();
                }
                catch
                {
                    Debug.LogError("getSongListFromServer: error:");
                }
            })
            .OnError((reason, error) =>
            {
                Debug.LogError("getSongListFromServer: reason = " + reason + ", error = " + error);
            });
    }

    /// <summary>
    /// Fetches the in-app products; an empty list or a parse exception leaves the current
    /// IAPDiaMondManager.products and the cache unchanged.
    /// </summary>
    public static void getIAPProducts()
    {
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            Debug.Log("getIAPProducts");
            ParseConnection.sendRequest("getIAPProducts", null)
                .OnSuccess(response =>
                {
                    onComplete.Invoke();
                    try
                    {
                        var iapProducts = IAPProduct.parse(response);
                        Debug.Log("iap products count = " + iapProducts.Count);
                        if (iapProducts.Count == 0)
                        {
                            return;
                        }

                        IAPDiaMondManager.products = iapProducts;

                        PlayerPrefs.SetString("iap_products", response);
                        PlayerPrefs.Save();
                    }
                    catch ( Exception e)
                    {
                        Debug.LogError("getIAPProducts: error: " + e);
                    }
                })
                .OnError((reason, error) =>
                {
                    onComplete.Invoke();
                    Debug.LogError("getSongListFromServer: reason = " + reason + ", error = " + error);
                });
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Passes the parsed language response to onSuccess; on a request error, onSuccess is never
    /// called.
    /// </summary>
    public static void getLanguageRevision(Callback<LanguageResponse> onSuccess)
    {
        var action = new DelegateAction().delegateStart(onComplete =>
        {
            Debug.Log("getLanguageRevision");
            ParseConnection.sendRequest("getLanguageRevision", null)
                .OnSuccess(response =>
                {
                    onComplete.Invoke();
                    LanguageResponse res = JsonReader.Deserialize<LanguageResponse>(response);
                    onSuccess.Invoke(res);
                })
                .OnError((reason, error) =>
                {
                    onComplete.Invoke();
                    Debug.LogError("getSongListFromServer: reason = " + reason + ", error = " + error);
                });
        });
        sendingQueue.enqueue(action);
    }

    /// <summary>
    /// Resends pending diamonds with a zero change, but only when something is pending.
    /// </summary>
    public static void tryToExecuteATTLs()
    {
        if (unupdatedDiamonds != 0) updateUserDiamond(0);
    }
}
