/*
 * Makes a single ragdoll part, or a menu or shop button built from such parts, cuttable by the
 * blade. Each frame, the blade's movement since the last frame is raycast to find this collider,
 * and trigger contact is a second route. Either route calls cutLimb once. cutLimb detaches the
 * hinge, spawns blood and pushes the part away. It then reports the cut to the parent Ragdoll and,
 * for buttons, starts a scene load after a fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.SceneManagement;


public class RagdollLimb : MonoBehaviour
{
    public GameObject RagdollBody;
    Ragdoll ragdollBodyScript;

    /// <summary>
    /// Set once in cutLimb; it blocks repeat cuts and stops adjustTriggers from making a cut part
    /// solid again.
    /// </summary>
    bool cut;
    Rigidbody2D rb;
    HingeJoint2D joint;
    Collider2D collider;

    //Unique stuff
    public bool menuButton;
    public bool shopButton;
    public string loadScene;

    //Scripts and sounds
    public GameObject currentJoint;
    public GameObject torsoJoint;
    public GameObject bloodBurst;
    public GameObject bloodTrail;
    AudioSource cutAudio;
    bool playSFX = false;

    bool isBladeCutting;
    /// <summary>
    /// Vector3.zero doubles as the marker for no previous blade sample, so the sweep is skipped on
    /// the first cutting frame.
    /// </summary>
    private Vector3 bladeLastPos = Vector3.zero;

    public bool head;
    public bool torso;
    public bool rightArm;
    public bool leftArm;
    public bool leftLeg;
    public bool rightLeg;

    public GameObject manager;
    Game game;

    public Transform blade;
    public Blade bladeScript;
    Fade fade;
    Menu menu;

    void Start()
    {
        //SFX
        if (shopButton || menuButton) {
            cutAudio = gameObject.transform.parent.GetComponent<AudioSource>();
            playSFX = true;
        }
        if (manager == null) {
            manager = GameObject.Find("Game Manager");
            game = manager.GetComponent<Game>();
        }
        blade = GameObject.Find("Blade").transform;
        bladeScript = blade.GetComponent<Blade>();
        collider = GetComponent<Collider2D>();
        joint = GetComponent<HingeJoint2D>();
        rb = GetComponent<Rigidbody2D>();
        fade = manager.GetComponent<Fade>();

        ragdollBodyScript = (RagdollBody) ? RagdollBody.GetComponent<Ragdoll>() : null;

        // Colliders start as triggers and turn solid after 0.2 s unless cut by then, which
        // presumably lets spawned parts separate first. Head parts need a CircleCollider2D and the
        // rest a BoxCollider2D.
        StartCoroutine(adjustTriggers());
    }

    IEnumerator adjustTriggers()
    {
        yield return new WaitForSeconds(.2f);
        if (cut) yield break;

        if(head)
        {
            gameObject.GetComponent<CircleCollider2D>().isTrigger = false;
        }
        else
        {
            gameObject.GetComponent<BoxCollider2D>().isTrigger = false;
        }

    }


    // Update is called once per frame
    void Update()
    {
        if (bladeLastPos != Vector3.zero)
        {
            var bladeDist = Vector3.Distance(bladeLastPos, blade.position);

            Vector2 newPos = new Vector2(blade.transform.position.x, blade.transform.position.y);
            Vector2 oldPos = new Vector2(bladeLastPos.x, bladeLastPos.y);

            // Casting from the current blade position back toward the last one, over the distance
            // between them, finds colliders the blade passed through between frames, which trigger
            // contact alone can miss on fast swipes.
            RaycastHit2D[] hits = Physics2D.RaycastAll(newPos, oldPos - newPos, bladeDist);

            for (int i = 0; i < hits.Length; i++)
            {
                // This path requires canCut, while the trigger path requires isCutting.
                if (hits[i].collider == collider && !cut && bladeScript.canCut)
                {
                    cutLimb();
                }
            }
        }

        // Storing zero whenever the blade is not cutting resets the sweep, so a new swipe never
        // connects to an old position.
        bladeLastPos = (bladeScript.isCutting) ? blade.position : Vector3.zero;
    }

    private void cutLimb()
    {
        if (playSFX) {
            if (PlayerPrefs.GetInt("sfx") == 1) {
                if (!cutAudio.isPlaying || cutAudio.time > 0.14) cutAudio.Play();
            }
        }

        // Outside the menu and shop, cuts take effect only while the game is not over.
        if (shopButton || menuButton || !game.gameOver)
        {

            // Disabling the hinge frees the part before the push, so the force moves it away from
            // the body.
            joint.enabled = false;
            cut = true;

            if (shopButton)
            {
                // Shop button parts are switched to a dynamic body here so physics moves them once
                // cut.
                rb.bodyType = RigidbodyType2D.Dynamic;
            }

            addBlood(bloodBurst, torsoJoint, 3f);
            addBlood(bloodTrail, currentJoint, 5f);

            AddExplosionForce(rb, 500, currentJoint.transform.position, 50);

            collider.isTrigger = true;


            if (ragdollBodyScript)
            {
                //re-assess which of the Ragdoll's joints have been cut
                //head first as has highest points
                if (head)
                {
                    ragdollBodyScript.headDestroyed(torsoJoint.transform.position);
                }
                else if (leftArm)
                {
                    ragdollBodyScript.armDestroyed(true, torsoJoint.transform.position);
                }
                else if (rightArm)
                {
                    ragdollBodyScript.armDestroyed(false, torsoJoint.transform.position);
                }
                else if (leftLeg)
                {
                    ragdollBodyScript.legDestroyed(true, torsoJoint.transform.position);
                }
                else if (rightLeg)
                {
                    ragdollBodyScript.legDestroyed(false, torsoJoint.transform.position);
                }
            }

            if (menuButton)
            {
                menu = manager.GetComponent<Menu>();
            }

            //loading scene
            if (menuButton && !menu.enteringScene)
            {
                menu.enteringScene = true;
                StartCoroutine(LoadScene(loadScene));
            }

            if (shopButton)
            {
                StartCoroutine(LoadScene(loadScene));
            }
        }
        
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.name == "Blade")
        {
            if (!cut && bladeScript.isCutting)
            {
                cutLimb();
            }
        }
    }

    void addBlood(GameObject particles, GameObject emitFrom, float destroyTime)
    {
        GameObject partObject = Instantiate(particles, emitFrom.transform);
        // Blood is parented to the joint so it follows that point, and it is scaled like the
        // ragdoll body so the effect matches its size.
        partObject.transform.localScale = RagdollBody.transform.localScale;
        Destroy(partObject, destroyTime);
    }

    void AddExplosionForce(Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius)
    {
        var dir = (body.transform.position - explosionPosition);
        // Force falls linearly to zero at the radius. Example: a part 10 units from the joint with
        // radius 50 gets a wearoff of 0.8, so 500 becomes 400; at 50 units or beyond it gets no
        // force.
        var wearoff = 1 - (dir.magnitude / explosionRadius);
        body.AddForce(dir.normalized * ((wearoff <= 0) ? 0f : explosionForce) * wearoff);
    }

    IEnumerator LoadScene(string sceneName)
    {
        yield return new WaitForSeconds(1f);

        // The scene changes only after waiting the fade time that beginFade returns.
        var fadeTime = fade.beginFade(1);

        yield return new WaitForSeconds(fadeTime);

        SceneManager.LoadScene(sceneName);
    }
}
