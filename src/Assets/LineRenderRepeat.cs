/*
 * Draw sets a LineRenderer's two points from startPos to endPos, either at once or, when animate
 * is set, by growing the end point over animationTime.
 */
using UnityEngine;

//Dotted line between two map checkpoints
public class LineRenderRepeat : MonoBehaviour
{
    public LineRenderer line;

    [Space(15)]
    public Vector3 startPos;
    public Vector3 endPos;

    [Space(15)]
    public bool animate;
    public float animationTime = 1f;

    public void Draw()
    {
        if (!animate)
        {
            line.SetPositions(new Vector3[] { startPos, endPos });
            return;
        }

        line.SetPositions(new Vector3[] { startPos, startPos });
        // t runs from 0 to 1, so at t = 0.5 the end point is halfway.
        LeanTween.value(gameObject, 0f, 1f, animationTime).setOnUpdate((float t) =>
        {
            line.SetPosition(1, startPos + (endPos - startPos) * t);
        });
    }
}
