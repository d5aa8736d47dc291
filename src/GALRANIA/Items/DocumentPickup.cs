using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.Items
{
    /// <summary>
    /// An in-game pickupable note.
    /// </summary>
    public class DocumentPickup : Item
    {
        [SerializeField]
        [FormerlySerializedAs("noteImage")]
        private Sprite _noteImage;//An optional image. Game is FPS so we can'thave TOO many pics..

        [SerializeField]
        [FormerlySerializedAs("noteTitle")]
        private string _noteTitle;//An explicit title, should generally be the same as the editorName but up to globalization if these are translatable.

        [SerializeField]
        [FormerlySerializedAs("_defaultNoteText")]
        private TextAsset _documentText;//The default note text. For the sake of future save versions I present this to you: NEVER USE TEXT STRUCTS FOR GAME DATA!!!! You will come to regret it! Note text!

        [SerializeField]
        [FormerlySerializedAs("noteType")]
        private NoteType _noteType;//What type of note this is. Globalization constraint, remember! 

        public Sprite noteImage 
            => _noteImage;

        public string noteTitle 
            => _noteTitle;

        public TextAsset documentText => _documentText;
        
        public NoteType noteType 
            => _noteType;

        /// <summary>
        /// A document with no text asset gives an empty string rather than null.
        /// </summary>
        public string noteText => documentText ? documentText.text : "";
        
        public override void OnCreate()
        {
            base.OnCreate();
            //Set type specific properties!
            _pickupAudio = "event:/[Global]/Items/Pickup/ITEM Pickup Document";
        }

        public override bool OnPickup()
        {
            Debug.Log("Picking up note: " + editorName);
            //To be called when the player collides with a physical instance with this item type on the field.
            GameServices.ui.hud.itemDisplay.CreateItemMessage(itemName, MessageIcon());
            // The document goes to the codex, not to the capped inventory, so it never uses one of
            // the 12 slots.
            Engine.player.codex.AddNote(this);
            return true;//Tell the pickup item it's okay to delete. 
        }

        public override string ItemTypeLabel()
        {
            return "Document";
        }

        protected override void HandleLoad(Item defaultItem)
        {
            base.HandleLoad(defaultItem);
            DocumentPickup defPickup = defaultItem as DocumentPickup;
            // Text, image, title and type always come from the template, so edits to the template
            // show up in loaded saves.
            _documentText = defPickup._documentText;
            _noteImage = defPickup._noteImage;
            _noteTitle = defPickup._noteTitle;
            _noteType = defPickup._noteType;
        }
    }
}
