/*
 * Makes a UI element act as a button that raises OnClick only if the pointer is released no
 * farther than LimitLenge from where it went down. Pointer-down records the start position and
 * sets isDown. Each frame, Update measures the mouse distance from that start and latches
 * isLengeOver once the limit is passed. A click or drop then raises OnClick only if the press is
 * still down and was never latched. Feedback goes through an Animator's bool parameters when one
 * is assigned and through the colour helpers at the end, which set NowColor and tint the images.
 * Interactible is compared each frame with prevInteractible, so a change is applied once rather
 * than every frame.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;


public class LimitingDistanceClick : MonoBehaviour , 
	UnityEngine.EventSystems.IPointerEnterHandler,
	UnityEngine.EventSystems.IPointerExitHandler, 
	UnityEngine.EventSystems.IPointerDownHandler, 
	UnityEngine.EventSystems.IDropHandler,
	UnityEngine.EventSystems.IPointerClickHandler
{
	[System.Serializable]
	public class LimitClick : UnityEvent
	{
	}
    
	/// <summary>
	/// Measured in screen units, the same space as Input.mousePosition and
	/// PointerEventData.position. With the default 30, moving 31 units from the press point stops
	/// the press from counting as a click.
	/// </summary>
	public float LimitLenge = 30f;
	
	/// <summary>
	/// Raised by OnPointerClick or OnDrop when the press stayed within LimitLenge. Start creates an
	/// empty one if none was assigned.
	/// </summary>
	public LimitClick OnClick;

	/// <summary>
	/// Set true on pointer enter and down, and false on exit, click or drop. Nothing in this class
	/// reads it.
	/// </summary>
	public bool IsDrag;

	/// <summary>
	/// Screen position where the current press began. It is reset to zero after a click or drop.
	/// </summary>
	private Vector2 vStart;

	/// <summary>
	/// True from pointer down until the next click or drop. The exit and click paths check it, so a
	/// release with no press on this element does nothing.
	/// </summary>
	bool isDown;

	/// <summary>
	/// Latched by Update once the pointer passes LimitLenge, so later frames skip the check and the
	/// release will not raise OnClick. Cleared on the next pointer down.
	/// </summary>
	bool isLengeOver;

	public Animator anima;

	public bool Interactible = true;
    
    public Image image;
    public Image TintColorImage;

    Color32 _NormalColor = new Color32(255, 255, 255, 255);
    /// <summary>
    /// The setters of all three colours call SetNormalColor, so assigning any of them puts the
    /// element back in its normal colour at once.
    /// </summary>
    public Color32 NormalColor
    {
        get { return _NormalColor; }
        set { _NormalColor = value; SetNormalColor(); }
    }
    Color32 _PressColor = new Color32(200, 200, 200, 255);
    public Color32 PressColor
    {
        get { return _PressColor; }
        set { _PressColor = value; SetNormalColor(); }
    }
    Color32 _DisabledColor = new Color32(64, 64, 64, 255);
    public Color32 DisabledColor
    {
        get { return _DisabledColor; }
        set { _DisabledColor = value; SetNormalColor(); }
    }
    
    /// <summary>
    /// Last colour picked by a colour helper. It is set even when no image exists to show it.
    /// </summary>
    public Color NowColor
    {
        get;
        private set;
    }

    /// <summary>
    /// Last Interactible value that Update acted on.
    /// </summary>
    bool prevInteractible = false;

	// Use this for initialization
	void Start () {
		if(OnClick == null)
			OnClick = new LimitClick();
        if (image == null)
            image = GetComponent<Image>();
        // The tint overlay starts hidden. SetPressColor shows it and SetNormalColor hides it.
        if (TintColorImage != null)
            TintColorImage.enabled = false;
        // Storing the opposite value forces the change branch in the first Update: a disabled
        // element gets its disabled look and an enabled one its normal colour.
        prevInteractible = !Interactible;
        // A Selectable on the same object is set to no transition, so its own tinting does not
        // compete with the colours set here.
        if(gameObject.GetComponent<Selectable>() != null)
        {
            gameObject.GetComponent<Selectable>().transition = Selectable.Transition.None;
        }
    }
	
	// Update is called once per frame
	void Update () {
        // Handles the switch to disabled once. The return skips the distance check for this frame,
        // and the check below keeps skipping it while the element stays disabled.
        if (Interactible == false && prevInteractible != Interactible)
        {
            prevInteractible = Interactible;
            if (anima != null)
            {
                anima.SetBool("Pressed", false);
                anima.SetBool("Normal", false);
                anima.SetBool("Disabled", true);
            }
            else
                SetDisabledColor();
            return;
        }
        else if (prevInteractible != Interactible)
        {
            prevInteractible = Interactible;
            if(Interactible)
                SetNormalColor();
        }
        if (Interactible == false)
            return;
		// vStart is widened to a Vector3 with z 0, so this is the 2D screen distance. Example:
		// press at (100,100) and mouse at (100,140) give 40 > 30, so the press is latched and,
		// with no Animator, drawn in the normal colour again.
		if(LimitLenge < Vector3.Distance(Input.mousePosition,vStart) && !isLengeOver)
		{
			isLengeOver = true;
			if(anima != null)
			{
			}
            else
                SetNormalColor();
		}
	}

	public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData data)
	{
		IsDrag = true;
		if(anima != null)
		{
		}
	}

	public void OnPointerExit(UnityEngine.EventSystems.PointerEventData data)
	{
		// An exit after a press only resets the Animator to Normal. isDown and the press colour
		// stay as they are, so a later click on this element can still raise OnClick.
		if(!isDown)
			return;
		IsDrag = false;
		if(anima != null)
		{
			anima.SetBool("Pressed",false);
			anima.SetBool("Normal",true);
			anima.SetTrigger("Normal");
		}
	}

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData data)
	{
		if(!isDown)
			return;
		IsDrag = false;
		if(anima != null)
		{
			anima.SetBool("Pressed",false);
			anima.SetBool("Normal",true);
			anima.SetTrigger("Normal");
		}
	}

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData data)
    {
        // A disabled element records no press, so the click and drop handlers, which need isDown,
        // will not raise OnClick.
        if (Interactible == false)
            return;

        IsDrag = true;
        vStart = data.position;
        isLengeOver = false;
        isDown = true;
        if (anima != null)
        {
            anima.SetBool("Pressed", true);
            anima.SetBool("Release", false);
        }
        // Called whether or not an Animator is assigned, unlike the disabled and over-limit colour
        // changes.
        SetPressColor();
    }

	public void OnPointerClick(UnityEngine.EventSystems.PointerEventData data)
	{
        if (Interactible == false)
            return;
        IsDrag = false;
        // Both branches drive the Animator the same way; they differ only in whether OnClick is
        // raised.
        if (!isLengeOver && isDown){
            OnClick.Invoke();
            if (anima != null)
            {
                anima.SetBool("Pressed", false);
                anima.SetBool("Release", true);
                anima.SetTrigger("Normal");
            }
        }
        else
        {
            if (anima != null)
            {
                anima.SetBool("Pressed", false);
                anima.SetBool("Release", true);
                anima.SetTrigger("Normal");
            }
        }
        // Clearing the press here means a click and a drop from the same release cannot both raise
        // OnClick. Whichever handler runs first wins.
        isDown = false;
        vStart = Vector2.zero;
        SetNormalColor();
    }

	public void OnDrop(UnityEngine.EventSystems.PointerEventData data)
	{
        if (Interactible == false)
            return;
        IsDrag = false;
        // Same rule as OnPointerClick, so a release reported as a drop onto this element also
        // counts as a click when it stayed within LimitLenge.
        if (!isLengeOver && isDown){
            OnClick.Invoke();
            if (anima != null)
            {
                anima.SetBool("Pressed", false);
                anima.SetBool("Release",true);
                anima.SetTrigger("Normal");
            }
        }
        else
        {
            if (anima != null)
            {
                anima.SetBool("Pressed",false);
                anima.SetBool("Release",true);
                anima.SetTrigger("Normal");
            }
        }
        isDown = false;
        vStart = Vector2.zero;
        SetNormalColor();
    }

    /// <summary>
    /// With a tint overlay, the overlay is hidden and the image colour reset; otherwise the image
    /// colour is reset, but only when it has a sprite.
    /// </summary>
    private void SetNormalColor()
    {
        NowColor = NormalColor;
        if(TintColorImage != null)
        {
            // Hiding the overlay removes the pressed look; the base image is still reset to
            // NormalColor if present.
            TintColorImage.enabled = false;
            if(image != null)
                image.color = NormalColor;
            return;
        }
        if(image == null)
        {
            return;
        }
        if(image.sprite == null)
        {
            return;
        }
        image.color = NormalColor;
    }
    private void SetPressColor()
    {
        NowColor = PressColor;
        if(TintColorImage != null)
        {
            // With an overlay, a press only shows the overlay. PressColor goes into NowColor but
            // is not applied to the base image.
            TintColorImage.enabled = true;
            return;
        }
        if(image == null)
        {
            return;
        }
        if(image.sprite == null)
        {
            return;
        }
        image.color = PressColor;
    }
    private void SetDisabledColor()
    {
        // Unlike the other two helpers, this ignores the tint overlay and colours the image even
        // when it has no sprite.
        NowColor = DisabledColor;
        if(image == null)
        {
            return;
        }
        image.color = DisabledColor;
    }
}
