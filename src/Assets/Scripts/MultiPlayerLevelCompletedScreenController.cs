/*
 * Shows the result of a multiplayer round and decides win or loss once the opponent's time is
 * known. Start increments the static game counter, formats the player's own time from MyDuration,
 * and shows the opponent's time if OpponentDuration is already positive, or "Waiting..." if not.
 * Until UpdateOpponentScore sets m_bIntitalized, Update keeps polling OpponentDuration every
 * frame. On a win, the Wins count goes up, a free hint is granted and achievements are checked.
 * Button taps work as on the other screens. Here, NewOpponentButton and ChallengeAgainButton also
 * hand control to the scene's GameController.
 */
using UnityEngine;
using System;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MultiPlayerLevelCompletedScreenController : MonoBehaviour {
	
	
	void Start () {
		// m_nGames is static, so it keeps counting across loads of this screen. Only
		// NewOpponentButton resets it, and only when it shows an ad.
		m_nGames++;
		float myDuration = PlayerPrefs.GetFloat("MyDuration", 0);
		float opponentDuration = PlayerPrefs.GetFloat("OpponentDuration", 0);
		double roundedDuration = Math.Round(myDuration, 2);
		// Times over 60 are split into whole minutes and whole seconds without zero padding. For
		// example, 125.456 rounds to 125.46, min = 2 and sec = (int)5.46 = 5, so it shows "2.5
		// mins ". A time of 45.678 shows "45.68 Secs", and exactly 60 still shows in seconds.
		if(roundedDuration > 60)
		{
			int min = (int)(roundedDuration / 60);
			int sec = (int)(roundedDuration - (min*60));
			m_myScoreTM.text = "" + min + "." + sec + " mins ";
		}
		else
		{
			m_myScoreTM.text = "" + Math.Round(myDuration,2) + " Secs";
		}
		// A value above 0 means the opponent's time has arrived. Otherwise Update keeps polling
		// for it.
		if (opponentDuration > 0) {
			UpdateOpponentScore();
		} else {
			m_opponentScoreTM.text = "Waiting...";
		}
		Utilities.EnablePlusOneButton(true, 5, 10, 10, 1);
		
	}
	
	/// <summary>
	/// Adds one hint to the stored count, which defaults to 1 when the key is missing, so the first
	/// grant stores 2. It then spawns the free-hints dialog at the prefab's own pose and fills in
	/// its text.
	/// </summary>
	private void AddFreeHints() {
		int hints = PlayerPrefs.GetInt("hints", 1);
		hints += 1;
		PlayerPrefs.SetInt("hints", hints);
		PlayerPrefs.Flush();
	
		GameObject freeHintsScreen = (GameObject)Instantiate(m_freeHintsScreenPrefab,m_freeHintsScreenPrefab.transform.position, m_freeHintsScreenPrefab.transform.rotation);
		FreeHintsEarnedScreenController freeHintsDisplayController = freeHintsScreen.GetComponent<FreeHintsEarnedScreenController>();
		freeHintsDisplayController.m_totalNumberHintsTM.text = "Hints: " + hints;
		freeHintsDisplayController.m_numberOfHintsEarnedTM.text = "1 free Hint";
		freeHintsDisplayController.m_reasonLine1TM.text = "for unlocking";
		freeHintsDisplayController.m_reasonLine2TM.text = "2 games";
		freeHintsDisplayController.m_dialog.animation.Play("FreeHintsScreenAnimation1");
	}
	
	/// <summary>
	/// Both durations are read again from PlayerPrefs rather than passed in, and the opponent's
	/// time is formatted the same way as in Start.
	/// </summary>
	private void UpdateOpponentScore() {
		float myDuration = PlayerPrefs.GetFloat("MyDuration", 0);
		float opponentDuration = PlayerPrefs.GetFloat("OpponentDuration", 0);
		double roundedDuration = Math.Round(opponentDuration, 2);
		if(roundedDuration > 60)
		{
			int min = (int)(roundedDuration / 60);
			int sec = (int)(roundedDuration - (min*60));
			m_opponentScoreTM.text = "" + min + "." + sec + " mins ";
		}
		else
		{
			m_opponentScoreTM.text = "" + Math.Round(opponentDuration,2) + " Secs";
		}
		// The flag is set before the win or loss branch so Update stops calling this method. Since
		// Start runs before the first Update, the method runs at most once per screen instance, so
		// Wins and hints are granted once.
		m_bIntitalized = true;
		// The lower time wins. For example, 30.5 against 42.1 is a win. Equal times fall into the
		// loss branch.
		if (myDuration < opponentDuration) {
			m_levelTM.text = "You";
			m_completedTM.text = "Won";
			
			int wins = PlayerPrefs.GetInt("Wins", 0);
			wins++;
			PlayerPrefs.SetInt("Wins",wins);
			PlayerPrefs.Flush();
			AddFreeHints();
			AchievementsController.Instance.CheckForAnyAchievementsCompleted();

		} else {
			m_levelTM.text = "You";
			m_completedTM.text = "Lost";
		}
	}
	
	
	// Update is called once per frame
    void Update () {
		// Polls every frame until the opponent's time arrives and UpdateOpponentScore sets the
		// flag.
		if (!m_bIntitalized) {
			float opponentDuration = PlayerPrefs.GetFloat("OpponentDuration", 0);
			if (opponentDuration > 0) {
				UpdateOpponentScore();
			} else if (PlayerPrefs.GetBool("OpponentLeft", false)) {
				m_opponentScoreTM.text = "-------";
			}
		}
		
	    HandleTouchActions();
	}
	
	
	void HandleTouchActions() {
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player) {
				
			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Began) {
					TouchDownAt(Input.GetTouch(0).position);
				}
			}
			
			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Ended) {
					TouchUpAt(Input.GetTouch(0).position);
				}
			}
			
			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Canceled) {
					TouchCanceled(Input.GetTouch(0).position);
				}
			}
		} else {
			// Mouse...
            if (Input.GetMouseButtonDown(0)) {
				TouchDownAt(Input.mousePosition);
			}

			if (Input.GetMouseButtonUp(0)) {
				TouchUpAt(Input.mousePosition);
			}
		}
	}
	
	void TouchDownAt(Vector3 position) {
		Ray ray;
		ray = Camera.main.ScreenPointToRay(position);
	    RaycastHit hit;

	    if (Physics.Raycast(ray, out hit, 1000)) {
	        if (hit.transform.tag == "Button") {
	            ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
	            buttonState.TouchDown();
	        }
	    }
	}		
	
	void TouchUpAt(Vector3 position) {
		Ray ray;
		ray = Camera.main.ScreenPointToRay(position);
	    RaycastHit hit;

	    if (Physics.Raycast(ray, out hit, 1000)) {
	        if (hit.transform.tag == "Button") {
            	Debug.Log ("Tapped On Button");
	            ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
                if (buttonState.m_bPressed) {
	            	if (hit.transform.name == "MenuButton") {
						AdsPlugin.Instance.ShowInterstitial();
	            		Application.LoadLevel("Menu");
						return;
	            	} else if (hit.transform.name == "RateButton") {
						Utilities.GotoRating();
	            	} else if (hit.transform.name == "ReplayButton") {
	            		int levelNumber = PlayerPrefs.GetInt ("selectedlevel");
	            		PlayerPrefs.SetInt ("selectedlevel", levelNumber);
	            		Application.LoadLevel("GamePlay");
	            	} else if (hit.transform.name == "ShareButton") {
						Utilities.Share("I won a game in Fill Blocks against an online opponent");
	            	} else if (hit.transform.name == "NewOpponentButton") {
						// An interstitial ad is shown only once at least two games have been
						// counted, and the counter then restarts from 0.
						if (m_nGames >= 2) {
							m_nGames = 0;
							AdsPlugin.Instance.ShowInterstitial();
						}
	            		// GameController is told the player is leaving before the connection scene
	            		// loads. This needs an object tagged "GameController" in the scene.
	            		GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().LeavingGame();
	            		Application.LoadLevel("MultiPlayerConnection");
	            	} else if (hit.transform.name == "ChallengeAgainButton") {
						// This result screen object is destroyed and GameController starts the
						// rematch. No scene is loaded here.
						DestroyObject(gameObject);
	            		GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().MultiPlayerReChallenge();
	            	} else if (hit.transform.name == "ShowAchievementsButton") {
						AchievementsController.Instance.ShowAchievements();
			        }
	            }
	        }
	    }

      	// Clears every button after any release, as on the other screens.
      	GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
        for (int i = 0; i < buttons.Length; i++) {
        	ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
        	if (buttonState != null)
            	buttonState.TouchUp();
        }
    }

	void TouchCanceled(Vector3 position) {
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
        for (int i = 0; i < buttons.Length; i++) {
        	ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
        	if (buttonState != null)
            	buttonState.TouchUp();
        }
	}
	
	// References set in Inspector.
	public TextMesh m_myScoreTM;
	public TextMesh m_opponentScoreTM;
	public TextMesh m_levelTM;
	public TextMesh m_completedTM;
	private bool m_bIntitalized = false;
	public GameObject m_freeHintsScreenPrefab;
	/// <summary>
	/// Static counter shared by every instance of this screen, used to space out the interstitial
	/// ads.
	/// </summary>
	private static int m_nGames = 0;
	
}
