using UnityEngine;

/// <summary>
/// Fades a full-screen overlay in (1) or out (-1) over the frames after beginFade.
/// </summary>
public class Fade : MonoBehaviour
{
    public GameObject overlay;
    public float fadeSpeed = 2f;

    float alpha;
    int fadeDir;

    void Update()
    {
        alpha = Mathf.Clamp01(alpha + fadeDir * fadeSpeed * Time.deltaTime);
        overlay.SetActive(alpha > 0);
    }

    /// <summary>
    /// Starts the fade and returns the seconds it takes.
    /// </summary>
    public float beginFade(int direction)
    {
        fadeDir = direction;
        return 1f / fadeSpeed;
    }
}
