/*
 * Plays the attached AudioSource and, each frame, sets its volume from the smallest distance
 * passed to UpdateVolume since the previous Update, then clears that minimum; a cleared level
 * stops it. The source is fetched in Start or PlayFX and keeps whatever clip it already holds.
 */
using UnityEngine;

public class FX_ShockArea : MonoBehaviour
{
    private AudioSource _audioSource;
    private float _minDistance;

    private void Start()
    {
        if (_audioSource == null)
            _audioSource = GetComponent<AudioSource>();
    }

    public void PlayFX()
    {
        if (_audioSource == null)
            _audioSource = GetComponent<AudioSource>();

        if (_audioSource.isPlaying)
            return;
        _audioSource.Play();
    }

    private void Update()
    {
        if (GameManager.IsLevelClear)
        {
            StopFX();
            return;
        }

        // No distance was reported since the last frame, so keep the current volume.
        if (_minDistance == float.MaxValue)
            return;

        if (_minDistance <= 3) // if smaller distance than 3, max volume
        {
            if (_audioSource.volume != 1)
                _audioSource.volume = 1;
        }
        else // else attenuate
        {
            // Distance 17 gives 1 - 14/28 = 0.5; from 31 on the result is clamped to 0.
            float volume = Mathf.Round((1 - ((_minDistance - 3) / 28.0f)) * 100) / 100;
            if (volume < 0)
                volume = 0;
            if (_audioSource.volume != volume)
                _audioSource.volume = volume;
        }

        _minDistance = float.MaxValue;
    }

    public void StopFX()
    {
        if (_audioSource != null && _audioSource.isPlaying)
            _audioSource.Stop();
    }

    public void UpdateVolume(float distance)
    {
        if (distance < _minDistance)
            _minDistance = distance;
    }
}
