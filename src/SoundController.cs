/*
 * Plays numbered sounds on the object's AudioSource: effects from Sound/SE_<num> as one-shots, and
 * music from Sound/BGM_<num> as the new playing clip.
 */
using UnityEngine;

//効果音とBGMを番号で鳴らす
public class SoundController : MonoBehaviour
{
	public void SoundPlay (int num)
	{
		GetComponent<AudioSource> ().PlayOneShot ((AudioClip)Resources.Load ("Sound/SE_" + num));
	}

	public void CallBGMChange (int num)
	{
		AudioSource bgm = GetComponent<AudioSource> ();
		bgm.clip = (AudioClip)Resources.Load ("Sound/BGM_" + num);
		bgm.Play ();
	}
}
