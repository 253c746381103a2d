/*
 * Wraps an EntityCardController, which Awake creates as a child stretched across this game object.
 * Because it is stretched rather than given a fixed rect, it follows the wrapper's size without a
 * Rect override. Set passes the entity and time to the card and renames the game object to show
 * the entity.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using Rect = UnityEngine.Rect;

internal class ExternalEntityCardController : ControlController<IEntityCardSubController>, IEntityCardController
{
    private EntityCardController Card;

    #region Constructors

    public ExternalEntityCardController() : base() { }

    #endregion

    #region Monobehaviour Methods

    private void Awake()
    {
        name = "Entity Card Wrapper";
        Card = UIFactory.CreateWithComponent<EntityCardController>(gameObject);
        // Stretch values of 0, 0, 1, 1 tie the card to the wrapper's full area, so it fills the
        // wrapper at any size.
        UIFactory.SetCustomStretch(Card.gameObject, 0, 0, 1, 1);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Initializes the ExternalEntityCardController with the specified subcontroller.
    /// </summary>
    /// <param name="subController"></param>
    public void InitializeExternalEntityCardController(GameManager gameManager, IEntityCardSubController subController, Rect rect)
    {
        this.InitializeControlController(gameManager, subController, rect);

        // This uses the GameManager property set by the call just above.
        Card.InitializeEntityCardController(GameManager, true, true);
    }

    public void Set(EntityView entity, CharacterView contrastCharacter, WorldTime atTime)
    {
        Card.Set(entity, atTime);

        if (entity == null)
        {
            name = "Entity Card Wrapper";
        }
        else
        {
            // The name uses the entity's GetName(false) result, while a null entity resets the
            // name.
            name = string.Format("Entity Card Wrapper ({0})", entity.GetName(false));
        }
    }

    #endregion
}
