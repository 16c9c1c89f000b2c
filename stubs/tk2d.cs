// Stand-in for 2D Toolkit (tk2d), sprites and UI: plain, it keeps what the scripts set.
using UnityEngine;

public class tk2dBaseSprite : Component
{
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    public string spriteName;
    public int SortingOrder;

    public void SetSprite(string name) => spriteName = name;

    // A unit sprite, scaled by its scale and its object's scale.
    public Bounds GetBounds() => new Bounds(transform.position, Vector3.Scale(scale, transform.lossyScale));
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dTiledSprite : tk2dBaseSprite { }

public class tk2dClippedSprite : tk2dBaseSprite
{
    public Vector2 clipTopRight = new Vector2(1, 1);
}

// The button the host presses.
public class tk2dUIItem : MonoBehaviour { }

public class tk2dUITweenItem : MonoBehaviour { }

public class tk2dCameraAnchor : MonoBehaviour
{
    public Vector2 AnchorOffsetPixels;
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public float ContentLength;

    // The vertical extent of its content.
    public float MeasureContentLength()
    {
        float top = 0, bottom = 0;
        foreach (Transform t in GetComponentsInChildren<Transform>())
        {
            float y = t.position.y - transform.position.y;
            top = Mathf.Clamp(y, top, float.MaxValue);
            bottom = Mathf.Clamp(y, float.MinValue, bottom);
        }
        return top - bottom;
    }
}
