/*
 * Shows and toggles a sound-effects setting stored in PlayerPrefs under "sfx", where 1 means on.
 * It swaps this object's Image between the on and off sprites to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class Audio : MonoBehaviour
{
    public Sprite audioOff;
    public Sprite audioOn;
    void Start()
    {
        // A missing key reads as 0, so sound effects start off until the player toggles them.
        if (PlayerPrefs.GetInt("sfx") == 1)
        {
            GetComponent<Image>().sprite = audioOn;
        }
        else
        {
            GetComponent<Image>().sprite = audioOff;
        }
        PlayerPrefs.Save();
    }

    public void toggleAudio()
    {
        if (PlayerPrefs.GetInt("sfx") == 1)
        {
            GetComponent<Image>().sprite = audioOff;
            PlayerPrefs.SetInt("sfx", 0);
        }
        else
        {
            GetComponent<Image>().sprite = audioOn;
            PlayerPrefs.SetInt("sfx", 1);
        }
        PlayerPrefs.Save();
    }
}
