/*
 * Keeps the player's collected documents in a list and rejects any note whose BaseID is already
 * present. Saving turns each note into an Item.SaveData inside a CodexData snapshot, which ES3
 * stores under saveKey; loading reads that snapshot back and replaces the whole list with newly
 * created instances. Awake must run before AddNote, Count or Save, because the list is created
 * there.
 */
using System.Collections.Generic;
using GALRANIA.Items;
using GALRANIA.Utils;
using UnityEngine;

public class Codex : MonoBehaviour, ISaveable
{
    private List<DocumentPickup> collectedNotes;

    public int Count => collectedNotes.Count;

    public const string saveKey = "playerCodex";

    private void Awake()
    {
        collectedNotes = new List<DocumentPickup>();
    }

    public void AddNote(DocumentPickup note)
    {
        // Find returns the first note with the same BaseID, or null; on a match the new note is
        // dropped with a warning, so the list holds at most one note per BaseID.
        if (collectedNotes.Find(x => x.BaseID == note.BaseID))
        {
            Debug.LogWarning("Player already has note, discarding.");
            return;
        }

        Debug.Log("Giving player note : " + note.editorName);
        collectedNotes.Add(note);
    }

    public DocumentPickup GetNote(int index)
    {
        // Returns the element at index, or null when index is negative or past the end, where the
        // list indexer would throw.
        DocumentPickup note = collectedNotes.Find(x => collectedNotes.IndexOf(x) == index);
        if (note != null)
        {
            return note;
        }
        return null;
    }

    public class CodexData
    {
        public List<Item.SaveData> documents;

        public static CodexData Create(Codex codex)
        {
            CodexData data = new CodexData
            {
                documents = GetDataFromInventory(codex.collectedNotes)
            };
            return data;
        }

        private static List<Item.SaveData> GetDataFromInventory(List<DocumentPickup> documents)
        {
            List<Item.SaveData> data = new List<Item.SaveData>(documents.Count);
            for (int i = 0; i < documents.Count; i++)
            {
                data.Add(new Item.SaveData(documents[i]));
            }
            return data;
        }

        private List<DocumentPickup> GetDocumentsFromData(List<Item.SaveData> data)
        {
            List<DocumentPickup> documents = new List<DocumentPickup>(data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                documents.Add(data[i].CreateInstance() as DocumentPickup);
            }
            return documents;
        }

        public void LoadInto(Codex codex)
        {
            // The loaded list replaces the current one outright, so notes added before Load are
            // gone; OnLoad runs only after the whole list is assigned.
            codex.collectedNotes = GetDocumentsFromData(documents);
            for (int i = 0; i < codex.collectedNotes.Count; i++)
            {
                codex.collectedNotes[i].OnLoad();
            }
        }
    }

    public void Save(string saveFile)
    {
        ES3.Save(saveKey, CodexData.Create(this), saveFile);
    }

    public void Load(string saveFile)
    {
        ES3.Load<CodexData>(saveKey, saveFile).LoadInto(this);
    }


}
