/*
 * Runs the trail shop for 24 trails. Each trail's state lives in PlayerPrefs as trailN (0 locked,
 * 1 unlocked), and the equipped one is stored in currentTrail. Selecting a button equips an
 * unlocked trail, warns that the previous trail must be unlocked first, or opens a rewarded-ad
 * panel. A finished ad unlocks and equips the trail. uiDisabled blocks selection while that panel
 * is open, and dontWatchAd closes it. After each change the affected buttons are redrawn and the
 * blade is told to switch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Shop : MonoBehaviour
{

    public Sprite active;
    public Sprite unlocked;
    public Sprite locked;

    public GameObject blade;
    Blade bladeScript;

    public GameObject warningText;
    public GameObject rewardAd;
    public Text rewardAdText;

    /// <summary>
    /// The trail waiting on an ad, read by the ad callback once the video finishes.
    /// </summary>
    int currentRewardAdTrail;

    bool uiDisabled;

    // Secret code - unlocks all trails by selecting:
    // trail 8, trail 8, trail 16, trail 16, trail 24, trail 24, trail 8, trail 16, trail 24
    int unlockCodeIndex;
    /// <summary>
    /// unlockCodeIndex is the next entry to match, and choices that don't match leave it unchanged.
    /// </summary>
    int[] unlockCode = new int[] { 8, 8, 16, 16, 24, 24, 8, 16, 24 };

    string IOSGameId = "YOUR_IOS_GAME_ID";
    string androidGameId = "YOUR_ANDROID_GAME_ID";


    // Use this for initialization
    void Start()
    {
        Advertisement.Initialize(androidGameId);
        bladeScript = blade.GetComponent<Blade>();
        LoadButtons();
    }

    // Update is called once per frame
    void Update()
    {
        // Any new click or touch hides the warning.
        if (Input.GetMouseButtonDown(0) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            warningText.SetActive(false);
        }
    }

    void LoadButtons()
    {
        // Buttons are found by name, so objects named TrailButton1 to TrailButton24 must exist in
        // the scene.
        for (int i = 1; i <= 24; i++)
        {
            LoadButton(i);
        }
    }

    void LoadButton(int trailButtonNumber)
    {
        GameObject button = GameObject.Find("TrailButton" + trailButtonNumber.ToString());
        Image image = button.GetComponent<Image>();
        Text text = button.GetComponentInChildren<Text>();

        int trailState = getTrailState(trailButtonNumber);

        // The equipped trail shows as active whatever its stored state; otherwise the state picks
        // the locked or unlocked sprite.
        image.sprite = (PlayerPrefs.GetInt("currentTrail") == trailButtonNumber) ? active : (trailState == 0) ? locked : unlocked;
        if (trailState != 0 || PlayerPrefs.GetInt("currentTrail") == trailButtonNumber)
        {
            // Numbers are padded to two digits, so 7 shows as 07; locked buttons show no number.
            text.text = (trailButtonNumber < 10) ? "0" + trailButtonNumber.ToString() : trailButtonNumber.ToString();
        }
        else
        {
            text.text = string.Empty;
        }

    }

    int getTrailState(int trail)
    {
        return PlayerPrefs.GetInt("trail" + trail);
    }

    // Check if the trail has been unlocked and PlayerPrefs accordingly setting as the current trail
    public void selectButton(int trailNumber)
    {
        // Unlock all the quickest way
        if (PlayerPrefs.GetInt("unlockedAll") == 0)
        {
            // The code check runs before the uiDisabled test, so it advances whether or not the
            // panel is open.
            if (trailNumber == unlockCode[unlockCodeIndex])
            {
                unlockCodeIndex++;
                if (unlockCodeIndex == unlockCode.Length)
                {
                    unlockAll();
                    PlayerPrefs.SetInt("unlockedAll", 1);
                    unlockCodeIndex = 0;
                }
            }
        }

        if (!uiDisabled)
        {
            if (getTrailState(trailNumber) == 0)
            {
                // Trails unlock in order: a locked trail goes to an ad only if the one before it
                // is unlocked. Example: choosing 5 while 4 is locked shows "Unlock blade 04
                // first!".
                if (getTrailState(trailNumber - 1) == 0)
                {
                    string newTrailNumberString = ((trailNumber - 1) < 10) ? "0" + (trailNumber - 1).ToString() : (trailNumber - 1).ToString();
                    warningText.GetComponent<Text>().text = "Unlock blade " + newTrailNumberString + " first!";
                    warningText.SetActive(true);
                }
                else
                {
                    currentRewardAdTrail = trailNumber;
                    // Selection stays blocked until the ad finishes or dontWatchAd runs.
                    uiDisabled = true;
                    rewardAd.SetActive(true);
                }
            }
            else if (getTrailState(trailNumber) == 1)
            {
                int oldTrail = PlayerPrefs.GetInt("currentTrail");
                PlayerPrefs.SetInt("currentTrail", trailNumber);
                PlayerPrefs.Save();
                // Both the old and the new button are redrawn, so only one shows the active
                // sprite.
                LoadButton(oldTrail);
                LoadButton(trailNumber);

                // Destroy the Current Trail "transform.child"
                foreach (Transform child in blade.transform)
                {
                    Destroy(child.gameObject);
                }

                bladeScript.switchBlade();
            }
        }
    }

    public void watchRewardAd()
    {
        rewardAdText.text = "Connecting";

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // Stopping coroutines first keeps repeated presses from running several waits that
            // would each show an ad.
            StopAllCoroutines();
            StartCoroutine(ShowAdWhenReady());
        }
        else
        {
            rewardAdText.text = "No connection";
        }
    }

    public void dontWatchAd()
    {
        rewardAd.SetActive(false);
        rewardAdText.text = "Watch a video\nto unlock?";
        uiDisabled = false;
    }

    public void lockAll()
    {
        if (!uiDisabled)
        {
            for (int i = 1; i <= 24; i++)
            {
                PlayerPrefs.SetInt("trail" + i, 0);
            }

            // The reset still leaves trail 1 unlocked and equipped.
            PlayerPrefs.SetInt("currentTrail", 1);
            PlayerPrefs.SetInt("trail" + 1, 1);
            PlayerPrefs.Save();
            LoadButtons();
            bladeScript.switchBlade();
        }
    }
    public void unlockAll()
    {
        if (!uiDisabled)
        {
            for (int i = 1; i <= 24; i++)
            {
                PlayerPrefs.SetInt("trail" + i, 1);
            }

            // Unlocking all also re-equips trail 1.
            PlayerPrefs.SetInt("currentTrail", 1);
            PlayerPrefs.SetInt("trail" + 1, 1);
            PlayerPrefs.Save();
            LoadButtons();
            bladeScript.switchBlade();
        }
    }

    void unlockTrail(int trailNumber)
    {
        int oldTrail = PlayerPrefs.GetInt("currentTrail");
        PlayerPrefs.SetInt("currentTrail", trailNumber);
        PlayerPrefs.SetInt("trail" + trailNumber, 1);
        PlayerPrefs.Save();
        LoadButton(trailNumber);
        LoadButton(oldTrail);

        rewardAd.SetActive(false);
        uiDisabled = false;

        bladeScript.switchBlade();
    }

    IEnumerator ShowAdWhenReady()
    {
        // Polls once a frame until an ad is ready, with no timeout, so the text stays at
        // Connecting meanwhile.
        while (!Advertisement.IsReady())
            yield return null;

        Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = AdCallbackhandler });

        rewardAdText.text = "Watch a video\nto unlock?";
    }

    void AdCallbackhandler(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                unlockTrail(currentRewardAdTrail);
                break;

            // A skipped or failed ad only resets the prompt; the panel stays open and selection
            // stays blocked until another try or dontWatchAd.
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
        rewardAdText.text = "Watch a video\nto unlock?";
    }
}
