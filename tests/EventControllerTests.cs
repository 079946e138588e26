using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

//Event シーンを example の組み方で作り、スタンドインのフレームで動かす
public class EventControllerTests
{
	static EventController Scene (int mission, int langage = 0)
	{
		GlobalParam.storyMissonID = mission;
		GlobalParam.langage = langage;
		return EventScene.Build ();
	}

	/// <summary>
	/// Runs (int)(seconds * 60) frames of 1/60 s each: Run (1.1f) is 66 frames and Run (0.5f) is
	/// 30.
	/// </summary>
	static void Run (float seconds)
	{
		for (int i = 0; i < (int)(seconds * 60); i++) {
			MonoBehaviour.Frame (1.0f / 60);
		}
	}

	static void Click ()
	{
		// The press lasts exactly one frame, since Frame clears pressed keys at its end.
		Input.Press (KeyCode.Mouse0);
		MonoBehaviour.Frame (1.0f / 60);
	}

	//0.5 秒ごとにクリックして、row の行が出るまで進める
	static void Until (EventController ec, int row)
	{
		// Column 1 of the row is the window index and column 0 the Japanese text, so Until only
		// suits scenes in langage 0. It tries 40 times, each a half second plus a click, about 20
		// seconds in all, before the assert fails.
		for (int i = 0; i < 40 && ec.text [int.Parse (EventData.eventTextJp [row, 1])].text != EventData.eventTextJp [row, 0]; i++) {
			Run (0.5f);
			Click ();
		}
		Assert.Equal (EventData.eventTextJp [row, 0], ec.text [int.Parse (EventData.eventTextJp [row, 1])].text);
	}

	static T Field<T> (EventController ec, string name)
	{
		// A name that matches no private instance field makes GetField return null, and the test
		// then fails with a NullReferenceException.
		return (T)typeof (EventController).GetField (name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue (ec);
	}

	static GameObject[] Models (EventController ec)
	{
		return Field<GameObject[]> (ec, "instanceObj");
	}

	static List<string> Sounds (EventController ec)
	{
		// GetComponent adds an AudioSource if none is there, so a scene that played nothing still
		// gives an empty list.
		return ec.soundControoler.GetComponent<AudioSource> ().played;
	}

	[Fact]
	public void OpensABattleMissionOnItsBackground ()
	{
		EventController ec = Scene (3);
		// One frame lets the new behaviours run Start before anything is checked.
		MonoBehaviour.Frame (1.0f / 60);
		Assert.True (ec.battleObj.activeSelf);
		Assert.False (ec.homeObj.activeSelf);
		Assert.Equal ("BG_2", ec.BGRendarer [0].material.name);
		Assert.Equal ("Grand_2", ec.GrandRendarer [0].material.name);
		Assert.Equal (new[] { 1, 3 }, new[] { GlobalParam.areaID, GlobalParam.MissionID });
		Assert.True (ec.blackFade.GetComponent<TweenAlpha> ().enabled);
	}

	[Fact]
	public void OpensHomeBackgroundsWithoutFadeForMission0AndMission19GoesToArea10 ()
	{
		EventController ec = Scene (0);
		MonoBehaviour.Frame (1.0f / 60);
		Assert.True (ec.homeObj.activeSelf);
		Assert.False (ec.battleObj.activeSelf);
		Assert.Equal ("Event_BG_1", ec.homeObj.GetComponent<MeshRenderer> ().material.name);
		Assert.False (ec.blackFade.GetComponent<TweenAlpha> ().enabled);

		// Scene reloads the level, so the mission 0 controller no longer runs.
		Scene (19);
		MonoBehaviour.Frame (1.0f / 60);
		Assert.Equal (new[] { 10, 39 }, new[] { GlobalParam.areaID, GlobalParam.MissionID });
	}

	[Fact]
	public void PlaysLinesInTheSpeakersWindowAClickCompletesThenAdvances ()
	{
		EventController ec = Scene (1);
		// At one character a second the line cannot finish by itself. The first click is therefore
		// what completes it, and the second advances.
		ec.text [0].GetComponent<TypewriterEffect> ().charsPerSecond = 1;
		Run (1.1f);
		Assert.Equal (EventData.eventTextJp [3, 0], ec.text [0].text);
		Assert.True (ec.textWindow [0].activeSelf);
		Assert.False (ec.textWindow [1].activeSelf);
		Click ();
		Run (0.4f);
		Click ();
		Assert.Equal (EventData.eventTextJp [4, 0], ec.text [1].text);
		Assert.False (ec.textWindow [0].activeSelf);
		Assert.Equal ("SE_8", Sounds (ec).Last ());

		ec = Scene (1, 1);
		Run (1.1f);
		Assert.Equal (EventData.eventTextEn [3, 0], ec.text [0].text);
	}

	[Fact]
	public void FirstLineEventsFireOnce ()
	{
		EventController ec = Scene (13);
		Run (1.5f);
		// Assert.Single with a value checks that exactly one entry equals BGM_2, although the
		// first line stays up across many frames.
		Assert.Single (Sounds (ec), "BGM_2");
	}

	[Fact]
	public void ShowsHidesAndAnimatesModels ()
	{
		EventController ec = Scene (1);
		Run (1.1f);
		Assert.Equal ("ch000(Clone)", Models (ec) [0].name);
		// The left model takes Chara0's x of -3 from Build.
		Assert.Equal (new[] { -4f, 4, -4, -3 }, new[] { Models (ec) [0].transform.localScale.x, Models (ec) [0].transform.localScale.y, Models (ec) [0].transform.localScale.z, Models (ec) [0].transform.position.x });
		Until (ec, 4);
		Assert.Equal ("ch001(Clone)", Models (ec) [1].name);
		Assert.Equal (4, Models (ec) [1].transform.localScale.x);
		Until (ec, 5);
		Run (0.6f);
		Assert.False (Models (ec) [1].activeSelf);

		ec = Scene (6);
		Until (ec, 18);
		Assert.Equal ("Attack", Models (ec) [0].GetComponent<Animator> ().state);
		Assert.True (Field<bool> (ec, "effectFlg"));
		Run (0.3f);
		Assert.Equal ("SE_22", Sounds (ec).Last ());
		Run (1.0f);
		Assert.False (Field<bool> (ec, "effectFlg"));
		Assert.Equal ("Idle", Models (ec) [0].GetComponent<Animator> ().state);
		Until (ec, 19);
		Assert.Equal ("Skill", Models (ec) [1].GetComponent<Animator> ().state);
	}

	[Fact]
	public void ARowWithColumn3Set1FiresItsEventButShowsNoLine ()
	{
		// EventData is static and shared, so the finally block puts the cell back to 0 for the
		// other tests.
		EventData.exEventNum [3, 3] = 1;
		try {
			EventController ec = Scene (1);
			Until (ec, 3);
			Run (1.0f);
			Click ();
			Run (0.5f);
			Assert.Equal ("ch001(Clone)", Models (ec) [1].name);
			Assert.Equal ("", ec.text [1].text);
			Assert.False (ec.textWindow [1].activeSelf);
		} finally {
			EventData.exEventNum [3, 3] = 0;
		}
	}

	[Fact]
	public void CutInAndTextSpeedLockInputForTheirTime ()
	{
		EventController ec = Scene (4);
		Run (1.1f);
		// The cut-in still holds input at 2.9 seconds (1.1 + 1.8) and has let go by 3.1.
		Assert.True (Field<bool> (ec, "effectFlg"));
		Run (1.8f);
		Assert.True (Field<bool> (ec, "effectFlg"));
		Run (0.2f);
		Assert.False (Field<bool> (ec, "effectFlg"));

		ec = Scene (11);
		Run (1.1f);
		Assert.Equal (10, ec.text [1].GetComponent<TypewriterEffect> ().charsPerSecond);
		Run (2.8f);
		Assert.True (Field<bool> (ec, "effectFlg"));
		Run (0.3f);
		Assert.False (Field<bool> (ec, "effectFlg"));
	}

	[Fact]
	public void DragonGrowsWhileInputIsLockedThenLeavesInFlashes ()
	{
		EventController ec = Scene (19);
		Until (ec, 47);
		Assert.Equal ("ch111(Clone)", Models (ec) [1].name);
		Run (7.3f);
		Assert.True (Field<bool> (ec, "effectFlg"));
		Assert.InRange (Models (ec) [1].transform.localScale.x, 4, 4.05f);
		Run (0.3f);
		Assert.False (Field<bool> (ec, "effectFlg"));

		ec = Scene (20);
		Until (ec, 51);
		Assert.True (Field<bool> (ec, "effectFlg"));
		Run (0.5f);
		Assert.False (Field<bool> (ec, "effectFlg"));
		Run (6.5f);
		Assert.False (Models (ec) [1].activeSelf);
		Assert.Equal (4, Sounds (ec).Count (s => s == "SE_23"));
	}

	[Fact]
	public void RightModelShrinksAwayAndBothWalkOff ()
	{
		EventController ec = Scene (5);
		Until (ec, 16);
		Run (3.5f);
		Assert.False (Models (ec) [1].activeSelf);

		ec = Scene (12);
		Until (ec, 33);
		Assert.True (Field<bool> (ec, "effectFlg"));
		Assert.Equal (-4, Models (ec) [1].transform.localScale.x);
		Run (2.3f);
		Assert.False (Field<bool> (ec, "effectFlg"));
		Assert.True (Models (ec) [0].transform.position.x >= 10);
	}

	[Fact]
	public void FadesFlashesAndShakes ()
	{
		EventController ec = Scene (2);
		Until (ec, 7);
		Run (1.1f);
		Assert.Equal (0, ec.blackFade.GetComponent<TweenAlpha> ().value);
		Until (ec, 8);
		Run (1.1f);
		Assert.Equal (1, ec.blackFade.GetComponent<TweenAlpha> ().value);

		ec = Scene (10);
		Until (ec, 27);
		Run (1.5f);
		Assert.Equal (3, Sounds (ec).Count (s => s == "SE_23"));
		// Build places Chara1 at x 3.
		Assert.NotEqual (3, Models (ec) [1].transform.position.x);
		Run (0.5f);
		Assert.Equal (0, ec.flashEff.GetComponent<TweenAlpha> ().value);
	}

	[Fact]
	public void EndSavesTheEventAndLoadsBattleOrHomeAndTheLastOpensTheSocialWindow ()
	{
		// After the event, the pending NextEventID becomes CurrentEvent, NextEventID goes to 0 and
		// storyMissonID to -1.
		PlayerPrefs.SetInt ("NextEventID", 7);
		GlobalParam.storyMissonID = 1;
		EventController ec = EventScene.Play (false);
		Assert.Equal ("Battle", Application.loadedLevelName);
		Assert.Equal (new[] { 7, 0, -1 }, new[] { PlayerPrefs.GetInt ("CurrentEvent"), PlayerPrefs.GetInt ("NextEventID"), GlobalParam.storyMissonID });
		Assert.True (ec.blackEff.activeSelf);

		GlobalParam.storyMissonID = 14;
		EventScene.Play (false);
		Assert.Equal ("Home", Application.loadedLevelName);

		GlobalParam.storyMissonID = 20;
		ec = EventScene.Play (false);
		Assert.True (ec.socialWindow.activeSelf);
		Assert.Equal ("Event", Application.loadedLevelName);
	}

	[Fact]
	public void SkipEndsOnceWithItsSound ()
	{
		EventController ec = Scene (1);
		Run (1.1f);
		ec.SkipButton ();
		ec.SkipButton ();
		Assert.Single (Sounds (ec), "SE_0");
		Assert.True (ec.blackEff.activeSelf);
		Run (1.3f);
		Assert.Equal ("Battle", Application.loadedLevelName);
	}

	[Fact]
	public void TextFinishSkipsItsFirstCallThenCompletesTheLine ()
	{
		EventController ec = Scene (1);
		ec.text [0].GetComponent<TypewriterEffect> ().charsPerSecond = 1;
		Run (1.1f);
		// The first TextFinish while the line is typing is ignored; only the second completes the
		// line and sets clickFlg.
		ec.TextFinish ();
		Run (0.4f);
		Assert.False (Field<bool> (ec, "clickFlg"));
		ec.TextFinish ();
		Run (0.4f);
		Assert.True (Field<bool> (ec, "clickFlg"));
	}

	[Fact]
	public void EscapeQuitsOnAndroidOnly ()
	{
		Scene (1);
		Input.Press (KeyCode.Escape);
		MonoBehaviour.Frame (1.0f / 60);
		Assert.False (Application.quit);
		// Application.platform is static, so it is put back before the assert; a failing check
		// cannot leave later tests on Android.
		Application.platform = RuntimePlatform.Android;
		Input.Press (KeyCode.Escape);
		MonoBehaviour.Frame (1.0f / 60);
		Application.platform = RuntimePlatform.LinuxPlayer;
		Assert.True (Application.quit);
		Application.quit = false;
	}

	[Fact]
	public void EveryMissionPlaysToItsEndInBothLanguages ()
	{
		for (int langage = 0; langage < 2; langage++) {
			// Each row of eventCntorrolData is played in both languages. A mission passes when,
			// within Play's two-minute cap, the level changed or the social window opened.
			for (int mission = 0; mission < EventData.eventCntorrolData.GetLength (0); mission++) {
				GlobalParam.storyMissonID = mission;
				GlobalParam.langage = langage;
				EventController ec = EventScene.Play (false);
				Assert.True (Application.loadedLevelName != "Event" || ec.socialWindow.activeSelf, "mission " + mission);
			}
		}
	}
}
