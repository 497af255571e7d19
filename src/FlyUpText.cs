using UnityEngine;
using UnityEngine.UI;
using TMPro;

//text (with an optional icon) that flies up, then calls back and returns to the pool
public class FlyUpText : MonoBehaviour
{
    public delegate void OnComplete();

    public TextMeshProUGUI text;
    public Image icon;
    public float flySpeed = 40f;
    public float lifetime = 1.5f;

    private bool fixedSpeed;
    private float t;
    private OnComplete onComplete;

    public void Init(string txt, Sprite sprite, bool _fixedSpeed, OnComplete _onComplete = null)
    {
        text.text = txt;
        icon.sprite = sprite;
        icon.gameObject.SetActive(sprite != null);
        fixedSpeed = _fixedSpeed;
        onComplete = _onComplete;
        t = 0f;
    }

    void Update()
    {
        t += Time.deltaTime;
        //without fixed speed the text slows down until it stops at the end of its life
        float speed = fixedSpeed ? flySpeed : flySpeed * 2f * Mathf.Max(0f, 1f - t / lifetime);
        transform.Translate(new Vector3(0f, speed * Time.deltaTime, 0f));

        if (t >= lifetime)
        {
            OnComplete callback = onComplete;
            onComplete = null;
            if (callback != null)
            {
                callback();
            }
            ColdwildPoolManager.Return(gameObject);
        }
    }
}
