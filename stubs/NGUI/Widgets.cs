// Stand-in for NGUI's widgets and panels: plain holders of alpha, colour, depth, size, text,
// sprite and texture names. Nothing is drawn and anchors do no layout.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();

    public abstract float alpha { get; set; }

    /// <summary>
    /// Own alpha times the final alpha of the nearest UIRect on an ancestor object.
    /// </summary>
    public float finalAlpha
    {
        get
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                UIRect rect = t.GetComponent<UIRect>();
                if (rect != null)
                {
                    return alpha * rect.finalAlpha;
                }
            }
            return alpha;
        }
    }

    /// <summary>
    /// Empty here, as are the two methods below, while NGUI recomputes a rect's edges from its
    /// anchor targets; these anchors never move anything.
    /// </summary>
    public void ResetAndUpdateAnchors()
    {
    }

    public void UpdateAnchors()
    {
    }

    public void ParentHasChanged()
    {
    }
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }

    [SerializeField] Color mColor = Color.white;
    [SerializeField] Texture mTexture;

    public int depth;
    public int width = 100;
    public int height = 100;
    public Pivot pivot = Pivot.Center;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public virtual Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}

public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 40;
    public UIFont bitmapFont;
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
}

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = value; }
    }

    /// <summary>
    /// Empty here, where NGUI rebuilds the panel's draw calls.
    /// </summary>
    public void Refresh()
    {
    }
}

public class UIFont : UnityEngine.Object
{
}
