/*
 * Wraps a RevisedCharacterRibbonController, which Awake creates as a child of this game object.
 * Initialization positions the wrapper, resizes the ribbon to fill it from the local origin, and
 * then initializes the ribbon with the game manager. ConfigureRibbon, SetCharacter and SetText
 * pass straight to the ribbon, and SetCharacter also renames the game object to show the current
 * character. The Rect override keeps the ribbon the same size as the wrapper whenever the wrapper
 * moves.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using Rect = UnityEngine.Rect;

internal class ExternalCharacterRibbonController : ControlController<ICharacterRibbonSubController>, ICharacterRibbonController
{
    private RevisedCharacterRibbonController CharacterRibbon;

    #region Constructors

    public ExternalCharacterRibbonController() : base() { }

    #endregion

    #region Monobehaviour Methods

    /// <summary>
    /// Adds the component for the character ribbon monobehaviour.
    /// </summary>
    private void Awake()
    {
        name = "Character Ribbon Wrapper (Uninitialized)";
        // The ribbon has to exist before the initializer, the Rect setter and the pass-through
        // methods reach it, and Awake runs first.
        CharacterRibbon = UIFactory.CreateWithComponent<RevisedCharacterRibbonController>(gameObject);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Initializes the ExternalCharacterRibbonController with the specified subcontroller.
    /// </summary>
    /// <param name="subController"></param>
    public void InitializeExternalCharacterRibbonController(GameManager gameManager, ICharacterRibbonSubController subController, Rect rect)
    {
        InitializeControlController(gameManager, subController, rect);

        // Only the width and height of the rect are used, so the child sits at (0, 0) inside the
        // wrapper and fills it.
        UIFactory.SetPositionInFixedParent(CharacterRibbon.gameObject, new Rect(0, 0, rect.width, rect.height));

        // This relies on GameManager having been stored by InitializeControlController above.
        CharacterRibbon.InitializeRevisedCharacterRibbonController(GameManager);

        name = "Character Ribbon Wrapper (Initialized)";
    }

    /// <summary>
    /// Configures the character ribbon with the specified sections
    /// </summary>
    /// <param name="sections"></param>
    public void ConfigureRibbon(params CharacterRibbonSection[] sections)
    {
        // The params array goes to the ribbon unchanged, so calling with no arguments passes an
        // empty array.
        CharacterRibbon.ConfigureRibbon(sections);
    }

    /// <summary>
    /// Sets the character displayed in the character ribbon.
    /// </summary>
    /// <param name="character"></param>
    public void SetCharacter(CharacterView character, CharacterView contrastCharacter, WorldTime atTime)
    {
        CharacterRibbon.SetCharacter(character, contrastCharacter, atTime);

        if (character == null)
        {
            // A null character changes only the name; the ribbon itself gets the null through
            // SetCharacter above.
            name = "Character Ribbon Wrapper";
        }
        else
        {
            name = "Character Ribbon (" + character + ")";
        }
    }

    public void SetText(LazyText text)
    {
        CharacterRibbon.SetText(text);
    }

    #endregion

    #region Overridden IControlController Implementation

    public override UIRect Rect
    {
        get
        {
            return base.Rect;
        }
        set
        {
            base.Rect = value;
            // The child is resized after the base setter moves the wrapper, so the ribbon follows
            // each change of size.
            UIFactory.SetPositionInFixedParent(CharacterRibbon.gameObject, new Rect(0, 0, value.Width, value.Height));
        }
    }

    public override void Release()
    {
        // The ribbon is a child, so destroying the wrapper in the base removes it too.
        base.Release();
    }

    #endregion
}
