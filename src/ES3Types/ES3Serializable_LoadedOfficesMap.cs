/*
 * Serializes a plain LoadedOfficesMap object, made of a room id string and a list of office id
 * strings, by writing and setting its private fields. Unlike the component and asset types here,
 * it can also create the instance itself. The parameterless ReadObject builds one with null
 * arguments and then fills it through the field-by-field overload.
 */
namespace ES3Types
{
    [ES3PropertiesAttribute(new string[] {"_roomId", "_officeIds"})]
    public class ES3Type_LoadedOfficesMap : ES3ObjectType
    {
        public static ES3Type Instance = null;

        public ES3Type_LoadedOfficesMap() : base(typeof(global::LoadedOfficesMap))
        {Instance = this;}

        protected override void WriteObject(object obj, ES3Writer writer)
        {
            var instance = (global::LoadedOfficesMap)obj;
            
            writer.WritePrivateField("_roomId", instance);
            writer.WritePrivateField("_officeIds", instance);
        }

        protected override void ReadObject<T>(ES3Reader reader, object obj)
        {
            var instance = (global::LoadedOfficesMap)obj;
            foreach(string propertyName in reader.Properties)
            {
                switch(propertyName)
                {
                    case "_roomId":
						reader.SetPrivateField("_roomId", reader.Read<System.String>(), instance);
						break;
                    case "_officeIds":
						reader.SetPrivateField("_officeIds", reader.Read<System.Collections.Generic.List<System.String>>(), instance);
						break;
					default:
						reader.Skip();
						break;
                }
            }
        }

        // Both constructor arguments are null. A stored _roomId or _officeIds then overwrites the
        // matching field, and one absent from the data keeps whatever the constructor assigned
        // from those nulls.
        protected override object ReadObject<T>(ES3Reader reader)
        {
            var instance = new global::LoadedOfficesMap(null, null);
            ReadObject<T>(reader, instance);
            return instance;
        }
    }

    public class ES3Type_LoadedOfficesMapArray : ES3ArrayType
    {
        public static ES3Type Instance;

        public ES3Type_LoadedOfficesMapArray() : base(typeof(global::LoadedOfficesMap[]), ES3Type_LoadedOfficesMap.Instance)
        {
            Instance = this;
        }
    }
}
