/*
 * Wraps Unity PlayerPrefs so that stored keys are MD5 hashes of the given key and stored values
 * are strings encrypted with a caller-supplied password through DESEncryption. The typed setters
 * convert values with ToString and go through SetString. The typed getters check HasKey, decrypt
 * with GetString and parse the resulting text. Reads and writes of a key must pass the same
 * password.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public static class SecurePlayerPrefs {

	public static void SetString (string key, string value, string password) {
		DESEncryption DES = new DESEncryption();
		string _key = GenerateMD5(key);
		string _crypt = DES.Encrypt(value, password);
		PlayerPrefs.SetString(_key, _crypt);
	}

	public static string GetString (string key, string password) {
		string _key = GenerateMD5(key);
		if (PlayerPrefs.HasKey(_key)) {
			DESEncryption DES = new DESEncryption();
			string _crypt = PlayerPrefs.GetString(_key);
			string _decrypt;
			DES.TryDecrypt(_crypt, password, out _decrypt);
			return _decrypt;
		} else {
			//Next line is included in order to avoid TryDecrypt error when called with an empty string
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Unlike the two-argument overload, a missing key yields the caller's default instead of an
	/// empty string.
	/// </summary>
	public static string GetString (string key, string defaultValue, string password) {
		if (HasKey(key)) {
			return GetString(key, password);
		} else {
			return defaultValue;
		}
	}

	public static void SetFloat (string key, float value, string password) {
		SetString(key, value.ToString(), password);
	}

	public static void SetInt (string key, int value, string password) {
		SetString(key, value.ToString(), password);
	}

	public static void SetBool( string key, bool value, string password) {
		SetString(key, value.ToString(), password);
	}
	
	public static float GetFloat (string key, float defaultValue, string password) {
		if (HasKey(key)) {
			float _value = 0.0f;
			float.TryParse(GetString(key, password), out _value);
			return _value;
		} else {
			return defaultValue;
		}
	}

	/// <summary>
	/// A missing key returns the default. A key that exists but whose decrypted text does not parse
	/// returns 0, since TryParse sets its out value to zero on failure; GetFloat behaves the same
	/// way, and GetBool returns false.
	/// </summary>
	public static int GetInt (string key, int defaultValue, string password) {
		if (HasKey(key)) {
			int _value = 0;
			int.TryParse(GetString(key, password), out _value);
			return _value;
		} else {
			return defaultValue;
		}
	}
	
	public static bool GetBool (string key, bool defaultValue, string password) {
		if (HasKey(key)) {
			bool _value = false;
			bool.TryParse(GetString(key, password), out _value);
			return _value;
		} else {
			return defaultValue;
		}
	}

	/// <summary>
	/// Takes the plain key and hashes it, so callers never handle the stored MD5 form.
	/// </summary>
	public static bool HasKey (string key) {
		string _key = GenerateMD5(key);
		bool _hasKey = PlayerPrefs.HasKey(_key);
		return _hasKey;
	}

	public static void DeleteKey (string key) {
		string _key = GenerateMD5(key);
		PlayerPrefs.DeleteKey(_key);
	}

	// Generate a hash for a given text
	private static string GenerateMD5 (string text) {
		// Each of the 16 hash bytes becomes two uppercase hex digits, giving a 32-character key; a
		// byte of 10 becomes "0A".
		MD5 md5 = MD5.Create();
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		byte[] hash = md5.ComputeHash(bytes);
		StringBuilder stringBuilder = new StringBuilder();
		foreach (byte b in hash) {
			stringBuilder.Append(b.ToString("X2"));
		}
		return stringBuilder.ToString();
	}
}
