using UnityEngine;

/// <summary>
/// Base of a level section: keeps a pool of blocks that GenerateBlock walks through slot by slot,
/// so a section reuses its blocks once the pool has gone round.
/// </summary>
public abstract class LevelSection : MonoBehaviour
{
    [Tooltip("How many blocks the pool holds before they are reused")]
    public int bufferSize = 10;

    protected GameObject[] buffer;
    protected int bufferPos = -1;

    protected virtual void Awake()
    {
        buffer = new GameObject[bufferSize];
    }

    public abstract void StartNewBlockRow(float zPos);

    public abstract GameObject GenerateBlock(float xPos, float zPos);

    public abstract bool IsCompleted();

    public abstract void Reset();

    /// <summary>
    /// Moves to the next pool slot and returns the block held there, or null while the slot is empty.
    /// </summary>
    protected GameObject GenerateBlock()
    {
        bufferPos = (bufferPos + 1) % buffer.Length;
        return buffer[bufferPos];
    }
}
