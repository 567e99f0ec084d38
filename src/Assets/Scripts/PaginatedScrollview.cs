/*
 * Base class for a horizontally scrolling paged grid whose elements wrap around. When an element
 * moves more than one page width from the centre, it jumps to the other side and
 * ReplaceElementWithDifferentData gets the chance to refill it. Each Update handles drag input,
 * then auto-repeat of held arrows, then inertia, in that order. Drags and arrows all feed one
 * acceleration value, which decays while no drag is active. The page read through GetElementPage
 * from an element near the middle selects the matching scroll point toggle. The element list, page
 * indicators and hook overrides are left to derived classes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PaginatedScrollview : MonoBehaviour
{
	public const float SCROLL_SPEED = 3f;
	
	[Range(1, 10)]
	public int PageColumnsCount = 5;
	[Range(1, 10)]
	public int PageRowsCount = 2;
	public int ElementWidth = 350;
	public int ElementHeight = 500;
	public GameObject LeftArrow, RightArrow;
	
	/// <summary>
	/// Real time of the last press or auto-repeat of each arrow; zero means the arrow is not held.
	/// </summary>
	private float leftArrowPressedTime;
	private float rightArrowPressedTime;
	private bool lastPressedWasRightArrow;
	
	public GameObject ScrollPointPrefab;
	public GameObject ScrollPointsParent;
	/// <summary>
	/// One toggle per page, built by SetNumberOfPages; null until then or after it is called with
	/// zero.
	/// </summary>
	private UIToggle[] scrollPointButtons;
	
	protected List<MonoBehaviour> scrollableElementsList = new List<MonoBehaviour>();
	
    /// <summary>
    /// When true, drag input is ignored, while inertia and the arrows keep working.
    /// </summary>
    protected bool forcingBlockSwiping;
    private bool isPanning;
    private int currentPage = 1;
    private Vector2 swipeStartPos = new Vector2();
    private float swipeStartTime;
    /// <summary>
    /// Horizontal velocity shared by drags, arrows and inertia; UpdateElementsPositions turns it
    /// into movement and decays it.
    /// </summary>
    private float acceleration = 50f; // It has to be greater than 0 to start
	/// <summary>
	/// Mouse x from the previous frame, used to derive drag speed.
	/// </summary>
	private float previousMousePositionX = float.MinValue;
	
	
	protected virtual void Start()
	{
		// The arrows are wired to onPress rather than click, so both press and release are seen
		// and a held arrow can auto-repeat.
		UIEventListener.Get(LeftArrow).onPress += LeftArrowPressed;
		UIEventListener.Get(RightArrow).onPress += RightArrowPressed;
	
		ResetPositions();		
	}
	
	protected virtual void Update()
	{
		UpdatePanningAndSwiping();
		
		UpdateButtonsRepeatedPress();
		
		UpdateElementsPositions();
	}
    
    private void UpdatePanningAndSwiping()
    {
        // Dragging is suspended while help is shown.
        if (forcingBlockSwiping || HelpController.Instance.HelpEnabled)
        {
            return;
        }

        // Unity's understanding of touches and mouse is quite different, so we handle both cases
        bool isMouse = Input.GetKey(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyUp(KeyCode.Mouse0); // Is left mouse button pressed

        bool isTouching = Input.touchCount > 0;

        // The mouse is mapped onto touch phases: button down is Began, button up is Ended and held
        // is Moved. Only the first touch is read.
        if (isTouching || isMouse)
        {
            // Unified variables to allow for consistency in the code below
            TouchPhase currentInputPhase = isTouching ? Input.touches[0].phase : (Input.GetKeyDown(KeyCode.Mouse0) ? TouchPhase.Began : (Input.GetKeyUp(KeyCode.Mouse0) ? TouchPhase.Ended : TouchPhase.Moved));
            Vector2 currentTouchPos = isTouching ? Input.touches[0].position : new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            switch (currentInputPhase)
            {
                case TouchPhase.Began:
                    swipeStartPos = currentTouchPos;
                    swipeStartTime = Time.realtimeSinceStartup;
					previousMousePositionX = Input.mousePosition.x;
                    break;

                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    // Panning starts once the horizontal travel exceeds 3 × 1536 / Screen.height
                    // pixels; at a height of 768, that is more than 6 pixels.
                    if (Mathf.Abs(swipeStartPos.x - currentTouchPos.x) > (1536f / Screen.height) * 3f)
                    {
                        isPanning = true;
                    }

                    if (isPanning)
                    {
                        // Elements move by the scaled delta since the last frame, and the start
                        // point is reset so the next frame measures only new motion. Acceleration
                        // becomes half the per-second speed, so 10 px in a 1/60 s frame gives 300,
                        // which carries on as momentum after release.
                        RepositionElements((currentTouchPos.x - swipeStartPos.x) * (1536f / Screen.height));
                        swipeStartPos = currentTouchPos;
                        acceleration = (isMouse ? Input.mousePosition.x - previousMousePositionX : Input.touches[0].deltaPosition.x) * (1f / Time.deltaTime) * 0.5f;
                        previousMousePositionX = Input.mousePosition.x;
                    }
                    break;

                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    break;

                default:
                    break;
            }
        }
        else if (isPanning)
        {
            // On release, the page comes from whichever of the elements a quarter and three
            // quarters through the list is nearer x = 0; with 20 elements, these are indexes 5 and
            // 15.
            isPanning = false;

            // Find the middle-most element (for determining the current page)
			int leftMostIndex = scrollableElementsList.Count / 4;
			int rightMostIndex = scrollableElementsList.Count / 4 * 3;
            bool middleOffsetToLeft = Mathf.Abs(scrollableElementsList[leftMostIndex].transform.localPosition.x) < Mathf.Abs(scrollableElementsList[rightMostIndex].transform.localPosition.x);
            currentPage = GetElementPage(scrollableElementsList[middleOffsetToLeft ? leftMostIndex : rightMostIndex]);
        }
    }
    
    protected void ResetPositions()
    {
        for (int i = 0; i < scrollableElementsList.Count; i++)
        {
            scrollableElementsList[i].transform.localPosition = GetDefaultPosition(i);
        }

        currentPage = 1;
    }

    /// <summary>
    /// Index / 2 gives the column and index % 2 the row, with row 0 raised by a third of
    /// ElementHeight. The offset centres the page: with 5 columns of 350, the offset is 875, so
    /// index 0 sits at (-875, 165) and index 1 at (-875, -335). Even column counts subtract half an
    /// element more.
    /// </summary>
    private Vector3 GetDefaultPosition(int index)
    {
        int pageWidth = ElementWidth * PageColumnsCount;
        int offset = pageWidth / 2;
        if (PageColumnsCount % 2 == 0)
        {
            offset -= (int)(ElementWidth / 2f);
        }
		
        return new Vector3(((index / 2) * ElementWidth) - offset, (-(index % 2) * ElementHeight) + ElementHeight * .33f, 0);
    }
    
    private void UpdateElementsPositions()
    {
		// While not dragging, the page is recomputed and the remaining acceleration is applied as
		// inertia.
		if (!isPanning)
		{
			int leftMostIndex = scrollableElementsList.Count / 4;
			int rightMostIndex = scrollableElementsList.Count / 4 * 3;
            bool middleOffsetToLeft = Mathf.Abs(scrollableElementsList[leftMostIndex].transform.localPosition.x) < Mathf.Abs(scrollableElementsList[rightMostIndex].transform.localPosition.x);
            currentPage = GetElementPage(scrollableElementsList[middleOffsetToLeft ? leftMostIndex : rightMostIndex]);

			// Decays by 5 × deltaTime of itself, so at 60 fps about 92% remains each frame.
			acceleration -= acceleration * Time.deltaTime * 5;

            // After an arrow adds 3000, decay leaves 2750, which moves the elements 137.5 units at
            // 60 fps.
            float repositionValue = acceleration * Time.deltaTime * 3f;
			
			RepositionElements(repositionValue);
			
			// Pages are 1-based, so page 1 selects toggle 0; out-of-range pages select nothing.
			if (scrollPointButtons != null && currentPage > 0 && currentPage <= scrollPointButtons.Length)
			{
				scrollPointButtons[currentPage - 1].value = true;
			}
		}
    }
	
	private void RepositionElements(float repositionValue)
	{
		// Iterates front to back when moving left and back to front when moving right, which sets
		// the order in which wrapped elements reach ReplaceElementWithDifferentData.
		if (repositionValue < 0)
		{
	        for (int i = 0; i < scrollableElementsList.Count; i++)
			{
				RepositionSingleElement(repositionValue, i);
			}
		}
		else
		{
	        for (int i = scrollableElementsList.Count - 1; i >= 0; i--)
			{
				RepositionSingleElement(repositionValue, i);
			}
		}
	}
    
	/// <summary>
	/// The limits are ±PageColumnsCount × ElementWidth, and a wrap shifts by twice that. With 5 ×
	/// 350, an element pushed to 1800 jumps to -1700 and is refilled with panningLeft false.
	/// </summary>
	private void RepositionSingleElement(float repositionValue, int index)
	{
        Transform element = scrollableElementsList[index].transform;
		
		//Update position of this element
		element.localPosition += new Vector3(repositionValue, 0, 0);
		
		//Check if we need to move it to the other side (it might happen two times, but that's ok since it doesn't represent a bug)
		if (element.localPosition.x > PageColumnsCount * ElementWidth)
		{
            element.localPosition -= new Vector3(PageColumnsCount * ElementWidth * 2, 0, 0);
			ReplaceElementWithDifferentData(scrollableElementsList[index], false);
		}
		else if (element.localPosition.x < -PageColumnsCount * ElementWidth)
		{
            element.localPosition += new Vector3(PageColumnsCount * ElementWidth * 2, 0, 0);
			ReplaceElementWithDifferentData(scrollableElementsList[index], true);
		}
	}
    
    /// <summary>
    /// Old indicators are destroyed immediately, then new ones are spaced 50 apart around the
    /// parent: 3 pages give x = -50, 0, 50, and 4 pages give -75, -25, 25, 75. The first is
    /// selected, the arrows show only for more than one page, and acceleration is reset.
    /// </summary>
    protected void SetNumberOfPages(int number)
    {
		//If the scroll points were previously set, destroy the scroll buttons to reset the scrollpoints
		if (scrollPointButtons != null && scrollPointButtons.Length > 0)
    	{
	        for(int i=0; i<scrollPointButtons.Length; i++)
	        {
				DestroyImmediate(scrollPointButtons[i].gameObject);
			}
	    }
		
		scrollPointButtons = null;
		
		//If there is more than one page, set scrollpoints
		if (number > 0)
		{
			scrollPointButtons = new UIToggle[number];
			
			int scrollPointsPadding = 50;
	        for(int i = 0; i < number; i++)
	        {
				GameObject scrollPointObject = NGUITools.AddChild(ScrollPointsParent, ScrollPointPrefab);
				scrollPointObject.transform.localPosition = new Vector3(i * scrollPointsPadding - (number / 2 * scrollPointsPadding) + (number % 2 == 0 ? scrollPointsPadding / 2 : 0), 0, 0);
				
				scrollPointButtons[i] = scrollPointObject.GetComponent<UIToggle>();
				// Sharing one toggle group means selecting a page's toggle deselects the others.
				scrollPointButtons[i].group = 158;
			}
			
			scrollPointButtons[0].value = true;
		}
		
		LeftArrow.SetActive(number > 1);
		RightArrow.SetActive(number > 1);
		
		acceleration = 50f; // It has to be greater than 0 to start
    }
	
	public void LeftArrowClicked()
	{
		// Ignored during a drag; otherwise each click adds -3000, so rapid clicks stack speed.
		if (isPanning)
		{
			return;
		}
		
        Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
		lastPressedWasRightArrow = false;
		
		acceleration += -3000f;
	}
	
	public void RightArrowClicked()
	{
        if (isPanning)
        {
            return;
        }

        Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT");
		lastPressedWasRightArrow = true;

		acceleration += 3000f;
	}

	public void LeftArrowPressed(GameObject go, bool pressed)
	{
        // A press outside a drag starts repeat timing and fires one click; a release, or a press
        // during a drag, clears the timer.
        if (pressed && !isPanning)
        {
			leftArrowPressedTime = Time.realtimeSinceStartup;
			LeftArrowClicked();
		}
		else
		{
			leftArrowPressedTime = 0;
		}
	}

	public void RightArrowPressed(GameObject go, bool pressed)
	{
        if (pressed && !isPanning)
        {
			rightArrowPressedTime = Time.realtimeSinceStartup;
			RightArrowClicked();
		}
		else
		{
			rightArrowPressedTime = 0;
		}
	}
	
	private void UpdateButtonsRepeatedPress()
	{
		// A held arrow clicks again every half second of real time, restarting its timestamp each
		// time.
		if (leftArrowPressedTime > 0 && Time.realtimeSinceStartup - leftArrowPressedTime > 0.5f)
		{
			leftArrowPressedTime = Time.realtimeSinceStartup;
			LeftArrowClicked();
		}
		
		if (rightArrowPressedTime > 0 && Time.realtimeSinceStartup - rightArrowPressedTime > 0.5f)
		{
			rightArrowPressedTime = Time.realtimeSinceStartup;
			RightArrowClicked();
		}
	}
	
	/// <summary>
	/// Called when an element wraps, with panningLeft true when it left past the left edge; empty
	/// here.
	/// </summary>
	protected virtual void ReplaceElementWithDifferentData(MonoBehaviour data, bool panningLeft)
    {
        
    }

    protected virtual int GetElementPage(MonoBehaviour element)
    {
        // The default places every element on page 1.
        return 1;
    }

    protected virtual int GetPagesCount()
    {
		return 1;
    }
	
	/// <summary>
	/// Returns the 1-based page of an element index: with 10 elements per page, index 9 gives
	/// ceil(10 / 10) = 1 and index 10 gives ceil(11 / 10) = 2. It asserts that the result lies
	/// within 1 to virtualPagesCount.
	/// </summary>
	protected static int GetPageFromElementIndex(int index, int pageElementCount, int virtualPagesCount)
    {
		//Add one (we only care about the first element in a given page)
		index++;

        int result = Mathf.CeilToInt((float)index / (float)(pageElementCount));
        Helpers.AssertError((result > 0) && (result <= virtualPagesCount), "PaginatedScrollview::GetPageFromElementIndex - page number error");
        return result;
    }
}
