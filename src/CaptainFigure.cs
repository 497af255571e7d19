/*
 * Walks the captain sprite horizontally toward the main camera's x at the fixed height given to
 * Init. Its position is kept between the first island's x minus CAPTAIN_SPEED and the last
 * island's x plus RIGHT_BORDER. The BasicAnimation is enabled while the figure walks and disabled
 * when it stands. Nothing happens until Init supplies the IslandRenderer, and islandList must then
 * hold at least one island.
 */
using UnityEngine;

public class CaptainFigure : MonoBehaviour
{
    BasicAnimation animation;

    IslandRenderer iRenderer;
    /// <summary>
    /// Used both as the walking speed in units per second and as the margin left of the first
    /// island.
    /// </summary>
    const float CAPTAIN_SPEED = 50;
    const float MIN_MOVE_DISTANCE = 5f;
    float basePos;

    const float RIGHT_BORDER = 1f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Before Init, iRenderer is null and the figure stays still.
        if(iRenderer != null)
        {
            if (transform.position.x > iRenderer.islandList[0].transform.position.x - CAPTAIN_SPEED && transform.position.x < iRenderer.islandList[iRenderer.islandList.Count-1].transform.position.x + RIGHT_BORDER)
            {
                // While the camera is within MIN_MOVE_DISTANCE of the figure, it stands still, so
                // small camera moves do not start a walk.
                if (Mathf.Abs(Camera.main.transform.position.x - transform.position.x) > MIN_MOVE_DISTANCE)
                {
                    // Walking left needs more than MIN_MOVE_DISTANCE to the left bound, and
                    // walking right the same distance to the right bound; otherwise the figure
                    // stands.
                    if ((Camera.main.transform.position.x < transform.position.x && (Mathf.Abs(transform.position.x - (iRenderer.islandList[0].transform.position.x - CAPTAIN_SPEED)) > MIN_MOVE_DISTANCE)) || (Camera.main.transform.position.x > transform.position.x && (Mathf.Abs(transform.position.x - (iRenderer.islandList[iRenderer.islandList.Count - 1].transform.position.x + RIGHT_BORDER)) > MIN_MOVE_DISTANCE)))
                    {
                        if (!animation.enabled)
                        {
                            animation.enabled = true;
                        }

                        // MoveTowards steps at most CAPTAIN_SPEED * deltaTime, for example 50 *
                        // 0.02 = 1 unit in a 20 ms frame, and never passes the camera's x.
                        transform.position = Vector3.MoveTowards(transform.position, new Vector3(Camera.main.transform.position.x, basePos, transform.position.z), CAPTAIN_SPEED * Time.deltaTime);

                        // A step that reaches either bound places the figure back inside it.
                        if (transform.position.x <= iRenderer.islandList[0].transform.position.x - CAPTAIN_SPEED)
                        {
                            transform.position = new Vector3(iRenderer.islandList[0].transform.position.x - 14, basePos, transform.position.z);
                        } else if (transform.position.x >= iRenderer.islandList[iRenderer.islandList.Count-1].transform.position.x + RIGHT_BORDER)
                        {
                            transform.position = new Vector3(iRenderer.islandList[iRenderer.islandList.Count - 1].transform.position.x + RIGHT_BORDER - RIGHT_BORDER, basePos, transform.position.z);
                        }
                    }
                    else
                    {
                        animation.enabled = false;
                    }
                }
                else
                {
                    animation.enabled = false;
                }
            } else
            {
                // Outside the allowed range the figure does not move; only its animation is
                // stopped.
                if (animation.enabled)
                {
                    animation.enabled = false;
                }
            }
        }
    }

    public void Init(IslandRenderer _renderer, float _basePos)
    {
        animation = GetComponent<BasicAnimation>();
        iRenderer = _renderer;
        basePos = _basePos;
    }
}
