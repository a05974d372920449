/*
 * Picks a key at random, with a chance proportional to its integer weight. TakeOne sorts the
 * entries from lightest to heaviest and draws a number in the range [0, total). It then subtracts
 * each weight in turn until the number falls inside one entry's range. For example, with {a:1,
 * b:3} the total is 4. A draw of 0 picks a. A draw of 2 becomes 1 after subtracting a's weight,
 * and 1 is less than 3, so b is picked. That gives a a 1/4 chance and b a 3/4 chance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeightedRandomizer<T>
{
    private Dictionary<T, int> _weights;

    public WeightedRandomizer(Dictionary<T, int> weights)
    {
        // The caller's dictionary is kept by reference, so later changes to it affect later draws.
        _weights = weights;
    }

    private static System.Random _random = new System.Random();

    public T TakeOne()
    {
        var sortedWeights = Sort(_weights);

        int totalWeight = 0;
        foreach (var p in _weights)
        {
            totalWeight += p.Value;
        }
        int randomNumber = _random.Next(0, totalWeight);
        
        // The default is the heaviest entry. With an empty dictionary this index is -1 and throws.
        T selected = sortedWeights[sortedWeights.Count - 1].Key;
        foreach (var p in sortedWeights)
        {
            if (randomNumber < p.Value)
            {
                selected = p.Key;
                break;
            }
            randomNumber = randomNumber - p.Value;
        }
        return selected;
    }

    private List<KeyValuePair<T, int>> Sort(Dictionary<T, int> weights)
    {
        var list = new List<KeyValuePair<T, int>>(weights);
        list.Sort(delegate(KeyValuePair<T, int> firstPair,
            KeyValuePair<T, int> nextPair)
        {
            return firstPair.Value.CompareTo(nextPair.Value);
        }
        );
        return list;
    }
}

public static class WeightedRandomizer
{
    /// <summary>
    /// Lets the type argument be inferred from the dictionary.
    /// </summary>
    public static WeightedRandomizer<R> From<R>(Dictionary<R, int> spawnRate)
    {
        return new WeightedRandomizer<R>(spawnRate);
    }
}
