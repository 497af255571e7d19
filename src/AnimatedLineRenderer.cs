/*
 * Lays out a route as pooled point objects, one per stored point. Refresh returns every previous
 * object to the pool before it places, scales and colours new ones. ChangePointIndex moves a
 * stored point and, when an object exists for it, moves that object too; its z argument is
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//a route over the map: its points, with a point object (pointPrefab) placed at each of them
public class AnimatedLineRenderer : MonoBehaviour
{
    public GameObject pointPrefab;
    public Color color = Color.white;

    [HideInInspector]
    public List<Vector2> points = new List<Vector2>();
    [HideInInspector]
    public List<GameObject> pointObjectList = new List<GameObject>();

    public void Refresh()
    {
        ReturnPointObjects();
        for (int i = 0; i < points.Count; i++)
        {
            GameObject pointObject = ColdwildPoolManager.Create(pointPrefab, Vector3.zero, Quaternion.identity);
            pointObject.transform.SetParent(transform);
            // The scale is reset after parenting, because SetParent without false keeps world
            // scale and would change the local scale.
            pointObject.transform.localScale = Vector3.one;
            (pointObject.transform as RectTransform).anchoredPosition = points[i];
            pointObject.GetComponent<Image>().color = color;
            pointObjectList.Add(pointObject);
        }
    }

    public void ChangePointIndex(int index, float x, float y, float z)
    {
        points[index] = new Vector2(x, y);
        // Before Refresh has run, an index with no object only updates the stored point.
        if (index < pointObjectList.Count)
        {
            (pointObjectList[index].transform as RectTransform).anchoredPosition = points[index];
        }
    }

    public void ClearPoints()
    {
        ReturnPointObjects();
        points.Clear();
    }

    private void ReturnPointObjects()
    {
        for (int i = 0; i < pointObjectList.Count; i++)
        {
            ColdwildPoolManager.Return(pointObjectList[i]);
        }
        pointObjectList.Clear();
    }
}
