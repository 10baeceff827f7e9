/*
 * A board cell sprite that holds a placed letter and an expected answer, with an empty letter
 * meaning the cell is open. MoveToPosition sets a random tilt, a delay and a target height. Update
 * counts down the delay, then eases the tile down to the target while turning it upright. On
 * landing it calls SetReady on three board classes and plays a tile sound.
 */
using System;
using UnityEngine;

public class Tile : MonoBehaviour
{
    /// <summary>
    /// IsOpen treats String.Empty as no letter placed.
    /// </summary>
    private String letter = String.Empty;
    public String answer = String.Empty;

    public bool selected;
    public bool isHint;
    private Color origColor;

    private Vector3 movePosition;
    private bool isMoving;
    private float moveTimer;
    private float moveStartTime;
    private float startY;

    private Vector3 startScale;

    private float rotateDegree;

    private bool isFading;

    // Use this for initialization
    void Start()
    {
        startScale = transform.localScale;
        // Forces opaque white so SetNormal later restores plain white.
        GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        origColor = GetComponent<SpriteRenderer>().color;
    }

    public void SetHint()
    {
        isHint = true;
    }

    public void SetLetterTile(LetterTile lt)
    {
        letter = lt.letter;
    }

    public String GetLetter()
    {
        return letter;
    }

    public void Reset()
    {
        letter = String.Empty;
    }

    public void RemoveLetterTile()
    {
        letter = String.Empty;
    }

    public bool IsOpen()
    {
        return letter == String.Empty;
    }

    public void MoveToPosition(Vector3 newPos, float delay)
    {
        // The int overload of Random.Range excludes the maximum, so the tilt is -180 to 179
        // degrees.
        rotateDegree = UnityEngine.Random.Range(-180, 180);
        transform.localRotation = Quaternion.Euler(0, 0, rotateDegree);
        isMoving = true;
        movePosition = newPos;
        moveTimer = delay;
        moveStartTime = Time.time;
        // Only y is animated; x stays where it is.
        startY = transform.position.y;
    }

    public void FadeOut()
    {
        isFading = true;
    }

    public void SetHover()
    {
        if (isHint) return;
        Color c = new Color();
        c.r = 255;
        c.g = 255;
        c.b = 0;
        c.a = 255;
    }

    public void SetNormal()
    {
        if (isHint) return;
        transform.localScale = startScale;
        GetComponent<SpriteRenderer>().color = origColor;
    }

    private float easeIn(float t, float d)
    {
        // Normalised time to the fifth power, starting slowly and finishing fast. At 0.325 s of
        // 0.65, progress is about 0.031; it reaches 1 at 0.65 s.
        return Mathf.Pow(t / d, 5);
    }

    void Update()
    {
        if (isMoving && moveTimer <= 0)
        {
            float progress = easeIn(Time.time - moveStartTime, 0.65f);
            if (progress >= 1)
            {
                isMoving = false;
                GameBoard.SetReady();
                GameBoard3.SetReady();
                GameBoard4.SetReady();
                // Progress can pass 1 within a frame, so the tile snaps to the exact target height
                // and zero rotation.
                transform.position = new Vector2(transform.position.x, movePosition.y);
                transform.localRotation = Quaternion.Euler(0, 0, 0);
                TileSoundManager.PlaySound();
            }
            else
            {
                // Blends y and rotation by the same eased fraction, so the tile is upright when it
                // lands.
                float newY = startY - (startY - movePosition.y) * progress;
                transform.position = new Vector2(transform.position.x, newY);
                transform.localRotation = Quaternion.Euler(0, 0, rotateDegree + (-rotateDegree * progress));
            }

        }
        else if (isMoving)
        {
            moveTimer -= Time.deltaTime;
            if (moveTimer <= 0)
            {
                // Restarts the clock when the delay ends, so easing starts from zero.
                moveStartTime = Time.time;
            }
        }
    }
}
