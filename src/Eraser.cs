/*
 * Holds this object at a fixed x distance below anchor's x (worldDimensions.x plus
 * generationProbeSize), at y zero and unrotated, and destroys each object whose collider leaves
 * its trigger.
 */
using UnityEngine;

public class Eraser : MonoBehaviour
{
	public Transform anchor;
	private UserInterfaceManager uiManager;
	private CameraManager cameraManager;

	void Awake()
	{
		uiManager = Pipeline.instance.uiManager;
		cameraManager = Pipeline.instance.cameraManager;
	}

	void FixedUpdate()
	{
		enabled = true;
		transform.rotation = Quaternion.identity;
		transform.position = new Vector3(anchor.position.x - cameraManager.worldDimensions.x - uiManager.generationProbeSize, 0.0f, transform.position.z);
	}

	void OnTriggerExit2D(Collider2D collider)
	{
		Destroy(collider.gameObject);
	}
}
