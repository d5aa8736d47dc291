/*
 * Writes and restores the baseID and _instanceID strings of a PassiveItemData scriptable object,
 * the same pair kept for DocumentPickup. Only those two fields travel through the save. Reading
 * sets them on the instance handed in and skips other names.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"baseID", "_instanceID"})]
    public class ES3Type_PassiveItemData : ES3ScriptableObjectType
    {
        public static ES3Type Instance = null;

        public ES3Type_PassiveItemData() : base(typeof(GALRANIA.Items.PassiveItemData))
        {Instance = this;}

        protected override void WriteScriptableObject(object obj, ES3Writer writer)
        {
            var instance = (GALRANIA.Items.PassiveItemData)obj;
            
            writer.WritePrivateField("baseID", instance);
            writer.WritePrivateField("_instanceID", instance);
        }

        // obj is an existing instance supplied by the caller, so this method fills it rather than
        // creating one. Fields with no stored value are not touched.
        protected override void ReadScriptableObject<T>(ES3Reader reader, object obj)
        {
            var instance = (GALRANIA.Items.PassiveItemData)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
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

    public class ES3Type_PassiveItemDataArray : ES3ArrayType
    {
        public static ES3Type Instance;

        public ES3Type_PassiveItemDataArray() : base(typeof(GALRANIA.Items.PassiveItemData[]), ES3Type_PassiveItemData.Instance)
        {
            Instance = this;
        }
    }
}
