/*
 * Saves the private keyPickups list of a KeyInventory component. On load it reads a List of
 * KeyPickup and assigns it to that field on the existing component. Stored properties with any
 * other name are skipped, so extra data does not stop the load.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"keyPickups"})]
    public class ES3Type_KeyInventory : ES3ComponentType
    {
        public static ES3Type Instance = null;

        public ES3Type_KeyInventory() : base(typeof(GALRANIA.Items.KeyInventory))
        {Instance = this;}

        protected override void WriteComponent(object obj, ES3Writer writer)
        {
            var instance = (GALRANIA.Items.KeyInventory)obj;
            
            writer.WritePrivateField("keyPickups", instance);
        }

        protected override void ReadComponent<T>(ES3Reader reader, object obj)
        {
            var instance = (GALRANIA.Items.KeyInventory)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "keyPickups":
						reader.SetPrivateField("keyPickups", reader.Read<System.Collections.Generic.List<GALRANIA.Items.KeyPickup>>(), instance);
						break;
					default:
						reader.Skip();
						break;
                }
            }
        }
    }

    public class ES3Type_KeyInventoryArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// Takes the element type from ES3Type_KeyInventory.Instance, which stays null until that
        /// class has been constructed.
        /// </summary>
        public ES3Type_KeyInventoryArray() : base(typeof(GALRANIA.Items.KeyInventory[]), ES3Type_KeyInventory.Instance)
        {
            Instance = this;
        }
    }
}
