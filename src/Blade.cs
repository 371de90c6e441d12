/*
 * Moves a 2D blade to the pointer each frame and spawns a trail prefab for as long as a press or
 * touch lasts. The blade's circle collider is enabled only while the pointer moves faster than
 * minCuttingVelocity. Update first handles press and release, which create or release the trail,
 * set isCutting and reset previousPos. While cutting, it then moves the rigidbody and trail and
 * computes speed from previousPos. switchBlade runs in Start and picks the trail prefab from
 * PlayerPrefs before the first press can instantiate it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class Blade : MonoBehaviour
{
    /// <summary>
    /// Selects the touch branches of Update when true and the mouse branches when false.
    /// </summary>
    bool usingTouch;

    public bool isCutting = false;
    public bool canCut;

    Rigidbody2D rb;
    CircleCollider2D circleCollider;

    Camera cam;

    public GameObject trail;
    GameObject currentTrail;

    Vector2 previousPos;

    public float minCuttingVelocity;

    public GameObject[] trails;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        circleCollider = GetComponent<CircleCollider2D>();

        cam = Camera.main;

        switchBlade();
    }

    void Update()
    {
        // Press and release are read only when Event.current is null or no object is selected in
        // the EventSystem, so pressing a selected UI element does not start a cut.
        if (Event.current == null || (Event.current != null && EventSystem.current.currentSelectedGameObject == null))
        {
            if (usingTouch)
            {
                if (Input.touchCount > 0) if (Input.GetTouch(0).phase == TouchPhase.Began) // Cut begin
                {
                    if (currentTrail != null)
                    {
                        currentTrail.transform.position = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
                    }

                    rb.position = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
                    // The collider stays off at press time so that a stationary press cannot cut;
                    // the speed check below is what turns it on.
                    circleCollider.enabled = false;
                    currentTrail = Instantiate(trail, transform);
                    isCutting = true;
                    previousPos = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
                }
                if (Input.touchCount > 0) if (Input.GetTouch(0).phase == TouchPhase.Ended) // cut End
                {
                    circleCollider.enabled = false;
                    // The trail's children are detached and destroyed after two seconds, so the
                    // drawn line fades where it was made instead of following the next touch.
                    foreach (Transform child in currentTrail.transform.Cast<Transform>().ToArray())
                    {
                        child.transform.SetParent(null);
                        Destroy(child.gameObject, 2f);
                    }
                    foreach (Transform child in transform.Cast<Transform>().ToArray())
                    {
                        child.transform.SetParent(null);
                    }
                    Destroy(currentTrail, 2f);
                    isCutting = false;
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0)) // Cut begin
                {
                    circleCollider.enabled = false;
                    currentTrail = Instantiate(trail, transform);
                    isCutting = true;
                    previousPos = cam.ScreenToWorldPoint(Input.mousePosition);
                }
                else if (Input.GetMouseButtonUp(0) && !usingTouch) // cut End
                {
                    circleCollider.enabled = false;
                    // Detaching the trail before its delayed destroy leaves it where it was drawn
                    // for those two seconds.
                    currentTrail.transform.SetParent(null);
                    Destroy(currentTrail, 2f);
                    isCutting = false;
                }
            }

        }

        // With touch input, the move step also needs a touch present, because GetTouch(0) needs
        // one to read.
        if (isCutting && !usingTouch || isCutting && usingTouch == true && Input.touchCount > 0)
        {
            Vector2 newPos;

            if (usingTouch)
            {
                newPos = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
                currentTrail.transform.position = newPos;
                rb.position = newPos;
            }
            else
            {
                Vector2 mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
                rb.position = mousePos;
                currentTrail.transform.position = mousePos;
                newPos = mousePos;
            }

            // Distance over deltaTime, in units per second: moving 0.5 units in a 0.016 s frame
            // gives about 31, which is compared with minCuttingVelocity.
            float velocity = (newPos - previousPos).magnitude / Time.deltaTime;

            if (velocity > minCuttingVelocity)
            {
                circleCollider.enabled = true;
                canCut = true;
            }
            else
            {
                circleCollider.enabled = false;
                canCut = false;
            }
            // Updated while cutting and set to the pointer on press, so a new cut starts at rest.
            previousPos = newPos;
        }
    }

    public void switchBlade()
    {
        trail = null;
        // "currentTrail" is 1-based: an unset value of 0 is stored as 1, and 1 selects trails[0],
        // so the stored value must lie between 1 and trails.Length.
        if (PlayerPrefs.GetInt("currentTrail") == 0)
        {
            PlayerPrefs.SetInt("currentTrail", 1);
        }
        trail = trails[PlayerPrefs.GetInt("currentTrail") - 1];
    }
}
