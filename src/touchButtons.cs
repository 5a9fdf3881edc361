/*
 * Turns clicks or touches on GUI colliders into button states. Each frame, Update raycasts from
 * GUIcamera and sets GlobalVals.GetTouch (held) and GetTouchDown (pressed this frame) at the index
 * of each Buttons entry that is hit; KEYS names those indices. LateUpdate clears every down flag,
 * and clears held flags when a touch ends or the mouse is released. Pausing blocks every key
 * except Pause, and nothing runs until OnPlayerStart has sized the shared arrays.
 */
using UnityEngine;

public class touchButtons : MonoBehaviour {
	public enum KEYS {
		Shot_pri 	= 0,
		ShotSec 	= 1,
		Jump 		= 2,
		Pause 		= 3,
		move_up 	= 4,
		move_down 	= 5,
		move_left 	= 6,
		move_right 	= 7,
		look_up 	= 8,
		look_down 	= 9,
		look_left 	= 10,
		look_right 	= 11
	};
	
	public Collider[] Buttons;
	public LayerMask buttonOnlyMask;
	public Camera GUIcamera;
	bool GAME_isPaused;
	private bool initialized;
	int indexer;
	RaycastHit buttonHit;
    
    void Start()
    {
    }
	
	/// <summary>
	/// Must run before Update does anything; the arrays take the length of Buttons, so KEYS only
	/// matches if Buttons is filled in that order.
	/// </summary>
	void OnPlayerStart(){
		GlobalVals.GetTouch = new bool[Buttons.Length];
        GlobalVals.GetTouchDown = new bool[Buttons.Length];
		initialized = true;
	}
	
	void OnPauseGame(){
		GAME_isPaused = true;
	}
	
	void OnResumeGame(){
		GAME_isPaused = false;
	}

	/// <summary>
	/// On Android and macOS players the position is halved and given a depth of 1.
	/// </summary>
	Vector3 GetMousePosition(){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXPlayer) {   
			Vector3 pos = Input.mousePosition;
			return new Vector3(pos.x * .5f, pos.y * .5f, 1);
		}
		else
			return Input.mousePosition;
	}


    void Update()
	{
	    if (!initialized)
	        return;

	    // The mouse is read everywhere except Android and macOS players, which read touches
	    // instead. A click reaches only 1 unit along the ray, while a touch reaches 10.
	    if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.OSXPlayer)
		{
		    if (Input.GetMouseButton(0))
		    {
		        // The same ray is cast once per button, and a button is set only when its collider
		        // is the first hit.
		        for (indexer = 0; indexer < Buttons.Length; ++indexer)
                {
                    // doing the same raycastin ball again :) 

                    Ray ray = GUIcamera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out buttonHit, 1f, buttonOnlyMask))
                    {
                        if (buttonHit.collider == Buttons[indexer])
                        {
                            GlobalVals.GetTouch[indexer] = true;
                            if (Input.GetMouseButtonDown(0))
                            {
                                GlobalVals.GetTouchDown[indexer] = true;
                            }
                        }
                    }
                }
            }
		}
		else
		{
		    foreach (Touch touch in Input.touches)
            {
                for (indexer = 0; indexer < Buttons.Length; ++indexer)
                {
                    Ray ray = GUIcamera.ScreenPointToRay(touch.position);
                    if (Physics.Raycast(ray, out buttonHit, 10f, buttonOnlyMask))
                    {                      
                        if (buttonHit.collider == Buttons[indexer])
                        {
                            GlobalVals.GetTouch[indexer] = true;
                            if (touch.phase == TouchPhase.Began)
                            {
                                GlobalVals.GetTouchDown[indexer] = true;
                            }
                        }
                    }
                }
            }
		}

		// While paused, every flag set above is cleared except Pause, so only the pause button
		// still works.
		if(GAME_isPaused)
		{
			for(indexer = 0; indexer < GlobalVals.GetTouch.Length; ++indexer)
			{
				if(indexer != (int)KEYS.Pause)
				{
					GlobalVals.GetTouch[indexer] = false;
                    GlobalVals.GetTouchDown[indexer] = false;
				}
			}
		}
	}

    void LateUpdate()
    {
        if (!initialized)
            return;

        // Down flags last from Update to LateUpdate of a single frame.
        for (indexer = 0; indexer < GlobalVals.GetTouchDown.Length; ++indexer)
        {
            GlobalVals.GetTouchDown[indexer] = false;
        }

        // A held flag stays true until release, even if the finger slides off. Any ending touch
        // clears every button, not only the one under it.
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Ended)
            {
                for (indexer = 0; indexer < Buttons.Length; ++indexer)
                {
                    GlobalVals.GetTouch[indexer] = false;
                }
            }
        }

        // The mouse is read wherever Update reads it, so its release clears the keys there too.
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.OSXPlayer)
        {
            if (Input.GetMouseButtonUp(0))
            {
                for (indexer = 0; indexer < Buttons.Length; ++indexer)
                {
                    GlobalVals.GetTouch[indexer] = false;
                }
            }
        }

	}
}
