/*
 * Saves and restores three private fields of an EquippableItem scriptable object: the
 * _equipmentType value and the baseID and _instanceID strings. The writer emits them by field name
 * in that order. The reader walks whatever names were stored and sets each one onto the existing
 * instance with the matching type.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"_equipmentType", "baseID", "_instanceID"})]
    public class ES3Type_EquippableItem : ES3ScriptableObjectType
    {
        public static ES3Type Instance = null;

        public ES3Type_EquippableItem() : base(typeof(GALRANIA.Items.EquippableItem))
        {Instance = this;}

        protected override void WriteScriptableObject(object obj, ES3Writer writer)
        {
            var instance = (GALRANIA.Items.EquippableItem)obj;
            
            writer.WritePrivateField("_equipmentType", instance);
            writer.WritePrivateField("baseID", instance);
            writer.WritePrivateField("_instanceID", instance);
        }

        protected override void ReadScriptableObject<T>(ES3Reader reader, object obj)
        {
            var instance = (GALRANIA.Items.EquippableItem)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "_equipmentType":
						// _equipmentType is read back as EquipmentType, so the stored value must
						// have come from a field of that type.
						reader.SetPrivateField("_equipmentType", reader.Read<global::EquipmentType>(), instance);
						break;
                    case "baseID":
						reader.SetPrivateField("baseID", reader.Read<System.String>(), instance);
						break;
                    case "_instanceID":
						reader.SetPrivateField("_instanceID", reader.Read<System.String>(), instance);
						break;
					// Any other stored name is skipped and the loop continues with the next one.
					default:
						reader.Skip();
						break;
                }
            }
        }
    }

    public class ES3Type_EquippableItemArray : ES3ArrayType
    {
        public static ES3Type Instance;

        public ES3Type_EquippableItemArray() : base(typeof(GALRANIA.Items.EquippableItem[]), ES3Type_EquippableItem.Instance)
        {
            Instance = this;
        }
    }
}
