/*
 * Wraps a RevisedCharacterCardController, which Awake creates as a child of this game object.
 * Initialization positions the wrapper, makes the card fill it from the local origin, and then
 * initializes the card with the game manager. SetCharacter forwards to the card and renames the
 * game object to show its state. Setting Rect resizes the card to match the wrapper.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using Rect = UnityEngine.Rect;

internal class ExternalCharacterCardController : ControlController<ICharacterCardSubController>, ICharacterCardController
{
    private RevisedCharacterCardController CharacterCard;

    #region Constructors

    public ExternalCharacterCardController() : base() { }

    #endregion

    #region Monobehaviour Methods

    private void Awake()
    {
        name = "Character Card Wrapper (Uninitialized)";
        // Created in Awake, so the card exists before any initializer or Rect setter refers to it.
        CharacterCard = UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject);
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// Initializes the ExternalCharacterCardController with the specified subcontroller.
    /// </summary>
    /// <param name="subController"></param>
    public void InitializeExternalCharacterCardController(GameManager gameManager, ICharacterCardSubController subController, Rect rect)
    {
        InitializeControlController(gameManager, subController, rect);
        // Only the size is taken from the rect: a rect at (40, 10) of size 200 by 300 gives the
        // child (0, 0, 200, 300), which fills the wrapper.
        UIFactory.SetPositionInFixedParent(CharacterCard.gameObject, new Rect(0, 0, rect.width, rect.height));
        // This reads the GameManager property set on the line above, so the order of these calls
        // matters.
        CharacterCard.InitializeRevisedCharacterCardController(GameManager, true, true, true, true, false);

        name = "Character Card Wrapper (Initialized)";
    }

    public void SetCharacter(CharacterView character, CharacterView contrastCharacter, WorldTime atTime)
    {
        CharacterCard.Set(character, contrastCharacter, atTime);

        if (character == null)
        {
            name = "Character Card Wrapper";
        }
        else
        {
            // The game object's name uses the character's string form, which shows up in the Unity
            // hierarchy.
            name = "Character Card (" + character + ")";
        }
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
            // The base setter moves the wrapper, and the child is then resized to the new width
            // and height so it keeps filling it.
            UIFactory.SetPositionInFixedParent(CharacterCard.gameObject, new Rect(0, 0, value.Width, value.Height));
        }
    }

    public override void Release()
    {
        // The card is a child of this game object, so the base destroy removes it too.
        base.Release();
    }

    #endregion
}
