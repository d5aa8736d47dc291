/*
 * Saves and loads the two identifying string fields of a DocumentPickup scriptable object, baseID
 * and _instanceID. It writes them as private fields and sets them back by name on an instance the
 * caller already holds.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"baseID", "_instanceID"})]
    public class ES3Type_DocumentPickup : ES3ScriptableObjectType
    {
        public static ES3Type Instance = null;

        public ES3Type_DocumentPickup() : base(typeof(GALRANIA.Items.DocumentPickup))
        {Instance = this;}

        protected override void WriteScriptableObject(object obj, ES3Writer writer)
        {
            var instance = (GALRANIA.Items.DocumentPickup)obj;
            
            writer.WritePrivateField("baseID", instance);
            writer.WritePrivateField("_instanceID", instance);
        }

        // Each string key must match the private field's name exactly, since the value is set on
        // the field with that name. Any stored name not listed here is skipped.
        protected override void ReadScriptableObject<T>(ES3Reader reader, object obj)
        {
            var instance = (GALRANIA.Items.DocumentPickup)obj;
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

    public class ES3Type_DocumentPickupArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// The element type comes from ES3Type_DocumentPickup.Instance, which is null until that
        /// class has been constructed.
        /// </summary>
        public ES3Type_DocumentPickupArray() : base(typeof(GALRANIA.Items.DocumentPickup[]), ES3Type_DocumentPickup.Instance)
        {
            Instance = this;
        }
    }
}
