/*
 * Checks at startup that the game runs at 1280x720 or larger. It then either raises
 * ResolutionSetSuccessful and destroys itself, or keeps an error screen up. Update advances a
 * state machine one step per frame: Start branches on fullscreen, the windowed check continues or
 * stops at WindowTooSmall, and the fullscreen path runs InitialFullScreenCheck, which may switch
 * to a larger mode before FinalFullscreenCheck. The coroutines set Waiting so Update idles while
 * they run, and they write the next state themselves. OnGUI draws the Failure and WindowTooSmall
 * screens, whose buttons quit or try fullscreen.
 */
using UnityEngine;
using System.Collections;
using Telmetra.StarDynasties.Engine;

public class ResolutionResetter : MonoBehaviour
{
    private const int MinWidth = 1280;
    private const int MinHeight = 720;
    /// <summary>
    /// The minimum area of 921,600 pixels, used to rank candidate modes by how far they exceed it.
    /// </summary>
    private const int MinRes = (MinWidth * MinHeight);

    /// <summary>
    /// Raised once, in the frame the object destroys itself.
    /// </summary>
    public event System.Action ResolutionSetSuccessful;
    private State CurrentState;

    void Awake()
    {
        CurrentState = State.Start;
    }

    void Update()
    {
        switch (CurrentState)
        {
            // Waiting, Failure and WindowTooSmall are idle states; only a coroutine or the OK
            // button moves the machine on from them.
            case State.Waiting: break;
            case State.Failure: break;
            case State.Start:
                if (Screen.fullScreen)
                {
                    CurrentState = State.InitialFullscreenCheck;
                }
                else
                {
                    CurrentState = State.InitialWindowedCheck;
                }
                break;
            case State.InitialWindowedCheck:
                if (Screen.width < MinWidth || Screen.height < MinHeight)
                {
                    CurrentState = State.WindowTooSmall;
                }
                else
                {
                    CurrentState = State.ContinuingToGame;
                }
                break;
            case State.WindowTooSmall: break;
            case State.InitialFullscreenCheck:
                // A coroutine runs up to its first yield inside StartCoroutine, so the state is
                // already Waiting or ContinuingToGame when this returns. That keeps the next
                // Update from starting a second check.
                StartCoroutine(InitialFullScreenCheck());
                break;
            case State.FinalFullscreenCheck:
                // This check reads Screen.currentResolution, the display mode, not Screen.width
                // and Screen.height.
                if (Screen.currentResolution.width < MinWidth || Screen.currentResolution.height < MinHeight)
                {
                    CurrentState = State.Failure;
                }
                else
                {
                    CurrentState = State.ContinuingToGame;
                }
                break;
            case State.ContinuingToGame:
                if (ResolutionSetSuccessful != null)
                {
                    ResolutionSetSuccessful();
                }

                Destroy(gameObject);
                break;
        }
    }

    IEnumerator SwitchToFullScreen()
    {
        Screen.fullScreen = true;
        CurrentState = State.Waiting;

        // Screen.fullScreen is read again only after three frames have passed since it was set.
        yield return null;
        yield return null;
        yield return null;

        if (Screen.fullScreen)
        {
            CurrentState = State.InitialFullscreenCheck;
        }
        else
        {
            CurrentState = State.Failure;
        }
    }

    IEnumerator InitialFullScreenCheck()
    {
        // Modes are searched only when the current size is below the minimum; otherwise the game
        // continues at once.
        if (Screen.width < MinWidth || Screen.height < MinHeight)
        {
            var width = MinWidth;
            var height = MinHeight;
            // The loop picks the qualifying mode with the smallest area above MinRes. Of 1024x768
            // (too narrow), 1366x768 (delta 127,488) and 1600x900 (delta 518,400), it picks
            // 1366x768. Ties keep the earlier mode, and if nothing qualifies 1280x720 is
            // requested.
            int resDelta = int.MaxValue;

            for (int i = 0; i < Screen.resolutions.Length; ++i)
            {
                if (Screen.resolutions[i].width >= MinWidth && Screen.resolutions[i].height >= MinHeight)
                {
                    int resValue = (Screen.resolutions[i].width * Screen.resolutions[i].height);

                    if ((resValue - MinRes) < resDelta)
                    {
                        resDelta = (resValue - MinRes);
                        width = Screen.resolutions[i].width;
                        height = Screen.resolutions[i].height;
                    }
                }
            }

            Screen.SetResolution(width, height, true);
            CurrentState = State.Waiting;

            yield return null;
            yield return null;
            yield return null;

            // The final check decides between Failure and ContinuingToGame.
            CurrentState = State.FinalFullscreenCheck;
        }
        else
        {
            CurrentState = State.ContinuingToGame;
        }
    }

    void OnGUI()
    {
        if (CurrentState == State.Failure)
        {
            GUI.backgroundColor = Color.black;
            GUI.Box(new Rect(0f, 0f, Screen.width, Screen.height), Parameters.GetString("UI.General.ErrorLabel"));
            GUI.Label(new Rect(0f, 50f, Screen.width, Screen.height - 100), string.Format(Parameters.GetString("UI.Resolution.Minimum"), MinWidth, MinHeight));
            if (GUI.Button(new Rect((Screen.width / 2) - 50, Screen.height - 50, 100f, 50f), Parameters.GetString("Menu.ExitButton")))
            {
                Application.Quit();
            }
        }
        else if (CurrentState == State.WindowTooSmall)
        {
            GUI.backgroundColor = Color.black;
            GUI.Box(new Rect(0f, 0f, Screen.width, Screen.height), Parameters.GetString("UI.General.ErrorLabel"));
            GUI.Label(new Rect(0f, 50f, Screen.width, Screen.height - 100), string.Format(Parameters.GetString("UI.Resolution.Minimum.AttemptFullscreen"), MinWidth, MinHeight));
            if (GUI.Button(new Rect((Screen.width / 2) - 50, Screen.height - 50, 100f, 50f), Parameters.GetString("Menu.General.OKButton")))
            {
                // SwitchToFullScreen leads back into InitialFullscreenCheck if the switch holds,
                // and into Failure if it does not.
                StartCoroutine(SwitchToFullScreen());
            }
        }
    }

    private enum State
    {
        Start,

        Waiting,

        InitialWindowedCheck,
        InitialFullscreenCheck,

        WindowTooSmall,
        FinalFullscreenCheck,

        Failure,
        ContinuingToGame
    }
}
