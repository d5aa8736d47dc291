/*
 * Shows an on-screen save indicator driven by three Messenger events. A save beginning shows the
 * save text, and a save ending hides it. A failed quicksave shows the not-allowed text and sprite,
 * then hides them after two seconds. The isSaving flag stops a failure message from replacing the
 * text of a save in progress. The single coroutine handle lets a new save or failure cancel a
 * pending fade, so an older timer cannot hide the newer message early.
 */
using System.Collections.Generic;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GALRANIA.Messages;

namespace GALRANIA.AI.Components {
	
	public class SaveIcon : MonoBehaviour {

		[SerializeField]
		private string _saveText;

		[SerializeField]
		private string _saveNotAllowed;

		[SerializeField]
		private Sprite _notAllowedSprite;

		[SerializeField]
		private GameObject _icon;

		[SerializeField]
		private TMP_Text _textComponent;

		[SerializeField]
		private Image _imageComponent;

		private bool isSaving = false;

		private CoroutineHandle fadeFailureRoutine;
		
		private void Awake() {
			Messenger.AddListener(SaveEvents.GameSaveBegin, OnGameSaveBegin);
			Messenger.AddListener(SaveEvents.GameSaveEnd, OnGameSaveEnd);
			Messenger.AddListener(SaveEvents.QuicksaveFailedEvent, OnQuicksaveFail);
			HideIcon();
		}

		private void OnDestroy() {
			Messenger.RemoveListener(SaveEvents.GameSaveBegin, OnGameSaveBegin);
			Messenger.RemoveListener(SaveEvents.GameSaveEnd, OnGameSaveEnd);
			Messenger.RemoveListener(SaveEvents.QuicksaveFailedEvent, OnQuicksaveFail);
		}

		private void OnGameSaveBegin() {
			fadeFailureRoutine.IsRunning = false;
			isSaving = true;
			DisplayIcon(_saveText);
		}
		
		private void OnGameSaveEnd() {
			isSaving = false;
			HideIcon();
		}
		
		private void OnQuicksaveFail() {
			if (isSaving == false) {
				DisplayIcon(_saveNotAllowed, _notAllowedSprite);
				fadeFailureRoutine.IsRunning = false;
				fadeFailureRoutine = Timing.RunCoroutine(_FadeIconAfterSeconds());
			}
		}
		
		private IEnumerator<float> _FadeIconAfterSeconds(float seconds = 2f) {
			yield return Timing.WaitForSeconds(seconds);
			HideIcon();
		}

		private void DisplayIcon(string saveText, Sprite sprite = null) {
			_icon.gameObject.SetActive(true);
			_textComponent.text = saveText;
			// With no sprite the image is turned off, so the save-begin message shows text only.
			if (sprite == null) {
				_imageComponent.enabled = false;
				return;
			}
			_imageComponent.enabled = true;
			_imageComponent.sprite = sprite;
		}

		private void HideIcon() {
			_icon.gameObject.SetActive(false);
		}
	}
}
