/*
 * Forwards UI button presses to the GameManager-tagged object. Login, start, home and replay go to
 * CanvasMgr, and quit goes to the application. The four arrow buttons write a direction code into
 * DataMgr, which GameMgr.Update reads each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonMgr : MonoBehaviour
{
    private CanvasMgr canvasMgr;
    private GameMgr gameMgr;
    private DataMgr dataMgr;

    // Start is called before the first frame update
    void Start()
    {
        canvasMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<CanvasMgr>();
        gameMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameMgr>();
        dataMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<DataMgr>();
    }

    public void Login()
    {
        canvasMgr.Login();
    }

    public void GameStart()
    {
        canvasMgr.GameStart();
    }
  

    /// <summary>
    /// Direction codes are 1 up, 2 down, 3 left and 4 right. GameMgr ignores a code that would send
    /// the snake back along its own axis.
    /// </summary>
    public void Up()
    {
        dataMgr.disection = 1;

    }

    public void Down()
    {
        dataMgr.disection= 2;
    }
    public void Left()
    {
        dataMgr.disection = 3;

    }
    public void Right()
    {
        dataMgr.disection = 4;

    }

    public void BackHome()
    {
        canvasMgr.BackHome();
    }
    public void PlayAgain()
    {
        canvasMgr.PlayAgain();
    }

    public void Exit()
    {
        Application.Quit();
    }
}
