/*
 * Persists the state of an SCP1176Effect scriptable object: two float counters, an isActive flag
 * and a SerializedID named complexEffectID. The writer and the read switch cover the same four
 * private field names. Reading assigns each value found in the data to the existing instance, so a
 * field missing from the data keeps its current value.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"currentHealCount", "sicknessCount", "isActive", "complexEffectID"})]
    public class ES3Type_SCP1176Effect : ES3ScriptableObjectType
    {
        public static ES3Type Instance = null;

        public ES3Type_SCP1176Effect() : base(typeof(global::SCP1176Effect))
        {Instance = this;}

        protected override void WriteScriptableObject(object obj, ES3Writer writer)
        {
            var instance = (global::SCP1176Effect)obj;
            
            writer.WritePrivateField("currentHealCount", instance);
            writer.WritePrivateField("sicknessCount", instance);
            writer.WritePrivateField("isActive", instance);
            writer.WritePrivateField("complexEffectID", instance);
        }

        protected override void ReadScriptableObject<T>(ES3Reader reader, object obj)
        {
            var instance = (global::SCP1176Effect)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "currentHealCount":
						reader.SetPrivateField("currentHealCount", reader.Read<System.Single>(), instance);
						break;
                    case "sicknessCount":
						reader.SetPrivateField("sicknessCount", reader.Read<System.Single>(), instance);
						break;
                    case "isActive":
						reader.SetPrivateField("isActive", reader.Read<System.Boolean>(), instance);
						break;
                    case "complexEffectID":
						// complexEffectID is read as a SerializedID, and its encoding is handled
						// by whatever ES3 type the reader finds for that type.
						reader.SetPrivateField("complexEffectID", reader.Read<global::SerializedID>(), instance);
						break;
					default:
						reader.Skip();
						break;
                }
            }
        }
    }

    public class ES3Type_SCP1176EffectArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// The element type is taken from ES3Type_SCP1176Effect.Instance, which is null until that
        /// class is constructed.
        /// </summary>
        public ES3Type_SCP1176EffectArray() : base(typeof(global::SCP1176Effect[]), ES3Type_SCP1176Effect.Instance)
        {
            Instance = this;
        }
    }
}
