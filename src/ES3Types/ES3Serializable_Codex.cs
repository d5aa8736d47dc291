/*
 * Saves and restores the private collectedNotes list of a Codex component by field name. Writing
 * emits that one field. Reading walks the stored property names, sets the field from a List of
 * DocumentPickup and skips any other name.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"collectedNotes"})]
    public class ES3Type_Codex : ES3ComponentType
    {
        public static ES3Type Instance = null;

        public ES3Type_Codex() : base(typeof(global::Codex))
        {Instance = this;}

        protected override void WriteComponent(object obj, ES3Writer writer)
        {
            var instance = (global::Codex)obj;
            
            writer.WritePrivateField("collectedNotes", instance);
        }

        protected override void ReadComponent<T>(ES3Reader reader, object obj)
        {
            var instance = (global::Codex)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "collectedNotes":
						reader.SetPrivateField("collectedNotes", reader.Read<System.Collections.Generic.List<GALRANIA.Items.DocumentPickup>>(), instance);
						break;
					default:
						reader.Skip();
						break;
                }
            }
        }
    }

    public class ES3Type_CodexArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// ES3Type_Codex.Instance stays null until that class's constructor has run, so it must be
        /// created before this array type for the element type to be set.
        /// </summary>
        public ES3Type_CodexArray() : base(typeof(global::Codex[]), ES3Type_Codex.Instance)
        {
            Instance = this;
        }
    }
}
