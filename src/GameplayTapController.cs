/*
 * Lets a press on this object grab the nearest character that is following or dropped, by handing
 * the current touch to that character. Start gathers the characters once: the first always, and
 * the second only if it is active in the hierarchy at that moment. Each press converts the touch
 * to world space and sorts the characters by distance. It then grabs the first one whose state
 * allows it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameplayTapController : MonoBehaviour
{
	public CharacterSpawner characterSpawner;
	
	/// <summary>
	/// Filled once in Start, so a second character that becomes active later is never considered
	/// here.
	/// </summary>
	private List<Character> mCharacters;
	private GameObject mGameObject;

	void Start()
	{
		mCharacters = new List<Character>();
		mCharacters.Add(characterSpawner.spawnedCharacter1);
		if (characterSpawner.spawnedCharacter2.gameObject.activeInHierarchy)
		{
			mCharacters.Add(characterSpawner.spawnedCharacter2);
		}
		mGameObject = gameObject;
	}
	
	void OnEnable()
	{
		UICamera.onPress += OnPressed;
	}
	
	void OnDisable()
	{
		UICamera.onPress -= OnPressed;
	}
	
	void OnPressed(GameObject touchTarget, bool pressed)
	{
		if (mGameObject != touchTarget) { return; }

		if (pressed)
		{
			// The list is nearest first, so the loop takes the closest grabbable character and
			// skips nearer ones in other states; if none qualifies, the press does nothing.
			List<Character> chars = GetSortedListByDistance(UICamera.mainCamera.ScreenToWorldPoint(UICamera.currentTouch.pos));
			for (int i = 0; i < chars.Count; i++)
			{
				if (chars[i].stateMachine.currentState is CharacterFollowState || chars[i].stateMachine.currentState is CharacterDroppedState)
				{
					GrabCharacter(chars[i].gameObject);
					break;
				}
			}
		}
	}
	
	void GrabCharacter(GameObject character)
	{
		// Pointing the selected, pressed and dragged targets of the live touch at the character
		// makes the UI camera send the following drag and release to it instead of to this object.
		UICamera.selectedObject = character;
		UICamera.currentTouch.pressed = character;
		UICamera.currentTouch.dragged = character;
	}
	
	List<Character> GetSortedListByDistance(Vector3 touchPos)
	{
		List<Character> sortedChars = new List<Character>();
		// Selection sort on a copy, so mCharacters keeps its order; squared distances order the
		// same as real ones without a square root. With squared distances 9 and 4 the result is
		// the second character, then the first.
		List<Character> cloneChars = new List<Character>(mCharacters);
		while (cloneChars.Count > 0)
		{
			int closestIndex = -1;
			float minDistance = float.MaxValue;
			for (int i = 0; i < cloneChars.Count; i++)
			{
				float dist = (cloneChars[i].cachedTransform.position - touchPos).sqrMagnitude;
				if (dist < minDistance)
				{
					closestIndex = i;
					minDistance = dist;
				}
			}
			sortedChars.Add(cloneChars[closestIndex]);
			cloneChars.RemoveAt(closestIndex);
		}
		return sortedChars;
	}
}
