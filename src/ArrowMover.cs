/*
 * Slides an object back and forth in a loop: each frame it steps toward a target point and jumps
 * back to its start when it arrives. Until init runs, speed is 0, so Update leaves the position
 * where it is.
 */
using UnityEngine;

public class ArrowMover : MonoBehaviour {

    Vector3 startPos;
    Vector3 moveTo;

    float speed;

    bool runOnce = false;

    public bool isLeft = false;

    public bool useScreenAdjuster = false;

	// Use this for initialization
	void Start () {
        // Only objects whose name contains "title" start on their own. Any other instance waits
        // for a caller to invoke init.
        if (gameObject.name.Contains("title"))
        {
            init();
        }
	}
    public void init()
    {
        // The first call records the start and the target. Later calls only put the object back at
        // the stored start, so the target never changes after that.
        if (!runOnce)
        {
            if (useScreenAdjuster)
            {
                // This runs before startPos is read, so the adjusted position becomes the origin
                // of the loop.
                Util.aspectPos(gameObject, false, true);
            }
            speed = 0.005f;

            startPos = transform.position;

            float amount = 0.5f;

            if (gameObject.name.Contains("Left"))
            {
                moveTo = Util.CopyVec(startPos, -amount);
                isLeft = true;
            }
            else
            {
                moveTo = Util.CopyVec(startPos, amount);
            }

            runOnce = true;
		} else {
		transform.position = startPos;
		}
    }
	void Update () {
        transform.position = Vector3.MoveTowards(transform.position, moveTo, speed);

        // Exact equality is reliable here because Vector3.MoveTowards returns the target itself
        // once it is within one step of it.
        if (transform.position == moveTo)
        {
            transform.position = startPos;
        }
	}
}
