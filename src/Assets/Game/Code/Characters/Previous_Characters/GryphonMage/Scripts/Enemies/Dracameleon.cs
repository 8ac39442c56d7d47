/*
 * Blends a sprite and its child Wings sprite through targetColors, moving linearly to each new
 * target over timeToChangeColor seconds. Update applies and steps the shared currentColor and
 * calls chooseNextColor when the countdown ends. OnFixateColor pins both sprites to one color
 * until OnChangeColor resumes the blend from where it stopped.
 */
using System.Collections.Generic;
using UnityEngine;

public class Dracameleon : MonoBehaviour {

    public List<Color> targetColors = new List<Color>();
    public bool ordered = false;
    public float timeToChangeColor;
    bool changeColor = true;

    private Color currentColor;
    private int currentTargetColor = 0;
    private int oldTargetColor;

    private SpriteRenderer sprite;
    private SpriteRenderer wingSprite;

    private Color colorIncrement;
    private float timeToChangeColorCounter;

    // Use this for initialization
    void Start () {
        sprite = GetComponent<SpriteRenderer>();
        wingSprite =  transform.Find("Wings").GetComponent<SpriteRenderer>();
        chooseNextColor();
    }
	
	// Update is called once per frame
	void Update () {
        if(changeColor)
        {
            sprite.color = currentColor;
            wingSprite.color = currentColor;
            currentColor += colorIncrement * Time.deltaTime;
            timeToChangeColorCounter -= Time.deltaTime;

            if (timeToChangeColorCounter < 0)
                chooseNextColor();
        } 
    }

    void OnFixateColor(Color fixedColor)
    {
        changeColor = false;
        sprite.color = fixedColor;
        wingSprite.color = fixedColor;
    }

    void OnChangeColor()
    {
        changeColor = true;
    }

    void chooseNextColor()
    {
        timeToChangeColorCounter = timeToChangeColor;
        // Starts from the exact target just reached, so drift from per-frame steps does not build
        // up.
        currentColor = targetColors[currentTargetColor];

        oldTargetColor = currentTargetColor;

        if (ordered)
        { 
            currentTargetColor++;
            if (currentTargetColor >= targetColors.Count)
                currentTargetColor = 0;
        }
        else
        {
            // With a single color the loop is skipped and that color repeats.
            while (oldTargetColor == currentTargetColor && targetColors.Count > 1)
                currentTargetColor = Random.Range(0, targetColors.Count);
        }
        // Per-second step, e.g. red (1,0,0,1) to blue (0,0,1,1) over 2 seconds gives
        // (-0.5,0,0.5,0).
        colorIncrement = (targetColors[currentTargetColor] - currentColor) / timeToChangeColor;
    }
    
}
