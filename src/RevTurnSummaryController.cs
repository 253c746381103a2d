/*
 * Shows the recent-events turn summary as a scrolling list, with three toggles that filter it.
 * Awake lays out the toggles, backdrop and list view, and makes this controller the list's data
 * source. Each toggle writes its state to Settings and calls RefreshList. RefreshList filters and
 * sorts the turn's updates into UpdateList, then reloads the list view. The list view then reads
 * UpdateList back through the IListViewController callbacks to create, size and fill pooled row
 * cells. Pressing Space or Enter closes the window and sends a tutorial event.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using log4net;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

internal class RevTurnSummaryController : TopLevelWindowController, IListViewController
{
   private static readonly ILog Log = LogManager.GetLogger(typeof (RevTurnSummaryController));
   public static Color ColorPriorityHigh = new Color(0.9f, 0.3f, 0.3f, 0.9f);
   public static Color ColorPriorityMedium = new Color(0.9f, 0.6f, 0.6f, 0.6f);
   public static Color ColorPriorityLow = new Color(0.9f, 0.9f, 0.9f, 0.3f);
   private static readonly Vector2 Size = new Vector2(1024f, 720f);
   /// <summary>
   /// The content width is the window width minus the left and right margins. The height removes
   /// 37, 32 and the vertical margins.
   /// </summary>
   private static readonly Rect ContentsRect = new Rect(0.0f, 0.0f, RevTurnSummaryController.Size.x - TopLevelWindowController.Margin.x - TopLevelWindowController.Margin.z, RevTurnSummaryController.Size.y - 37f - TopLevelWindowController.Margin.y * 2f - TopLevelWindowController.Margin.w - 32f);
   public static readonly float ContentWidth = RevTurnSummaryController.ContentsRect.width - 22f;
   /// <summary>
   /// The list is as tall as the content minus one toggle height and an 8-unit gap, which leaves
   /// room for the toggle row under it.
   /// </summary>
   public static readonly Rect UpdateListRect = new Rect(0.0f, 0.0f, RevTurnSummaryController.ContentsRect.width + TopLevelWindowController.Margin.z, RevTurnSummaryController.ContentsRect.height - ToggleController.DefaultSize.y - 8f);
   /// <summary>
   /// The three toggles share one row 8 units below the list.
   /// </summary>
   private static readonly Rect HideYoursRect = new Rect(0.0f, RevTurnSummaryController.UpdateListRect.yMax + 8f, 150f, ToggleController.DefaultSize.y);
   /// <summary>
   /// This toggle starts where HideYours ends, with no gap.
   /// </summary>
   private static readonly Rect HideAlreadyShownRect = new Rect(RevTurnSummaryController.HideYoursRect.xMax, RevTurnSummaryController.UpdateListRect.yMax + 8f, 175f, ToggleController.DefaultSize.y);
   /// <summary>
   /// Unlike the previous toggle, this one keeps an 8-unit gap.
   /// </summary>
   private static readonly Rect HideTrivialRect = new Rect(RevTurnSummaryController.HideAlreadyShownRect.xMax + 8f, RevTurnSummaryController.UpdateListRect.yMax + 8f, 150f, ToggleController.DefaultSize.y);
   /// <summary>
   /// Backs every list-view callback; RefreshList replaces it and must run before the list view
   /// reads from it.
   /// </summary>
   private List<UpdateLogRow> UpdateList = new System.Collections.Generic.List<UpdateLogRow>();
   private TooltipController TooltipController;
   private ToggleController ToggleHideYours;
   private ToggleController ToggleHideAlreadyShown;
   private ToggleController ToggleHideTrivial;
   private ListViewController UpdateListView;
   public UpdateContextPanelController UpdateContextPanel;

   protected override void Awake()
   {
      base.Awake();
      UIFactory.SetSize(this.gameObject, RevTurnSummaryController.Size.x, RevTurnSummaryController.Size.y);
      this.TooltipController = this.Content.AddComponent<TooltipController>();
      this.ToggleHideYours = ToggleController.CreateText(this.Content);
      UIFactory.SetPositionInFixedParent(this.ToggleHideYours.gameObject, RevTurnSummaryController.HideYoursRect);
      this.ToggleHideYours.SetText(LazyText.Get(Parameters.GetString("RecentEventsWindow.HideYoursLabel", true)));
      this.ToggleHideYours.SetTextColor(Color.white);
      // Each toggle starts from its persisted Settings value, and its handler writes changes back.
      this.ToggleHideYours.IsChecked = Settings.TurnLog_HideYours;
      this.ToggleHideYours.ValueChanged += new ToggleController.ValueChangedEventHandler(this.ToggleHideYours_ValueChanged);
      this.ToggleHideAlreadyShown = ToggleController.CreateText(this.Content);
      UIFactory.SetPositionInFixedParent(this.ToggleHideAlreadyShown.gameObject, RevTurnSummaryController.HideAlreadyShownRect);
      this.ToggleHideAlreadyShown.SetText(LazyText.Get(Parameters.GetString("RecentEventsWindow.HideAlreadyShownLabel", true)));
      this.ToggleHideAlreadyShown.SetTextColor(Color.white);
      this.ToggleHideAlreadyShown.IsChecked = Settings.TurnLog_HideAlreadyShown;
      this.ToggleHideAlreadyShown.ValueChanged += new ToggleController.ValueChangedEventHandler(this.ToggleHideAlreadyPoppedYes_ValueChanged);
      this.ToggleHideTrivial = ToggleController.CreateText(this.Content);
      UIFactory.SetPositionInFixedParent(this.ToggleHideTrivial.gameObject, RevTurnSummaryController.HideTrivialRect);
      this.ToggleHideTrivial.SetText(LazyText.Get(Parameters.GetString("RecentEventsWindow.HideTrivial", true)));
      this.ToggleHideTrivial.SetTextColor(Color.white);
      this.ToggleHideTrivial.IsChecked = Settings.TurnLog_HideTrivial;
      this.ToggleHideTrivial.ValueChanged += new ToggleController.ValueChangedEventHandler(this.ToggleHideTrivial_ValueChanged);
      Image backdrop = UIFactory.CreateWithComponent<Image>(this.UnMarginedContent);
      backdrop.color = ColorLibrary.WindowBackgroundDarkerTint.ToColor();
      // Moving the backdrop to the first sibling makes it draw behind the rest of the unmargined
      // content.
      backdrop.transform.SetAsFirstSibling();
      UIFactory.SetCustomStretch(backdrop.gameObject, new Rect(0.0f, 0.0f, RevTurnSummaryController.Size.x, RevTurnSummaryController.Size.y), new Rect(0.0f, 0.0f, RevTurnSummaryController.Size.x, RevTurnSummaryController.UpdateListRect.height + TopLevelWindowController.Margin.y * 2f + 32f));
      this.UpdateListView = ListViewController.Create(this.Content);
      UIFactory.SetCustomStretch(this.UpdateListView.gameObject, RevTurnSummaryController.ContentsRect, RevTurnSummaryController.UpdateListRect);
      // Passing this registers the controller as the list's data source, so CreateCell,
      // GetNumItems and the other interface methods are called by the list view.
      this.UpdateListView.InitializeListViewController(this);
   }

   public void InitializeRevTurnSummaryController(GameManager gameManager)
   {
      this.SetTitle(Parameters.GetString("RecentEventsWindow.Title", true));
      this.InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, false);
      this.TooltipController.InitializeTooltipController(this.GameManager);
      this.name = "Turn Summary Panel";
   }

   private void Update()
   {
      // Space, Return or keypad Enter closes the window, but not while the feedback form is open.
      if (MainManager.IsShowingFeedbackForm() || !Input.GetKeyDown(KeyCode.Space) && !Input.GetKeyDown(KeyCode.Return) && !Input.GetKeyDown(KeyCode.KeypadEnter))
         return;
      this.OnClosed();
   }

   public override void UpdateContents()
   {
      RevTurnSummaryController.Log.Debug("Showing Recent Events window");
      this.RefreshList();
      MainManager.AudioManager.PlayEffectSeperately("Notification");
   }

   protected override void OnClosed()
   {
      base.OnClosed();
      // The tutorial is notified after the base close logic has run.
      this.GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.TurnSummaryClosed);
   }

   private void ToggleHideYours_ValueChanged(object sender, bool isOn)
   {
      Settings.TurnLog_HideYours = isOn;
      this.RefreshList();
   }

   private void ToggleHideAlreadyPoppedYes_ValueChanged(object sender, bool isOn)
   {
      Settings.TurnLog_HideAlreadyShown = isOn;
      this.RefreshList();
   }

   private void ToggleHideTrivial_ValueChanged(object sender, bool isOn)
   {
      Settings.TurnLog_HideTrivial = isOn;
      this.RefreshList();
   }

   public void ScrollToTop()
   {
      this.UpdateListView.ScrollToTop();
   }

   private void RefreshList()
   {
      // The filters below only stack Where clauses on the query; nothing is evaluated until the
      // foreach enumerates it.
      IEnumerable<VisibleUpdate> source = this.GameManager.Game.GetTurnSummary();
      if (this.ToggleHideYours.IsChecked)
         source = source.Where<VisibleUpdate>((Func<VisibleUpdate, bool>) (u => !u.IsRelatedToPC));
      if (this.ToggleHideAlreadyShown.IsChecked)
         source = source.Where<VisibleUpdate>((Func<VisibleUpdate, bool>) (u => !this.GameManager.UpdatePanelsManager.WasSeenByPlayerInRealTime(u)));
      if (this.ToggleHideTrivial.IsChecked)
         source = source.Where<VisibleUpdate>((Func<VisibleUpdate, bool>) (u => u.Importance > 2));
      // Sorts by importance, highest first; updates with equal importance are ordered by time,
      // oldest first. For example, two importance-5 updates at times 3 and 1 come before an
      // importance-4 update, with time 1 listed first.
      IOrderedEnumerable<VisibleUpdate> orderedEnumerable = source.OrderByDescending<VisibleUpdate, int>((Func<VisibleUpdate, int>) (u => u.Importance)).ThenBy<VisibleUpdate, WorldTime>((Func<VisibleUpdate, WorldTime>) (u => u.TimeOccurred));
      // A new list is built instead of clearing the old one, so the old list is never changed in
      // place.
      this.UpdateList = new System.Collections.Generic.List<UpdateLogRow>();
      foreach (VisibleUpdate visibleUpdate in (IEnumerable<VisibleUpdate>) orderedEnumerable)
         this.UpdateList.Add(new UpdateLogRow()
         {
            RowType = UpdateLogRowType.Update,
            Update = visibleUpdate
         });
      // When nothing passes the filters, a single NoMatches row stands in, so the list shows the
      // empty message instead of nothing.
      if (this.UpdateList.Count == 0)
      {
         this.UpdateList.Add(new UpdateLogRow()
         {
            RowType = UpdateLogRowType.NoMatches
         });
      }
      this.UpdateListView.ReloadData();
   }

   public ExtendedBehaviour CreateCell(string cellType)
   {
      // Cell types are enum names from GetCellType, so a NoMatches row gets the message row and
      // every other type gets a large update row.
      if (cellType == UpdateLogRowType.NoMatches.ToString())
         return (ExtendedBehaviour) MainManager.GlobalObjectPool.Get<NoMatchesRowController>();
      return (ExtendedBehaviour) MainManager.GlobalObjectPool.Get<LargeUpdateRowController>();
   }

   public void DestroyCell(ExtendedBehaviour cell)
   {
      // Cells go back to the shared pool they came from in CreateCell.
      MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
   }

   public Vector2 GetCellSize()
   {
      // Every row, including the no-matches row, gets this one size: the large row's size minus
      // its bottom margin.
      return new Vector2(LargeUpdateRowController.Size.x, LargeUpdateRowController.Size.y - LargeUpdateRowController.Margin.bottom);
   }

   public string GetCellType(int index)
   {
      return this.UpdateList[index].RowType.ToString();
   }

   public int GetNumItems()
   {
      return this.UpdateList.Count;
   }

   public void UpdateCell(int index, ExtendedBehaviour cell)
   {
      // The row type chooses the cast. The cell must be the kind that CreateCell made for the same
      // type string.
      if (this.UpdateList[index].RowType == UpdateLogRowType.NoMatches)
         (cell as NoMatchesRowController).InitializeNoMatchesRowController();
      else
         (cell as LargeUpdateRowController).InitializeLargeUpdateRowController(this.GameManager, this, this.UpdateList[index]);
   }
}
