/*
 * Persists an ItemInventory component's private items list and its maxItems cap by field name. On
 * load, items is read as a List of InventoryItem, and that list replaces the field's current
 * reference. maxItems is set as an int, and unrecognized stored names are skipped.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"items", "maxItems"})]
    public class ES3Type_ItemInventory : ES3ComponentType
    {
        public static ES3Type Instance = null;

        public ES3Type_ItemInventory() : base(typeof(GALRANIA.Items.ItemInventory))
        {Instance = this;}

        protected override void WriteComponent(object obj, ES3Writer writer)
        {
            var instance = (GALRANIA.Items.ItemInventory)obj;
            
            writer.WritePrivateField("items", instance);
            writer.WritePrivateField("maxItems", instance);
        }

        protected override void ReadComponent<T>(ES3Reader reader, object obj)
        {
            var instance = (GALRANIA.Items.ItemInventory)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "items":
						// How each InventoryItem element is encoded is left to the ES3 type the
						// reader resolves for it. This class only places the resulting list in the
						// field.
						reader.SetPrivateField("items", reader.Read<System.Collections.Generic.List<GALRANIA.Items.InventoryItem>>(), instance);
						break;
                    case "maxItems":
						reader.SetPrivateField("maxItems", reader.Read<System.Int32>(), instance);
						break;
					default:
						reader.Skip();
						break;
                }
            }
        }
    }

    public class ES3Type_ItemInventoryArray : ES3ArrayType
    {
        public static ES3Type Instance;

        public ES3Type_ItemInventoryArray() : base(typeof(GALRANIA.Items.ItemInventory[]), ES3Type_ItemInventory.Instance)
        {
            Instance = this;
        }
    }
}
