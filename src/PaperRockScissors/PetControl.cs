using UnityEngine;

namespace PaperRockScissors
{
    /// <summary>
    /// isEnter is true while the mouse is over a TouchControl's collider.
    /// </summary>
    public class PetControl : MonoBehaviour
    {
        public static bool isEnter;
    }
}
