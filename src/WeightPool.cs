using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Elements with weights; a random pick takes each with the chance of its share of the total.
/// </summary>
public class WeightPool<T>
{
    private readonly List<T> _elements = new List<T>();
    private readonly List<float> _weights = new List<float>();
    private float _totalWeight;

    public int Count
    {
        get { return _elements.Count; }
    }

    /// <summary>
    /// Adds an element; one with a weight of zero or less is never picked.
    /// </summary>
    public void AddWeight(T element, float weight)
    {
        weight = Mathf.Max(0f, weight);
        _elements.Add(element);
        _weights.Add(weight);
        _totalWeight += weight;
    }

    /// <summary>
    /// The default value when the pool is empty or every weight is zero.
    /// </summary>
    public T GetRandomElement()
    {
        if (_totalWeight <= 0f)
        {
            return default(T);
        }
        float roll = Random.Range(0f, _totalWeight);
        for (int i = 0; i < _elements.Count; i++)
        {
            roll -= _weights[i];
            if (roll < 0f)
            {
                return _elements[i];
            }
        }
        // A roll equal to the total lands here; it goes to the last element that has weight.
        int last = _weights.FindLastIndex(w => w > 0f);
        return _elements[last];
    }
}
