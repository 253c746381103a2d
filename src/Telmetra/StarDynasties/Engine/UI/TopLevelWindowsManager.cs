/*
 * Keeps at most one registered top-level window showing at a time. Register deactivates each
 * window as it joins the list. Show swaps in the requested window unless the current one
 * suppresses others. Hide acts only on the current window.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine;
using UnityEngine.Sprites;

namespace Telmetra.StarDynasties.Engine.UI
{
    // ====================================================================
    //
    // ====================================================================
    internal class TopLevelWindowsManager
    {
        /// <summary>
        /// The window last shown through Show, or null after Hide has cleared it.
        /// </summary>
        private TopLevelWindowController CurrentController = null;
        private List<TopLevelWindowController> WindowList = new List<TopLevelWindowController>();

        // ====================================================================
        // 
        // ====================================================================
        public TopLevelWindowsManager(GameManager gameManager)
        {
            
        }

        // ====================================================================
        // 
        // ====================================================================
        public void Register(TopLevelWindowController controller)
        {
            // A duplicate Register changes nothing, so a window that is already showing is not
            // hidden again.
            if(WindowList.Contains(controller) == false)
            {
                WindowList.Add(controller);
                controller.gameObject.SetActive(false);
            }
        }
        
        // ====================================================================
        // 
        // ====================================================================
        public void Show(TopLevelWindowController controller)
        {
            // Showing the window that is already current skips this block, and only re-activates
            // and refreshes it.
            if(CurrentController != null && CurrentController != controller)
            {
                // While the current window suppresses others, a request to show a different window
                // is dropped and nothing changes.
                if (CurrentController.SuppressesOtherTopWindows == true)
                    return;

                CurrentController.gameObject.SetActive(false);
            }

            CurrentController = controller;
            CurrentController.gameObject.SetActive(true);
            // Contents are refreshed on every Show, including repeat calls for the same window.
            CurrentController.UpdateContents();
        }

        // ====================================================================
        // 
        // ====================================================================
        public void Hide(TopLevelWindowController controller = null)
        {
            if (controller == null)
                controller = CurrentController;

            // A window that is not the current one is left as it is.
            if (controller != null && controller == CurrentController)
            {
                CurrentController.gameObject.SetActive(false);
                CurrentController = null;
            }
        }
    }
}
