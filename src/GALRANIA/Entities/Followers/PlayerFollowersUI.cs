using System.Collections.Generic;
using UnityEngine;

using GALRANIA.UI;
using GALRANIA.Messages;

namespace GALRANIA.Entities.Followers {
  /// <summary>
  /// Shows one icon per current follower and drives the hold-to-act mask on the selected icon:
  /// pressing it calls that follower over, completing the hold dismisses it.
  /// </summary>
  public class PlayerFollowersUI: MonoBehaviour {
    [SerializeField]
    private GameObject iconPrefab;
    [SerializeField]
    private UIMaskAction maskAction;

    private PlayerFollowers playerFollowersController;
    private int selectedFollower;
    private List<FollowerIcon> icons;
    private int activeIcons;
    private bool isInitialized;

    void Awake() {
      // Ten icons are pooled up front; ValidateIconPool grows the pool when followers exceed the
      // count.
      icons = new List<FollowerIcon>(10);
      for (int i = 0; i < 10; i++) {
        InstantiateNewIcon();
      }

      // If a game is already running, the load-complete event has already fired, so initialize
      // directly.
      if (Engine.GameInProgress) {
        OnGameLoadComplete();
      }
    }

    void OnEnable() {
      Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
      if (Engine.GameInProgress) {
        OnGameLoadComplete();
      }
      maskAction.onActionComplete += OnMaskActionComplete;
      maskAction.onActionDown += OnMaskActionDown;
    }

    void OnDisable() {
      Messenger.RemoveListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
      maskAction.onActionComplete -= OnMaskActionComplete;
      maskAction.onActionDown -= OnMaskActionDown;
    }

    void OnGameLoadComplete() {
      playerFollowersController = Engine.player.playerFollowers;
      isInitialized = true;
    }

    // Update is called once per frame
    void Update() {
      // Until a game has loaded there is no follower controller to read.
      if (!isInitialized) {
        return;
      }
      ShowFollowerIcons();
    }

    void ShowFollowerIcons() {
      ValidateIconPool();
      ValidateSelectedIcon();
    }

    void ValidateIconPool() {
      // Check to see if the number of current followers is different
      int currentFollowersCount = playerFollowersController.currentFollowers.Count;

      // Icons are matched to followers by index, so the tail beyond the new count is cleared
      // and hidden.
      if (activeIcons > currentFollowersCount) {
        for (int i = activeIcons - 1; i >= currentFollowersCount; i--) {
          icons[i].Clear();
          icons[i].gameObject.SetActive(false);
        }
      }
      if (activeIcons != currentFollowersCount) {
        if (currentFollowersCount > icons.Count) {
          for (int i = icons.Count; i < currentFollowersCount; i++) {
            InstantiateNewIcon();
          }
        }

        // Every icon up to the new count gets fresh data, so a removal below the end is reflected
        // here.
        for (int i = 0; i < currentFollowersCount; i++) {
          icons[i].gameObject.SetActive(true);
          icons[i].SetData(playerFollowersController.currentFollowers[i].followerData);
        }
      }

      // After this, activeIcons always equals the follower count.
      activeIcons = currentFollowersCount;
    }

    void ValidateSelectedIcon() {
      // Check if the selected follower should be deselected because there are no followers present or
      // the selected follower is a value that is no longer relevant
      if (activeIcons > 0) {
        // A selection past the end snaps to the last icon; -1 (none) snaps to the first when
        // followers exist.
        if (selectedFollower >= activeIcons) {
          ToggleSelectedFollower(activeIcons - 1);
        } else if (selectedFollower < 0) {
          ToggleSelectedFollower(0);
        }
      } else if (selectedFollower > -1) {
        ClearSelectedFollower();
      }
    }

    void ToggleSelectedFollower(int target) {
      // The mask action is disabled while its target changes and the old icon's mask is reset.
      maskAction.enabled = false;
      if (selectedFollower > -1 && icons[selectedFollower] != null) {
        icons[selectedFollower].ResetMask();
      }
      selectedFollower = target;
      maskAction.enabled = true;
      maskAction.SetTarget(icons[selectedFollower]);
    }

    void ClearSelectedFollower() {
      // Hides the selected icon and leaves nothing selected; needs selectedFollower to be a valid
      // index.
      icons[selectedFollower].gameObject.SetActive(false);
      selectedFollower = -1;
      maskAction.enabled = false;
    }

    void InstantiateNewIcon() {
      GameObject newIcon = Object.Instantiate(iconPrefab, transform);
      icons.Add(newIcon.GetComponent<FollowerIcon>());
      newIcon.SetActive(false);
    }

    void OnMaskActionComplete() {
      // Dismiss the selected follower
      playerFollowersController.DismissFollower(selectedFollower);
      ClearSelectedFollower();
    }

    void OnMaskActionDown() {
      playerFollowersController.MoveFollowerToPlayer(selectedFollower);
    }
  }
}
