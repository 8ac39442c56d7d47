/*
 * Start makes the eight children once; LateUpdate copies the main TextMesh's text, font, material
 * and layout onto each of them every frame after all Updates, so a text changed in an Update is
 * outlined in that same frame.
 */
using UnityEngine;

// Outlines its TextMesh with eight copies of the text behind it, in outlineColor, offset by 0.01.
public class TextOutline : MonoBehaviour
{
    public Color outlineColor = new Color(0, 0, 0);

    private TextMesh textMesh;
    private TextMesh[] outlines = new TextMesh[8];

    private void Start()
    {
        textMesh = GetComponent<TextMesh>();
        for (int i = 0; i < outlines.Length; i++)
        {
            GameObject outline = new GameObject("Outline");
            outline.layer = gameObject.layer;
            outline.transform.parent = transform;
            // Steps of 45 degrees around a circle of radius 0.01: i = 0 gives (0.01, 0), i = 2
            // gives (0, 0.01), i = 5 about (-0.0071, -0.0071).
            float angle = i * Mathf.PI / 4;
            outline.transform.localPosition = new Vector3(Mathf.Cos(angle) * 0.01f, Mathf.Sin(angle) * 0.01f, 0.001f);
            outlines[i] = outline.AddComponent<TextMesh>();
        }
    }

    private void LateUpdate()
    {
        // sharedMaterial avoids making a material instance for each copy.
        Material material = textMesh.GetComponent<MeshRenderer>().sharedMaterial;
        foreach (TextMesh outline in outlines)
        {
            outline.text = textMesh.text;
            outline.font = textMesh.font;
            outline.GetComponent<MeshRenderer>().sharedMaterial = material;
            outline.anchor = textMesh.anchor;
            outline.alignment = textMesh.alignment;
            outline.fontSize = textMesh.fontSize;
            outline.fontStyle = textMesh.fontStyle;
            outline.characterSize = textMesh.characterSize;
            outline.lineSpacing = textMesh.lineSpacing;
            outline.color = outlineColor;
        }
    }
}
