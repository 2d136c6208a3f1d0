/*
 * Plays one clip from _fxs on this object's AudioSource, picked at random but never the same clip
 * twice in a row when there are two or more clips. The AudioSource is looked up lazily on first
 * use, so the play, stop and IsPlaying members work in any order after creation.
 */
using UnityEngine;

public class DefaultFX : MonoBehaviour
{
	public AudioClip[] _fxs;
	private int _lastPlayed;
	private AudioSource _audioSource;

	// Use this for initialization
	private void Start()
	{
	
	}

    /// <summary>
    /// Volume is set on the cached AudioSource before delegating, so it persists for later calls to
    /// the parameterless PlayFX.
    /// </summary>
    public void PlayFX(float volume)
    {
        if (_audioSource == null)
        {
            _audioSource = GetComponent<AudioSource>();
        }
        _audioSource.volume = volume;
        PlayFX();
    }

    public bool IsPlaying
    {
        get
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
            return _audioSource.isPlaying;
        }
    }

    public void PlayFX()
    {
        // Random.Range with ints excludes the upper bound. With three clips and the last played at
        // index 1, a roll of 1 becomes 2. A roll of 2 after playing 2 wraps to (2+1)%3 = 0.
        var rand = Random.Range(0, _fxs.Length);
        if (_fxs.Length != 1 && rand == _lastPlayed)
        {
            rand = (rand + 1) % _fxs.Length;
        }

        if (_audioSource == null)
        {
            _audioSource = GetComponent<AudioSource>();
        }

        // Stopping first makes a new call cut off the current clip rather than overlap it.
        if (_audioSource.isPlaying)
        {
            _audioSource.Stop();
        }

        _audioSource.clip = _fxs[rand];
        _audioSource.Play();

        _lastPlayed = rand;
    }

    public void StopFX()
    {
        if (_audioSource != null)
        {
            _audioSource.Stop();
        }
    }
}
