/*
 * Runs a two-player paddle match around one ball. Update serves the ball while it has no sideways
 * speed, moves both paddles while it does, and counts down 90 seconds once the first serve sets
 * the start time. OnCollisionEnter2D plays sounds and speeds the ball up on paddle hits. When the
 * ball reaches a danger zone, it awards a point, hides ball and paddles, and schedules ResetAssets
 * one second later. The shared turn flag picks the next server and where ResetAssets puts the
 * ball, and OnNewGameButtonClick restores the opening state after a match ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ball : MonoBehaviour {
    public AudioSource collisionSound;
    public AudioSource winSound;
    public AudioSource getPointSound;

    public GameObject leftPlayer;
    public GameObject rightPlayer;

    public Text leftPlayerPointsInfo;
    public Text rightPlayerPointsInfo;
    public Text timeInfo;
    public Text resultInfo;

    public Button newGameButton;
    public Button cancelButton;

    Rigidbody2D rb;

    /// <summary>
    /// Paddle speed in units per second, scaled by Time.deltaTime; at 60 frames per second one
    /// frame moves a paddle about 10/60 ≈ 0.17 units.
    /// </summary>
    private int inputFactor = 10;

    // hits mod 2 = 0 -> increase ball speed; left player begins
    int playerHits;
    int leftPlayerPoints;
    int rightPlayerPoints;
    /// <summary>
    /// Zero means no match is running, so the countdown below is skipped until a serve sets it.
    /// </summary>
    float gameStartTime;
    float timeDifference;

    /// <summary>
    /// After each point this is set so that the side that conceded serves next.
    /// </summary>
    private bool turnOfLeftPlayer = true;

    void Start() {
        rb = GetComponent<Rigidbody2D>();

        newGameButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
    }

    void Update() {
        // While the ball has no horizontal speed it waits for a serve; once it moves, the keys
        // steer the paddles instead.
        if (rb.velocity.x == 0) {
            // at the beginning of the game, the ball is initially moved by the players
            if (turnOfLeftPlayer && Input.GetKeyDown(KeyCode.D)) {
                // Pushes the paddle 0.3 units forward as a visible strike; the scheduled call
                // moves it back 0.3 seconds later.
                leftPlayer.transform.Translate(0.3f, 0, 0);
                Invoke("ResetTranslateOfLeftPlayer", 0.3f);

                // Random.Range(1,3) on ints yields 1 or 2, so the serve goes up or down with even
                // odds while the force of 400 pushes it right.
                rb.AddForce(new Vector2(400, Random.Range(1,3) == 1 ? 200 : -200));

                // Only the first serve of a match starts the clock, so later serves do not extend
                // the time.
                if (gameStartTime == 0) {
                    gameStartTime = Time.time;
                }
            }

            if (!turnOfLeftPlayer && Input.GetKeyDown(KeyCode.LeftArrow)) {
                rightPlayer.transform.Translate(-0.3f, 0, 0);
                Invoke("ResetTranslateOfRightPlayer", 0.3f);

                rb.AddForce(new Vector2(-400, Random.Range(1,3) == 1 ? 200 : -200));

                if (gameStartTime == 0) {
                    gameStartTime = Time.time;
                }
            }
        } else {
            // left player
            if (Input.GetKey(KeyCode.W)) {
                float newY = leftPlayer.transform.position.y + inputFactor * Time.deltaTime;
                // Clamps the paddle to y between -2.7 and 2.7.
                if (newY > 2.7f) {
                    newY = 2.7f;
                }
                leftPlayer.transform.position = new Vector3(leftPlayer.transform.position.x, newY, 0);
            }

            if (Input.GetKey(KeyCode.S)) {
                float newY = leftPlayer.transform.position.y - inputFactor * Time.deltaTime;
                if (newY < -2.7f) {
                    newY = -2.7f;
                }
                leftPlayer.transform.position = new Vector3(leftPlayer.transform.position.x, newY, 0);
            }

            // right player
            if (Input.GetKey(KeyCode.UpArrow)) {
                float newY = rightPlayer.transform.position.y + inputFactor * Time.deltaTime;
                if (newY > 2.7f) {
                    newY = 2.7f;
                }
                rightPlayer.transform.position = new Vector3(rightPlayer.transform.position.x, newY, 0);
            }

            if (Input.GetKey(KeyCode.DownArrow)) {
                float newY = rightPlayer.transform.position.y - inputFactor * Time.deltaTime;
                if (newY < -2.7f) {
                    newY = -2.7f;
                }
                rightPlayer.transform.position = new Vector3(rightPlayer.transform.position.x, newY, 0);
            }
        }


        if (gameStartTime != 0) {
            // Seconds left; for a start at time 5 and now 87 this gives 8, which turns the label
            // red.
            timeDifference = gameStartTime + 90 - Time.time;

            if (timeDifference <= 10.0f) {
                timeInfo.color = Color.red;
            }


            if (timeDifference <= 0) {
                // Hiding the ball stops later Update calls, but the rest of this call still runs,
                // including the time label below.
                gameObject.SetActive(false);

                if (leftPlayerPoints > rightPlayerPoints) {
                    winSound.Play();
                    resultInfo.text = "Der linke Spieler hat gewonnen!";
                    newGameButton.gameObject.SetActive(true);
                    cancelButton.gameObject.SetActive(true);
                }
                else if (rightPlayerPoints > leftPlayerPoints) {
                    winSound.Play();
                    resultInfo.text = "Der rechte Spieler hat gewonnen!";
                    newGameButton.gameObject.SetActive(true);
                    cancelButton.gameObject.SetActive(true);
                }
                else {
                    // A tie plays no win sound.
                    resultInfo.text = "Unentschieden!";
                    newGameButton.gameObject.SetActive(true);
                    cancelButton.gameObject.SetActive(true);
                }
            }

            timeInfo.text = string.Format("Zeit: {0:0.0} sec", timeDifference);
        }
    }

    void OnCollisionEnter2D(Collision2D collision) {
        string tagOfCollision = collision.transform.tag;

        if (tagOfCollision == "Wall" || tagOfCollision == "Blocker") {
            collisionSound.Play();
        }

        else if (tagOfCollision == "Player") {
            // Counts paddle hits since the last point; both scoring branches reset it.
            playerHits++;

            // with every second hit the ball will speed up
            if (playerHits % 2 == 0) {
                // Scales both velocity components by 1.1, so a speed of 10 becomes 11 after hit 2
                // and 12.1 after hit 4.
                rb.velocity = new Vector2(rb.velocity.x * 1.1f, rb.velocity.y * 1.1f);
            }

            collisionSound.Play();
        }

        else if (tagOfCollision == "LeftDangerZone") {
            getPointSound.Play();
            // The pre-increment raises the score before it is written to the label.
            rightPlayerPointsInfo.text = "" + ++rightPlayerPoints;
            turnOfLeftPlayer = true;
            playerHits = 0;
            leftPlayer.SetActive(false);
            rightPlayer.SetActive(false);
            gameObject.SetActive(false);
            Invoke("ResetAssets", 1);
        }

        else if (tagOfCollision == "RightDangerZone") {
            getPointSound.Play();
            leftPlayerPointsInfo.text = "" + ++leftPlayerPoints;
            turnOfLeftPlayer = false;
            playerHits = 0;
            leftPlayer.SetActive(false);
            rightPlayer.SetActive(false);
            gameObject.SetActive(false);
            Invoke("ResetAssets", 1);
        }
    }

    void ResetAssets() {
        // Places the ball at x ±6.63, just in front of the serving paddle at x ±7.1.
        gameObject.transform.position = new Vector3(turnOfLeftPlayer ? -6.63f : 6.63f, 0, 0);
        leftPlayer.transform.position = new Vector3(-7.1f, 0, 0);
        rightPlayer.transform.position = new Vector3(7.1f, 0, 0);
        leftPlayer.SetActive(true);
        rightPlayer.SetActive(true);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// If the right player hits the ball, the method will be called to reset the players on their original position.
    /// </summary>
    void ResetTranslateOfRightPlayer() {
        // Undoes the -0.3 forward nudge made when the right player serves.
        rightPlayer.transform.Translate(0.3f, 0, 0);
    }

    /// <summary>
    /// If the left player hits the ball, the method will be called to reset the players on their original position.
    /// </summary>
    void ResetTranslateOfLeftPlayer() {
        leftPlayer.transform.Translate(-0.3f, 0, 0);
    }

    public void OnNewGameButtonClick() {
        // ResetAssets reads this flag, so setting it first puts the ball on the left side.
        turnOfLeftPlayer = true;
        ResetAssets();
        // Clearing the start time makes the next serve start a fresh 90-second clock.
        gameStartTime = 0;

        // Shows the full time until the first serve lets Update overwrite the label.
        timeInfo.text = "Zeit: 90,0 sec";
        timeInfo.color = Color.white;

        leftPlayerPoints = 0;
        rightPlayerPoints = 0;

        leftPlayerPointsInfo.text = "" + leftPlayerPoints;
        rightPlayerPointsInfo.text = "" + rightPlayerPoints;

        newGameButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        resultInfo.text = "";
    }

    public void OnCancelButtonClick() {
        Application.Quit();
    }
}
