/*
 * A letter tile that sits on a holder Tile and animates: it starts at zero scale and grows in with
 * a damped spring, glides between holders when swapped, takes a hint look when placed as a hint,
 * pops with sound and particles on a win, and can fly off screen. Placement methods keep the
 * two-way link consistent by removing the tile from its old holder before registering it on the
 * new one. Update drives every animation from the flags and timers the public methods set, and v
 * carries the spring velocity between frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LetterTile : MonoBehaviour
{
    public string letter = string.Empty;
    public TextMesh letterText = null;


    public Sprite defaultSprite;
    public Sprite selectedSprite;
    public Sprite hintTile;

    public ParticleSystem winParticles;

    private SpriteRenderer sr = null;
    public Tile holderTile = null;

    public bool isHint = false;

    public Vector2 startPos = new Vector2(0,0);
    private Vector3 defaultScale;

    int defaultSortOrder = 1;

    public static List<LetterTile> tiles = null;

    bool isSpringing = false;
    float springTimer;

    bool isPoppingIn = false;
    float delay;

    bool shouldMove = false;

    bool isMoveAnimation = false;
    Vector3 targetPos;

    Color defaultColor;
    float flyOutStartTime;

    float endPosY;
    float startPosY;

    float pitchShift = 1;
    public bool swapping;

    void Start ()
    {
        letterText.text = letter.ToUpper();
        defaultScale = transform.localScale;
        Renderer textrend = letterText.GetComponent<Renderer>();
        Renderer thisrend = this.GetComponent<Renderer>();
        // The letter's text shares the tile's sorting layer and sits one order above it, so the
        // letter always draws over the tile sprite.
        textrend.sortingLayerID = thisrend.sortingLayerID;
        textrend.sortingOrder = thisrend.sortingOrder + 1;
        sr = GetComponent<SpriteRenderer>();
        // Tiles start invisible at zero scale; a pop-in's spring then grows them to defaultScale,
        // which was captured just before.
        transform.localScale = new Vector3(0,0,0);
        defaultSortOrder = sr.sortingOrder;
        defaultColor = sr.color;
    }

    public void SetSortLayer(int s)
    {
        Renderer thisrend = this.GetComponent<Renderer>();
        thisrend.sortingOrder = s;
        Renderer textrend = letterText.GetComponent<Renderer>();
        textrend.sortingOrder = s + 1;
    }

    public Tile GetHolder()
    {
        return holderTile;
    }
    
    public static void SwapTiles(LetterTile l1, LetterTile l2)
    {
        // A tile still gliding from an earlier swap is left alone; if only one of the two is
        // moving, the other is sent back to its start instead of swapping.
        if (l1.swapping && l2.swapping)
        {
            return;
        }

        if (l1.swapping)
        {
            l2.Reset();
            return;
        }

        if (l2.swapping)
        {
            l1.Reset();
            return;
        }

        Tile h1 = null;
        Tile h2 = null;

        h1 = l1.GetHolder();
        h2 = l2.GetHolder();

        h1.Reset();
        h2.Reset();

        // Clearing both links first stops SetHolderEase from calling RemoveLetterTile on the old
        // holders; otherwise l2's move would call h2.RemoveLetterTile and take l1 off h2 right
        // after l1 was placed there.
        l1.holderTile = null;
        l2.holderTile = null;

        l1.SetHolderEase(h2);
        l2.SetHolderEase(h1);

    }

    public void SetOrigHolder(Tile t)
    {
        if (holderTile != null)
            holderTile.RemoveLetterTile();

        holderTile = t;
        startPos = t.transform.position;
        holderTile.SetLetterTile(this);
        transform.position = holderTile.transform.position;
    }

    public void SetHolderEase(Tile t)
    {
        if (holderTile != null)
        {
            holderTile.RemoveLetterTile();
        }

        swapping = true;

        startPos = t.gameObject.transform.position;
        holderTile = t;
        holderTile.SetLetterTile(this);
        if (swapping)
        {
            // Stops any earlier MoveTo so two glides do not pull the tile toward different
            // positions at once.
            StopAllCoroutines();
        }
        StartCoroutine(MoveTo(holderTile.transform.position));
        SetDefault();
    }

    IEnumerator MoveTo(Vector3 pos)
    {
        swapping = true;
        // Each frame the tile covers 10 × deltaTime of the remaining distance, about a sixth at 60
        // fps, which gives an ease-out; it snaps into place once within 0.015 units.
        while((transform.position - pos).magnitude > .015)
        {
            transform.Translate((transform.position - pos) * -10 * Time.deltaTime);
            yield return null;
        }
        transform.position = pos;
        swapping = false;
    }


    public void SetHolder(Tile t)
    {
        if (holderTile != null)
        {
            holderTile.RemoveLetterTile();
        }
        startPos = t.gameObject.transform.position;
        holderTile = t;
        holderTile.SetLetterTile(this);
        transform.position = holderTile.transform.position;
        SetDefault();
    }
    
    public void Reset()
    {
        SetDefault();
        swapping = false;
        if (swapping)
        {
            return;
        }
        StartCoroutine( MoveTo(startPos));
    }

    public void SnapReset()
    {
        SetDefault();
        transform.position = startPos;
    }

    public void ResetTile(Tile t)
    {
        // Sends back every tile in GameManager.letterTiles whose holder is t, not just this one.
        foreach(GameObject tileObj in GameManager.letterTiles)
        {
            LetterTile letterTile = tileObj.GetComponent<LetterTile>();
            if(letterTile.holderTile == t)
            {
                letterTile.Reset();
            }
        }
    }

    public void SetHintWithDelay(Tile t, float d)
    {
        sr = GetComponent<SpriteRenderer>();
        sr.sortingOrder = 1;
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }
        if(holderTile != null)
        {
            holderTile.RemoveLetterTile();
        }
        holderTile = t;
        holderTile.SetLetterTile(this);
        holderTile.SetHint();
        transform.position = holderTile.transform.position;
        isHint = true;
        // Sets up a pop-in that Update fires after d seconds. isDelayedPop makes that moment also
        // switch to the hint sprite and show particles. Adding d to pitchShift raises the pop
        // sound for tiles given longer delays.
        v = 8;
        delay = d;
        isPoppingIn = true;
        shouldMove = false;
        isDelayedPop = true;
        pitchShift += d;
    }

    public void SetHintDelayPop(Tile t)
    {
        SetHintHelper(t);
        PopInDelay();
    }

    public void SetHint(Tile t)
    {
        PopIn();
        SetHintHelper(t);
    }

    public void SetHintHelper(Tile t)
    {
        sr = GetComponent<SpriteRenderer>();
        sr.sortingOrder = 1;
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }
        if (holderTile != null)
        {
            holderTile.RemoveLetterTile();
        }
        holderTile = t;
        holderTile.SetLetterTile(this);
        holderTile.SetHint();
        transform.position = holderTile.transform.position;
        isHint = true;
        sr.sprite = hintTile;
        sr.color = new Color(1, 1, 1, 1);
    }

    public bool SetSelected()
    {
        if(isHint)
        {
            return false;
        }
        // Hint tiles cannot be picked up; a selected tile is drawn 2.25 times larger, half
        // transparent, and above other tiles at orders 4 and 5.
        sr.sprite = selectedSprite;
        letterText.color = Color.black;
        sr.color = new Color(1, 1, 1, .5f);
        sr.sortingOrder = 4;
        Renderer textrend = letterText.GetComponent<Renderer>();
        textrend.sortingOrder = 5;
        transform.localScale = defaultScale * 2.25f;
        return true;
    }

    public void SetDefault()
    {
        sr = GetComponent<SpriteRenderer>();
        sr.sprite = defaultSprite;
        letterText.color = Color.black;
        transform.localScale = defaultScale;
        sr.color = defaultColor;
        sr.sortingOrder = defaultSortOrder;
        Renderer textrend = letterText.GetComponent<Renderer>();
        textrend.sortingOrder = defaultSortOrder + 1;
    }

    public void SpringAnimation()
    {
        v = 8;
        isSpringing = true;
        springTimer = .35f;
        shouldMove = true;
    }

    public void PopInDelay()
    {
        v = 8;
        // Random.value gives a delay between 0 and 1 seconds, so tiles pop in staggered.
        delay = Random.value;
        isPoppingIn = true;
        shouldMove = false;
    }

    public void PopIn()
    {
        v = 8;
        // A negative delay makes the pop fire on the next Update without waiting.
        delay = -1;
        isPoppingIn = true;
        shouldMove = false;
    }

    public void FlyOutAnimation()
    {
        flyOutStartTime = Time.time;
        isMoveAnimation = true;
        startPosY = transform.position.y;
        endPosY = -15;
    }

    bool winPop = false;
    float winPopTime;
    float winPopDelay;
    bool startedWinPop = false;


    public void WinPop(float d)
    {
        if (!isHint)
        {
            winPopDelay = d;
            // winPopCount counts tiles whose win pop has not finished, and Update decrements it
            // when this pop ends; hint tiles are skipped and never counted.
            GameManager.winPopCount++;
            winPopTime = Time.time;
            winPop = true;
            v = 8;
            pitchShift += d;
            startedWinPop = false;
        }
    }

    bool isDelayedPop = false;

    float v;


    // Update is called once per frame
    void Update ()
    {
        // The win pop runs in three stages: after winPopDelay it plays the sound and switches to
        // the hint look, it then springs the scale until 0.5 s past the delay, and finally it
        // clears winPop.
        if(winPop && !startedWinPop && Time.time - winPopTime > winPopDelay)
        {
            PopSoundManager.PlaySound(pitchShift - .1f);
            startedWinPop = true;
            sr.sprite = hintTile;
            sr.color = new Color(1, 1, 1, 1);
            v = DoRegSpringScale(gameObject, defaultScale.x, .1f, 24, v);
            winParticles.gameObject.SetActive(true);
        } else if(winPop && startedWinPop && Time.time - winPopTime < .5f + winPopDelay)
        {
            v = DoRegSpringScale(gameObject, defaultScale.x, .1f, 24, v);
            winParticles.gameObject.SetActive(true);
        } else if(winPop && startedWinPop)
        {
            winPop = false;
            GameManager.winPopCount --;
        }

        // A pop-in starts a 0.35 s spring toward defaultScale, after which the scale snaps exactly
        // to defaultScale to remove any leftover wobble.
        if(isPoppingIn && delay < 0)
        {
            isSpringing = true;
            springTimer = .35f;
            isPoppingIn = false;
            PopSoundManager.PlaySound(pitchShift - .1f);
            if(isDelayedPop)
            {
                sr.sprite = hintTile;
                sr.color = new Color(1, 1, 1, 1);
                winParticles.gameObject.SetActive(true);
            }
        } else if(isPoppingIn)
        {
            delay -= Time.deltaTime;
        }


        if (isSpringing)
        {
            v = DoRegSpringScale(gameObject, defaultScale.x, .1f, 24, v);
            springTimer -= Time.deltaTime;
            if (springTimer <= 0)
            {
                isSpringing = false;
                transform.localScale = defaultScale;
            }
        }

        if(isMoveAnimation)
        {
            float heightFraction = OutAnimation();

            transform.position = new Vector2(transform.position.x, endPosY + (startPosY - endPosY) * heightFraction);

            // The holder is moved with the tile and spun at the same 500 degrees per second, so
            // both leave the screen together.
            holderTile.transform.position = transform.position;
            transform.Rotate(new Vector3(0, 0, Time.deltaTime * 500));
            holderTile.transform.Rotate(new Vector3(0, 0, Time.deltaTime * 500));
            if (heightFraction <= 0)
            {
                isMoveAnimation = false;
            }
        }

	}

    /// <summary>
    /// Normalised so it returns 1 at the start. The curve rises to about 1.09 after roughly 0.27 s,
    /// so the tile lifts slightly, then reaches 0 (the endPosY height) after about 1.31 s and is
    /// clamped there.
    /// </summary>
    float OutAnimation()
    {
        float startValue = Mathf.Cos(-.4f);
        return Mathf.Max(Mathf.Cos((Time.time - flyOutStartTime) * 1.5f - .4f) / startValue, 0);
    }

    /// <summary>
    /// One implicit step of a damped spring pulling the scale's x toward xt. With a = 1 +
    /// 2·dt·zeta·omega and d = dt²·omega², the next scale and velocity are both divided by a + d.
    /// The scale is applied to all three axes, and the new velocity is returned for the caller to
    /// keep in v.
    /// </summary>
    float DoRegSpringScale(GameObject obj, float xt, float zeta, float omega, float v)
    {
        float x = obj.transform.localScale.x;
        float deltaTime = Time.deltaTime;

        float a = 1 + 2 * deltaTime * zeta * omega;
        float b = omega * omega;
        float c = deltaTime * b;
        float d = deltaTime * c;
        float denom = 1 / (a + d);
        float xNext = a * x + deltaTime * v + d * xt;
        float vNext = v + c * (xt - x);
        obj.transform.localScale = new Vector3(xNext * denom, xNext * denom, xNext * denom);
        v = vNext * denom;
        return v;
    }
}
