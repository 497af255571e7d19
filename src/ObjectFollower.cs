using UnityEngine;

//keeps the distance it had to its target when placed, e.g. a quest mark over a moving island
public class ObjectFollower : MonoBehaviour
{
    private GameObject target;
    private Vector3 offset;
    private bool offsetSet;

    public void Init(GameObject _target)
    {
        target = _target;
        offsetSet = false;
    }

    void Update()
    {
        if (!offsetSet)
        {
            offset = transform.position - target.transform.position;
            offsetSet = true;
        }
        transform.position = target.transform.position + offset;
    }
}
