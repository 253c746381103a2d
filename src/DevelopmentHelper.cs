using log4net;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;

/// <summary>
/// Developer aids for a running game, on the game's Development Canvas. With the dev tools on,
/// the F key toggles fast mode: updates that do not concern the player character are skipped
/// unseen (UpdatePanelsManager) and game time runs faster, so timed waits (combat rounds, camera
/// moves) pass sooner. The canvas is off while the main menu is over the game, and so is the
/// faster time.
/// </summary>
internal class DevelopmentHelper : ExtendedBehaviour
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(DevelopmentHelper));

    private const float FastModeTimeScale = 4f;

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
            Time.timeScale = IsFastMode ? FastModeTimeScale : 1f;
        }
    }

    private void OnEnable()
    {
        if (IsFastMode)
        {
            Time.timeScale = FastModeTimeScale;
        }
    }

    /// <summary>
    /// Also runs when the game's screen is destroyed, so faster time never outlives it.
    /// </summary>
    private void OnDisable()
    {
        if (IsFastMode)
        {
            Time.timeScale = 1f;
        }
    }
}
