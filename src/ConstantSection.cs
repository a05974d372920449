/*
 * Builds rows of a single block prefab for a level section and counts rows started, so the section
 * reports completion after length rows unless it is infinite.
 */
using UnityEngine;

public class ConstantSection : LevelSection
{
    [Tooltip("The block prefab to use")]
    public GameObject block;

    [Tooltip("How many rows to generate in this section")]
    public int length = 3;

    [Tooltip("Whether this section should repeat forever (in which case ignore the length parameter)")]
    public bool isInfinite;

    private int rowCount;

    public override void StartNewBlockRow(float zPos)
    {
        rowCount++;
    }

    public override GameObject GenerateBlock(float xPos, float zPos)
    {
        // A null result from the base call leads to a new instance being created, stored at
        // buffer[bufferPos] and parented here; otherwise the returned object is only moved.
        GameObject go = base.GenerateBlock();
        Vector3 position = new Vector3(xPos, 0f, zPos);

        if (go == null)
        {
            go = Instantiate(block, position, Quaternion.identity);
            buffer[bufferPos] = go;
            go.transform.SetParent(transform);
        }
        else
        {
            go.transform.position = position;
        }

        return go;
    }

    public override bool IsCompleted()
    {
        // With length 3, this becomes true after three StartNewBlockRow calls; an infinite section
        // never completes.
        return !isInfinite && rowCount >= length;
    }

    public override void Reset()
    {
        rowCount = 0;
    }
}
