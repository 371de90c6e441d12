/*
 * Makes a heart pickup grant a life when the blade sweeps across it. Each frame it casts a ray
 * between the blade's current and previous positions and checks whether the ray hits this object's
 * collider. On a hit while the game is running, it calls the manager's gainALife, knocks the heart
 * away from the blade and destroys it after five seconds.
 */
using UnityEngine;

public class ExtraLife : MonoBehaviour
{

    public Transform blade;
    public Blade bladeScript;
    Rigidbody2D rb;
    Collider2D collider;
    public GameObject manager;
    Game game;
    bool cut;

    Vector3 bladeLastPos = Vector3.zero;


    void Start()
    {
        manager = GameObject.Find("Game Manager");
        game = manager.GetComponent<Game>();
        collider = GetComponent<Collider2D>();
        rb = GetComponent<Rigidbody2D>();
        blade = GameObject.Find("Blade").transform;
        bladeScript = blade.GetComponent<Blade>();
    }

    void Update()
    {
        // Vector3.zero marks "no previous position", which is the case on the first frame and
        // whenever the blade is not cutting, so no ray is cast then.
        if (bladeLastPos != Vector3.zero)
        {
            float distance = Vector3.Distance(bladeLastPos, blade.position);
            Vector2 startP = new Vector2(blade.transform.position.x, blade.transform.position.y);
            Vector2 endP = new Vector2(bladeLastPos.x, bladeLastPos.y);

            RaycastHit2D[] hits;
            hits = Physics2D.RaycastAll(startP, endP - startP, distance);
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider == collider)
                {
                    // The cut flag keeps one heart from granting more than one life.
                    if (!cut)
                    {
                        cutHeart();
                    }
                }
            }
        }
        bladeLastPos = bladeScript.isCutting ? blade.position : Vector3.zero;
    }

    void cutHeart()
    {

        if (!game.gameOver)
        {
            cut = true;
            game.gainALife();
            AddExplosionForce(rb, 90000f, bladeLastPos, 500f);
            Destroy(gameObject, 5f);
        }
    }

    void AddExplosionForce(Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius)
    {
        Vector3 dir = (body.transform.position - explosionPosition);
        // Force falls off linearly with distance: at 100 units with radius 500 the factor is 0.8,
        // giving 72000; at 500 units or more the force is zero.
        float wearoff = 1 - (dir.magnitude / explosionRadius);
        body.AddForce(dir.normalized * (wearoff <= 0f ? 0f : explosionForce) * wearoff);
    }

}
