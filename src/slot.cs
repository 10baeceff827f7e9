/*
 * Runs the gem spinner. After a short pause it cycles big gem, small gem and nothing with slowing
 * ticks. Then a weighted roll alone decides the prize, grants the gems and flags the win
 * animation. Every frame the loot image scale follows a damped spring, which springLoot kicks at
 * the reveal.
 */
using UnityEngine;
using UnityEngine.UI;

public class slot : MonoBehaviour {
    public Image loot;
    public Text text;
    public Sprite bigGem;
    public Sprite littleGem;
    public Sprite nothing;
    public AudioSource tick;
    public AudioSource win;

    float timer;
    public float delay = 0.2f;
    int rewardNum;
    public int maxTicks = 10;
    int numTicks;
    public bool isTicking = true;
    public bool prephase = true;
    public float initialDelay = 0.75f;

    /// <summary>
    /// Relative weights, overwritten in Start from ServerSettings, so inspector values do not
    /// survive.
    /// </summary>
    public int bigOdds;
    public int smallOdds;
    public int nothingOdds;
    public int bigRewardAmt;
    public int smallRewardAmt;
    public ParticleSystem gemParticles;
    public LoonyTunesPlayCam loonyCam;

    float pretimer;
    float lootV;
    bool revealAmount;
    // Use this for initialization
    void Start () {
        bigOdds = ServerSettings.GetInstance().SlotLarge;
        smallOdds = ServerSettings.GetInstance().SlotSmall;
        nothingOdds = ServerSettings.GetInstance().SlotNone;
        bigRewardAmt = ServerSettings.GetInstance().SlotRewardLarge;
        smallRewardAmt = ServerSettings.GetInstance().SlotRewardSmall;
        rewardNum = 0;
        numTicks = 0;
        isTicking = false;
        prephase = true;
        revealAmount = false;
        pretimer = 0.0f;
        setSprite(0);
        rewardNum = Random.Range(0,3);
    }
	
	// Update is called once per frame
	void Update () {
        lootV = DoRegSpringScale(loot.gameObject, 1.0f, 0.1f, 24.0f, lootV);

        if (isTicking)
        {
            timer += Time.deltaTime;
        }

        if (prephase)
        {
            pretimer += Time.deltaTime;
        }

        // After initialDelay (0.75 s by default) the pause ends and ticking begins; pretimer is
        // zeroed so this fires only once.
        if (pretimer > initialDelay)
        {
            prephase = false;
            isTicking = true;
            pretimer = 0.0f;

        }

        if (revealAmount)
        {
            text.enabled = true;
        }

        if (timer > delay)
        {
            timer = 0.0f;
            numTicks++;
            // Each gap grows by 40 percent: 0.2, 0.28, 0.392 seconds and so on.
            delay *= 1.4f;
            // The spin stops on tick maxTicks + 1, for example the 11th tick with the default of
            // 10.
            if (numTicks > maxTicks)
            {
                isTicking = false;
                springLoot();
                loonyCam.ShrinkAndDelete();
                win.Play();
                // The roll falls in 0 to total minus 1. With weights 1, 3 and 6, a roll of 0 is
                // big, 1 to 3 is small, and 4 to 9 is nothing.
                int rewardRoll = Random.Range(0, bigOdds + smallOdds + nothingOdds);
                if (rewardRoll < bigOdds)
                {//awardBig
                    setSprite(0);
                    Gems.GetInstance().AddGems(bigRewardAmt);

                    GameManager.winAnimShouldDisplay = true;
                    GameManager.winAnimAmount = bigRewardAmt;
                } else if (rewardRoll < smallOdds+bigOdds)
                {//awardSmall
                    setSprite(1);
                    Gems.GetInstance().AddGems(smallRewardAmt);
                    GameManager.winAnimShouldDisplay = true;
                    GameManager.winAnimAmount = smallRewardAmt;
                }
                else
                {//awardNothing
                    // This grants no gems and leaves the win animation flags untouched, though the
                    // win sound has already played.
                    setSprite(2);
                }
            }
            else
            {
                rewardNum = (rewardNum + 1) % 3;
                setSprite(rewardNum);
                tick.Play();
            }
        }
	}

    /// <summary>
    /// Index 0 is the big gem, 1 the small gem, and 2 or more is nothing, tilted 45 degrees;
    /// negative values change nothing.
    /// </summary>
    void setSprite(int spriteIndex)
    {
        if(spriteIndex == 0)
        {//BIG
            loot.sprite = bigGem;
            loot.transform.rotation = Quaternion.Euler(0,0,0);
            text.text = "+" + bigRewardAmt.ToString();
        }
        else if(spriteIndex == 1)
        {//Small
            loot.sprite = littleGem;
            loot.transform.rotation = Quaternion.Euler(0, 0, 0);
            text.text = "+" + smallRewardAmt.ToString();
        }
        else if( spriteIndex >= 2)
        {//NONE
            loot.sprite = nothing;
            loot.transform.rotation = Quaternion.Euler(0, 0, 45);
            text.text = "+0";
        }
    }

    public void cleanUpOnFinish()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Takes one implicit Euler step of a damped spring that pulls the uniform scale toward xt,
    /// stable at any frame time, and returns the new velocity. At 60 fps with zeta 0.1 and omega
    /// 24, f is about 1.08 and hhoo about 0.16, so from rest the gap to xt shrinks by about 13
    /// percent.
    /// </summary>
    private float DoRegSpringScale(GameObject obj, float xt, float zeta, float omega, float v)
    {
        float x = obj.transform.localScale.x;
        float h = Time.deltaTime;
        float f = 1.0f + 2.0f * h * zeta * omega;
        float oo = omega * omega;
        float hoo = h * oo;
        float hhoo = h * hoo;
        float detInv = 1.0f / (f + hhoo);
        float detX = f * x + h * v + hhoo * xt;
        float detV = v + hoo * (xt - x);
        obj.transform.localScale = new Vector3(detX * detInv, detX * detInv, detX * detInv);
        v = detV * detInv;
        return v;
    }

    public void springLoot()
    {
        // A velocity kick of 20 makes the scale overshoot 1 and settle back, and revealAmount
        // makes Update show the label.
        lootV = 20.0f;
        revealAmount = true;
    }
}
