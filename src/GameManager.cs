/*
 * Runs one play scene. Start applies the saved sound setting, builds the lvlList prefab chosen by
 * the saved selectedLevel, loads that level's high score and may start an interstitial advert.
 * Planks report points through ScoreSetupFunction, which keeps score and the on-screen text
 * current. UI buttons call the public methods to pause, resume, replay, advance or quit, and each
 * plays soundList[0] first. The next-level path saves high scores, stars and unlock progress in
 * PlayerPrefs, keyed by the level prefab's name or the scene name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Level prefabs for this scene. PlayerPrefs selectedLevel is an index into this list, and the
	/// prefab names form the keys for each level's saved high score and stars.
	/// </summary>
	public List<GameObject> lvlList;
	public int score;
	public int highScore;
	[Space(20)]
	public GameObject gamePanel;
	public GameObject pausedPanel;
	public GameObject nextLevelPanel;
	public GameObject gameOverPanel;
	public GameObject quitPanel;
	public Resetter resetter;
	/// <summary>
	/// Set when this run beats the saved high score, so the next-level panel reveals its medal
	/// child.
	/// </summary>
	bool medalGuard;

	public AudioClip[] soundList;

	void Start ()
	{
		// SoundGuard 1, the default, means sound on; a child of the paused panel is shown only
		// while sound is off.
		if (PlayerPrefs.GetInt("SoundGuard", 1) == 1)
		{
			pausedPanel.transform.GetChild(0).GetChild(3).GetChild(0).gameObject.SetActive(false);
			AudioListener.volume = 1;
		}
		else 
		{
			pausedPanel.transform.GetChild(0).GetChild(3).GetChild(0).gameObject.SetActive(true);
			AudioListener.volume = 0;
		}

		// levelHavuzunda level vagsa levelBuild
		if (PlayerPrefs.GetInt("selectedLevel", 0) < lvlList.Count)
		{
			Instantiate(lvlList[PlayerPrefs.GetInt("selectedLevel", 0)], new Vector3(0,0,0), Quaternion.identity);

			// A level with no saved key reads as 0, so any positive score on it later counts as a
			// new high score.
			highScore = PlayerPrefs.GetInt(lvlList[PlayerPrefs.GetInt("selectedLevel")].name + "HighScore");
			gamePanel.transform.GetChild(1).GetComponent<Text>().text = "SCORE :" + score + "   HIGHSCORE :" + highScore;
		}


		StartCoroutine(WaitForAdverts());
	}

	IEnumerator WaitForAdverts()
	{
		// Random.value lies in 0..1, so an interstitial is requested a little over half the time;
		// ContinueGame and GoMainMenu use the same odds.
		if (UnityEngine.Random.value > 0.45f)
		{
			yield return new WaitForSeconds(0.005f);
			StartCoroutine(GetComponent<InstertitialReklam>().InstertitialReklamiGoster());
		}
	}



	/// <summary>
	/// Adds a plank's prize and rewrites the game-panel text in the same format Start uses.
	/// </summary>
	public void ScoreSetupFunction (short pScore) {
		score += pScore;
		gamePanel.transform.GetChild(1).GetComponent<Text>().text = "SCORE :" + score + "   HIGHSCORE :" + highScore;
	}

	/// <summary>
	/// While more prefabs remain in lvlList, this advances selectedLevel and reloads the scene so
	/// Start builds the next one. On the last prefab it resets the index to 0 and loads the next
	/// build scene; on the last scene it only plays the click. With 15 prefabs, index 14 fails the
	/// first test because 14 &lt; 14 is false.
	/// </summary>
	public void PlayNextLevelFunction () {
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();

		// havuzda var mý?
		if (PlayerPrefs.GetInt("selectedLevel") < lvlList.Count - 1)
		{
			PlayerPrefs.SetInt("selectedLevel", PlayerPrefs.GetInt("selectedLevel") + 1);
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		}

		else
		{
			// havuz bitti mi?
			if (SceneManager.GetActiveScene().buildIndex < SceneManager.sceneCountInBuildSettings - 1)
			{
				PlayerPrefs.SetInt("selectedLevel",0);
				SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
			}
		}

		
	}



	public void ReplayFunction () {
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}



	public void OpenPausedPanel () {
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();
		// The resetter's collider is enabled while the paused panel is up and disabled again by
		// ContinueGame.
		resetter.gameObject.GetComponent<BoxCollider2D>().enabled = true;

		gamePanel.SetActive(false);
		pausedPanel.SetActive(true);
		StartCoroutine(WaitForOpenPausedMenuPanel());
		StartCoroutine(WaitForOpenPausedAdvertsPanel());

		// The shown level number assumes 15 levels per scene from build index 2: selectedLevel 4
		// in scene 3 gives 4 + 1 + 15 = 20.
		pausedPanel.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "Level " + (PlayerPrefs.GetInt("selectedLevel") + 1 + ((SceneManager.GetActiveScene().buildIndex - 2) * 15));
		// Indexes lvlList by selectedLevel, so this throws if that value is out of range.
		print (lvlList[PlayerPrefs.GetInt("selectedLevel")].name + "HighScore");
		// TouchGuard stays off while paused and is set back on in ContinueGame.
		gameObject.GetComponent<ProjectileFollow>().TouchGuard = false;
	}

	/// <summary>
	/// Starts the level-complete sequence, whose work runs in WaitForNextLevelPanel.
	/// </summary>
	public void OpenNextLevelPanel () {
		StartCoroutine(WaitForNextLevelPanel());
	}



	public void ContinueGame ()
	{
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();

		resetter.gameObject.GetComponent<BoxCollider2D>().enabled = false;
		// Both slide-out coroutines run together, and the adverts one swaps back to the game panel
		// when it finishes.
		StartCoroutine(WaitForClosePausedMenuPanel());
		StartCoroutine(WaitForClosePausedAdvertsPanel());
		gameObject.GetComponent<ProjectileFollow>().TouchGuard = true;
		if (UnityEngine.Random.value > 0.45f)
		{
			StartCoroutine(GetComponent<InstertitialReklam>().InstertitialReklamiGoster());
		}

	}



	public void GoMainMenu ()
	{
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();

		SceneManager.LoadScene(1);
		if (UnityEngine.Random.value > 0.45f)
		{
			StartCoroutine(GetComponent<InstertitialReklam>().InstertitialReklamiGoster());
		}
	}



	/// <summary>
	/// Toggles pObject and the sound together. An active pObject marks sound as off, so hiding it
	/// sets volume 1 and saves SoundGuard 1, and the reverse mutes and saves 0, the value Start
	/// reads on the next load.
	/// </summary>
	public void SoundSettings (GameObject pObject) {
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();
		if (pObject.activeSelf)
		{
			pObject.SetActive(false);
			AudioListener.volume = 1;
			PlayerPrefs.SetInt("SoundGuard", 1);
		}
		else {
			pObject.SetActive(true);
			AudioListener.volume = 0;
			PlayerPrefs.SetInt("SoundGuard", 0);
		}
	}

	public void CloseQuitPanel () {
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();
		quitPanel.SetActive(false);
	}

	public void OpenQuitPanel () {
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();
		quitPanel.SetActive(true);
	}

	public void QuitGame () {
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();
		Application.Quit();
	}



	/// <summary>
	/// Each Description method plays the click sound and opens a fixed link through
	/// Application.OpenURL.
	/// </summary>
	public void Description1 (){
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();
		Application.OpenURL("market://details?id=com.OZEKENTERTAINMENT.BBlow");
	}

	public void Description2 () {
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();
		Application.OpenURL("https://www.facebook.com/CalletiaEntertainment/");
	}

	public void Description3 () {
		GetComponent<AudioSource>().clip = soundList[0];
		GetComponent<AudioSource>().Play();
		Application.OpenURL("market://details?id=com.OZEKENTERTAINMENT.Root");
	}



	/// <summary>
	/// Runs after a level is cleared. It updates unlock progress, slides the panel in, counts the
	/// score up, saves a new high score, awards up to three stars and reveals extra children,
	/// pausing between steps.
	/// </summary>
	IEnumerator WaitForNextLevelPanel () {
		nextLevelPanel.transform.GetChild(0).GetChild(2).GetComponent<Text>().text = "HIGHSCORE :" + highScore;

		// Progress changes only when selectedLevel is at least HighLevel - 1; index 2 with
		// HighLevel 3 stores 4. Once HighLevel equals lvlList.Count, OpenSelectedLock is raised to
		// this build index when lower, unless this is the last build scene.
		if(PlayerPrefs.GetInt ("selectedLevel") >= PlayerPrefs.GetInt(SceneManager.GetActiveScene().name + "HighLevel") - 1)
		{
			print("...name+HighLevel :" + PlayerPrefs.GetInt(SceneManager.GetActiveScene().name  + "HighLevel") + "     count :" + lvlList.Count);
			if (PlayerPrefs.GetInt(SceneManager.GetActiveScene().name + "HighLevel") == lvlList.Count)
			{
				print ("if ...name+HighLevel >= lvlList.Count");
				if (SceneManager.GetActiveScene().buildIndex < SceneManager.sceneCountInBuildSettings - 1)
				{
					print ("if buildIndex < sceneCountInBuildSettings");
					if (SceneManager.GetActiveScene().buildIndex > PlayerPrefs.GetInt("OpenSelectedLock", 1))
					{
						print ("if GetActiveScene().buildIndex > OpenSelectedLock");
						PlayerPrefs.SetInt("OpenSelectedLock", SceneManager.GetActiveScene().buildIndex);
					}
				}
			}
			else
			{
				PlayerPrefs.SetInt(SceneManager.GetActiveScene().name  + "HighLevel", PlayerPrefs.GetInt("selectedLevel") + 2);
			}
		}




		yield return new WaitForSeconds(1);
		// The one-second delay comes before TouchGuard is cleared and the panel appears.
		gameObject.GetComponent<ProjectileFollow>().TouchGuard = false;
		nextLevelPanel.SetActive(true);

		// Slides the panel's first child toward y 112.37 by up to 5 units every 0.01 s;
		// WaitForGameOverPanel uses the same motion.
		while (nextLevelPanel.transform.GetChild(0).localPosition.y > 112.37f)
		{
			nextLevelPanel.transform.GetChild(0).localPosition = Vector3.MoveTowards(nextLevelPanel.transform.GetChild(0).localPosition, new Vector3(0,112.37f,0), 5);
			yield return new WaitForSeconds(0.01f);
		}

		int i = 0;

		// Counts the shown score up in shrinking steps: 10% of score until half, 5% until 80%,
		// 2.5% until 95%, then jumps to score. Each step is at least 1, so small scores count up
		// too; a score of 0 skips the loop.
		while (i<score)
		{
			yield return new WaitForSeconds(0.1f);
			// For a score of 200 the shown values run 20 to 120 in steps of 20, then 130 to 170 in
			// tens, then 175 to 195 in fives, then 200.
			if (i <= score * 0.5)
			{
				i += Mathf.Max(1, (int)(score * 0.1f));
			}
			else if (i <= score * 0.8)
			{
				i += Mathf.Max(1, (int)(score * 0.05f));
			}
			else if (i <= score * 0.95)
			{
				i += Mathf.Max(1, (int)(score * 0.025f));
			}
			else 
			{
				i = score;
			}
			nextLevelPanel.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = "SCORE :" + i;
			nextLevelPanel.transform.GetChild(0).GetChild(1).GetComponent<AudioSource>().Play();
		}

		yield return new WaitForSeconds(0.5f);

		// Only a strictly higher score is saved, under the current prefab's name, so equalling the
		// high score earns no medal.
		if (score > highScore)
		{
			highScore = score;
			PlayerPrefs.SetInt(lvlList[PlayerPrefs.GetInt("selectedLevel")].name + "HighScore", highScore);
			nextLevelPanel.transform.GetChild(0).GetChild(2).GetComponent<Text>().text = "HIGHSCORE :" + highScore;
			nextLevelPanel.transform.GetChild(0).GetChild(2).GetComponent<Animation>().Play();
			nextLevelPanel.transform.GetChild(0).GetChild(1).GetComponent<AudioSource>().Play();

			// new medal
			medalGuard = true;
		}

		// Stars unlock at 45%, 75% and 100% of resetter.taskScore, so with taskScore 1000 a score
		// of 800 earns two. Stored counts of one and two are only raised, while three is written
		// outright.
		if (score >= resetter.taskScore * 0.45f)
		{
			yield return new WaitForSeconds(0.5f);
			nextLevelPanel.transform.GetChild(0).GetChild(3).GetComponent<Animation>().Play();
			nextLevelPanel.transform.GetChild(0).GetChild(3).GetComponent<AudioSource>().Play();
			if (1 > PlayerPrefs.GetInt (lvlList[PlayerPrefs.GetInt("selectedLevel")].name + "StarsNumber"))
			{
				PlayerPrefs.SetInt (lvlList[PlayerPrefs.GetInt("selectedLevel")].name + "StarsNumber", 1);
			}
		}

		if (score >= resetter.taskScore * 0.75f)
		{
			yield return new WaitForSeconds(0.5f);
			nextLevelPanel.transform.GetChild(0).GetChild(4).GetComponent<Animation>().Play();
			nextLevelPanel.transform.GetChild(0).GetChild(3).GetComponent<AudioSource>().Play();
			if (2 > PlayerPrefs.GetInt(lvlList[PlayerPrefs.GetInt("selectedLevel")].name + "StarsNumber"))
			{
				PlayerPrefs.SetInt(lvlList[PlayerPrefs.GetInt("selectedLevel")].name + "StarsNumber", 2);
			}
		}

		if (score >= resetter.taskScore)
		{
			yield return new WaitForSeconds(0.5f);
			nextLevelPanel.transform.GetChild(0).GetChild(5).GetComponent<Animation>().Play();
			nextLevelPanel.transform.GetChild(0).GetChild(3).GetComponent<AudioSource>().Play();
			PlayerPrefs.SetInt(lvlList[PlayerPrefs.GetInt("selectedLevel")].name + "StarsNumber", 3);
		}

		if (medalGuard)
		{
			yield return new WaitForSeconds(0.8f);
			nextLevelPanel.transform.GetChild(0).GetChild(6).gameObject.SetActive(true);
		}

		// Child 9 is shown unless the level number, computed as in OpenPausedPanel, is 60.
		if (PlayerPrefs.GetInt("selectedLevel") + 1 + ((SceneManager.GetActiveScene().buildIndex - 2) * 15) != 60)
		{
			yield return new WaitForSeconds(0.8f);
			nextLevelPanel.transform.GetChild(0).GetChild(9).gameObject.SetActive(true);
			nextLevelPanel.transform.GetChild(0).GetChild(1).GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Public so it can be started with StartCoroutine from outside. It clears TouchGuard, enables
	/// the resetter collider and slides the panel in as WaitForNextLevelPanel does. It then reveals
	/// five children in a fixed order, 0.3 s apart.
	/// </summary>
	public IEnumerator WaitForGameOverPanel () {
		gameObject.GetComponent<ProjectileFollow>().TouchGuard = false;
		resetter.gameObject.GetComponent<BoxCollider2D>().enabled = true;
		gameOverPanel.SetActive(true);

		while (gameOverPanel.transform.GetChild(0).localPosition.y > 112.37f)
		{
			gameOverPanel.transform.GetChild(0).localPosition = Vector3.MoveTowards(gameOverPanel.transform.GetChild(0).localPosition, new Vector3(0,112.37f,0), 5);
			yield return new WaitForSeconds(0.01f);
		}

		gameOverPanel.GetComponent<AudioSource>().Play();

		yield return new WaitForSeconds(0.3f);

		gameOverPanel.transform.GetChild(0).GetChild(3).gameObject.SetActive(true);

		yield return new WaitForSeconds(0.3f);

		gameOverPanel.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);

		yield return new WaitForSeconds(0.3f);

		gameOverPanel.transform.GetChild(0).GetChild(4).gameObject.SetActive(true);

		yield return new WaitForSeconds(0.3f);

		gameOverPanel.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);

		yield return new WaitForSeconds(0.3f);

		gameOverPanel.transform.GetChild(0).GetChild(5).gameObject.SetActive(true);

	}



	/// <summary>
	/// Opening moves child 0 down to y 167 at 5 units per step, while WaitForOpenPausedAdvertsPanel
	/// raises child 1 to y -57.915 at 14 units per step.
	/// </summary>
	IEnumerator WaitForOpenPausedMenuPanel () {
		
		while (pausedPanel.transform.GetChild(0).localPosition.y > 167)
		{
			pausedPanel.transform.GetChild(0).localPosition = Vector3.MoveTowards(pausedPanel.transform.GetChild(0).localPosition, new Vector3(0,167,0), 5);
			yield return new WaitForSeconds(0.01f);
		}
	}

	IEnumerator WaitForOpenPausedAdvertsPanel () {
		while (pausedPanel.transform.GetChild(1).localPosition.y < -57.91501f)
		{
			pausedPanel.transform.GetChild(1).localPosition = Vector3.MoveTowards(pausedPanel.transform.GetChild(1).localPosition, new Vector3(0,-57.91501f, 0), 14f);
			yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// Closing reverses the opening slides, back to y 290 and -395.
	/// </summary>
	IEnumerator WaitForClosePausedMenuPanel () {
		// KAPAT KAYMA
		while (pausedPanel.transform.GetChild(0).localPosition.y < 290)
		{
			pausedPanel.transform.GetChild(0).localPosition = Vector3.MoveTowards(pausedPanel.transform.GetChild(0).localPosition, new Vector3(0,290,0), 5);
			yield return new WaitForSeconds(0.01f);
		}
	}

	IEnumerator WaitForClosePausedAdvertsPanel () {
		while (pausedPanel.transform.GetChild(1).localPosition.y > -395)
		{
			pausedPanel.transform.GetChild(1).localPosition = Vector3.MoveTowards(pausedPanel.transform.GetChild(1).localPosition, new Vector3(0,-395,0), 14);
			yield return new WaitForSeconds(0.01f);
		}
		// The panels swap only after the adverts child has left, so the game panel stays hidden
		// during the slide-out.
		pausedPanel.SetActive(false);
		gamePanel.SetActive(true);
	}

}
