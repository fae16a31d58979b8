using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// One puzzle piece: its object, the cell it belongs in (OriginalI, OriginalJ), the cell it is in
    /// now (CurrentI, CurrentJ) and the slot it snaps back to (OriginalPosition).
    /// </summary>
    public class Piece
    {
        public GameObject GameObject;
        public int OriginalI;
        public int OriginalJ;
        public int CurrentI;
        public int CurrentJ;
        public Vector3 OriginalPosition;
    }
}
