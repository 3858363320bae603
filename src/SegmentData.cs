/*
 * Holds the placement data for one level segment: numbered groups of positions for items,
 * obstacles, side objects and ground clutter, flat lists for other markers and enemies, and an
 * exit start and end point. AddItem takes key and position pairs and routes each one by key prefix
 * or exact name, creating numbered groups on demand through AddToList. FlipXPositions mirrors
 * every stored position across x = 0 in place. DeepClone produces an independent copy, so one
 * segment can be mirrored or edited without changing another.
 */
using System.Collections.Generic;
using UnityEngine;

public class SegmentData {

	/// <summary>
	/// The outer index is the number after the key prefix, so "obstacle2" goes to _obstacles[2];
	/// inner lists hold positions in insertion order.
	/// </summary>
	List<List<Vector2>> _items;
	List<List<Vector2>> _obstacles;
	List<List<Vector2>> _sideObjects;
	List<List<Vector2>> _groundClutter;
	List<Vector2> _badItems;
	List<Vector2> _powerupNodes;
	List<Vector2> _pathNodes;
	List<Vector2> _bonusNodes;
	List<Vector2> _chargerEnemies;
	List<Vector2> _throwerEnemies;
	
	ExitNodePair _exitNodes;

	/// <summary>
	/// size is the ratio of segment height to base height, so the defaults 2400 / 1920 give 1.25;
	/// the exit path defaults to running from (0, 0) to (0, height).
	/// </summary>
	public SegmentData(float height=2400, float baseHeight=1920) {
		_items = new List<List<Vector2>>();
		_obstacles = new List<List<Vector2>>();
		_sideObjects = new List<List<Vector2>>();
		_groundClutter = new List<List<Vector2>>();
		_badItems = new List<Vector2>();
		_powerupNodes = new List<Vector2>();
		_pathNodes = new List<Vector2>();
		_bonusNodes = new List<Vector2>();
		_chargerEnemies = new List<Vector2>();
		_throwerEnemies = new List<Vector2>();
		_exitNodes = new ExitNodePair(0, 0, 0, height);
		difficulty = 0;
		size = height / baseHeight;
		backgroundTileIndex = 0;
		tileSetKey = "alaska";
	}

	public int difficulty { get; set; }
	public float size { get; set; }

	public string fileName { get; set; }
	public int index { get; set; }
	public int backgroundTileIndex { get; set; }
	public string tileSetKey { get; set; }

	public List<List<Vector2>> items { get { return _items; } private set { _items = value; } }
	public List<List<Vector2>> obstacles { get { return _obstacles; } private set { _obstacles = value; } }
	public List<List<Vector2>> sideObjects { get { return _sideObjects; } private set { _sideObjects = value; } }
	public List<List<Vector2>> groundClutter { get { return _groundClutter; } private set { _groundClutter = value; } }
	public List<Vector2> badItems { get { return _badItems; } private set { _badItems = value; } }
	public List<Vector2> powerupNodes { get { return _powerupNodes; } private set { _powerupNodes = value; } }
	public List<Vector2> pathNodes { get { return _pathNodes; } private set { _pathNodes = value; } }
	public List<Vector2> bonusNodes { get { return _bonusNodes; } private set { _bonusNodes = value; } }
	public List<Vector2> chargerEnemies { get { return _chargerEnemies; } private set { _chargerEnemies = value; } }
	public List<Vector2> throwerEnemies { get { return _throwerEnemies; } private set { _throwerEnemies = value; } }
	/// <summary>
	/// ExitNodePair is a struct returned by value, so its points change only when a whole new
	/// ExitNodePair is assigned, as FlipXPositions does.
	/// </summary>
	public ExitNodePair exitNodes { get { return _exitNodes; } set { _exitNodes = value; } }

	public struct ExitNodePair {
		public Vector2 start;
		public Vector2 end;

		public ExitNodePair(Vector2 start, Vector2 end) {
			this.start = start;
			this.end = end;
		}

		public ExitNodePair(float startX, float startY, float endX, float endY) {
			start = new Vector2(startX, startY);
			end = new Vector2(endX, endY);
		}
	}

	public void AddItem(string key, Vector2 position) {
		// Prefix tests run before the exact-name tests, and each Substring length matches its
		// prefix: "sideObject3" drops 10 characters to leave "3". A non-numeric suffix makes
		// int.Parse throw a FormatException.
		if (key.StartsWith("sideObject")) {
			AddToList(key.Substring(10), sideObjects, position);
		} else if (key.StartsWith("obstacle")) {
			AddToList(key.Substring(8), obstacles, position);
		} else if (key.StartsWith("clutter")) {
			//Highest clutter index, accessing an idexed value + 1, that does not exist
			//We substring '7' to account for the clutter index
			if (int.Parse(key.Substring(7)) > 8) {
				return;
			}
			AddToList(key.Substring(7), groundClutter, position);
		} else if (key.StartsWith("item")) {
			AddToList(key.Substring(4), _items, position);
		} else if (key.StartsWith("badItem"))	{
			badItems.Add(position);
		} else if (key.Equals("charger")) {
			chargerEnemies.Add(position);
		} else if (key.Equals("thrower")) {
			throwerEnemies.Add(position);
		} else if (key.Equals("pathNode")) {
			pathNodes.Add(position);
		} else if (key.Equals("powerup")) {
			powerupNodes.Add(position);
		} else if (key.Equals("bonusNode")) {
			bonusNodes.Add(position);
		} else {
			// Unknown keys are logged with the segment's file name and index and are otherwise
			// ignored, so loading continues.
			Debug.LogWarning(string.Format(("Unidentified key \"{0}\" found in file: '{1}' Segment #{2}\n"
							+ "This message is harmless but the data file should be updated to remove this item."),
							key, fileName, index));
		}
	}
											
	private void AddToList(string index, List<List<Vector2>> list, Vector2 item) {
		int _index = int.Parse(index);
		// Pads with empty lists up to the index. With Count 1 and index 3, lists are added at 1, 2
		// and 3, so gaps in the numbering leave empty groups instead of out-of-range errors.
		if (list.Count <= _index) {
			for (int i = list.Count; i <= _index; i++) {
				list.Add(new List<Vector2>());
			}
		}
		list[_index].Add(item);
	}
	
	public void FlipXPositions() {
		// Every list and the exit nodes are mirrored together, so the segment's layout stays
		// consistent.
		FlipXPositionsForLists(items);
		FlipXPositionsForLists(obstacles);
		FlipXPositionsForLists(sideObjects);
		FlipXPositionsForLists(groundClutter);
		FlipXPositionsForList(badItems);
		FlipXPositionsForList(powerupNodes);
		FlipXPositionsForList(pathNodes);
		FlipXPositionsForList(bonusNodes);
		FlipXPositionsForList(chargerEnemies);
		FlipXPositionsForList(throwerEnemies);
		// Rebuilt whole because exitNodes returns a copy of the struct; only x is negated, so a
		// start of (120, 0) becomes (-120, 0).
		exitNodes = new ExitNodePair(exitNodes.start.x * -1f, exitNodes.start.y, exitNodes.end.x * -1f, exitNodes.end.y);
	}

	private void FlipXPositionsForLists(List<List<Vector2>> lists) {
		for (int i = 0, iLen = lists.Count; i < iLen; i++) {
			FlipXPositionsForList(lists[i]);
		}			
	}
	
	private void FlipXPositionsForList(List<Vector2> list) {
		for (int j = 0, jLen = list.Count; j < jLen; j++) {
			// The indexer returns a struct copy, so the entry must be reassigned; negating x twice
			// restores the original layout.
			list[j] = new Vector2(list[j].x * -1f, list[j].y);
		}						
	}

	public SegmentData DeepClone() {
		// Every value the constructor sets is overwritten below, so its arguments have no effect
		// on the clone.
		SegmentData clone = new SegmentData(1f, 1f);

		clone.difficulty = this.difficulty;
		clone.size = this.size;
		clone.fileName = this.fileName;
		clone.index = this.index;
		clone.backgroundTileIndex = this.backgroundTileIndex;
		clone.tileSetKey = this.tileSetKey;

		// The private setters are reachable here because clone is the same class. Each list is
		// rebuilt, so later changes to either segment, such as FlipXPositions, leave the other
		// unchanged.
		clone.items = this.CopyLists(this.items);
		clone.obstacles = this.CopyLists(this.obstacles);
		clone.sideObjects = this.CopyLists(this.sideObjects);
		clone.groundClutter = this.CopyLists(this.groundClutter);
		clone.badItems = this.CopyList(this.badItems);
		clone.powerupNodes = this.CopyList(this.powerupNodes);
		clone.pathNodes = this.CopyList(this.pathNodes);
		clone.bonusNodes = this.CopyList(this.bonusNodes);
		clone.chargerEnemies = this.CopyList(this.chargerEnemies);
		clone.throwerEnemies = this.CopyList(this.throwerEnemies);

		clone.exitNodes = new ExitNodePair(this.exitNodes.start.x, this.exitNodes.start.y, this.exitNodes.end.x, this.exitNodes.end.y);
		
		return clone;
	}

	/// <summary>
	/// Keeps the outer index layout, including empty groups created by AddToList padding.
	/// </summary>
	private List<List<Vector2>> CopyLists(List<List<Vector2>> source) {
		List<List<Vector2>> clone = new List<List<Vector2>>();
		for (int i = 0, iLen = source.Count; i < iLen; i++) {
			clone.Add(this.CopyList(source[i]));
		}
		return clone;
	}

	/// <summary>
	/// Vector2 is a value type, so copying each element gives a list that shares no storage with
	/// the source.
	/// </summary>
	private List<Vector2> CopyList(List<Vector2> source) {
		List<Vector2> clone = new List<Vector2>();
		for (int i = 0, iLen = source.Count; i < iLen; i++) {
			clone.Add(new Vector2(source[i].x, source[i].y));
		}
		return clone;
	}
}
