/*
 * Runs one play session of a rhythm game in which each note of a song becomes a platform along the
 * z axis. In normal mode the song comes from an encrypted, downloaded or plain file, and track 0
 * drives the platforms. In endless mode a random bundled track is parsed on a worker thread and
 * replaced whenever it runs out. Awake loads the song and hooks the player callbacks. Start
 * measures the scene's start platform and launches CoroutSpawnCube, which calls SpawnPlatform
 * while throttling against the player's position. Jump callbacks raycast down to find the
 * platform, map its numeric name to a note index, play note sounds and score perfect landings as
 * combos. Restart and continue must reset the shared spawn state (endOfLastPlatform, spawnCount,
 * renderedNoteIndex, positionCube) before spawning resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DG.Tweening;
using QuaroNor.EasterEgg;
using UnityEngine;
using UnityEngine.SceneManagement;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;

namespace QuaroNor.UI
{
	public class GameManager : MonoBehaviorHelper, BackPressListener
	{
		public delegate void GameStart();

		/// <summary>
		/// startGame and OnGameEnd only do their work when this event and OnGameEnded have
		/// subscribers; restartGame, restartEndlessMode and onContinueNomalMode invoke
		/// OnGameContinue directly.
		/// </summary>
		public static event GameStart OnGameStarted;

		public delegate void GameContinue();

		public static event GameContinue OnGameContinue;

		public delegate void GameEnd();

		public static event GameEnd OnGameEnded;

		/// <summary>
		/// The background cube speed is this value times (combo level + 1), set in onComboChange;
		/// for example, combo level 2 gives 6.
		/// </summary>
		public const float BG_CUBE_DEFAULT_SPEED = 2f;

		public const float BG_CUBE_DEFAULT_NUMBER = 10f;

		public static int MODE_NOMAL = 0;

		public static int MODE_ENDLESS = 1;

        /// <summary>
        /// World units travelled per second of song time; timeToDistance multiplies a note gap by
        /// gameSpeed, so a 0.5 s gap at speed 5 gives 2.5 units.
        /// </summary>
        public static int DEFAUL_GAME_SPEED = 5;

		public static int DEFAUL_GAME_SPEED_ENDLESS_MODE = 4;

		public static int DEFAUL_NUMBER_PLATFORM_TO_SPEED_UP = 20;

		public static float DEFAUL_SPEED_UP = 0.5f;

		public static bool testBall = false;

		/// <summary>
		/// Static so the mode chosen through setGameMode before the scene loads survives into
		/// Awake; Awake forces endless mode when no songData was supplied.
		/// </summary>
		private static int gameMode = GameManager.MODE_NOMAL;

		/// <summary>
		/// Reset per mode by startGame, initGame, restartEndlessMode and onContinueNomalMode, and
		/// raised by speedUpEndless each time an endless track finishes playing.
		/// </summary>
		public static float gameSpeed = DEFAUL_GAME_SPEED;

		public static float bgCubeSpeed = BG_CUBE_DEFAULT_SPEED;

		public static float bgCubeNumber = BG_CUBE_DEFAULT_NUMBER;

		/// <summary>
		/// Extra spacing added to every endless gap; it drops by endLessModeDistanceExtendChange
		/// per finished generated track (1.0, 0.9, 0.8, …) and is floored at 0.
		/// </summary>
		public static float endLessModeDistanceExtendDefault = 1f;

		public static float endLessModeDistanceExtendChange = 0.1f;

		/// <summary>
		/// Thresholds on the count of consecutive perfect landings; the combo level is how many
		/// thresholds have been reached, so 4 perfects give level 0, 5 give 1, 15 give 2 and 30 or
		/// more give 3.
		/// </summary>
		public List<int> comboLevels = new List<int>(new int[] { 5, 15, 30 });

		public float numberPlatformToSpeedUp = DEFAUL_NUMBER_PLATFORM_TO_SPEED_UP;

		public float speedUpEndless = DEFAUL_SPEED_UP;

		/// <summary>
		/// Lower bound on a platform body's length before head and tail are added; findEMPlatforms
		/// recomputes it as EMThreshold * gameSpeed, for example 0.3 * 5 = 1.5.
		/// </summary>
		private float minPlatformLength = 1.8f;

		/// <summary>
		/// Note indexes that lie inside runs of at least two consecutive short gaps (shorter than
		/// EMThreshold); the normal-mode spawner turns these platforms consistently in one
		/// direction.
		/// </summary>
		private List<int> EMPlatformIndexes = new List<int>();

		/// <summary>
		/// ShowAds resets its stored game-over counter when the counter reaches this value.
		/// </summary>
		public int numberOfPlayToShowInterstitial = 5;

		public string VerySimpleAdsURL = "http://u3d.as/oWD";

		private bool showComboHolder = true;

		/// <summary>
		/// Static play flag; Update accumulates runningTime only while it is true.
		/// </summary>
		public static bool isPlaying = false;

		public float endLessModeDistanceExtend = endLessModeDistanceExtendDefault;

		/// <summary>
		/// Critical variable
		/// </summary>
		private int checkpoint = 0;
		/// <summary>
		/// Note index of the last checkpoint item collected; continuing rebuilds the track starting
		/// from the note after it.
		/// </summary>
		private int checkpointNoteIndex = 0;
		/// <summary>
		/// Score at the last checkpoint; restart and continue write it back to the score display.
		/// </summary>
		private int checkpointScore = 0;

        public bool itemGuideLightActived = false;

		public int timeContinue = 0;

		/// <summary>
		/// Pool of every platform instance created; inactive entries are reused by
		/// GetPooledPlatform, and restartGame destroys them all and clears the list.
		/// </summary>
		private List<GameObject> listPlatform = new List<GameObject>();

		/// <summary>
		/// Incremented before each platform is named, so the first spawned platform is called "2";
		/// platform names are these numbers, and the jump handlers parse them back to look up
		/// platformNoteMapping.
		/// </summary>
		private int spawnCount = 1;

	    private System.Random rand = new System.Random();

		/// <summary>
		/// Width of the perfect-landing window; a landing counts if it is within half of it (0.3)
		/// of the target z.
		/// </summary>
		private float comboDistance = 0.6f;

		/// <summary>
		/// The length of first platform when restart the game.
		/// </summary>
		private float firstPlatformLengthOnRestart = 12f;

		/// <summary>
		/// The treat_time when restart with a point.
		/// </summary>
		private float timeLoopbackOnRestart = 2f;

		/// <summary>
		/// Critical variable
		/// </summary>
		internal int lastCheckpoint = 0;

		/// <summary>
		/// Best score across attempts of this session; each continue keeps the maximum of this
		/// value and the current score.
		/// </summary>
		internal int lastScore = 0;

		/// <summary>
		/// Indexed in parallel with backgroundNomalColors by the same random colorIndex, so the
		/// background list needs at least as many entries.
		/// </summary>
		[SerializeField]
		Color[] colorNomals;

		[SerializeField]
		List<GradientColor> backgroundNomalColors;

		/// <summary>
		/// Entry comboLevel - 1 colors the platforms at that level; levels beyond the array length
		/// reuse the last entry.
		/// </summary>
		public Color[] colorsCombo;

		[SerializeField]
		List<GradientColor> backgroundComboColors;

		[SerializeField]
		public Color colorsGuideLightNomal;

		[SerializeField]
		public Color colorsGuideLightActive;

		public GameObject landingEffectPrefab;

		public GameObject takeoffEffectPrefab;

		[SerializeField]
		private Material platformMaterial;

		[SerializeField]
		private GameObject platformPrefab;

		/// <summary>
		/// Rotation step of the current platform; each platform gets z rotation positionCube * 45
		/// degrees, and normal steps change it by ±1.
		/// </summary>
		private int positionCube;
		/// <summary>
		/// A value of -1 means no endless track is installed yet; the loader thread then sets it to
		/// 0 and makes the parsed track both mainTrack and endLessGenTrack.
		/// </summary>
		private int endlessModePlayNoteIndex = -1;

		/// <summary>
		/// The distance between 2 platforms.
		/// </summary>
		public float platformDistanceEndlesMode = 1.5f;

		public Image gradient;

		/// <summary>
		/// In normal mode this is track 0, and every other track is background music. In endless
		/// mode it is the track whose notes are played on jumps, while endLessGenTrack is the one
		/// being turned into platforms ahead of the player.
		/// </summary>
		internal SongModel.Track mainTrack;

		/// <summary>
		/// Written by the parsing thread in genNewEndlessSong and swapped in when the played or
		/// generated endless track reaches its end.
		/// </summary>
		private SongModel.Track nextTrack;

		private SongModel.Track endLessGenTrack;

		internal SongModel.Song song;

		/// <summary>
		/// Index of the last note already turned into a platform; -1 means none yet.
		/// </summary>
		private int renderedNoteIndex;

		/// <summary>
		/// For each background track (every track except 0), the index of the last note already
		/// scheduled; -1 means none, so playback starts at note 0.
		/// </summary>
		private Dictionary<int, int> playedBgNoteIndexes;

		/// <summary>
		/// Mapping id of platform and index of the note it matches with
		/// Each platform is produced from a note
		/// </summary>
		public Dictionary<int, int> platformNoteMapping;

		/// <summary>
		/// Mapping index of note with platform length after that note.
		/// The index of note is the index of the note that create combox.
		/// </summary>
		public Dictionary<int, float> comboPositionMapping;

		private int platformsPass = 0;

		private Transform firstPlatform;

		/// <summary>
		/// Z where the last spawned platform's gap ends; SpawnPlatform places each new platform
		/// relative to it and then advances it by the gap.
		/// </summary>
		public float endOfLastPlatform;

		/// <summary>
		/// The combo sound index.
		/// </summary>
		internal int comboSoundIndex = 0;

		/// <summary>
		/// Distance covered during one jump animation, fixed in Awake from the speed at that
		/// moment; half of it moves the perfect target back from each platform's end.
		/// </summary>
		float distanceOverAnimation;

		internal int comboLevel = 0;

		internal static SongData songData;

		ItemManager itemManager;

		/// <summary>
		/// Note index of the platform the player last jumped from; progress percentages are
		/// computed from it.
		/// </summary>
		int comingNoteIndex = 0;

		private bool playerVisibled = false;

		private int colorIndex;

		/// <summary>
		/// Static pool of [file name, track index] entries; picked entries are removed and the pool
		/// is refilled only when empty, so each entry is used once before any repeats.
		/// </summary>
		private static List<object[]> endlessSongData;

		public GameObject cameraMenu;

		public bool platformEditting = false;

		GameObject comboHolderPrefab;

		/// <summary>
		/// Direction (±1) carried through a run of short-gap platforms and the two platforms after
		/// it; 0 means choose at random.
		/// </summary>
		int nextDirection = 0;

		bool clearNextDirection = false;

		/// <summary>
		/// Note index at which updateJumpingSpeed restores the default jump animation time; 0 means
		/// none is pending.
		/// </summary>
		int restoreJumpingSpeedAt = 0;

		internal static int testBallID = 0;

        /// <summary>
        /// Head and tail are extra lengths added behind and in front of each platform body;
        /// calculateExpansionLength shrinks them by note index or by note time, down to
        /// minExpansionLength.
        /// </summary>
        internal float minExpansionLength;
        internal float headLength = 0.2f;
        internal float tailLength = 0.3f;
        internal float decrementPerPlatformHead;
        internal float decrementPerSecondHead;
        internal float decrementPerPlatformTail;
        internal float decrementPerSecondTail;
        internal float basicLength;

        internal bool headExpansionDecreaseByPlatform = true;
        internal bool tailExpansionDecreaseByPlatform = true;

        internal float currentHeadLength;
        internal float currentTailLength;

        /// <summary>
        /// Save the last platform rotation
        /// Avoid to render 3 or more continuous platforms belong same line
        /// </summary>
        int lastPlatformRotation = 0;

        /// <summary>
        /// spawnCount of the last platform given a diamond; a new diamond needs at least
        /// MIN_DISTANCE_HAS_DIAMOND more platforms after it.
        /// </summary>
        int lastIndexHasDiamond = 0;

        float platformHeight = 0f;

		public int MIN_DISTANCE_HAS_DIAMOND = 10;
        /// <summary>
        /// Percent chance per eligible platform: a roll in [0, 99] that is at most 2.5 places a
        /// diamond.
        /// </summary>
        public float RATIO_DIAMOND = 2.5f;

		public bool testMode;

		int continueCount = 0;
		/// <summary>
		/// Seconds of active play; it drives the pulse in updatePerfectPointColor.
		/// </summary>
		double runningTime = 0;

		/// <summary>
		/// Camera heights for the in and out positions; the out position is 60 units above the in
		/// position, set in setupAppearanceValues.
		/// </summary>
		float cameraPosYIn;
		float cameraPosYOut;

		Coroutine coroutineColor;

		float twistCircleRadius;

		/// <summary>
		/// Platform position Y
		/// </summary>
		float platformCubePosY;

		/// <summary>
		/// Set at the end of the continue animation so that the next OnGameStart takes the continue
		/// branch instead of a fresh start.
		/// </summary>
		bool isWaitingForContinueGame = false;

		/// <summary>
		/// Note index whose platform carries the easter egg; it is set to -2 once the egg is placed
		/// so no later note matches.
		/// </summary>
		private int itemEggIndex;

		/// <summary>
		/// Holds the three tutorial overlays while the tutorial runs; null when no tutorial is
		/// active.
		/// </summary>
		private GameObject[] tutorialObjects = null;

		/// <summary>
		/// Used as the tween id for the platform color fade, so changeColorCubeOnCombo can kill
		/// that tween by id.
		/// </summary>
		private int tweenerMaterialColor = 488;

		/// <summary>
		/// This function is called when the game has started
		/// </summary>
		public void OnGameStart()
		{
			// A continue waits for the ball to descend, then starts play, replays the background
			// notes of the loopback window and resumes the mp3. A fresh start only lowers the ball
			// and zeroes the running time.
			if (isWaitingForContinueGame)
			{
				isWaitingForContinueGame = false;
				player.moveDownOnContinue(() =>
				{
					startGame();
					playBgOnContinue();

                    if (songData.isEncrypted)
                    {
                        // Seeks the mp3 to the resume note's time minus the loopback plus 0.4 s;
                        // for example, a note at 30 s gives 28.4 s.
                        soundManager.seekMp3To(mainTrack.notes[checkpointNoteIndex + 1].time - timeLoopbackOnRestart + 0.4f);
                    }

					isPlaying = true;
					player.isStarted = true;
				});
			}
			else
			{
				Diamond.resetDiamondNeedContinue();
				player.moveDownOnStart();
				runningTime = 0;
			}
		}

		public void startGame()
		{
			// With no subscriber, nothing here runs: isPlaying stays false and the speed is not
			// reset.
			if (GameManager.OnGameStarted != null)
			{
				GameManager.OnGameStarted();
				isPlaying = true;

				if (gameMode == MODE_NOMAL)
				{
                    GameManager.gameSpeed = GameManager.DEFAUL_GAME_SPEED;
				}
				else if (gameMode == MODE_ENDLESS)
				{
                    GameManager.gameSpeed = GameManager.DEFAUL_GAME_SPEED_ENDLESS_MODE;
				}

				platformsPass = 0;
			}
		}

		/// <summary>
		/// This function is called when the game has ended
		/// </summary>
		public void OnGameEnd()
		{
			if (GameManager.OnGameEnded != null)
			{
				GameManager.OnGameEnded();
				comboLevel = 0;
				restoreJumpingSpeedAt = 0;
				isPlaying = false;

				if (!testBall)
				{
					// Normal play loads the summary scene additively once the camera has moved
					// out; a test-ball run unloads the game scene and reopens whichever shop is
					// present with its buy dialog.
					startDisappearanceEffect(() => {
						UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Summary", LoadSceneMode.Additive);
					});
				}
				else
				{
					startDisappearanceEffect(() =>
					{
						SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/PlatformJumper");
						GradientController.instance.setColorOutGame(1f);

						if (GameObject.FindObjectOfType<ShopScript>() != null)
						{
							GameObject.FindObjectOfType<ShopScript>().appearFromInGame(() =>
							{
								GameObject.FindObjectOfType<ShopScript>().ShowDialogConfirmBuy();
							});
						}
						else
						{
							GameObject.FindObjectOfType<FreeShop>().startAppearanceEffect(() =>
							{
								GameObject.FindObjectOfType<FreeShop>().ShowDialogConfirmBuy();
							});
						}
					});
					// Cleared right away, before the disappearance tween finishes and runs the
					// callback above.
					testBall = false;
				}

				FindObjectOfType<ComboDirector>().fillProgress(0);
				soundManager.stopMp3Song();

				// Stops the 10-second color cycle started by Start, restartGame or the continue
				// paths.
				StopCoroutine(coroutineColor);
			}
		}

		void Update()
		{
			if (isPlaying)
			{
				runningTime += Time.deltaTime;
			}
		}

		public static void setGameMode(int mode)
		{
			gameMode = mode;
		}

		public static int getGameMode()
		{
			return gameMode;
		}

		void Awake()
		{
			GameSystem.lastScene = "Ingame";
            if (Utils.isPlayInTheFirstTime())
            {
                Utils.setPlayedInTheFirstTime();
            }
            renderedNoteIndex = -1;

			string songPath = string.Empty;
			// A null songData means no song was chosen, so an endless-mode placeholder is created
			// and the mode is forced to endless.
			if (songData != null)
			{
				songPath = songData.file;
			}
			else
			{
				songData = new SongData();
				songData.file = SongData.END_LESS;
				gameMode = MODE_ENDLESS;
			}

			if (gameMode == MODE_NOMAL)
			{
				// Encrypted songs come with an mp3; the local revision is read from the packaged
				// file, and any other revision is read from downloaded data.
				if (songData.isEncrypted)
				{
					if (songData.revision == SongData.LOCAL_SONG_REVISION)
					{
						song = SongModel.Song.fromEncryptedFile(songPath, songData.isLoadFromDivece);
						soundManager.setupMp3Song(songData);
					}
					else
					{
						print("gameManager: setup downloaded mp3");
						song = SongModel.Song.fromDownloadedFile(songData);
						soundManager.setupDownloadedMp3(songData, null);
					}
				}
				else
				{
					song = SongModel.Song.fromFile(songPath);
				}

				// Track 0 becomes the jump track; the rest feed playedBgNoteIndexes as background
				// tracks.
				mainTrack = song.tracks[0];
				renderedNoteIndex = -1;
				initPlayedBackgroundNote();
				findEMPlatforms();
				canvasManager.initProgressBar();
				setupItemEasterEgg();
			}
			else
			{
				genNewEndlessSong();
			}

			// Created after the song is loaded; restart and continue then only clear or overwrite
			// entries.
			platformNoteMapping = new Dictionary<int, int>();
			comboPositionMapping = new Dictionary<int, float>();

			player.onJump = onPlayerJump;
			player.dlg_onJumpDone = onPlayerJumpDone;

			player.onContinue += onContinueNomalMode;
			player.onRestart += onRestart;

			showComboHolder = true;
            player.freePlay = true;

			// Computed once with the speed at Awake, so later speed changes do not move the
			// perfect targets.
			distanceOverAnimation = player.animationTime * gameSpeed;

			comboHolderPrefab = Resources.Load("ComboHolder") as GameObject;
			endLessModeDistanceExtend = endLessModeDistanceExtendDefault;
        }

		private void setupItemEasterEgg()
		{
			// Picks a note index from 5 up to Count - 6 (the int overload of Random.Range excludes
			// the maximum) and rerolls while the index is a checkpoint, so the egg never shares a
			// checkpoint platform.
			itemEggIndex = UnityEngine.Random.Range(5, mainTrack.notes.Count - 5);
			while (isCheckPoint(itemEggIndex))
			{
				itemEggIndex = UnityEngine.Random.Range(5, mainTrack.notes.Count - 5);
			}
			print("itemEggIndex = " + itemEggIndex);
		}

		private void setupAppearanceValues()
		{
			// The out position is 60 units above the camera's starting height, so the intro and
			// outro tweens slide the view vertically.
			Transform cameraMain = GameObject.Find("Main Camera").transform;
			int length = 60;
			cameraPosYIn = cameraMain.localPosition.y;
			cameraPosYOut = cameraPosYIn + length;

			canvasManager.setAppearanceValues();
		}

		public void setDisappeared()
		{
			Transform cameraMain = GameObject.Find("Main Camera").transform;
			Vector3 pos = cameraMain.localPosition;
			pos.y = cameraPosYOut;
			cameraMain.localPosition = pos;
		}

		public void startAppearanceEffect(TweenCallback onComplete = null)
		{
			// Snaps the camera to the out height first so the 0.35 s tween always starts from the
			// same place.
			setDisappeared();
			moveIn(onComplete);
			canvasManager.moveIn();
		}

		private void moveIn(TweenCallback onComplete)
		{
			GameObject.Find("Main Camera").transform.DOLocalMoveY(cameraPosYIn, 0.35f).OnComplete(onComplete);
		}

		private void startDisappearanceEffect(TweenCallback onComplete)
		{
			canvasManager.moveOut();
			moveOut(onComplete);
		}

		private void moveOut(TweenCallback onComplete)
		{
			GameObject.Find("Main Camera").transform.DOLocalMoveY(cameraPosYOut, 0.35f).OnComplete(onComplete);
		}

		private void findEMPlatforms()
		{
			// The threshold is in seconds; multiplying by gameSpeed turns it into a length.
			minPlatformLength = songData.EMThreshold * gameSpeed;
			print("minPlatformLength = " + minPlatformLength);

			// Finds maximal runs of short gaps. For example, short gaps at notes 3, 4 and 5 but
			// not 6 add 3, 4 and 5 and resume at 7. A lone short gap is never added, because a run
			// needs i and i + 1 to be short. The bound Count - 2 keeps i + 2 within range.
			int i = 0;
			while (i < mainTrack.notes.Count - 2)
			{
				if (isEMPlatform(i) && isEMPlatform(i + 1))
				{
					for (int j = i; j < mainTrack.notes.Count - 1; j++)
					{
						if (isEMPlatform(j))
						{
							EMPlatformIndexes.Add(j);
							i = j + 1;
						}
						else
						{
							i = j + 1;
							break;
						}
					}
				}
				else
				{
					i++;
				}
			}
		}

		private bool isEMPlatform(int noteIndex)
		{
			// True when the gap to the next note is below EMThreshold seconds; noteIndex + 1 must
			// be a valid note.
			return mainTrack.notes[noteIndex + 1].time - mainTrack.notes[noteIndex].time < songData.EMThreshold;
		}

		private void initPlayedBackgroundNote()
		{
			// Marks every background track as having played nothing yet (-1), so the first
			// playBackgroundNote call starts at note 0.
			playedBgNoteIndexes = new Dictionary<int, int>();
			for (int i = 0; i < song.tracks.Count; ++i)
			{
				if (i != 0)
				{
					playedBgNoteIndexes[i] = -1;
				}
			}
		}

		private void genNewEndlessSong()
		{
			// Refills the pool once every entry has been used.
			if (endlessSongData == null || endlessSongData.Count == 0)
			{
				endlessSongData = new List<object[]>();
				endlessSongData.AddRange(SongData.endlessSongData);
			}

			string songPath;
			int trackIndex;

			// Each entry holds the resource file name under songs/endless at [0] and the track to
			// use at [1]; removing it prevents a repeat until the pool refills.
			int randIndex = rand.Next(0, endlessSongData.Count);
			songPath = "songs/endless/" + endlessSongData[randIndex][0];
			trackIndex = (int)endlessSongData[randIndex][1];
			endlessSongData.RemoveAt(randIndex);

			// Resources.Load runs here on the calling thread; only the JSON parsing moves to the
			// new thread.
			TextAsset file = (TextAsset)Resources.Load(songPath);
			string fileData = file.text;
			// Assigns song and nextTrack from the worker thread; the spawn coroutine in endless
			// mode waits until endLessGenTrack is non-null.
			new Thread(() =>
			{
				song = JsonReader.Deserialize<SongModel.Song>(fileData);
				nextTrack = song.tracks[trackIndex];

				// Only the first load of a session installs the track directly; later loads stay
				// in nextTrack until the current track ends.
				if (endlessModePlayNoteIndex < 0)
				{
					endlessModePlayNoteIndex = 0;
					mainTrack = this.nextTrack;
					endLessGenTrack = mainTrack;
				}
			}).Start();
		}

		/// <summary>
		/// Clears the checkpoint and progress state shared by both modes, then rebuilds the track
		/// for the current mode.
		/// </summary>
		void onRestart()
		{
            GameSystem.lastScene = "Ingame";

			timeContinue = 0;
			checkpointNoteIndex = 0;
			checkpoint = 0;
			checkpointScore = 0;
			comingNoteIndex = 0;
			lastIndexHasDiamond = 0;

			showComboHolder = true;
            player.freePlay = true;

			canvasManager.hideScore();

			fadeInPlayer();

			if (gameMode == MODE_NOMAL)
			{
				initGame();
				restartGame();
			}
			else
			{
                // -1 makes the loader install the freshly picked track as mainTrack and
                // endLessGenTrack, and the refilled pool gives a full rotation again.
                endlessModePlayNoteIndex = -1;
                endlessSongData = new List<object[]>();
                endlessSongData.AddRange(SongData.endlessSongData);
                genNewEndlessSong();
				restartEndlessMode();			
			}

			DiamondUIDirector.updateAllObjects();
		}

		void initGame()
		{
            gameSpeed = DEFAUL_GAME_SPEED;
            cameraMenu.GetComponent<Camera>().enabled = true;
            soundManager.cancelPlayingDelayedNotes();
			comboSoundIndex = 0;

			player.transformParent.GetComponent<GalaxyBackGround2>().onRestart();
			canvasManager.resetProgressStar();
		}

		private void restartGame()
		{
			// Fully resets a normal run: score history, continue count and every platform.
			lastCheckpoint = 0;
			lastScore = 0;
			continueCount = 0;
			player.isStarted = false;

			foreach (GameObject go in listPlatform)
			{
				Destroy(go);
			}
            // Stops the spawn, tutorial, background-note and color coroutines together; the spawn
            // and color coroutines are restarted below.
            StopAllCoroutines();
			listPlatform.Clear();
			platformNoteMapping.Clear();
			initPlayedBackgroundNote();

			player.transformParent.position = player.parentOriginalPos;
			player.transformParent.eulerAngles = new Vector3(0f, 0f, 0f);
			player.transform.DOLocalMoveY(Player.startupPosY, 0f);
            // With spawnCount back at 1 the next platform is named "2" again, and positionCube at
            // 0 restarts the rotation.
            spawnCount = 1;
            positionCube = 0;
            renderedNoteIndex = -1;

            firstPlatform.gameObject.SetActive(true);
			// Measures from the scene's start platform, so new platforms follow it just as on the
			// first run.
			endOfLastPlatform = firstPlatform.position.z + firstPlatform.GetChild(0).localScale.z / 2;
            startRenderPlatforms();
			canvasManager.gettingReady();

			GameManager.OnGameContinue();
			canvasManager.setPoint(checkpointScore);
			canvasManager.setValueToProgressBar(0f);

			coroutineColor = StartCoroutine(ChangeMaterialColor());
		}

		/// <summary>
		/// Reuses pooled platforms instead of destroying them. It spawns one long platform after
		/// the current endOfLastPlatform, deactivates the others and places the player a loopback's
		/// travel before its end. This path starts no spawn coroutine, so it relies on the one
		/// started earlier still running.
		/// </summary>
		private void restartEndlessMode()
		{
			player.transformParent.position = player.parentOriginalPos;
			player.transformParent.eulerAngles = new Vector3(0f, 0f, 0f);
			player.transform.DOLocalMoveY(Player.startupPosY, 0f);
			this.firstPlatform.gameObject.SetActive(true);
			endLessModeDistanceExtend = endLessModeDistanceExtendDefault;

			player.isStarted = false;
            Camera.main.transform.DOLocalMoveX(0f, .6f).SetEase(Ease.OutQuad).OnComplete(delegate ()
            {
                FindObjectOfType<InputTouch>().OnGameStarted();
                player.createBallTrail();
            });
			// Set before the player position below, which multiplies the loopback time by this
			// speed.
			gameSpeed = DEFAUL_GAME_SPEED_ENDLESS_MODE;
			platformsPass = 0;
            cameraMenu.GetComponent<Camera>().enabled = true;
            soundManager.cancelPlayingDelayedNotes();
			comboSoundIndex = 0;

            // Mapped to note 0 and given a combo holder so the first landing can score.
            var firstPlatform = SpawnPlatform(firstPlatformLengthOnRestart, 0);
			createComboHolder(firstPlatform);
            firstPlatform.GetChild(0).gameObject.SetActive(true);
            firstPlatform.eulerAngles = new Vector3(0f, 0f, 0f);
            positionCube = 0;
			// Hides every other pooled platform so the run restarts on a single platform.
			for (int i = 0; i < listPlatform.Count; i++)
			{
				if (!listPlatform[i].Equals(firstPlatform.gameObject))
				{
                    listPlatform[i].SetActive(false);
				}
			}

            renderedNoteIndex = -1;
            Vector3 pos = player.transformParent.position;
            // Puts the player timeLoopbackOnRestart seconds of travel before the platform's far
            // end; with 2 s at speed 4 that is 8 units back.
            pos.z = firstPlatform.position.z + firstPlatform.GetChild(0).localScale.z / 2 - timeLoopbackOnRestart * gameSpeed - player.originalPosition.z;
            player.transformParent.position = pos;
            player.transformParent.eulerAngles = new Vector3(0f, 0f, 0f);

            player.transformParent.GetComponent<GalaxyBackGround2>().onRestart();
            GameManager.OnGameContinue();

            canvasManager.setPoint(checkpointScore);
			DiamondUIDirector.updateAllObjects();
			canvasManager.hideOnEndlessMode();

            coroutineColor = StartCoroutine(ChangeMaterialColor());
		}

		void onContinueNomalMode()
		{
            GameSystem.lastScene = "Ingame";

			int index = 0;

			// Counts continues, starts diamond spacing from the checkpoint and keeps the best
			// score reached so far.
			continueCount++;
			lastIndexHasDiamond = checkpointNoteIndex;

			lastCheckpoint = checkpoint;
			lastScore = Mathf.Max(lastScore, canvasManager.getPoint());
			canvasManager.showScore();

            // After the camera recenters (0.6 s) and a further 0.5 s, the player fades in and
            // isWaitingForContinueGame is set, so the next tap resumes through OnGameStart.
            Camera.main.transform.DOLocalMoveX(0f, .6f).SetEase(Ease.OutQuad).OnComplete(delegate()
            {
                DOVirtual.DelayedCall(.5f, delegate
                {
                    fadeInPlayer();
                    FindObjectOfType<InputTouch>().OnGameContinue();
                    isWaitingForContinueGame = true;
                });
            });
            gameSpeed = DEFAUL_GAME_SPEED;
            cameraMenu.GetComponent<Camera>().enabled = true;
            soundManager.cancelPlayingDelayedNotes();
			comboSoundIndex = 0;

			// Resumes at the note after the checkpoint; the first platform is 12 units long and
			// mapped to that note.
			index = checkpointNoteIndex + 1;
			// Progress reports the checkpoint's percentage until the player jumps again.
			comingNoteIndex = checkpointNoteIndex;
            var firstPlatform = SpawnPlatform(firstPlatformLengthOnRestart, index);
			createComboHolder(firstPlatform, index);
			firstPlatform.Find("ComboHolder").gameObject.SetActive(true);
            firstPlatform.GetChild(0).gameObject.SetActive(true);
            firstPlatform.eulerAngles = new Vector3(0f, 0f, 0f);
            positionCube = 0;
			for (int i = 0; i < listPlatform.Count; i++)
			{
				if (!listPlatform[i].Equals(firstPlatform.gameObject))
				{
                    listPlatform[i].SetActive(false);
				}
			}
			// If spawning had already reached the last note, its coroutine has ended and is
			// started again; otherwise rewinding renderedNoteIndex is enough for the running
			// coroutine to continue from here.
			if (renderedNoteIndex >= mainTrack.notes.Count - 1)
			{
				renderedNoteIndex = index - 1;
				StartCoroutine(CoroutSpawnCube());
			}
            else
            {
                renderedNoteIndex = index - 1;
            }
            Vector3 pos = player.transformParent.position;
            pos.z = firstPlatform.position.z + firstPlatform.GetChild(0).localScale.z / 2 - timeLoopbackOnRestart * gameSpeed - player.originalPosition.z;
			player.transformParent.position = pos;
			player.transformParent.eulerAngles = new Vector3(0f, 0f, 0f);

			player.transformParent.GetComponent<GalaxyBackGround2>().onRestart();
			player.transform.DOLocalMoveY(Player.startupPosY, 0f);
            GameManager.OnGameContinue();
			canvasManager.setPoint(checkpointScore);
			// Progress is the resume note's time over the last note's time; for example, 45 s of
			// 180 s gives 0.25.
			float value = mainTrack.notes[index].time / mainTrack.notes[mainTrack.notes.Count - 1].time;
			canvasManager.setValueToProgressBar(value);
			DiamondUIDirector.updateAllObjects();
			canvasManager.readyToTap();


            coroutineColor = StartCoroutine(ChangeMaterialColor());
		}

		void playBgOnContinue()
		{
			// First moves each background pointer back to the last note before the resume note
			// (leaving it at 0 when none is earlier, or unchanged at -1). It then schedules every
			// note of every track, track 0 included, whose time lies in the loopback window before
			// the resume note.
			int index = checkpointNoteIndex + 1;
			var firstNote = mainTrack.notes[index];

			List<int> trackIndexList = new List<int>(playedBgNoteIndexes.Keys);
			//Find the bg note which starts just before firstNote
			foreach (int trackIndex in trackIndexList)
			{
				List<SongModel.Note> notes = song.tracks[trackIndex].notes;
				int bgNoteIndex = playedBgNoteIndexes[trackIndex];
				// Walks backward from the current pointer; a pointer of -1 skips the loop.
				for (int j = bgNoteIndex; j >= 0; j--)
				{
					if (notes[j].time < firstNote.time)
					{
						playedBgNoteIndexes[trackIndex] = j;
						break;
					}
					else
					{
						playedBgNoteIndexes[trackIndex] = 0;
					}
				}
			}

			// The window is [resume time - loopback, resume time); with a resume note at 30 s it
			// covers 28–30 s.
			float maxTime = mainTrack.notes[index].time;
			float minTime = maxTime - timeLoopbackOnRestart;

			foreach (SongModel.Track track in song.tracks)
			{
				for (int bgNoteIndex = 0; bgNoteIndex < track.notes.Count; bgNoteIndex++)
				{
					firstNote = track.notes[bgNoteIndex];
					if (firstNote.time >= minTime && firstNote.time < maxTime)
					{
						// The delay is measured from the window start, so a note at 29.5 s in the
						// 28–30 s window plays after 1.5 s.
						soundManager.playNoteSound(firstNote.time - minTime, firstNote.midi, firstNote.velocity);
					}
					else
					{
						if (firstNote.time >= maxTime)
						{
							break;
						}
					}
				}
			}
		}

		public int getCompleteNotePercent()
		{
			// Stays 0 until the player has jumped from a platform past the first note.
			int percent = getPercentOfNote(comingNoteIndex);

			//This condition make the ratio of notes in first platform === 0
			//Until the ball jump over first platform
			if (comingNoteIndex <= 0)
			{
				percent = 0;
			}
			return percent;
		}

		private int getPercentOfNote(int noteIndex)
		{
			int percent = 0;
			if (noteIndex < mainTrack.notes.Count)
			{
				float timeNote = mainTrack.notes[noteIndex].time;
				float maxTime = mainTrack.notes[mainTrack.notes.Count - 1].time;

				// Percentage of the note's time relative to the last note's time, truncated; for
				// example, 90 s of 120 s gives 75.
				percent = (int)(100f * (timeNote / maxTime));
			}
			else
			{
				percent = 100;
			}

			if (percent > 100)
			{
				percent = 100;
			}

			// Capped at 99 until the third checkpoint is collected, so 100 appears only after that
			// checkpoint.
			if (checkpoint != 3 && percent == 100)
			{
				percent = 99;
			}

			return percent;
		}

		public int getPercentToNextCheckPoint()
		{
			int value = 0;

			// The gap in percent between the current note and the next checkpoint note. It is
			// raised to 1 when zero, and any exception, including running past the checkpoint
			// list, gives 0. For example, current 40 and checkpoint at 55 gives 15.
			try
			{
				int currentPercent = getCompleteNotePercent();
				int nextCheckPointPercent = getPercentOfNote(mainTrack.checkPoints[checkpoint]);

				value = nextCheckPointPercent - currentPercent;
				//That condition prevents value == 0 the progress seed will not be visible
				if (value == 0)
				{
					value = 1;
				}
			}
			catch
			{
				value = 0;
			}

			return value;
		}

		void onPlayerJump(int direction)
		{
			if (gameMode == MODE_NOMAL)
			{
				onPlayerJumpNomalMode(direction);
			}
			else
			{
				onPlayerJumpEndLessMode();
			}
		}

		void onPlayerJumpNomalMode(int direction)
		{
			// Casts 10 units along the ball's local down; the first hit named Cube0 is a platform
			// body whose parent is the platform itself.
			Vector3 forward = player.transform.TransformDirection(Vector3.down);
			RaycastHit[] hitinfos = Physics.RaycastAll(player.transform.position, forward, 10);

			for (int i = 0; i < hitinfos.Length; i++)
			{
				if (hitinfos[i].transform.name.Equals("Cube0"))
				{
					var t = hitinfos[i].transform.parent;
					// The scene's start platform is treated as id 2, which shares the mapping
					// entry of the first spawned platform; every other platform's name must parse
					// as an integer.
					string tname = t.name.Equals("CubeStart") ? "2" : t.name;
					int id = int.Parse(tname);
					// The note index recorded by SpawnPlatform for this platform.
					comingNoteIndex = platformNoteMapping[id];
					if (comingNoteIndex < mainTrack.notes.Count - 1)
					{
						SongModel.Note note = mainTrack.notes[comingNoteIndex];
						soundManager.playNoteSound(0f, note.midi, note.velocity);

						SongModel.Note nextNote = mainTrack.notes[comingNoteIndex + 1];
						// Plays this note at once and schedules background notes up to the next
						// note's time.
						playBackgroundNote(note.time, nextNote.time);
					}
					else if (comingNoteIndex == mainTrack.notes.Count - 1)
					{
						SongModel.Note note = mainTrack.notes[comingNoteIndex];
						soundManager.playNoteSound(0f, note.midi, note.velocity);
						// For the last note, background notes are scheduled up to the song's full
						// duration.
						playBackgroundNote(note.time, song.duration);
					}
					createProgressSeed(direction, t, id);

					if (checkComboxNormalMode(comingNoteIndex))
					{
					}

					t.GetComponent<AnimationCube>().onJumpOut(player.transform);
					break;
				}
			}
		}

		bool checkComboxNormalMode(int noteIndex)
		{
			ComboDirector comboDirector = FindObjectOfType<ComboDirector>();
			bool value = false;
			if (comboPositionMapping.ContainsKey(noteIndex))
			{
				// The perfect target for this note, recorded by createComboHolder; a landing
				// strictly within ±0.3 of it is perfect, so a target at 50.0 accepts z from 49.7
				// to 50.3.
				float dis = comboPositionMapping[noteIndex];

				float playerPosition = player.transform.position.z;
				float forward = dis + comboDistance / 2;
				float backward = dis - comboDistance / 2;

				// Only a hit increments the counter; a miss or a note without a target resets the
				// streak to 0.
				if (playerPosition > backward && playerPosition < forward)
				{
					comboSoundIndex++;
					// A combo sound plays for counts above the first threshold, except exactly on
					// a threshold, where onComboChange plays its own level-up sound.
					if (comboSoundIndex > comboLevels[0] && comboLevels.IndexOf(comboSoundIndex) < 0)
					{
                        soundManager.playComboSound(comboLevel - 1);
					}
					comboDirector.fadeInComboGain(comboSoundIndex);
					checkAchievementPerfectInARow(comboSoundIndex);
					value = true;
				}
				else
				{
					comboSoundIndex = 0;
				}
			}
			else
			{
				comboSoundIndex = 0;
			}

			comboDirector.fillProgress(comboSoundIndex);

			int comboChange;
			// Finds the first threshold the count has not reached: a count of 7 stops at index 1
			// (level 1), and a count of 30 or more runs past the end (level 3).
			for (comboChange = 0; comboChange < comboLevels.Count; comboChange++)
			{
				if (comboSoundIndex < comboLevels[comboChange])
				{
					break;
				}
			}
			if (comboChange != comboLevel)
			{
				onComboChange(comboChange);
			}

			return value;
		}

		/// <summary>
		/// Jump over the platform at the checkpoint to create the progress seed
		/// 
		/// The checkpoint must be right turn (positive direction)
		/// or the checkpoints is left and ball jump from left to right.
		/// To prevent the next platform is not a right turn.
		/// </summary>
		void createProgressSeed(int direction, Transform platform, int id)
		{
			Transform checkpointPlatform = transform.Find((id + 1).ToString());
			if (checkpointPlatform != null)
			{
				// Uses the z rotation difference between the next platform and this one; Euler
				// angles lie in 0–360, so the difference also catches wrap-arounds.
				var orientation = checkpointPlatform.localEulerAngles.z - platform.localEulerAngles.z;
				// A difference of about +45 or below -180 (for example, from 315° to 0° gives
				// -315) is read as a right turn; about -45 or above 135 is read as a left turn.
				bool rightTurn = (orientation > 40 && orientation < 50) || orientation < -180;
				bool notleftTurn = (orientation > -50 && orientation < -40) || orientation > 135;

				//turn right first time ball jump from left
				//or turn left and positive direction
				if (rightTurn && direction > 0
					|| notleftTurn && direction < 0)
				{
					float value = mainTrack.notes[comingNoteIndex].time / mainTrack.notes[mainTrack.notes.Count - 1].time;
					canvasManager.createProgressSeed(value);
				}
			}
		}

		void updateJumpingSpeed(int noteIndex)
		{
			// Jumps inside a long run of short gaps get a jump time of about the average gap times
			// a ratio, and the default 0.2 s returns from restoreJumpingSpeedAt. For example, a
			// 1.2 s span over 4 steps averages 0.3 s, uses ratio 0.6 and gives 0.18 s.
			if (noteIndex < restoreJumpingSpeedAt)
			{
				return;
			}
			if (noteIndex == restoreJumpingSpeedAt)
			{
				player.animationTime = 0.2f;
				restoreJumpingSpeedAt = 0;
			}

			int startIndex = EMPlatformIndexes.IndexOf(noteIndex);
			if (startIndex < 0)
			{
				player.animationTime = 0.2f;
				return;
			}

			int endIndex;
			for (endIndex = startIndex; endIndex < EMPlatformIndexes.Count - 1; endIndex++)
			{
				if (EMPlatformIndexes[endIndex + 1] - EMPlatformIndexes[endIndex] != 1)
				{
					break;
				}
			}

			print("startIndex = " + startIndex + ", endIndex = " + endIndex);
			// The run length counts the steps between consecutive indexes; only runs longer than 3
			// get the slower animation.
			int EMPlatformLength = endIndex - startIndex;

			//if a number platforms is small, don't it with animation
			if (EMPlatformLength > 3)
			{
				float timeOfAllEMPlatforms = mainTrack.notes[EMPlatformIndexes[endIndex]].time - mainTrack.notes[EMPlatformIndexes[startIndex]].time;
				float averageDistance = timeOfAllEMPlatforms / EMPlatformLength;

				float ratio = 0.8f;
				if (averageDistance >= 0.25 && averageDistance < 2)
				{
					ratio = 0.6f;
				}
				else if (averageDistance >= 2)
				{
					ratio = 0.7f;
				}

				player.animationTime = averageDistance * ratio;
				// Restores the default two indexes before the run's last entry.
				restoreJumpingSpeedAt = EMPlatformIndexes[endIndex - 2];
			}
			else
			{
				player.animationTime = 0.2f;
				restoreJumpingSpeedAt = EMPlatformIndexes[endIndex];
			}
		}

		void createTakeoffEffect(Transform platform)
		{
			GameObject takeoffAura = Instantiate(takeoffEffectPrefab);
			takeoffAura.transform.SetParent(platform);

			// Placed at the ball's z in the platform's local space, centred on the platform at a
			// fixed depth below it. It fades to 0.7 over 0.4 s, waits 0.5 s, fades out over 1 s
			// and is destroyed.
			Vector3 position = platform.InverseTransformPoint(player.transform.position);
			position.x = 0;
			position.y = -3.62f;
			takeoffAura.transform.localPosition = position;
			takeoffAura.transform.localEulerAngles = new Vector3(90, 0, 0);

			takeoffAura.GetComponent<SpriteRenderer>().DOFade(0.7f, 0.4f).OnComplete(() =>
			{
				takeoffAura.GetComponent<SpriteRenderer>().DOFade(0f, 1f).SetDelay(0.5f).OnComplete(() =>
				{
					Destroy(takeoffAura);
				});
			});
		}

		void onPlayerJumpDone()
		{
			Vector3 forward = player.transform.TransformDirection(Vector3.down);
			RaycastHit[] hitinfos = Physics.RaycastAll(player.transform.position, forward, 10);

			for (int i = 0; i < hitinfos.Length; i++)
			{
				if (hitinfos[i].transform.name.Equals("Cube0"))
				{
					var t = hitinfos[i].transform.parent;
					t.GetComponent<AnimationCube>().onJumpIn(player.transform);

					// During the tutorial, landing on platform 5 or 6 shows the second or third
					// overlay, and landing on 7 marks the tutorial as seen and drops the
					// references.
					if (tutorialObjects != null)
					{
						int id = int.Parse(t.name);
						if (id == 5 || id == 6)
						{
							int tutorialIndex = id == 5 ? 1 : 2;
							tutorialObjects[tutorialIndex].SetActive(true);
							tutorialObjects[tutorialIndex].GetComponent<TutorialController>().fadeIn();
						}

						if (id == 7)
						{
							TutorialController.setLaunchedTutorial(true);
							tutorialObjects = null;
						}
					}
					break;
				}
			}
		}

		void onPlayerJumpEndLessMode()
		{
			if (testBall)
			{
				soundManager.PlaySoundJump();
			}
			else
			{
				// Endless mode plays the track's notes in order on every jump, regardless of which
				// platform was landed on; a test ball plays a jump sound but still advances the
				// index.
				SongModel.Note note = mainTrack.notes[endlessModePlayNoteIndex];
				soundManager.playNoteSound(0f, note.midi, note.velocity);
			}

			endlessModePlayNoteIndex++;
			// When the played track runs out it switches to nextTrack and raises the speed by
			// speedUpEndless, for example 4 to 4.5.
			if (endlessModePlayNoteIndex >= mainTrack.notes.Count)
			{
				endlessModePlayNoteIndex = 0;
				mainTrack = nextTrack;
                GameManager.gameSpeed += speedUpEndless;
			}

			RaycastHit hitinfo;
			Vector3 forward = player.transform.TransformDirection(Vector3.down);
			// The platform under the ball is judged for a combo, then counted as passed.
			Physics.Raycast(player.transform.position, forward, out hitinfo, 10);

			Transform platform = hitinfo.transform.parent;
			checkCombox(platform);
			platformsPass++;
		}

		void checkCombox(Transform platform)
		{
			// The target is the platform body's far end minus half a jump's distance. For example,
			// an end at 100 with a jump distance of 1 gives 99.5 and accepts 99.2 to 99.8.
			float completePoint = platform.position.z + platform.GetChild(0).localScale.z / 2;
			float forward = completePoint - distanceOverAnimation / 2 + comboDistance / 2;
			float backward = completePoint - distanceOverAnimation / 2 - comboDistance / 2;
			float resultStop = player.transform.position.z;
			ComboDirector comboDirector = FindObjectOfType<ComboDirector>();

			if (resultStop > backward && resultStop < forward)
			{
				comboSoundIndex++;
                // Counts 6–9 pick sound 0, 11–14 pick 1 and 16–19 pick 2 through integer division
                // by 5. A count of 10 falls to the second branch and uses the combo level; 15
                // plays none here.
                if (comboSoundIndex > 5 && comboSoundIndex != 10 && comboSoundIndex != 15)
                {
                    soundManager.playComboSound((comboSoundIndex - 5) / 5);
                }
                else if (comboSoundIndex > comboLevels[0] && comboLevels.IndexOf(comboSoundIndex) < 0)
                {
                	soundManager.playComboSound(comboLevel - 1);
                }

                comboDirector.fadeInComboGain(comboSoundIndex);
				checkAchievementPerfectInARow(comboSoundIndex);
			}
			else
			{
				comboSoundIndex = 0;
			}
			comboDirector.fillProgress(comboSoundIndex);

			int comboChange;
			// Same level computation as in normal mode: the level is the index of the first
			// threshold not yet reached.
			for (comboChange = 0; comboChange < comboLevels.Count; comboChange++)
			{
				if (comboSoundIndex < comboLevels[comboChange])
				{
					break;
				}
			}

			if (comboChange != comboLevel)
			{
				onComboChange(comboChange);
			}
		}

		void onComboChange(int combo)
		{
			// Clamped to 0–3 to match the three combo thresholds and the combo color lists.
			comboLevel = Mathf.Clamp(combo, 0, 3);
			
			if (comboLevel == 0)
			{
				FindObjectOfType<GradientController>().resetBackgroundColor();
			}
			else
			{
				soundManager.playSoundComboLevelIncrease();
				FindObjectOfType<GradientController>().changeBackgroundColor(backgroundComboColors[comboLevel - 1].top, backgroundComboColors[comboLevel - 1].bottom);
			}
            // Background cubes move faster with combo: 2, 4, 6 or 8 for levels 0 to 3.
            GameManager.bgCubeSpeed = BG_CUBE_DEFAULT_SPEED * (comboLevel + 1);

            changeColorCubeOnCombo();

			if (comboLevel != 0)
			{
				canvasManager.onComboChange(comboLevel + 1);
			}
		}

        /// <summary>
        /// Check achievements: perfect in a row
        /// </summary>
        /// <param name="numPerfect">The number of perfect normally in comboSoundIndex</param>

        void checkAchievementPerfectInARow(int numPerfect)
        {
			// Unlocks a streak achievement only on exactly 5, 10 or 30 perfects, and only while
			// its stored level is still 0.
			if (numPerfect== 5 && CloudOnce.Achievements.get_5_perfects_in_a_row.getLocalLevel()== 0)
		   {
				AchievementHelper.unlockAchievement("perfect_5");
			}
			else if (numPerfect == 10 && CloudOnce.Achievements.get_10_perfects_in_a_row.getLocalLevel()== 0)
			{
				AchievementHelper.unlockAchievement("perfect_10");
			}
			else if (numPerfect == 30 && CloudOnce.Achievements.get_30_perfects_in_a_row.getLocalLevel()== 0)
			{
				AchievementHelper.unlockAchievement("perfect_30");
			}
        }

        private void changeColorCubeOnCombo()
		{
			// Kills any running color fade first, otherwise the fade would overwrite the combo
			// color on its next update.
			DOTween.Kill(tweenerMaterialColor);

			Color to;
			if (comboLevel == 0)
			{
				to = colorNomals[colorIndex];
			}
			else
			{
				// Levels past the end of colorsCombo reuse its last color.
				if (comboLevel <= colorsCombo.Length)
				{
					to = colorsCombo[comboLevel - 1];
				}
				else
				{
					to = colorsCombo[colorsCombo.Length - 1];
				}
			}

			platformMaterial.color = to;
		}

		/// <summary>
		/// Check and playing the background note
		/// </summary>
		private void playBackgroundNote(float minTime, float maxTime)
		{
			List<int> trackIndexList = new List<int>(playedBgNoteIndexes.Keys);
			//find all background notes in range (minTime, maxTime) (except note at maxTime) and play them
			foreach (int trackIndex in trackIndexList)
			{
				List<SongModel.Note> notes = song.tracks[trackIndex].notes;
				int bgNoteIndex = playedBgNoteIndexes[trackIndex];
				// Schedules each background note after the track's pointer whose time is before
				// maxTime, with a delay relative to minTime, and moves the pointer so no note is
				// scheduled twice. For example, from a jump at 10.0 s to the next note at 10.5 s,
				// a note at 10.2 s plays after 0.2 s, and the note at 10.5 s waits for the next
				// jump.
				for (int j = bgNoteIndex + 1; j < notes.Count; j++)
				{
					if (notes[j].time < maxTime)
					{
						soundManager.playNoteSound(notes[j].time - minTime, notes[j].midi, notes[j].velocity);
						playedBgNoteIndexes[trackIndex] = j;
					}
					else
					{
						break;
					}
				}
			}
		}

		IEnumerator Start()
		{
			// The camera is set up and slid in before the one-frame yield; the start platform is
			// read after it.
			setupAppearanceValues();
			startAppearanceEffect(null);

			platformMaterial.color = colorNomals[0];

			Application.targetFrameRate = 60;

			System.GC.Collect();
			yield return 0;

			// init platform position		
			firstPlatform = GameObject.Find("CubeStart").transform;
			// Platform thickness sets the twist radius and the body's y offset used by every
			// spawned platform.
			platformHeight = firstPlatform.GetComponentInChildren<Renderer>().bounds.size.y;
			twistCircleRadius = 3 - platformHeight / 2;
			updatePlatformPosY();

			firstPlatform.GetChild(0).localPosition = Vector3.up * platformCubePosY;
			// Spawning starts from the far end of the start platform's body.
			endOfLastPlatform = firstPlatform.position.z + firstPlatform.GetChild(0).localScale.z / 2;

			itemManager = GetComponent<ItemManager>();
			if (gameMode == MODE_ENDLESS)
			{
				canvasManager.hideOnEndlessMode();
			}

			checkpointNoteIndex = 0;
			DiamondUIDirector.updateAllObjects();

			startRenderPlatforms();

			coroutineColor = StartCoroutine(ChangeMaterialColor());
		}

        public void updatePlatformPosY()
        {
			// Places the body so its top, in the platform's local frame, sits 0.025 below the
			// bottom of a ball resting at Player.rollingPosY.
			platformCubePosY = Player.rollingPosY - platformHeight / 2 - player.getBallSize() / 2 - .025f;
        }

		internal void startRenderPlatforms()
		{
			// Starts the spawn loop and enables taps on the start screen.
			StartCoroutine(CoroutSpawnCube());
			canvasManager.readyToTap();
			FindObjectOfType<InputTouch>().OnGameStarted();
		}

		public Transform SpawnPlatform(float distance, int noteIndex)
		{
			Transform platform = GetPooledPlatform();
			platform.SetParent(transform, true);

            // basicLength is added to every gap before the length and position are derived.
            distance += basicLength;
			// Head and tail lengths come from the previous note; for the first note (index -1)
			// they keep their earlier values.
			calculateExpansionLength(noteIndex - 1);

			float minLength = Mathf.Max(distance, minPlatformLength);  // Nếu platform quá nhỏ, ko đủ thời gian load mn điểm Combo sẽ lỗi
			// Trace: with the previous end at 20, a gap of 2.5, head 0.2, tail 0.3 and minimum
			// 1.5, the body is 3.0 long.
			float cubeLength = minLength + currentHeadLength + currentTailLength;
			Vector3 cubeScale = platform.GetChild(0).localScale;
			cubeScale.z = cubeLength;
			platform.GetChild(0).localScale = cubeScale;

			// Continuing that trace, the centre is 20 + 2.5 + 0.3 - 1.5 = 21.3, so the body spans
			// 19.8–22.8: the head overlaps the previous end, the tail extends past the new end,
			// and endOfLastPlatform becomes 22.5.
			platform.position = new Vector3(0, 0f, endOfLastPlatform + distance + currentTailLength - cubeLength / 2);
			spawnCount++;
			platform.name = spawnCount.ToString();

			// Records which note this platform's name stands for; the jump handlers look notes up
			// here.
			platformNoteMapping[spawnCount] = noteIndex;
			endOfLastPlatform += distance;

			return platform;
		}

        private void calculateExpansionLength(int noteIndex)
        {
            // Out-of-range indexes keep the current head and tail unchanged.
            if (noteIndex < 0 || noteIndex >= mainTrack.notes.Count)
                return;

            float decrementHead;
            if (headExpansionDecreaseByPlatform)
            {
                decrementHead = decrementPerPlatformHead * noteIndex;
            }
            else
            {
                var timeNote = mainTrack.notes[noteIndex].time;
                decrementHead = timeNote * decrementPerSecondHead;
            }

            // With decreasing by platform, head = headLength - decrementPerPlatformHead *
            // noteIndex, floored at minExpansionLength; for example, 0.2 - 0.01 * 10 = 0.1 when
            // that is above the floor. The tail below works the same way.
            if (headLength - decrementHead >= minExpansionLength)
                currentHeadLength = headLength - decrementHead;
            else
                currentHeadLength = minExpansionLength;

            float decrementTail;
            if (tailExpansionDecreaseByPlatform)
            {
                decrementTail = decrementPerPlatformTail * noteIndex;
            }
            else
            {
                var timeNote = mainTrack.notes[noteIndex].time;
                decrementTail = timeNote * decrementPerSecondTail;
            }

            if (tailLength - decrementTail >= minExpansionLength)
                currentTailLength = tailLength - decrementTail;
            else
                currentTailLength = minExpansionLength;
        }

		private Transform GetPooledPlatform()
		{
			// Reuses the first inactive platform; only new instances get the body's y offset here,
			// and reused ones keep theirs.
			GameObject go = listPlatform.Find(o => o.activeInHierarchy == false);
			if (go == null)
			{
				go = Instantiate(platformPrefab);
				Transform t = go.transform;
				t.SetParent(transform, true);
				t.GetChild(0).localPosition = Vector3.up * platformCubePosY;
				listPlatform.Add(go);
			}
			go.SetActive(true);
			return go.transform;
		}

		IEnumerator CoroutSpawnCube()
		{
			while (true)
			{
				// Spawning pauses while platforms are being edited, and in endless mode until the
				// worker thread has produced a track.
				while (platformEditting)
				{
					yield return 0;
				}

				// endLessGenTrack is null only until the first endless track has been parsed.
				while (gameMode == MODE_ENDLESS && endLessGenTrack == null)
				{
					yield return 0;
				}

				int statut = 0;
				Transform platform = null;
				if (gameMode == MODE_NOMAL)
				{
					statut = CoroutSpawnCubeNomalMode(out platform);
				}
				else
				{
					statut = CoroutSpawnCubeEndlessMode(out platform);
				}

                // Status 1 waits 0.2 s, 0 (a base platform) continues without waiting, and -1 ends
                // the coroutine after the last note.
                if (statut == 1)
			    {
				    yield return new WaitForSeconds(0.2f);
			    }
				else if (statut == -1)
				{
					//No more platforms to render
					yield break;
                }

                // Checkpoint platforms get no diamond or egg; a diamond takes priority over the
                // egg on the same platform.
                if (!isCheckPoint(renderedNoteIndex))
                {
                    if (needAddItemDiamond(spawnCount))
                    {
                        itemManager.addNewItemDiamond(platform.gameObject);
                    }
                    else if (EasterEggDirector.isEnabled && gameMode == MODE_NOMAL && renderedNoteIndex == itemEggIndex)
                    {
                        itemManager.createNewItemEasterEgg(platform.gameObject);
                        itemEggIndex = -2;
                    }
                }

				// The player fades in once the track extends far enough ahead, enough platforms
				// are active, or the last note has been rendered. The loop below then waits until
				// the player is within platformsSize of the end and few enough platforms are
				// active.
				if (!playerVisibled)
				{
					if (endOfLastPlatform > player.transform.position.z + GameManagerSetting.platformsSize
						|| listPlatform.FindAll(o =>
							{
								return o.activeInHierarchy;
							}).Count > GameManagerSetting.platformsNumber || renderedNoteIndex == mainTrack.notes.Count - 1)
					{
						playerVisibled = true;
						fadeInPlayer();
					}
				}

                //wait while enough platforms are ahead of the player
                while (endOfLastPlatform > player.transform.position.z + GameManagerSetting.platformsSize
                       || listPlatform.FindAll(o =>
                       {
                           return o.activeInHierarchy;
                       }).Count > GameManagerSetting.platformsNumber)
                {
                    yield return new WaitForSeconds(0.2f);
                }
            }
		}

		int CoroutSpawnCubeNomalMode(out Transform platform)
		{
			// The first two calls spawn 2-unit base platforms mapped to note 0. If the first note
			// is at time 0, the second call also starts the intro music, combo target and tutorial
			// check.
			if (spawnCount < 3)
			{
				//The first and second platform are the base
				positionCube = 0;
                platform = SpawnPlatform(2f, 0);

				// spawnCount has already been incremented by SpawnPlatform, so 3 means the second
				// base platform was just spawned.
				if (spawnCount == 3 && mainTrack.notes[0].time == 0f)
                {
                    StartCoroutine(playFirstBackgroundNotes(endOfLastPlatform));
                    createComboHolder(platform);
                    StartCoroutine(checkToShowTutorial());
                }
            }
			else if (spawnCount == 3 && mainTrack.notes[0].time > 0f)
            {
                //if first note starts after endOfLastPlatform
                print("first note start time > 0: " + mainTrack.notes[0].time);

				positionCube = 0;
				float distToFirstNote = endOfLastPlatform;
                // When the first note comes later, a third base platform covers the lead-in; for
                // example, a first note at 1.2 s at speed 5 gives a 6-unit gap.
                platform = SpawnPlatform(timeToDistance(mainTrack.notes[0].time), 0);
                print("distanceAtTimeZero = " + distToFirstNote);

                StartCoroutine(playFirstBackgroundNotes(distToFirstNote));
                createComboHolder(platform);
                StartCoroutine(checkToShowTutorial());
            }
			else
			{
				renderedNoteIndex = renderedNoteIndex + 1;
				var noteIndex = renderedNoteIndex;
                // Direction rules: outside a run, each platform turns ±1 at random. A run of short
                // gaps turns one random way throughout, the next platform turns that way once
                // more, and the one after turns back. For example, short gaps at 10–12 with +1
                // give +1, +1, +1, then +1 at 13, -1 at 14 and random again from 15.
                bool needReverse = EMPlatformIndexes.IndexOf(noteIndex) >= 0;

                if (needReverse && nextDirection == 0)
                {
                    int rand = getRandomDirection();
                    positionCube += rand;
                    nextDirection = rand;
                }
                else if (needReverse)
                {
                    positionCube += nextDirection;
                    clearNextDirection = false;
                }
                else
                {
                    if (nextDirection == 0) //simple
                    {
                        int rand = getRandomDirection();
                        positionCube += rand;
                        nextDirection = 0;
                    }
                    else
                    {
                        positionCube += nextDirection;
                        nextDirection = clearNextDirection ? 0 : -nextDirection;
                        clearNextDirection = true;
                    }
                }

                //Calculate length
                var note = mainTrack.notes[noteIndex];
                float distance;
                bool isLastNote = noteIndex + 1 >= mainTrack.notes.Count;
                // The last note's platform covers the rest of the song (at least 1 s) plus 10
                // units, and carries the completion point instead of a combo target.
                if (isLastNote)
                {
                    // For example, a song of 180 s with its last note at 178 s gives 2 s, so 10 +
                    // 10 = 20 units at speed 5.
                    var timeLastNote = Mathf.Max(1f, song.duration - mainTrack.notes[mainTrack.notes.Count - 1].time);
                    distance = timeToDistance(timeLastNote) + 10;
                }
                else
                {
                    var timeDistance = mainTrack.notes[noteIndex + 1].time - note.time;
                    distance = timeToDistance(timeDistance);
                }

                platform = SpawnPlatform(distance, noteIndex + 1);
				if (isLastNote)
				{
					// A pooled platform may still carry a combo holder from earlier use, so it is
					// removed here.
					Transform cb = platform.Find("ComboHolder");
					if (cb != null)
					{
						Destroy(cb.gameObject);
					}
					createCompletionPoint(platform);
				}
				else
				{
					createComboHolder(platform);
				}

                // Each positionCube step is 45 degrees around the z axis.
                platform.eulerAngles = new Vector3(0f, 0f, positionCube * 45);

                Transform previousPlatform = transform.Find((spawnCount - 2).ToString());
                //Condition for preventing 3 overlap platforms
                if (previousPlatform != null)
                {
                    // Checks whether the platform two spawns back reaches, with a 0.2 margin, past
                    // this platform's start.
                    if (previousPlatform.position.z + previousPlatform.GetChild(0).localScale.z / 2 + 0.2f > platform.position.z - platform.GetChild(0).localScale.z / 2)
                    {
                        if ((int)platform.eulerAngles.z == (int)previousPlatform.eulerAngles.z)
                        {
                            // When the angles also match, the step is mirrored around the previous
                            // platform's rotation: previous 1, current 2 becomes 0.
                            positionCube += -2 * (positionCube - lastPlatformRotation);
                        }
                        platform.eulerAngles = new Vector3(0f, 0f, positionCube * 45);
                    }
                }
                lastPlatformRotation = positionCube;

                if (itemManager != null)
                {
                    if (isCheckPoint(noteIndex))
                    {
						float fixedPosY = 0;
						// On bodies longer than 4 units the checkpoint item sits 2 units from the
						// body's start; for a 10-unit body the offset is -3.
						if (platform.GetChild(0).localScale.z > 4)
						{
							fixedPosY = -platform.GetChild(0).localScale.z / 2 + 2;
						}
						itemManager.addNewItemCheckPoint(platform.gameObject, noteIndex, fixedPosY);
                    }
                }

                platform.GetComponent<AnimationCube>().DoPosition();
				// Returning -1 ends the spawn coroutine; onContinueNomalMode restarts it when
				// needed.
				if (renderedNoteIndex >= mainTrack.notes.Count - 1)
				{
					print("No more platforms to render");
					return -1;
				}
				else
				{
					return 1;
				}
			}

			platform.GetComponent<AnimationCube>().DoPosition();
			return 0;
		}

		private void createCompletionPoint(Transform platform)
		{
			Transform cubeChile = platform.GetChild(0);
			Transform objectCreated = Instantiate(Resources.Load("CompletionPoint") as GameObject, platform).transform;
			// Placed on the body's top centre line, 2 units before its far end.
			objectCreated.localPosition = new Vector3(0, cubeChile.localPosition.y, cubeChile.localScale.z / 2 - 2);
			// Fades in from transparent over 0.3 s after a 1 s delay.
			objectCreated.GetComponent<SpriteRenderer>().DOFade(0, 0.3f).From().SetDelay(1);
			objectCreated.GetComponent<CompletionPoint>().onCollisWithPlayer = () =>
			{
				onComplete();
			};
		}

		/// <summary>
		/// This function will check the conditions show the tutorial
		/// </summary>
		private IEnumerator checkToShowTutorial()
		{
			// Runs only while the tutorial has never been completed and only for one specific song
			// id.
			if (!TutorialController.launchedTutorial() && "Emotional EDM".Equals(songData.songId))
			{
				// Each overlay appears when the player reaches the combo target of note 0, 1 or 2
				// minus 3.5 s of travel; a target at 40 at speed 5 triggers at 22.5. A negative
				// first point skips the tutorial.
				float[] showingPoint = { comboPositionMapping[0] - gameSpeed * 3.5f, 0, 0 };
				print("showingPoint = " + showingPoint);

				if (showingPoint[0] >= 0)
				{
					int count = 0;
					tutorialObjects = new GameObject[3];
					while (true)
					{
						// Only the first overlay fades in here; onPlayerJumpDone fades in the
						// others when the player lands on platforms 5 and 6.
						if (player.transform.position.z >= showingPoint[count])
						{
							print("show tutorial " + count);
							GameObject tutorial = Instantiate(Resources.Load("Tutorial") as GameObject, canvasManager.transform, false);
							tutorial.SetActive(true);
							tutorial.GetComponent<TutorialController>().initialize();
							if (count == 0)
							{
								tutorial.GetComponent<TutorialController>().fadeIn();
							}

							tutorialObjects[count] = tutorial;
							count++;
							// After the third overlay the coroutine ends with the cheering text.
							if (count == showingPoint.Length)
							{
								tutorial.GetComponent<TutorialController>().showCheeringText();
								yield break;
							}
							else
							{
								showingPoint[count] = comboPositionMapping[count] - gameSpeed * 3.5f;
							}
						}
						yield return null;
					}
				}
			}
		}

		int getRandomDirection()
		{
			if (GetRandom() == 0)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

		private void createComboHolder(Transform t)
		{
			// The note for a platform just spawned is the one after the last rendered note,
			// matching the noteIndex + 1 passed to SpawnPlatform.
			int noteIndex = renderedNoteIndex + 1;
			createComboHolder(t, noteIndex);
		}

		private void createComboHolder(Transform t, int noteIndex)
		{
			if (comboPositionMapping.ContainsKey(noteIndex))
			{
				// The perfect target is the new end of the track minus half a jump's distance, the
				// same point checkCombox uses in endless mode; re-spawning a note overwrites its
				// target.
				comboPositionMapping[noteIndex] = endOfLastPlatform - distanceOverAnimation / 2;
			}
			else
			{
				comboPositionMapping.Add(noteIndex, endOfLastPlatform - distanceOverAnimation / 2);
			}
			Transform comboHolder = t.Find("ComboHolder");
			if (comboHolder == null)
			{
				comboHolder = Instantiate(comboHolderPrefab, t, false).transform;
				comboHolder.name = "ComboHolder";            
            }
	
            // Body centre + z offset, where the offset is L/2 - tail - half a jump, lands exactly
            // on the recorded target. The holder sits just above the top surface and stays hidden
            // until something activates it.
            Vector3 comHolderPos = new Vector3(0f, t.GetChild(0).localPosition.y + platformHeight / 2 + 0.01f,
				t.GetChild(0).localScale.z / 2 - distanceOverAnimation / 2 - currentTailLength);
			comboHolder.localPosition = comHolderPos;
			comboHolder.gameObject.SetActive(false);
		}

        private bool needAddItemDiamond(int spawnCount)
        {
            // Eligible only every MIN_DISTANCE_HAS_DIAMOND platforms after the last diamond and
            // not on the egg's note; spacing is counted from the new diamond once one is placed.
            if (spawnCount >= lastIndexHasDiamond + MIN_DISTANCE_HAS_DIAMOND && renderedNoteIndex != itemEggIndex)
            {
                float rand = UnityEngine.Random.Range(0f, 99f);

                if (rand <= RATIO_DIAMOND)
                {
                    lastIndexHasDiamond = spawnCount;
                    return true;
                }
            }

            return false;
        }

		int CoroutSpawnCubeEndlessMode(out Transform platform)
		{
			// The first three calls spawn base platforms spaced platformDistanceEndlesMode apart.
			if (spawnCount < 4)
			{
				//The first platform is the base
				positionCube = 0;
				platform = SpawnPlatform(platformDistanceEndlesMode, 0);
			}
			else
			{
				renderedNoteIndex++;
				var noteIndex = renderedNoteIndex;
				
				// Ten notes before the generated track ends, the next track is loaded so parsing
				// can finish before it is needed.
				if (noteIndex == endLessGenTrack.notes.Count - 10)
				{
					genNewEndlessSong();
				}

				//Calculate length
				float timeDistance;
				// At the track's end a fixed 0.5 s gap bridges to nextTrack, rendering restarts at
				// note 0, and the extra spacing shrinks.
				if (noteIndex + 1 >= endLessGenTrack.notes.Count)
				{
					timeDistance = 0.5f;
					renderedNoteIndex = -1;
					endLessGenTrack = nextTrack;

					endLessModeDistanceExtend -= endLessModeDistanceExtendChange;
					endLessModeDistanceExtend = Math.Max(0, endLessModeDistanceExtend); //to stay hard mode
				}
				else
				{
					timeDistance = endLessGenTrack.notes[noteIndex + 1].time - endLessGenTrack.notes[noteIndex].time;
				}
				// For example, a 0.4 s gap with an extra spacing of 0.8 gives 0.4 * 5 + 0.8 = 2.8
				// units.
				float distance = getDistanceEndllessMode(timeDistance);

				//decide direction
				if (GetRandom() == 0)
				{
					// Endless platforms always turn ±1 at random and are all mapped to note 0.
					positionCube--;
				}
				else
				{
					positionCube++;
				}

				// Endless mode always reports status 1, so the loop never ends on its own.
				platform = SpawnPlatform(distance, 0);
				createComboHolder(platform);
				platform.GetComponent<AnimationCube>().DoPosition();
				platform.eulerAngles = new Vector3(0f, 0f, positionCube * 45);

				Transform previousPlatform = transform.Find((spawnCount - 2).ToString());
				//Condition for preventing 3 overlap platforms
				if (previousPlatform != null)
				{
					if (previousPlatform.position.z + previousPlatform.GetChild(0).localScale.z / 2 + 0.2f > platform.position.z - platform.GetChild(0).localScale.z / 2)
					{
						if ((int)platform.eulerAngles.z == (int)previousPlatform.eulerAngles.z)
						{
							positionCube += -2 * (positionCube - lastPlatformRotation);
						}
						platform.eulerAngles = new Vector3(0f, 0f, positionCube * 45);
					}
				}
				lastPlatformRotation = positionCube;
				return 1;
			}

			platform.GetComponent<AnimationCube>().DoPosition();
			return 0;
			
		}

		IEnumerator playFirstBackgroundNotes(float distanceToStart)
		{
			print("playFirstBgNotes: distance = " + distanceToStart);
			bool autoplayStarted = false;
			bool backgroundNoteStarted = false;
			while (true)
			{
				if (GameSystem.isAutoplay && !autoplayStarted)
				{
					// With autoplay, the autoplay coroutine starts 0.5 units before the first
					// note's position; the loop ends once both it and the background music have
					// started.
					if (player.transform.position.z >= distanceToStart - 0.5f)
					{
						autoplayStarted = true;
						StartCoroutine(startAutoplay());
						if (backgroundNoteStarted)
						{
							yield break;
						}
						else
						{
							yield return null;
							continue;
						}
					}
				}

				// Music starts 0.4 s of travel before the first note's position; for example, 20 -
				// 0.4 * 5 = 18. Background notes before the first note are scheduled relative to
				// time 0.
				if (player.transform.position.z > distanceToStart - 0.4f * gameSpeed)
				{
					print("playMp3 song: offsetTime = " + songData.offsetTime);
					playBackgroundNote(0f, mainTrack.notes[0].time);
					if (songData.isEncrypted)
					{
						soundManager.playMp3Song();
					}
					
					backgroundNoteStarted = true;
					// Without autoplay, starting the music is the last step.
					if (!GameSystem.isAutoplay || autoplayStarted)
					{
						yield break;
					}
					else
					{
						yield return null;
					}
				}
				else
				{
					yield return null;
				}
			}
		}

		IEnumerator startAutoplay()
		{
			float startTime = Time.time;
			player.freePlay = true;

			int noteIndex = 0;
			while (true)
			{
				// Moves the player once per note when the elapsed time since start reaches that
				// note's time, and ends after the last note.
				if (Time.time - startTime >= mainTrack.notes[noteIndex].time)
				{
					noteIndex++;
					player.MoveLeft();
				}

				if (noteIndex >= mainTrack.notes.Count)
				{
					yield break;
				}
				yield return null;
			}
		}

		void fadeInPlayer()
		{
			player.fadeIn();
			canvasManager.startFadeInMenu();
		}

		bool isCheckPoint(int noteIndex)
		{
			// Endless mode has no checkpoints, so every platform there is eligible for items.
			if (gameMode != MODE_NOMAL)
			{
				return false;
			}

			for (int i = 0; i < mainTrack.checkPoints.Count; i++)
			{
				if (mainTrack.checkPoints[i] == noteIndex)
				{
					return true;
				}
			}
			return false;
		}

		float timeToDistance(float time)
		{
			return time * gameSpeed;
		}

		float getDistanceEndllessMode(float time)
		{
			// Uses a fixed factor of 5 rather than gameSpeed, plus the shrinking extra spacing.
			return time * 5 + endLessModeDistanceExtend;
		}

		int GetRandom()
		{
			return rand.Next(0, 2);
		}

		void updatePerfectPointColor()
		{
			// Alpha pulses as 0.85 * |sin(2t)|, repeating about every 1.57 s; a platform without a
			// second child or sprite is skipped.
			double a = 0.85f * System.Math.Abs(System.Math.Sin(2 * runningTime));
			Color c = new Color(1f, 1f, 1f, (float)a);
			for (int i = 0; i < listPlatform.Count; i++)
			{
				try
				{
					listPlatform[i].transform.GetChild(1).GetComponent<SpriteRenderer>().color = c;
				}
				catch
				{

				}
			}
		}

		IEnumerator ChangeMaterialColor()
		{
            // Picks one index for both the platform color and the background gradient. The
            // platform color is set at once, the background fades over 2 s, and then the cycle
            // repeats every 10 s.
            colorIndex = UnityEngine.Random.Range(0, colorNomals.Length);
            Debug.Log("ChangeMaterialColor " + colorIndex);

			Color to = colorNomals[colorIndex];
			Color from = platformMaterial.color;
			platformMaterial.color = to;

			// Relies on backgroundNomalColors having an entry for every index of colorNomals.
			GradientColor gradientTo = backgroundNomalColors[colorIndex];

			GradientController.instance.setNomalColor(gradientTo);
			GradientController.instance.changeBackgroundColorOverTime(gradientTo, 2f);

			while (true)
            {
				yield return new WaitForSeconds(10);

				changeBackgroundColor();
			}
		}

		void changeBackgroundColor()
		{
			colorIndex = UnityEngine.Random.Range(0, colorNomals.Length);
			GradientColor gradientNow = backgroundNomalColors[colorIndex];
			GradientController.instance.setNomalColor(gradientNow);

			GradientController.instance.changeBackgroundColorOverTime(gradientNow, 3f);

			Color to = colorNomals[colorIndex];
			Color from = platformMaterial.color;
			// Fades the platform color over 3 s under the shared tween id; the random index may
			// repeat the current color.
			DOVirtual.Float(0f, 1f, 3, delegate (float t)
			{
				platformMaterial.color = Color.Lerp(from, to, t);
			}).SetId(tweenerMaterialColor);
		}

		void OnEnable()
		{
			BackPressHandler.addListener(this);
		}

		void OnDisable()
		{
			// Restores the first normal color on the material so the next session starts from it.
			platformMaterial.color = colorNomals[0];
			BackPressHandler.removeListener(this);
		}

		void OnApplicationQuit()
		{
			platformMaterial.color = colorNomals[0];
		}

		public bool onBackPress()
		{
            // Returns false for every back press.
            return false;
        }

		public void DOTakeScreenshotWithVerySimpleShare()
		{
		}

		public void HideVerySimpleShare()
		{
		}

		public void ShowAds()
		{
			// Counts game overs in PlayerPrefs; with a limit of 5, counts 1 to 4 are stored, and
			// the 5th logs the messages and resets the count to 0.
			int nExisting = PlayerPrefs.GetInt("GAMEOVER_COUNT", 0);
			nExisting++;

			if (nExisting >= numberOfPlayToShowInterstitial)
            {
				Debug.LogWarning("To show ads, please have a look to Very Simple Ad on the Asset Store, or go to this link: " + VerySimpleAdsURL);
				Debug.LogWarning("Very Simple Ad is already implemented in this asset");
				Debug.LogWarning("Just import the package and you are ready to use it and monetize your game!");
				Debug.LogWarning("Very Simple Ad : " + VerySimpleAdsURL);

				PlayerPrefs.SetInt("GAMEOVER_COUNT", 0);
			}
			else
            {
				PlayerPrefs.SetInt("GAMEOVER_COUNT", nExisting);
			}

			PlayerPrefs.Save();
		}

        internal void showGuideLight()
        {
			itemGuideLightActived = true;
			for (int i = 0; i < listPlatform.Count; i++)
			{
				GameObject go = listPlatform[i];
				// Enables the guide light (child 2 of each platform body) except where its
				// material already has the active guide color.
				if (go.transform.GetChild(0).GetChild(2).GetComponent<MeshRenderer>().material.color
					!= colorsGuideLightActive)
                {
					go.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
                }
			}
		}

        internal void hideGuideLight()
        {
			itemGuideLightActived = false;

			for (int i = 0; i < listPlatform.Count; i++)
			{
				GameObject go = listPlatform[i];
				go.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
			}
		}

        internal void onGetCheckPointItem(int noteIndex)
		{
			checkpointNoteIndex = noteIndex;
			checkpoint++;
			checkpointScore = canvasManager.getPoint();
			// The third checkpoint locks touch instead of playing the checkpoint sound; the
			// checkpoint count also lets getPercentOfNote report 100.
			if (checkpoint != 3)
			{
				soundManager.playSoundCheckPoint();
				canvasManager.createCheckPointSeed(checkpoint);
			}
			else
			{
				player.lockTouch();
			}
		}

		void onComplete()
		{
			soundManager.playSoundComplete();
			OnGameEnd();
		}

		public int getCheckpoint()
		{
			return this.checkpoint;
		}

		internal void onGetItemDimond()
		{
			soundManager.playSoundDiamondClick();
			canvasManager.createDiamondSeed();
		}

		public List<GameObject> getListPlatform()
		{
			return listPlatform;
		}

		internal void onBootsItemPefectGuideActive()
		{
			showComboHolder = true;
			for (int i = 0; i < listPlatform.Count; i++)
			{
				try
				{
					// Child 1 of each platform is toggled; platforms without it are skipped.
					listPlatform[i].transform.GetChild(1).gameObject.SetActive(true);
				}
				catch
				{

				}
			}
		}

		internal void onBootsItemPefectGuideUnActive()
		{
			showComboHolder = false;
			for (int i = 0; i < listPlatform.Count; i++)
			{
				try
				{
					listPlatform[i].transform.GetChild(1).gameObject.SetActive(false);
				}
				catch
				{

				}
			}
		}

		internal void onBootsItemOneTouchActive()
		{
			player.freePlay = true;
		}

		internal void onBootsItemOnTouchUnActive()
		{
			player.freePlay = false;
		}

		internal void onCollectEasterEgg(EasterEgg.EasterEgg eggData)
		{
			soundManager.playSoundDiamondClick();
			canvasManager.runEffectCollectEasterEgg(eggData);
		}
	}
}
