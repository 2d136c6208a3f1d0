using UnityEngine;

public class Rotate : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void FixedUpdate()
    {
        // Turns by a fixed half degree per physics step, so the speed depends on the fixed
        // timestep.
        transform.Rotate(new Vector3(0, 0, -0.5F));
    }
}
