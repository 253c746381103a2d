/*
 * Draws the lane between two star systems as a Vectrosity line tinted by the factions at each end.
 * UpdateContents runs on initialization and on map updates. It shows the lane when either end is
 * visible or non-visible stars are shown, builds the line once with its ends pulled back from each
 * star, and regenerates its three colors before redrawing. GenerateColorList fades a lane toward
 * an end the player cannot see.
 */
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.UI;

internal class StarLaneController : MapUpdateLinkedBehaviour
{
    [Header("References")]
    [Tooltip("Texture to use for line drawing")]
    public Texture2D Texture;

    [Header("Parameters")]
    [Tooltip("Width of drawn star lane line")]
    public float Width;

    [Tooltip("The alpha value to apply to the lines")]
    public float Alpha;

    [Tooltip("Color of star lanes that are not linked to a faction")]
    public Color NonFactionColor;

    private MapManager MapManager;
    private StarSystemView StartSystem, EndSystem;

    private VectorLine VectorLine;

    /// <summary>
    /// Reused buffer, refilled with exactly three colors on each update, one per line segment.
    /// </summary>
    private List<Color32> ColorList = new List<Color32>(10);

    public void InitializeStarLaneController(GameManager gameManager, MapManager mapManager, StarSystemView starSystem, StarSystemView otherStarSystem)
    {
        InitializeMapUpdateLinkedBehaviour(gameManager, true);

        MapManager = mapManager;

        StartSystem = starSystem;
        EndSystem = otherStarSystem;

        UpdateContents();
    }

    public override void UpdateContents()
    {
        if (StartSystem.IsVisible || EndSystem.IsVisible || MapManager.ShowNonVisible)
        {
            gameObject.SetActive(true);
            
            // Each end moves toward the other by twice its own star's radius, so the line starts
            // outside the star.
            Vector3 v1 = Vector3.MoveTowards(StartSystem.GetPosition(), EndSystem.GetPosition(), GetDistanceSkip(StartSystem));
            Vector3 v2 = Vector3.MoveTowards(EndSystem.GetPosition(), StartSystem.GetPosition(), GetDistanceSkip(EndSystem));

            // The line and its points are built only on the first visible update; later calls only
            // recolor and redraw it.
            if (VectorLine == null)
            {
                // Six points with the default discrete line type make three segments: a
                // zero-length one at v1, v1 to the midpoint, and midpoint to v2, matching the
                // three colors.
                List<Vector3> linePoints = new List<Vector3>() { v1, v1, v1, Vector3.Lerp(v1, v2, 0.5f), Vector3.Lerp(v1, v2, 0.5f), v2 };
                VectorLine = new VectorLine("Star Lane (" + StartSystem.GetName() + " - " + EndSystem.GetName() + ")", linePoints, Texture, Width);
            }

            GenerateColorList(ColorList);

            VectorLine.SetColors(ColorList);
            VectorLine.smoothColor = true;
            VectorLine.Draw3D();

            // Moves the line's transform under this object while keeping its world position.
            VectorLine.rectTransform.SetParent(gameObject.transform, true);

        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the start, middle and end colors. When both ends are visible or ShowNonVisible is on,
    /// each end takes its visible faction's color, and a single-faction lane is that color
    /// throughout. Anything not assigned stays NonFactionColor.
    /// </summary>
    private void GenerateColorList(List<Color32> colorList)
    {
        FactionView faction1 = StartSystem.FactionEvenIfEmpty;
        FactionView faction2 = EndSystem.FactionEvenIfEmpty;

        Color32 color1 = NonFactionColor;
        Color32 color2 = NonFactionColor;
        Color32 color3 = NonFactionColor;

        if ((StartSystem.IsVisible && EndSystem.IsVisible) || MapManager.ShowNonVisible)
        {
            if (faction1 != null && faction1.IsVisible)
            {
                if (faction1 == faction2)
                {
                    // GetPrimaryColor receives Alpha directly here, while the branches below
                    // multiply a full-alpha color by Alpha, which scales all four channels.
                    color1 = color2 = color3 = faction1.Flag.GetPrimaryColor(Alpha);
                }
                else
                {
                    color1 = faction1.Flag.GetPrimaryColor(1) * Alpha;

                    if (faction2 != null && faction2.IsVisible)
                        color3 = faction2.Flag.GetPrimaryColor(1) * Alpha;
                }
            }
            else if (faction2 != null && faction2.IsVisible)
            {
                color3 = faction2.Flag.GetPrimaryColor(1) * Alpha;
            }
        }
        else if (StartSystem.IsVisible)
        {
            if (faction1 != null && faction1.IsVisible)
                color1 = faction1.Flag.GetPrimaryColor(1) * Alpha;

            // Only the start is visible: the middle is halved, and the end is multiplied by 0 and
            // so fully transparent, fading the lane toward the unseen star.
            color2 = NonFactionColor * 0.5f;
            
            color3 = NonFactionColor * 0f;
        }
        else if (EndSystem.IsVisible)
        {
            // Mirror of the case above, fading toward the start instead.
            color1 = NonFactionColor * 0f;
            color2 = NonFactionColor * 0.5f;
            
            if (faction2 != null && faction2.IsVisible)
                color3 = faction2.Flag.GetPrimaryColor(1) * Alpha;
        }

        colorList.Clear();
        colorList.Add(color1);
        colorList.Add(color2);
        colorList.Add(color3);
    }

    /// <summary>
    /// The skip distance is twice the radius for the star's class, with capital taking precedence
    /// over colonized.
    /// </summary>
    private float GetDistanceSkip(StarSystemView starSystem)
    {
        if (starSystem.IsCapitalSystem)
            return MapManager.CapitalStarRadius * 2;

        if (starSystem.IsColonized)
            return MapManager.ColonizedStarRadius * 2;

        return MapManager.EmptyStarRadius * 2;
    }
}
