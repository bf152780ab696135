/*
 * Switches the login, home and game-over canvases and keeps the score labels in step with DataMgr.
 * GameStart resets speed and score, then asks GameMgr to build a snake. AddScore, called by
 * GameMgr for each food, raises the score, the best score and the game speed. GameOver stops play
 * and saves the best score, and PlayAgain clears the board and restarts after a short pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CanvasMgr : MonoBehaviour
{
    private DataMgr dataMgr;
    private GameMgr gameMgr;

    public GameObject canvas_gameover;
    public GameObject canvas_home;
    public GameObject canvas_login;

    public Text bestscore_home;
    public Text bestscore_game;
    public Text bestscore_gameover;

    public Text curscore_game;
    public Text curscore_gameover;

    private bool isrestart;

    // Awake runs before any Start, so DataMgr.Start finds dataMgr set whatever the order
    void Awake()
    {
        dataMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<DataMgr>();
        gameMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameMgr>();

        canvas_login.SetActive(true);
        canvas_home.SetActive(true);
        canvas_gameover.SetActive(false);
    }

    public void Login()
    {
        canvas_login.SetActive(false);

     

    }

    public void GameStart()
    {
        canvas_home.SetActive(false);

        
        gameMgr.timerGap = 0.5f;
        dataMgr.curscore = 0;

        // Adding zero leaves the score unchanged but rewrites every label, so the game view shows
        // 0 next to the current best.
        AddScore(0);

        gameMgr.CreaetBody();
    }

    public void AddScore(int score)
    {
        dataMgr.curscore += score;
        if (dataMgr.bestscore < dataMgr.curscore)
        {
            dataMgr.bestscore = dataMgr.curscore;
        }

        // Exact matches are enough because EatFood adds one per food, so every threshold is
        // reached. For example, the fifth food sets curscore to 5 and cuts the step gap from 0.5 s
        // to 0.3 s. Scores between thresholds keep the last gap.
        switch (dataMgr.curscore)
        {
            case 5:
                gameMgr.timerGap = 0.3f;
                break;
            case 10:
                gameMgr.timerGap = 0.1f;
                break;
            case 15:
                gameMgr.timerGap = 0.07f;
                break;
            case 20:
                gameMgr.timerGap = 0.04f;
                break;
            case 30:
                gameMgr.timerGap = 0.01f;
                break;
        }

        bestscore_game.text= string.Format("最高分：{0}", dataMgr.bestscore);
        bestscore_gameover.text = string.Format("历史最高分：{0}", dataMgr.bestscore);
        bestscore_home.text= string.Format("最高分：{0}", dataMgr.bestscore);

        curscore_game.text = string.Format("得分：{0}", dataMgr.curscore);
        curscore_gameover.text = string.Format("本轮得分：{0}", dataMgr.curscore);
    }

    /// <summary>
    /// Refreshes only the best-score labels, which is what DataMgr needs after loading the saved
    /// best in its Start.
    /// </summary>
    public void UpdateScore()
    {
        bestscore_game.text = string.Format("最高分：{0}", dataMgr.bestscore);
        bestscore_gameover.text = string.Format("历史最高分：{0}", dataMgr.bestscore);
        bestscore_home.text = string.Format("最高分：{0}", dataMgr.bestscore);
    }
    
    public void BackHome()
    {
        gameMgr.DestroyBody();

        canvas_gameover.SetActive(false);
        canvas_home.SetActive(true);
    }

    public void GameOver()
    {
        // Clearing isgame halts GameMgr's movement and keeps SnakeBody from calling GameOver again
        // for later hits.
        dataMgr.isgame = false;
        dataMgr.SaveScore();

        canvas_gameover.SetActive(true);
    }

    public void PlayAgain()
    {
        // A second press before DelayStart has run would start a second snake.
        if (isrestart)
        {
            return;
        }
        isrestart = true;

        gameMgr.DestroyBody();

        StartCoroutine(DelayStart());
    }

    IEnumerator DelayStart()
    {
        // The pause lets the objects destroyed by DestroyBody go before GameStart builds a new
        // snake.
        yield return new WaitForSeconds(0.3f);
        Debug.Log("延迟开始");
        isrestart = false;

        
        canvas_gameover.SetActive(false);

        GameStart();
    }
}
