/*
 * Plays a scripted story scene. Start reads the row for GlobalParam.storyMissonID in
 * eventCntorrolData to pick the background, the range of text rows to show and the scene that
 * follows. Update then moves through that range one click at a time: a click sets nextNum, the
 * standby branch consumes it, CheckEvent runs that line's extra actions from exEventNum, and
 * TalkEffect types the line into one of the text windows. While effectFlg is true, input and
 * advancing stop until a timed Invoke or a tween callback clears it. Once TextFinishOnFlg is
 * called, clickFlg becomes true 0.3 seconds later, and the next click advances. When the range
 * runs out, the scene either ends through EventEnd or, for the last table row, shows the social
 * window.
 */
using UnityEngine;

public class EventController : MonoBehaviour
{
	public UILabel[] text;
	public GameObject[] chara;
	public GameObject soundButton;
	public GameObject skipButton;
	private AudioListener lisner;
	public SoundController soundControoler;
	public GameObject socialWindow;

	private float seanTime = 0.3f;
	private float seanAddTime;

	private bool clickFlg = false;
	private bool waitFlg = false;

	private int nextNum = 0;
	private int NowNum = 0;
	private int eventEndTextNum;
	private bool goBattleFlg = false;
	private bool endingFlg =false;
	private bool eventEndFlg = false;

	public MeshRenderer[] BGRendarer;
	public MeshRenderer[] GrandRendarer;
	public GameObject homeObj;
	public GameObject battleObj;

	private bool stanbyFlg = false;
	private float stanbyTime = 1.0f;
	private float stanbyAddTime;
	private bool textFinishFlg = false;

	private bool moveFlg;

	private int contenueCount = 0;
	public AudioSource audio;
	public GameObject flashEff;
	public GameObject flashSlowEff;
	public GameObject blackEff;
	private bool effectFlg = false;
	public GameObject holyLight;
	private GameObject[] instanceObj = new GameObject[2];
	public GameObject blackFade;
	public GameObject SkipButtonObj;
	public Color[] color;
	private int finishedNum = -1;
	private bool shakeFlg;
	private float shakeTime;
	private float angel;
	private bool noChangeFlg;
	private bool HideEffFlg;
	private bool farstTextFlg;

	public GameObject[] textWindow;


	private void Start()
	{
		Time.timeScale = 1.0f;
		blackFade.SetActive(true);

		if (GlobalParam.storyMissonID != 0) {
			blackFade.GetComponent<TweenAlpha>().PlayForward ();
		}

		// Column 0 of a row is its first text index, and NowNum starts there too.
		nextNum = EventData.eventCntorrolData [GlobalParam.storyMissonID, 0];
		NowNum = nextNum;

		if (GlobalParam.storyMissonID >= EventData.eventCntorrolData.GetLength (0) - 1) {
			if (GlobalParam.langage == 0) {
				eventEndTextNum = EventData.eventTextJp.GetLength (0);
			} else {
				eventEndTextNum = EventData.eventTextEn.GetLength (0);
			}
		} else {
			eventEndTextNum = EventData.eventCntorrolData [GlobalParam.storyMissonID + 1, 0];
		}

		if (EventData.eventCntorrolData[GlobalParam.storyMissonID, 3] < 0) {
			homeObj.SetActive (true);
			battleObj.SetActive (false);
			// A negative column 3 selects the home set, with the value negated as the material
			// number, so -2 loads "Material/Event_BG_2". A value of zero or more loads matching
			// background and ground materials onto every battle renderer.
			Material homeBG = (Material)Resources.Load ("Material/Event_BG_" + (EventData.eventCntorrolData[GlobalParam.storyMissonID, 3] * -1));
			homeObj.GetComponent<MeshRenderer> ().material = homeBG;
		} else {
			battleObj.SetActive (true);
			homeObj.SetActive (false);
			Material BG = (Material)Resources.Load ("Material/BG_" + EventData.eventCntorrolData[GlobalParam.storyMissonID, 3]);
			Material Grand = (Material)Resources.Load ("Material/Grand_" + EventData.eventCntorrolData[GlobalParam.storyMissonID, 3]);
			for (int i = 0; i < BGRendarer.Length; i++) {
				BGRendarer [i].material = BG;
			}
			for (int i = 0; i < GrandRendarer.Length; i++) {
				GrandRendarer [i].material = Grand;
			}
		}

		// When column 1 is 0, the scene goes to Battle afterwards, with the area from column 2 and
		// the mission from column 5. Row 19 also goes to battle, but with fixed area 10 and
		// mission 39.
		if (EventData.eventCntorrolData[GlobalParam.storyMissonID, 1] == 0) {
			goBattleFlg = true;
			GlobalParam.areaID = EventData.eventCntorrolData [GlobalParam.storyMissonID, 2];
			GlobalParam.MissionID = EventData.eventCntorrolData [GlobalParam.storyMissonID, 5];
		} else if (GlobalParam.storyMissonID == 19) {
			goBattleFlg = true;
			GlobalParam.areaID = 10;
			GlobalParam.MissionID = 39;
		} else {
			goBattleFlg = false;
		}

	}

	private void Update()
	{
		if (!effectFlg) {
			// Clicks only count once seanTime has passed since the last one, because each accepted
			// click resets the timer.
			if (seanAddTime >= seanTime) {
				if (Input.GetMouseButtonDown (0)) {
					// If the line is finished and armed, the click advances. Otherwise it
					// completes the typing of the current line at once.
					if (clickFlg) {
						Click ();
						textFinishFlg = false;
					} else {
						text [int.Parse (EventData.eventTextJp [NowNum, 1])].GetComponent<TypewriterEffect> ().Finish ();
						clickFlg = false;
					}
					seanAddTime = 0;
				} 
			} else {
				seanAddTime += Time.deltaTime;
			}

			if (stanbyFlg) {
				// nextNum of 0 means no advance is pending; Click sets it to NowNum + 1 and it is
				// cleared after the line is shown.
				if (nextNum != 0 && !eventEndFlg) {
					// Reaching eventEndTextNum ends the scene, and eventEndFlg stops any further
					// advance and clicks.
					if (nextNum >= eventEndTextNum) {
						if (GlobalParam.storyMissonID == EventData.eventCntorrolData.GetLength (0) - 1) {
							socialWindow.SetActive (true);
							eventEndFlg = true;
						} else {
							Invoke ("EventEnd", 1.0f);
							eventEndFlg = true;
						}
					} else {
						// Extras run before the line is shown. A false result means the line is
						// held back and its text stays unshown.
						bool allsee = CheckEvent ();
						if (allsee) {
							TalkEffect (int.Parse (EventData.eventTextJp [nextNum, 1]));
						}
						NowNum = nextNum;
						nextNum = 0;
					}
				} 
			} else {
				// For the first second nothing advances. After that, the line at nextNum is shown;
				// nextNum still holds the start index from Start. Clearing nextNum means the next
				// line waits for a click.
				stanbyAddTime += Time.deltaTime;
				if (stanbyAddTime > stanbyTime) {
					stanbyFlg = true;
					bool allsee = CheckEvent ();
					if (allsee) {
						TalkEffect (int.Parse (EventData.eventTextJp [nextNum, 1]));
					}
					nextNum = 0;
				}
			}

			// On Android, holding Escape (the back key) quits the application.
			if (Application.platform == RuntimePlatform.Android) {
				if (Input.GetKey (KeyCode.Escape)) {
					Application.Quit (); 
				}
			}
		}

		// These per-frame motions keep running while effectFlg blocks input.
		if (shakeFlg) {
			Shake ();
		}

		if (HideEffFlg) {
			HideEff ();
		}

		if (moveFlg) {
			Charamove ();
		}

	}

	/// <summary>
	/// Scans exEventNum for rows whose column 0 equals nextNum. Column 1 picks the action, columns
	/// 2 and 4 are its parameters, and a 1 in column 3 holds the text back. The scan starts at
	/// contenueCount, so the rows must be grouped and sorted by text index.
	/// </summary>
	private bool CheckEvent() {
		bool allsee = true;
		for (int i = contenueCount; i < EventData.exEventNum.GetLength(0);i++){
			if (EventData.exEventNum[i, 0] == nextNum) {
				if (EventData.exEventNum [i, 3] == 1) {
					allsee = false;
				}
				switch (EventData.exEventNum [i, 1]) {
				case 0://show
					ShowSprite(i, EventData.exEventNum[i, 4]);
					break;
				case 1:
					if (EventData.exEventNum [i, 2] == 0) {
						Invoke ("HideChara0", 0.5f);
					} else {
						Invoke ("HideChara1", 0.5f);
					}
					break;
				case 2:
					blackFade.GetComponent<TweenAlpha> ().PlayReverse ();
					break;
				case 3:
					blackFade.GetComponent<TweenAlpha> ().PlayForward ();
					break;
				case 4://cutin
					// Blocks input for the number of seconds given in column 2.
					Invoke ("EffectFlgDown", EventData.exEventNum [i, 2]);
					effectFlg = true;
					break;
				case 5://slow
					ShowSlowFlash ();
					HideEffFlg = true;
					break;
				case 6:
					//animationevent
					switch (EventData.exEventNum [i, 2]) {
					case 0:
						//attack
						instanceObj [EventData.exEventNum [i, 4]].GetComponent<Animator> ().Play ("Attack");
						Invoke ("SEPlay", 0.25f);
						break;
					case 1:
						//skill
						instanceObj [EventData.exEventNum [i, 4]].GetComponent<Animator> ().Play ("Skill");
						break;
					}
					// After 1.25 seconds the model returns to Idle and input resumes.
					Invoke ("EndAnimation", 1.25f);
					effectFlg = true;
					break;
				case 7:
					//ShowDragon
					ShowDragon(EventData.exEventNum [i, 2]);
					break;
				case 8:
					//HideDragon
					HideDragon ();
					break;
				case 9:
					//shakeon
					Invoke ("ShakeFlgOn", 0.2f);
					Invoke ("ShakeFlgDown", 0.4f);
					break;
				case 10:
					//flash
					ShowFlash();
					Invoke ("ShowFlash", 0.5f);
					Invoke ("ShowFlash", 1.25f);
					shakeFlg = true;
					break;
				case 11:
					//testspeed
					text [EventData.exEventNum [i, 2]].GetComponent<TypewriterEffect> ().charsPerSecond = EventData.exEventNum [i, 4];
					effectFlg = true;
					Invoke ("EffectFlgDown", 3.0f);
					break;
				case 12:
					// Flips the right model. Charamove then walks both models off screen with all
					// text windows hidden, and clears effectFlg when it is done.
					instanceObj [1].transform.localScale = new Vector3 (-4, 4, -4);
					moveFlg = true;
					effectFlg = true;
					for (int j = 0; j < textWindow.Length; j++) {
						textWindow [j].SetActive (false);
					}
					break;
				case 13:
					//RecveEXBGM
					soundControoler.CallBGMChange (EventData.exEventNum [i, 2]);
					break;
				}

				// When the following row belongs to another text index, the scan stops here and
				// the next call resumes from this row.
				if (i + 1 < EventData.exEventNum.GetLength (0)) {
					if (EventData.exEventNum [i + 1, 0] != nextNum) {
						contenueCount = i;
						break;
					}
				}
			}
		}

		return allsee;
	}

	private void SEPlay() {
		soundControoler.SoundPlay (22);
	}

	private void HolyLightOn() {
		holyLight.SetActive (true);
	}

	private void HideChara0() {
		instanceObj [0].SetActive (false);
	}

	private void HideChara1() {
		instanceObj [1].SetActive (false);
	}

	/// <summary>
	/// Moves the saved NextEventID into CurrentEvent, clears it, resets the story ID to -1 and
	/// saves. It then shows the black overlay and loads the next scene 1.25 seconds later.
	/// </summary>
	public void EventEnd()
	{
		int eventID = PlayerPrefs.GetInt ("NextEventID");
		PlayerPrefs.SetInt ("CurrentEvent", eventID);
		PlayerPrefs.SetInt ("NextEventID", 0);
		GlobalParam.storyMissonID = -1;
		PlayerPrefs.Save ();
		blackEff.SetActive (true);
		Invoke ("SeanChangeMain", 1.25f);
	}

	private void SeanChangeMain() {
		if (goBattleFlg) {
			Application.LoadLevel ("Battle");
		} else {
			Application.LoadLevel ("Home");
		}
	}

	private void SeanChangeEnding() {
		GlobalParam.nextStep = GlobalParam.STEP.TITLE;
		Application.LoadLevel ("EndingEvent");
	}

	private void Click()
	{
		// Cancels any pending arm, so a delayed TextFinishOnFlgDo for the old line cannot set
		// clickFlg again after the advance.
		if (!eventEndFlg && clickFlg) {
			nextNum = NowNum + 1;
			clickFlg = false;
			CancelInvoke ("TextFinishOnFlgDo");
			soundControoler.SoundPlay (8);
		}
	}

	public void SkipButton() {
		if (!eventEndFlg) {
			EventEnd ();
			// Setting eventEndFlg stops clicks and keeps the end-of-range path from calling
			// EventEnd a second time.
			eventEndFlg = true;
			soundControoler.SoundPlay (0);
		}
	}

	/// <summary>
	/// Replaces the model on a side, where 0 is the left, mirrored side and 1 is the right. The
	/// model number comes from the UnitDatas row in column 2, padded to three digits, so 7 becomes
	/// "Event/ch007". The final scale is 4 times the base, so the left model ends at (-4, 4, -4).
	/// </summary>
	private void ShowSprite(int eventRow, int side) {
		if (instanceObj [side] != null) {
			Destroy (instanceObj [side]);
		} 

		GameObject mesh = (GameObject)Resources.Load ("Event/ch" + UnitData.UnitDatas [EventData.exEventNum [eventRow, 2], 0].ToString("D3"));
		instanceObj[side] = Instantiate(mesh, chara[side].transform.position, chara[side].transform.rotation);
		if (side == 0) {
			instanceObj [side].transform.localScale = new Vector3 (-1, 1, -1);
		} else {
			instanceObj [side].transform.localScale = new Vector3 (1, 1, -1);
		}
		instanceObj [side].GetComponent<Animator> ().Play ("Idle");
		instanceObj [side].transform.localScale *= 4;
		instanceObj [side].GetComponentInChildren<SkinnedMeshRenderer> ().gameObject.layer = LayerMask.NameToLayer("Player");
	}

	/// <summary>
	/// The model starts thin (x of 0.1). For row 19, Shake widens instanceObj[1] by 0.02 per frame
	/// until x reaches 4. Input stays blocked for 7.5 seconds.
	/// </summary>
	private void ShowDragon(int side) {
		if (instanceObj [side] != null) {
			Destroy (instanceObj [side]);
		} 

		GameObject mesh = (GameObject)Resources.Load ("Event/ch111");
		instanceObj[side] = Instantiate(mesh, chara[side].transform.position, chara[side].transform.rotation);
		if (side == 0) {
			instanceObj [side].transform.localScale = new Vector3 (-0.1f, 2, -1);
		} else {
			instanceObj [side].transform.localScale = new Vector3 (0.1f, 2, -1);
		}
		instanceObj [side].GetComponent<Animator> ().Play ("Idle");
		instanceObj [side].GetComponentInChildren<SkinnedMeshRenderer> ().gameObject.layer = LayerMask.NameToLayer("Player");
		shakeFlg = true;
		effectFlg = true;
		ShowSlowFlash ();
		soundControoler.SoundPlay (24);
		Invoke ("EffectFlgDown", 7.5f);
	}

	/// <summary>
	/// Freezes the right model's animation and flashes five times over 3.5 seconds. For row 20,
	/// Shake then shrinks the model away.
	/// </summary>
	private void HideDragon() {
		soundControoler.SoundPlay (26);
		ShowFlash();
		Invoke ("ShowFlash", 0.5f);
		Invoke ("ShowFlash", 1.25f);
		Invoke ("ShowFlash", 2.5f);
		Invoke ("ShowSlowFlash", 3.5f);
		instanceObj[1].GetComponent<Animator>().enabled = false;
		shakeFlg = true;
		effectFlg = true;
	}

	/// <summary>
	/// Each frame, x moves by -0.1 times the cosine of an angle that rises one radian per frame.
	/// The result is a jitter around the start point.
	/// </summary>
	private void Shake() {
		shakeTime += Time.deltaTime;
		angel += 1;
		float cos = Mathf.Cos (angel);
		instanceObj[1].transform.position = new Vector3(instanceObj[1].transform.position.x + cos * -1 * 0.1f, instanceObj[1].transform.position.y
			, instanceObj[1].transform.position.z);
		if (GlobalParam.storyMissonID == 19 && effectFlg) {
			instanceObj [1].transform.localScale = new Vector3 (instanceObj [1].transform.localScale.x + 0.02f, instanceObj [1].transform.localScale.y + 0.02f, instanceObj [1].transform.localScale.z);
			if(instanceObj [1].transform.localScale.x >= 4.0f) {
				ShakeFlgDown ();
			}
		
		} else if (GlobalParam.storyMissonID == 20 && !noChangeFlg) {
			// X narrows and y stretches until x reaches 0. Then the model is hidden, noChangeFlg
			// stops this from running again, and input resumes after 1 second.
			instanceObj [1].transform.localScale = new Vector3 (instanceObj [1].transform.localScale.x - 0.01f, instanceObj [1].transform.localScale.y + 0.01f, instanceObj [1].transform.localScale.z);
			if (instanceObj [1].transform.localScale.x <= 0.0f) {
				ShakeFlgDown ();
				instanceObj [1].SetActive (false);
				noChangeFlg = true;
				Invoke ("EffectFlgDown", 1);
			}
		}

	}

	/// <summary>
	/// Shrinks the right model's width by 0.02 per frame while its height grows by the same amount.
	/// From a width of 4, this takes 200 frames to reach 0 and hide it.
	/// </summary>
	private void HideEff() {
		instanceObj [1].transform.localScale = new Vector3 (instanceObj [1].transform.localScale.x - 0.02f, instanceObj [1].transform.localScale.y + 0.02f, instanceObj [1].transform.localScale.z);
		if (instanceObj [1].transform.localScale.x <= 0.0f) {
			HideEffFlg = false;
			instanceObj [1].SetActive (false);
		}
	}

	private void ShowFlash()
	{
		flashEff.SetActive (true);
		flashEff.GetComponent<TweenAlpha> ().PlayForward ();
		soundControoler.SoundPlay (23);
	}

	private void ShowSlowFlash()
	{
		flashSlowEff.SetActive (true);
		soundControoler.SoundPlay (25);
	}

	public void TextFinish() {
		// The first call is ignored. Later calls complete typing of the current line, in the
		// window chosen by the current language's table.
		if (farstTextFlg) {
			if (GlobalParam.langage == 0) {
				text [int.Parse (EventData.eventTextJp [NowNum, 1])].gameObject.GetComponent<TypewriterEffect> ().Finish ();
			} else {
				text [int.Parse (EventData.eventTextEn [NowNum, 1])].gameObject.GetComponent<TypewriterEffect> ().Finish ();
			}
		} else {
			farstTextFlg = true;
		}
	}

	public void TextFinishOnFlg() {
		// Runs only while the line is not yet armed, not already waiting and not ended.
		if (!clickFlg && !textFinishFlg && !eventEndFlg)
		{
			CancelInvoke ("TextFinishOnFlgDo");
			// finishedNum holds the last text index handled, so each line arms the click delay
			// only once.
			if (finishedNum != NowNum) {
				Invoke ("TextFinishOnFlgDo", 0.3f);
				textFinishFlg = true;
			} 
			finishedNum = NowNum;
		}
	}

	public void TextFinishOnFlgDo() {
		clickFlg = true;
		textFinishFlg = false;
	}

	/// <summary>
	/// Shows only the window for the given side, fills it with row nextNum, and restarts typing.
	/// This relies on callers clearing nextNum only after the call.
	/// </summary>
	private void TalkEffect(int side) {
		// On first use the typewriter is enabled. After that, any typing still running is finished
		// before the text is replaced.
		if (!text [side].GetComponent<TypewriterEffect> ().enabled) {
			text [side].GetComponent<TypewriterEffect> ().enabled = true;
		} else {
			text [side].gameObject.GetComponent<TypewriterEffect> ().Finish ();
		}

		for (int i = 0; i < textWindow.Length; i++) {
			if (side == i) {
				textWindow [i].SetActive (true);
			} else {
				textWindow [i].SetActive (false);
			}
		}

		if (GlobalParam.langage == 0) {
			text [side].text = EventData.eventTextJp [nextNum, 0]; 
		} else {
			text [side].text = EventData.eventTextEn [nextNum, 0];
		}
		text [side].gameObject.GetComponent<TypewriterEffect> ().ResetToBeginning ();

	}

	private bool flashEffReversFlg;
	/// <summary>
	/// Each fade calls this twice: the first call plays the tween in reverse, and the second
	/// unblocks input.
	/// </summary>
	public void EndFlashEffect() {
		if (flashEffReversFlg) {
			flashEffReversFlg = false;
			effectFlg = false;
		} else {
			flashEffReversFlg = true;
			flashEff.GetComponent<TweenAlpha> ().PlayReverse ();
		}
	}

	private bool flashSlowEffReversFlg;
	public void EndFlashSlowEffect() {
		if (flashSlowEffReversFlg) {
			flashSlowEffReversFlg = false;
			effectFlg = false;
		} else {
			flashSlowEffReversFlg = true;
			flashSlowEff.GetComponent<TweenAlpha> ().PlayReverse ();
		}
	}

	public void EffectFlgDown () {
		effectFlg = false;
	}

	private void EndAnimation() {
		// Resets to Idle the model whose index is column 1 of the current text row, then unblocks
		// input.
		instanceObj [int.Parse (EventData.eventTextJp [NowNum, 1])].GetComponent<Animator> ().Play ("Idle");
		EffectFlgDown ();
	}

	private void ShakeFlgOn() {
		shakeFlg = true;
	}

	private void ShakeFlgDown() {
		shakeFlg = false;
	}

	private void Charamove() {
		instanceObj [0].transform.Translate (0.1f, 0, 0);
		instanceObj [1].transform.Translate (0.1f, 0, 0);
		// Both models move 0.1 per frame. When the left one reaches world x 10, both are destroyed
		// and input resumes.
		if (instanceObj [0].transform.position.x >= 10) {
			moveFlg = false;
			effectFlg = false;
			Destroy (instanceObj [0]);
			Destroy (instanceObj [1]);
		}
	}
}
