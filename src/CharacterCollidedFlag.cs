/*
 * Records whether each rope character is inside this trigger, keeping a dictionary keyed by
 * character and two public booleans for the head and the tail.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterCollidedFlag : MonoBehaviour {
	Dictionary<Character, bool> mFlags;

	public bool char1Collided = false;
	public bool char2Collided = false;

	void Start() {
		mFlags = new Dictionary<Character, bool>();
		mFlags[Rope.Current.head.GetComponent<Character>()] = false;
		mFlags[Rope.Current.tail.GetComponent<Character>()] = false;
	}

	/// <summary>
	/// Only the head and tail have keys after Start, so any other character, or a call before
	/// Start, has no entry to read.
	/// </summary>
	public bool IsCharacterColliding(Character character) {
		return mFlags[character];
	}

	void OnTriggerEnter2D(Collider2D other) {
		Character character = other.GetComponentInParent<Character>();
		if(character != null) {
			if(character == Rope.Current.head.GetComponent<Character>()) {
				char1Collided = true;
			}
			else if(character == Rope.Current.tail.GetComponent<Character>()) {
				char2Collided = true;
			}
			// The indexer set also adds a key for a character that is neither the head nor the
			// tail.
			mFlags[character] = true;
		}
	}

	void OnTriggerExit2D(Collider2D other) {
		Character character = other.GetComponentInParent<Character>();
		if(character != null) {
			if(character == Rope.Current.head.GetComponent<Character>()) {
				char1Collided = false;
			}
			else if(character == Rope.Current.tail.GetComponent<Character>()) {
				char2Collided = false;
			}
			mFlags[character] = false;
		}
	}
}
