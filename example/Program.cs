// Does Unity's part, no more: "event <storyMissonID> [en] [skip]" builds the Event scene as the scene
// holds it and runs its frames; "state" makes a few GetState calls as the game's other scenes make them.
using System;
using UnityEngine;

public static class EventScene
{
	static GameObject Make (string name, bool active)
	{
		GameObject obj = new GameObject (name);
		obj.SetActive (active);
		return obj;
	}

	/// <summary>
	/// Adds a TweenAlpha that runs for duration seconds and then calls onFinished. The object is
	/// returned so the result can go straight into a controller field.
	/// </summary>
	static GameObject Tween (GameObject obj, float duration, Action onFinished)
	{
		TweenAlpha tween = obj.AddComponent<TweenAlpha> ();
		tween.duration = duration;
		tween.onFinished.Add (onFinished);
		return obj;
	}

	//Event シーンのオブジェクトを作ってつなぐ
	public static EventController Build ()
	{
		// Loading the level clears every behaviour and invoke left from an earlier scene. It must
		// therefore come before the controller and its parts are created, or they would drop out
		// of the frame loop.
		Application.LoadLevel ("Event");
		EventController ec = new GameObject ("EventController").AddComponent<EventController> ();
		ec.text = new UILabel[2];
		ec.textWindow = new GameObject[2];
		ec.chara = new GameObject[2];
		// Index 0 is the left side and 1 the right; i * 6 - 3 puts Chara0 at x -3 and Chara1 at x
		// 3.
		for (int i = 0; i < 2; i++) {
			ec.textWindow [i] = Make ("TextWindow" + i, false);
			ec.text [i] = ec.textWindow [i].AddComponent<UILabel> ();
			TypewriterEffect typewriter = ec.textWindow [i].AddComponent<TypewriterEffect> ();
			// A disabled typewriter gets no Update and ignores Finish, so the text waits until
			// something enables it. When it ends, it reports to the controller through
			// TextFinishOnFlg.
			typewriter.enabled = false;
			typewriter.onFinished.Add (ec.TextFinishOnFlg);
			ec.chara [i] = Make ("Chara" + i, true);
			ec.chara [i].transform.position = new Vector3 (i * 6 - 3, 0, 0);
		}
		ec.homeObj = Make ("Home", true);
		ec.battleObj = Make ("Battle", true);
		ec.BGRendarer = new MeshRenderer[] { Make ("BG", true).AddComponent<MeshRenderer> () };
		ec.GrandRendarer = new MeshRenderer[] { Make ("Grand", true).AddComponent<MeshRenderer> () };
		// Both renderers sit under Battle, so hiding battleObj takes them out of the active
		// hierarchy too.
		ec.BGRendarer [0].transform.parent = ec.battleObj.transform;
		ec.GrandRendarer [0].transform.parent = ec.battleObj.transform;
		ec.blackFade = Make ("BlackFade", false);
		ec.blackFade.AddComponent<TweenAlpha> ().enabled = false;
		ec.flashEff = Tween (Make ("Flash", false), 0.2f, ec.EndFlashEffect);
		ec.flashSlowEff = Tween (Make ("FlashSlow", false), 4.0f, ec.EndFlashSlowEffect);
		ec.blackEff = Make ("BlackEff", false);
		ec.holyLight = Make ("HolyLight", false);
		ec.socialWindow = Make ("SocialWindow", false);
		ec.soundControoler = new GameObject ("Sound").AddComponent<SoundController> ();
		return ec;
	}

	//1/60 秒ごとのフレーム、0.5 秒ごとにクリック。レベルを読むかソーシャルウィンドウが開くまで
	public static EventController Play (bool skip)
	{
		EventController ec = Build ();
		string[] shown = { "", "" };
		// Runs at most 60 * 120 = 7200 frames, two minutes at 60 a second. It stops early once the
		// level leaves Event or the social window opens.
		for (int frame = 1; frame < 60 * 120 && Application.loadedLevelName == "Event" && !ec.socialWindow.activeSelf; frame++) {
			// Every 30th frame, once each half second, a click is down for the one Frame call that
			// follows.
			if (frame % 30 == 0) {
				Input.Press (KeyCode.Mouse0);
			}
			MonoBehaviour.Frame (1.0f / 60);
			for (int i = 0; i < 2; i++) {
				if (ec.text [i].text != shown [i]) {
					shown [i] = ec.text [i].text;
					Console.WriteLine ((i == 0 ? "left:  " : "right: ") + shown [i]);
					// SkipButton is pressed only once, right after the first line appears;
					// clearing the flag keeps it from being pressed again.
					if (skip) {
						Console.WriteLine ("skip");
						ec.SkipButton ();
						skip = false;
					}
				}
			}
		}
		return ec;
	}

	public static void Main (string[] args)
	{
		if (args.Length == 1 && args [0] == "state") {
			State ();
			return;
		}
		if (args.Length < 2 || args [0] != "event") {
			Console.WriteLine ("usage: event <storyMissonID> [en] [skip] | state");
			return;
		}
		GlobalParam.storyMissonID = int.Parse (args [1]);
		// Flags count only from position 2 on, after the ID, so their order is free: "event 3 skip
		// en" gives English and a skip.
		GlobalParam.langage = Array.IndexOf (args, "en") > 1 ? 1 : 0;
		EventController ec = Play (Array.IndexOf (args, "skip") > 1);
		Console.WriteLine (ec.socialWindow.activeSelf ? "social window opened" : "level loaded: " + Application.loadedLevelName);
		Console.WriteLine ("areaID " + GlobalParam.areaID + ", MissionID " + GlobalParam.MissionID + ", CurrentEvent " + PlayerPrefs.GetInt ("CurrentEvent"));
	}

	//新しいゲーム、アイテム、装備、パーティ、そして一覧とステータス
	static void State ()
	{
		GetState.GameDataInstance ();
		// The second argument is added to the owned count: one of item 0, two of item 3 and one of
		// item 4.
		GetState.SetItemData (0, 1);
		GetState.SetItemData (3, 2);
		GetState.SetItemData (4, 1);
		// Item 3 goes into slot 0 of unit 0, which takes one off its owned count.
		GetState.SetUnitQuietItem (3, 0, 0);
		GetState.SetAdventureMenber (new int[] { 0, -1, -1, -1, -1, -1, -1, -1 });
		Console.WriteLine ("party: " + PlayerPrefs.GetString ("MissionMember"));
		// Mode 0 lists the party with the player's unit first; mode 2 lists every owned unit.
		GetState.GetUnitData (-1, 0);
		PrintUnits ("party list");
		GetState.GetUnitData (-1, 2);
		PrintUnits ("owned units");
		Console.WriteLine ("unit 0 stats: " + string.Join (" ", GetState.GetUnitStatsu (true, 0)));
		GetState.GetItemData (-1, false, 0);
		foreach (ItemDataList item in GetState.haveItemDataList) {
			Console.WriteLine ("item " + item.ID + " for unit 0: type " + item.type + ", kind " + item.kind + ", effect " + item.koukaNum + ", owned " + item.haveNum);
		}
		GetState.GetPlayerStatsu ();
		Console.WriteLine ("gold: " + GlobalParam.haveGold);
	}

	static void PrintUnits (string title)
	{
		Console.WriteLine (title + ":");
		foreach (UnitDataList u in GetState.unitDataList) {
			Console.WriteLine ("  unit " + u.ID + " Lv" + u.Level + " Atk " + u.Atk + " Mgk " + u.Mgk + " Hp " + u.Hp + " Def " + u.Def + " Spe " + u.Spe + " Cri " + u.CriPer);
		}
	}
}
