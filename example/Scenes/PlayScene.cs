// The play scene: the platforms' manager, the start platform, the ball with the camera that twists with it, the in-game UI.
using System.Collections.Generic;
using QuaroNor;
using QuaroNor.EasterEgg;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class PlayScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/PlatformJumper";
        // the ball starts near the back of the start platform: the run to the first note leaves time for the tutorial's count-down
        const float START_LENGTH = 20f, START_BEHIND_BALL = 2f, CAMERA_DISTANCE = 6f, PROGRESS_WIDTH = 600f;
        const int CHECKPOINTS = 3;

        public static void build()
        {
            // The one Standard-shader material is passed to the manager, to the platform prefab
            // builder and to the start platform's body.
            var material = new Material(Shader.Find("Standard"));
            var cameraMenu = Kit.uiCamera("Camera Menu").gameObject;
            // The in-game canvas is built under the menu camera, which the manager also gets below
            // as cameraMenu.
            ui(cameraMenu.transform);

            // GameManager, ItemManager and InputTouch share one object. Item finds a GameManager
            // with FindObjectOfType when the ball collects it, so collected items report to this
            // manager.
            var manager = Kit.make("GameManager", null, typeof(GameManager), typeof(ItemManager), typeof(InputTouch)).GetComponent<GameManager>();
            // Fields named by a string go through Kit.set, while colorsCombo and cameraMenu are
            // assigned directly. There are two normal colours here, matching the two normal
            // background gradients just below.
            Kit.set(manager, "colorNomals", new[] { new Color(0.2f, 0.8f, 1f), new Color(1f, 0.45f, 0.7f) });
            Kit.set(manager, "backgroundNomalColors", new List<GradientColor>
            {
                new GradientColor(new Color(0.02f, 0.1f, 0.3f), new Color(0.1f, 0.45f, 0.6f)),
                new GradientColor(new Color(0.25f, 0.03f, 0.2f), new Color(0.6f, 0.2f, 0.4f)),
            });
            // Three combo colours, the same count as the three combo background gradients that
            // follow.
            manager.colorsCombo = new[] { new Color(1f, 0.85f, 0.2f), new Color(1f, 0.55f, 0.1f), new Color(1f, 0.2f, 0.2f) };
            Kit.set(manager, "backgroundComboColors", new List<GradientColor>
            {
                new GradientColor(new Color(0.3f, 0.2f, 0f), new Color(0.8f, 0.6f, 0.1f)),
                new GradientColor(new Color(0.3f, 0.1f, 0f), new Color(0.8f, 0.4f, 0.1f)),
                new GradientColor(new Color(0.3f, 0f, 0f), new Color(0.8f, 0.1f, 0.1f)),
            });
            Kit.set(manager, "platformMaterial", material);
            Kit.set(manager, "platformPrefab", Prefabs.platform(material));
            manager.cameraMenu = cameraMenu;

            var start = Kit.make("CubeStart", null, typeof(AnimationCube)).transform;
            // The start's centre goes at z = 20 / 2 − 2 = 8. If its body is centred on it, the
            // 20-long platform runs from z = −2 to z = 18, so 2 units lie behind z = 0 and 18
            // ahead.
            start.position = new Vector3(0f, 0f, START_LENGTH / 2 - START_BEHIND_BALL);
            Prefabs.platformBody(start, material).localScale = new Vector3(Prefabs.PLATFORM_WIDTH, Prefabs.PLATFORM_HEIGHT, START_LENGTH);

            // the ball's parent moves forward and twists; the camera twists with it
            var parent = Kit.make("PlayerParent", null, typeof(MoveForward), typeof(GalaxyBackGround2));
            var camera = Kit.make("Main Camera", parent.transform, typeof(Camera));
            camera.tag = "MainCamera";
            // The camera sits 6 units behind the parent on its local z axis and, being its child,
            // follows its moves and twists.
            camera.transform.localPosition = new Vector3(0f, 0f, -CAMERA_DISTANCE);
            var player = Kit.make<Player>("Player", parent.transform);
            player.transform.localPosition = Vector3.up * Player.startupPosY;
            // The collider's object must stay named "Sphere": Item.OnTriggerEnter collects an item
            // only when the touching object has exactly that name.
            var sphere = Kit.make<SphereCollider>("Sphere", player.transform);
            // A radius of half BALL_MESH_SCALE gives a collider whose diameter equals that scale.
            sphere.radius = Prefabs.BALL_MESH_SCALE / 2;
            Kit.make("Ball", sphere.transform);
            player.sphere = sphere.transform;
            player.shadow = Kit.make("Shadow", player.transform, typeof(SpriteRenderer));
            // The shadow starts hidden.
            player.shadow.SetActive(false);
            Kit.set(player, "ballTrailPrefab", Prefabs.make("BallTrail", typeof(TrailRenderer)));
            var galaxy = parent.GetComponent<GalaxyBackGround2>();
            Kit.set(galaxy, "platformPrefab", Prefabs.make("bgCube", typeof(MeshRenderer), typeof(GalaxyCube)));
            // The galaxy component is handed, as its PlayerParent, the same object it sits on.
            Kit.set(galaxy, "PlayerParent", parent);
            Kit.make("BgCubeGroup");
        }

        static void ui(Transform cameraMenu)
        {
            // The canvas carries the CanvasManager, and the objects below are wired into it one by
            // one.
            var canvas = Kit.make("Canvas", cameraMenu, typeof(Canvas), typeof(CanvasManager)).GetComponent<CanvasManager>();
            var root = canvas.transform;
            canvas.menu = Kit.make("Menu", root, typeof(CanvasGroup));
            Kit.set(canvas, "textStart", Kit.label("TextStart", canvas.menu.transform, "TAP TO START"));
            Kit.set(canvas, "score", Kit.label("Score", root, "0"));

            var diamond = Kit.make("Diamond", root, typeof(RectTransform), typeof(DiamondUIDirector));
            Kit.make("Icon", diamond.transform, typeof(Image));
            Kit.label("Text", diamond.transform);
            Kit.set(canvas, "diamond", diamond);

            var progress = Kit.make("CheckPointProgress", root).transform;
            // The progress background is 600 wide; its height delta is 0.
            Kit.make("Bg", progress, typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>().sizeDelta = new Vector2(PROGRESS_WIDTH, 0);
            Kit.make("Cover", progress, typeof(Image));
            Kit.make("Handler", progress, typeof(Image));
            var points = Kit.make("CheckPoint", progress).transform;
            // The loop runs from 1 through 3, so the markers are named "CheckPoint 1" to
            // "CheckPoint 3".
            for (int i = 1; i <= CHECKPOINTS; i++) Kit.make("CheckPoint " + i, points, typeof(Image));
            Kit.set(canvas, "checkPointProgress", progress.gameObject);

            Kit.set(canvas, "progressSeedPrefab", Prefabs.make("ProgressSeed", typeof(RectTransform), typeof(Image), typeof(TrailRenderer)));
            Kit.set(canvas, "starSeedPrefab", Prefabs.make("StarSeed", typeof(RectTransform), typeof(Image)));
            Kit.set(canvas, "diamondSeedPrefab", Prefabs.make("DiamondSeed", typeof(RectTransform), typeof(Image)));
            Kit.set(canvas, "comboGroup", combo(root));
            Kit.set(canvas, "seedGroup", Kit.make("SeedGroup", root).transform);

            // the egg letters: EasterEggDirector clones the template once per egg, in the eggs' order
            var eggs = Kit.make<EasterEggDirector>("EasterEggGroup", root);
            eggs.prefabItemEgg = Kit.make("ItemEgg", eggs.transform, typeof(CanvasGroup), typeof(ItemEasterEgg));
            eggs.prefabItemEgg.GetComponent<ItemEasterEgg>().label = Kit.label("Label", eggs.prefabItemEgg.transform);
            // The template itself stays inactive, so only its clones are shown.
            eggs.prefabItemEgg.SetActive(false);
            canvas.easterEggGroup = eggs.transform;
        }

        static GameObject combo(Transform root)
        {
            var combo = Kit.make<ComboDirector>("ComboGroup", root);
            var t = combo.transform;
            combo.comboGainPrefab = Prefabs.make("ComboGain", typeof(RectTransform), typeof(Text), typeof(CanvasGroup));
            combo.scoreGainPrefab = Prefabs.make("ScoreGain", typeof(RectTransform), typeof(Text), typeof(CanvasGroup));
            combo.comboGreeting = Kit.make("ComboGreeting", t, typeof(Text), typeof(CanvasGroup)).GetComponent<Text>();
            combo.comboGreeting.gameObject.SetActive(false);
            combo.comboProgress = Kit.make("ComboProgress", t, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            // Each multiplier label's object is named like "2x", while its text reads "x2".
            combo.label2x = Kit.label("2x", t, "x2").transform;
            combo.label3x = Kit.label("3x", t, "x3").transform;
            combo.label4x = Kit.label("4x", t, "x4").transform;
            return combo.gameObject;
        }
    }
}
