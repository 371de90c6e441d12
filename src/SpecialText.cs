/*
 * Removes its own GameObject from the scene when selfDestruct is called.
 */
using UnityEngine;

public class SpecialText : MonoBehaviour {

    public void selfDestruct()
    {
        Destroy(gameObject);
    }
}
