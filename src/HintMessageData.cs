/*
 * Serializable hint message holding an id, name, text, icon and priority flag, all read-only
 * through properties. The parameterless constructor gives each instance a fresh GUID id, and the
 * other constructor sets every field from its arguments.
 */
using System;
using UnityEngine;

[Serializable]
public class HintMessageData
{
    [SerializeField]
    private string _id;
    [SerializeField]
    private string _name;
    [SerializeField]
    private string _text;
    [SerializeField]
    private Sprite _icon;
    [SerializeField]
    private bool _messageHasPriority;

    public string id
    {
        get { return _id; }
    }

    public string name
    {
        get { return _name; }
    }

    public string text
    {
        get { return _text; }
    }

    public Sprite icon
    {
        get { return _icon; }
    }

    public bool messageHasPriority
    {
        get { return _messageHasPriority; }
    }

    public HintMessageData() { _id = Guid.NewGuid().ToString(); }
    /// <summary>
    /// Used by KeyReference.KeyMessage to build hints at runtime; priority defaults to false.
    /// </summary>
    public HintMessageData(string hintId, string hintName, string hintText, Sprite hintIcon, bool hasPriority = false)
    {
        _id = hintId;
        _name = hintName;
        _text = hintText;
        _icon = hintIcon;
        _messageHasPriority = hasPriority;
    }
}
