// Small working replacement of NGUI's UILabel, TypewriterEffect and TweenAlpha (global namespace),
// written from the game's calls: only the members that the scripts, the example and the tests use.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

// reveals its label's text at charsPerSecond while enabled; on-finished once the whole text shows.
// A disabled one is not typing, and Finish leaves it as it is.
public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;
	public List<Action> onFinished = new List<Action> ();
	float shown;
	bool finished;

	public void ResetToBeginning ()
	{
		shown = 0;
		finished = false;
	}

	public void Finish ()
	{
		if (enabled && !finished) {
			finished = true;
			foreach (Action callback in onFinished.ToArray ()) {
				callback ();
			}
		}
	}

	void Update ()
	{
		shown += charsPerSecond * Time.deltaTime;
		if (shown >= GetComponent<UILabel> ().text.Length) {
			Finish ();
		}
	}
}

// moves alpha toward the end of its direction while enabled, then disables itself and calls on-finished
public class TweenAlpha : MonoBehaviour
{
	public float duration = 1.0f;
	public float value;
	public List<Action> onFinished = new List<Action> ();
	float direction = 1;

	public void PlayForward ()
	{
		direction = 1;
		enabled = true;
	}

	public void PlayReverse ()
	{
		direction = -1;
		enabled = true;
	}

	void Update ()
	{
		value = Math.Clamp (value + direction * Time.deltaTime / duration, 0, 1);
		if (value == (direction > 0 ? 1 : 0)) {
			enabled = false;
			foreach (Action callback in onFinished.ToArray ()) {
				callback ();
			}
		}
	}
}
