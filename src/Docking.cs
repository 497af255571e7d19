/*
 * Moves a ship to its dock and reports when docking is done. Init has to run before Start. It
 * works out the target x from the dock and ship sprite widths and any BuildingCoordinateAdjuster.
 * It then either snaps ship and camera into place and calls back at once, when the ship is already
 * docked or docking animations are off, or marks the ship as in flight. Start then builds a
 * DOTween sequence that flies ship and camera in and calls back at the end. Meanwhile, Update
 * winds the fan and particles down.
 */
using UnityEngine;
using DG.Tweening;

public class Docking : MonoBehaviour
{
    public GameObject targetDockObject;
    public Animator fanAnimator;
    public ParticleSystem ps;
    public GameObject trap;
    public float flightTime;

    float lifeTime;
    float cameraPosOnDockX;
    float dockingPositionX;
    bool inflight;

    public delegate void DockingCallback();
    DockingCallback callOnDock;

    public bool detachTrap;
    public Sequence dockingSequence;

    void Start()
    {
        if (inflight)
        {
            // Ship and camera x move together over flightTime. Then the fan and particles stop and
            // the trap appears if requested. After a 0.5 s pause the camera pans for 1 s to
            // cameraPosOnDockX, and only then is the dock callback called.
            dockingSequence = DOTween.Sequence()
                .Append(transform.DOMove(new Vector3(dockingPositionX, transform.position.y), flightTime).SetEase(Ease.OutSine))
                .Join(Camera.main.transform.DOMoveX(dockingPositionX, flightTime))
                .AppendCallback(delegate ()
                {
                    inflight = false;
                    ps.emissionRate = 0f;
                    if (detachTrap)
                    {
                        trap.gameObject.SetActive(true);
                    }
                    if (fanAnimator != null)
                    {
                        fanAnimator.speed = 0f;
                    }
                })
                .AppendInterval(0.5f)
                .Append(Camera.main.transform.DOMove(new Vector3(cameraPosOnDockX, Camera.main.transform.position.y, Camera.main.transform.position.z), 1f))
                .OnComplete(delegate ()
                {
                    if (callOnDock != null)
                        callOnDock();
                });
        }
    }

    void Update()
    {
        if (inflight)
        {
            lifeTime += Time.deltaTime;
            if (fanAnimator != null)
            {
                // Fan speed and emission fall linearly over flightTime. Example: flightTime 4 and
                // lifeTime 1 give fan speed 0.75 and emission 18 × 0.75 = 13.5.
                fanAnimator.speed = 1f - lifeTime / flightTime;
            }
            ps.emissionRate = 18f * (1f - lifeTime / flightTime);
            // Emission is cut to zero for the last second of flight. With flightTime 4, this
            // happens once lifeTime passes 3.
            if (lifeTime - flightTime > -1f)
            {
                ps.emissionRate = 0f;
            }
        }
    }

    public void Init(ShipData dockedShipData, GameObject dockableObject, float cameraPosOnDock, DockingCallback _callOnDock, bool _detachTrap)
    {
        targetDockObject = dockableObject;
        dockingPositionX = dockableObject.transform.position.x;
        detachTrap = _detachTrap;

        SpriteRenderer shipSpr = GetComponent<SpriteRenderer>();
        SpriteRenderer dockSpr = dockableObject.GetComponent<SpriteRenderer>();
        if (dockSpr != null && dockSpr.sprite != null)
        {
            // Example: a dock at x 500 with sprite width 100 and a ship sprite width 200 gives 500
            // − 50 − 200 / 2 × 3 / 4 = 375. The adjuster's x is added to that.
            dockingPositionX -= dockSpr.sprite.rect.width / 2f;
        }
        dockingPositionX -= shipSpr.sprite.rect.width / 2f * 3f / 4f;

        BuildingCoordinateAdjuster adjuster = dockableObject.GetComponent<BuildingCoordinateAdjuster>();
        if (adjuster != null)
        {
            dockingPositionX += adjuster.adjustedDrawCoordinates.x;
            // The adjuster also shifts the ship vertically right away, in both the snapped and the
            // in-flight case.
            transform.position += new Vector3(0f, adjuster.dockingYAdjuster);
        }

        cameraPosOnDockX = cameraPosOnDock;
        callOnDock = _callOnDock;

        // Both branches raise the camera 40 units. Only the snapped branch calls the dock callback
        // here; the in-flight branch leaves it to the sequence built in Start.
        if (dockedShipData.docked || !Profile.getInstance().settings.dockingAnimations)
        {
            inflight = false;
            ps.emissionRate = 0f;
            if (fanAnimator != null)
            {
                fanAnimator.speed = 0f;
            }
            if (detachTrap)
            {
                trap.gameObject.SetActive(true);
            }
            transform.position = new Vector3(dockingPositionX, transform.position.y);
            Camera.main.transform.position = new Vector3(cameraPosOnDockX, Camera.main.transform.position.y + 40f, Camera.main.transform.position.z);

            if (callOnDock != null)
                callOnDock();
        }
        else
        {
            inflight = true;
            // The camera starts centred on the ship's current x so the sequence can carry it to
            // the dock.
            Camera.main.transform.position = new Vector3(transform.position.x, Camera.main.transform.position.y + 40f, Camera.main.transform.position.z);
        }
    }
}
