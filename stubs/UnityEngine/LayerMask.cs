// Part of a plain stand-in of the Unity engine: LayerMask and the game's layer names.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A bit mask of layers. Layer names: Default 0, TransparentFX 1, Ignore Raycast 2, Water 4,
	/// UI 5, Character 8, Rope 9, Field 10.
	/// </summary>
	[Serializable]
	public struct LayerMask
	{
		static readonly string[] sNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Character", "Rope", "Field" };

		[SerializeField] int mMask;

		public int value
		{
			get { return mMask; }
			set { mMask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.mMask;
		}

		public static implicit operator LayerMask(int mask)
		{
			return new LayerMask { mMask = mask };
		}

		/// <summary>The layer of that name, or -1.</summary>
		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(sNames, layerName);
		}

		/// <summary>The name of the layer, or "" for a layer without one.</summary>
		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < sNames.Length ? sNames[layer] : "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
