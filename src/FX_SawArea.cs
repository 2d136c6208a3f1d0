/*
 * Plays the attached AudioSource with _audioClip and, each frame, sets its volume from the
 * smallest distance passed to UpdateVolume since the previous Update. Callers report distances,
 * Update turns the minimum into a volume and then clears it, and a cleared level stops the sound.
 */
using UnityEngine;

public class FX_SawArea : MonoBehaviour
{
    public AudioClip _audioClip;

    private AudioSource _audioSource;
    private float       _minDistance;

    /// <summary>
    /// Fetches the AudioSource on first use and assigns _audioClip to it.
    /// </summary>
    private AudioSource AudioSource
    {
        get
        {
            if (_audioSource == null)
            {
                _audioSource      = GetComponent<AudioSource>();
                _audioSource.clip = _audioClip;
            }
            return _audioSource;
        }
    }

    private void Start()
    {
    }

    public void PlayFX()
    {
        if (AudioSource.isPlaying)
            return;
        AudioSource.Play();
    }

    private void Update()
    {
        if (GameManager.IsLevelClear)
        {
            StopFX();
            return;
        }

        if (_minDistance == float.MaxValue)
            return;

        if (_minDistance <= 3) // if smaller distance than 3, max volume
        {
            if (AudioSource.volume != 1)
                AudioSource.volume = 1;
        }
        else // else attenuate
        {
            // Fades linearly from 1 at distance 3 to 0 at 31, rounded to hundredths; distance 10
            // gives 1 - 7/28 = 0.75.
            float volume = Mathf.Round((1 - ((_minDistance - 3)/28))*100)/100;
            if (volume < 0)
                volume = 0;
            if (AudioSource.volume != volume)
                AudioSource.volume = volume;
        }

        // Clears the minimum so a frame with no reports leaves the volume unchanged.
        _minDistance = float.MaxValue;
    }

    public void StopFX()
    {
        // Checks the field first so stopping never triggers the lazy lookup.
        if (_audioSource != null && AudioSource.isPlaying)
            AudioSource.Stop();
    }

    public void UpdateVolume(float distance)
    {
        if (distance < _minDistance)
            _minDistance = distance;
    }
}
