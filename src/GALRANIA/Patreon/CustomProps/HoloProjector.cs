using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using GALRANIA.Streaming;
using GALRANIA;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace GALRANIA.Patreon.CustomProps 
{
	public class HoloProjector : MonoBehaviour 
	{
		[SerializeField]
		private List<GameObject> _holograms;

		[SerializeField]
		private GameObject _startingHologram;

		[SerializeField]
		private float _displayDuration;

		private int currentIndex;
		float timeLeft;

		void OnEnable() 
		{
			for(int i = 0; i < _holograms.Count; i++)
			{
				if(_holograms[i] != _startingHologram)
				{
					_holograms[i].SetActive(false);
				}
			}
			timeLeft = _displayDuration;
		}

		void Update()
		{
			if(timeLeft <= 0)
			{
				timeLeft = _displayDuration;
				_holograms[currentIndex].SetActive(false);
				currentIndex = currentIndex == _holograms.Count - 1 ? 0 : currentIndex + 1;
				_holograms[currentIndex].SetActive(true);
				return;
			}

			timeLeft -= Time.deltaTime;
		}
	}
}
