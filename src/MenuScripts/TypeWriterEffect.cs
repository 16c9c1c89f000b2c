/*
 * Reveals the TextMeshPro text one character per letterDelay seconds; StartTyping captures the
 * text and restarts the coroutine, SkipWriting stops it and shows the captured text.
 */
using System.Collections;
using UnityEngine;
using TMPro;

//Types its text out letter by letter
public class TypeWriterEffect : MonoBehaviour
{
    public float letterDelay = 0.04f;

    TextMeshPro textMesh;
    string fullText;

    void Awake()
    {
        textMesh = GetComponent<TextMeshPro>();
    }

    public void StartTyping()
    {
        fullText = textMesh.text;
        StopAllCoroutines();
        StartCoroutine(Type());
    }

    public void SkipWriting()
    {
        StopAllCoroutines();
        if (fullText != null)
        {
            textMesh.text = fullText;
        }
    }

    IEnumerator Type()
    {
        // The <= bound gives Length+1 steps, so the text starts empty and ends whole.
        for (int i = 0; i <= fullText.Length; i++)
        {
            textMesh.text = fullText.Substring(0, i);
            yield return new WaitForSeconds(letterDelay);
        }
    }
}
