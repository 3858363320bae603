/// <summary>
/// Mutable, serializable pair of two values of possibly different types.
/// </summary>
[System.Serializable]
public struct Pair<T, U> {
	public Pair (T first, U second) : this() {
		this.first = first;
		this.second = second;
	}

	public T first { get; set; }
	public U second { get; set; }
};
