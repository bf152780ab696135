/*
 * Handles collisions for each snake segment. Any segment that touches active food removes it and
 * tells GameMgr to grow the snake. Only the head segment, recognised by its child text "0", ends
 * the game, and only when it touches a body segment or a wall during play.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnakeBody : MonoBehaviour
{
    private GameMgr gameMgr;
    private CanvasMgr canvasMgr;
    private DataMgr dataMgr;

    private bool ishead;
    // Start is called before the first frame update
    void Start()
    {
        gameMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameMgr>();
        canvasMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<CanvasMgr>();
        dataMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<DataMgr>();

        // Only the first segment CreaetBody makes is given this label, so only that segment
        // becomes the head.
        if (this.transform.GetChild(0).GetComponent<Text>().text=="0")
        {
            ishead = true;
        }

    }



    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("碰撞"+collision.gameObject.tag);

        if (collision.gameObject.tag.Equals("Food") && collision.gameObject.activeSelf)
        {
            // Hidden at once: Destroy waits for the frame's end, and another segment may touch it too.
            collision.gameObject.SetActive(false);
            Destroy(collision.gameObject);
            gameMgr.EatFood();
        }

        else if (collision.gameObject.tag.Equals("Body"))
        {
            // The isgame check lets GameOver run once, since GameOver clears the flag, and it also
            // ignores hits during the start delay.
            if (ishead&&dataMgr.isgame)
            {
                canvasMgr.GameOver();
                Debug.Log("头碰到身体");

            }
        }

        else if (collision.gameObject.tag.Equals("Wall"))
        {
            if(ishead&&dataMgr.isgame)
            {
                canvasMgr.GameOver();
                Debug.Log("头碰到墙");

            }
               
        }
    }

    private  void OnTriggerExit2D(Collider2D collision)
    {
        Debug.Log("退出碰撞" + collision.gameObject.tag);
    }

}
