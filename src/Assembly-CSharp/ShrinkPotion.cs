/*
 * Shrinks the knight for timeDuration seconds, speeding up movement and raising the music pitch,
 * then grows it back. useItem starts the shrink. Update counts down the time and watches HP for
 * damage. At the end it restores speed and pitch, awards an achievement for enough kills without
 * damage, and schedules the object's destruction. Both resizes share one animation that overshoots
 * the target by scaleAnimationOffset, bounces back and snaps to the exact scale. startCutscene
 * ends the effect by zeroing the remaining time.
 */
using UnityEngine;

public class ShrinkPotion : MonoBehaviour
{
    public Color GFXColor = new Color(1f, .17f, .17f, .5f);

    public float shrinkScale = .5f;

    public float speedIncrease = 1.2f;

    public float musicPitchWhileShrunk = 1.2f;

    public float timeDuration = 10;

    public int enemiesAchievement = 10;

    public GameObject GFX;

    public float scaleAnimationOffset = 0.2f;
    public float scaleAnimationTime = 0.5f;

    private bool working = false;
    private bool wasHit = false;
    private bool animating = false;
    private bool changeAnimation = true;
    private int enemyKilled = 0;

    private float shrinkStep;

    private float scaleAnimationTimeCounter;
    void Start()
    {
        startingHP = GryphonKnight.GryphonKnight.instance.HP;
    }

    float previousSpeed;
    
    private int startingHP;
    void Update()
    {
        if (working)
        {
            // startingHP follows any rise in HP, such as healing, so only a drop below the highest
            // value seen marks the knight as hit.
            if (GryphonKnight.GryphonKnight.instance.HP > startingHP)
            {
                startingHP = GryphonKnight.GryphonKnight.instance.HP;

            }
            if (GryphonKnight.GryphonKnight.instance.HP < startingHP)
            {
                wasHit = true;
            }

            timeDuration -= Time.deltaTime;

            // The ending waits for any running animation so the grow animation does not start
            // during the shrink.
            if (timeDuration <= 0 && !animating )
            {
                GameObject root = GameObject.Find("Root");

                animateEnlarge();

                root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Potion_ShrinkGoBig", gameObject);
                root.transform.GetComponent<MelteLor.SFXManager>().changeAllMusicPitch(1);
                GryphonKnight.GryphonKnight.instance.moveSpeed = previousSpeed;

                if (!wasHit && enemyKilled >= enemiesAchievement)
                     MelteLor.Achievement.unlockAchievement(AchievementConstants.AC_NO_DMG_SHRUNK);
                
                Destroy(gameObject, 2);
            }

            if (animating)
            {
                scaleAnimationTimeCounter -= Time.deltaTime;

                // Height changes by shrinkStep per second, while width changes in proportion to
                // itself so its sign, which marks the facing direction, is kept.
                GryphonKnight.GryphonKnight.instance.transform.localScale = GryphonKnight.GryphonKnight.instance.transform.localScale 
                    + new Vector3(
                        GryphonKnight.GryphonKnight.instance.transform.localScale.x * shrinkStep * Time.deltaTime,
                        shrinkStep * Time.deltaTime,
                        0);

                // The direction reverses once the scale passes the overshoot: below shrinkScale
                // minus the offset while shrinking, or above 1 plus the offset while growing.
                if((shrinkStep < 0f && GryphonKnight.GryphonKnight.instance.transform.localScale.y <= shrinkScale - scaleAnimationOffset) ||
                   (shrinkStep > 0f && GryphonKnight.GryphonKnight.instance.transform.localScale.y >= 1f + scaleAnimationOffset && changeAnimation))
                {
                    shrinkStep = -shrinkStep;
                    changeAnimation = false;
                }
                    
                if(!changeAnimation && scaleAnimationTimeCounter <= 0)
                {
                    
                    // Once the time runs out after the bounce, the scale is snapped. A positive
                    // step means the shrink has bounced back, so it snaps to shrinkScale; a
                    // negative step ends the grow at full size and stops the effect.
                    if (shrinkStep > 0f)
                    {
                        GryphonKnight.GryphonKnight.instance.transform.localScale = new Vector3(
                            (GryphonKnight.GryphonKnight.instance.transform.localScale.x / Mathf.Abs(GryphonKnight.GryphonKnight.instance.transform.localScale.x)) * shrinkScale,
                            shrinkScale,
                            1);
                    }
                    else
                    {
                        working = false;
                        GryphonKnight.GryphonKnight.instance.transform.localScale = new Vector3(
                            (GryphonKnight.GryphonKnight.instance.transform.localScale.x / Mathf.Abs(GryphonKnight.GryphonKnight.instance.transform.localScale.x)),
                            1,
                            1);
                    }

                    animating = false;
                    changeAnimation = true;
                }

            }
        }
    }

    void OnKill(object[] param)
    {
        enemyKilled++;
    }

    public void useItem()
    {
        // A knight whose height is not exactly 1, such as one already shrunk, is not affected and
        // the potion is consumed.
        if(GryphonKnight.GryphonKnight.instance.transform.localScale.y !=1f)
        {
            GryphonKnight.GryphonKnight.instance.potionWasntEffective(6);
            Destroy(gameObject);
        }
        else
        {
            GameObject root = GameObject.Find("Root");

            animateShrink();

            previousSpeed = GryphonKnight.GryphonKnight.instance.moveSpeed;
            GryphonKnight.GryphonKnight.instance.moveSpeed *= speedIncrease;

            root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Potion_ShrinkGoSmall", gameObject);
            root.transform.GetComponent<MelteLor.SFXManager>().changeAllMusicPitch(musicPitchWhileShrunk);

            GameObject glint = Instantiate(GFX, GryphonKnight.GryphonKnight.instance.transform.position + new Vector3(0.0f, 0.0f, -0.5f), GryphonKnight.GryphonKnight.instance.transform.rotation) as GameObject;
            glint.transform.parent = GryphonKnight.GryphonKnight.instance.transform;
            glint.GetComponent<SpriteRenderer>().color = GFXColor;

            working = true;
        }
    }

    void animateShrink()
    {
        animating = true;

        // The rate covers the distance to the target plus twice the overshoot in
        // scaleAnimationTime seconds. From scale 1 with shrinkScale 0.5, offset 0.2 and time 0.5:
        // (0.5 - 1 - 0.4) / 0.5 = -1.8 per second.
        shrinkStep = ((shrinkScale - Mathf.Abs(GryphonKnight.GryphonKnight.instance.transform.localScale.x)) - 2f*scaleAnimationOffset) / scaleAnimationTime;
        scaleAnimationTimeCounter = scaleAnimationTime;
    }

    void animateEnlarge()
    {
        animating = true;
        // Growing from 0.5 with the same values gives (1 - 0.5 + 0.4) / 0.5 = 1.8 per second.
        shrinkStep = ((1f - Mathf.Abs(GryphonKnight.GryphonKnight.instance.transform.localScale.x)) + 2f*scaleAnimationOffset) / scaleAnimationTime;
        scaleAnimationTimeCounter = scaleAnimationTime;
    }
         void startCutscene()
    {
        timeDuration = 0;
    }
}
