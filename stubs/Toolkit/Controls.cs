// Stand-in for the controls of the Unity 4 sprite & UI toolkit: AutoSpriteControlBase, UIButton,
// UIStateToggleBtn, UIRadioBtn, UIProgressBar and the text label SpriteText. There is no touch input:
// the start program and the tests press a control with Click(), which does what a tap on it does
// (toggle or select first, then call methodToInvoke on scriptWithMethodToInvoke), when a UI camera of
// the scene's UIManager takes input from the control's layer.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A control: on Click it invokes methodToInvoke (any visibility; a one-parameter method gets the control)
/// on scriptWithMethodToInvoke.
/// </summary>
public class AutoSpriteControlBase : AutoSpriteBase
{
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = string.Empty;
    public bool controlIsEnabled = true;

    /// <summary>
    /// Presses the control. False (nothing happens) when its object is not active in the hierarchy, the
    /// component is disabled, controlIsEnabled is false or no UI camera takes input from its layer.
    /// </summary>
    public bool Click()
    {
        if (!this.gameObject.activeInHierarchy || !this.enabled || !this.controlIsEnabled || !this.SeenByUICamera())
        {
            return false;
        }

        this.OnPressed();

        if (this.scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(this.methodToInvoke))
        {
            MethodInfo method = FindMethod(this.scriptWithMethodToInvoke.GetType(), this.methodToInvoke);
            if (method == null)
            {
                throw new MissingMethodException(this.scriptWithMethodToInvoke.GetType().Name, this.methodToInvoke);
            }
            object[] arguments = method.GetParameters().Length == 1 ? new object[] { this } : null;
            method.Invoke(method.IsStatic ? null : this.scriptWithMethodToInvoke,
                BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
        return true;
    }

    /// <summary>True when the scene has no UIManager, or one of its UI cameras has the control's layer in its mask.</summary>
    private bool SeenByUICamera()
    {
        UnityEngine.Object[] managers = UnityEngine.Object.FindObjectsOfType(typeof(UIManager));
        if (managers.Length == 0)
        {
            return true;
        }
        foreach (EZCameraSettings settings in ((UIManager)managers[0]).uiCameras)
        {
            if ((settings.mask & (1 << this.gameObject.layer)) != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>What the control itself does when pressed, before the method is invoked.</summary>
    protected virtual void OnPressed()
    {
    }

    private static MethodInfo FindMethod(Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
            BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (; type != null; type = type.BaseType)
        {
            MethodInfo withParameter = null;
            foreach (MethodInfo method in type.GetMethods(flags))
            {
                if (method.Name != name)
                {
                    continue;
                }
                int count = method.GetParameters().Length;
                if (count == 0)
                {
                    return method;
                }
                if (count == 1 && withParameter == null)
                {
                    withParameter = method;
                }
            }
            if (withParameter != null)
            {
                return withParameter;
            }
        }
        return null;
    }
}

public class UIButton : AutoSpriteControlBase
{
}

/// <summary>A button that steps through named states ("on", "off" by default) on each press.</summary>
public class UIStateToggleBtn : AutoSpriteControlBase
{
    public string[] states = { "on", "off" };

    private int _state;

    public string StateName
    {
        get { return this.states[this._state]; }
    }

    public void SetToggleState(string stateName)
    {
        int index = Array.IndexOf(this.states, stateName);
        if (index < 0)
        {
            throw new ArgumentException("UIStateToggleBtn " + this.name + " has no state " + stateName);
        }
        this._state = index;
    }

    protected override void OnPressed()
    {
        this._state = (this._state + 1) % this.states.Length;
    }
}

/// <summary>
/// A radio button: the radio buttons under the same parent form a group, and setting one clears the others.
/// </summary>
public class UIRadioBtn : AutoSpriteControlBase
{
    private bool _value;

    public bool Value
    {
        get { return this._value; }
        set
        {
            this._value = value;
            Transform parent = this.transform.parent;
            if (!value || parent == null)
            {
                return;
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                UIRadioBtn sibling = parent.GetChild(i).GetComponent<UIRadioBtn>();
                if (sibling != null && sibling != this)
                {
                    sibling._value = false;
                }
            }
        }
    }

    protected override void OnPressed()
    {
        this.Value = true;
    }
}

/// <summary>A bar filled to Value, from 0 to 1.</summary>
public class UIProgressBar : AutoSpriteControlBase
{
    private float _value;

    public float Value
    {
        get { return this._value; }
        set { this._value = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }
}

/// <summary>A text label: its text and whether it is hidden.</summary>
public class SpriteText : MonoBehaviour
{
    public string text = string.Empty;

    private bool _hidden;

    public string Text
    {
        get { return this.text; }
        set { this.text = value ?? string.Empty; }
    }

    public void Hide(bool tf)
    {
        this._hidden = tf;
    }

    public bool IsHidden()
    {
        return this._hidden;
    }
}
