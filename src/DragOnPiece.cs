/*
 * While the shared isDraggable flag is set, dragging moves the sprite half its width left and half
 * its height above the pointer, at z 0, and sets its sorting order to 1.
 */
using Hellmade.Sound;
using UnityEngine;

public class DragOnPiece : MonoBehaviour
{
	public static bool isDraggable;
	SpriteRenderer sr;

	void OnMouseDrag()
	{
		if (isDraggable) {
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			transform.position = new Vector3(
				pos.x - sr.sprite.bounds.size.x / 2,
				pos.y + sr.sprite.bounds.size.y / 2,
				0
			);
			sr.sortingOrder = 1;
		}
	}

	void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
	}

	void Update()
	{

	}
}
