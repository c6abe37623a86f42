// Stand-in for the Daikon Forge GUI library: each control keeps its state (visibility, opacity,
// text, value); nothing is drawn.
using UnityEngine;

public class dfControl : MonoBehaviour
{
    float opacity = 1;
    public bool IsVisible { get; set; } = true;
    public bool IsEnabled { get; set; } = true;
    public float Opacity { get { return opacity; } set { opacity = Mathf.Clamp(value, 0, 1); } }
    public void Enable() { IsEnabled = true; }
    public void Disable() { IsEnabled = false; }
}

public class dfLabel : dfControl
{
    public string Text = "";
}

public class dfButton : dfControl
{
    public string Text = "";
}

public class dfSprite : dfControl { }

public class dfProgressBar : dfControl
{
    public float Value;
}

public class dfWebSprite : dfControl
{
    public Texture2D Texture;
}

public class dfMouseEventArgs { }

/// <summary>Keeps its control over a scene object.</summary>
public class dfFollowObject : MonoBehaviour
{
    public GameObject attach;
    public void SetObject() { transform.position = attach.transform.position; }
}
