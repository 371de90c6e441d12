/*
 * Tracks a ragdoll against the main camera's view using four corner markers. The parent Ragdoll is
 * flagged as having been on screen once all four corners are inside the viewport. After that,
 * LeftScreen is called when none of them are inside. Nothing is checked once leftScreen is set.
 */
using UnityEngine;

public class OnScreenDetection : MonoBehaviour
{
    Ragdoll ragdoll;

    public Transform topLeft;
    public Transform topRight;

    public Transform bottomLeft;
    public Transform bottomRight;

    void Start()
    {
        ragdoll = GetComponentInParent<Ragdoll>();    
    }

    void Update()
    {
        if (!ragdoll.leftScreen)
        {
            bool allOnScreen = isOnScreen(topLeft) && isOnScreen(topRight) && isOnScreen(bottomLeft) && isOnScreen(bottomRight);
            bool noneOnScreen = !isOnScreen(topLeft) && !isOnScreen(topRight) && !isOnScreen(bottomLeft) && !isOnScreen(bottomRight);

            if (allOnScreen && !ragdoll.beenOnScreen)
            {
                ragdoll.beenOnScreen = true;
            }

            if (noneOnScreen && ragdoll.beenOnScreen)
            {
                ragdoll.LeftScreen();
            }
        }
        
    }

    bool isOnScreen(Transform check)
    {
        Vector3 screenPoint = Camera.main.WorldToViewportPoint(check.position);
        // Viewport coordinates run from 0 to 1 with the edges excluded, and requiring z above 0
        // keeps points behind the camera from counting as visible.
        return screenPoint.z > 0 && screenPoint.x > 0 && screenPoint.x < 1 && screenPoint.y > 0 && screenPoint.y < 1;
    }
}
