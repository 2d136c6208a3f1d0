/*
 * Starts and stops a single AudioSource on this object and tracks whether it was asked to play.
 */
using UnityEngine;

public class MusicGamePlay : MonoBehaviour
{
	private AudioSource _audio;

	private enum State
	{
		Stop,
		Play,
	}

	State _myState;

	private AudioSource Audio
	{
		get
		{
			if (_audio == null)
				_audio = GetComponent<AudioSource>();
			return _audio;
		}
	}

	public void Start()
	{
	}

	public bool IsPlaying
	{
		get
		{
			return _myState != State.Stop;
		}
	}
	
	public void Stop()
	{
		if (_myState == State.Play)
		{
			_myState = State.Stop;
			Audio.Stop();
		}
	}

	/// <summary>
	/// Returns 0 and ignores writes until Play has fetched the AudioSource.
	/// </summary>
	public float Volume
	{
		get
		{
			if (_audio == null)
				return 0;
			return Audio.volume;
		}
		set
		{
			if (_audio != null)
				Audio.volume = value;
		}
	}

	public void Play()
	{
		if (_myState == State.Stop)
		{
			_myState = State.Play;
			Audio.Play();
		}
	}
}
