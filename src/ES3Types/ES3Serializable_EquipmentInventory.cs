/*
 * Stores only the private maxTrinkets integer of an EquipmentInventory component, so no other
 * state on the component is written. Reading sets that field on the component passed in and skips
 * any other stored property name.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"maxTrinkets"})]
    public class ES3Type_EquipmentInventory : ES3ComponentType
    {
        public static ES3Type Instance = null;

        public ES3Type_EquipmentInventory() : base(typeof(global::EquipmentInventory))
        {Instance = this;}

        protected override void WriteComponent(object obj, ES3Writer writer)
        {
            var instance = (global::EquipmentInventory)obj;
            
            writer.WritePrivateField("maxTrinkets", instance);
        }

        protected override void ReadComponent<T>(ES3Reader reader, object obj)
        {
            var instance = (global::EquipmentInventory)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "maxTrinkets":
						reader.SetPrivateField("maxTrinkets", reader.Read<System.Int32>(), instance);
						break;
					default:
						reader.Skip();
						break;
                }
            }
        }
    }

    public class ES3Type_EquipmentInventoryArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// ES3Type_EquipmentInventory.Instance is null until that type's constructor has run, so it
        /// must be created before this array type for the element type to be set.
        /// </summary>
        public ES3Type_EquipmentInventoryArray() : base(typeof(global::EquipmentInventory[]), ES3Type_EquipmentInventory.Instance)
        {
            Instance = this;
        }
    }
}
