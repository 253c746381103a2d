using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Suggestions;
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;

/// <summary>
/// Horizontal strip of hint icons. Left click focuses the camera and cycles through a hint's
/// suggested infos; any other click hides that hint for HideInTicks ticks.
/// </summary>
internal class RevisedSuggestionPanelController : GalaxyUpdateLinkedBehaviour
{
   private const float Margin = 4f;
   private const float Spacing = 2f;
   private const int HideInTicks = 4;
   private WindowController Window;
   private TextRenderer Label;
   private TooltipController TooltipController;
   private List<SuggestionView> SuggestionViewList = new System.Collections.Generic.List<SuggestionView>();
   /// <summary>
   /// Next suggested-info index per suggestion for left-click cycling. Cleared on every rebuild, so
   /// cycling restarts at the first info.
   /// </summary>
   private Dictionary<IPlayerSuggestion, int> NextSuggestionInfo = new System.Collections.Generic.Dictionary<IPlayerSuggestion, int>();
   /// <summary>
   /// Tick at which each suggestion key was hidden. Keyed by Key, not by the suggestion object, so
   /// a hide survives the suggestion list being rebuilt.
   /// </summary>
   private Dictionary<string, int> SuggestionStartHide = new System.Collections.Generic.Dictionary<string, int>();
   public static readonly Vector2 IconSize = new Vector2(32f, 32f);

   public Vector2 Size { get; private set; }

   private void Awake()
   {
      this.name = "Hints Panel (Uninitialized)";
      this.Window = UIFactory.CreateWithComponent<WindowController>(this.gameObject);
      this.Window.IsDarkBackground = true;
      UIFactory.SetCustomStretch(this.Window.gameObject, 0f, 0f, 1f, 1f);
      this.TooltipController = this.gameObject.AddComponent<TooltipController>();
   }

   public void InitializeRevisedSuggestionPanelController(GameManager gameManager)
   {
      this.InitializeGalaxyUpdateLinkedBehaviour(gameManager, true);
      this.Window.InitializeWindowController(this.GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.None, false, false);
      this.TooltipController.InitializeTooltipController(this.GameManager);
      this.name = "Hints Panel";
      this.UpdateContents();
   }

   /// <summary>
   /// Rebuilds the strip and reuses existing buttons by position. The panel deactivates itself when
   /// there are no suggestions or when every one of them is hidden.
   /// </summary>
   public override void UpdateContents()
   {
      if (!this.GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.Galaxy))
         return;
      this.NextSuggestionInfo.Clear();
      this.TooltipController.Hide();
      List<IPlayerSuggestion> list = this.GameManager.Game.GalaxyView.Suggestions.ToList<IPlayerSuggestion>();
      if (list.Count == 0)
      {
         this.gameObject.SetActive(false);
      }
      else
      {
         this.gameObject.SetActive(true);
         int index1 = -1;
         for (int index2 = 0; index2 < list.Count; ++index2)
         {
            int num;
            // A key that was never hidden defaults to -10, so its hide window of 4 ticks has long
            // passed and it shows from tick -6 on.
            if (!this.SuggestionStartHide.TryGetValue(list[index2].Key, out num))
               num = -10;
            // Shown once at least 4 ticks have passed since the hide. A hide at tick 12 shows the
            // hint again at tick 16.
            if (this.GameManager.Game.GalaxyView.CurrentTime.Tick >= num + 4)
            {
               // index1 counts only visible icons, so hidden suggestions leave no gaps in the
               // strip.
               ++index1;
               if (this.SuggestionViewList.Count <= index1)
               {
                  IconStyledButtonController withComponent = UIFactory.CreateWithComponent<IconStyledButtonController>(this.gameObject);
                  withComponent.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
                  withComponent.BackColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                  // Left and right clicks share one handler, which branches on the pointer button.
                  withComponent.Clicked += new PointerEventHandler(this.Suggestion_Clicked);
                  withComponent.RightClicked += new PointerEventHandler(this.Suggestion_Clicked);
                  this.SuggestionViewList.Add(new SuggestionView());
                  this.SuggestionViewList[index1].Button = withComponent;
               }
               this.SuggestionViewList[index1].Button.gameObject.SetActive(true);
               // x = index1 * (32 + Spacing) + Margin. The third icon (index1 2) sits at x = 72.
               UIFactory.SetPositionInFixedParent(this.SuggestionViewList[index1].Button.gameObject, new Rect((float) index1 * (RevisedSuggestionPanelController.IconSize.x + 2f) + 4f, 4f, RevisedSuggestionPanelController.IconSize.x, RevisedSuggestionPanelController.IconSize.y));
               this.SuggestionViewList[index1].Suggestion = list[index2];
               LazyText lazyText = LazyText.Get((object) list[index2].Icon.SubText, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null);
               if (list[index2].SuggestedInfos.Any<SuggestedInfoView>())
               {
                  // The tooltip suffix depends on whether a click cycles through several infos or
                  // focuses the single one.
                  if (list[index2].SuggestedInfos.Count<SuggestedInfoView>() > 1)
                     lazyText.Append((object) Parameters.GetString("Suggestions.TooltipSuffix.FocusInTurn", true, (object) null));
                  else
                     lazyText.Append((object) Parameters.GetString("Suggestions.TooltipSuffix.FocusOnOne", true, (object) null));
               }
               // The number of turns in the hide note is the literal 4 and must be kept in step
               // with the hide test above.
               lazyText.Append((object) Environment.NewLine, (object) Parameters.Format("Suggestions.TooltipSuffix.HideNote", "Turns", (object) 4, (string) null, (object) null, (string) null, (object) null, (string) null, (object) null, (string) null, (object) null, (string) null, (object) null, (string) null, (object) null, (string) null, (object) null), (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null);
               this.TooltipController.SetTooltipText(this.SuggestionViewList[index1].Button.gameObject, lazyText, false);
               this.SuggestionViewList[index1].Button.Icon.SetConcise(list[index2].Icon.Image);
            }
         }
         // Buttons beyond the visible count are deactivated rather than destroyed so later
         // rebuilds can reuse them.
         for (int index3 = index1 + 1; index3 < this.SuggestionViewList.Count; ++index3)
            this.SuggestionViewList[index3].Button.gameObject.SetActive(false);
         if (index1 == -1)
         {
            this.gameObject.SetActive(false);
         }
         else
         {
            // Width = 32n + 2(n-1) + 2*Margin. Three icons give 96 + 4 + 8 = 108. Height is 32 + 8
            // = 40.
            this.Size = new Vector2(RevisedSuggestionPanelController.IconSize.x * (float) (index1 + 1) + 2f * (float) index1 + 8f, RevisedSuggestionPanelController.IconSize.y + 8f);
            UIFactory.SetSize(this.gameObject, this.Size);
         }
      }
   }

   private void Suggestion_Clicked(object sender, PointerEventData eventData)
   {
      // Clicks are ignored unless the game is static.
      if (!this.GameManager.Game.IsStatic)
         return;
      // The sender is matched by reference to find which button was clicked. A sender that is no
      // longer in the list is ignored.
      SuggestionView suggestionView = ((IEnumerable<SuggestionView>) this.SuggestionViewList).FirstOrDefault<SuggestionView>((Func<SuggestionView, bool>) (s => object.ReferenceEquals((object) s.Button, sender)));
      if (suggestionView == null)
         return;
      if (eventData.button == PointerEventData.InputButton.Left)
      {
         this.GameManager.EntityViewManager.MoveCamera(suggestionView.Suggestion.Icon.ContextObject);
         using (PooledList<SuggestedInfoView> suggestedInfoViewList = PooledList<SuggestedInfoView>.Get(16))
         {
            using (PooledList<SuggestedInfoView> suggestedInfoViewList2 = PooledList<SuggestedInfoView>.Get(1))
            {
               suggestedInfoViewList.AddRange(suggestionView.Suggestion.SuggestedInfos);
               // A suggestion with no infos only moves the camera and dispatches nothing.
               if (suggestedInfoViewList.Count <= 0)
                  return;
               int num1;
               this.NextSuggestionInfo.TryGetValue(suggestionView.Suggestion, out num1);
               int index = num1;
               // Wraps to the first info once the stored index runs past the end, including when
               // the info list has shrunk since the last click.
               if (index >= suggestedInfoViewList.Count)
                  index = 0;
               suggestedInfoViewList2.Add(suggestedInfoViewList[index]);
               int num2 = index + 1;
               this.NextSuggestionInfo[suggestionView.Suggestion] = num2;
               this.GameManager.SuggestedInfoDispatcher.Dispatch(suggestedInfoViewList2);
            }
         }
      }
      else
      {
         // Any button other than left hides the hint by recording the current tick under its key.
         this.SuggestionStartHide[suggestionView.Suggestion.Key] = this.GameManager.Game.GalaxyView.CurrentTime.Tick;
         // All buttons are destroyed before the rebuild, so UpdateContents recreates them from
         // scratch.
         for (int index = 0; index < this.SuggestionViewList.Count; ++index)
            UnityEngine.Object.Destroy((UnityEngine.Object) this.SuggestionViewList[index].Button.gameObject);
         this.SuggestionViewList.Clear();
         this.UpdateContents();
      }
   }

   private class SuggestionView
   {
      public IPlayerSuggestion Suggestion;
      public IconStyledButtonController Button;
   }
}
