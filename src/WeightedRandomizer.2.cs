using System.Collections.Generic;

public static class WeightedRandomizer
{
    /// <summary>
    /// Lets the type argument be inferred from the dictionary, as in From(rates).
    /// </summary>
    public static WeightedRandomizer<R> From<R>(Dictionary<R, int> spawnRate)
    {
        return new WeightedRandomizer<R>(spawnRate);
    }
}
