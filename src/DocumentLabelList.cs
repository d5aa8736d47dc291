/*
 * Animates a list of document labels, growing or shrinking each label's LayoutElement minHeight a
 * little every time HandleLabels is called. OnAwake must run before anything else because it
 * creates the list. SwitchLabelVisibility flips the direction and starts the animation.
 * HandleLabels then steps it using Time.deltaTime until a label reaches its end height. OnDisable
 * destroys every label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class DocumentLabelList
{
    public int labelHeight = 50;

    /// <summary>
    /// Growth rate in layout units per second: at 150 and 60 fps each frame adds 2.5, so a label
    /// reaches the default 50 in about 20 frames.
    /// </summary>
    public float labelSpeed = 150f;

    public RectTransform labelSpace;

    private List<GameObject> labels;

    private bool showLabels;

    /// <summary>
    /// True means the animation has finished and HandleLabels does nothing; false means labels are
    /// still moving.
    /// </summary>
    private bool shouldModifyLabels;

    public int count
    {
        get
        {
            return labels.Count;
        }
    }

    public void OnAwake()
    {
        showLabels = true;
        // Starts as finished, so nothing animates until the first SwitchLabelVisibility call.
        shouldModifyLabels = true;
        labels = new List<GameObject>();
    }

    public void SwitchLabelVisibility()
    {
        showLabels = !showLabels;
        shouldModifyLabels = false;
    }

    public void HandleLabels()
    {
        if (!shouldModifyLabels)
        {
            if (showLabels)
            {
                // The label space must be active again before the labels grow, because hiding
                // deactivates it.
                if (!labelSpace.gameObject.activeInHierarchy)
                {
                    labelSpace.gameObject.SetActive(true);
                }

                for (int i = 0; i < labels.Count; i++)
                {
                    LayoutElement labelLayout = labels[i].GetComponent<LayoutElement>();
                    
                    if (labelLayout.minHeight < labelHeight)
                    {
                        labelLayout.minHeight += Time.deltaTime * labelSpeed;
                        // A label's Image is only drawn once the label is taller than 15, and it
                        // is turned off again below 15 while shrinking, so that very short labels
                        // are not drawn.
                        if (labelLayout.minHeight > 15)
                        {
                            labelLayout.GetComponent<Image>().enabled = true;
                        }
                    }
                    else
                    {
                        labelLayout.minHeight = labelHeight;
                        // The first label to reach full height clamps itself and marks the
                        // animation done; the other labels still get this frame's step, and the
                        // next call stops.
                        shouldModifyLabels = true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < labels.Count; i++)
                {
                    LayoutElement labelLayout = labels[i].GetComponent<LayoutElement>();

                    if (labelLayout.minHeight > 0)
                    {
                        labelLayout.minHeight -= Time.deltaTime * labelSpeed;

                        if (labelLayout.minHeight < 15)
                        {
                            labelLayout.GetComponent<Image>().enabled = false;
                        }
                    }
                    else
                    {
                        labelLayout.minHeight = 0;
                        shouldModifyLabels = true;
                    }
                }

                // The label space is deactivated only after a label has shrunk to 0 and marked the
                // animation done.
                if (shouldModifyLabels && labelSpace.gameObject.activeInHierarchy)
                {
                    labelSpace.gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnDisable()
    {
        // Destroys each label GameObject and then empties the list, so labels added later start
        // from a clean list.
        for (int i = labels.Count - 1; i >= 0; i--)
        {
            GameObject.Destroy(labels[i].gameObject);
        }

        labels.Clear();
    }

    public void AddDocument(GameObject labelPrefab)
    {
        labels.Add(labelPrefab);

        // Passing false for worldPositionStays keeps the label's local layout values under the
        // label space.
        labelPrefab.transform.SetParent(labelSpace, false);

        // Forces the layout group to place the new label this frame instead of at the next layout
        // pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(labelSpace);
    }
}
