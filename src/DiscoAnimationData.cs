/*
 * Loads a set of frame-based animations from JSON text assets under Resources/DiscoAnimations
 * once, then serves them through three static properties. The first property read calls LoadData.
 * LoadData reads a fileList manifest naming an intro transition, an outro transition and an array
 * of animation files, and passes each name to LoadAnimationFromFile. That method turns one file's
 * frames, general sequences and transition sequence into a DiscoAnimation, building every sequence
 * through AnimationSequenceFromNode. The results sit in static fields shared by all callers.
 */
using UnityEngine;
using System.Linq;
using SimpleJSON;

public static class DiscoAnimationData {

	private static DiscoAnimation _transitionIn = null;
	private static DiscoAnimation _transitionOut;
	private static DiscoAnimation[] _animations;

	/// <summary>
	/// Set only after every file has parsed, so an exception during loading leaves it false and the
	/// next property read retries the whole load.
	/// </summary>
	private static bool _loaded;

	public static DiscoAnimation TransitionIn {
		get {
			if (!_loaded) {
				LoadData();
			}
			return _transitionIn;
		}
	}

	public static DiscoAnimation TransitionOut {
		get {
			if (!_loaded) {
				LoadData();
			}
			return _transitionOut;
		}
	}

	public static DiscoAnimation[] Animations {
		get {
			if (!_loaded) {
				LoadData();
			}
			return _animations;
		}
	}

	/// <summary>
	/// Loads the animation data from files
	/// </summary>
	public static void LoadData() {
		// Stops a direct call to LoadData from reloading data that a property read has already
		// loaded.
		if (_loaded) {
			return;
		}
		string resourcesDirectory = "DiscoAnimations/";
		// Resources.Load takes the path without a file extension and returns null for a missing
		// asset, which makes the next line throw.
		TextAsset fileList = Resources.Load<TextAsset>(resourcesDirectory + "fileList");
		JSONNode fileListJson = JSON.Parse(fileList.text);

		// Manifest entries are relative to the same directory, so an entry "intro" loads
		// DiscoAnimations/intro.
		_transitionIn = LoadAnimationFromFile(resourcesDirectory + fileListJson["transitions"]["in"].Value);
		_transitionOut = LoadAnimationFromFile(resourcesDirectory + fileListJson["transitions"]["out"].Value);

		int animationCount = fileListJson["animations"].Count;
		_animations = new DiscoAnimation[animationCount];
		// Animations keep manifest order, so Animations[i] is built from the i-th listed file.
		for (int i = 0; i < animationCount; i++) {
			_animations[i] = LoadAnimationFromFile(resourcesDirectory + fileListJson["animations"][i].Value);
		}

		_loaded = true;
	}

	/// <summary>
	/// Loads individual animation from JSON file
	/// </summary>
	/// <param name="filePath">The resource file path to the file</param>
	/// <returns></returns>
	private static DiscoAnimation LoadAnimationFromFile(string filePath) {
		TextAsset file = Resources.Load<TextAsset>(filePath);
		JSONNode animationJson = JSON.Parse(file.text);

		// Sequences keep file order, so an index into generalSequences matches the entry's
		// position in the JSON array.
		int sequenceCount = animationJson["generalSequences"].Count;
		DiscoAnimationSequence[] generalSequences = new DiscoAnimationSequence[sequenceCount];
		for (int i = 0; i < sequenceCount; i++) {
			generalSequences[i] = AnimationSequenceFromNode(animationJson["generalSequences"][i]);
		}

		int frameCount = animationJson["frames"].Count;
		Pair<int, int>[][] frames = new Pair<int, int>[frameCount][];
		for (int frameIndex = 0; frameIndex < frameCount; frameIndex++) {
			int positionCount = animationJson["frames"][frameIndex].Count;
			frames[frameIndex] = new Pair<int, int>[positionCount];
			for (int positionIndex = 0; positionIndex < positionCount; positionIndex++) {
				// Each position object {"x":3,"y":5} becomes Pair(3, 5), so frames[f][p] is the
				// p-th position of frame f; the array is jagged and frames may hold different
				// numbers of positions.
				frames[frameIndex][positionIndex] = new Pair<int, int>(animationJson["frames"][frameIndex][positionIndex]["x"].AsInt, animationJson["frames"][frameIndex][positionIndex]["y"].AsInt);
			}
		}

		// The transition sequence is a single object, parsed the same way as each general
		// sequence.
		return new DiscoAnimation(animationJson["fps"].AsFloat, animationJson["loops"].AsInt, frames, generalSequences, AnimationSequenceFromNode(animationJson["transitionSequence"]));
	}

	/// <summary>
	/// Convert a json representation of an animation sequence to a DiscoAnimationSequence object
	/// </summary>
	/// <param name="node">The json node to convert to a sequence</param>
	/// <returns></returns>
	private static DiscoAnimationSequence AnimationSequenceFromNode(JSONNode node) {
		int frameCount = node["frames"].Count;
		int[] newFrames = new int[frameCount];
		for (int i = 0; i < frameCount; i++) {
			newFrames[i] = node["frames"][i].AsInt;
		}
		// frameCount is reused for the clearFrames length; the two arrays are independent and may
		// differ in size.
		frameCount = node["clearFrames"].Count;
		Pair<int, int>[] newClearFrames = new Pair<int, int>[frameCount];
		for (int i = 0; i < frameCount; i++) {
			// Each clearFrames entry pairs a frame number with a clear value, so
			// {"frame":4,"clear":2} becomes Pair(4, 2).
			newClearFrames[i] = new Pair<int, int>(node["clearFrames"][i]["frame"].AsInt, node["clearFrames"][i]["clear"].AsInt);
		}
		return new DiscoAnimationSequence(node["nextSequenceFrame"].AsInt, newFrames, newClearFrames);
	}
}
