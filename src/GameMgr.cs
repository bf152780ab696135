/*
 * Runs the snake. CreaetBody places this object, which serves as the moving lead point, and three
 * segments, then starts play after half a second. Update turns according to DataMgr's direction
 * code, and every timerGap seconds it moves this object one step and shifts each segment into its
 * predecessor's old place. EatFood, called from SnakeBody, adds a tail segment, scores and spawns
 * new food, and DestroyBody removes segments and food by tag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameMgr : MonoBehaviour
{
    private CanvasMgr canvasMgr;
    private DataMgr dataMgr;

    public GameObject canvas;

    public GameObject body;
    public GameObject foolPrefab;
    /// <summary>
    /// pos[0] to pos[2] are the starting spots for the segments, and pos[3] is where this object
    /// starts.
    /// </summary>
    public GameObject[] pos;

    /// <summary>
    /// These vectors are scaled by 0.1 when moving, so each step covers 0.2 units.
    /// </summary>
    private Vector3 up = new Vector3(0, 2, 0);
    private Vector3 down = new Vector3(0, -2, 0);
    private Vector3 left = new Vector3(-2, 0, 0);
    private Vector3 right = new Vector3(2, 0, 0);
    private Vector3 now;

    private int nowdircetion = 1;
    /// <summary>
    /// The direction of the last step, so that two quick turns can't take the head back onto the body.
    /// </summary>
    private int lastdircetion = 1;
    public float timerGap=0.5f;
    private float timer;

    private List<GameObject> snakeBody = new List<GameObject>();
    // Start is called before the first frame update
    void Start()
    {
        canvasMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<CanvasMgr>();
        dataMgr = GameObject.FindGameObjectWithTag("GameManager").GetComponent<DataMgr>();

        now = up;
    }

    // Update is called once per frame
    void Update()
    {
        if (dataMgr.isgame)
        {
            // A turn is taken only across the current axis, and never against the last completed
            // step. Example: while moving up, pressing left and then down before the next step
            // sets left, but down is refused because lastdircetion is still 1.
            if (nowdircetion != 1 && nowdircetion != 2 && lastdircetion != 2 && dataMgr.disection == 1)
            {
                nowdircetion = 1;
                now = up;
            }
            else if (nowdircetion != 1 && nowdircetion != 2 && lastdircetion != 1 && dataMgr.disection == 2)
            {
                nowdircetion = 2;
                now = down;

            }
            else if (nowdircetion != 3 && nowdircetion != 4 && lastdircetion != 4 && dataMgr.disection == 3)
            {
                nowdircetion = 3;
                now = left;

            }
            else if (nowdircetion != 3 && nowdircetion != 4 && lastdircetion != 3 && dataMgr.disection == 4)
            {
                nowdircetion = 4;
                now = right;

            }

            timer += Time.deltaTime;

            if (timer > timerGap)
            {
                // Positions are copied before anything moves, so each segment can take the spot
                // the one before it held.
                var oldHeadPosition = this.transform.position;

                List<Vector3> oldPositions = new List<Vector3>();
                Debug.Log("身体长度"+ snakeBody.Count);
                for (int i = 0; i < snakeBody.Count; i++)
                {
                    oldPositions.Add(snakeBody[i].transform.position);
                }

                timer = 0;
                this.transform.position = 0.1f * now + this.transform.position;
                lastdircetion = nowdircetion;

                // Segment 0, labelled "0", trails this object by one step and is the segment
                // SnakeBody treats as the head.
                snakeBody[0].transform.position = oldHeadPosition;

                for (int i = 1; i < snakeBody.Count; i++)
                {
                    snakeBody[i].transform.position = oldPositions[i - 1];

                }


            }
        }
    }

    public void CreaetBody()
    {
        snakeBody = new List<GameObject>();
        this.transform.position = pos[3].transform.position;

        for (int i = 0; i < 3; i++)
        {
            var segment = Instantiate(body, pos[i].transform.position,Quaternion.identity);
            segment.transform.parent = canvas.transform;
            segment.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            snakeBody.Add(segment);

            if(i==0)
            {
                segment.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "0";

            }

        }

        CreateFood();

        StartCoroutine(DelayStart());
    }

    /// <summary>
    /// The pause shows the new snake before isgame lets Update move it. Direction state is reset so
    /// every round starts upward.
    /// </summary>
    IEnumerator DelayStart()
    {
        yield return new WaitForSeconds(0.5f);

        dataMgr.isgame = true;

        dataMgr.disection = 1;

        now = up;
        nowdircetion = 1;
        lastdircetion = 1;
    }

    void CreateFood()
    {
        // Food appears at a random x from -2 to 2 and a random y from -1.3 to 2.5.
        float x = Random.Range(-2f, 2f);
        float y = Random.Range(-1.3f, 2.5f);
        var food = Instantiate(foolPrefab, new Vector3(x, y, 0),Quaternion.identity);
        food.transform.parent = canvas.transform;
        food.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

    }

    public void EatFood()
    {
        // The new tail starts on top of the current tail and separates on the next step, when it
        // moves to the old tail's spot.
        var segment = Instantiate(body, snakeBody[snakeBody.Count-1].transform.position, Quaternion.identity);
        segment.transform.parent = canvas.transform;
        segment.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        snakeBody.Add(segment);

        canvasMgr.AddScore(1);

        CreateFood();
    }

    public void GameOver()
    {

    }

    public void DestroyBody()
    {
        // Destroy takes effect at the end of the frame, which is why PlayAgain waits before
        // rebuilding.
        var temBody = GameObject.FindGameObjectsWithTag("Body");

        for (int i = 0; i < temBody.Length; i++)
        {
            Debug.Log("销毁body"+i); Destroy(temBody[i]);
        }

        var temFood= GameObject.FindGameObjectsWithTag("Food");

        for (int i = 0; i < temFood.Length; i++)
        {
            Debug.Log("销毁food" + i); Destroy(temFood[i]);
        }
    }
}
