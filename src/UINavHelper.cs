using UnityEngine;

//tutorial pointer that keeps pointing at a world position (on screen) or at a UI position
public class UINavHelper : MonoBehaviour
{
    private Vector3 targetPosition;
    private bool isUiPosition;

    public void Init(Vector3 _targetPosition, bool _isUiPosition)
    {
        targetPosition = _targetPosition;
        isUiPosition = _isUiPosition;
        gameObject.SetActive(true);
        Update();
    }

    void Update()
    {
        transform.position = isUiPosition ? targetPosition : Camera.main.WorldToScreenPoint(targetPosition);
    }
}
