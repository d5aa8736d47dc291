/*
 * Saves a Player component's private _health float and restores it onto the existing component. No
 * other Player state is written.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"_health"})]
    public class ES3Type_Player : ES3ComponentType
    {
        public static ES3Type Instance = null;

        public ES3Type_Player() : base(typeof(global::Player))
        {Instance = this;}

        protected override void WriteComponent(object obj, ES3Writer writer)
        {
            var instance = (global::Player)obj;
            
            writer.WritePrivateField("_health", instance);
        }

        protected override void ReadComponent<T>(ES3Reader reader, object obj)
        {
            var instance = (global::Player)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "_health":
						// _health is read as a float. A save without this property leaves the
						// component's current health unchanged.
						reader.SetPrivateField("_health", reader.Read<System.Single>(), instance);
						break;
					default:
						reader.Skip();
						break;
                }
            }
        }
    }

    public class ES3Type_PlayerArray : ES3ArrayType
    {
        public static ES3Type Instance;

        /// <summary>
        /// ES3Type_Player.Instance must already be constructed, or this array type receives null as
        /// its element type.
        /// </summary>
        public ES3Type_PlayerArray() : base(typeof(global::Player[]), ES3Type_Player.Instance)
        {
            Instance = this;
        }
    }
}
