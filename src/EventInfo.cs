/*
 * Holds one event kind from a fixed two-value enum.
 */
using UnityEngine;

public class EventInfo
{
    public enum EventName
    {
        PieceRight, PuzzleComplete
    }
    /// <summary>
    /// Defaults to PieceRight, the enum's zero value, until assigned.
    /// </summary>
    public EventName EN;
}
