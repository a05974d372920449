/*
 * Holds one character's settings, forwards clicks to the interface controller, and compares
 * characters by id alone.
 */
using UnityEngine;

public class Character : MonoBehaviour, System.IEquatable<Character> {

	public int id;
	public string name;
	public bool locked;
	public bool selected;
	public GameObject prefab;
	public GameObject uiMesh;
	public string startAnimation;

	public bool Equals (Character other)
	{
		return id == other.id;
	}

	public void OnCharacterClick()
	{
		InterfaceController.instance.ChooseCharacter(this);
	}
}
