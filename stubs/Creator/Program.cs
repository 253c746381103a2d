// Stand-in for the mod editor (Creator/Creator.exe) that the main menu's editor button starts with the mods path: it prints its arguments.
using System;

namespace Creator
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Console.WriteLine("Creator: " + string.Join(" ", args));
        }
    }
}
