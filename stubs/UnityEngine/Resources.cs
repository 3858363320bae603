// Part of a plain stand-in of the Unity engine: Resources, loading from memory or from the Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Assets by path: first those registered in memory (Register, not Unity's), then files under
	/// &lt;app base dir&gt;/Resources. A .json file whose top-level object has "$type" is a
	/// ScriptableObject of that type; any other file is a TextAsset. Art (textures, clips, fonts,
	/// materials, shaders, sprites, meshes) that is not found is a blank placeholder. Loaded assets
	/// are cached by path.
	/// </summary>
	public static class Resources
	{
		static readonly HashSet<string> sArtTypes = new HashSet<string> { "Texture", "Texture2D", "AudioClip", "Font", "Material", "Shader", "Sprite", "Mesh" };
		static readonly Dictionary<string, Object> sRegistered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

		/// <summary>Makes an in-memory asset (a prefab, a clip, ...) loadable at that path; it wins over files.</summary>
		public static void Register(string path, Object asset)
		{
			sRegistered[path] = asset;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		/// <summary>The asset at the path if it is of that type (for a component type, that component of a prefab), else null.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (!sRegistered.TryGetValue(path, out asset) && (!sCache.TryGetValue(path, out asset) || !systemTypeInstance.IsInstanceOfType(asset)))
			{
				asset = LoadFile(path);
				if (asset == null && sArtTypes.Contains(systemTypeInstance.Name))
				{
					asset = (Object)Activator.CreateInstance(systemTypeInstance);
					asset.name = path.Substring(path.LastIndexOf('/') + 1);
				}
				if (asset != null) sCache[path] = asset;
			}
			if (asset is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance))
				return ((GameObject)asset).GetComponent(systemTypeInstance);
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		static Object LoadFile(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir)) return null;
			string[] found = Directory.GetFiles(dir, Path.GetFileName(file) + ".*");
			if (found.Length == 0) return null;
			byte[] bytes = File.ReadAllBytes(found[0]);
			Object asset = Path.GetExtension(found[0]) == ".json" ? LoadScriptableObject(bytes) : null;
			if (asset == null) asset = new TextAsset(bytes);
			asset.name = Path.GetFileName(file);
			return asset;
		}

		/// <summary>A ScriptableObject from a JSON object with "$type", or null for other JSON.</summary>
		static Object LoadScriptableObject(byte[] bytes)
		{
			using (JsonDocument json = JsonDocument.Parse(bytes))
			{
				JsonElement typeName;
				if (json.RootElement.ValueKind != JsonValueKind.Object || !json.RootElement.TryGetProperty("$type", out typeName)) return null;
				foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type type = assembly.GetType(typeName.GetString());
					if (type == null) continue;
					ScriptableObject asset = ScriptableObject.CreateInstance(type);
					Serialization.Fill(asset, json.RootElement);
					return asset;
				}
				throw new InvalidDataException("Resources: unknown asset type " + typeName.GetString());
			}
		}

		/// <summary>Drops the asset from the cache; the next Load makes it again.</summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> entry in new List<KeyValuePair<string, Object>>(sCache))
				if (ReferenceEquals(entry.Value, assetToUnload)) sCache.Remove(entry.Key);
		}

		/// <summary>Nothing is held that is not in use, so the operation is done at once.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}

		internal static void Reset()
		{
			sRegistered.Clear();
			sCache.Clear();
		}
	}
}
