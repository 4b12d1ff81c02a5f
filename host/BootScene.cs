// The boot scene that Unity would load: the objects the game finds by name or reads from serialized fields.
using DalneLio;
using DalneLio.Magnetism;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the game's boot hierarchy in code and wires each component's fields by hand: the
    /// camera, the canvases, the mask layer's loading, touch and toast views, and the audio, light
    /// and manager objects. Create makes every root inactive and fills in its fields. It then
    /// activates all the roots together, in the order they were made, so GameTotalManager, made
    /// last, is enabled after every other root. CreateDebugPanels looks up NativeRoot by name, so
    /// it has to follow Create. CreateEditorScene builds a smaller, separate scene and shares the
    /// touch-mask and camera builders with Create.
    /// </summary>
    public static class BootScene
    {
        public static void Create()
        {
            // The project's DOTween settings: tweens run in unscaled time unless a tween asks otherwise (SetUpdate(false)).
            DG.Tweening.DOTween.defaultTimeScaleIndependent = true;
            // Holds only the roots, in creation order. The loop at the end activates them in that
            // order.
            var all = new System.Collections.Generic.List<GameObject>();
            // A root starts inactive, so AddComponent on it or on any child under it defers Awake
            // and OnEnable until activation, and every field set below is in place by then. A
            // child is placed with worldPositionStays false, so its local transform keeps the
            // defaults.
            GameObject Make(string name, Transform parent = null)
            {
                var go = new GameObject(name);
                if (parent == null)
                {
                    go.SetActive(false);
                    all.Add(go);
                }
                else
                {
                    go.transform.SetParent(parent, false);
                }
                return go;
            }

            CreateCamera(Make("Main Camera"));

            GameObject defaultCanvas = Make("DefaultCanvas");
            defaultCanvas.AddComponent<Canvas>();
            GameObject windowCanvas = Make("WindowCanvas");
            windowCanvas.AddComponent<Canvas>();
            GameObject nativeRoot = Make("NativeRoot");
            GameObject maskCanvas = Make("MaskCanvas");
            // The mask canvas's Canvas is kept for LoadingWait.blackMask below.
            Canvas mask = maskCanvas.AddComponent<Canvas>();
            // The order here is the index contract for DebugManager and GameTotalManager: 0 is
            // MaskCanvas, 1 is WindowCanvas, 2 is DefaultCanvas and 3 is NativeRoot. So
            // adapterCanvas receives the mask canvas's adapter, not the default canvas's.
            SizeAdapter[] adapters =
            {
                maskCanvas.AddComponent<SizeAdapter>(), windowCanvas.AddComponent<SizeAdapter>(),
                defaultCanvas.AddComponent<SizeAdapter>(), nativeRoot.AddComponent<SizeAdapter>()
            };

            // Made as a child of MaskCanvas, so it wakes when MaskCanvas is activated.
            // CaptureImage is a RawImage child of the same object that carries the CanvasGroup.
            BlackMaskView black = Make("BlackMask", maskCanvas.transform).AddComponent<BlackMaskView>();
            black.ImageGroup = black.gameObject.AddComponent<CanvasGroup>();
            black.CaptureImage = Make("CaptureImage", black.transform).AddComponent<RawImage>();

            LoadingWait wait = Make("LoadingWait", maskCanvas.transform).AddComponent<LoadingWait>();
            wait.blackMask = mask;
            wait.loadingWait = Make("LoadingAnimation", wait.transform);
            wait.loadingWaitAnin = wait.loadingWait.AddComponent<SkeletonAnimation>();
            wait.loadingWaitBG = Make("LoadingBG", wait.transform).AddComponent<Image>();
            wait.tipsText = Make("Tips", wait.transform).AddComponent<Text>();
            // The animation, background and tips start hidden. Only the LoadingWait object itself
            // is left active under MaskCanvas.
            wait.loadingWait.SetActive(false);
            wait.loadingWaitBG.gameObject.SetActive(false);
            wait.tipsText.gameObject.SetActive(false);

            // Shared with the editor scene. The touch mask's Mask child starts hidden.
            CreateTouchMask(maskCanvas.transform);

            ToastView toast = Make("Toast", maskCanvas.transform).AddComponent<ToastView>();
            toast.MessageTxt = Make("Message", toast.transform).AddComponent<Text>();

            GameObject audio = Make("AudioManager");
            AudioManager audioManager = audio.AddComponent<AudioManager>();
            // Music loops, while Sounds keeps the AudioSource defaults.
            audioManager.MusicSource = Make("Music", audio.transform).AddComponent<AudioSource>();
            audioManager.MusicSource.loop = true;
            audioManager.SoundsSource = Make("Sounds", audio.transform).AddComponent<AudioSource>();
            audioManager.FadeToLowVolume = 0.3f;
            audioManager.MapSlideFadeUpDuration = 1f;

            DebugManager debug = Make("DebugManager").AddComponent<DebugManager>();
            // Same indices as in the adapters array, so index 0 is MaskCanvas.
            debug.adapterCanvas = adapters[0];
            debug.windowCanvas = adapters[1];
            debug.defaulCanvas = adapters[2];
            debug.nativeRoot = adapters[3];

            LightManager lights = Make("LightManager").AddComponent<LightManager>();
            // The array holds one light, the Light child made here.
            lights.Lights = new[] { Make("Light", lights.transform).AddComponent<Light>() };
            lights.Lights[0].intensity = 1f;
            Make("QuickActionManager").AddComponent<QuickActionManager>();
            Make("AdsTotalMgr").AddComponent<AdsTotalMgr>();
            GameObject notification = Make("NotificationController");
            // The notification object carries both NotificationController, whose notiMsg is the
            // Message child, and DJTJMgr.
            notification.AddComponent<NotificationController>().notiMsg =
                Make("Message", notification.transform).AddComponent<Text>();
            notification.AddComponent<DJTJMgr>();
            Make("AssetLoadManager").AddComponent<AssetLoadManager>();
            Make("EasyTouch").AddComponent<EasyTouch>();
            Make("EventSystem").AddComponent<EventSystem>();

            // Made last, so it is the last root activated.
            GameTotalManager game = Make("GameTotalManager").AddComponent<GameTotalManager>();
            game.adapterCanvas = adapters[0];
            game.windowCanvas = adapters[1];
            game.defaulCanvas = adapters[2];
            game.nativeRootSize = adapters[3];

            // Activating the roots only after all wiring means no Awake or OnEnable runs before
            // its fields are set. Changing the order of the Make calls changes the order in which
            // the roots are enabled.
            foreach (GameObject go in all)
            {
                go.SetActive(true);
            }
        }

        // The debug panel of the argument "debug", beside the boot scene: the force-test panel, which tunes the red
        // heroes under NativeRoot.
        public static void CreateDebugPanels()
        {
            // Resources.Load looks for Debug/ForceTestPanel under a Resources folder. The instance
            // is renamed to drop the "(Clone)" suffix that Instantiate adds.
            GameObject panel = Object.Instantiate(Resources.Load<GameObject>("Debug/ForceTestPanel"));
            panel.name = "ForceTestPanel";
            // GameObject.Find returns only active objects, so this needs NativeRoot to have been
            // activated by Create first.
            panel.GetComponent<ForceTestScript>().nativeRoot = GameObject.Find("NativeRoot").transform;
        }

        // The level editor's test scene, opened by the argument "editor": the camera, the touch mask that a section's
        // end puts up, the section root and EditorSceneBehavior, which plays the section saved under PlayerPrefs
        // "CURRENT_SECTION_KEY".
        public static void CreateEditorScene()
        {
            // Objects here are active as they are made, so each component wakes inside its own
            // AddComponent call. There is no deferred activation as in Create, and MaskCanvas gets
            // no SizeAdapter.
            CreateCamera(new GameObject("Main Camera"));
            new GameObject("EasyTouch").AddComponent<EasyTouch>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var maskCanvas = new GameObject("MaskCanvas");
            maskCanvas.AddComponent<Canvas>();
            CreateTouchMask(maskCanvas.transform);
            // RootTransform is a separately made NativeRoot object, a root of its own and not a
            // child of EditorScene.
            new GameObject("EditorScene").AddComponent<EditorSceneBehavior>().RootTransform = new GameObject("NativeRoot").transform;
        }

        private static void CreateTouchMask(Transform maskCanvas)
        {
            // The TouchMask object and its Mask child are parented without keeping world position;
            // callers pass the MaskCanvas transform.
            var go = new GameObject("TouchMask");
            go.transform.SetParent(maskCanvas, false);
            TouchMask touchMask = go.AddComponent<TouchMask>();
            touchMask.TouchMaskGO = new GameObject("Mask");
            touchMask.TouchMaskGO.transform.SetParent(go.transform, false);
            touchMask.TouchMaskGO.AddComponent<Image>();
            touchMask.TouchMaskGO.SetActive(false);
        }

        private static void CreateCamera(GameObject camera)
        {
            // Camera.main finds a camera by the MainCamera tag, and Program.Drag relies on
            // Camera.main to turn world points into screen points.
            camera.tag = "MainCamera";
            // Ten units back on z, facing along +z toward objects at z 0.
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.AddComponent<Camera>().orthographicSize = 3.2f;
        }
    }
}
