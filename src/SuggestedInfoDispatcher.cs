/*
 * Acts on suggested infos by focusing the first entry's entity and opening the first sub-panel
 * type from its info sequence on the left panel; later entries are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Telmetra.StarDynasties.Engine.Suggestions;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

internal class SuggestedInfoDispatcher : ExtendedBehaviour
{
	private static readonly ILog Log = LogManager.GetLogger(typeof(SuggestedInfoDispatcher));

	private GameManager GameManager;

	private EntityViewManager EntityViewManager;

	public void InitializeSuggestedInfoDispatcher(GameManager gameManager)
	{
		GameManager = gameManager;
		EntityViewManager = GameManager.EntityViewManager;
	}

	public void Dispatch(IList<SuggestedInfoView> suggestedInfoList)
	{
		if (suggestedInfoList.Count <= 0)
		{
			return;
		}
		// Focuses only when the entity is not already the left entity.
		if (EntityViewManager.LeftEntity != suggestedInfoList[0].EntityView)
		{
			EntityViewManager.Focus(suggestedInfoList[0].EntityView);
		}
		// If there is still no left panel after focusing, a warning is logged and dispatch stops.
		if (GameManager.PanelManager.LeftPanelController == null)
		{
			Log.Warn("Could not focus on entity defined in Suggested Info (" + suggestedInfoList[0].EntityView + ")");
			return;
		}
		Type type = suggestedInfoList[0].InfoSequence.FirstOrDefault();
		if (type != null)
		{
			if (!(GameManager.PanelManager.LeftPanelController is ISubTabbableEntityPanel subTabbableEntityPanel))
			{
				Log.Warn("Expecting left panel of type ISubTabbableEntityPanel (actually " + GameManager.PanelManager.LeftPanelController.GetType().Name + ")");
				return;
			}
			subTabbableEntityPanel.SetSubPanel(type);
		}
	}

	private void OpenSubPanel(EntityView entityView, Type subPanelType)
	{
		// Uses the left panel controller when the entity is the left entity, and the right one
		// otherwise.
		ExtendedBehaviour panelController = ((EntityViewManager.LeftEntity == entityView) ? GameManager.PanelManager.LeftPanelController : GameManager.PanelManager.RightPanelController);
		GameManager.EntityViewManager.ShowSubPanel(entityView, panelController, subPanelType);
	}
}
