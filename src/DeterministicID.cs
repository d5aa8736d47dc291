/*
 * Holds a string ID that Seed replaces by hashing the text form of a UnityEngine.Random float with
 * MD5 and formatting the 16-byte hash as a GUID string.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

[Serializable]
public class DeterministicID
{
	private string _id;

	public string id { get { return _id; } }

	/// <summary>
	/// Changes the ID to a new one.
	/// </summary>
	public void Seed()
	{
		string randomString = UnityEngine.Random.value.ToString();

		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(randomString));
			Guid guid = new Guid(hash);
			_id = guid.ToString();
		}
	}
}
