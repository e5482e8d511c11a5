/*
 * Loads a score table from PlayerPrefs at Start and saves it back sorted after each addition.
 * Entries are stored one per line as the score, a space, then the name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public struct Highscore
{
	public string username;
	public int score;

	public Highscore (string _username, int _score) {
		username = _username;
		score = _score;
	}
}

public class Highscores : MonoBehaviour
{
    private static Highscores _instance;

    public static Highscores instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Highscores>();
            }

            return _instance;
        }
    }

    public Highscore[] highscoresList;

    void Start()
    {
        // Splitting at the first space keeps names with spaces whole: "120 Mr Loser" gives score
        // 120 and name Mr Loser. Blank lines are dropped.
        highscoresList = PlayerPrefs.GetString("highscores").Split('\n')
            .Where(line => line != string.Empty)
            .Select(line => line.Split(' ', 2))
            .Select(parts => new Highscore(parts[1], int.Parse(parts[0])))
            .ToArray();
    }

    public void AddNewHighscore(string username, int score, int maxEntries)
    {
        var list = new List<Highscore>(highscoresList) { new Highscore(username, score) };
        // Sorts descending, trims to maxEntries and rewrites the stored string. It then sets
        // GameManager.once so game over does not save again.
        highscoresList = list.OrderByDescending(h => h.score).Take(maxEntries).ToArray();
        PlayerPrefs.SetString("highscores", string.Join("\n", highscoresList.Select(h => h.score + " " + h.username)));
        GameManager.instance.once = true;
    }
}
