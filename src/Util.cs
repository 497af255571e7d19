using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Shared helpers: callbacks, list shuffling, random placement, pool and UI shortcuts.
public static class Util
{
    public delegate void VoidCallback();

    public delegate void VoidIndexedCallback(int index);

    // A ring around a center point (between minDistance and maxDistance) that gets `weight` percent of the picks.
    public class DistanceWeight
    {
        public float maxDistance;
        public float minDistance;
        public float weight;

        public DistanceWeight(float _maxDistance, float _minDistance, float _weight)
        {
            maxDistance = _maxDistance;
            minDistance = _minDistance;
            weight = _weight;
        }
    }

    #region Lists and random numbers
    public static void ShuffleList<T>(ref List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    public static List<int> FillIndexList(int count)
    {
        List<int> result = new List<int>(count);
        for (int i = 0; i < count; i++)
        {
            result.Add(i);
        }
        return result;
    }

    public static void SortTwo(ref int a, ref int b)
    {
        if (a > b)
        {
            int temp = a;
            a = b;
            b = temp;
        }
    }

    public static float RandomSign()
    {
        return Random.Range(0, 2) == 0 ? -1f : 1f;
    }

    // hypotenuse of a right triangle with two equal sides: the distance of n diagonal tile steps
    public static float SqrtEvenSidedTriangle(float side)
    {
        return Mathf.Sqrt(side * side + side * side);
    }

    // count indices in [0, range), one from each of count equal segments, in random order
    public static List<int> RandomEvenDistribution(int count, int range)
    {
        List<int> result = new List<int>(count);
        for (int i = 0; i < count; i++)
        {
            result.Add(Random.Range(i * range / count, (i + 1) * range / count));
        }
        ShuffleList(ref result);
        return result;
    }

    // Rolls 0-100: each weight takes its share of the roll in turn and picks a point inside its ring;
    // the rest of the roll (or an empty ring) picks any point.
    public static Vector2 RandomWeightedCoordinateDistributionAmongPoints(List<Vector2> points, List<DistanceWeight> weights, Vector2 center)
    {
        float roll = Random.Range(0f, 100f);
        foreach (DistanceWeight distanceWeight in weights)
        {
            if (roll < distanceWeight.weight)
            {
                List<Vector2> ring = points.FindAll(p => Vector2.Distance(p, center) >= distanceWeight.minDistance && Vector2.Distance(p, center) <= distanceWeight.maxDistance);
                if (ring.Count > 0)
                {
                    return ring[Random.Range(0, ring.Count)];
                }
                break;
            }
            roll -= distanceWeight.weight;
        }
        return points[Random.Range(0, points.Count)];
    }
    #endregion

    #region Pool and UI
    // hands every pooled child back to the pool (non-pooled children stay)
    public static void ReturnAllChildren(this Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            ReturnToPool(parent.GetChild(i));
        }
    }

    public static void ReturnAllChildrenOfType<T>(Transform parent) where T : Component
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            if (parent.GetChild(i).GetComponent<T>() != null)
            {
                ReturnToPool(parent.GetChild(i));
            }
        }
    }

    private static void ReturnToPool(Transform child)
    {
        if (ColdwildPoolManager.Return(child.gameObject))
        {
            child.SetParent(ColdwildPoolManager.activePool.transform, false);
        }
    }

    public static void AddEventTriggerListener(EventTrigger trigger, EventTriggerType eventType, VoidCallback callback)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback.AddListener(eventData => callback());
        trigger.triggers.Add(entry);
    }

    public static void FadeColor(Image image, float duration, Color targetColor, Color startColor)
    {
        image.color = startColor;
        image.DOColor(targetColor, duration);
    }

    public static void ScrollDown(ScrollRect scrollableRect, float amount)
    {
        scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Max(0f, scrollableRect.normalizedPosition.y - amount));
    }

    public static void ScrollUp(ScrollRect scrollableRect, float amount)
    {
        scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Min(1f, scrollableRect.normalizedPosition.y + amount));
    }
    #endregion
}
