using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The atlases each scene needs loaded, by scene name.
/// </summary>
public class RequiredAtlases : ScriptableObject
{
	[Serializable]
	public class SceneAtlases
	{
		public string scene;
		public Enums.Atlases[] atlases;
	}

	public List<SceneAtlases> scenes = new List<SceneAtlases>();

	/// <summary>
	/// The atlases listed for the scene; none for a scene that is not listed.
	/// </summary>
	public Enums.Atlases[] GetRequiredAtlases(string scene)
	{
		for (int i = 0; i < scenes.Count; i++)
		{
			if (scenes[i].scene == scene && scenes[i].atlases != null)
			{
				return scenes[i].atlases;
			}
		}
		return new Enums.Atlases[0];
	}
}
