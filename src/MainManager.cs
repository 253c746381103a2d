using System;
using UnityEngine;
using Error = Telmetra.StarDynasties.Engine.Diagnostics.Error;
using UnityEngine.UI;
using System.Diagnostics;
using Assets.Scripts.MainMenu;
using UnityEngine.EventSystems;
using log4net;
using Telmetra.StarDynasties.FrontEnd.Logging;
using System.Threading;
using Telmetra.StarDynasties.Engine;
using System.Globalization;
using Application = UnityEngine.Application;

/// <summary>
/// Main entry point of the executable. Created and resides on first scene (Main).
/// Stays alive throughout application.
/// </summary>
class MainManager : ExtendedBehaviour
{
    /// <summary>
    /// Read-only and false, so any branch testing it stays off for the whole run.
    /// </summary>
    public static readonly bool IsStoryModeEnabled = false;

    /// <summary>
    /// The thread on which all front end operations occur.
    /// </summary>
    public static Thread FrontEndThread { get; private set; }

    /// <summary>
    /// The canvas on which the form for collecting user feedback appears.
    /// </summary>
    private static Canvas UserReportFormCanvas;

    /// <summary>
    /// The UI Scale Manager.
    /// </summary>
    public static UIScaleManager UIScaleManager { get; private set; }

    /// <summary>
    /// The database of programmable actions to run on the main thread.
    /// </summary>
    public static ActionQueue ActionQueue { get; private set; }

    /// <summary>
    /// The mouse input device.
    /// </summary>
    public static MouseDevice Mouse { get; private set; }

    /// <summary>
    /// The static resource manager.
    /// Deals with loading resources and getting references to them.
    /// </summary>
    public static ResourceManager ResourceManager { get; private set; }

    /// <summary>
    /// The script that manages the scene's sound system.
    /// </summary>
    public static AudioManager AudioManager { get; private set; }

    /// <summary>
    /// The event system for the entire game.
    /// </summary>
    public static EventSystem EventSystem { get; private set; }

    /// <summary>
    /// The main game camera.
    /// </summary>
    public static Camera MainCamera { get; private set; }

    /// <summary>
    /// Global camera resource pooling service.
    /// </summary>
    public static CameraPool CameraPool { get; private set; }

    /// <summary>
    /// Returns true if the feedback form is being shown.
    /// </summary>
    /// <returns></returns>
    public static bool IsShowingFeedbackForm()
    {
        // Throws if called before Awake has found the UserReportForm canvas.
        return UserReportFormCanvas.enabled;
    }

    /// <summary>
    /// Called when this instance is Awoken in Unity. Bootstraps new Engine and sets up the frontend.
    /// </summary>
    void Awake()
    {
        // Captured first so later code can tell whether it runs on the front end thread; the
        // action queue exists to bring work back onto it.
        FrontEndThread = Thread.CurrentThread;
        // Invariant culture keeps number and date formatting the same on every machine, whatever
        // the language chosen in the game.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        // The engine starts before logging and before any manager below, so everything created
        // later can use it; OnDisable stops it again.
        Main.Start();
        LoggingHelper.Initialize();

        // The scale manager is added before any UI is built, because menus read its scaled screen
        // size and subscribe to its ScaleChanged event.
        UIScaleManager = gameObject.AddComponent<UIScaleManager>();

        // The pool's GameObject is a child of this object, so pooled components outlive scene
        // changes along with it.
        GameObject objectPool = new GameObject("Object Pool");
        objectPool.SetParent(gameObject);
        // Until this line runs, GlobalObjectPool.Get returns null and Release does nothing.
        _GlobalObjectPool = objectPool.AddComponent<PooledBehaviourByTypePool>();

        // Find Persistent Objects
        MainCamera = GameObject.Find("Camera").GetComponent<Camera>();
        // Created fresh rather than found, so the scene holds no camera pool object of its own.
        CameraPool = new GameObject("Camera Pool", typeof(CameraPool)).GetComponent<CameraPool>();
        // GameObject.Find returns null for a missing object, so a renamed "Camera", "EventSystem"
        // or "UserReportForm" fails here with a NullReferenceException.
        EventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();

        // Create Manager Objects
        ActionQueue = gameObject.AddComponent<ActionQueue>();
        // Manager components sit on this persistent object, so they live as long as the
        // application does.
        Mouse = gameObject.AddComponent<MouseDevice>();
        ResourceManager = new ResourceManager();
        AudioManager = gameObject.AddComponent<AudioManager>();

        // Find Objects
        UserReportFormCanvas = GameObject.Find("UserReportForm").GetComponent<Canvas>();

        // Subscribe to events
        Error.FatalError += OnFatalError;
        // Both handlers only forward engine messages to the Unity console.
        Error.ExternalLogMessage += ExternalLogMessage;
    }

    /// <summary>
    /// Creates the resolution resetter and waits for the resolution to be set.
    /// </summary>
    private void Start()
    {
        // The menu is not built here; it waits for the resolution resetter's success event, so it
        // is laid out at the final screen size.
        GameObject resolutionResetter = new GameObject("Resolution Resetter");
        ResolutionResetter resolutionSetter = resolutionResetter.AddComponent<ResolutionResetter>();
        resolutionSetter.ResolutionSetSuccessful += MainManager_ResolutionSetSuccessful;
    }

    /// <summary>
    /// Runs when this unity object is disabled i.e. for garbage collection.
    /// </summary>
    void OnDisable()
    {
        // Stops the engine whenever this object is disabled, which also happens when the
        // application quits.
        Main.Stop();
    }

    /// <summary>
    /// Loads main menu after resolution has been successfully set.
    /// </summary>
    private void MainManager_ResolutionSetSuccessful()
    {
        // The prefab is loaded from a Resources folder path; if the path is wrong the load returns
        // null and Instantiate throws.
        GameObject mainMenuPrefab = Resources.Load<GameObject>("Menu/MainMenu") as GameObject;
        Instantiate(mainMenuPrefab);
    }

    #region Log

    /// <summary>
    /// A Fatal Error occurred during Engine Update.
    /// </summary>
    /// <param name="sender">The sender whom triggered the fatal error event.</param>
    /// <param name="e"></param>
    void OnFatalError(object sender, Error.FatalErrorEventArgs e)
    {
        // A fatal engine error is only logged with its stack trace; the application is not stopped
        // here.
        UnityEngine.Debug.LogError(e.Message + Environment.NewLine + e.StackTrace);
    }

    /// <summary>
    /// An external message was logged from the engine.
    /// </summary>
    /// <param name="sender">The sender whom triggered the external log message event.</param>
    /// <param name="e"></param>
    void ExternalLogMessage(object sender, Error.LogMessageEventArgs e)
    {
        UnityEngine.Debug.Log(e.Message);
    }

    #endregion

    /// <summary>
    /// A lightweight facade to aid in the use and re-use of <see cref="PooledBehaviour"/> subclassed Unity components.
    /// Makes use of a <see cref="GameObject"/> named 'Object Pool' and parents this GameObject under it. This pool can be used to Get and Release
    /// components such as <see cref="TextMeshProUGUI"/>, and <see cref="BorderedTextObjectControl"/>.
    /// </summary>
    public static class GlobalObjectPool
    {
        /// <summary>
        /// Registers a custom initializer for a type (in his case a TextMeshProUGUI component) that will be pooled under the object pool 'parent'.
        /// </summary>
        /// <typeparam name="T">The type (in his case a TextMeshProUGUI component) to register an initializer under.</typeparam>
        /// <param name="customInitializer">A delegate that has at least one dependency - a GameObject that is presumably the object pool parent.</param>
        public static void RegisterCustomInitializer<T>(System.Func<T> customInitializer)
        {
            // Unlike the other members, this does not check for a missing pool and throws if Awake
            // has not run yet.
            _GlobalObjectPool.RegisterCustomInitializer<T>(customInitializer);
        }

        /// <summary>
        /// Gets an object of type T off the object pool. If Get{T} is called with a parent parameter then Parent will be reassigned to it.
        /// The object is parented under the object pool by default.
        /// </summary>
        /// <typeparam name="T">The <see cref="PooledBehaviour"/> subclass of the <see cref="Component"/> such as TextMeshProUGUI to Get.</typeparam>
        /// <param name="parent">An optional parent. Defaults to null, in which case the parent will be the pool itself.</param>
        public static T Get<T>(GameObject parent = null) where T : PooledBehaviour
        {
            // Returns null before the pool exists, so callers must check the result when they
            // might run before MainManager.Awake.
            if(_GlobalObjectPool == null)
            {
                return null;
            }

            return _GlobalObjectPool.Get<T>(parent);
        }

        /// <summary>
        /// Releases the object back to the pool.
        /// </summary>
        /// <param name="pooledObject">The <see cref="PooledBehaviour"/> subclass, i.e. the <see cref="TextMeshProUGUI"/> component to release.</param>
        public static void Release(PooledBehaviour pooledObject)
        {
            if (_GlobalObjectPool != null)
            {
                _GlobalObjectPool.Release(pooledObject);
            }
        }

        /// <summary>
        /// Returns true when a PooledObject has been retrieved from the Object Pool but isn't currently released.
        /// </summary>
        /// <param name="pooledObject"></param>
        /// <returns></returns>
        public static bool IsUsedPooledObject(ExtendedBehaviour pooledObject)
        {
            if (_GlobalObjectPool == null)
            {
                return false;
            }
            // The "as" cast gives null for a non-pooled behaviour, and that null is passed on to
            // the pool.
            return _GlobalObjectPool.IsUsedPooledObject(pooledObject as PooledBehaviour);
        }
    }

    /// <summary>
    /// A reference to the object pool instance to handle global <see cref="PooledBehaviour"/> objects.
    /// </summary>
    private static PooledBehaviourByTypePool _GlobalObjectPool;
}
