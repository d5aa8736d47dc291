/*
 * Shows hint messages one at a time from a pending list, fading a container, text and icon in,
 * holding, then fading them out. A MEC coroutine checks the list every frame and starts the next
 * hint whenever none is showing. The fade sequence's final callback clears the showing flag and
 * empties the text and icon. Setup runs when loading completes or on enable once a game is
 * running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;
using GALRANIA.Messages;
using DG.Tweening;

namespace GALRANIA.UI
{
	public class HintMessageContainer
	{
		public HintMessageData hintMessage;
		public bool messageHasPriority => hintMessage.messageHasPriority;

		public HintMessageContainer(HintMessageData message)
		{
			hintMessage = message;
		}
	}

	public class HintMessageDisplay : MonoBehaviour
	{
		private List<HintMessageData> hintList;
		private HintMessageData currentHint;
		/// <summary>
		/// True from when a hint's sequence starts until its last fade-out completes; while it is
		/// set the coroutine starts no new hint.
		/// </summary>
		private bool displayingHint;

		[SerializeField]
		private TMPro.TMP_Text _displayField;

		[SerializeField]
		private Image _displayIcon;

		[SerializeField]
		private Image _hintContainer;

		[SerializeField]
		private Color _displayColor;

		// How long to display the message
		[Tooltip("How long to display the message")]
		[SerializeField]
		private float _displayTime = 3f;

		private HintMessageContainer _hintMessageContainer;
		private CoroutineHandle messageRoutine;

		private Tween messageFadeInTween;
		private Tween messageFadeOutTween;

		private Sequence messageSequence;

		void Awake()
		{
			// Before a game is running, setup waits for the load-complete event; after that,
			// OnEnable performs it instead.
			if (!Engine.GameInProgress)
			{
				Messenger.AddListener(LoadEvents.GameLoadComplete, Initialize);
			}
			_displayField.text = "";
			_displayIcon.sprite = null;
		}

		private void OnEnable()
		{
			if (Engine.GameInProgress)
			{
				Initialize();
			}

		}

		private void OnDisable()
		{
			Timing.KillCoroutines(messageRoutine);
		}

		private void Initialize()
		{
			hintList = new List<HintMessageData>(5);
			if (messageRoutine.IsRunning)
			{
				Timing.KillCoroutines(messageRoutine);
			}

			messageRoutine = Timing.RunCoroutine(_Update());

			_displayField.color = Color.clear;
			_hintContainer.color = Color.clear;
		}

		public void DisplayMessage(HintMessageData hint)
		{
			if (_hintMessageContainer == null)
			{
				_hintMessageContainer = new HintMessageContainer(hint);
			}

			if (displayingHint)
			{
				// A hint with the same id as the one on screen is ignored, which stops a repeated
				// trigger from showing it twice in a row.
				if (currentHint.id.Equals(hint.id))
				{
					return;
				}
				else if (hint.messageHasPriority && !currentHint.id.Equals(hint.id))
				{
					// A priority hint goes to the front of the list and completes the running
					// sequence; other hints are appended to the end.
					hintList.Insert(0, hint);
					messageSequence.Complete();
					return;
				}
			}

			hintList.Add(hint);
		}

		public void ClearAllMessages()
		{
			hintList.Clear();
		}

		private Sequence DoMessageFadeSequence()
		{
			var sequence = DOTween.Sequence();
			// The fade-in takes one second, the fade-out waits _displayTime and then takes one
			// second, so with the default 3 a hint is shown for about 1 + 3 + 1 = 5 seconds.
			sequence.Append(DOTween.To(()=> _hintContainer.color, x=> _hintContainer.color = x, Color.white, 1));
			sequence.Join(DOTween.To(() => _displayField.color, x => _displayField.color = x, _displayColor, 1));
			sequence.Join(DOTween.To(() => _displayIcon.color, x => _displayIcon.color = x, _displayColor, 1));
			sequence.Append(DOTween.To(() => _displayField.color, x => _displayField.color = x, Color.clear, 1).SetDelay(_displayTime));
			sequence.Join(DOTween.To(() => _hintContainer.color, x => _hintContainer.color = x, Color.clear, 1));
			// Only this last joined tween carries the cleanup callback. It has the same one-second
			// length as the other fade-outs, so it runs at the end of the sequence.
			sequence.Join(DOTween.To(() => _displayIcon.color, x => _displayIcon.color = x, Color.clear, 1)
				.OnComplete(() =>
				{
					displayingHint = false;
					_displayField.text = "";
					_hintMessageContainer = null;
					_displayIcon.sprite = null;
				}));

			return sequence;
		}

		private void ClearMessageData()
		{

		}

		private IEnumerator<float> _Update()
		{
			while (true)
			{
				if (!displayingHint && hintList.Count > 0)
				{
					// The hint is taken from index 0, so a priority hint inserted there is shown
					// next.
					currentHint = hintList[0];
					hintList.RemoveAt(0);

					_displayField.text = currentHint.text;
					Canvas.ForceUpdateCanvases();
					_displayIcon.sprite = currentHint.icon;
					messageSequence = DoMessageFadeSequence();
					displayingHint = true;
				}

				yield return Timing.WaitForOneFrame;
			}
		}
	}
}
