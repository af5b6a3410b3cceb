/// <summary>
/// The fields of CameraControl: the two cameras, the target the main camera follows, the jump
/// location, and the speeds, zoom limits and stored positions that Start and Update use.
/// </summary>
public partial class CameraControl
{
	public UnityEngine.Camera mainCamera;
	public UnityEngine.Camera secondCamera;
	public UnityEngine.Transform mainCameraTransform;
	public UnityEngine.Transform targetObjectTransform;
	public UnityEngine.Transform moveToLocation1;

	public float speed;
	public float shiftPressed;
	public float tempShift;
	public float scrollSpeed;
	public float heightMainStart;
	public float heightMin;
	public float heightMax;
	public float heightMainUpdate;
	public float heightSecondUpdate;

	public UnityEngine.Vector3 targetObjectTransformVector;
	public UnityEngine.Vector3 defaultCameraPosition;
	public UnityEngine.Vector3 defaultCameraRotation;
	public UnityEngine.Vector3 cameraRotation;
	public UnityEngine.Vector3 updatedCamera;
	public UnityEngine.Vector3 move;
	public bool followCenter = true;
}
