/*
 * Plays sound effects through SoundManager, either the stored sfx on its Button's click or any
 * name passed to PlaySfx.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaySound : MonoBehaviour
{
    public string sfx;
    void Awake()
    {
        Button b = GetComponent<Button>();
        if(b)
            b.onClick.AddListener(() => Play());
    }

    public void Play()
    {
        SoundManager.PlaySFX(sfx);
    }

	public void PlaySfx(string sfx)
	{
		SoundManager.PlaySFX (sfx);
	}
}
