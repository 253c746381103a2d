using UnityEngine;
using System;
using Steamworks;

/// <summary>
/// Singleton host for the Steamworks API; it survives scene loads and shuts the API down when the
/// live instance is destroyed.
/// </summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour {
    /// <summary>
    /// Static initialisers run in textual order, but AppID is a const and is folded in at compile
    /// time, so this field sees its real value.
    /// </summary>
    public static readonly AppId_t AppId_t = new AppId_t(AppID);
    public const uint AppID = 1194590;

    protected static bool s_EverInitialized = false;

    protected static SteamManager s_instance;
    /// <summary>
    /// Reading this with no live instance creates a new GameObject whose Awake runs the whole
    /// startup, so any static accessor can trigger initialisation.
    /// </summary>
    protected static SteamManager Instance {
        get {
            if (s_instance == null) {
                return new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            return s_instance;
        }
    }

    protected bool m_bInitialized;
    /// <summary>
    /// When the store integration is switched off this stays false, yet the stat component, wrapper
    /// and workshop handler are still created.
    /// </summary>
    public static bool Initialized {
        get {
            return Instance.m_bInitialized;
        }
    }

    protected SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

    protected static void SteamAPIDebugTextHook(int nSeverity, System.Text.StringBuilder pchDebugText) {
        Debug.LogWarning(pchDebugText);
    }

    private SteamWrapper _SteamWrapper;
    public static SteamWrapper Wrapper
    {
        get { return Instance._SteamWrapper; }
    }

    private SteamWorkshopHandler _Workshop;
    public static SteamWorkshopHandler Workshop
    {
        get { return Instance._Workshop; }
    }

    protected virtual void Awake() {
        // A second copy, for example from a scene that also holds one, removes itself so only the
        // first instance ever owns the API.
        if (s_instance != null) {
            Destroy(gameObject);
            return;
        }
        s_instance = this;

        // The API can be initialised once per process; the flag outlives the instance because it
        // is static.
        if (s_EverInitialized) {
            throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
        }

        DontDestroyOnLoad(gameObject);

        if (!Packsize.Test()) {
            Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
        }

        if (!DllCheck.Test()) {
            Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
        }

        // With the store feature switched off, the restart check and SteamAPI.Init are skipped
        // entirely and m_bInitialized stays false.
        if (FeatureToggles.UseSteam) {
            try {
                // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
                // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
                // See the Valve documentation for more information: https://partner.steamgames.com/documentation/drm#InitDRMLib

                if (SteamAPI.RestartAppIfNecessary(new AppId_t(AppID))) {
                    // The client relaunches the game, so this copy exits without building the
                    // wrapper or workshop handler.
                    Application.Quit();
                    return;
                }
            }
            catch (System.DllNotFoundException e) { // We catch this exception here, as it will be the first occurrence of it.
                Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

                Application.Quit();
                return;
            }

            // Initializes the Steamworks API.
            // If this returns false then this indicates one of the following conditions:
            // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
            // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline]steam_appid.txt[/code-inline] file.
            // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
            // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
            // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
            // Valve's documentation for this is located here:
            // https://partner.steamgames.com/documentation/bootstrap_error
            m_bInitialized = SteamAPI.Init(); // If this returns false then this indicates something went wrong.
                                              // The private members of the Managers will not have been initialized in this case.
            if (!m_bInitialized) {
                Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
                // Returning here leaves Wrapper and Workshop null and s_EverInitialized false.
                return;
            }
            Debug.Log("Steam AppID: " + SteamUtils.GetAppID());
        }

        // The stat component must exist before SteamWrapper is built, because its constructor
        // looks it up on this GameObject.
        gameObject.AddComponent<SteamStatManager>();

        _SteamWrapper = new SteamWrapper(this);
        // Built after Init so its constructor sees Initialized as true and registers its
        // callbacks.
        _Workshop = new SteamWorkshopHandler();
        Telmetra.StarDynasties.Engine.Main.SetRef(_SteamWrapper);

        // Set only on a full start; the early returns above leave it false.
        s_EverInitialized = true;
    }

    // This should only ever get called on first load and after an Assembly reload, You should never Disable the Steamworks Manager yourself.
    protected virtual void OnEnable() {
        // Restores the static reference after an assembly reload clears statics while the object
        // persists.
        if (s_instance == null) {
            s_instance = this;
        }

        if (!m_bInitialized) {
            return;
        }

        if (m_SteamAPIWarningMessageHook == null) {
            // Set up our callback to recieve warning messages from Steam.
            // You must launch with "-debug_steamapi" in the launch args to recieve warnings.
            m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
            SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
        }
    }

    // OnApplicationQuit gets called too early to shutdown the SteamAPI.
    // Because the SteamManager should be persistent and never disabled or destroyed we can shutdown the SteamAPI here.
    // Thus it is not recommended to perform any Steamworks work in other OnDestroy functions as the order of execution can not be garenteed upon Shutdown. Prefer OnDisable().
    protected virtual void OnDestroy() {
        // Duplicates destroyed in Awake land here and must not shut down the API the first
        // instance still uses.
        if (s_instance != this) {
            return;
        }

        s_instance = null;

        if (!m_bInitialized) {
            return;
        }

        SteamAPI.Shutdown();
    }

    /// <summary>
    /// Callbacks registered elsewhere, such as the workshop ones, fire only from this RunCallbacks
    /// call on the main thread.
    /// </summary>
    protected virtual void Update() {
        if (!m_bInitialized) {
            return;
        }

        // Run Steam client callbacks
        SteamAPI.RunCallbacks();
    }
}
