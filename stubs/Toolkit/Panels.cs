// Stand-in for the panel and camera managers of the Unity 4 sprite & UI toolkit: UIPanelManager (the
// menu's panels, its direct children, shown one at a time), UIManager (the UI cameras that take input)
// and EZCameraSettings. Panels appear at once; the direction of a transition is not animated.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one of its direct children at a time; which ones are active at start is the scene's choice.
/// </summary>
public class UIPanelManager : MonoBehaviour
{
    public enum MENU_DIRECTION
    {
        Forwards,
        Backwards,
        LEFT,
        RIGHT,
        IN_TO_LEFT
    }

    /// <summary>Deactivates the panels shown (its other active children) and activates the child of that name.</summary>
    public void BringIn(string panelName, MENU_DIRECTION direction)
    {
        Transform panel = this.transform.FindChild(panelName);
        if (panel == null)
        {
            throw new System.ArgumentException("UIPanelManager " + this.name + " has no panel " + panelName);
        }

        for (int i = 0; i < this.transform.childCount; i++)
        {
            GameObject child = this.transform.GetChild(i).gameObject;
            if (child != panel.gameObject && child.activeSelf)
            {
                child.SetActive(false);
            }
        }
        if (!panel.gameObject.activeSelf)
        {
            panel.gameObject.SetActive(true);
        }
    }
}

/// <summary>One UI camera: the camera, the layers it sees and how far its input rays reach.</summary>
public class EZCameraSettings
{
    public Camera camera;
    public int mask;
    public float rayDepth;
}

/// <summary>Keeps the list of UI cameras that receive input.</summary>
public class UIManager : MonoBehaviour
{
    public EZCameraSettings[] uiCameras = new EZCameraSettings[0];

    public void AddCamera(Camera cam, int mask, float depth, int index)
    {
        List<EZCameraSettings> cameras = new List<EZCameraSettings>(this.uiCameras);
        EZCameraSettings settings = new EZCameraSettings();
        settings.camera = cam;
        settings.mask = mask;
        settings.rayDepth = depth;
        cameras.Insert(index < 0 ? 0 : (index > cameras.Count ? cameras.Count : index), settings);
        this.uiCameras = cameras.ToArray();
    }

    public void RemoveCamera(int index)
    {
        List<EZCameraSettings> cameras = new List<EZCameraSettings>(this.uiCameras);
        cameras.RemoveAt(index);
        this.uiCameras = cameras.ToArray();
    }
}
