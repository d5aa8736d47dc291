/*
 * Holds the item templates together with the ingredient, resource and complex-effect databases.
 * Lookups by name or ID never return a template itself: CloneObject instantiates it, then calls
 * Initialize and OnInstantiate on the copy. AddPickup gives each new template a fresh GUID as its
 * base ID, and the inventory and complex-effect code match items on that ID. A pair of methods
 * writes the whole asset to a binary file with Odin serialization and reads it back.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sirenix.Serialization;
using UnityEngine;

namespace GALRANIA.Items
{
    /// <summary>
    /// The game's primary item database. It's an asset that a bunch of other scripts reference.
    /// </summary>
    public class ItemDatabase : SerializedScriptableObject
    {
        /// <summary>
        /// Lookup methods return clones, but PickupTemplates exposes this live list, so changes
        /// made through it alter the database.
        /// </summary>
        [SerializeField, FilterSearch]
        private List<Item> baseTemplates;

        [SerializeField]
        private IngredientDatabase _ingredientDatabase;

        public List<Item> PickupTemplates
        {
            get { return baseTemplates; }
        }

        public IngredientDatabase ingredientDatabase
        {
            get { return _ingredientDatabase; }
        }

        /// <summary>
        /// Reads through _ingredientDatabase on every access, so that reference must be assigned.
        /// </summary>
        public List<Ingredient> ingredients
        {
            get { return _ingredientDatabase.ingredients; }
        }

        [SerializeField]
        private ResourceDatabase _resourceDatabase;

        /// <summary>
        /// GetResourceTypes is called on every read; cache the result if it is needed in a loop.
        /// </summary>
        public List<ResourceType> resourceTypes
        {
            get { return _resourceDatabase.GetResourceTypes(); }
        }

        [SerializeField]
        private ComplexEffectDatabase _complexEffectDatabase;

        public ComplexEffectDatabase complexEffectDatabase
        {
            get { return _complexEffectDatabase; }
        }

        public List<ComplexEffect> complexEffects
        {
            get { return _complexEffectDatabase.complexEffects; }
        }
        #region Bytecode Serializer Testing
        /// <summary>
        /// Writes a binary snapshot of this asset to Temp/items.dat under the persistent data path;
        /// CreateDirectory does nothing if the folder already exists.
        /// </summary>
        public void SerializeToFile()
        {
            byte[] bytes = SerializationUtility.SerializeValue(this, DataFormat.Binary);
            string folderPath = Application.persistentDataPath + "/Temp/";
            Directory.CreateDirectory(folderPath);
            File.WriteAllBytes(folderPath + "items.dat", bytes);
        }

        /// <summary>
        /// Reads the same file that SerializeToFile writes and copies only the four data fields
        /// onto this instance; File.ReadAllBytes throws if the file does not exist.
        /// </summary>
        public void DeserializeFromFile()
        {
            var bytes = File.ReadAllBytes(Application.persistentDataPath + "/Temp/items.dat");
            var temp = SerializationUtility.DeserializeValue<ItemDatabase>(bytes, DataFormat.Binary);
            baseTemplates = temp.baseTemplates;
            _ingredientDatabase = temp._ingredientDatabase;
            _resourceDatabase = temp._resourceDatabase;
            _complexEffectDatabase = temp._complexEffectDatabase;
        }
        #endregion

        /// <summary>
        /// Makes sure the template list exists so that AddPickup and the lookups never see null on
        /// a newly made asset.
        /// </summary>
        private void OnEnable()
        {
            Debug.LogWarning("Enabling Pickup Database!");
            if (baseTemplates == null)
            {
                Debug.Log("Base templates are null. Recreating.");
                baseTemplates = new List<Item>();
            }
        }

        /// <summary>
        /// Add a new pickup to the database.
        /// </summary>
        public void AddPickup(Item pickup)
        {
            pickup.BaseID = Guid.NewGuid().ToString();
            Debug.Log("Adding pickup " + pickup + " to database with id " + pickup.BaseID);
            baseTemplates.Add(pickup);
            pickup.OnCreate();
        }

        /// <summary>
        /// Removes a pickup from the database.
        /// </summary>
        public bool RemovePickup(Item pickup)
        {
            baseTemplates.Remove(pickup);
            return true;
        }

        /// <summary>
        /// Returns a pickup with name 'name'.
        /// </summary>
        public Item GetPickupByName(string name)
        {
            Debug.Log("Trying to find pickup: " + name);
            for (int i = 0; i < baseTemplates.Count; i++)
            {
                if (baseTemplates[i].editorName.Equals(name))
                {
                    Debug.Log("Pickup " + name + " found.");
                    return CloneObject(baseTemplates[i]);
                }
            }
            Debug.Log("No pickup found with name: " + name);
            return null;
        }

        /// <summary>
        /// HasItem uses the same ID match without cloning, so it shows whether this lookup will
        /// find a template.
        /// </summary>
        public Item GetItem(ItemReference itemReference)
        {
            return CloneObject(baseTemplates.FirstOrDefault(x => x.BaseID.Equals(itemReference.ID)));
        }
        
        public bool HasItem(ItemReference itemReference)
        {
            return baseTemplates.FirstOrDefault(x => x.BaseID.Equals(itemReference.ID)) != null;
        }

        /// <summary>
        /// Same as the reference overload, but takes the raw base ID string and uses List.Find.
        /// </summary>
        public Item GetItem(string baseID)
        {
            return CloneObject(baseTemplates.Find(x => x.BaseID.Equals(baseID)));
        }
        
        /// <summary>
        /// Gives the fresh clone the caller's instance ID, so the returned item carries that
        /// identity and not the one the clone started with.
        /// </summary>
        public Item GetItemTemplateWithInstanceId(ItemReference itemReference, string instanceId)
        {
            Item template = GetItem(itemReference);
            template.SetInstanceID(instanceId);
            return template;
        }

        /// <summary>
        /// Clone a pickup from the database on demand.
        /// </summary>
        private Item CloneObject(Item original)
        {
            var item = Instantiate(original);
            item.Initialize();
            item.OnInstantiate();
            return item;
        }

        /// <summary>
        /// Return the names of all pickup database entries as a string array.
        /// </summary>
        public string[] GetPickupNames()
        {
            string[] array = new string[baseTemplates.Count];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = "Name: " + baseTemplates[i].editorName + ", ID: " + baseTemplates[i].BaseID;
            }
            return array;
        }

        /// <summary>
        /// Returns true if a pickup with the given name exists.
        /// </summary>
        public bool FindByName(string name)
        {
            for (int i = 0; i < baseTemplates.Count; i++)
            {
                if (baseTemplates[i].editorName.Equals(name)) // Compare names
                {
                    return true;
                }
            }
            return false;
        }
    }
}
