/*
 * Shows a strip of clickable suggestion icons over the galaxy view, sized to fit the visible
 * icons. UpdateContents rebuilds the strip from the galaxy's suggestions and reuses buttons by
 * visible position. It skips suggestions hidden within the last HideInTicks ticks and hides the
 * panel when none are left. A left click moves the camera to the suggestion and sends its
 * suggested infos one at a time, in turn. Any other click hides the suggestion, destroys every
 * button and rebuilds the strip.
 */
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

internal class RevisedSuggestionPanelController : GalaxyUpdateLinkedBehaviour
{
   private const float Margin = 4f;
   private const float Spacing = 2f;
   /// <summary>
   /// A right-clicked suggestion stays hidden until the current tick is at least its hide tick plus
   /// this value. The same number is shown in the tooltip as a count of turns.
   /// </summary>
   private const int HideInTicks = 4;
   private WindowController Window;
   private TextRenderer Label;
   private TooltipController TooltipController;
   private List<SuggestionView> SuggestionViewList = new System.Collections.Generic.List<SuggestionView>();
   /// <summary>
   /// Per suggestion, the index of the next suggested info to dispatch. UpdateContents clears it,
   /// so cycling restarts after each rebuild.
   /// </summary>
   private Dictionary<IPlayerSuggestion, int> NextSuggestionInfo = new System.Collections.Generic.Dictionary<IPlayerSuggestion, int>();
   /// <summary>
   /// Tick at which each suggestion key was hidden. Entries are overwritten on a later hide and
   /// never removed here.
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

   public override void UpdateContents()
   {
      // Nothing is built until the Galaxy tutorial lock is open.
      if (!this.GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.Galaxy))
         return;
      this.NextSuggestionInfo.Clear();
      this.TooltipController.Hide();
      List<IPlayerSuggestion> suggestionList = this.GameManager.Game.GalaxyView.Suggestions.ToList<IPlayerSuggestion>();
      if (suggestionList.Count == 0)
      {
         this.gameObject.SetActive(false);
      }
      else
      {
         this.gameObject.SetActive(true);
         int shownIndex = -1;
         for (int suggestionIndex = 0; suggestionIndex < suggestionList.Count; ++suggestionIndex)
         {
            int hiddenAt;
            if (!this.SuggestionStartHide.TryGetValue(suggestionList[suggestionIndex].Key, out hiddenAt))
               hiddenAt = -10;
            if (this.GameManager.Game.GalaxyView.CurrentTime.Tick >= hiddenAt + HideInTicks)
            {
               // shownIndex counts only visible icons, so hidden suggestions leave no gaps in the
               // strip.
               ++shownIndex;
               // Buttons are made only when the visible count exceeds those already built, and
               // later passes reuse them.
               if (this.SuggestionViewList.Count <= shownIndex)
               {
                  IconStyledButtonController button = UIFactory.CreateWithComponent<IconStyledButtonController>(this.gameObject);
                  button.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
                  button.BackColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                  button.Clicked += new PointerEventHandler(this.Suggestion_Clicked);
                  // Right clicks share the handler, which tells them apart by eventData.button.
                  button.RightClicked += new PointerEventHandler(this.Suggestion_Clicked);
                  this.SuggestionViewList.Add(new SuggestionView());
                  this.SuggestionViewList[shownIndex].Button = button;
               }
               this.SuggestionViewList[shownIndex].Button.gameObject.SetActive(true);
               // x = shownIndex * (32 + Spacing) + Margin. The third icon (shownIndex 2) sits at
               // x = 72.
               UIFactory.SetPositionInFixedParent(this.SuggestionViewList[shownIndex].Button.gameObject, new Rect(shownIndex * (RevisedSuggestionPanelController.IconSize.x + Spacing) + Margin, Margin, RevisedSuggestionPanelController.IconSize.x, RevisedSuggestionPanelController.IconSize.y));
               this.SuggestionViewList[shownIndex].Suggestion = suggestionList[suggestionIndex];
               LazyText tooltip = LazyText.Get(suggestionList[suggestionIndex].Icon.SubText);
               if (suggestionList[suggestionIndex].SuggestedInfos.Any<SuggestedInfoView>())
               {
                  if (suggestionList[suggestionIndex].SuggestedInfos.Count<SuggestedInfoView>() > 1)
                     tooltip.Append(Parameters.GetString("Suggestions.TooltipSuffix.FocusInTurn", true));
                  else
                     tooltip.Append(Parameters.GetString("Suggestions.TooltipSuffix.FocusOnOne", true));
               }
               tooltip.Append(Environment.NewLine, Parameters.Format("Suggestions.TooltipSuffix.HideNote", "Turns", HideInTicks));
               this.TooltipController.SetTooltipText(this.SuggestionViewList[shownIndex].Button.gameObject, tooltip, false);
               this.SuggestionViewList[shownIndex].Button.Icon.SetConcise(suggestionList[suggestionIndex].Icon.Image);
            }
         }
         // Buttons past the last visible index, left from an earlier, longer strip, are turned
         // off.
         for (int hiddenIndex = shownIndex + 1; hiddenIndex < this.SuggestionViewList.Count; ++hiddenIndex)
            this.SuggestionViewList[hiddenIndex].Button.gameObject.SetActive(false);
         // Every suggestion was hidden, so the panel is hidden as it is for an empty list.
         if (shownIndex == -1)
         {
            this.gameObject.SetActive(false);
         }
         else
         {
            // With n = shownIndex + 1 icons, width = 32n + 2(n - 1) + 8. For three icons that is
            // 96 + 4 + 8 = 108, the third icon's right edge at 104 plus the 4 margin.
            this.Size = new Vector2(RevisedSuggestionPanelController.IconSize.x * (shownIndex + 1) + Spacing * shownIndex + 8f, RevisedSuggestionPanelController.IconSize.y + 8f);
            UIFactory.SetSize(this.gameObject, this.Size);
         }
      }
   }

   private void Suggestion_Clicked(object sender, PointerEventData eventData)
   {
      // Clicks do nothing unless the game is static.
      if (!this.GameManager.Game.IsStatic)
         return;
      // The clicked button is matched by reference to find its suggestion.
      SuggestionView suggestionView = this.SuggestionViewList.FirstOrDefault(s => object.ReferenceEquals(s.Button, sender));
      if (suggestionView == null)
         return;
      if (eventData.button == PointerEventData.InputButton.Left)
      {
         // The camera moves even if the suggestion then turns out to have no infos to dispatch.
         this.GameManager.EntityViewManager.MoveCamera(suggestionView.Suggestion.Icon.ContextObject);
         using (PooledList<SuggestedInfoView> infoList = PooledList<SuggestedInfoView>.Get(16))
         {
            using (PooledList<SuggestedInfoView> dispatchedInfoList = PooledList<SuggestedInfoView>.Get(1))
            {
               infoList.AddRange(suggestionView.Suggestion.SuggestedInfos);
               if (infoList.Count <= 0)
                  return;
               int index;
               // A missing entry gives 0, and an index past the end wraps to 0. With three infos,
               // successive clicks dispatch 0, 1, 2, 0.
               this.NextSuggestionInfo.TryGetValue(suggestionView.Suggestion, out index);
               if (index >= infoList.Count)
                  index = 0;
               dispatchedInfoList.Add(infoList[index]);
               this.NextSuggestionInfo[suggestionView.Suggestion] = index + 1;
               this.GameManager.SuggestedInfoDispatcher.Dispatch(dispatchedInfoList);
            }
         }
      }
      else
      {
         // The hide tick is recorded. All buttons are then destroyed instead of deactivated, and
         // UpdateContents rebuilds from scratch.
         this.SuggestionStartHide[suggestionView.Suggestion.Key] = this.GameManager.Game.GalaxyView.CurrentTime.Tick;
         for (int index = 0; index < this.SuggestionViewList.Count; ++index)
            UnityEngine.Object.Destroy(this.SuggestionViewList[index].Button.gameObject);
         this.SuggestionViewList.Clear();
         this.UpdateContents();
      }
   }

   /// <summary>
   /// Pairs a suggestion with the button that currently shows it.
   /// </summary>
   private class SuggestionView
   {
      public IPlayerSuggestion Suggestion;
      public IconStyledButtonController Button;
   }
}
