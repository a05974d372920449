/*
 * Finds characters in the configured array by id, including the player's saved selection, or picks
 * one at random.
 */
using UnityEngine;

public class CharacterSelectionController : UnitySingleton<CharacterSelectionController> {

	public Character[] characters;

	public Character GetSelectedCharacter() {
		Character selected = GetCharacter(UnitySingleton<PlayerDataManager>.instance.playerData.selectedCharacter);
		// A saved id with no matching entry yields null, not a default.
		if (selected == null)
			return null;

		foreach (Character item in characters) {
			if (selected.Equals(item))
				return item;
		}

		return characters[0];
	}

	public Character GetCharacter(int id) {
		foreach (Character item in characters) {
			if (id == item.id)
				return item;
		}

		return null;
	}

	public Character GetRandomCharacter() {
		// The integer overload excludes the maximum, so four entries give index 1 to 3.
		int choice = Random.Range(1, characters.Length);
		return characters[choice];
	}
}
