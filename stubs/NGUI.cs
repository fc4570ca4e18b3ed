// Stand-in for NGUI's tweens and label (UI rendering), which are not on this machine: a plain stand-in
// that keeps what was asked of it and draws nothing.
using UnityEngine;

public class UITweener : MonoBehaviour {
    public float duration = 1f;
    /// <summary>
    /// "forward" or "reverse", as last played; null before any play.
    /// </summary>
    public string direction;

    public void PlayForward () {
        direction = "forward";
    }

    public void PlayReverse () {
        direction = "reverse";
    }
}

public class TweenAlpha : UITweener {
}

public class TweenPosition : UITweener {
}

public class UILabel : MonoBehaviour {
    public string text;
}
