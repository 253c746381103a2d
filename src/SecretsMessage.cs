/*
 * Defines the secrets tutorial step that, when shown, outlines a 132-by-44 area near the top-right
 * of the scaled screen. It also unlocks the information menu, known secrets and target
 * annotations.
 */
using UnityEngine;

class SecretsMessage : TutorialMessage
{
    public SecretsMessage( GameManager gameManager )
        : base( gameManager, "SecretsTutorial.Secrets" )
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2( -40, -40 );
    }

    public override void OnShow()
    {
        // x is offset from the scaled width, so at a width of 1920 the box spans x 1552 to 1684
        // and y 4 to 48.
        GameManager.TutorialDisplayManager.ShowRectangle( new Rect( MainManager.UIScaleManager.ScaledScreenWidth - 368, 4, 132, 44 ) );

        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.InformationMenu );
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.KnownSecretsShown );
        GameManager.Game.TutorialStateManager.Unlock( Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.TargetAnnotationsDisplayed );
    }
}
