// Stand-in for the engine's saved tutorial state: TutorialStateManager's state as plain data for a save file.
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.RevisedTutorial
{
    internal class TutorialState
    {
        public bool IsTutorialGame { get; set; }

        public List<string> LockedList { get; set; } = new List<string>();

        public Dictionary<string, int> Counters { get; set; } = new Dictionary<string, int>();

        /// <summary>Entity ids by TutorialDataKey name.</summary>
        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();

        /// <summary>Full names of the tutorial messages already seen.</summary>
        public List<string> SeenMessageList { get; set; } = new List<string>();

        /// <summary>Assembly-qualified name of the message on screen, or null.</summary>
        public string CurrentlyShownMessageType { get; set; }
    }
}
