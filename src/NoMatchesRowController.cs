/*
 * Shows a fixed-size, centred message row that a list displays when it has nothing to show. Awake
 * builds the row and sets its text once, so later initialisation only renames the object.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using TMPro;

internal class NoMatchesRowController : PooledBehaviour
{
   public const float LeftMargin = 2f;
   public const float RightMargin = 2f;
   public const float TopMargin = 2f;
   public const float BottomMargin = 2f;
   public static readonly Vector2 InnerSize = LargeUpdateRowController.Size;
   /// <summary>
   /// Outer size is the inner size plus 2 on each side, so it is 4 wider and 4 taller than
   /// LargeUpdateRowController.Size.
   /// </summary>
   public static readonly Vector2 Size = new Vector2(NoMatchesRowController.InnerSize.x + 2f + 2f, NoMatchesRowController.InnerSize.y + 2f + 2f);
   private TextRenderer MsgTxt;

   private void Awake()
   {
      this.name = "No Matches Row (Uninitialized)";
      if (this.gameObject.GetComponent<RectTransform>() == null)
         this.gameObject.AddComponent<RectTransform>();
      UIFactory.SetSize(this.gameObject, NoMatchesRowController.Size.x, NoMatchesRowController.Size.y);
      this.MsgTxt = TextRenderer.CreateWithinContainer(this.gameObject);
      // The text box is offset by the left and top margins and fills exactly the inner area.
      UIFactory.SetPositionInFixedParent(this.MsgTxt.ContainerObject, new Rect(2f, 2f, NoMatchesRowController.InnerSize.x, NoMatchesRowController.InnerSize.y));
      this.MsgTxt.InitializeTextRenderer(null, TextType.Normal, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("RecentEventsWindow.EmptyListMessage", true)), TextLinkMode.Inactive, null, null, true);
   }

   /// <summary>
   /// Pooled instances keep the message set in Awake, so reuse only needs the name changed.
   /// </summary>
   public void InitializeNoMatchesRowController()
   {
      this.name = "No Matches Row";
   }
}
