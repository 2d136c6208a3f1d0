using UnityEngine;

/// <summary>
/// A backdrop that follows the camera at a factor, so that it seems farther away than the stage: 1
/// keeps it fixed on the screen, 0 leaves it fixed in the world. The wall background carries one, and
/// so does each parallax group (with its own factor).
/// </summary>
public class WallBackgroundManager : MonoBehaviour
{
    public float _factor = 0.9f;

    private Transform _camera;
    private Vector3 _cameraStart;
    private Vector3 _start;

    /// <summary>
    /// Starts again from where the camera now is (a new stage): the backdrop is centred on the camera
    /// and follows it from there.
    /// </summary>
    public void Reset()
    {
        this._camera = Camera.main.transform;
        this._cameraStart = this._camera.position;
        this._start = new Vector3(this._cameraStart.x, this._cameraStart.y, this.transform.position.z);
        this.transform.position = this._start;
    }

    /// <summary>Moves by the camera's way since the last Reset times the factor.</summary>
    public void ManualUpdate()
    {
        if (this._camera == null)
        {
            this.Reset();
        }

        Vector3 moved = (this._camera.position - this._cameraStart) * this._factor;
        this.transform.position = this._start + new Vector3(moved.x, moved.y, 0);
    }
}
