using PaperRockScissors;
using UnityEngine;

public class TouchControl : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Unity calls this only when this object has a Collider; the flag is static and shared.
    /// </summary>
    void OnMouseEnter()
    {
        PetControl.isEnter = true;
    }

    void OnMouseExit()
    {
        PetControl.isEnter = false;
    }
}
