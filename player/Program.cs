using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Host;

/// <summary>
/// The start: builds the Main scene and runs the player loop on the typed commands read from standard input.
/// </summary>
public static class Program
{
    /// <summary>
    /// Creates the persistent objects MainManager looks up by name, then "Main" itself, whose Awake starts
    /// the program. Returns "Main".
    /// </summary>
    public static GameObject BuildMainScene()
    {
        // The map camera moves the scene's camera, so it goes on the same object, after the Camera it reads.
        GameObject camera = new GameObject("Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<MapCameraMovement>();
        new GameObject("EventSystem").AddComponent<EventSystem>();

        // The feedback form stays hidden until a user report opens it.
        Canvas userReportForm = new GameObject("UserReportForm").AddComponent<Canvas>();
        userReportForm.enabled = false;

        new GameObject("UserReporting").AddComponent<UserReportingScript>();

        GameObject main = new GameObject("Main");
        main.AddComponent<MainManager>();
        return main;
    }

    /// <summary>
    /// Options: --screen WxH (default 1920x1080). The output folder is the working directory, as a
    /// game's install folder is.
    /// </summary>
    public static int Main(string[] args)
    {
        int width = 1920;
        int height = 1080;

        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--screen" && i + 1 < args.Length)
            {
                string[] size = args[++i].Split('x');

                if (size.Length != 2 || !int.TryParse(size[0], out width) || !int.TryParse(size[1], out height) || width <= 0 || height <= 0)
                {
                    Console.Error.WriteLine("--screen takes a size such as 1280x720");
                    return 1;
                }
            }
        }

        Runner runner = new Runner(Console.Out);
        runner.Start(AppContext.BaseDirectory, width, height);
        BuildMainScene();
        runner.Run(Console.In);
        return 0;
    }
}
