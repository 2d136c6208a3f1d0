/*
 * Plays a boss intro clip and then hands over to a separate music source, both found as children
 * named Intro and Music. Play starts the intro from the stopped state, Update watches its playback
 * position to start the music, and Stop halts both.
 */
using UnityEngine;

public class MusicBoss : MonoBehaviour
{
	private AudioSource _intro;
	private AudioSource _music;

	private enum State
	{
		Stop,
		Intro,
		Music,
	}

	State _myState;

	bool _canChangeIntro = false;

	private AudioSource Intro
	{
		get
		{
			if (_intro == null)
				Init();
			return _intro;
		}
	}

	private AudioSource Music
	{
		get
		{
			if (_music == null)
				Init();
			return _music;
		}
	}

	private void Init()
	{
		_intro = transform.FindChild("Intro").GetComponent<AudioSource>();
		_music = transform.FindChild("Music").GetComponent<AudioSource>();
	}

	void Update ()
	{
		switch (_myState)
		{
			case State.Intro:
				if (_intro.timeSamples > 0)
				{
					_canChangeIntro = true;
				}
				// Switches when the intro is within Constants.ClipSamples of its end, or when it
				// has started and its position is back at 0 after having moved past it.
				if ((_intro.timeSamples > _intro.clip.samples - Constants.ClipSamples) || (_canChangeIntro && _intro.timeSamples == 0))
				{
					_myState = State.Music;
					_music.Play();
					_canChangeIntro = false;
				}
				break;

			case State.Music:
				break;
		}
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
		if (_myState != State.Stop)
		{
			_myState = State.Stop;
			_intro.Stop();
			_music.Stop();
		}
	}
	
	public void Play()
	{
		if (_myState == State.Stop)
		{
			_canChangeIntro = false;
			_myState = State.Intro;
			Intro.Play();
		}
	}
}
