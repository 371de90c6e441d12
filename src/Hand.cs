/*
 * Destroys this hand's parent object and clears the menu's playingDemo flag, which lets Menu show
 * the tutorial again.
 */
using UnityEngine;

public class Hand : MonoBehaviour
{
    Menu menu;

    void Start()
    {
        menu = GameObject.Find("Menu").GetComponent<Menu>();
    }
    public void SelfDestruct()
    {
        Destroy(gameObject.transform.parent.gameObject);
        if (menu)
        {
            menu.playingDemo = false;
        }
    }
}
