using log4net;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;

/// <summary>
/// Developer aids for a running game, on the game's Development Canvas. With the dev tools on,
/// the F key toggles fast mode: updates that do not concern the player character are skipped
/// unseen (UpdatePanelsManager). The canvas is off while the main menu is over the game.
/// </summary>
internal class DevelopmentHelper : ExtendedBehaviour
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(DevelopmentHelper));

    private GameManager GameManager;
    private TextRenderer FastModeLabel;

    public bool IsFastMode { get; private set; }

    /// <summary>
    /// Runs in GameManager's Awake, before there is a game.
    /// </summary>
    public void InitializeDevelopmentHelper(GameManager gameManager)
    {
        GameManager = gameManager;

        FastModeLabel = TextRenderer.CreateWithinContainer(gameObject);
        FastModeLabel.InitializeTextRenderer(null, TextType.SmallHeader, TextAlignmentOptions.TopLeft, LazyText.Get("FAST MODE"));
        UIFactory.SetPositionFromTopLeft(FastModeLabel.ContainerObject, 10f, -10f, 200f, 30f);
        FastModeLabel.ContainerObject.SetActive(false);
    }

    /// <summary>
    /// The key is ignored while the player types, where it is a letter.
    /// </summary>
    private void Update()
    {
        if (Settings.IsDevToolsEnabled && GameManager != null && !GameManager.IsPlayerTyping && Input.GetKeyDown(KeyCode.F))
        {
            IsFastMode = !IsFastMode;
            Log.Info("Fast mode " + (IsFastMode ? "on" : "off"));

            FastModeLabel.ContainerObject.SetActive(IsFastMode);
        }
    }
}
