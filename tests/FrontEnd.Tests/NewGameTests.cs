using System.IO;
using UnityEngine;
using Xunit;

public class NewGameTests
{
    [Fact]
    public void Explore()
    {
        using (var run = new ProgramRun())
        {
            PlayerPrefs.SetInt("FirstTimeLoad", 0);
            run.Do("frames 5", "key Space", "frames 5", "click New Game", "frames 5", "type \"New Game Menu/New Game Menu Contents/Portrait Selector/Input Field\" Anna Vey");
            run.Screen();
            run.Do("click Start", "frames 1", "screen", "frames 60");
            run.Screen();
            var gm = Object.FindObjectOfType<GameManager>();
            System.Console.WriteLine("GM " + (gm?.Game?.GalaxyView?.PlayerCharacter?.GetName()) + "\n");
            File.WriteAllText("/tmp/jg-explore.txt", run.Printed);
        }
    }
}
