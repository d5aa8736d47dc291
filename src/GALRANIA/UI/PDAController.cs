using GALRANIA.Items;
using GALRANIA.Messages;
using Rewired;
using UnityEngine;

namespace GALRANIA.UI
{
    /// <summary>
    /// The in-game PDA overlay, opened and closed by the "PDAToggle" button of Rewired player 0. Its canvas holds the
    /// codex and the inventory screen, one shown at a time; it stays disabled while closed so it does not block input.
    /// Opening and closing are broadcast so that player input, camera animation and the cursor follow it.
    /// </summary>
    public class PDAController : CanvasController
    {
        [SerializeField]
        private CodexUI _codex;

        [SerializeField]
        private ItemInventoryUI _inventory;

        private Rewired.Player rewiredPlayer;

        public bool isOpen { get; private set; }

        /// <summary>
        /// Opens only during active play with the console closed, so it never opens over the pause menu, a cutscene or
        /// the game over screen.
        /// </summary>
        private bool canOpen
        {
            get { return Engine.GameState == GameState.active && !Engine.consoleActivated; }
        }

        private void Start()
        {
            rewiredPlayer = ReInput.players.GetPlayer(0);
            DisableCanvas();
        }

        private void Update()
        {
            if (rewiredPlayer.GetButtonDown("PDAToggle"))
            {
                if (isOpen)
                {
                    if (!Engine.consoleActivated)
                    {
                        Close();
                    }
                }
                else if (canOpen)
                {
                    Open();
                }
            }
        }

        #region Button Events
        public void CodexButton()
        {
            ShowScreen(true);
        }

        public void InventoryButton()
        {
            ShowScreen(false);
        }
        #endregion

        private void ShowScreen(bool codex)
        {
            _codex.gameObject.SetActive(codex);
            _inventory.gameObject.SetActive(!codex);
        }

        /// <summary>
        /// The shown screen refreshes from the player's codex or inventories as the canvas enables it.
        /// </summary>
        private void Open()
        {
            isOpen = true;
            EnableCanvas();
            Messenger.Broadcast(UIEvents.PDAOpened);
        }

        private void Close()
        {
            isOpen = false;
            DisableCanvas();
            Messenger.Broadcast(UIEvents.PDAClosed);
        }
    }
}
