/*
 * Turns a pointer toward a target object every frame and shrinks it as the target gets close. Init
 * has to run before the first Update, because Update reads the target directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectivePointer : MonoBehaviour {

    GameObject target;
    public Image image;
    public GameObject returnHint;

    float baseScale = 0.75f;

    float MIN_DISTANCE = 500;
    
    const float SPEED = 10;

    float objectiveDist = 0;

    public void Init(GameObject _target, bool showTip, float _baseScale = 0.75f, float _minDist = 500) {
        baseScale = _baseScale;
        target = _target;
        transform.localScale = Vector3.one * baseScale;
        MIN_DISTANCE = _minDist;
        if (showTip) {
            returnHint.gameObject.SetActive(true);
        }
        else {
            returnHint.gameObject.SetActive(false);
        }
    }

    public void Update() {
        
        Vector3 diff = target.transform.position - transform.position;
        // Atan2 gives the angle from the x axis, and subtracting 90 turns the sprite's up
        // direction toward the target. For example, a target straight above gives 90 and a
        // rotation of 0.
        float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0f, 0f, rot_z - 90);

        if (returnHint.activeInHierarchy) {
            returnHint.transform.rotation = Quaternion.Euler(0, 0, 360 - transform.rotation.z);
        }

        //Shift to disappear act
        objectiveDist = Vector2.Distance(target.transform.position, transform.position);
        // Inside MIN_DISTANCE the scale eases from 0 up to baseScale. With 500 and a distance of
        // 400, (400 − 150) / 500 = 0.5, SmoothStep gives 0.5, and a 0.75 base becomes 0.375. At
        // 150 or less the scale is zero.
        if (objectiveDist < MIN_DISTANCE) {
            transform.localScale = Vector3.one * baseScale * Mathf.SmoothStep(0, 1, Mathf.Min(1, ((objectiveDist - 150) / MIN_DISTANCE)));
        }
        else {
            transform.localScale = Vector3.one * baseScale;
        }
    }
}
