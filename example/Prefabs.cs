// The prefabs that the play, the result screen and the shop instantiate: those Resources.Load asks for (register) and the play scene's own.
using System;
using System.Collections.Generic;
using System.Linq;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Prefabs builds plain game objects that play the part of the game's prefab assets: every
    /// builder starts from make, so each result is a marked root with the listed components, and
    /// register files the ones looked up by path under that path, while platform and platformBody
    /// are not registered by register and return objects for direct use.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// Sizes in local units: a platform body is scaled to 1.2 by 0.2 by 1, a ball's mesh to
        /// half size, and the grow box to 1.04 times the body it sits in, so it ends 1.2 × 1.04 =
        /// 1.248 wide and 0.2 × 1.04 = 0.208 high, just outside the body's own mesh.
        /// </summary>
        public const float PLATFORM_WIDTH = 1.2f, PLATFORM_HEIGHT = 0.2f, BALL_MESH_SCALE = 0.5f, GROW_BOX_SCALE = 1.04f;
        /// <summary>
        /// Radius of the completion point's trigger sphere, in the collider's local units.
        /// </summary>
        public const float COMPLETION_RADIUS = 1f;

        // every prefab that Resources.Load asks for, under its path
        public static void register()
        {
            EngineHost.RegisterPrefab("ComboHolder", make("ComboHolder", typeof(SpriteRenderer), typeof(PerfectPoint)));
            EngineHost.RegisterPrefab("CompletionPoint", completionPoint());
            EngineHost.RegisterPrefab("Tutorial", tutorial());
            // One prefab per entry of both lists, each under "balls/" plus its prefabName, so a
            // ball and an egg sharing a prefabName give the same path twice.
            foreach (BallData data in BallHelper.ballList.Concat(BallHelper.eggList))
                EngineHost.RegisterPrefab("balls/" + data.prefabName, ball(data.prefabName));
            EngineHost.RegisterPrefab("Trail", make("Trail", typeof(TrailRenderer)));
            EngineHost.RegisterPrefab("Light Emitter", make("Light Emitter", typeof(ParticleSystem)));
            EngineHost.RegisterPrefab("Explosion Small", make("Explosion Small", typeof(ParticleSystem)));
            EngineHost.RegisterPrefab("LightEmit", lightEmit());
            EngineHost.RegisterPrefab("Starlight", make("Starlight", typeof(RectTransform), typeof(Image)));
            EngineHost.RegisterPrefab("GameBackground", gameBackground());
        }

        // a root outside every scene and the loop, with its components
        public static GameObject make(string name, params Type[] components)
        {
            var go = new GameObject(name);
            EngineHost.MarkAsPrefab(go);
            // Components are added in the order given; with none, the object has only the
            // Transform every game object has.
            foreach (Type type in components) go.AddComponent(type);
            return go;
        }

        public static GameObject completionPoint()
        {
            var go = make("CompletionPoint", typeof(SpriteRenderer), typeof(SphereCollider), typeof(CompletionPoint));
            var trigger = go.GetComponent<SphereCollider>();
            // As a trigger the sphere reports the ball entering it instead of stopping it, over a
            // radius of 1 around the point.
            trigger.isTrigger = true;
            trigger.radius = COMPLETION_RADIUS;
            return go;
        }

        public static GameObject tutorial()
        {
            var go = make("Tutorial", typeof(RectTransform), typeof(CanvasGroup), typeof(TutorialController));
            var tutorial = go.GetComponent<TutorialController>();
            // The countdown group is stored on the controller and is also the parent of the four
            // labels and the line, so showing or hiding it moves all of them together; "NOW" hangs
            // from the root outside that group and starts inactive.
            var countDown = (tutorial.coundDownGroup = Kit.make("CountDown", go.transform)).transform;
            tutorial.title = Kit.label("Title", countDown, "TAP");
            tutorial.textIn = Kit.label("In", countDown, "IN");
            tutorial.number = Kit.label("Number", countDown, "3");
            tutorial.textSecond = Kit.label("Second", countDown, "SECONDS");
            tutorial.line = Kit.make("Line", countDown, typeof(Image));
            tutorial.textNow = Kit.label("Now", go.transform, "NOW").gameObject;
            tutorial.textNow.SetActive(false);
            return go;
        }

        // a ball: its mesh is the first child (Player measures it)
        public static GameObject ball(string name)
        {
            var go = make(name);
            // The mesh is the ball's only child, hence child 0, at 0.5 in each axis.
            Kit.make("Mesh", go.transform, typeof(MeshRenderer)).transform.localScale = Vector3.one * BALL_MESH_SCALE;
            return go;
        }

        public static GameObject lightEmit()
        {
            var go = make("LightEmit", typeof(RectTransform), typeof(Image), typeof(RotateOverTime), typeof(StarlightEmitter));
            var emitter = go.GetComponent<StarlightEmitter>();
            // The seed given to the emitter is itself a root built by make, with a "Light" image
            // as its only child; the two colours are white and a warm yellow of (1, 0.9, 0.5).
            emitter.prefab = make("Seed", typeof(RectTransform));
            Kit.make("Light", emitter.prefab.transform, typeof(RectTransform), typeof(Image));
            emitter.color1 = Color.white;
            emitter.color2 = new Color(1f, 0.9f, 0.5f);
            return go;
        }

        public static GameObject gameBackground()
        {
            var go = make("GameBackground", typeof(RectTransform), typeof(Canvas), typeof(GradientController));
            var gradient = go.GetComponent<GradientController>();
            // The three children come in this order, Background, Starlights, Meteors; the meteor
            // with its tail is a separate root from make, not a child of the background.
            gradient.gameBackground = Kit.make("Background", go.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            gradient.starlightGroup = Kit.make("Starlights", go.transform, typeof(RectTransform)).transform;
            gradient.meteorGroup = Kit.make("Meteors", go.transform, typeof(RectTransform)).transform;
            var meteor = make("Meteor", typeof(RectTransform));
            Kit.make("Tail", meteor.transform, typeof(RectTransform), typeof(Image));
            gradient.meteorPrefab = meteor;
            gradient.colorOutGame = new List<GradientColor>
            {
                new GradientColor(new Color(0.11f, 0.05f, 0.27f), new Color(0.55f, 0.16f, 0.45f)),
                new GradientColor(new Color(0.02f, 0.13f, 0.3f), new Color(0.1f, 0.5f, 0.6f)),
            };
            return go;
        }

        // the play scene's own

        // a platform's body "Cube0" (the collider the ball rolls on): its mesh, the grow box (child 1) and the guide light (child 2)
        public static Transform platformBody(Transform platform, Material material)
        {
            // The box collider sits on Cube0 itself, so the 1.2 by 0.2 by 1 scale sizes the
            // surface the ball rolls on, and every child inherits that scale.
            var cube = Kit.make("Cube0", platform, typeof(BoxCollider)).transform;
            cube.localScale = new Vector3(PLATFORM_WIDTH, PLATFORM_HEIGHT, 1f);
            // The order of these three makes sets the child indices the comment above relies on:
            // Mesh 0, GrowBox 1, GuideLight 2; reordering them shifts the indices.
            Kit.make<MeshRenderer>("Mesh", cube).sharedMaterial = material;
            var grow = Kit.make("GrowBox", cube, typeof(MeshRenderer));
            grow.transform.localScale = Vector3.one * GROW_BOX_SCALE;
            // Both the grow box and the guide light start inactive; only the mesh shows at first.
            grow.SetActive(false);
            Kit.make("GuideLight", cube, typeof(MeshRenderer)).SetActive(false);
            return cube;
        }

        public static GameObject platform(Material material)
        {
            // The root carries AnimationCube, and the body Cube0 becomes its only child.
            var go = make("Platform", typeof(AnimationCube));
            platformBody(go.transform, material);
            return go;
        }

    }
}
