/*
 * Handles menu navigation and settings for the intro scene and the later scenes, chosen by build
 * index. Scene 0 runs the logo-and-story sequence and then loads scene 1. Other scenes show the
 * saved background and set the mute icon from the stored sound flag. Button handlers switch
 * panels, hide the banner or start the interstitial coroutine, store the chosen background and
 * level in PlayerPrefs, and load the level scene at background index plus 2. Most handlers first
 * play the click sound from this object's AudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{

    /// <summary>
    /// backgroundList and backgroundUIElementList share the index stored under
    /// selectedBackgroundIndex. selectedLockList is hidden from the front up to the stored unlock
    /// count.
    /// </summary>
    public List<GameObject> backgroundList;
    public List<GameObject> backgroundUIElementList;
    public List<GameObject> selectedLockList;

    [Space(20)]

    public GameObject gamePanel;
    public GameObject sectionPanel;
    public GameObject levelPanel;
    public GameObject informationPanel;
    public GameObject QuitPanel;

    private void Start()
    {

        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            Debug.Log("Scene Index :" + SceneManager.GetActiveScene().buildIndex);

            StartCoroutine(CompanyAndStoryFunction());

            //Sound
            if(PlayerPrefs.GetInt("SoundGuard",1) == 1)
            {
                // SoundGuard defaults to 1, so sound is on when nothing has been saved.
                AudioListener.volume = 1.0f;
            }
            else
            {
                AudioListener.volume = 0.0f;
            }
        }
        else
        {
            Debug.Log("Scene Index :" + SceneManager.GetActiveScene().buildIndex);
            
             // Defaults to background 0 when no selection has been saved.
             backgroundList[PlayerPrefs.GetInt("selectedBackgroundIndex", 0)].SetActive(true);


            if (PlayerPrefs.GetInt("SoundGuard", 1) == 1)
            {
                // Child 4's first child of gamePanel is active exactly when sound is off, the same
                // rule MusicSettings applies to the object it is given.
                gamePanel.transform.GetChild(4).GetChild(0).gameObject.SetActive(false);
                AudioListener.volume = 1.0f;
            }
            else
            {
                gamePanel.transform.GetChild(4).GetChild(0).gameObject.SetActive(true);
                AudioListener.volume = 0.0f;
            }
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is handled only in scene 1.
            if (SceneManager.GetActiveScene().buildIndex == 1)
            {
                GetComponent<AudioSource>().Play();
                OpenOrCloseQuitPanel();
            }
        }
    }

    public void OpenOrCloseQuitPanel()
    {
        GetComponent<AudioSource>().Play();
        // Toggles, so the same call both opens and closes the panel.
        QuitPanel.SetActive(!QuitPanel.activeSelf);
    }

    public void QuitGame()
    {
        GetComponent<AudioSource>().Play();
        Application.Quit();
    }

    public void BackGamePanel(GameObject pPanel)
    {
        GetComponent<AudioSource>().Play();
        pPanel.SetActive(false);
        gamePanel.SetActive(true);

        // Needs an InstertitialReklam component on this object to start its coroutine.
        StartCoroutine(GetComponent<InstertitialReklam>().InstertitialReklamiGoster());
    }


    public void OpenInformationPanel(GameObject pPanel)
    {
        GetComponent<AudioSource>().Play();
        pPanel.SetActive(false);
        informationPanel.SetActive(true);

        // Needs a BannerReklam component on this object, and calls Hide on its reklamObjesi.
        GetComponent<BannerReklam>().reklamObjesi.Hide();
   }


    public void FbFunction()
    {
        GetComponent<AudioSource>().Play();
        // Opens an external page in the browser after the click sound.
        Application.OpenURL("https://www.facebook.com/pelrono/");
    }

    public void TwtFunction()
    {
        GetComponent<AudioSource>().Play();
        Application.OpenURL("https://twitter.com/Calletia_Ent");
    }

    public void OpenSectionPanel(GameObject pPanel)
    {
        GetComponent<AudioSource>().Play();

        //Selected Lock'lari sakla
        for (int i = 0; i < PlayerPrefs.GetInt("OpenSelectedLock", 1); i++)
        {
            // Example: OpenSelectedLock 3 hides the first three locks. The default of 1 always
            // hides the first, and the list must hold at least the stored count.
            selectedLockList[i].SetActive(false);
        }

        pPanel.SetActive(false);
        sectionPanel.SetActive(true);

        GetComponent<BannerReklam>().reklamObjesi.Hide();

        // The interstitial is shown only when returning from the panel named Level Panel.
        if(pPanel.name == "Level Panel")
        {
            StartCoroutine(GetComponent<InstertitialReklam>().InstertitialReklamiGoster());
        }
        
    }

    public void OpenLevelPanel(int sceneIndex)
    {
        Debug.Log("OpenLevelPanel girildi");

        GetComponent<AudioSource>().Play();

        // The old background must be hidden before the new index is saved, because the old value
        // is lost after SetInt. An unset key reads as 0.
        backgroundList[PlayerPrefs.GetInt("selectedBackgroundIndex")].SetActive(false);
        backgroundUIElementList[PlayerPrefs.GetInt("selectedBackgroundIndex")].SetActive(false);

        Debug.Log("eski :" + PlayerPrefs.GetInt("selectedBackgroundIndex") +"     yeni :"+ sceneIndex);

        PlayerPrefs.SetInt("selectedBackgroundIndex", sceneIndex);

        // The key named after the background plus HighLevel gives the number of level buttons to
        // process (default 1). For each one, the child's StarsNumber count turns on children 1 to
        // n, then child 4 is hidden and child 0 shown. Example: a stored 2 with 3 stars on the
        // first button activates that button's children 1 to 3.
        for (int i = 0; i < PlayerPrefs.GetInt(backgroundUIElementList[sceneIndex].name + "HighLevel", 1); i++)
        {
            for (int j = 1; j <= PlayerPrefs.GetInt(backgroundUIElementList[sceneIndex].transform.GetChild(i).name + "StarsNumber"); j++)
            {
                backgroundUIElementList[sceneIndex].transform.GetChild(i).GetChild(j).gameObject.SetActive(true);
            }
            backgroundUIElementList[sceneIndex].transform.GetChild(i).GetChild(4).gameObject.SetActive(false);
            backgroundUIElementList[sceneIndex].transform.GetChild(i).GetChild(0).gameObject.SetActive(true);
        }

        sectionPanel.SetActive(false);
        levelPanel.SetActive(true);

        //backgroundList
        backgroundList[sceneIndex].SetActive(true);
        backgroundUIElementList[sceneIndex].SetActive(true);
    }

    public void PlayLevel(int selectedLevelIndex)
    {
        GetComponent<AudioSource>().Play();
        PlayerPrefs.SetInt("selectedLevel", selectedLevelIndex);
        // Example: background index 1 loads scene 3.
        SceneManager.LoadScene(PlayerPrefs.GetInt("selectedBackgroundIndex") + 2 );
    }

    public void MusicSettings(GameObject pObject)
    {
        GetComponent<AudioSource>().Play();
        // An active pObject means sound is off, so clicking it unmutes and saves 1; otherwise it
        // mutes and saves 0.
        if(pObject.activeSelf == true)
        {
            pObject.SetActive(false);
            AudioListener.volume = 1.0f;

            PlayerPrefs.SetInt("SoundGuard", 1);
        }
        else
        {
            pObject.SetActive(true);
            AudioListener.volume = 0.0f;

            PlayerPrefs.SetInt("SoundGuard", 0);
        }
    }

    IEnumerator CompanyAndStoryFunction()
    {
        yield return new WaitForSeconds(2.0f);

        // GameObject.Find only returns active objects, so the logo panel must be active at this
        // point.
        GameObject.Find("CompanyLogoPanel").SetActive(false);
        GetComponent<AudioSource>().Play();

        // Moves 0.005 units per step, and each step waits at least 0.01 s. From x = 0, reaching x
        // = 25 takes 5000 steps.
        while (Vector3.SqrMagnitude(transform.position - new Vector3(25, 0, -10)) > 0.0001f)
        {
            Debug.Log("Looping");

            transform.position = Vector3.MoveTowards(transform.position, new Vector3(25, 0, -10), 0.005f);
            yield return new WaitForSeconds(0.01f);
        }

        SceneManager.LoadScene(1);
    }

    public void SkipTheStory(AudioSource pSound)
    {
        pSound.Play();

        // Loads scene 1 at once, which also ends the story coroutine along with the scene.
        SceneManager.LoadScene(1);
    }
}
