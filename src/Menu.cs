/*
 * Shows a tutorial hand on the main menu, either after seven seconds or when the player taps
 * without dragging while no UI object is selected. On the first run it also stores default trail
 * preferences, which Blade's switchBlade later reads.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Menu : MonoBehaviour
{
    public bool enteringScene;

    Vector2 touchLocation;
    bool hasPlayedDemo;
    public bool playingDemo;
    float timer;
    public GameObject handTutorial;

    void Start()
    {
        // firstRun reads 0 while the key is unset, so these defaults are written only then.
        if (PlayerPrefs.GetInt("firstRun") == 0)
        {
            PlayerPrefs.SetInt("firstRun", 1);
            PlayerPrefs.SetInt("trail1", 1);
            PlayerPrefs.SetInt("currentTrail", 1);
        }
    }

    void Update()
    {
        if (!hasPlayedDemo)
        {
            timer += Time.deltaTime;
        }
        if (Input.GetMouseButtonDown(0))
        {
            touchLocation = Input.mousePosition;
        }
        if (Input.touchCount > 0) if (Input.GetTouch(0).phase == TouchPhase.Began)
        {
            touchLocation = Input.GetTouch(0).position;
        }
        // A release within 10 pixels of the press counts as a tap; playingDemo blocks a second
        // hand until Hand clears it.
        if (Input.GetMouseButtonUp(0) && Vector2.Distance(touchLocation, Input.mousePosition) < 10 && !playingDemo && EventSystem.current.currentSelectedGameObject == null)
        {
            hasPlayedDemo = true;
            playingDemo = true;
            Instantiate(handTutorial);
        }
        if (Input.touchCount > 0) if (Input.GetTouch(0).phase == TouchPhase.Ended && Vector2.Distance(touchLocation, Input.GetTouch(0).position) < 10 && !playingDemo && EventSystem.current.currentSelectedGameObject == null)
        {
            hasPlayedDemo = true;
            playingDemo = true;
            Instantiate(handTutorial);
        }

        // The seven-second timer stops once any demo has been shown, so the automatic hand appears
        // at most once.
        if (!hasPlayedDemo)
        {
            if (timer > 7 && !playingDemo)
            {
                hasPlayedDemo = true;
                playingDemo = true;
                Instantiate(handTutorial);
            }
        }
    }
}
