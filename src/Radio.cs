/*
 * Plays a conversation when something enters its trigger. The first play is saved under a key, so
 * it stays recorded across loads. A repeatable radio can play again once more than
 * _timeBetweenPlays seconds have passed since its last play in this session.
 */
using GALRANIA.Audio;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using UnityEngine;

[System.Serializable]
public class RadioData
{
    public bool hasPlayed;
}

[RequireComponent(typeof(SerializedIDComponent))]
public class Radio : SimpleStreamableObject
{
    [SerializeField] private SerializedIDComponent _id;
    [SerializeField] private SoundEventData _conversation;
    [SerializeField] private EventTrigger _trigger;
    [SerializeField] private bool _isRepeatable;
    [SerializeField] private float _timeBetweenPlays = 60f;

    private float lastPlayTime;
    private bool hasPlayed;

    private string saveKey => "Radio_ " + _id.id;

    private void Reset()
    {
        _id = Utilities.FindOrCreateComponent<SerializedIDComponent>(gameObject);
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        // With no saved record this returns null, and hasPlayed keeps its current value.
        RadioData radioData = GameServices.gameSaver.cachedFile.Load<RadioData>(saveKey, null);

        if (radioData != null)
        {
            hasPlayed = radioData.hasPlayed;
        }

        _trigger.onEnterTrigger += OnEnterRange;
    }

    void OnEnterRange(Collider collider)
    {
        // Example: repeatable with 60 seconds, last played at time 100. An entry at 150 is ignored
        // and one at 161 plays. lastPlayTime starts at 0, so a radio restored as played can replay
        // once game time passes 60.
        if (!hasPlayed || (_isRepeatable && Time.time - lastPlayTime > _timeBetweenPlays))
        {
            if(!hasPlayed)
            {
                hasPlayed = true;
                // Only the first play writes to the save.
                GameServices.gameSaver.cachedFile.Save(saveKey, new RadioData() { hasPlayed = true});
            }

            lastPlayTime = Time.time;
            _conversation.Play(gameObject);
        }
    }

    public override void OnStreamableDisable()
    {
        // Removes the handler added in OnStreamableEnable.
        _trigger.onEnterTrigger -= OnEnterRange;
    }
}
