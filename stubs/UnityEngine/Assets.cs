// Part of a plain stand-in of the Unity engine: TextAsset and ScriptableObject.
using System;
using System.Text;

namespace UnityEngine
{
	/// <summary>A text file loaded through Resources.</summary>
	public class TextAsset : Object
	{
		readonly byte[] mBytes;

		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
		{
		}

		internal TextAsset(byte[] bytes)
		{
			mBytes = bytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(mBytes); }
		}

		public byte[] bytes
		{
			get { return mBytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	/// <summary>A data asset; loaded through Resources from a JSON file that names its type.</summary>
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
