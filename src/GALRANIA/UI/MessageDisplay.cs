/*
 * Queues text messages and shows them one at a time, with a one-second fade-in, a hold of
 * _displayTime and a one-second fade-out. A MEC coroutine checks every frame and dequeues the next
 * message when nothing is showing. The fade-out's completion clears the flag and the text. Setup
 * runs when loading completes or on enable once a game is running.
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
	public struct GameInfoMessage
	{
		public string text;
		public string id;

		public GameInfoMessage(string text, string id)
		{
			this.text = text;
			this.id = id;
		}
	}

	public class MessageDisplay : MonoBehaviour
	{
		private Queue<GameInfoMessage> messageQueue;
		private GameInfoMessage currentMessage;
		private bool displayingMessage;

		[SerializeField]
		private TMPro.TMP_Text _displayField;

		// How long to display the message
		[Tooltip("How long to display the message")]
		[SerializeField]
		private float _displayTime = 3f;

		private CoroutineHandle messageRoutine;

		private Tween messageTween;

		void Awake()
		{
			if (!Engine.GameInProgress)
			{
				Messenger.AddListener(LoadEvents.GameLoadComplete, Initialize);
			}
			_displayField.text = "";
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
			messageQueue = new Queue<GameInfoMessage>(5);
			if (messageRoutine.IsRunning)
			{
				Timing.KillCoroutines(messageRoutine);
			}

			messageRoutine = Timing.RunCoroutine(_Update());

			_displayField.color = new Color(0,0,0,0);
		}

		public void DisplayMessage(GameInfoMessage message)
		{
			// Only the message on screen is compared, so an id already waiting in the queue can
			// still be queued again.
			if(displayingMessage && currentMessage.id.Equals(message.id))
			{
				return;
			}
			else
			{
				messageQueue.Enqueue(message);
			}
		}

		public void ClearAllMessages()
		{
			messageQueue.Clear();
		}

		private IEnumerator<float> _Update()
		{
			while (true)
			{
				if (!displayingMessage && messageQueue.Count > 0)
				{
					currentMessage = messageQueue.Dequeue();
					_displayField.text = currentMessage.text;

					messageTween = DOTween.To(() => _displayField.color, x => _displayField.color = x, Color.white, 1)
						.OnComplete(() => 
						{ 
							// The fade-out is started from the fade-in's completion. With the
							// default 3 seconds, a message blocks the next one for about five
							// seconds.
							DOTween.To(() => _displayField.color, x => _displayField.color = x, new Color(0, 0, 0, 0), 1).SetDelay(_displayTime)
								.OnComplete(() => 
								{ 
									displayingMessage = false;
									_displayField.text = "";
								});
						});

					displayingMessage = true;
				}

				yield return Timing.WaitForOneFrame;
			}
		}
	}
}
