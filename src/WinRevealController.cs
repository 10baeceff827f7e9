/*
 * Reveals a two-player match result one step at a time, every half second: the winner of rounds
 * one, two and three, then the overall winner by summed scores. Each highlight turns on a win box
 * and springs its Bouncer, and a tie highlights both players. Update drives the steps once
 * StartWinAnimate has stored the match. Start calls it at once when the current match is a history
 * match. At the end the local player gets the win sound and particles, or the lose sound if the
 * other side won.
 */
using UnityEngine;

public class WinRevealController : MonoBehaviour {
    public GameObject p1s1Winbox;
    public GameObject p1s2Winbox;
    public GameObject p1s3Winbox;
    public GameObject p2s1Winbox;
    public GameObject p2s2Winbox;
    public GameObject p2s3Winbox;
    public GameObject p1tWinbox;
    public GameObject p2tWinbox;
    public Bouncer p1s1Bouncer;
    public Bouncer p1s2Bouncer;
    public Bouncer p1s3Bouncer;
    public Bouncer p2s1Bouncer;
    public Bouncer p2s2Bouncer;
    public Bouncer p2s3Bouncer;
    public Bouncer p1tBouncer;
    public Bouncer p2tBouncer;
    public Bouncer winTextBouncer;
    public ParticleSystem winParticles;

    /// <summary>
    /// Seconds since the last reveal step; each step resets it to zero, which drops any overshoot.
    /// </summary>
    float timer;
    /// <summary>
    /// Gates TickWinAnimate in Update; nothing clears it, so it stays true after the last step.
    /// </summary>
    public bool isWinAnimate;
    float delayScores = 0.5f;
    /// <summary>
    /// Next reveal step: 1 to 3 are rounds and 4 is the totals. 5 matches no branch, which ends the
    /// reveal.
    /// </summary>
    int roundNum = 1;

    /// <summary>
    /// Set only by StartWinAnimate and read by TickWinAnimate, so ticking relies on that call
    /// having come first.
    /// </summary>
    MultiplayerMatch match;

    public AudioSource revealSound1;
    public AudioSource revealSound2;
    public AudioSource revealSound3;
    public AudioSource revealSound4;

    public AudioSource loseSound;

    // Use this for initialization
    void Start () {
        // History matches start revealing immediately; otherwise the reveal waits for an outside
        // call to StartWinAnimate.
        if (MultiplayerController.GetInstance().currMatch.isHistory)
        {
            isWinAnimate = true;
            StartWinAnimate(MultiplayerController.GetInstance().currMatch);
        }
        
    }
	
	// Update is called once per frame
	void Update () {
		if (isWinAnimate)
        {
            TickWinAnimate();
        }
	}

    private void TickWinAnimate()
    {
        timer += Time.deltaTime;
        // With delayScores at 0.5, steps fire at about 0.5, 1.0, 1.5 and 2.0 seconds after the
        // start.
        if (timer > delayScores)
        {
            if (roundNum == 1)
            {
                roundNum = 2;
                timer = 0.0f;
                if (match.player1Score1 > match.player2Score1)
                {
                    p1s1Winbox.SetActive(true);
                    p1s1Bouncer.Spring(5f);
                }
                else if (match.player1Score1 < match.player2Score1)
                {
                    p2s1Winbox.SetActive(true);
                    p2s1Bouncer.Spring(5f);
                }
                else
                {
                    //TIE?
                    p1s1Winbox.SetActive(true);
                    p1s1Bouncer.Spring(5f);
                    p2s1Winbox.SetActive(true);
                    p2s1Bouncer.Spring(5f);
                }
                revealSound1.Play();
            }
            else if (roundNum == 2)
            {
                roundNum = 3;
                timer = 0.0f;
                if (match.player1Score2 > match.player2Score2)
                {
                    p1s2Winbox.SetActive(true);
                    p1s2Bouncer.Spring(5f);
                }
                else if (match.player1Score2 < match.player2Score2)
                {
                    p2s2Winbox.SetActive(true);
                    p2s2Bouncer.Spring(5f);
                }
                else
                {
                    //TIE?
                    p1s2Winbox.SetActive(true);
                    p1s2Bouncer.Spring(5f);
                    p2s2Winbox.SetActive(true);
                    p2s2Bouncer.Spring(5f);
                }
                revealSound2.Play();
            }
            else if (roundNum == 3)
            {
                roundNum = 4;
                timer = 0.0f;
                if (match.player1Score3 > match.player2Score3)
                {
                    p1s3Winbox.SetActive(true);
                    p1s3Bouncer.Spring(5f);
                }
                else if (match.player1Score3 < match.player2Score3)
                {
                    p2s3Winbox.SetActive(true);
                    p2s3Bouncer.Spring(5f);
                }
                else
                {
                    //TIE?
                    p1s3Winbox.SetActive(true);
                    p1s3Bouncer.Spring(5f);
                    p2s3Winbox.SetActive(true);
                    p2s3Bouncer.Spring(5f);
                }
                revealSound3.Play();
            }
            else if (roundNum == 4)
            {
                // The win text, hidden by StartWinAnimate, appears only at the totals step.
                winTextBouncer.gameObject.SetActive(true);
                roundNum = 5;
                timer = 0.0f;
                // Example: rounds of 10, 5, 7 against 8, 9, 4 give totals 22 and 21, so player 1
                // wins overall despite losing round two.
                int p1Total = match.player1Score1 + match.player1Score2 + match.player1Score3;
                int p2Total = match.player2Score1 + match.player2Score2 + match.player2Score3;

                if(p1Total > p2Total)
                {
                    p1tWinbox.SetActive(true);
                    p1tBouncer.Spring(7f);
                    // The win or lose feedback depends on which side the local player is on, as
                    // reported by IsPlayer1.
                    if (match.IsPlayer1())
                    {
                        revealSound4.Play();    //winner winner chicken dinner
                        winParticles.gameObject.SetActive(true);
                    }
                    else
                    {
                        loseSound.Play();
                    }   
                }
                else if(p1Total < p2Total)
                {
                    p2tWinbox.SetActive(true);
                    p2tBouncer.Spring(7f);
                    if (!match.IsPlayer1())
                    {
                        revealSound4.Play();
                        winParticles.gameObject.SetActive(true);
                    }
                    else
                    {
                        loseSound.Play();
                    }
                }
                else
                {
                    //TIE?
                    p1tWinbox.SetActive(true);
                    // A total tie counts as a win for the local player, so it plays the win sound
                    // and particles.
                    p1tBouncer.Spring(7f);
                    p2tWinbox.SetActive(true);
                    p2tBouncer.Spring(7f);
                    revealSound4.Play();
                    winParticles.gameObject.SetActive(true);
                }
                winTextBouncer.Spring(7f);
            }
        }
    }

    public void StartWinAnimate(MultiplayerMatch match)
    {
        Debug.Log("Start win animate called");
        isWinAnimate = true;
        // roundNum is reset here but timer is not, so time left over from an earlier run counts
        // toward the first step.
        roundNum = 1;
        this.match = match;
        winTextBouncer.gameObject.SetActive(false);
    }
}
