/*
 * Places the orthographic game camera each frame. It measures the visible world, rescales the
 * orthographic size so the visible width meets a target width, and follows the player. It also
 * blends in a zoom after the UI reports a screen change and runs a fading Perlin-noise shake that
 * shake() starts. It writes heightOffset, yBottomAnchor and the pipeline pixelsPerUnit, so those
 * values move whenever the window size changes.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{

	[System.NonSerialized]
	public	float yBottomAnchor;
	////////////////
	// PROPERTIES //
	////////////////
	[Header("Game settings")]
	public float heightOffset = 0.5f;
	public float minFixedWorldWidth = 32.0f;
	[System.NonSerialized]
	public Vector2 worldDimensions = new Vector2(1.0f,1.0f);
	[System.NonSerialized]
	public bool zoomOut = true;
	[Header("Zoom settings")]
	public float zoomOrtho = 3.5f;
	public float zoomTime = 2.0f;
	[Header("Shake settings")]
	public float shakeTime = 1.0f;
	public float shakeSpeed = 30.0f;
	public Vector2 shakeAmpitude = new Vector2(0.015f, 0.03f);
	public float worldWidthMultiplier = 15.0f;
	//////////////
	// MEM GLOB //
	//////////////
	private Camera gameCamera;
	private PlayerController player;
	private UserInterfaceManager uiManager;
	private float zoomTransition;
	private float zoomDelta;
	private bool shaking;
	private float shakexPan;
	private float shakeyPan;
	private float shakeDecayDelta;

    public bool anchorHeightOffsetToBottomScreen = true;
    ////////////////
    // CORE LOGIC //
    ////////////////
    void Awake()
	{
		gameCamera = GetComponent<Camera>();
		player = Pipeline.instance.player;
		uiManager = Pipeline.instance.uiManager;
	}
	public void Update()
	{
		// SET WORLD SCALE.
		worldDimensions.x = gameCamera.ScreenToWorldPoint(new Vector3(gameCamera.pixelWidth, 0.0f, 0.0f)).x - gameCamera.ScreenToWorldPoint(Vector3.zero).x;
		worldDimensions.y = gameCamera.ScreenToWorldPoint(new Vector3(0.0f, gameCamera.pixelHeight, 0.0f)).y - gameCamera.ScreenToWorldPoint(Vector3.zero).y;

		// UPDATE CAM RES - APPLIES ON COMPUTER WHILE WINDOWED.
		float fixedWorldWidth = Mathf.Max(minFixedWorldWidth, gameCamera.pixelWidth / Mathf.Max(1.0f, gameCamera.pixelHeight) * worldWidthMultiplier);
		// The target width is the aspect ratio times worldWidthMultiplier, but never less than
		// minFixedWorldWidth. At 1920x1080 this gives 1.78 × 15 = 26.7, so 32 is used; at
		// 2560x1080 it gives 35.6. Max(1, height) keeps a zero-height window from dividing by
		// zero.
		if(worldDimensions.x != fixedWorldWidth) {
			// WORLD WIDTH MULTIPLIER NEEDS TO BE SCALED PROPORTIONATELY W/ ORTHO TO MAINT.
			float normalizedWorldWidth = gameCamera.orthographicSize / worldDimensions.x;
			// At a fixed aspect the visible width is proportional to the orthographic size, so
			// scaling by this ratio lands on the target. For example, size 5 showing 17.78 units
			// becomes 0.281 × 32 = 9.0.
			gameCamera.orthographicSize = normalizedWorldWidth * fixedWorldWidth;

			// REDEFINE WORLD WIDTH.
			worldDimensions.x = gameCamera.ScreenToWorldPoint(new Vector3(gameCamera.pixelWidth, 0.0f, 0.0f)).x - gameCamera.ScreenToWorldPoint(Vector3.zero).x;
			// The view is measured again because its size just changed. heightOffset then
			// overwrites its inspector value. In landscape, sqrt(h/w) − 1 is negative and clamps
			// to 0, which leaves 0.5. At 1080x1920 it is 0.333, which lowers the offset by a third
			// of a quarter of the view height.
			worldDimensions.y = gameCamera.ScreenToWorldPoint(new Vector3(0.0f, gameCamera.pixelHeight, 0.0f)).y - gameCamera.ScreenToWorldPoint(Vector3.zero).y;

			// MODIFY HEIGHT OFFSET AS THE WIDTH CHANGES TO PPU FUNC OF RES.
			heightOffset = 0.5f - Mathf.Max(0.0f, Mathf.Min(1.0f, Mathf.Sqrt((float) gameCamera.pixelHeight / (float) gameCamera.pixelWidth) - 1.0f)) * ((gameCamera.ScreenToWorldPoint(new Vector3(0.0f, gameCamera.pixelHeight, 0.0f)).y - gameCamera.ScreenToWorldPoint(Vector3.zero).y) / 4.0f);
			// UPDATE PPU.
			Pipeline.instance.pixelsPerUnit = Mathf.Max(uiManager.minPixelsPerUnit, uiManager.orthoBaseSize / gameCamera.orthographicSize);
		}

		float focusPlayerXOffset = worldDimensions.x / 4.0f;
		float focusPlayerYOffset = worldDimensions.y / 4.0f;
		float followPlayerYRange = focusPlayerYOffset;
		// When anchored to the bottom, adding half the view height puts heightOffset at the bottom
		// edge of the resting view, and yBottomAnchor then equals it.
		float baseYAnchor = anchorHeightOffsetToBottomScreen ? (gameCamera.orthographicSize + heightOffset) : heightOffset;
		float finalYAnchor = baseYAnchor;
		yBottomAnchor = baseYAnchor - worldDimensions.y * 0.5f;
		// FOLLOW PLAYER.
		if(player.transform.position.y > finalYAnchor + followPlayerYRange) {
			// Above this band the camera rises so the player stays a quarter view height above
			// centre. The camera never follows the player downward.
			finalYAnchor = player.transform.position.y - followPlayerYRange;
		}
		gameCamera.transform.position = new Vector3(player.transform.position.x + focusPlayerXOffset, finalYAnchor, gameCamera.transform.position.z);
		// ZOOM OUT.
		if(uiManager.screenUpdated) {
			// The zoom advances only after the UI reports screenUpdated. With zoomOut false, the
			// transition is held at 1, which pins the camera to zoomOrtho. Otherwise it eases from
			// 1 to 0 over zoomTime in unscaled time, so it still runs when the time scale is zero.
			if(!zoomOut) {
				zoomTransition = 1.0f;
				zoomDelta = 0.0f;
			}
			else if(zoomDelta < zoomTime) {
				zoomDelta += Time.unscaledDeltaTime;
				zoomTransition = Mathf.SmoothStep(1.0f, 0.0f, zoomDelta / zoomTime);
			}
		}
		// SmoothStep moves the size and position toward the zoom target by the transition amount,
		// and at 1 they land on it. This target places the player a quarter view height below
		// centre.
		if(zoomTransition > 0.0f) {
			// LERP ORTHO.
			gameCamera.orthographicSize = Mathf.SmoothStep(gameCamera.orthographicSize, zoomOrtho, zoomTransition);
			// UPDATE BOUNDS.
			Vector2 worldDimensions_updated = Vector2.zero;
			worldDimensions_updated.x = gameCamera.ScreenToWorldPoint(new Vector3(gameCamera.pixelWidth, 0.0f, 0.0f)).x - gameCamera.ScreenToWorldPoint(Vector3.zero).x;
			worldDimensions_updated.y = gameCamera.ScreenToWorldPoint(new Vector3(0.0f, gameCamera.pixelHeight, 0.0f)).y - gameCamera.ScreenToWorldPoint(Vector3.zero).y;
			// RECALCULATE PAN W/ BOUNDS.
			focusPlayerXOffset = worldDimensions_updated.x / 4.0f;
			focusPlayerYOffset = worldDimensions_updated.y / 4.0f;
			finalYAnchor = player.transform.position.y + focusPlayerYOffset;
			// LERP.
			Vector3 targetDestination = new Vector3(player.transform.position.x + focusPlayerXOffset, finalYAnchor, gameCamera.transform.position.z);
			gameCamera.transform.position = new Vector3(Mathf.SmoothStep(gameCamera.transform.position.x, targetDestination.x, zoomTransition), Mathf.SmoothStep(gameCamera.transform.position.y, targetDestination.y, zoomTransition), targetDestination.z);
		}

		// SIGNAL SHAKE - PERLIN SHAKE.
		if(shaking) {
			// PELIN AMP.
			shakexPan += Time.deltaTime * shakeSpeed / 1.0f;
			shakeyPan += Time.deltaTime * shakeSpeed / 1.0f;
			float shakeDecayLerpX = 1.0f;
			// With shakeTime at zero or less, the amplitude never fades and the shake never stops
			// on its own. Otherwise the factor eases to 0, so the final frame restores the rect to
			// (0, 0, 1, 1).
			if(shakeTime > 0.0f) {
				shakeDecayDelta += Time.deltaTime;
				shakeDecayLerpX = Mathf.SmoothStep(1.0f, 0.0f, shakeDecayDelta / shakeTime);
				if(shakeDecayDelta >= shakeTime) {
					shaking = false;
					shakeDecayDelta = 0.0f;
					shakexPan = Random.Range(0.0f, 1.0f);
					shakeyPan = Random.Range(0.0f, 1.0f);
				}
			}
			// Noise in the range 0–1 is mapped to −1–1 and scaled by the amplitude. It is applied
			// as a viewport rect offset, which leaves the follow position untouched.
			Vector2 shakePerlinPos = new Vector2(Mathf.Lerp(-1.0f, 1.0f, Mathf.PerlinNoise(shakexPan, 0.0f)) * shakeAmpitude.x * shakeDecayLerpX, Mathf.Lerp(-1.0f, 1.0f, Mathf.PerlinNoise(0.0f, shakeyPan)) * shakeAmpitude.y * shakeDecayLerpX);
			gameCamera.rect = new Rect(shakePerlinPos, Vector2.one);
		}
	}
	public void shake()
	{
		shaking = true;
		shakeDecayDelta = 0.0f;
		shakexPan = Random.Range(0.0f, 1.0f);
		shakeyPan = Random.Range(0.0f, 1.0f);
	}
}
