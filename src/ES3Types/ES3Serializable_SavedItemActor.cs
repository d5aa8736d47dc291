/*
 * Saves a SavedItemActor record, which holds an item's save data with a dimension id, position,
 * rotation and event id, using its public fields rather than private field access. It derives from
 * the base ES3Type, writes each property with an explicit ES3 type where one is given, and builds
 * a fresh instance on read. The read loops over property names until the reader returns null.
 */
namespace ES3Types
{
    /// <summary>
    /// Preserve keeps Unity's managed code stripping from removing this type.
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    [ES3PropertiesAttribute(new string[] {"owningDimensionId", "itemData", "position", "rotation", "itemEventId"})]
    public class ES3Type_SavedItemActor : ES3Type
    {
        public static ES3Type Instance = null;

        public ES3Type_SavedItemActor() : base(typeof(GALRANIA.Items.SavedItemActor))
        {Instance = this;}

        public override void Write(object obj, ES3Writer writer)
        {
            var instance = (GALRANIA.Items.SavedItemActor)obj;
            
            writer.WriteProperty("owningDimensionId", instance.owningDimensionId, ES3Type_string.Instance);
            // itemData is written without an explicit ES3 type, so the writer resolves its type
            // itself. The other four properties name their type.
            writer.WriteProperty("itemData", instance.itemData);
            writer.WriteProperty("position", instance.position, ES3Type_Vector3.Instance);
            writer.WriteProperty("rotation", instance.rotation, ES3Type_Quaternion.Instance);
            writer.WriteProperty("itemEventId", instance.itemEventId, ES3Type_string.Instance);
        }

        public override object Read<T>(ES3Reader reader)
        {
            var instance = new GALRANIA.Items.SavedItemActor();
            string propertyName;
            // ReadPropertyName returns null once the object's properties are used up, which ends
            // the loop. Fields whose names never appear keep the values set by the parameterless
            // constructor.
            while((propertyName = reader.ReadPropertyName()) != null)
            {
                switch(propertyName)
                {
                    case "owningDimensionId":
                        instance.owningDimensionId = reader.Read<System.String>(ES3Type_string.Instance);
                        break;
                    case "itemData":
                        instance.itemData = reader.Read<GALRANIA.Items.Item.SaveData>();
                        break;
                    case "position":
                        instance.position = reader.Read<UnityEngine.Vector3>(ES3Type_Vector3.Instance);
                        break;
                    case "rotation":
                        instance.rotation = reader.Read<UnityEngine.Quaternion>(ES3Type_Quaternion.Instance);
                        break;
                    case "itemEventId":
                        instance.itemEventId = reader.Read<System.String>(ES3Type_string.Instance);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }
            return instance;
        }
    }

    public class ES3Type_SavedItemActorArray : ES3ArrayType
    {
        public static ES3Type Instance;

        public ES3Type_SavedItemActorArray() : base(typeof(GALRANIA.Items.SavedItemActor[]), ES3Type_SavedItemActor.Instance)
        {
            Instance = this;
        }
    }
}
