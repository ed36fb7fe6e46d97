using UnityEngine;

public class RandomInts : MonoBehaviour {

    /// <summary>
    /// Uses the int overload of UnityEngine.Random.Range, so to + 1 makes the upper bound
    /// inclusive.
    /// </summary>
    public static int Range(int from, int to)
    {
        // C# Random is always exclusive on 'to' so we need to inc it
        return Random.Range(from, to + 1);
    }

}
