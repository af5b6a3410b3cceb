[System.Serializable]
public partial class CameraControl : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// These defaults can be replaced by values set on the component; Start later copies speed into
	/// tempShift, so whatever speed holds when Start runs becomes the walking speed restored after
	/// a sprint.
	/// </summary>
	public CameraControl() {
		speed = 10f;
		shiftPressed = 20f;
		tempShift = 1f;
		scrollSpeed = 5f;
		heightMainStart = 15f;
		heightMin = 5f;
		heightMax = 15f;
	}
	
	/// <summary>
	/// Start turns on the main camera and turns off the second, gives both the same starting zoom
	/// of heightMainStart (15 by default), and records the target's start position for recentring
	/// and the main camera's world position as the offset used every frame.
	/// </summary>
	public virtual void Start ()
	{
		mainCamera.enabled = true;
		secondCamera.enabled = false;
		mainCameraTransform.localPosition = new UnityEngine.Vector3(0,0,0);
		mainCamera.orthographicSize = heightMainStart;
		secondCamera.fieldOfView = heightMainStart;
		targetObjectTransformVector = targetObjectTransform.position;
		defaultCameraPosition = mainCameraTransform.position;
		defaultCameraRotation = mainCameraTransform.eulerAngles;
		UnityEngine.Vector3 newRotation = mainCameraTransform.eulerAngles;
		newRotation.y = defaultCameraRotation.y;
		mainCameraTransform.eulerAngles = newRotation;
		// Saved so that releasing Left Shift can put speed back to its normal value.
		tempShift = speed;
	}
	
	public virtual void Update ()
	{
		// Tab swaps which camera is enabled, so exactly one stays on after each press.
		if (UnityEngine.Input.GetKeyDown("tab") && mainCamera.enabled) {
			    mainCamera.enabled = false;
			    secondCamera.enabled = true;
	    	} else if (UnityEngine.Input.GetKeyDown("tab") && mainCamera.enabled == false) {
			    mainCamera.enabled = true;
			    secondCamera.enabled = false;
	    	}
			//implement camera horizon
			mainCamera.orthographicSize += (UnityEngine.Mathf.Round((-UnityEngine.Input.GetAxis("Mouse ScrollWheel")*10))/10) * scrollSpeed;
			// One wheel notch reading 0.1 gives -0.1*10 = -1, rounded -1, /10 = -0.1, times
			// scrollSpeed 5 = -0.5, so scrolling up shrinks the orthographic size and zooms in,
			// held within heightMin to heightMax (5 to 15).
			mainCamera.orthographicSize = UnityEngine.Mathf.Clamp(mainCamera.orthographicSize, heightMin, heightMax);
			
			// The same notch changes the field of view by -1/15*5, about -0.33 degrees, and it is
			// clamped to the same 5 to 15 range.
			secondCamera.fieldOfView += (UnityEngine.Mathf.Round((-UnityEngine.Input.GetAxis("Mouse ScrollWheel")*10))/15) * scrollSpeed;
			secondCamera.fieldOfView = UnityEngine.Mathf.Clamp(secondCamera.fieldOfView, heightMin, heightMax);
			
			heightMainUpdate = mainCamera.orthographicSize;
			heightSecondUpdate = secondCamera.fieldOfView;
	    
		//implement camera speed/movement in direction of sight
		//required for temporariliy speedup and later retun to default mov speed
		cameraRotation.y = UnityEngine.Mathf.Round(mainCameraTransform.eulerAngles.y) % 360;
		
		// Holding Left Shift sets speed to shiftPressed (20 by default).
		if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.LeftShift)) {
		    speed = shiftPressed;
		} else if(UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.LeftShift)) {
		    speed= tempShift;
		}
		
		// Input is read only while followCenter is true; otherwise move keeps its last value and
		// is still applied below.
		if(followCenter) {
			// The axes are remapped for each quarter of yaw so that pressing forward moves along
			// the view; for example, at yaw 90 to 179 Vertical drives -x and Horizontal drives z.
			if ((cameraRotation.y >= 0) && (cameraRotation.y <= 89)) {
				move = new UnityEngine.Vector3(-UnityEngine.Input.GetAxis("Horizontal"), 0, -UnityEngine.Input.GetAxis("Vertical"));
			} else if ((cameraRotation.y >= 90) && (cameraRotation.y <= 179)){
				move = new UnityEngine.Vector3(-UnityEngine.Input.GetAxis("Vertical"), 0, UnityEngine.Input.GetAxis("Horizontal"));
			} else if ((cameraRotation.y >= 180) && (cameraRotation.y <= 269)) {
				move = new UnityEngine.Vector3(UnityEngine.Input.GetAxis("Horizontal"), 0, UnityEngine.Input.GetAxis("Vertical"));
			} else if ((cameraRotation.y >= 270) && (cameraRotation.y <= 360)) {
				move = new UnityEngine.Vector3(UnityEngine.Input.GetAxis("Vertical"), 0, -UnityEngine.Input.GetAxis("Horizontal"));
			}	 
			
			// Space returns the target to its start position and sets the camera yaw back to 0.
			if (UnityEngine.Input.GetKeyDown("space")) {
				//set pivot moving object to penguin/center
				//set pivot moving track camera container to penguin world position 0,0,0 4.02
	 			targetObjectTransform.position = targetObjectTransformVector;
				mainCameraTransform.eulerAngles = new UnityEngine.Vector3(0,0,0);
			}
			
			//allows to jump between locations
			if(UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Alpha1)) {
				targetObjectTransform.position = moveToLocation1.position;
		    }
		}
		
		//overall camera control function; move camera environment in sight direct by speed
		targetObjectTransform.position += move * speed * UnityEngine.Time.deltaTime;
		// The camera keeps the fixed offset recorded in Start, so it follows the target as the
		// target moves.
		mainCameraTransform.position = targetObjectTransform.position + defaultCameraPosition;
		
		//orientationLocked
		updatedCamera.y = UnityEngine.Mathf.Round(mainCameraTransform.eulerAngles.y) % 360;
		
		// The bracket keys turn the camera in 90-degree steps; from yaw 0, [ goes to 270 and ]
		// goes to 90. The yaw is read rounded to whole degrees, so a yaw that reads back a little
		// off 90 still matches.
		if(updatedCamera.y == 0 && (cameraRotation.y <= 89)) {
			      if (UnityEngine.Input.GetKeyDown("[")) {
					mainCameraTransform.eulerAngles = new UnityEngine.Vector3(0,270,0);
				}
				
				if (UnityEngine.Input.GetKeyDown("]")) {
					mainCameraTransform.eulerAngles = new UnityEngine.Vector3(0,90,0);
				}
		} else if(updatedCamera.y == 90 && (cameraRotation.y <= 179)) {
			if (UnityEngine.Input.GetKeyDown("[")) {
					mainCameraTransform.eulerAngles = new UnityEngine.Vector3(0,0,0);
				}
				
				if (UnityEngine.Input.GetKeyDown("]")) {
					mainCameraTransform.eulerAngles = new UnityEngine.Vector3(0,180,0);
				}
		} else if((updatedCamera.y >= 180) && (updatedCamera.y <= 269)) {
			if (UnityEngine.Input.GetKeyDown("[")) {
					mainCameraTransform.eulerAngles = new UnityEngine.Vector3(0,90,0);
				}
				
				if (UnityEngine.Input.GetKeyDown("]")) {
					mainCameraTransform.eulerAngles = new UnityEngine.Vector3(0,270,0);
				}
		} else if(updatedCamera.y == 270) {
			if (UnityEngine.Input.GetKeyDown("[")) {
					mainCameraTransform.eulerAngles = new UnityEngine.Vector3(0,180,0);
				}
				
				if (UnityEngine.Input.GetKeyDown("]")) {
					mainCameraTransform.eulerAngles = new UnityEngine.Vector3(0,0,0);
				}
		}
	}
}
