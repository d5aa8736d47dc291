/// <summary>
/// Generates a new GUID string per instance; the id getter is read-only.
/// </summary>
[System.Serializable]
public class SerializedID 
{
	public string id
	{
		get
		{
			return _id;
		}
	}

	[UnityEngine.SerializeField]
	private string _id = System.Guid.NewGuid().ToString();
}
