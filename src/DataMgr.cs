/*
 * Holds the shared game state: scores, the playing flag and the direction code set by ButtonMgr.
 * The best score is read from PlayerPrefs at start, with 0 when nothing is saved, and SaveScore
 * writes it back.
 */
using UnityEngine;

public class DataMgr : MonoBehaviour
{
    private CanvasMgr canvasMgr;

    public int bestscore;
    public int curscore;
    public bool isgame;


    public int disection = 1;

    // Start is called before the first frame update
    void Start()
    {
        canvasMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<CanvasMgr>();
        bestscore= PlayerPrefs.GetInt("bestscore");
        canvasMgr.UpdateScore();

    }

    public void SaveScore()
    {
        PlayerPrefs.SetInt("bestscore", bestscore);
    }
}
