/*
 * Saves and loads five private fields of an SCP714Effect scriptable object: the hasBeenWorn,
 * isEquipped and cleanedUp flags, the timeWorn float and the complexEffectID SerializedID. Writes
 * go out in a fixed order, but the read loop matches on each stored name, so the order of
 * properties in the data does not matter.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"hasBeenWorn", "timeWorn", "isEquipped", "cleanedUp", "complexEffectID"})]
    public class ES3Type_SCP714Effect : ES3ScriptableObjectType
    {
        public static ES3Type Instance = null;

        public ES3Type_SCP714Effect() : base(typeof(GALRANIA.Items.SCP714Effect))
        {Instance = this;}

        protected override void WriteScriptableObject(object obj, ES3Writer writer)
        {
            var instance = (GALRANIA.Items.SCP714Effect)obj;
            
            writer.WritePrivateField("hasBeenWorn", instance);
            writer.WritePrivateField("timeWorn", instance);
            writer.WritePrivateField("isEquipped", instance);
            writer.WritePrivateField("cleanedUp", instance);
            writer.WritePrivateField("complexEffectID", instance);
        }

        // Every stored name is handled here. The five known ones set their field with the matching
        // type (bool, float, bool, bool, SerializedID), and any other name is passed to Skip.
        protected override void ReadScriptableObject<T>(ES3Reader reader, object obj)
        {
            var instance = (GALRANIA.Items.SCP714Effect)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "hasBeenWorn":
						reader.SetPrivateField("hasBeenWorn", reader.Read<System.Boolean>(), instance);
						break;
                    case "timeWorn":
						reader.SetPrivateField("timeWorn", reader.Read<System.Single>(), instance);
						break;
                    case "isEquipped":
						reader.SetPrivateField("isEquipped", reader.Read<System.Boolean>(), instance);
						break;
                    case "cleanedUp":
						reader.SetPrivateField("cleanedUp", reader.Read<System.Boolean>(), instance);
						break;
                    case "complexEffectID":
						reader.SetPrivateField("complexEffectID", reader.Read<global::SerializedID>(), instance);
						break;
					default:
						reader.Skip();
						break;
                }
            }
        }
    }

    public class ES3Type_SCP714EffectArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// ES3Type_SCP714Effect.Instance stays null until that type's constructor runs, so it must
        /// be created first for the element type to be set.
        /// </summary>
        public ES3Type_SCP714EffectArray() : base(typeof(GALRANIA.Items.SCP714Effect[]), ES3Type_SCP714Effect.Instance)
        {
            Instance = this;
        }
    }
}
