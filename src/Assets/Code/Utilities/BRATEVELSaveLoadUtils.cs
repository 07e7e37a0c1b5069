using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps the profiles on the device, in PlayerPrefs, encrypted: the list of profile names under
/// PROFILE_LIST, the last active user under LAST_ACTIVE_USER and each profile's JSON under its user name.
/// Encryption: the UTF-8 text XORed with a fixed key, then Base64.
/// </summary>
public class BRATEVELSaveLoadUtils
{
	private const string KEY = "BRATEVEL-DragRacerWorld";

	private static BRATEVELSaveLoadUtils instance = new BRATEVELSaveLoadUtils();

	public static BRATEVELSaveLoadUtils Instance
	{
		get
		{
			return instance;
		}
	}

	public static string Encrypt(string plainText)
	{
		return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(plainText)));
	}

	public static string Decrypt(string encryptedText)
	{
		return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(encryptedText.Trim())));
	}

	private static byte[] Xor(byte[] data)
	{
		byte[] key = Encoding.UTF8.GetBytes(KEY);
		for (int i = 0; i < data.Length; i++)
		{
			data[i] ^= key[i % key.Length];
		}
		return data;
	}

	public void SaveEncryptedField(string key, string value)
	{
		PlayerPrefs.SetString(key, Encrypt(value));
		PlayerPrefs.Save();
	}

	public string LoadEncryptedField(string key, string defaultValue)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return defaultValue;
		}
		return Decrypt(PlayerPrefs.GetString(key));
	}

	/// <summary>
	/// Saves the profile and the list of all profile names, and makes the profile the last active user.
	/// </summary>
	public void Save(BRATEVELOnlineGameProfile profile, ArrayList profiles)
	{
		JSONObject names = new JSONObject(JSONObject.Type.ARRAY);
		foreach (BRATEVELOnlineGameProfile p in profiles)
		{
			JSONObject name = new JSONObject(JSONObject.Type.OBJECT);
			name.AddField(BRATEVELOnlineProtocol.USERNAME_PARAM, p.UserName);
			names.Add(name);
		}
		JSONObject profileList = new JSONObject(JSONObject.Type.OBJECT);
		profileList.AddField(BRATEVELOnlineProtocol.PROFILE_LIST, names);

		SaveEncryptedField(BRATEVELOnlineProtocol.PROFILE_LIST, profileList.ToString());
		SaveEncryptedField(profile.UserName, profile.SerializeProfileToJSON());
		SaveEncryptedField(BRATEVELOnlineProtocol.LAST_ACTIVE_USER, profile.UserName);
	}

	/// <summary>
	/// Saves the time until the next fuel recharge.
	/// </summary>
	public void SaveFuelTime(double seconds)
	{
		SaveEncryptedField(DRWProtocol.FUEL_SCHEDULE_DIFF, TimeSpan.FromSeconds(seconds).ToString());
	}
}
