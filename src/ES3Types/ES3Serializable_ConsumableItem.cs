/*
 * Persists three private fields of a ConsumableItem scriptable object, timesUsed, baseID and
 * _instanceID, by name through WritePrivateField, and reads them back into an existing instance.
 * Reading goes by the property names found in the data, so the order of properties in the data
 * does not matter. A name missing from the data leaves that field as it was.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"timesUsed", "baseID", "_instanceID"})]
    public class ES3Type_ConsumableItem : ES3ScriptableObjectType
    {
        public static ES3Type Instance = null;

        public ES3Type_ConsumableItem() : base(typeof(GALRANIA.Items.ConsumableItem))
        {Instance = this;}

        protected override void WriteScriptableObject(object obj, ES3Writer writer)
        {
            var instance = (GALRANIA.Items.ConsumableItem)obj;
            
            writer.WritePrivateField("timesUsed", instance);
            writer.WritePrivateField("baseID", instance);
            writer.WritePrivateField("_instanceID", instance);
        }

        // Each value is read with its field's type: int for timesUsed, string for the two ids. An
        // unknown name is passed to Skip rather than stopping the load.
        protected override void ReadScriptableObject<T>(ES3Reader reader, object obj)
        {
            var instance = (GALRANIA.Items.ConsumableItem)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "timesUsed":
						reader.SetPrivateField("timesUsed", reader.Read<System.Int32>(), instance);
						break;
                    case "baseID":
						reader.SetPrivateField("baseID", reader.Read<System.String>(), instance);
						break;
                    case "_instanceID":
						reader.SetPrivateField("_instanceID", reader.Read<System.String>(), instance);
						break;
					default:
						reader.Skip();
						break;
                }
            }
        }
    }

    public class ES3Type_ConsumableItemArray : ES3ArrayType
    {
        public static ES3Type Instance;

        public ES3Type_ConsumableItemArray() : base(typeof(GALRANIA.Items.ConsumableItem[]), ES3Type_ConsumableItem.Instance)
        {
            Instance = this;
        }
    }
}
