/*
 * Controls the rolling ball of the game. Awake loads the selected ball prefab under sphere and
 * sizes it, fadeIn spins it in place, and moveDownOnStart drops it onto the track and starts the
 * game. Left and right touches, once allowed, rotate the parent 45 degrees while the sphere tweens
 * up and back down; a touch made mid-jump is buffered in nextJump and replayed on landing. Each
 * frame Update pins the local position, rolls the ball by its world z, and plays a fall animation
 * when a downward raycast finds nothing. The hit field holds the last raycast result, shared by
 * isGrounded, nextRotationIsRight and onJumDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

namespace QuaroNor.UI
{
public class Player : MonoBehaviorHelper {
    public const string FIRE_EFFECT = "FIRE_EFFECT";
    public const string MAGIC_EFFECT = "MAGIC_EFFECT";
    public const string NO_EFFECT = "NO_EFFECT";
    public const float startupPosY = 2f;
    /// <summary>
    /// Local y that the drop tweens move the player to.
    /// </summary>
    public const float rollingPosY = -3f;

    /// <summary>
    /// Receives the final jump direction, -1 for left or +1 for right, after freePlay may have
    /// overridden it.
    /// </summary>
    public delegate void OnJump(int direction);
    public delegate void OnContinue();
    public delegate void DLG_OnJumpDone();
    public delegate void OnRestart();

    /// <summary>
    /// When this equals the selected id, renderBallObject reuses the existing child instead of
    /// loading a prefab.
    /// </summary>
    public int currentBallId = -1;
    /// <summary>
    /// Duration of the 45-degree turn, the total of the up and down jump tween, and the fall
    /// animation.
    /// </summary>
    internal float animationTime = 0.2f;
    private bool isJumping;
    private bool isGameOver;
    public bool isStarted;
    private bool touchToJump;
    public bool freePlay = true;
    internal Vector3 parentOriginalPos;
    public Transform transformParent;
    public Transform sphere;
    public GameObject shadow;
    internal Vector3 originalPosition;
    private MeshRenderer sphereRenderer;
    public GameObject fireEffectPrefab;
    public GameObject magicEffectPrefab;
    public OnJump onJump;
    public OnContinue onContinue;
    public DLG_OnJumpDone dlg_onJumpDone;
    public OnContinue onRestart;
    GameObject currentEffect;
    private Transform ball;

    [SerializeField]
    private GameObject ballTrailPrefab;

    public const string defaultBallPrefab = "Default";
    private Transform lastGoodCube;
    /// <summary>
    /// Ball circumference (ballSize × π), used to turn distance travelled into a roll angle.
    /// </summary>
    private float perimeter;
    private float ballSize;
    /// <summary>
    /// Multiplies GameManager.gameSpeed while a jump lasts; makeJump resets the speed to the
    /// default on landing.
    /// </summary>
    private float speedMultipleOnJump = 1f;
    GameObject prebox;
    /// <summary>
    /// Last downward raycast result, written by isGrounded and getCurrentPlatformIndex, so it is
    /// only as fresh as the last of those calls.
    /// </summary>
    RaycastHit hit;
    int lastIndex = -1;
    /// <summary>
    /// 0 means no buffered jump; otherwise it holds the direction of a touch made mid-jump.
    /// </summary>
    private int nextJump = 0;
    private Coroutine rotateCoroutine;
    internal Vector3 relativeBallPosition;
    private GameObject ballTrail;
    /// <summary>
    /// Blocks repeated drop calls, and stays true for 2 s after landing.
    /// </summary>
    private bool isMovingDown;

    // Use this for initialization
    void Awake () {
        isJumping = false;
        isGameOver = false;
        isStarted = false;
        transformParent = transform.parent;
        parentOriginalPos = transformParent.position;

        // renderBallObject must run before changeBallSize, which reads the ball it assigns.
        calculateRelativeBallPositionInScreen();
        renderBallObject();
        changeBallSize(1.3f);
    }

    /// <summary>
    /// Derives how far below center the ball sits on a reference screen. tan(fov/2) × distance is
    /// half the visible height at the player's depth. For example, fov 60 at distance 5 gives about
    /// 2.89, so d ≈ 3/2.89 − 0.18 ≈ 0.86 and y = −0.86 × Device.refHeight / 2.
    /// </summary>
    private void calculateRelativeBallPositionInScreen() {
        //virtual screen's height = 3 meter 
        float vscreeHeight = 3;

        GameObject cam = GameObject.Find("Main Camera");
        float distanceFromCamToPlayer = transform.localPosition.z - cam.transform.localPosition.z;

        float fov = cam.GetComponent<Camera>().fieldOfView;
        float screenHeight = Mathf.Tan(Mathf.Deg2Rad * fov / 2) * distanceFromCamToPlayer;

        float d = (vscreeHeight / screenHeight - 0.18f);
        relativeBallPosition = new Vector3(0, -d * Device.refHeight / 2, 0);
    }


    public void moveDownOnStart()
    {
        // After the 0.5 s drop it starts the game and records originalPosition, which Update
        // restores every frame. It also stops the spin that fadeIn started and attaches a fresh
        // trail.
        if (isMovingDown) return;
        releaseBallTrail();
        isMovingDown = true;
        transform.DOLocalMoveY(rollingPosY, 0.5f).SetEase(Ease.InQuad).OnComplete(() =>
        {
            shadow.SetActive(true);
            if(gameManager!=null)
                gameManager.startGame();
            originalPosition = transform.localPosition;
            StopCoroutine(rotateCoroutine);
            createBallTrail();
            DOVirtual.DelayedCall(2, () => isMovingDown = false);

        });

    }

    /// <summary>
    /// Does the same drop as moveDownOnStart, but neither starts the game nor updates
    /// originalPosition. It invokes onComplete once landed.
    /// </summary>
    public void moveDownOnContinue(Action onComplete)
    {
        if (isMovingDown) return;
        releaseBallTrail();
        isMovingDown = true;
        transform.DOLocalMoveY(rollingPosY, 0.5f).SetEase(Ease.InQuad).OnComplete(() =>
        {
            shadow.SetActive(true);
            StopCoroutine(rotateCoroutine);
            createBallTrail();

            DOVirtual.DelayedCall(2, () =>
            {
                isMovingDown = false;
            });
            onComplete.Invoke();
        });
      
    }

   
    internal void createBallTrail()
	{
		if (ballTrail == null)
		{
            ballTrail = Instantiate(ballTrailPrefab, transform, false);
            // Places the trail at the bottom of the ball: half the sphere's y scale times the
            // inner model's y scale.
            ballTrail.transform.localPosition = Vector3.down * sphere.localScale.y*sphere.GetChild(0).GetChild(0).localScale.y / 2.0f;
		}
	}

	internal void releaseBallTrail()
	{
		if (ballTrail == null)
		{
			return;
		}
		// The field is cleared before detaching, so the next createBallTrail builds a new trail.
		// The old one is moved under gameManager so it stays in the world while it fades, and it
		// is destroyed after 1 s.
		var trail = ballTrail;
		ballTrail = null;
		trail.transform.SetParent(gameManager.transform);
		Destroy(trail, 1);
	}


    private void renderBallObject() {
        int id;
        // The test ball id from GameManager overrides the saved selection.
        if(!GameManager.testBall) {
            id = BallHelper.getCurrentBallId();
        } else {
            id = GameManager.testBallID;
        }
        BallData ball = BallHelper.getPrefabNameById(id);

		if (id == currentBallId) {
			this.ball = sphere.GetChild(0);
			this.ball.gameObject.name = "Ball";
			
		} else {
			// Destroy only takes effect at the end of the frame, so the old child still exists;
			// SetAsFirstSibling below keeps GetChild(0) pointing at the new ball.
			Destroy(sphere.GetChild(0).gameObject);
			GameObject ballItem = (GameObject)Instantiate(Resources.Load("balls/" + ball.prefabName));
			ballItem.name = "Ball";
			this.ball = ballItem.transform;
			this.ball.SetParent(sphere);
			this.ball.SetAsFirstSibling();

			this.ball.localPosition = Vector3.zero;
			currentBallId = id;
		}
    }


    /// <summary>
    /// Scales the sphere, then recomputes ballSize from the renderer's world x scale, along with
    /// the perimeter and trail width. For example, a world scale of 1.3 gives a perimeter of about
    /// 4.08 and a trail width of about 1.105. The prefab's width is set too, so trails created
    /// later match.
    /// </summary>
    public void changeBallSize(float scale) {
        sphere.localScale = Vector3.one * scale;
        sphere.localPosition = Vector3.zero;
        sphereRenderer = ball.GetComponentInChildren<MeshRenderer>();
        var size = sphere.GetChild(0).GetChild(0).GetComponent<Renderer>().bounds.size;
        ballSize = sphereRenderer.transform.lossyScale.x;
        print("sphereRenderer.bounds.size = " + sphereRenderer.bounds.size);
        Debug.Log("ballsize: x="+size.x+" y="+size.y+" z="+size.z);
        perimeter = ballSize * Mathf.PI;
        print("ball scale = " + sphereRenderer.transform.lossyScale);
        ballTrailPrefab.GetComponent<TrailRenderer>().widthMultiplier = 0.85f * sphereRenderer.transform.lossyScale.x;
		if (ballTrail != null)
		{
			ballTrail.GetComponent<TrailRenderer>().widthMultiplier = 0.85f * sphereRenderer.transform.lossyScale.x;
		}
    }

    public float getBallSize() {
        return ballSize;

    }

    /// <summary>
    /// Returns false when an effect with the same name is already attached. Otherwise it destroys
    /// any other effect and returns true, so at most one effect is tracked.
    /// </summary>
    bool needCreateEffect(string name) {
        Debug.Log("check for creating " + name);
        var res = true;
        if (currentEffect != null) {
            if (currentEffect.name != name) {
                Debug.Log("remove current effect " + currentEffect.name);

                Destroy(currentEffect);
            } else {
                res = false;
                Debug.Log("current effect exist");
            }
        }
        return res;
    }
    public void activateFireEffect() {
        if (fireEffectPrefab == null)
            return;
        if (needCreateEffect(FIRE_EFFECT) ) {
            Debug.Log("create new effect " + FIRE_EFFECT);

            currentEffect = Instantiate(fireEffectPrefab, sphere, false);
            currentEffect.name = FIRE_EFFECT;
            currentEffect.GetComponent<ParticleSystem>().Play();
        }

		// The trail is re-enabled whenever an effect changes.
		if (ballTrail != null)
		{
			ballTrail.SetActive(true);
		}
    }
    public void activateMagicEffect() {
        if (magicEffectPrefab == null)
            return;

        if (needCreateEffect(MAGIC_EFFECT)) {
            currentEffect = Instantiate(magicEffectPrefab, sphere, false);
            currentEffect.name = MAGIC_EFFECT;
            Debug.Log("create new effect " + MAGIC_EFFECT);

        }
    }

    public void removeEffect() {
        if (currentEffect != null)
            Destroy(currentEffect);
		if (ballTrail != null) {
			ballTrail.SetActive(true);
		}
        Debug.Log("remove all effects");
    }

    public string getCurrentEffect() {
        if(currentEffect!=null)
            return currentEffect.name;
        return NO_EFFECT;
    }


  


    /// <summary>
    /// The handlers are paired with OnDisable. Removing them with a new delegate instance works
    /// because delegate equality compares target and method.
    /// </summary>
    void OnEnable() {
        InputTouch.OnTouchLeft += MoveLeft;
        InputTouch.OnTouchRight += MoveRight;
		GameManager.OnGameStarted += new GameManager.GameStart(OnGameStarted);
		GameManager.OnGameEnded += new GameManager.GameEnd(OnGameEnded);

    }

    void OnDisable() {
        InputTouch.OnTouchLeft -= MoveLeft;
        InputTouch.OnTouchRight -= MoveRight;
		GameManager.OnGameStarted -= new GameManager.GameStart(OnGameStarted);
		GameManager.OnGameEnded -= new GameManager.GameEnd(OnGameEnded);

	}

	/// <summary>
	/// StopAllCoroutines also ends the intro spin and any fall animation, and touch input stays
	/// locked until a start or continue re-enables it.
	/// </summary>
	public void OnGameEnded() {
        isJumping = false;
        isGameOver = true;
        isStarted = false;
		touchToJump = false;
        shadow.SetActive(false);
        releaseBallTrail();
        StopAllCoroutines();
    }

    void OnGameStarted() {
        isStarted = true;
        // Touches are accepted only 1 s after the start.
        DOVirtual.DelayedCall(1, () => touchToJump = true);
    }

    /// <summary>
    /// Resets jump state and re-enables touch after 2 s. isRestart selects between the onRestart
    /// and onContinue callbacks, and a restart also hides the shadow.
    /// </summary>
    public void RestartPlayerFromContinue(bool isRestart ) {
        isJumping = false;
        isGameOver = false;
        nextJump = 0;
        lastIndex = -1;

        DOVirtual.DelayedCall(2, ()=> touchToJump=true);
        transform.localRotation = Quaternion.identity;
        sphere.localPosition = Vector3.zero;
        if (onContinue != null && !isRestart)
        {
            onContinue();
        } else if (onRestart != null && isRestart)
        {
            shadow.SetActive(false);
            onRestart();
        }
    }

    internal void fadeIn() {
        rotateCoroutine = StartCoroutine(rotateBallAtStart());
    }

    /// <summary>
    /// Rolls the ball in place at game speed: angle = 360 × (distance mod perimeter) / perimeter.
    /// For example, a perimeter of 4 and a distance of 5 give 90 degrees.
    /// </summary>
    IEnumerator rotateBallAtStart() {
        var pos = 0f;
        while (true) {
            pos += GameManager.gameSpeed * Time.deltaTime;
            var offset = pos % perimeter;

            var angle = 360f * offset / perimeter;

            ball.localEulerAngles = Vector3.right * angle;

            yield return null;
        }
    }

    void rotateTheBall() {
        if (isGameOver) return;
        // Uses the ball's world z as distance travelled; % keeps the sign, so a negative z gives a
        // negative angle, which still rotates correctly.
        var pos = ball.position.z;
        var offset = pos % perimeter;

        var angle = 360f*offset / perimeter;

        ball.localEulerAngles = Vector3.right * angle;

    }

    

    private float spherePosY = -0.24f;
    // Update is called once per frame
    void Update() {
        if (!isStarted) {
            return;
        }

        processIfTestMode();

        // Only the parent's motion and the sphere's jump tween move the ball, because its own
        // local position is restored here.
        transform.localPosition = originalPosition;
        rotateTheBall();

        // When the ball is not in the air and no ground lies within 10 units below, the fail
        // animation starts. isGameOver is set first so this fires once.
        if (!isJumping && !isGameOver && !isGrounded()) {
            if (soundManager != null) {
                soundManager.PlaySoundFail();
                releaseBallTrail();
            }
            isGameOver = true;
            StartCoroutine(DoAnimGamOver());
            return;
        }

    }

    /// <summary>
    /// In test mode this finds the platform under the player (a hit named "Cube0", where
    /// "CubeStart" counts as 2) and maps it to a note index. It calls look(true) once per note
    /// index when the player's z reaches the note's combo position, pausing encrypted audio. Any
    /// exception, such as a name that is not a number or a missing key, is swallowed.
    /// </summary>
    void processIfTestMode() {

        try {
            if (gameManager.testMode) {
                freePlay = true;
                RaycastHit[] hits;

                Vector3 down = player.transform.TransformDirection(Vector3.down);
                hits = Physics.RaycastAll(player.transform.position, down, 10);
                foreach (RaycastHit hit in hits) {
                    if ((hit.transform).name.Equals("Cube0")) {
                        var platform = hit.transform.parent;
                        var name = platform.name.Equals("CubeStart") ? "2" : platform.name;
                        var cubeId = int.Parse(name);

                        var indexNote = gameManager.platformNoteMapping[cubeId];

                        if (indexNote != lastIndex && gameManager.comboPositionMapping.ContainsKey(indexNote)) {
                            var comboPos = gameManager.comboPositionMapping[indexNote];
                            var delta = comboPos - transform.position.z;
                            
                            if (delta <= 0) {
                                transformParent.GetComponent<MoveForward>().look(true);
                                lastIndex = indexNote;
                                if(GameManager.songData.isEncrypted) {
                                    soundManager.pauseSoundMp3();
                                }

                            } else {
                                transformParent.GetComponent<MoveForward>().look(false);
                            }

                        }

                        break;
                    }
                }

            }
        } catch {
        }

    }

    public void lockTouch()
    {
		touchToJump = false;
    }

    /// <summary>
    /// Returns true only when the game has started, touch is unlocked, the player is not jumping,
    /// the game is not over, and ground is below.
    /// </summary>
    private bool PlayerCanJump() {
        if (!isStarted || !touchToJump) {
            return false;
        }

        if (!isGrounded() && !isJumping && !isGameOver) {
            return false;
        }

        if (isJumping || isGameOver) {
            return false;
        }
        return true;

    }


    internal void MoveLeft() {
        // Buffering comes before the check so that a touch made mid-jump is kept even though
        // PlayerCanJump refuses it.
        checkDoubleJump(-1);

        if (PlayerCanJump()) {            
            DoMove(-1);
        }

    }

    void MoveRight() {
         checkDoubleJump(1);
        if (PlayerCanJump()) {
            DoMove(1);
        }

    }

    /// <summary>
    /// Only records a touch made while airborne; a later touch overwrites an earlier one.
    /// </summary>
    void checkDoubleJump(int sign) {
        if (isJumping) {
            nextJump = sign;
        }
    }
    /// <summary>
    /// Resumes forward movement, and in freePlay replaces the touched direction with the tilt of
    /// the next platform. In test mode it also releases the look and resumes encrypted audio.
    /// </summary>
    void DoMove(int sign) {
        continueMove();
        if (freePlay) {
            if (nextRotationIsRight()) {
                sign = 1;
            } else {
                sign = -1;
            }
        }
        try {
            if (gameManager.testMode) {
                transformParent.GetComponent<MoveForward>().look(false);
                if(GameManager.songData.isEncrypted) {
                    soundManager.continueSoundMp3();
                }
            }
        } catch {
        }

		// isJumping is set before the turn and the tween so that isGrounded reports true during
		// the air time.
		isJumping = true;
		releaseBallTrail();



        RotateTo(sign);
        makeJump();
        if (onJump != null)
            onJump(sign);

    }

    /// <summary>
    /// Compares the integer z rotation of the platform in hit with that of the platform named index
    /// + 1. For example, 90 then 45 gives false (left), 10 then 350 gives false because the
    /// difference is over 50, and 45 then 90 gives true. Any exception also yields false.
    /// </summary>
    public bool nextRotationIsRight() {
        try {
            var t = hit.transform;
            AnimationCube cubeParent = t.GetComponentInParent<AnimationCube>();

            var totalDegree = (int)t.eulerAngles.z;

            var nextCubeName = int.Parse(cubeParent.name) + 1;
            var nextCube = GameObject.Find(nextCubeName + string.Empty);
            var nextDegree = (int)nextCube.transform.eulerAngles.z;

            if (nextDegree < totalDegree && totalDegree - nextDegree < 50 || (nextDegree - totalDegree) > 50) {
                return false;

            } else {
                return true;

            }
        } catch {
        }

        return false;

    }

    /// <summary>
    /// Refreshes hit, returns 1 for "CubeStart" or the platform's number parsed from its name, and
    /// returns 1 if anything throws.
    /// </summary>
    public int getCurrentPlatformIndex() {
        try {
            Vector3 down = transform.TransformDirection(Vector3.down);
            Physics.Raycast(transform.position, down, out hit, 10);
            var platform = hit.transform.parent.gameObject;
            if (platform.name.Equals("CubeStart")) {
                return 1;
            } else {
                return int.Parse(platform.name);
            }
        } catch {
            return 1;

        }
    }

    /// <summary>
    /// Moves the sphere up 1.5 units relative over half of animationTime, then back to its start y
    /// over the other half. For example, with 0.2 each leg takes 0.1 s. On landing it restores the
    /// default speed and runs onJumDone.
    /// </summary>
    void makeJump() {

        GameManager.gameSpeed *= speedMultipleOnJump;
        isJumping = true;

        var jumpHeight = 1.5f;
        //tween the sphere up/down
        var startY = sphere.localPosition.y;
        sphere.DOLocalMoveY(jumpHeight, animationTime / 2).SetRelative().SetEase(Ease.OutQuad).OnComplete(() => {
            sphere.DOLocalMoveY(startY, animationTime / 2).SetEase(Ease.InQuad).OnComplete(() => {
                isJumping = false;
                GameManager.gameSpeed = GameManager.DEFAUL_GAME_SPEED;
                onJumDone();
            });
        });
    }



    /// <summary>
    /// A coroutine form of the jump: it lerps the sphere's local y from 0 to 1 and back, and each
    /// leg shortens as speedMultipleOnJump grows.
    /// </summary>
    IEnumerator DoJump() {
        isJumping = true;
        shadow.SetActive(false);

        float startPosY = 0;
        float finalPosY = startPosY + 1;

        float timer = 0;
        GameManager.gameSpeed *= speedMultipleOnJump;

        // For example, animationTime 0.2 with a multiplier of 1.25 gives 0.08 s per leg.
        var timeJump = animationTime / speedMultipleOnJump / 2;
        //normal jump
        while (timer <= timeJump) {

            timer += Time.deltaTime;

            var yPosTemp = 0f;
            yPosTemp = Mathf.Lerp(startPosY, finalPosY, timer / timeJump);
            var temp = sphere.localPosition;
            temp.y = yPosTemp;
            sphere.localPosition = temp;
            yield return null;
        }
        timer = 0;

        while (timer <= timeJump) {
            timer += Time.deltaTime;

            var yPosTemp = 0f;
            yPosTemp = Mathf.Lerp(finalPosY, startPosY, timer / timeJump);
            var temp = sphere.localPosition;
            temp.y = yPosTemp;
            sphere.localPosition = temp;
            yield return null;
        }
        isJumping = false;
        GameManager.gameSpeed = GameManager.DEFAUL_GAME_SPEED;

        onJumDone();
    }

    /// <summary>
    /// Runs when a jump lands. With combo active and ground below, it briefly grows and hides a box
    /// under the platform stored in hit. A buffered direction then starts the next jump
    /// immediately; otherwise a new trail is attached.
    /// </summary>
    private void onJumDone() {
        try {
            if (gameManager.comboLevel > 0 && isGrounded()) {
                var growBox = hit.transform.parent.transform.GetChild(0).GetChild(1).gameObject;
                growBox.SetActive(true);
                growBox.transform.DOScale(new Vector3(1.5f, 1.04f, 1.5f), 0.2f).SetEase(Ease.OutQuad).onComplete = () => {
                    growBox.transform.localScale = new Vector3(1.04f, 1.04f, 1.04f);
                    growBox.SetActive(false);
                };
            }
        }catch {

        }

        if (nextJump != 0 && isGrounded()) {
            DoMove(nextJump);
            nextJump = 0;

        } else if (isGrounded()) {
			createBallTrail();
		}

        if (dlg_onJumpDone != null)
            dlg_onJumpDone.Invoke();
    }

    void RotateTo(float direction) {
        isJumping = true;
        shadow.SetActive(false);
        // Turns the parent 45 degrees per step of direction around z over animationTime, and
        // scores a point on completion if ground is below.
        transformParent.DORotate(Vector3.forward * (transformParent.eulerAngles.z + direction * 45), animationTime, RotateMode.Fast).SetEase(Ease.OutQuad).onComplete = () => {
            if(isGrounded() && canvasManager!=null)
                canvasManager.Add1Point();
            shadow.SetActive(true);
        };
    }

    /// <summary>
    /// Lerps the sphere's local y from 0 to −5 over animationTime, then tells the game manager that
    /// the game has ended.
    /// </summary>
    IEnumerator DoAnimGamOver() {
        isJumping = false;
        isGameOver = true;

        float startPosY = 0;
        float finalPosY = startPosY - 5;

        float timer = 0;
        float timeJump = animationTime;
        while (timer <= timeJump) {

            timer += Time.deltaTime;

            var yPosTemp = 0f;
            yPosTemp = Mathf.Lerp(startPosY, finalPosY, timer / timeJump);
            var temp = sphere.localPosition;
            temp.y = yPosTemp;
            sphere.localPosition = temp;
            yield return null;
        }

        if (gameManager != null)
            gameManager.OnGameEnd();
    }

    /// <summary>
    /// Always reports true while jumping. Otherwise it casts 10 units along the local down
    /// direction and stores the result in hit.
    /// </summary>
    bool isGrounded() {
        if (isJumping) {
            return true;
        }

        Vector3 down = transform.TransformDirection(Vector3.down);
        if (Physics.Raycast(transform.position, down, out hit, 10)) {
            return true;
        }
        return false;
    }

    public void stopMove() {
        transformParent.GetComponent<MoveForward>().isStarted = false;
 


    }

    /// <summary>
    /// Continues the move.
    /// </summary>
    public void continueMove() {
        transformParent.GetComponent<MoveForward>().isStarted = true;
 

    }

    /// <summary>
    /// Sets the additional speed on jump.
    /// </summary>
    /// <param name="additionalSpeedOnJump">Additional speed on jump.</param>
    internal void setAdditionalSpeedOnJump(float additionalSpeedOnJump) {
        // Converts a percentage into a multiplier: 25 gives 1.25.
        speedMultipleOnJump = 1 + additionalSpeedOnJump / 100;
    }
}
}
