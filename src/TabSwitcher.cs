using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// Shows one tab at a time from a name-to-object map; the default tab is shown the first time the
/// object is enabled.
/// </summary>
public class TabSwitcher : SerializedMonoBehaviour
{


	[OdinSerialize] Dictionary<string, GameObject> tabDictionary;

	GameObject currentTab = null;
	[SerializeField] GameObject defaultTab = null;

	// Use this for initialization
	void Awake()
	{
		//disable all of them
		foreach (var item in tabDictionary)
		{
			item.Value.SetActive(false);
		}
	}

    private void OnEnable()
    {
        // The current tab is kept across disable and enable, so reopening returns to the last tab.
        if (currentTab == null)
        {
	        currentTab = defaultTab;
	        currentTab.SetActive(true);
        }
    }

	//just for use in buttons, so you can enter the tab name as a string in the inspector.
	public void SwitchTab(string tab)
	{
		// An unknown name throws KeyNotFoundException from the dictionary.
		SwitchToTab(tabDictionary[tab]);
	}

	void SwitchToTab(GameObject newTab)
	{
		if (currentTab != newTab)
		{
			currentTab.SetActive(false);
			currentTab = newTab;
			currentTab.SetActive(true);
		}


	}
}
