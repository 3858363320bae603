using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Reads the segment layouts once from Resources/Segments and hands out shared SegmentData
/// instances, which callers compare by reference: the tutorial's tip segments in order, random
/// segments of a difficulty, and the bonus area.
/// </summary>
/// <remarks>
/// Files: Tips, Difficulty&lt;N&gt; for every difficulty from the field settings' minimum to their
/// maximum, and BonusArea (its first segment). Each holds difficulty, baseHeight, tileSetKey and
/// segments[], a segment being height, backgroundTileIndex, exitNodes {start, end} and
/// items[] {key, x, y} with the SegmentData.AddItem keys.
/// </remarks>
public static class SegmentDataLoader
{
	private const string Folder = "Segments/";

	private static bool mLoaded;
	private static List<SegmentData> mTipSegments;
	private static Dictionary<int, List<SegmentData>> mSegmentsByDifficulty;
	private static SegmentData mBonusAreaSegment;

	public static int tipSegmentCount
	{
		get
		{
			return mTipSegments.Count;
		}
	}

	/// <summary>
	/// Loads every file the first time; later calls keep the instances already handed out.
	/// </summary>
	public static void LoadSegmentData()
	{
		if (mLoaded)
			return;

		FieldSettings settings = GameManager.Instance.fieldSettings;

		mTipSegments = LoadFile("Tips");
		mSegmentsByDifficulty = new Dictionary<int, List<SegmentData>>();
		for (int difficulty = settings.minumumDifficulty; difficulty <= settings.maximumDifficulty; difficulty++)
			mSegmentsByDifficulty[difficulty] = LoadFile("Difficulty" + difficulty);
		mBonusAreaSegment = LoadFile("BonusArea")[0];

		mLoaded = true;
	}

	public static SegmentData GetTipSegment(int index)
	{
		return mTipSegments[index];
	}

	public static SegmentData GetRandomSegment(int difficulty)
	{
		return mSegmentsByDifficulty[difficulty].GetRandomElement();
	}

	public static SegmentData GetBonusAreaSegment()
	{
		return mBonusAreaSegment;
	}

	private static List<SegmentData> LoadFile(string fileName)
	{
		JSONNode file = JSON.Parse(Resources.Load<TextAsset>(Folder + fileName).text);
		JSONNode segments = file["segments"];
		List<SegmentData> list = new List<SegmentData>(segments.Count);

		for (int i = 0; i < segments.Count; i++)
		{
			JSONNode segment = segments[i];
			JSONNode exits = segment["exitNodes"];
			JSONNode items = segment["items"];

			SegmentData data = new SegmentData(segment["height"].AsFloat, file["baseHeight"].AsFloat);
			data.difficulty = file["difficulty"].AsInt;
			data.fileName = fileName;
			data.index = i;
			data.backgroundTileIndex = segment["backgroundTileIndex"].AsInt;
			data.tileSetKey = file["tileSetKey"].Value;
			data.exitNodes = new SegmentData.ExitNodePair(ReadPosition(exits["start"]), ReadPosition(exits["end"]));

			for (int j = 0; j < items.Count; j++)
				data.AddItem(items[j]["key"].Value, ReadPosition(items[j]));

			list.Add(data);
		}

		return list;
	}

	private static Vector2 ReadPosition(JSONNode node)
	{
		return new Vector2(node["x"].AsFloat, node["y"].AsFloat);
	}
}
