/*
 * Keeps the limb state and scoring for one ragdoll. Cuts arrive through headDestroyed,
 * armDestroyed and legDestroyed. Each clears a flag and passes through checkBody, which awards
 * points. Once all five outer parts are gone, checkBody picks SliceDice or Destruction by how many
 * frames have passed since the first cut. LeftScreen handles the ragdoll leaving view.
 */
using UnityEngine;

public class Ragdoll : MonoBehaviour
{
    public GameObject gameManager;
    Game game;

    public GameObject torsoObject;
    public bool isThisAButton;

    public bool head;
    public bool torso;
    public bool leftArm;
    public bool rightArm;
    public bool leftLeg;
    public bool rightLeg;

    public AudioSource cutAudio;

    int limbsCount;
    int startLimbs;
    bool counting;
    int count;
    /// <summary>
    /// Measured in frames, since count rises once per Update while counting is set.
    /// </summary>
    int sliceDiceTimeLimit = 20;

    public bool beenOnScreen;
    public bool leftScreen;

    void Start()
    {
        if(!isThisAButton)
        {
            game = GameObject.Find("Game Manager").GetComponent<Game>();
        }

        // Counts the parts flagged present at start, and startLimbs keeps this total so later code
        // can tell whether any cut has happened yet.
        limbsCount = (head) ? limbsCount + 1 : limbsCount;
        limbsCount = (torso) ? limbsCount + 1 : limbsCount;
        limbsCount = (leftArm) ? limbsCount + 1 : limbsCount;
        limbsCount = (rightArm) ? limbsCount + 1 : limbsCount;
        limbsCount = (leftLeg) ? limbsCount + 1 : limbsCount;
        limbsCount = (rightLeg) ? limbsCount + 1 : limbsCount;
        startLimbs = limbsCount;
    }

    // Update is called once per frame
    void Update()
    {
        if (counting) count++;
    }

    public void LeftScreen()
    {
        if (!leftScreen)
        {
            // The combo resets if any outer part is still attached, and the ragdoll counts as lost
            // only if all five are intact; the leftScreen guard keeps this to a single run.
            if (head || leftArm || rightArm || leftLeg || rightLeg) game.combo = 0;

            if (head && leftArm && rightArm && leftLeg && rightLeg)
            {
                game.LostRagdoll();
            }

            Destroy(gameObject, 5f);
        }
        
        leftScreen = true;
    }

    public void headDestroyed(Vector3 jointPos)
    {
        if (game != null)
        {
            head = false;

            // A headshot needs the head to be the first cut: limbsCount is decremented only after
            // checkBody, so it still equals startLimbs here. Example: cutting the head off a fresh
            // ragdoll gives Headshot and 15 points.
            if (startLimbs == limbsCount)
            {
                game.Headshot();
                checkBody(15, jointPos);
            }
            else
            {
                checkBody(5, jointPos);
            }

            limbsCount--;
        }
    }

    public void armDestroyed(bool left, Vector3 jointPos)
    {
        if (game != null)
        {
            if (left)
            {
                leftArm = false;
            }
            else
            {
                rightArm = false;
            }
            checkBody(5, jointPos);
            limbsCount--;
        }
    }

    public void legDestroyed(bool left, Vector3 jointPos)
    {
        if (game != null)
        {
            if (left)
            {
                leftLeg = false;
            }
            else
            {
                rightLeg = false;
            }
            checkBody(5, jointPos);
            limbsCount--;
        }
    }

    private void checkBody(int addPoints, Vector3 jointPos)
    {
        if(PlayerPrefs.GetInt("sfx") == 1)
        {
            if (!cutAudio.isPlaying || cutAudio.time > 0.14) cutAudio.Play();
        }

        // Starts the frame timer on the first cut, again because the callers decrement limbsCount
        // only after this runs.
        if(limbsCount == startLimbs) counting = true;

        if (!head && !leftArm && !rightArm && !rightLeg && !leftLeg)
        {
            // Example: if the last limb is cut within 20 frames of the first, the player gets
            // SliceDice and 40 plus the part's points, so 45 for an arm; any later, it is
            // Destruction and 25.
            if (count < sliceDiceTimeLimit)
            {
                game.SliceDice(jointPos);
                game.addPoints(40 + addPoints, jointPos);
            }
            else
            {
                game.Destruction(jointPos);
                game.addPoints(20 + addPoints, jointPos);
            }

            counting = false;
            torso = false;
            // Making the torso collider a trigger stops it colliding physically once the body is
            // stripped.
            torsoObject.GetComponent<Collider2D>().isTrigger = true;
            
        }
        else
        {
            game.addPoints(addPoints, jointPos);
        }
    }

}
