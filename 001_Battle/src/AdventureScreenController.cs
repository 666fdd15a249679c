/*
 * Animates a full-screen overlay image in and out for adventure scenes, either by fading its alpha
 * (direction 1) or by sliding it in from, or out past, a screen edge (directions 2–9). Both
 * coroutines first call SetScreenDirection, which picks the sprite, material, rotation and size
 * for the direction. They then step the image color or RectTransform once per fixed-update wait
 * and snap or stop at the target. When isWait is set they clear CtrlUI.isScreenWait at the end,
 * and the fade-out also destroys and removes this screen's entry, keyed by id, from the shared
 * SaveScreen dictionary.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdventureScreenController : MonoBehaviourCustom
{
    public AdventureUIController CtrlUI;
    public Image image;
    /// <summary>
    /// Key of this screen in the AdventureController's SaveScreen dictionary; ScreenFadeOut
    /// destroys and removes the entry under it.
    /// </summary>
    public int id;
    /// <summary>
    /// Off-screen margin added to half the screen size to get the slide offset, also used for
    /// vertical slides, e.g. 1800 + 1080/2 = 2340 on a 1080-high screen.
    /// </summary>
    float LimitX = 1800;

    /// <summary>
    /// Brings the overlay in over time milliseconds: 1 fades alpha from 0 to 1 in the given color,
    /// 2/6 slide in from the right, 3/7 from the left, 4/8 from the top, 5/9 from the bottom, and
    /// any other value only applies the layout.
    /// </summary>
    public System.Collections.IEnumerator ScreenFadein(float time, Color color, int direction, bool isWait)
    {
        time = time / 1000;

        image.color = new Color(color.r, color.g, color.b, color.a);

        RectTransform rt = this.GetComponent<RectTransform>();
		
		SetScreenDirection(direction);
		
		switch (direction)
		{
			case 1:
			// Per-step alpha increment so about time × targetFrameRate steps reach 1: 500 ms
			// becomes 0.5 s, and at 60 that gives 1/0.5/60 ≈ 0.033, about 30 steps. A time of 0
			// makes the step infinite, so the loop breaks at once and alpha is set to 1.
			float alpha = 1 / time / Application.targetFrameRate;
            float currentAlpha = 0;
            image.color = new Color(color.r, color.g, color.b, currentAlpha);
			while (true)
			{
				// Stops if the image was destroyed while the coroutine was suspended, since
				// destroyed Unity objects compare equal to null.
				if (image == null)
				{
					break;
				}
				
				currentAlpha += alpha;
				// Reaching 1 leaves the loop without applying that step; the exact final alpha is
				// set after the loop.
				if (currentAlpha >= 1)
				{
					break;
				}
				
				image.color = new Color(color.r, color.g, color.b, currentAlpha);
				
				yield return new WaitForFixedUpdate();
			}
			if (image == null)
			{
				break;
			}
            image.color = new Color(color.r, color.g, color.b, 1f);
            break;
			
			case 2:
			case 6:
			// Start offset to the right: with Screen.width 1920 this is 1800 + 960 = 2760, and the
			// speed spreads that distance over time × targetFrameRate steps.
			float distanceX1 = LimitX + Screen.width / 2;
			rt.localPosition =  new Vector3(distanceX1, 0, 0);
			float speedX1 = distanceX1 / time / Application.targetFrameRate;
			
			// With time 0 the speed would be infinite, so the loop is skipped and the overlay
			// snaps straight to the center.
			while (time != 0)
			{
				if (rt == null)
				{
					break;
				}
				
				rt.localPosition =  new Vector3((rt.localPosition.x - speedX1), 0, 0);
				
				// Passing 0 ends the loop, and the position is then snapped to exactly zero so any
				// overshoot never shows.
				if (rt.localPosition.x <= 0)
				{
					break;
				}
			
				yield return new WaitForFixedUpdate();
			}
			
			
			if (rt == null)
			{
				break;
			}
			rt.localPosition =  Vector3.zero;
			
			break;
			
			case 3:
			case 7:
			// Mirror of the right-hand slide: starts at the negative offset and moves right until
			// x reaches 0.
			float distanceX2 = LimitX + Screen.width / 2;
			rt.localPosition =  new Vector3(-distanceX2, 0, 0);
			float speedX2 = distanceX2 / time / Application.targetFrameRate;
			
			while (time != 0)
			{
				if (rt == null)
				{
					break;
				}
				
				rt.localPosition =  new Vector3((rt.localPosition.x + speedX2), 0, 0);
				
				if (rt.localPosition.x >= 0)
				{
					break;
				}
			
				yield return new WaitForFixedUpdate();
			}
			
			
			if (rt == null)
			{
				break;
			}
			rt.localPosition =  Vector3.zero;
			
			break;
			
			case 4:
			case 8:
			// Vertical slides reuse LimitX as the margin, with half the screen height; 4/8 start
			// above and move down, 5/9 start below and move up.
			float distanceY1 = LimitX + Screen.height / 2; 
			rt.localPosition =  new Vector3(0, distanceY1, 0);
			float speedY1 = distanceY1 / time / Application.targetFrameRate;
			
			while (time != 0)
			{
				if (rt == null)
				{
					break;
				}
				
				rt.localPosition =  new Vector3(0, (rt.localPosition.y - speedY1), 0);
				
				if (rt.localPosition.y <= 0)
				{
					break;
				}
			
				yield return new WaitForFixedUpdate();
			}
			
			
			if (rt == null)
			{
				break;
			}
			rt.localPosition =  Vector3.zero;
			
			break;
				
			case 5:
			case 9:
			float distanceY2 = LimitX + Screen.height / 2;
			rt.localPosition =  new Vector3(0, -distanceY2, 0);
			float speedY2 = distanceY2 / time / Application.targetFrameRate;
			
			while (time != 0)
			{
				if (rt == null)
				{
					break;
				}
				
				rt.localPosition =  new Vector3(0, (rt.localPosition.y + speedY2), 0);
				
				if (rt.localPosition.y >= 0)
				{
					break;
				}
			
				yield return new WaitForFixedUpdate();
			}
			
			
			if (rt == null)
			{
				break;
			}
			rt.localPosition =  Vector3.zero;
			
			break;
		}
		
		
		// Reached after every switch branch, including the early exits taken when image or rt
		// became null, so a waiting caller is released.
		if (isWait)
        {
            CtrlUI.isScreenWait = false;
        }

    }

    /// <summary>
    /// Takes the overlay away over time milliseconds using the ScreenFadein direction codes: 1
    /// fades alpha from its current value to 0, 2/6 slide out right, 3/7 left, 4/8 down, 5/9 up.
    /// </summary>
    public System.Collections.IEnumerator ScreenFadeOut(float time, int direction, bool isWait)
    {
        time = time / 1000;

        RectTransform rt = this.GetComponent<RectTransform>();
		
		SetScreenDirection(direction);

        switch (direction)
        {
            case 1:
                // The step is sized for a full 0→1 fade, so an overlay starting at alpha 0.5
                // reaches 0 in about half the time.
                float alpha = 1 / time / Application.targetFrameRate;
                float currentAlpha = image.color.a;
                image.color = new Color(image.color.r, image.color.g, image.color.b, currentAlpha);
                while (true)
                {
                    if (image == null)
                    {
                        break;
                    }

                    currentAlpha -= alpha;
                    if (currentAlpha <= 0)
                    {
                        break;
                    }

					
                    image.color = new Color(image.color.r, image.color.g, image.color.b, currentAlpha);

                    yield return new WaitForFixedUpdate();
                }
                if (image == null)
                {
                    break;
                }
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
                break;

            case 2:
            case 6:
                // Unlike the fade-in, the position is not reset first, so the slide continues from
                // wherever the overlay is; an overlay at x 0 on a 1920-wide screen moves out to
                // 2760.
                float distanceX1 = LimitX + Screen.width / 2;
                float speedX1 = distanceX1 / time / Application.targetFrameRate;

                // With time 0 the loop is skipped and the overlay stays put; no slide branch snaps
                // the position to the end offset afterwards.
                while (time != 0)
                {
                    if (rt == null)
                    {
                        break;
                    }

                    rt.localPosition = new Vector3((rt.localPosition.x + speedX1), 0, 0);

                    if (rt.localPosition.x >= distanceX1)
                    {
                        break;
                    }

                    yield return new WaitForFixedUpdate();
                }
				
					
                if (rt == null)
                {
                    break;
                }
                break;

            case 3:
            case 7:
                float distanceX2 = LimitX + Screen.width / 2;
                float speedX2 = distanceX2 / time / Application.targetFrameRate;

                while (time != 0)
                {
                    if (rt == null)
                    {
                        break;
                    }

                    rt.localPosition = new Vector3((rt.localPosition.x - speedX2), 0, 0);

                    if (rt.localPosition.x <= -distanceX2)
                    {
                        break;
                    }

                    yield return new WaitForFixedUpdate();
                }


                if (rt == null)
                {
                    break;
                }
                break;

            case 4:
            case 8:
                float distanceY1 = LimitX + Screen.height / 2;
                float speedY1 = distanceY1 / time / Application.targetFrameRate;

                while (time != 0)
                {
                    if (rt == null)
                    {
                        break;
                    }

                    // Unlike the horizontal cases, which leave by the side they entered, 4/8 keeps
                    // moving down and leaves through the bottom, and 5/9 likewise leaves through
                    // the top.
                    rt.localPosition = new Vector3(0, (rt.localPosition.y - speedY1), 0);

                    if (rt.localPosition.y <= -distanceY1)
                    {
                        break;
                    }

                    yield return new WaitForFixedUpdate();
                }


                if (rt == null)
                {
                    break;
                }
                break;

            case 5:
            case 9:
                float distanceY2 = LimitX + Screen.height / 2;
                float speedY2 = distanceY2 / time / Application.targetFrameRate;

                while (time != 0)
                {
                    if (rt == null)
                    {
                        break;
                    }

                    rt.localPosition = new Vector3(0, (rt.localPosition.y + speedY2), 0);

                    if (rt.localPosition.y >= distanceY2)
                    {
                        break;
                    }

                    yield return new WaitForFixedUpdate();
                }


                if (rt == null)
                {
                    break;
                }
                break;
        }

        if (isWait)
        {
            CtrlUI.isScreenWait = false;
        }

        // Only after the animation ends is the stored object destroyed and its entry dropped, so
        // later lookups by id no longer find it; an id with no entry is ignored.
        if (Singleton<AdventureController>.Instance.ctrlData.SaveScreen.ContainsKey(id))
        {
            Destroy(Singleton<AdventureController>.Instance.ctrlData.SaveScreen[id]);
            Singleton<AdventureController>.Instance.ctrlData.SaveScreen[id] = null;
            Singleton<AdventureController>.Instance.ctrlData.SaveScreen.Remove(id);
        }
    }
	
	/// <summary>
	/// Lays out the overlay image for a direction, resetting scale and size first so no earlier
	/// layout carries over.
	/// </summary>
	public void SetScreenDirection(int direction)
	{
		RectTransform rt = image.GetComponent<RectTransform>();
		
		rt.localScale = Vector3.one;
		
		// Sizes come from the canvas reference resolution, while the slide offsets in the
		// coroutines use the physical Screen.width and Screen.height.
		float width = Singleton<AdventureController>.Instance.ctrlObj.UICanvas.GetComponent<CanvasScaler>().referenceResolution.x;
		float height = Singleton<AdventureController>.Instance.ctrlObj.UICanvas.GetComponent<CanvasScaler>().referenceResolution.y;
		
		rt.sizeDelta = Vector2.zero;
		
		if (direction == 5 || direction == 9)
		{
			// Within each pair the lower direction (2–5) uses Black02 with a copy of GradMat and
			// the higher (6–9) uses Black01 with a copy of GizaMat; new Material gives this image
			// its own instance, so changes to it leave the shared asset untouched.
			image.sprite = direction == 5 ? Singleton<AdventureManager>.Instance.ctrlOnlyObject.Black02 : Singleton<AdventureManager>.Instance.ctrlOnlyObject.Black01;
			image.material = (direction == 5 ? new Material(Singleton<AdventureManager>.Instance.ctrlOnlyObject.GradMat) : new Material(Singleton<AdventureManager>.Instance.ctrlOnlyObject.GizaMat));
            // Rotated a quarter turn, the image's height axis lies along the canvas width, hence
            // the size (2452, width).
            rt.localEulerAngles = new Vector3(0, 0, 90);
			rt.sizeDelta = new Vector2(2452, width);
		}
		else if (direction == 4 || direction == 8)
		{
			image.sprite = direction == 4 ? Singleton<AdventureManager>.Instance.ctrlOnlyObject.Black02 : Singleton<AdventureManager>.Instance.ctrlOnlyObject.Black01;
			image.material = (direction == 4 ? new Material(Singleton<AdventureManager>.Instance.ctrlOnlyObject.GradMat) : new Material(Singleton<AdventureManager>.Instance.ctrlOnlyObject.GizaMat));
            rt.localEulerAngles = new Vector3(0, 0, -90);rt.sizeDelta = new Vector2(2452, width);
		}
		else if (direction == 2 || direction == 6)
		{
			image.sprite = direction == 2 ? Singleton<AdventureManager>.Instance.ctrlOnlyObject.Black02 : Singleton<AdventureManager>.Instance.ctrlOnlyObject.Black01;
			image.material = (direction == 2 ? new Material(Singleton<AdventureManager>.Instance.ctrlOnlyObject.GradMat) : new Material(Singleton<AdventureManager>.Instance.ctrlOnlyObject.GizaMat));
            rt.localEulerAngles = Vector3.zero;
			rt.sizeDelta = new Vector2(2452, height);
		}
		else if (direction == 3 || direction == 7)
		{
			image.sprite = direction == 3 ? Singleton<AdventureManager>.Instance.ctrlOnlyObject.Black02 : Singleton<AdventureManager>.Instance.ctrlOnlyObject.Black01;
			image.material = (direction == 3 ? new Material(Singleton<AdventureManager>.Instance.ctrlOnlyObject.GradMat) : new Material(Singleton<AdventureManager>.Instance.ctrlOnlyObject.GizaMat));
            rt.localEulerAngles = Vector3.zero;
			rt.sizeDelta = new Vector2(2452, height);
		}
		else
		{
            // Direction 1 and any unlisted value get the plain sprite, no material and a
            // full-canvas size.
            rt.localEulerAngles = Vector3.zero;
			image.sprite = Singleton<AdventureController>.Instance.ctrlObj.NormalSprite;
			image.material = null;
			rt.sizeDelta = new Vector2(width, height);
		}
	}
}
