/*
 * Asset holding a public list of hint messages, searched linearly either by a reference's ID or by
 * name. List.Find returns the first match, or null when none exists.
 */
using GALRANIA.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "CB/Databases/HintMessageDatabase")]
public class HintMessageDatabase : ScriptableObject
{
    private List<HintMessageData> _hintMessages;
    public List<HintMessageData> hintMessages;

    public HintMessageData GetMessage(HintMessageReference hintMessageReference)
    {
        // IDs are compared with ordinal string equality, so case must match exactly.
        return hintMessages.Find(x => x.id.Equals(hintMessageReference.ID));
    }

    public HintMessageData GetMessageByName(string messageName)
    {
        return hintMessages.Find(x => x.name.Equals(messageName));
    }
}
