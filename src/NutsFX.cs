/*
 * Plays clips from _fxs in turn, one per PlayFX call, restarting the sequence after a pause.
 */
using UnityEngine;

public class NutsFX : MonoBehaviour
{
	public AudioClip[] _fxs;

	float _lastPlayedTime;
	int   _toPlay;
	private float _timeToRestart = 3.0f;

	AudioSource _audioSource;

	private void Start()
	{

	}

	public void PlayFX()
	{
	
		// A gap over 3 s restarts at clip 0; otherwise the index advances and wraps, e.g. 2 to 0
		// with three clips.
		if (Time.time - _lastPlayedTime > _timeToRestart)
			_toPlay = 0;
		else
			_toPlay = (_toPlay + 1) % _fxs.Length;
		_lastPlayedTime = Time.time;

		if (_audioSource == null)
			_audioSource = GetComponent<AudioSource>();

		if (_audioSource.isPlaying)
			_audioSource.Stop();
		_audioSource.clip = _fxs[_toPlay];
		_audioSource.Play();

	}

	public void StopFX()
	{
		if (_audioSource != null)
			_audioSource.Stop();
	}
}
