// Stand-in for Unity's user-reporting (feedback) script: opens the report form, writes the report (time, scene, recent log lines) to UserReports/ and closes the form.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UserReportingScript : MonoBehaviour
{
    /// <summary>
    /// Enables the "UserReportForm" canvas and writes a report file into UserReports/ in the working
    /// directory; the stand-in's form is submitted at once, so the canvas is disabled again.
    /// </summary>
    public void CreateUserReport()
    {
        GameObject form = GameObject.Find("UserReportForm");
        Canvas canvas = form == null ? null : form.GetComponent<Canvas>();

        if (canvas != null)
        {
            canvas.enabled = true;
        }

        Scene scene = SceneManager.GetActiveScene();
        StringBuilder report = new StringBuilder();
        report.AppendLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        report.AppendLine("Game time: " + Time.time.ToString("F2") + " s");
        report.AppendLine("Scene: " + scene.name);

        foreach (GameObject root in scene.GetRootGameObjects())
        {
            report.AppendLine("  " + root.name);
        }

        report.AppendLine("Recent log:");

        lock (Debug.RecentLines)
        {
            foreach (string line in Debug.RecentLines.ToList())
            {
                report.AppendLine("  " + line.Replace("\n", "\n  "));
            }
        }

        Directory.CreateDirectory("UserReports");
        string stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss");
        string path = Path.Combine("UserReports", "report-" + stamp + ".txt");

        for (int i = 2; File.Exists(path); i++)
        {
            path = Path.Combine("UserReports", "report-" + stamp + "-" + i + ".txt");
        }

        File.WriteAllText(path, report.ToString());
        Debug.Log("User report written to " + path);

        if (canvas != null)
        {
            canvas.enabled = false;
        }
    }
}
