// Small working replacement for the NGUI interface kit (not NGUI's code), written from the game's
// calls: widgets, buttons and their delegates, popup list, text list, slider, tweens and
// localization, plus the click and press the host delivers as NGUI's camera would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
    readonly Callback callback;

    public EventDelegate(Callback call) { callback = call; }

    public static void Add(List<EventDelegate> list, Callback call) { list.Add(new EventDelegate(call)); }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (var d in list.ToList()) d.callback();
    }
}

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
    public string text;
    public bool autoResizeBoxCollider;
}

public class UISprite : UIWidget
{
    public float fillAmount = 1f;
}

public class UITexture : UIWidget { }

public class UI2DSprite : UIWidget { }

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>Host: a click reaches the object only while it is active, its collider (if any) is on and its button (if any) is enabled.</summary>
    public static bool Clickable(GameObject target)
    {
        var collider = target.GetComponent<BoxCollider>();
        var button = target.GetComponent<UIButton>();
        return target.activeInHierarchy && (collider == null || collider.enabled) && (button == null || button.isEnabled);
    }

    /// <summary>Host: runs the button's onClick when a click reaches the object.</summary>
    public static void Click(GameObject target)
    {
        var button = target.GetComponent<UIButton>();
        if (button != null && Clickable(target)) EventDelegate.Execute(button.onClick);
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string selection;

    /// <summary>Setting a new value runs onChange with current set to this list.</summary>
    public string value
    {
        get { return selection; }
        set
        {
            if (selection == value) return;
            selection = value;
            var previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }

    public void Clear() { items.Clear(); }
}

/// <summary>Shows its paragraphs, one a line, in the label it is given.</summary>
public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public List<string> paragraphs = new List<string>();

    public void Add(string text) { paragraphs.Add(text); Show(); }
    public void Clear() { paragraphs.Clear(); Show(); }
    void Show() { if (textLabel != null) textLabel.text = string.Join("\n", paragraphs); }
}

public class UISlider : MonoBehaviour
{
    [SerializeField] float current;
    public float value { get { return current; } set { current = Mathf.Clamp01(value); } }
}

public static class Localization
{
    public static string[] knownLanguages;
    public static string language;
}

/// <summary>Moves its target between from and to over duration while enabled; it stops itself at either end.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float factor;
    int direction = 1;

    protected UITweener() { enabled = false; }

    public void PlayForward() { direction = 1; enabled = true; }
    public void PlayReverse() { direction = -1; enabled = true; }
    public void ResetToBeginning() { factor = direction > 0 ? 0f : 1f; Sample(factor); }

    void Update()
    {
        factor = Mathf.Clamp01(factor + direction * (duration > 0 ? Time.deltaTime / duration : 1f));
        Sample(factor);
        if ((direction > 0 && factor >= 1f) || (direction < 0 && factor <= 0f)) enabled = false;
    }

    protected abstract void Sample(float f);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;
    protected override void Sample(float f) { var w = GetComponent<UIWidget>(); if (w != null) w.alpha = from + (to - from) * f; }
}

public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;
    protected override void Sample(float f) { var w = GetComponent<UIWidget>(); if (w != null) w.color = Color.Lerp(from, to, f); }
}
