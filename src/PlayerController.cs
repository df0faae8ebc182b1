/*
 * Drives the player body each frame. A circle probe decides grounding, carries the player on
 * moving ground and handles landing effects, multiplier resets and deaths from falling or running
 * out of energy. The animation and fling stages then run on that result. doFling starts a fling
 * only while grounded with energy left, and updateFling then steps skipFrame from launch to
 * landing using the charge in flingJump.force. Energy, shields, multipliers and death flags live
 * in the shared attributes object.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{

	////////////
	// TYPES. //
	////////////
	[System.Serializable]
	public class FlingJump
	{
		/// <summary>
		/// The charge starts at initialForce and grows by forcePerSecond while held, up to
		/// maxForce. At the defaults a full charge takes (600 − 175) / 350 ≈ 1.2 s.
		/// </summary>
		public float initialForce = 175.0f;
		public float forcePerSecond = 350.0f;
		public float maxForce = 600.0f;
		/// <summary>
		/// The launch force on each axis is forceScalar × force × forcesScalar, so a full 600
		/// charge gives (1800, 4050).
		/// </summary>
		public Vector2 forceScalar = new Vector2(2.0f, 4.5f);
		[System.NonSerialized]
		public float force;
		[System.NonSerialized]
		public bool inFlight;
		/// <summary>
		/// Fling stage: 1 waits a frame, 2 launches, 3 waits for descent, 4 waits for ground, and 0
		/// is idle.
		/// </summary>
		[System.NonSerialized]
		public int skipFrame;
	}
	[System.Serializable]
	public class Grounding
	{
		public LayerMask groundMask;
		/// <summary>
		/// The fall-death height is measured relative to the camera's heightOffset.
		/// </summary>
		public float verticalKill = -10.0f;
		public float groundingForce = 500.0f;
		public GameObject smokePuffPrefab;
		public float resetMultiplierTime = 0.5f;
		[System.NonSerialized]
		public bool grounded = true;
		[System.NonSerialized]
		public GameObject groundObject;
		/// <summary>
		/// Used to add the ground object's movement since the last frame to the player.
		/// </summary>
		[System.NonSerialized]
		public Vector3 groundObjectPrevPos;
		[System.NonSerialized]
		public bool checkGoopCombo = true;
		[System.NonSerialized]
		public bool resetMultiplier = false;
		[System.NonSerialized]
		public float resetMultiplierDelta;
	}
	[System.Serializable]
	public class Animations
	{
		public YetiAnimation animModule; 
		// TRANSITION.
		public float crouchToGlideTime = 0.152f;
		public float glideToCrouchTime = 0.025f;
		public float crouchToUprightTime = 0.165f;
		// IDLE.
		public float blinkDelayTime = 8.0f;
		public float blinkTime = 0.08f;
		[Header("Idle")]
		public float headSwayTime = 1.0f;
		public float headSwayAngle = 10.0f;
		[Header("Killed")]
		public float killedMaxBrightness = 0.8f;
		public float killedInTime = 1.0f;
		public float killedOutTime = 1.0f;
		// DELTAS/STATE.
		[System.NonSerialized]
		public float delta;
		[System.NonSerialized]
		public float killedInDelta;
		[System.NonSerialized]
		public float killedOutDelta;
		[System.NonSerialized]
		public float blinkDelayDelta;
		[System.NonSerialized]
		public float blinkDelta;
		[System.NonSerialized]
		public bool blinkUp;
		[System.NonSerialized]
		public float headSwayDelta;
		[System.NonSerialized]
		public bool headSwayLeft;
		[System.NonSerialized]
		public bool landed = true;
		[System.NonSerialized]
		public bool landedCrouched = true;
	}

	//////////////
	// EXPOSE. //
	//////////////
	public Vector2 killedVelocity = new Vector2(10.0f, 50.0f);
	/// <summary>
	/// Only read in Awake, where it becomes the body's gravityScale.
	/// </summary>
	public float gravityForce = 15.0f;
	public float forcesScalar = 1.5f;
	public FlingJump flingJump = new FlingJump();
	public Grounding grounding = new Grounding();
	public Animations animations = new Animations();
	///////////////
	// REFERENCE //
	///////////////
	public CircleCollider2D circleCollider;
	public Magnet magnet;
	public Attributes attributes;
	public GameObject yetiActor;
	private Rigidbody2D rigidBody;
	private CameraManager cameraManager;
	/////////
	// MEM //
	/////////
	private bool killed;
	private int materialBrightnessId;
	private bool bottomScreenSoundPlayed;



	////////////////
	// CORE LOGIC //
	////////////////
	// INIT.
	private void Awake()
	{
		// Pulls attributes and the camera manager from Pipeline.instance. The sway timer then
		// starts at half its period so the first swing begins centred, because SmoothStep at 0.5
		// lies midway between ±headSwayAngle.
		rigidBody = GetComponent<Rigidbody2D>();
		attributes = Pipeline.instance.attributes;
		cameraManager = Pipeline.instance.cameraManager;

		// CONSTRUCT ANIM.
		animations.headSwayDelta = animations.headSwayTime * 0.5f;
		
		// SET GRAV.
		rigidBody.gravityScale = gravityForce;
	}
	private void Start()
	{
		rigidBody.WakeUp();
		rigidBody.velocity = Vector2.zero;

		flingJump.force = flingJump.initialForce;
		flingJump.inFlight = false;
		flingJump.skipFrame = 0;

		attributes.energy = attributes.maxEnergy;
	}
	// RUNTIME.
	private void Update()
	{
		// Grounding runs first so the animation and fling stages see this frame's grounded flag.
		updateGrounding();
		updateAnimations();
		if(flingJump.inFlight) updateFling();

		// FALL IN CHASM ANIM.
		if(attributes.dead) {
			if(animations.killedInDelta < animations.killedInTime) animations.killedInDelta += Time.deltaTime;
			else if(animations.killedOutDelta < animations.killedOutTime) animations.killedOutDelta += Time.deltaTime;
			// FLIP VERT.
			yetiActor.transform.localScale = new Vector3(yetiActor.transform.localScale.x, -Mathf.Abs(yetiActor.transform.localScale.y), yetiActor.transform.localScale.z);
		}
	}
	private void OnCollisionExit2D(Collision2D collision)
	{
		// GROUNDING CHECK.
		if(collision.gameObject == grounding.groundObject) checkGround(collision);
	}
	private void OnTriggerEnter2D(Collider2D collider)
	{
		// MAY COLLIDE W/ OVERHAZARD OBJECTS.
		checkHazard(collider);
	}


	///////////
	// MECH. //
	///////////
	private void checkGround(Collision2D collision)
	{
		// The probe has the collider's radius and is centred half a radius below the body, so it
		// reaches 1.5 radii down. With radius 0.5 it covers 0.75 units below centre.
		grounding.grounded = Physics2D.OverlapCircle(transform.position - new Vector3(0.0f, circleCollider.radius - circleCollider.radius * 0.5f, 0.0f), circleCollider.radius, grounding.groundMask);
		// When reached from OnCollisionExit2D, the object already equals groundObject, so only the
		// grounded flag is refreshed there.
		if(grounding.grounded && grounding.groundObject != collision.gameObject) {
			grounding.groundObject = collision.gameObject;
			grounding.groundObjectPrevPos = collision.gameObject.transform.position;
			rigidBody.AddForce(new Vector2(0.0f, -grounding.groundingForce));
			// FLING LAND W/ SMOKE.
			if(flingJump.inFlight) {
				spawnSmokePuff();
				Pipeline.instance.soundManager.playSound("land");
			}
		}
	}
	private void checkHazard(Collider2D collider)
	{
		PitHazard hazard = collider.GetComponent<PitHazard>();
		// Hazards are ignored once dead. Without shields the player dies. With shields,
		// hazard.kill runs and triggerShield is set, and while it stays set any further hazards
		// have no effect.
		if(hazard != null && !attributes.dead) {
			if(attributes.shields <= 0) {
				Pipeline.instance.soundManager.playSound("hurt");
				kill(Pipeline.instance.language.instance.gameOver.pitHazard.current);
			}
			else {
				if(!attributes.triggerShield) {
					Pipeline.instance.soundManager.playSound("hurt");
					hazard.kill();
					attributes.triggerShield = true;
				}
			}
		}
	}
	private void updateGrounding()
	{
		// VERTICAL KILL.
		if(transform.position.y < grounding.verticalKill + cameraManager.heightOffset) {
			// Below the fall line the body sleeps and is hidden, and kill is called every frame
			// but acts only once. The bottom-screen sound plays at most once, and only if the
			// theme names a non-empty sound.
			rigidBody.Sleep();
			animations.animModule.setSpriteRendererColor(Color.clear);
			kill(Pipeline.instance.language.instance.gameOver.verticalKill.current);
			if(!bottomScreenSoundPlayed) {
				if(transform.position.y < cameraManager.yBottomAnchor) {
					bottomScreenSoundPlayed = true;
					if(Pipeline.instance.endlessMode.currentTheme.sound_bottomScreen != null && Pipeline.instance.endlessMode.currentTheme.sound_bottomScreen.Length > 0) {
						Pipeline.instance.soundManager.playSound(Pipeline.instance.endlessMode.currentTheme.sound_bottomScreen);
					}
				}
			}
			return;
		}
		else if(attributes.dead) {
			// Once dead above the fall line, a trigger collider lets the body drop through the
			// ground.
			circleCollider.isTrigger = true;
			return;
		}
		// KILL SOUND BOTTOM SCREEN IN AIR.
		if(!bottomScreenSoundPlayed) {
			// This latch plays the sound once when the airborne player drops below the camera's
			// bottom anchor. It is re-armed only after the player climbs back above it.
			if(transform.position.y < cameraManager.yBottomAnchor && !grounding.grounded) {
				bottomScreenSoundPlayed = true;
				if(Pipeline.instance.endlessMode.currentTheme.sound_bottomScreen != null && Pipeline.instance.endlessMode.currentTheme.sound_bottomScreen.Length > 0) {
					Pipeline.instance.soundManager.playSound(Pipeline.instance.endlessMode.currentTheme.sound_bottomScreen);
				}
			}
		}
		else {
			if(transform.position.y > cameraManager.yBottomAnchor) bottomScreenSoundPlayed = false;
		}
		// GROUNDING.
		Collider2D colliderBelow = Physics2D.OverlapCircle(transform.position - new Vector3(0.0f, circleCollider.radius - circleCollider.radius * 0.5f, 0.0f), circleCollider.radius, grounding.groundMask);
		// Touching a new ground object counts as landing. The object is recorded and pressed onto
		// with groundingForce, and smoke and sound play only during a fling.
		if(colliderBelow != null && colliderBelow.gameObject != null) {
			grounding.grounded = true;
			if(grounding.groundObject != colliderBelow.gameObject) {
				// ON GROUND COLLISION ENTER.
				grounding.groundObject = colliderBelow.gameObject;
				grounding.groundObjectPrevPos = colliderBelow.gameObject.transform.position;
				rigidBody.AddForce(new Vector2(0.0f, -grounding.groundingForce));
				// FLING LAND W/ SMOKE.
				if(flingJump.inFlight) {
					spawnSmokePuff();
					Pipeline.instance.soundManager.playSound("land");
				}
			}
		}
		else {
			grounding.grounded = false;
			grounding.groundObject = null;
		}
		// CHECK GROUNDED AND FOLLOW GROUND OBJECT.
		if(grounding.grounded) {
			if(grounding.groundObject != null) {
				// Adding the ground object's movement since the last frame carries the player
				// along with moving platforms.
				transform.position += grounding.groundObject.transform.position - grounding.groundObjectPrevPos;
				grounding.groundObjectPrevPos = grounding.groundObject.transform.position;
			}
			// GOOP COMBO.
			if(grounding.checkGoopCombo) {
				// Decided on the first grounded frame from the combo gathered in the air, because
				// goopCombo is zeroed on every grounded frame.
				grounding.checkGoopCombo = false;
				grounding.resetMultiplier = attributes.goopCombo <= 0;
			}
			// RESET COMBO MULT.
			grounding.resetMultiplierDelta += Time.deltaTime;
			// Fires every resetMultiplierTime seconds on the ground, so with 0.5 a stay of 1.2 s
			// passes two checks. A grounded player with no energy and no flight in progress dies
			// here.
			if(grounding.resetMultiplierDelta >= grounding.resetMultiplierTime) {
				grounding.resetMultiplierDelta = 0.0f;
				if(grounding.resetMultiplier) attributes.multiplier = attributes.baseMultiplier;
				if(attributes.energy <= 0 && !flingJump.inFlight) {
					kill(Pipeline.instance.language.instance.gameOver.energy);
					attributes.diedFromEnergy = true;
				}
			}
			// RESET COUNTERS.
			attributes.goopCombo = 0;
		}
		else {
			grounding.groundObject = null;
			grounding.checkGoopCombo = true;
			grounding.resetMultiplier = false;
			grounding.resetMultiplierDelta = 0.0f;
		}
	}

	////////////////
	// EXOG LOGIC //
	////////////////
	public void kill(string gameOverMessage)
	{
		// Only the first call acts, so later calls keep the first game-over message.
		if(killed) return;
		killed = true;
		attributes.dead = true;
		attributes.energy = 0;
		// APPLY KILL FORCE.
		rigidBody.velocity = new Vector2(killedVelocity.x, rigidBody.velocity.y + killedVelocity.y);
		circleCollider.isTrigger = true;
		Pipeline.instance.gameOver.gameOverDescription = gameOverMessage;
	}
	public void doFling(float force)
	{
		// NO GLIDING W/ NO ENERGY.
		if(attributes.energy <= 0) return;
		// A fling needs ground contact, and each accepted fling costs one energy. The launch
		// strength is read from flingJump.force when stage 2 runs.
		if(grounding.grounded) {
			flingJump.inFlight = true;
			flingJump.skipFrame = 1;
			// REDUCE ENERGY.
			attributes.energy--;
		}
	}


	//////////
	// ANIM //
	//////////
	private void updateAnimations()
	{
		// Charge progress runs from 0 at initialForce to 1 at maxForce and never drops below 0.
		// Force 387.5 gives (387.5 − 175) / 425 = 0.5.
		float crouchCoefficient = Mathf.Max(0.0f, (flingJump.force - flingJump.initialForce) / (flingJump.maxForce - flingJump.initialForce));
		// NON IN FLIGHT.
		if(!flingJump.inFlight && grounding.grounded && !attributes.dead) {
			// Landing steps from ToLanding to ToUpright and then to idle. Each stage's progress is
			// delta divided by that stage's time, and the stage ends once delta reaches that time.
			if(!animations.landed) {
				animations.delta += Time.deltaTime;
				animations.animModule.update(YetiAnimation.AnimationState.ToLanding, animations.delta / animations.glideToCrouchTime);
				if(animations.delta >= animations.glideToCrouchTime) {
					animations.landed = true;
					animations.landedCrouched = true;
				}
			}
			else if(animations.landedCrouched) {
				animations.delta += Time.deltaTime;
				animations.animModule.update(YetiAnimation.AnimationState.ToUpright, animations.delta / animations.crouchToUprightTime);
				if(animations.delta >= animations.crouchToUprightTime) {
					animations.landed = true;
					animations.landedCrouched = false;
				}
			}
			else {
				if(crouchCoefficient > 0.0f) {
					// CROUCHING.
					animations.delta += Time.deltaTime;
					animations.animModule.update(YetiAnimation.AnimationState.ToCrouching, crouchCoefficient);
				}
				else {
					animations.delta += Time.deltaTime;
					animations.animModule.update(YetiAnimation.AnimationState.ToUpright, animations.delta / animations.crouchToUprightTime);
					// BLINK.
					animations.blinkDelayDelta += Time.deltaTime;
					// After blinkDelayTime, a blink makes two passes of blinkTime, first with
					// blinkUp false and then true, and then the delay restarts.
					if(animations.blinkDelayDelta >= animations.blinkDelayTime) {
						animations.blinkDelta += Time.deltaTime;
						animations.animModule.blink(animations.blinkDelta / animations.blinkTime, animations.blinkUp);
						if(animations.blinkDelta >= animations.blinkTime) {
							if(animations.blinkUp) {
								animations.blinkUp = false;
								animations.blinkDelta = 0.0f;
								animations.blinkDelayDelta = 0.0f;
							}
							else {
								animations.blinkUp = true;
								animations.blinkDelta = 0.0f;
							}
						}
					}
					// HEAD SWAY.
					if(animations.delta >= animations.crouchToUprightTime) {
						// The head swings between +headSwayAngle and −headSwayAngle and reverses
						// every headSwayTime.
						animations.headSwayDelta += Time.deltaTime;
						if(animations.headSwayDelta >= animations.headSwayTime) {
							animations.headSwayLeft = !animations.headSwayLeft; 
							animations.headSwayDelta = 0.0f;
						}
						if(animations.headSwayLeft) {
							animations.animModule.yeti.head.localEulerAngles = new Vector3(animations.animModule.yeti.head.localEulerAngles.x, animations.animModule.yeti.head.localEulerAngles.y, Mathf.SmoothStep(animations.headSwayAngle, -animations.headSwayAngle, animations.headSwayDelta / animations.headSwayTime));
						}
						else {
							animations.animModule.yeti.head.localEulerAngles = new Vector3(animations.animModule.yeti.head.localEulerAngles.x, animations.animModule.yeti.head.localEulerAngles.y, Mathf.SmoothStep(-animations.headSwayAngle, animations.headSwayAngle, animations.headSwayDelta / animations.headSwayTime));
						}
					}
					else animations.headSwayDelta = animations.headSwayTime * 0.5f;
				}
			}
		}
		else if(flingJump.inFlight) {
			animations.landed = false;
			animations.landedCrouched = false;
			animations.delta += Time.deltaTime;
			animations.animModule.update(YetiAnimation.AnimationState.ToGliding, animations.delta / animations.crouchToGlideTime);
		}
	}


	////////////////////
	// FLING / GLIDE. //
	////////////////////
	private void updateFling()
	{
		if(flingJump.skipFrame == 1) {
			flingJump.skipFrame = 2;
		}
		else if(flingJump.skipFrame == 2) {
			flingJump.skipFrame = 3;
			rigidBody.AddForce(new Vector2(flingJump.forceScalar.x * flingJump.force * forcesScalar, flingJump.forceScalar.y * flingJump.force * forcesScalar));
			// SPAWN SMOKE.
			spawnSmokePuff();
			// PLAY SOUND JUMP.
			Pipeline.instance.soundManager.playSound("jump");
			// 3. STAT. - JUMPS.
			attributes.stat_jumps++;
		}
		else if(flingJump.skipFrame == 3) {
			// Stage 3 waits for descent so that the ground still under the body at takeoff cannot
			// end the flight at once.
			if(rigidBody.velocity.y < 0.0f) {
				flingJump.skipFrame = 4;
			}
		}
		else if(flingJump.skipFrame == 4 &&	grounding.grounded) {
			// LANDED.
			flingJump.skipFrame = 0;
			flingJump.inFlight = false;
			flingJump.force = flingJump.initialForce;
		}
	}
	private void spawnSmokePuff()
	{
		GameObject smokePuff = Instantiate(grounding.smokePuffPrefab, transform.position - new Vector3(0.0f, circleCollider.radius, 0.0f), Quaternion.identity) as GameObject;
		smokePuff.transform.SetParent(Pipeline.instance.endlessMode.entitiesLayer.transform, false); 
	}

}
