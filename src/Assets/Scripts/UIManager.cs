/*
 * Keeps the HUD and game-over texts in step with GameManager and Highscores every frame. It also
 * shows a random tip every five seconds and briefly flashes a hurt overlay. Other scripts reach it
 * through a lazily cached instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    private static UIManager _instance;

    public static UIManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UIManager>();
            }

            return _instance;
        }
    }

    public GameObject blackCurtain;
    public GameObject hurtIndicator;

    public Text tipUI;
    public string[] tips;

    public Text scoreUI;
    public Text timeUI;
    public Text levelUI;

    public GameObject gameUI;

    public GameObject gameoverUI;
    public GameObject pauseUI;

    public Text hiscoreUI;

    public Text gameoverHiscoreUI;
    public Text gameoverScoreUI;
    public Text gameoverLevelUI;

    public GameObject newBestGameoverUI;
    public GameObject normalGameoverUI;

    public InputField usernameUI;

    void Start ()
    {
        InvokeRepeating("SetTips", 0, 5);
    }

    void Update()
    {
        // The cast binds before the modulo, so 65.7 s shows 1:05: 65 % 60 = 5, padded to 05, and
        // 65 / 60 = 1.
        int seconds = (int)GameManager.instance.timeLeft % 60;
        string secondsText = seconds.ToString();

        string paddedSeconds = seconds < 10 ? "0" + secondsText : secondsText;
        timeUI.text = (int)GameManager.instance.timeLeft / 60 + ":" + paddedSeconds;

        scoreUI.text = gameoverScoreUI.text = ((int)GameManager.instance.score).ToString();

        levelUI.text = gameoverLevelUI.text = "Level " + GameManager.instance.level.ToString();

        // Entry 0 is the top score because AddNewHighscore stores the list sorted. With no
        // entries, the text is left unchanged.
        if (Highscores.instance.highscoresList != null && Highscores.instance.highscoresList.Length > 0)
        {
            hiscoreUI.text = gameoverHiscoreUI.text = Highscores.instance.highscoresList[0].score.ToString();
        }
    }

    void SetTips()
    {
        tipUI.text = "Tip: " + tips[Random.Range(0, tips.Length)];
    }

    public void Hurt()
    {
        hurtIndicator.SetActive(true);
        // Hides the overlay again after 0.4 s.
        Invoke("DisableHurtIndicator", 0.4f);
    }

    private void DisableHurtIndicator()
    {
        hurtIndicator.SetActive(false);
    }
}
