/*
 * Shows a chosen level's CG in a pannable, zoomable viewer: SetCg loads the level's sprites, L2D
 * object and voice clips, and ChangePage then swaps between pages with a cross-fade. Each frame
 * Update toggles the HUD and, when the pointer is released over a collider, plays a random voice
 * with a heart effect. It then pans the main camera by drag or zooms it by pinch, keeping the
 * camera inside boundRect. boundRect is rebuilt from the cg bounds whenever the camera size
 * changes, so the view stays over the image. OnDisable restores the camera and resets the viewer
 * to page one.
 */
using System;
using System.Collections.Generic;
using Hellmade.Sound;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CGManager : MonoBehaviour
{
	/// <summary>
	/// Camera orthographic sizes the zoom button switches between; OnEnable starts at maxSize and
	/// OnDisable leaves the camera at minSize.
	/// </summary>
	public static float maxSize = 1080f, minSize = 540f;
	/// <summary>
	/// Limits for pinch zoom only; the button zoom uses minSize and maxSize instead.
	/// </summary>
	public float zoomOutMin = 1.0f, zoomOutMax = 8.0f;
	private Vector3 touchStart;
	/// <summary>
	/// World-space extent of the CG image, used to build boundRect.
	/// </summary>
	public Bounds cg;
	public GameObject zoomButton;
	public GameObject mask;

	/// <summary>
	/// Indexed by level number minus one, so level 1 is element 0.
	/// </summary>
	public List<L2DAttribute> L2DAttributes;

	/// <summary>
	/// Static so other code can request a touch voice; playTouchVoice plays it and clears it in the
	/// next Update.
	/// </summary>
	public static bool isTouch;
	private bool isHide;
	private GameObject[] HUDs;

	private Rect boundRect;

	/// <summary>
	/// Set by SetCg and read by ChangePage, so SetCg must run first or the index curPicNo - 1 is
	/// out of range.
	/// </summary>
	private int curPicNo;

	private AudioClip[] voices;

#region Package
	void Start()
	{
		HUDs = GameObject.FindGameObjectsWithTag("HUD");
		transform.Find("ArtUI/Pages").gameObject.SetActive(MenuManager.DLC);

		Bounds b = cg;
		// Camera positions that keep the whole view inside cg: the half-height is orthographicSize
		// and the half-width is that times the aspect. For example, a 3840x2160 cg with size 540
		// on a 1920x1080 screen gives x in [-960, 960] and y in [-540, 540].
		boundRect = new Rect(-b.size.x / 2 + Camera.main.orthographicSize * Screen.width / Screen.height,
			-b.size.y / 2 + Camera.main.orthographicSize,	// y 軸有點超出邊界
			b.size.x - Camera.main.orthographicSize * 2 * Screen.width / Screen.height,
			b.size.y - Camera.main.orthographicSize * 2);

		// Without the DLC every level is treated as a plain picture, so ChangePage and SetCg use
		// page3 instead of the L2D object.
		if (!MenuManager.DLC) {
			for (int i=0;i<L2DAttributes.Count;i++) {
				L2DAttributes[i].isL2D = false;
			}
		}
	}

	void OnEnable()
	{
		isHide = false;
		Camera.main.orthographicSize = maxSize;
	}

	void OnDisable()
	{
		// Resets the button to the zoom-in sprite, matching the maxSize view that OnEnable sets
		// next time.
		zoomButton.GetComponent<Image>().sprite = zoomButton.transform.Find("zoomIn").gameObject.GetComponent<Image>().sprite;
		Camera.main.orthographicSize = minSize;
		Camera.main.transform.position = new Vector3(0, 0, -10);

		foreach (Transform t in transform.Find("ArtUI/Pages")) {
			t.GetComponent<Toggle>().isOn = false;
		}
		Toggle t1 = transform.Find("ArtUI/Pages/p1Toggle").GetComponent<Toggle>();
		t1.isOn = true;
		foreach (Transform t in transform.Find("cg")) {
			t.gameObject.SetActive(false);
		}
		GameObject g = transform.Find("cg/page1").gameObject;
		g.SetActive(true);
		SpriteRenderer sr = g.GetComponent<SpriteRenderer>();
		// Raises page 1 one layer so it draws over pages still fading out, and drops it back once
		// their 0.3 second fade is over.
		sr.sortingOrder += 1;
		LeanTween.delayedCall(g, 0.3f, () => sr.sortingOrder -= 1);
	}

	void Update()
	{
		Vector3 origin = Camera.main.transform.position;

		hideHUD();
		playTouchVoice();

		// Records the world point under the pointer at press; dragging then moves the camera so
		// that point stays under the pointer.
		if (Input.GetMouseButtonDown(0)) {
			touchStart = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}

		if (Input.touchCount == 2) {    // zoom in/out
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			float previousMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

			float difference = currentMagnitude - previousMagnitude;

			// Spreading the fingers gives a positive difference, which shrinks the size and zooms
			// in; 100 pixels of spread changes the size by 1.
			zoom(difference * 0.01f);
		} else if (Input.GetMouseButton(0)) {
			Vector3 dist = touchStart - Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Camera.main.transform.position += dist;
		}

		// A move that leaves boundRect is undone: the camera goes back to its position at the
		// start of this frame, clamped into the rect in case zooming changed the rect.
		if (!boundRect.Contains(Camera.main.transform.position)) {
			Camera.main.transform.position = new Vector3(Mathf.Clamp(origin.x, boundRect.x, boundRect.xMax), Mathf.Clamp(origin.y, boundRect.y, boundRect.yMax), origin.z);
		}
	}

#endregion

	void hideHUD()
	{
		// isHide starts false, so the first V release hides every HUD and the next one shows them
		// again.
		if (Input.GetKeyUp(KeyCode.V)) {
			foreach (GameObject hud in HUDs) {
				hud.SetActive(isHide);
			}
			isHide = !isHide;
		}
	}

	/// <summary>
	/// Subtracts increment from the camera size, clamped to zoomOutMin..zoomOutMax, then rebuilds
	/// boundRect for the new size.
	/// </summary>
	void zoom(float increment)
	{
		Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize - increment, zoomOutMin, zoomOutMax);
		// avoid wrong boundRect when zoom out
		Bounds b = cg;
		boundRect = new Rect(-b.size.x / 2 + Camera.main.orthographicSize * Screen.width / Screen.height,
			-b.size.y / 2 + Camera.main.orthographicSize,   // y 軸有點超出邊界
						 b.size.x - Camera.main.orthographicSize * 2 * Screen.width / Screen.height,
						 b.size.y - Camera.main.orthographicSize * 2);
	}

	public void ButtomZoom()
	{
		Bounds b = cg;
		Image img = zoomButton.GetComponent<Image>();
		// The button's current sprite name holds the zoom state: zoomIn tweens to minSize over 0.5
		// seconds and zoomOut tweens back to maxSize. Each click unlocks its own achievement both
		// on Steam and in the local save.
		if (img.sprite.name == "zoomIn") {
			img.sprite = zoomButton.transform.Find("zoomOut").gameObject.GetComponent<Image>().sprite;
			LeanTween.value(Camera.main.gameObject, Camera.main.orthographicSize, minSize, 0.5f).setOnUpdate((float flt) =>
			{
				Camera.main.orthographicSize = flt;
			});
			// boundRect is set at once for the target size rather than following the tween.
			boundRect = new Rect(-b.size.x / 2 + minSize * Screen.width / Screen.height,
				-b.size.y / 2 + minSize,
				b.size.x - minSize * 2 * Screen.width / Screen.height,
				b.size.y - minSize * 2
			);
			/// Achievement
			SteamAchievements.instance.UnlockSteamAchievement(91);
			SaveSystem.SaveLocalAchievement(91);
		} else if (img.sprite.name == "zoomOut") {
			img.sprite = zoomButton.transform.Find("zoomIn").gameObject.GetComponent<Image>().sprite;
			LeanTween.value(Camera.main.gameObject, Camera.main.orthographicSize, maxSize, 0.5f).setOnUpdate((float flt) =>
			{
				Camera.main.orthographicSize = flt;
			});
			boundRect = new Rect(-b.size.x / 2 + maxSize * Screen.width / Screen.height,
				-b.size.y / 2 + maxSize,    // y 軸有點超出邊界
				b.size.x - maxSize * 2 * Screen.width / Screen.height,
				b.size.y - maxSize * 2);
			/// Achievement
			SteamAchievements.instance.UnlockSteamAchievement(92);
			SaveSystem.SaveLocalAchievement(92);
		}
	}

	public void ChangePage(Toggle page)
	{
		GameObject img;
		// Toggles other than the first two pick page3, or the level's L2D object when its
		// attribute is set.
		if (page.name == "p1Toggle") {
			img = transform.Find("cg/page1").gameObject;
		} else if (page.name == "p2Toggle") {
			img = transform.Find("cg/page2").gameObject;
		} else {
			img =   L2DAttributes[curPicNo - 1].isL2D     ?
					transform.Find("cg/L2Dlevel-" + curPicNo).gameObject
				:
					transform.Find("cg/page3").gameObject;
		}
		foreach (Transform child in transform.Find("cg")) {
			// Each other visible child is replaced. For an L2D level it is hidden at once and the
			// method returns. Otherwise the target is raised one sorting layer and the child fades
			// out over 0.3 seconds, then gets its alpha back and is hidden.
			if (child.gameObject.activeInHierarchy && child.gameObject != img) {
				img.SetActive(true);
				if (L2DAttributes[curPicNo - 1].isL2D) {
					child.gameObject.SetActive(false);
					return;
				}
				if (img.GetComponent<SpriteRenderer>() == null) {
					Debug.Log("No spriterenderer in " + img.name);
				} else {
					SpriteRenderer sr = img.GetComponent<SpriteRenderer>();
					sr.sortingOrder += 1;
				}

				LeanTween.alpha(child.gameObject, 0f, 0.3f).setEase(LeanTweenType.linear);
				LeanTween.delayedCall(child.gameObject, 0.3f, () => {
					LeanTween.alpha(child.gameObject, 1f, 0.1f);
					child.gameObject.SetActive(false);
					if (img.GetComponent<SpriteRenderer>() == null) {
						Debug.Log("No spriterenderer in " + img.name);
					} else {
						SpriteRenderer sr = child.GetComponent<SpriteRenderer>();
						sr.sortingOrder -= 1;
					}
				});
			}
		}
	}

	public void SetCg(int picNo)
	{
		curPicNo = picNo;
		GameObject cgPic = transform.Find("cg").gameObject;
		// Sprites come from Resources as PuzzleImage/level-N- followed by 0, 1, 2, 3, idle, lose
		// or mask; for example, level 4's page1 idle sprite is level-4-idle.
		cgPic.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("PuzzleImage/level-" + picNo + "-0");
		GameObject page1 = cgPic.transform.Find("page1").gameObject;
		page1.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("PuzzleImage/level-" + picNo + "-1");
		GameObject page2 = cgPic.transform.Find("page2").gameObject;
		page2.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("PuzzleImage/level-" + picNo + "-2");
		GameObject page3 = cgPic.transform.Find("page3").gameObject;
		// L2D levels keep page3's sprite, since ChangePage shows the L2D object instead.
		if (!L2DAttributes[curPicNo - 1].isL2D) {
			page3.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("PuzzleImage/level-" + picNo + "-3");
		}
		GameObject page1Idle = cgPic.transform.Find("page1/idle").gameObject;
		page1Idle.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("PuzzleImage/level-" + picNo + "-idle");
		GameObject page2Lose = cgPic.transform.Find("page2/lose").gameObject;
		page2Lose.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("PuzzleImage/level-" + picNo + "-lose");

		mask.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("PuzzleImage/level-" + picNo + "-mask");

		// L2D
		for (int i = 0; i <= Constants.LevelNumber; i++) {
			// Hides every level-k child so only the chosen level's object stays active.
			transform.Find("level-" + (i + 1)).gameObject.SetActive(false);
		}
		transform.Find("level-" + picNo).gameObject.SetActive(true);
		// Marks the level as seen.
		L2DAttributes[picNo - 1].IsNew = false;

		SetVoices(picNo);
	}

	public void closeCG()
	{
	}

	void SetVoices(int picNo)
	{
		voices   =   L2DAttributes[picNo - 1].isL2D    ?
					Resources.LoadAll<AudioClip>("Sounds/lv-" + picNo)
				 :
					Resources.LoadAll<AudioClip>("Sounds/lv-" + picNo);
	}

	void playTouchVoice()
	{
		Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit2D hit = Physics2D.Raycast(r.origin, r.direction);
		// A touch counts only on release over a 2D collider and not over UI; voices must hold at
		// least one clip for the pick below.
		if (Input.GetMouseButtonUp(0) && hit.collider != null && !EventSystem.current.IsPointerOverGameObject()) {
			isTouch = true;
		}
		if (isTouch) {
			int rng = UnityEngine.Random.Range(0, voices.Length);
			EazySoundManager.PlaySound(voices[rng]);
			playTouchAni();
			isTouch = false;
		}
	}

	void playTouchAni()
	{
		GameObject hearts = transform.Find("Hearts").gameObject;
		hearts.SetActive(true);
		// Restarts the heart animation from its first frame at the pointer's world position.
		hearts.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		hearts.GetComponent<Animator>().Play("HeartsAni", 0, 0);
	}

	void playRandomVoice()
	{
		int rng = UnityEngine.Random.Range(0, voices.Length);
		EazySoundManager.PlaySound(voices[rng]);
	}
}
