/*
 * Runs a round of a slicing game: it spawns ragdolls in waves, tracks score, combos and lives, and
 * handles the second-chance ad, game over and scene loading. Start shows the best score and lives,
 * then starts the first wave after one second. Update then spawns once each time gameTimer passes
 * spawnTimer, but only while gameOver is false. spawnRagdoll counts spawns and calls newWave when
 * a wave's quota is reached; newWave picks the next pattern and its interval. Other objects report
 * cuts and losses through the public methods, which update lives, score and the on-screen effect
 * texts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour
{
    bool loadingScene;
    public Fade fade;
    public int score;
    public GameObject livesIcon;
    public Transform livesContainer;

    public Text scoreText;
    public Text highScore;

    public int combo;

    /// <summary>
    /// Starts at two; each LostRagdoll call takes one and each gainALife call adds one.
    /// </summary>
    public int lives = 2;
    List<GameObject> iconList = new List<GameObject>();

    public Transform UI;
    public GameObject secondChanceUI;
    public Text secondChanceText;

    /// <summary>
    /// Set when a rewarded ad finishes, so the second-chance offer appears only once in a scene.
    /// </summary>
    bool hadSecondChance;

    public GameObject pointsObject;

    public GameObject destructionEffect;
    public GameObject headshotEffect;
    public GameObject sliceDiceEffect;
    public GameObject comboEffect;
    public GameObject loseLifeEffect;
    public GameObject gainLifeEffect;


    /// <summary>
    /// These hold the latest effect text of each kind. Every method that creates one first calls
    /// destroyAllSpecialText, so only one of the six is on screen at a time.
    /// </summary>
    GameObject currentDestruction;
    GameObject currentHeadshot;
    GameObject currentSliceDice;
    GameObject currentCombo;
    GameObject currentLoseLife;
    GameObject currentGainLife;

    public GameObject[] gameOverButtons;

    /// <summary>
    /// True until the first wave starts. It stops Update from spawning and stops ExtraLife from
    /// granting lives.
    /// </summary>
    public bool gameOver = true;

    int ragdollsSpawned;
    int ragdollsToSpawn;

    public GameObject ragdollPrefab;

    float gameTimer;
    float spawnTimer;

    bool waveOne;
    bool waveTwo;
    bool waveThree;
    bool waveFour;
    bool waveFive;

    /// <summary>
    /// Number of waves begun, incremented by newWave; it shortens spawn intervals and unlocks extra
    /// spawns in later waves.
    /// </summary>
    int wavesPast;

    public Transform[] waveOneTwoThreeSpawnPoints;
    public Transform[] waveFourSpawnPoints;

    public Transform[] waveFiveSpawnLeftPoints;
    public Transform[] waveFiveSpawnRightPoints;

    public GameObject extraLifePrefab;
    string IOSGameId = "YOUR_IOS_GAME_ID";
    string androidGameId = "YOUR_ANDROID_GAME_ID";

    private void Start()
    {
        Advertisement.Initialize(androidGameId);

        highScore.text = "Best: " + PlayerPrefs.GetInt("highScore");

        DisplayLives();

        StartCoroutine(StartGame());
    }

    void Update()
    {
        if (!gameOver)
        {
            gameTimer += Time.deltaTime;

            // spawnTimer is the interval for the current wave, set by newWave; the timer restarts
            // after each spawn.
            if (gameTimer > spawnTimer)
            {
                spawnRagdoll();

                gameTimer = 0;
            }
        }
    }

    void spawnRagdoll()
    {
        ragdollsSpawned++;
        // When the count reaches ragdollsToSpawn, newWave runs before the pattern below. This
        // spawn therefore already follows the newly chosen wave's flags and interval, and the
        // count restarts at 0.
        if (ragdollsSpawned == ragdollsToSpawn)
        {
            gameOver = true;
            newWave(false, 0);
        }

        if (waveOne)
        {
            int r = Random.Range(0, waveOneTwoThreeSpawnPoints.Length);
            // With one life left, one spawn in sixteen (Random.Range(0, 16) gives 0 to 15) becomes
            // an extra-life heart instead of a ragdoll.
            if (lives == 1 && Random.Range(0, 16) == 1)
            {
                InstantiateExtraLife(waveOneTwoThreeSpawnPoints[r].transform.position, waveOneTwoThreeSpawnPoints[r].rotation, 100, true);
            }
            else
            {
                InstantiateRagdoll(waveOneTwoThreeSpawnPoints[r].transform.position, waveOneTwoThreeSpawnPoints[r].rotation, 5000, true);
            }

            // After more than ten waves, one spawn in three also adds an unpushed ragdoll at one
            // of the first three waveFourSpawnPoints.
            if (wavesPast > 10)
            {
                if (Random.Range(0, 3) == 1)
                {
                    int i = Random.Range(0, 3);
                    InstantiateRagdoll(waveFourSpawnPoints[i].transform.position, waveFourSpawnPoints[i].rotation, 1000, false);
                }
            }
        }
        else if (waveTwo)
        {
            int r = Random.Range(0, waveOneTwoThreeSpawnPoints.Length);
            InstantiateRagdoll(waveOneTwoThreeSpawnPoints[r].transform.position, waveOneTwoThreeSpawnPoints[r].rotation, 5000, true);

            if (wavesPast > 15)
            {
                if (Random.Range(0, 3) == 1)
                {
                    int i = Random.Range(0, 3);
                    InstantiateRagdoll(waveFourSpawnPoints[i].transform.position, waveFourSpawnPoints[i].rotation, 1000, false);
                }
            }
        }

        else if (waveThree)
        {

            // Spawn points 0, 2 and 4 each get a ragdoll with even odds, so one spawn makes from
            // zero to three ragdolls.
            if (Random.Range(0, 2) == 1)
            {
                InstantiateRagdoll(waveOneTwoThreeSpawnPoints[0].transform.position, waveOneTwoThreeSpawnPoints[0].rotation, 1000, true);
            }
            if (Random.Range(0, 2) == 1)
            {
                InstantiateRagdoll(waveOneTwoThreeSpawnPoints[2].transform.position, waveOneTwoThreeSpawnPoints[2].rotation, 1000, true);
            }
            if (Random.Range(0, 2) == 1)
            {
                InstantiateRagdoll(waveOneTwoThreeSpawnPoints[4].transform.position, waveOneTwoThreeSpawnPoints[4].rotation, 1000, true);
            }



            if (wavesPast > 20)
            {
                if (Random.Range(0, 3) == 1)
                {
                    int i = Random.Range(0, 3);
                    InstantiateRagdoll(waveFourSpawnPoints[i].transform.position, waveFourSpawnPoints[i].rotation, 1000, false);
                }
            }
        }

        else if (waveFour)
        {
            // Ragdolls here get no upward push, and more of the waveFourSpawnPoints join after 15
            // and 30 waves.
            InstantiateRagdoll(waveFourSpawnPoints[1].transform.position, waveFourSpawnPoints[1].rotation, 1000, false);

            if (wavesPast > 15)
            {
                InstantiateRagdoll(waveFourSpawnPoints[0].transform.position, waveFourSpawnPoints[0].rotation, 1000, false);
            }

            if (wavesPast > 30)
            {
                InstantiateRagdoll(waveFourSpawnPoints[2].transform.position, waveFourSpawnPoints[2].rotation, 1000, false);
            }

            if (wavesPast > 45)
            {
                if (Random.Range(0, 3) == 1)
                {
                    int i = Random.Range(0, 2);
                    if (i == 1)
                    {
                        InstantiateRagdoll(waveOneTwoThreeSpawnPoints[1].transform.position, waveOneTwoThreeSpawnPoints[1].rotation, 1000, false);
                    }
                    else
                    {
                        InstantiateRagdoll(waveOneTwoThreeSpawnPoints[3].transform.position, waveOneTwoThreeSpawnPoints[3].rotation, 1000, false);
                    }
                }
            }
        }
        else if (waveFive)
        {

            // Picks the left or right side with even odds. TransformPoint(Vector3.zero) yields the
            // first point's world position on that side.
            int r = Random.Range(0, 2);

            int r2 = 0;
            if (r == 1)
            {
                InstantiateRagdoll(waveFiveSpawnLeftPoints[r2].transform.TransformPoint(Vector3.zero), waveFiveSpawnLeftPoints[r2].rotation, 5000, true);
            }
            else
            {
                InstantiateRagdoll(waveFiveSpawnRightPoints[r2].transform.TransformPoint(Vector3.zero), waveFiveSpawnRightPoints[r2].rotation, 5000, true);
            }

            if (wavesPast > 25)
            {
                if (Random.Range(0, 3) == 1)
                {
                    int i = Random.Range(0, 2);
                    if (i == 1)
                    {
                        InstantiateRagdoll(waveOneTwoThreeSpawnPoints[1].transform.position, waveOneTwoThreeSpawnPoints[1].rotation, 1000, false);
                    }
                    else
                    {
                        InstantiateRagdoll(waveOneTwoThreeSpawnPoints[3].transform.position, waveOneTwoThreeSpawnPoints[3].rotation, 1000, false);
                    }
                }
            }
        }
    }

    void InstantiateRagdoll(Vector3 spawnPoint, Quaternion spawnRotation, int torqueRange, bool addForce)
    {
        GameObject ragdoll = Instantiate(ragdollPrefab);

        ragdoll.transform.position = spawnPoint;
        ragdoll.transform.rotation = spawnRotation;

        // Integer Random.Range returns 100 to 149, so the scale runs from 0.100 to 0.149.
        float ragdollSize = Random.Range(100, 150);
        ragdollSize /= 1000;

        ragdoll.transform.localScale = new Vector3(ragdollSize, ragdollSize, ragdollSize);

        // The prefab needs a child named "Torso" with a Rigidbody2D; force and torque are applied
        // to that body alone.
        Rigidbody2D rb = ragdoll.transform.Find("Torso").GetComponent<Rigidbody2D>();

        if (addForce)
        {
            rb.AddForce(rb.transform.up * 4500f);
        }

        // The torqueRange argument is replaced by 50 here, so torque runs from -25 to 24; for
        // example, a draw of 10 gives 10 - 25 = -15.
        torqueRange = 50;
        int towards = Random.Range(0, torqueRange);
        towards -= (torqueRange / 2);
        rb.AddTorque(towards);
    }

    void InstantiateExtraLife(Vector3 spawnPoint, Quaternion spawnRotation, int torqueRange, bool addForce)
    {
        GameObject ragdoll = Instantiate(extraLifePrefab);

        ragdoll.transform.position = spawnPoint;
        ragdoll.transform.rotation = spawnRotation;

        ragdoll.transform.localScale = new Vector3(2, 2, 2);

        Rigidbody2D rb = ragdoll.GetComponent<Rigidbody2D>();

        if (addForce)
        {
            rb.AddForce(ragdoll.transform.up * 800f);
        }

        // With the torqueRange of 100 passed by spawnRagdoll, torque runs from -50 to 49.
        int towards = Random.Range(0, torqueRange);
        towards -= (torqueRange / 2);
        rb.AddTorque(towards);
    }

    IEnumerator StartGame()
    {
        yield return new WaitForSeconds(1f);
        newWave(true, 0);
    }

    void newWave(bool overrideWave, int forceDice)
    {
        // Random.Range(0, 5) gives 0 to 4, one value per wave pattern; StartGame forces pattern 0
        // for the first wave.
        int wave = overrideWave ? forceDice : Random.Range(0, 5);

        ragdollsSpawned = 0;
        waveOne = false;
        waveTwo = false;
        waveThree = false;
        waveFour = false;
        waveFive = false;

        wavesPast++;

        if (wave == 0)
        {
            // Intervals shrink by 0.03 s per wave begun: at wavesPast 10 this gives 3 - 0.3 = 2.7
            // s, and the 1 s floor applies from wavesPast 67 on.
            spawnTimer = 3 - (0.03f * wavesPast);
            spawnTimer = (spawnTimer < 1f) ? 1f : spawnTimer;

            // Integer Random.Range excludes its upper bound, so the quota is 2 to 4.
            ragdollsToSpawn = Random.Range(2, 5);
            waveOne = true;
            print("wave 1 starting");
        }
        else if (wave == 1)
        {
            spawnTimer = 1.5f - (0.03f * wavesPast);
            spawnTimer = (spawnTimer < 0.5f) ? 0.5f : spawnTimer;

            ragdollsToSpawn = Random.Range(3, 7);
            waveTwo = true;
            print("wave 2 starting");
        }
        else if (wave == 2)
        {
            spawnTimer = 3 - (0.03f * wavesPast);
            spawnTimer = (spawnTimer < 1.25) ? 1.25f : spawnTimer;

            ragdollsToSpawn = 1;
            waveThree = true;
            print("wave 3 starting");
        }
        else if (wave == 3)
        {
            spawnTimer = 3 - (0.03f * wavesPast);
            spawnTimer = (spawnTimer < 1.25f) ? 1.25f : spawnTimer;

            ragdollsToSpawn = 1;
            waveFour = true;
            print("wave 4 starting");
        }
        else
        {
            spawnTimer = 2 - (0.03f * wavesPast);
            spawnTimer = (spawnTimer < 0.5f) ? 0.5f : spawnTimer;

            ragdollsToSpawn = Random.Range(1, 4);
            waveFive = true;
            print("wave 5 starting");
        }
        // Clears the flag that spawnRagdoll set just before calling this, so spawning carries on
        // without a pause.
        gameOver = false;
    }

    public void DisplayLives()
    {
        // Each call destroys the old icons and builds a fresh row of life icons.
        foreach (GameObject icon in iconList)
        {
            Destroy(icon);
        }

        for (int i = 0; i < lives; i++)
        {
            // Icons step 60 units to the left in the container's local space, because SetParent is
            // told not to keep world position; the third icon sits at x = -120.
            Vector3 newPosition = new Vector3((i * -60), 0, 1);
            Quaternion newRotation = Quaternion.identity;
            GameObject clone = Instantiate(livesIcon, newPosition, newRotation);
            clone.transform.SetParent(livesContainer, false);
            iconList.Add(clone);
        }
    }

    public void LostRagdoll()
    {
        lives--;
        DisplayLives();
        // The life-lost effect shows for every loss that leaves zero or more lives. Reaching zero
        // or below ends play only once, because gameOver is checked and then set.
        if (lives >= 0)
        {
            loseLife();
        }
        if (lives <= 0 && !gameOver)
        {
            gameOver = true;
            // The first time lives run out, the second-chance panel opens after one second. Once
            // an ad has been watched, the next run-out leads to GameOver after one second.
            if (!hadSecondChance)
            {
                StartCoroutine(showSecondChanceUI());
            }
            else
            {
                StartCoroutine(GameOverWait());
            }
        }

    }

    IEnumerator GameOverWait()
    {
        yield return new WaitForSeconds(1f);
        GameOver();
    }

    IEnumerator showSecondChanceUI()
    {
        yield return new WaitForSeconds(1f);
        secondChanceUI.SetActive(true);
    }

    public void GameOver()
    {
        secondChanceUI.SetActive(false);



        // Only a new best score is stored and saved to PlayerPrefs.
        if (score > PlayerPrefs.GetInt("highScore"))
        {
            PlayerPrefs.SetInt("highScore", score);
            PlayerPrefs.Save();
            highScore.text = "Best: " + score;
        }

        for (int i = 0; i < gameOverButtons.Length; i++)
        {
            // The first game-over object must carry a Text component, which receives the final
            // score; every object in the array is then shown.
            if (i == 0)
            {
                Text newScore = gameOverButtons[0].GetComponent<Text>();
                newScore.text = "" + score;
            }

            gameOverButtons[i].SetActive(true);
        }
    }

    IEnumerator LoadingScene(string sceneName)
    {
        yield return new WaitForSeconds(1f);
        // beginFade returns the fade's duration, which is waited out before the scene loads.
        float fadeTime = fade.beginFade(1);
        yield return new WaitForSeconds(fadeTime);
        SceneManager.LoadScene(sceneName);
    }

    public void loadScene(string sceneName)
    {
        // The loadingScene flag ignores further requests once a load is under way.
        if (!loadingScene)
        {
            loadingScene = true;
            StartCoroutine(LoadingScene(sceneName));
        }
    }

    public void secondChance()
    {
        secondChanceText.text = "Connecting";
        // Only reachability is checked here; when a connection is reported, the ad is shown as
        // soon as Advertisement.IsReady returns true.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            StartCoroutine(ShowAdWhenReady());
        }
        else
        {
            secondChanceText.text = "No connection";
        }
    }
    IEnumerator ShowAdWhenReady()
    {
        // Polls once per frame until an ad is ready.
        while (!Advertisement.IsReady())
        {
            yield return null;
        }

        Advertisement.Show("rewardedVideo", new ShowOptions() { resultCallback = AdCallbackhandler });
        secondChanceText.text = "Watch a short\nvideo for a second\nchance ?";
    }
    void AdCallbackhandler(ShowResult result)
    {
        switch (result)
        {
            // A finished ad resumes play with one life and marks the second chance as used. A
            // skipped or failed ad only resets the prompt text and leaves the panel open.
            case ShowResult.Finished:
                hadSecondChance = true;
                secondChanceText.text = "Watch a short\nvideo for a second\nchance ?";
                secondChanceUI.SetActive(false);
                // Clearing gameOver lets Update resume spawning the wave that was running.
                gameOver = false;
                lives = 1;
                DisplayLives();
                break;
            case ShowResult.Skipped:
                tryAgain();
                break;
            case ShowResult.Failed:
                tryAgain();
                break;
        }
    }

    void tryAgain()
    {
        secondChanceText.text = "Watch a short\nvideo for a second\nchance ?";
    }

    public void gainALife()
    {
        lives++;
        DisplayLives();
        destroyAllSpecialText();
        currentGainLife = Instantiate(gainLifeEffect, UI);
    }

    public void addPoints(int pointsToAdd, Vector3 position)
    {
        GameObject pText;

        pText = Instantiate(pointsObject, UI);
        // The points popup is placed at the given position and removed after one second; the score
        // total and its label then update.
        pText.transform.position = position;
        pText.GetComponentInChildren<Text>().text = "+" + pointsToAdd;
        Destroy(pText, 1f);

        score += pointsToAdd;

        scoreText.text = "Score: " + score;
    }

    public void ResetCombo()
    {
        // combo counts consecutive Destruction and SliceDice calls until this method runs.
        combo = 0;
    }

    public void loseLife()
    {
        destroyAllSpecialText();
        currentLoseLife = Instantiate(loseLifeEffect, UI);
    }

    public void Destruction(Vector3 jointPos)
    {
        destroyAllSpecialText();
        combo++;
        // Every fifth cut in a streak shows a combo text and awards ten points per combo count, so
        // combo 5 gives 50 and combo 10 gives 100. Other cuts show the destruction text.
        if (combo % 5 == 0)
        {
            currentCombo = Instantiate(comboEffect, UI);
            currentCombo.GetComponent<Text>().text = "COMBO x" + combo + "!";
            addPoints(combo * 10, jointPos);
        }
        else
        {
            currentDestruction = Instantiate(destructionEffect, UI);
        }
    }
    public void Headshot()
    {
        destroyAllSpecialText();
        currentHeadshot = Instantiate(headshotEffect, UI);
    }
    public void SliceDice(Vector3 jointPos)
    {
        destroyAllSpecialText();
        combo++;
        // Shares the combo count with Destruction, so both kinds of cut build one streak.
        if (combo % 5 == 0)
        {
            currentCombo = Instantiate(comboEffect, UI);
            currentCombo.GetComponent<Text>().text = "COMBO x" + combo + "!";
            addPoints(combo * 10, jointPos);
        }
        else
        {
            currentSliceDice = Instantiate(sliceDiceEffect, UI);
        }
    }

    void destroyAllSpecialText()
    {
        // A UnityEngine.Object tests false once destroyed, so effects that already removed
        // themselves are skipped.
        if (currentCombo)
        {
            Destroy(currentCombo);
        }
        if (currentDestruction)
        {
            Destroy(currentDestruction);
        }
        if (currentHeadshot)
        {
            Destroy(currentHeadshot);
        }
        if (currentSliceDice)
        {
            Destroy(currentSliceDice);
        }
        if (currentLoseLife)
        {
            Destroy(currentLoseLife);
        }
        if (currentGainLife)
        {
            Destroy(currentGainLife);
        }
    }

}
