using UnityEngine;

public class InputManager : MonoBehaviour
{

	//////////
	// ENUM //
	//////////
	public enum ControlType
	{
		MouseKeyboard,
		TouchScreen,
		Joypad
	};
	public enum TriggerType
	{
		flingEntered,
		flingEngaged,
		flingReleased
	};


	////////////////
	// PROPERTIES //
	////////////////
	public ControlType controlType;

	//////////////
	// MEM GLOB //
	//////////////
	private UserInterfaceManager uiManager;
	private PlayerController player;
	private GameOverlay gameOverlay;
	[System.NonSerialized]
	public bool flingEntered;
	[System.NonSerialized]
	public bool flingEngaged;
	[System.NonSerialized]
	public bool flingReleased;

	// TUTORIAL.
	// INPUT ACCESS CONTROL - ALLOWS SELECTION TO PROCEED FROM TUTORIAL.
	private bool isInUi = true;
	public bool inUI
	{
		get
		{
			// Dying also counts as in-UI, so charge input stops at death without anyone setting
			// the flag.
			return isInUi || Pipeline.instance.tutorialManager.inUI || Pipeline.instance.prizeManager.inUI || Pipeline.instance.promotionsManager.inUI || player.attributes.dead;
		}
		set
		{
			isInUi = value;
			// Any set, even to the same value, drops the next frame of gameplay input so the tap
			// that changed the UI does not also start a charge.
			ignoreFrame = true;
		}
	}
	// SKIP GAMEPLAY INPUT FOR ONE FRAME AFTER A UI STATE CHANGE.
	private bool ignoreFrame = true;



	////////////////
	// CORE LOGIC //
	////////////////
	void Awake()
	{
		player = Pipeline.instance.player;
		gameOverlay = Pipeline.instance.gameOverlay;
		uiManager = Pipeline.instance.uiManager;
	}
	// RUNTIME.
	void Update()
	{
		// DETECT INPUT TRIGGERS.
		switch(controlType) {
		case (ControlType.MouseKeyboard):
			flingEntered = Input.GetButtonDown("Fling PC");
			flingEngaged = Input.GetButton("Fling PC");
			flingReleased = Input.GetButtonUp("Fling PC");
			// ESCAPE KEY.
			if(Input.GetKey(KeyCode.Escape)) {
				if(uiManager.mainMenuUI.activeInHierarchy && !uiManager.rouletteUI.activeInHierarchy) {
					Application.Quit();
				}
				else {
					// DEFAULT BACK.
					Pipeline.instance.uiManager.pauseGame();
				}
			}
			if(Input.GetKey(KeyCode.Space) && uiManager.gameOverUI.activeInHierarchy) Pipeline.instance.gameOver.skip(0);
			break;
		case (ControlType.Joypad):
			flingEntered = Input.GetButtonDown("Fling Joypad");
			flingEngaged = Input.GetButton("Fling Joypad");
			flingReleased = Input.GetButtonUp("Fling Joypad");
			break;
		}

		// WAIT 1 FRAME BEFORE START EVENTS ON GAME STATE.
		if(!ignoreFrame) {
			if(uiManager.gameStarted) handleInput();
		}

		ignoreFrame = false;
	}


	//////////
	// MECH //
	//////////
	private void handleInput()
	{
		// GAMEOVERLAY - FORCE DISENGAGEMENT HOVERING PAUSE.
		if(gameOverlay.mouseOverPause && flingReleased) {
			flingEngaged = false;
			flingEntered = false;
			flingReleased = false;
			player.flingJump.force = 0.0f;
		}
		// PROCESS GAMEPLAY INPUTS.
		if(!inUI) {
			if(flingEntered) flingEngaged = true;
			// INIT AND RESET.
			if(flingEntered || player.flingJump.force <= 0.0f) player.flingJump.force = player.flingJump.initialForce; // RESET.
			if(flingEngaged) {
				player.flingJump.force += player.flingJump.forcePerSecond * Time.deltaTime;
				player.flingJump.force = Mathf.Min(player.flingJump.force, player.flingJump.maxForce);
			}
			if(flingReleased) {
				flingEngaged = false;
				player.doFling(player.flingJump.force);
				gameOverlay.controlsTutorialOutro();
			}
		}
		else {
			flingEngaged = false;
		}

		// INPUT TRIGGERS - CLEAR THEM AFTER PROCESSING TO AVOID CORRUPTING NEXT FRAME.
		flingEntered = false;
		flingReleased = false;
	}
}
