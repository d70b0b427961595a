/*
 * Drives a third-person player character on a Rigidbody. Update reads buttons, latching a jump
 * request and handling fight input, while FixedUpdate turns the root motion that OnAnimatorMove
 * gathered into rigidbody velocity, spherecasts for ground, and rotates pivot, body and cameras
 * from look input. State carries between steps: fixedDeltaPosition and the jump latch are cleared
 * after each physics step, and downForce from one ground check is applied by the next
 * MovementVelocity. Stat events from Character feed the bleed overlay, belly offset and a stun
 * coroutine, and public methods switch the body into rest, crouch, focus, death or respawn.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

public class PlayerController : MonoBehaviour {

	// Static variables
    static readonly WaitForSeconds weaponSwitchCooldown = new WaitForSeconds(0.5f);
    static readonly WaitForSeconds playerStunnedTime = new WaitForSeconds(10f);
    /// <summary>
    /// One entry per Unity layer; entries left at zero use the camera's far clip plane.
    /// </summary>
    static float[] cullDistances = new float[32];

	// Direction
	Quaternion pivotLocalRotation = new Quaternion(0f,0f,0f,0f);

	// Camera
	[SerializeField][Header("Camera")] Transform mainCamera;
	[SerializeField] Transform baseCamera;
	[SerializeField] Transform pivot;
	/// <summary>
	/// Accumulated rotations: LookRotation multiplies yaw into pivotRotation or characterRotation
	/// and pitch into cameraRotation, then writes them back to the transforms; Start seeds them
	/// from the current transforms.
	/// </summary>
	Quaternion pivotRotation, characterRotation, cameraRotation;
	/// <summary>
	/// Pitch limits in degrees for ClampRotationAroundXAxis; sensitivity scales the raw look axes.
	/// </summary>
	const float minimumX = -80f, maximumX = 75f, sensitivity = 3f;

	// Physics
	[SerializeField][Header("Physics")] Rigidbody rigidB;
	[SerializeField] PhysicMaterial zeroFriction;
	[SerializeField] PhysicMaterial highFriction;
	[SerializeField] CapsuleCollider capsule;
	[SerializeField] LayerMask groundLayers;
	[SerializeField] LayerMask restLayers;
	[SerializeField] bool onGround = true;
	[SerializeField] bool isStanding = true;
	PlayerIK ik;
	public const float spherecastRadius = 0.2f;
	Vector2 input = new Vector2 ();
	Vector3 extraGravityForce = new Vector3 ();
	Vector3 fixedDeltaPosition = new Vector3 ();
	Vector3 velocity = new Vector3 ();
	Vector3 dirMove = new Vector3 ();
	Vector3 airMove = new Vector3 ();
	Vector3 rayOrigin = new Vector3 ();
	Ray sphereRay = new Ray ();
	/// <summary>
	/// A ground check at or below this height calls Respawn.
	/// </summary>
	const float lowestMapPointY = -85.0f;
	/// <summary>
	/// True while the standing free-look mode is active; the first step outside it aligns the body
	/// to the pivot and clears the flag.
	/// </summary>
	bool switchQuaterion = true;
	/// <summary>
	/// groundStickForce scales downForce, maxVerticalVelocity both caps grounded upward speed and
	/// gates the ground check, and jumpPower is written directly as the vertical velocity.
	/// </summary>
	const float groundStickForce = 7.0f, maxVerticalVelocity = 3.0f,
		jumpPower = 6.0f;

	public CapsuleCollider Capsule{
		get{
			return capsule;
		}
	}

	/// <summary>
	/// Looked up lazily and cached; GetComponent runs again on every access while it is still null.
	/// </summary>
	PlayerIK IK{
		get{
			if( ik == null ){
				ik = GetComponent<PlayerIK>();
			}
			return ik;
		}
	}

	public bool Ragdolled{
		get{
			return IK.IsRagdollActive ();
		}
	}

	public bool OnGround{
		get{
			return onGround;
		}
	}

	public bool IsStanding{
		get{
			return isStanding;
		}
	}

	// Animator
	[SerializeField][Header("Animator")] Animator animator;

	// Status
	[SerializeField] bool sleeping, crouching;
	bool running;
	float currentTurn, currentTurnTarget, nextTurnTime;

	public bool Sleeping{
		get{
			return sleeping;
		}
	}

	public bool Crouching{
		get{
			return crouching;
		}
	}

	public bool Running{
		get{
			return running;
		}
	}

	// Speed
	public float damping = 0.1f;
	public const float walkSpeed = 1.0f, runSpeed = 2.0f;
	public const float normalDamping = 0.1f;
	/// <summary>
	/// Despite its name, used as the landing threshold distance when the previous step was
	/// airborne.
	/// </summary>
	const float drunkDamping = 0.3f;
	public const float onGroundCheckDistance = 0.6f;
	const float roofCheckDistance = 20.0f;
	/// <summary>
	/// Serves three timers: the pause after the last airborne step before a new jump, the window
	/// after a jump in which the ground check is skipped, and the interval between turn-target
	/// refreshes.
	/// </summary>
	const float jumpRepeatDelayTime = 0.1f;
	public const float runCycleLegOffset = 0.2f;

	// Speed
	float speed = walkSpeed;
	bool jump;
	
	// Running
	float lastAirTime;
	float jumpEndTime;

	// Fight system
	[SerializeField][Header("Fight System")] bool canSwitchWeapon = true;

	public float Speed{ 
		get{ 
			return speed; 
		}
	}
	
	// Audio
	[SerializeField][Header("Audio")] AudioSource audioSource;
	[SerializeField] AudioSource headAudioSource;

	// HUD
	[Header("GamePlay")] public bool isGUIActive;
	public bool isBuilding;
	public bool isHidden;
	/// <summary>
	/// Set by Respawn so the next ground check skips fall damage.
	/// </summary>
	private bool respawned;
	/// <summary>
	/// Written at the end of each CheckGroundStatus and consumed by the next MovementVelocity; zero
	/// whenever the check was skipped or no ground was close.
	/// </summary>
	private float downForce = 0;

	// Effects
	[SerializeField][Header("Effects")] PostProcessingBehaviour postFX;
	[SerializeField] DepthOfField depth;
	public PostProcessingBehaviour PostFX{
		get{
			return postFX;
		}
	}

	[SerializeField][Header("Other")] Transform belly;
	const float bellyMin = -0.13f;
	/// <summary>
	/// Belly z is -0.13 + percent * 0.0008, so food at 50 gives -0.09 and at 100 gives -0.05.
	/// </summary>
	const float bellyIncrement = 0.0008f;

	/// <summary>
	/// Must run before the first FixedUpdate so LookRotation multiplies onto the real starting
	/// rotations rather than default quaternions.
	/// </summary>
	void Start () {
        // Make obj States easy working
		pivotRotation = pivot.localRotation;
		characterRotation = transform.localRotation;
		cameraRotation = mainCamera.localRotation;

		// Only layers 1, 9 and 11 get a shorter cull distance; every other layer keeps zero.
		cullDistances[1] = 60.0f;
		cullDistances[9] = 120.0f;
		cullDistances[11] = 80.0f;

        mainCamera.GetComponent<Camera>().layerCullDistances = cullDistances;

        // Wait for Character to be Instantiated
        if (Character.Instance != null) {
             // If Character already exists, hook its events now; otherwise wait for its creation
             // event. OnDestroy removes both subscriptions.
             CharacterCreated ();
        } else {
             Character.OnCharacterCreated += CharacterCreated;
        }
    }

	/// <summary>
	/// Button-down reads happen here because they are true for one rendered frame only; the jump
	/// stays latched until FixedUpdate clears it, so a press between physics steps is not lost. No
	/// jump is latched while the Attacking flag is set.
	/// </summary>
	void Update(){
		FightModeSolver ();
		if(!jump){
			jump = (TeamUtility.IO.InputManager.GetButtonDown("Jump") ||
				TeamUtility.IO.InputManager.GetAxis("Jump") > 0f) &&
				!animator.GetBool(AnimatorHashDatabase.Attacking);
		}
		Standing ();
	}

	Vector3 lastPosition = new Vector3 ();
	Vector3 lastRotation = new Vector3 ();
	/// <summary>
	/// Inside FixedUpdate Unity's Time.deltaTime returns the fixed step. Movement is frozen while a
	/// GUI or chat is open, but Wait keeps gravity and ground checks going.
	/// </summary>
	void FixedUpdate () {
        float deltaTime = Time.deltaTime;

        if (!isGUIActive && !ChatManager.IsActive) {
            Move (ref deltaTime);
            LookRotation ();
        } else {
            Wait (ref deltaTime);
        }

		// Root motion and the jump latch are consumed once per physics step; without the reset,
		// deltas would pile up and a jump would repeat.
		fixedDeltaPosition = Vector3.zero;
		jump = false;
	}
	
	/// <summary>
	/// Defining OnAnimatorMove stops Unity from applying root motion to the transform itself; the
	/// summed deltas become velocity in MovementVelocity.
	/// </summary>
	void OnAnimatorMove () {
		Vector3 deltaPosition = animator.deltaPosition;
		fixedDeltaPosition.x += deltaPosition.x;
		fixedDeltaPosition.y += deltaPosition.y;
		fixedDeltaPosition.z += deltaPosition.z;
	}

	void OnDestroy(){
        Character.OnCharacterCreated -= CharacterCreated;

        // Unsubscribe from Character events
        if (Character.Instance != null) {
            Character.Instance.health.OnValueChanged -= OnHealthChanged;
            Character.Instance.health.OnStageChanged -= OnHealthStageChanged;
            Character.Instance.food.OnValueChanged -= OnFoodChanged;
            Character.Instance.greatneed.OnValueChanged -= Character.Instance.OnGreatNeedChanged;
        }
    }

	/// <summary>
	/// Order matters: input first, then velocity from root motion using the previous downForce,
	/// then the ground check, then jump or air handling, then animator parameters.
	/// </summary>
	void Move (ref float deltaTime) {
		// If input device mouse&keyboard
		if(TeamUtility.IO.InputAdapter.inputDevice == TeamUtility.IO.InputDevice.MouseKeyboard){
			input.x = TeamUtility.IO.InputManager.GetAxisRaw ("Vertical");
			input.y = TeamUtility.IO.InputManager.GetAxisRaw ("Horizontal");
		}else{
	        input.x = TeamUtility.IO.InputManager.GetAxis("Vertical");
	        input.y = TeamUtility.IO.InputManager.GetAxis("Horizontal");
		}
		// Normalizing keeps a diagonal from being faster, so (1, 1) becomes (0.707, 0.707).
		// Rounding to three decimals turns axis noise below 0.0005 into exact zeros, which
		// NotMoving and InternalAudioHandler compare against.
		input.Normalize ();
		input.x = Mathf.Round (input.x * 1000f) / 1000f;
		input.y = Mathf.Round (input.y * 1000f) / 1000f;

		MovementVelocity (ref deltaTime);
		CheckGroundStatus ();

		if (onGround) { // Still Grounded
			SetSpeed();
			
			// Clearing onGround and setting jumpEndTime makes the next ground checks skip for 0.1
			// s, so the rising body is not snapped back to ground in the same step.
			if(jump && !isBuilding && Time.time >= lastAirTime + jumpRepeatDelayTime){
				onGround = false;
				jumpEndTime = Time.time + jumpRepeatDelayTime;
				rigidB.velocity = new Vector3 (rigidB.velocity.x, jumpPower, rigidB.velocity.z);
			}
			// The animation time is shifted by 0.2 and wrapped into [0, 1); the first half gives
			// +1 and the second -1, scaled by forward speed. For example, 1.4 + 0.2 wraps to 0.6,
			// giving -input.x * speed.
			float normalizedTime = Mathf.Repeat (animator.GetCurrentAnimatorStateInfo (0).normalizedTime + runCycleLegOffset, 1);
			float runCycle = ((normalizedTime < 0.5f ? 1 : -1) * (input.x * speed));
			animator.SetFloat (AnimatorHashDatabase.JumpLeg, runCycle);
		} else { // Airborne
			Airborne ();
		}

		LerpAnimatorValue (AnimatorHashDatabase.Vertical, 
			input.x * speed, ref deltaTime);
		LerpAnimatorValue (AnimatorHashDatabase.Horizontal,
			input.y * speed, ref deltaTime);
		animator.SetBool (AnimatorHashDatabase.OnGround, onGround);
	}

	void SetSpeed(){
		if (TeamUtility.IO.InputManager.GetButton ("Run") || TeamUtility.IO.InputManager.GetAxis ("Run") > 0f) {
			// running reports the held button, so it stays true while an empty stamina pool forces
			// walkSpeed.
			speed = Character.Instance.stamina.GetValue () > 0 ? runSpeed : walkSpeed;
			running = true;
		} else {
			speed = walkSpeed;
			running = false;
		}
	}

	RaycastHit raycastHit;
	float groundDistance;
	/// <summary>
	/// Measures ground distance with a spherecast and roof cover with a raycast. Unless a jump
	/// ended less than 0.1 s ago or the body rises faster than 3, it then recomputes onGround and
	/// downForce and handles falling out of the map and fall damage.
	/// </summary>
	void CheckGroundStatus(){
		float slideForce = 0;
		// Copy variables for better performance
		// Do not change the attached variables!
		Vector3 rigidbodyPosition = rigidB.position;
		Vector3 rigidbodyVelocity = rigidB.velocity;
		Vector3 upVector = transform.up;
		// Make a Map of SphereCust Variables	
		raycastHit = GetSpherecastHit(ref rigidbodyPosition, ref upVector);
		// Only the vertical gap counts, so a hit to the side at the same height reads as distance
		// zero.
		groundDistance = Mathf.Abs(rigidbodyPosition.y - raycastHit.point.y);
		
		// Roofcheck to decide if we are hidden
		var raycastResult = GetRoofHit(ref rigidbodyPosition, ref upVector);
		isHidden = raycastResult.transform != null ? true : false;

		bool checkVelocity = Time.time > jumpEndTime && 
			rigidbodyVelocity.y < maxVerticalVelocity;

		if(checkVelocity){
			bool isGrounded = onGround;
			onGround = false;
			// Staying grounded tolerates 0.6 of gap, but landing from the air needs under 0.3,
			// which keeps onGround from flickering near the threshold.
			float groundDistanceSet = isGrounded ? onGroundCheckDistance : drunkDamping;
            // Ignore the verticalvelocity when calculating the downforce we need for the sliding
			rigidbodyVelocity.y = 0f;
            // Calculate the currentVelocity magnitude to adjust the downforce force we need to jump directly from a platform
			float currentVelocity = rigidbodyVelocity.magnitude;
            // Update smoothness of the capsule depending of on groundDistanceSet, we use this
            // when jumping from a slope to jump forward or adding a small furce to falldown from the surface
            // instead a direct jump that will caused a glitch looking motion
            if (groundDistance < groundDistanceSet){
				// With 2 m/s of horizontal speed while grounded: 7 * 2 * 0.6 = 8.4, which the next
				// MovementVelocity subtracts from vertical velocity, scaled by up.y and the step
				// time.
				slideForce = groundStickForce * currentVelocity * groundDistanceSet;	// Downforce calucaltion
				onGround = true;
			}
			// Check how low is currently the player
            if (rigidbodyPosition.y <= lowestMapPointY) {
				Respawn ();
			} else {
				// Fall damage is taken only on the step where onGround turns from false to true,
				// and never on the first checked step after a respawn.
				if (respawned){
					respawned = false; // HeightDamage & Respawn Workaround
				}else{
					if(onGround && !isGrounded){
						HeightDamage ();
					}
				}
			}
		}
        // Send to the other method the computed downforce
		downForce = slideForce;
	}

	// Character OnCharacterCreated Helper
	void CharacterCreated () {
		Character.Instance.health.OnValueChanged += OnHealthChanged;
		Character.Instance.health.OnStageChanged += OnHealthStageChanged;
		Character.Instance.greatneed.OnValueChanged += Character.Instance.OnGreatNeedChanged;
		Character.Instance.food.OnValueChanged += OnFoodChanged;
		// Seeds the last blood level so the first health change is compared against the current
		// health instead of zero.
		BleedBehavior.LastBloodAmount = 1f - Character.Instance.health.GetPercent()/100f;
	}

	// Height Damage -> animator Jump tells us the hit height of our fall
	float GetHeightDamage(){
		// Jump holds the rigidbody's vertical velocity from the last airborne step. Damage is 5.4
		// * v + 60 and counts only below -10, that is for v under about -12.96; v = -14 gives
		// -15.6, and the int cast truncates it to -15. A nonzero result is therefore always
		// negative.
		float height = animator.GetFloat (AnimatorHashDatabase.Jump);
        // This value works looks optimal after performing some testing (Small hill)
        float damage = 5.4f * height + 60;
		return damage > -10 ? 0 : (int)damage;
	}

	void HeightDamage(){
		float damage = GetHeightDamage ();
		if (damage != 0f){ SetDamage(damage); }
	}

	void SetDamage(float damage){
		// Remove Health
		Character.Instance.health.ChangeBaseValue(damage, false);
    }

	void OnHealthChanged(float value){
		// Blood is the missing share of health: 60 percent health gives 0.4. The overlay updates
		// when blood rises over 0.015 above 0.3, jumps by 0.25 or more, sits in the 0.76 to 0.8
		// band, or reaches 0.96; a rise from 0.38 to 0.40 updates it, a rise from 0.10 to 0.12
		// does not. The last value is stored every time.
		float currentBloodAmount = 1f - Character.Instance.health.GetPercent()/100f;
		if (((currentBloodAmount - BleedBehavior.LastBloodAmount) > 0.015f && currentBloodAmount > 0.3) || 
			(currentBloodAmount - BleedBehavior.LastBloodAmount >= 0.25f || 
				((currentBloodAmount >= 0.76 && currentBloodAmount <= 0.8) || currentBloodAmount >= 0.96))){				
			BleedBehavior.BloodAmount = currentBloodAmount;
		}
		BleedBehavior.LastBloodAmount = currentBloodAmount;
	}

	void OnFoodChanged(float value){
		Vector3 temp = belly.localPosition;
        temp.z = bellyMin + Character.Instance.food.GetPercent() * bellyIncrement;
		belly.transform.localPosition = temp;
	}

	void OnHealthStageChanged(int stage){
		// Checking enabled keeps a second stun from starting while PlayerStunned or Die has the
		// component disabled.
		if(stage == 1 && enabled && Character.Instance.health.baseValue > 0f){
            // Pseudo - OnStun
			StartCoroutine(PlayerStunned()); 
        }
	}

	/// <summary>
	/// When standing outside fight mode, yaw turns only the pivot while it stays within 50 degrees
	/// of the body; past that, the body turns instead. In every other state the body turns and the
	/// pivot follows it.
	/// </summary>
	void LookRotation () {
		float x = TeamUtility.IO.InputManager.GetAxis ("Mouse X") * sensitivity,
			y = TeamUtility.IO.InputManager.GetAxis ("Mouse Y") * TeamUtility.IO.InputAdapter.reversedY * sensitivity;

		if (isStanding && !animator.GetBool(AnimatorHashDatabase.FightMode)) {
			switchQuaterion = true;

			float currentAngularDifference = Quaternion.Angle (
				pivot.rotation * Quaternion.Euler(0f, x, 0f),
				transform.localRotation
			);

            if (currentAngularDifference <= 50f) {
                pivotRotation *= Quaternion.Euler (0f, x, 0f);
                pivot.localRotation = pivotRotation;
            } else {
                characterRotation *= Quaternion.Euler (0f, x, 0f);
                transform.localRotation = characterRotation;
			}
		} else {
			if(switchQuaterion){
				// On the first step out of free look, the body snaps to the pivot's world yaw and
				// the pivot's local rotation is reset, so the camera view does not jump.
				transform.localRotation = pivot.rotation;
				pivotLocalRotation.w = pivot.rotation.w;
				pivot.localRotation = pivotLocalRotation;
				characterRotation = transform.localRotation;
				switchQuaterion = false;
			}else{
				characterRotation *= Quaternion.Euler (0f, x, 0f);
				transform.localRotation = characterRotation;

				// Keeps pivotRotation in step so free look later resumes from the current pivot
				// pose.
				pivotRotation = pivot.localRotation;
			}
		}

		// If switching from upper to normal defense
		if (animator.GetBool (AnimatorHashDatabase.Defend) &&
			(animator.GetCurrentAnimatorStateInfo (1).shortNameHash == AnimatorHashDatabase.Defend
			|| animator.GetNextAnimatorStateInfo (1).shortNameHash == AnimatorHashDatabase.Defend)) {
			cameraRotation = Quaternion.Euler (
				Mathf.LerpAngle (mainCamera.localEulerAngles.x, 28.0f, 
				animator.GetAnimatorTransitionInfo (1).normalizedTime), 
				Mathf.LerpAngle (mainCamera.localEulerAngles.y, -6.0f, 
				animator.GetAnimatorTransitionInfo (1).normalizedTime), 0f
			);
			// If switching from defense animation to normal
		} else if (animator.GetCurrentAnimatorStateInfo (1).shortNameHash == AnimatorHashDatabase.Defend) {
			cameraRotation = Quaternion.Euler (
				Mathf.LerpAngle (mainCamera.localEulerAngles.x, 10f, 
				animator.GetAnimatorTransitionInfo (1).normalizedTime), 
				Mathf.LerpAngle (mainCamera.localEulerAngles.y, 0f, 
				animator.GetAnimatorTransitionInfo (1).normalizedTime), 0f
			);
		} else {
			cameraRotation *= Quaternion.Euler (-y, 0f, 0f);
			ClampRotationAroundXAxis (ref cameraRotation);
		}

		// Both cameras share one rotation so their views stay aligned.
		mainCamera.localRotation = cameraRotation;
		baseCamera.localRotation = cameraRotation;
	}

	/// <summary>
	/// Dividing by w puts each component in tan(half-angle) form; y and z are zeroed, and pitch is
	/// clamped to [-80, 75] degrees. For example, q.x/w = 1 means 90 degrees, which clamps to 75
	/// and is stored back as tan(37.5 degrees), about 0.767. w must be nonzero.
	/// </summary>
	void ClampRotationAroundXAxis (ref Quaternion q) {
		q.x /= q.w;
		q.y /= q.w;
		q.z /= q.w;
		q.w = 1f;
        // Reset Y & Z Euler Angles of the Quaternion to 0 to make the rotation looks optimal
        q.y = 0.0f;
        q.z = 0.0f;
        float angleX = 2f * Mathf.Rad2Deg * Mathf.Atan (q.x);
		angleX = Mathf.Clamp (angleX, minimumX, maximumX);
		q.x = Mathf.Tan (0.5f * Mathf.Deg2Rad * angleX);
	}

	/// <summary>
	/// Every 0.1 s the target becomes 20 percent of the signed yaw change; yaw going from 350 to 10
	/// gives DeltaAngle 20 and a target of 4. Between refreshes, the turn value lerps toward the
	/// target by the step time and snaps to 0 below 0.001.
	/// </summary>
	float CalculateAnimatorTurn (float prevBodyYaw, float bodyYaw, ref float deltaTime) {
		float time = Time.time;
		if (time > nextTurnTime) {
			currentTurnTarget = Mathf.DeltaAngle (prevBodyYaw, bodyYaw) * 0.2f;
			nextTurnTime = time + jumpRepeatDelayTime;
		}
		currentTurn = Mathf.Lerp (currentTurn, currentTurnTarget, deltaTime);
		currentTurn = Mathf.Abs (currentTurn) < 0.001f ? 0 : currentTurn;
		return currentTurn;
	}

	/// <summary>
	/// A damped SetFloat only approaches its target, so values within 0.001 are set exactly.
	/// </summary>
	void LerpAnimatorValue (int hashID, float val, ref float deltaTime) {
		if (Mathf.Abs (animator.GetFloat (hashID) - val) < 0.001f) {
			animator.SetFloat (hashID, val);
		} else {
			animator.SetFloat (hashID, val, damping, deltaTime);
		}
	}

	void Airborne () {
		Vector3 globalGravity = Physics.gravity;

		// Each component works out to just the gravity value. Added with the default force mode,
		// it doubles the fall acceleration of a body of mass 1.
		extraGravityForce.x = globalGravity.x * 2f - globalGravity.x;
		extraGravityForce.y = globalGravity.y * 2f - globalGravity.y;
		extraGravityForce.z = globalGravity.z * 2f - globalGravity.z;

		rigidB.AddForce (extraGravityForce);

		animator.SetFloat (AnimatorHashDatabase.Jump, rigidB.velocity.y);

		lastAirTime = Time.time;
	}
    // When GUI is active the player must not move, but the Physical Forces
    // e.g Gravity must be active
	void Wait (ref float deltaTime) {
		input.x = 0;
		input.y = 0;

		MovementVelocity (ref deltaTime);
		CheckGroundStatus ();

		if (!onGround)
			Airborne ();

		animator.SetFloat (AnimatorHashDatabase.Vertical, 0.0f, 0.05f, deltaTime);
		animator.SetFloat (AnimatorHashDatabase.Horizontal, 0.0f, 0.05f, deltaTime);
		animator.SetBool (AnimatorHashDatabase.OnGround, onGround);
	}

	/// <summary>
	/// Runs in Update from the latest input: the high-friction material applies only when there is
	/// no input and the body is grounded, and zero friction applies otherwise.
	/// </summary>
	void Standing () {
		if (NotMoving() && onGround) {
			isStanding = true;
			capsule.material = highFriction;
		} else {
			isStanding = false;
			capsule.material = zeroFriction;
		}
		animator.SetBool (AnimatorHashDatabase.Standing, isStanding);
	}

	bool NotMoving () {
        return input.x == 0 && input.y == 0 ? true : false;
	}


	void MovementVelocity (ref float deltaTime) {
		// Root-motion metres per step become metres per second: 0.04 m over a 0.02 s step gives 2
		// m/s.
		velocity.x = fixedDeltaPosition.x / deltaTime;
		velocity.y = fixedDeltaPosition.y / deltaTime;
		velocity.z = fixedDeltaPosition.z / deltaTime;

		Vector3 rbVelocity = rigidB.velocity;
		Vector3 transformUp = transform.rotation * Vector3.up;

		if (onGround && Time.time > jumpEndTime) {
			rbVelocity.y = rbVelocity.y - transformUp.y * downForce * deltaTime;
		} else if (!onGround) {
			dirMove.x = input.y;
			dirMove.z = input.x;

			dirMove = transform.TransformDirection (dirMove);

			airMove.x = dirMove.x * 3.5f;
			airMove.z = dirMove.z * 3.5f;

			// In the air, root motion is replaced: velocity lerps from the rigidbody's own
			// velocity toward the input direction at 3.5 m/s by a factor of twice the step time.
			velocity = Vector3.Lerp (rigidB.velocity, airMove, Time.deltaTime * 2.0f);
		}

		// With the minimum equal to the value, this is min(v, 3) when grounded and leaves v
		// unchanged in the air. Vertical speed always comes from the rigidbody, so the airborne
		// lerp's y is discarded.
		velocity.y = Mathf.Clamp (rbVelocity.y, rbVelocity.y, 
			onGround ? maxVerticalVelocity : rbVelocity.y);

		rigidB.velocity = velocity;
	}

	/// <summary>
	/// Starts 0.6 above the body along up, casts a 0.2 sphere downward with no distance limit
	/// against groundLayers, and leaves the origin in rayOrigin and sphereRay for the roof check
	/// and surface lookup. With no hit, the returned RaycastHit is default.
	/// </summary>
	RaycastHit GetSpherecastHit (ref Vector3 rigidbodyPosition, ref Vector3 up) {
		rayOrigin.x = rigidbodyPosition.x + up.x * onGroundCheckDistance;
		rayOrigin.y = rigidbodyPosition.y + up.y * onGroundCheckDistance;
		rayOrigin.z = rigidbodyPosition.z + up.z * onGroundCheckDistance;
		sphereRay.origin = rayOrigin;
		sphereRay.direction = -up;
		RaycastHit raycastHit;
		Physics.SphereCast (sphereRay, spherecastRadius, out raycastHit, Mathf.Infinity, (int)groundLayers);
		return raycastHit;
	}

	/// <summary>
	/// Casts up to 20 units from the spherecast origin. It also redirects the shared ray, which the
	/// next GetSpherecastHit resets.
	/// </summary>
	RaycastHit GetRoofHit(ref Vector3 rigidbodyPosition, ref Vector3 up){
		sphereRay.direction = up;
		RaycastHit raycastHit;
		Physics.Raycast(sphereRay, out raycastHit, roofCheckDistance, (int)groundLayers);
		return raycastHit;
	}

	/// <summary>
	/// x is forward and y is right, so the step sound plays only when the input's sign pattern
	/// matches the given direction. Input of (0.707, 0.707) matches case 1 only; values outside 0
	/// to 7 do nothing.
	/// </summary>
	public void InternalAudioHandler (int dir) {
        switch (dir) {
            case 0: if (input.x > 0 && input.y == 0) { Game.Audio.Audio.manager.PlaySound (GetSurfaceHash (), audioSource); } break; // Forward
            case 1: if (input.x > 0 && input.y > 0) { Game.Audio.Audio.manager.PlaySound (GetSurfaceHash (), audioSource); } break; // Forward Right
            case 2: if (input.x == 0 && input.y > 0) { Game.Audio.Audio.manager.PlaySound (GetSurfaceHash (), audioSource); } break; // Right
            case 3: if (input.x < 0 && input.y > 0) { Game.Audio.Audio.manager.PlaySound (GetSurfaceHash (), audioSource); } break; // Backward Right
            case 4: if (input.x < 0 && input.y == 0) { Game.Audio.Audio.manager.PlaySound (GetSurfaceHash (), audioSource); } break; // Backward
            case 5: if (input.x < 0 && input.y < 0) { Game.Audio.Audio.manager.PlaySound (GetSurfaceHash (), audioSource); } break; // Backward Left
            case 6: if (input.x == 0 && input.y < 0) { Game.Audio.Audio.manager.PlaySound (GetSurfaceHash (), audioSource); } break; // Left
            case 7: if (input.x > 0 && input.y < 0) { Game.Audio.Audio.manager.PlaySound (GetSurfaceHash (), audioSource); } break; // Forward Left
            default:
                break;
        }
	}

	int GetSurfaceHash () {
		// Uses the ground hit and origin from the most recent CheckGroundStatus.
		return Game.Audio.AudioSurface.GetSurfaceHash (raycastHit.transform, rayOrigin, transform.up);
    }

	void SwitchWeapon () {
		if (TeamUtility.IO.InputManager.GetButtonDown ("PrimaryWeapon") || 
			TeamUtility.IO.InputManager.GetAxis("PrimaryWeapon") < -0.5f) {
            if (!isBuilding) {
            }
		}
	}

	/// <summary>
	/// FightModeSolver calls SwitchWeapon only while canSwitchWeapon is true, so this blocks
	/// switching for 0.5 s.
	/// </summary>
	IEnumerator WeaponSwitchCooldown () {
		canSwitchWeapon = false;
		yield return weaponSwitchCooldown;
		canSwitchWeapon = true;
	}
		
	/// <summary>
	/// Disabling the component stops Update and FixedUpdate while the ragdoll is active. The first
	/// 10 s wait repeats while the body falls faster than 1.5 m/s; if it repeated at all, a further
	/// 10 s follows, so a stun lasts 10 s or at least 30 s.
	/// </summary>
	IEnumerator PlayerStunned () {
		enabled = false;
		rigidB.isKinematic = true;
		BleedBehavior.BloodAmount = 1f - Character.Instance.health.GetPercent()/100f;
		BleedBehavior.LastBloodAmount = BleedBehavior.BloodAmount;
		BleedBehavior.autoFadeOut = false;
		Game.Audio.AudioEffects.instance.PlayerStunned (true);
		GUIManager.PermanentCloseAll ();
		IK.RagdollActive (true);
		int counter = 0;
		// Check Velocity First
		do {
			yield return playerStunnedTime;
			counter += 1;
		} while(rigidB.velocity.y < -1.5f);
		// if we are not standing, wait again example when falling
		if (counter > 1) { yield return playerStunnedTime; }
		// Resume Game
		IK.RagdollActive (false);
		enabled = true;
	}

	/// <summary>
	/// Called every Update. In fight mode Defend mirrors the held button unless a GUI or chat is
	/// open, and a left click starts an attack only when neither defending nor already attacking.
	/// </summary>
	void FightModeSolver () {
		if (canSwitchWeapon)
			SwitchWeapon ();

		if (animator.GetBool (AnimatorHashDatabase.FightMode)) {
			animator.SetBool (AnimatorHashDatabase.Defend, 
			TeamUtility.IO.InputManager.GetButton ("Defense") && !isGUIActive && 
				!ChatManager.IsActive ? true : false);
			
			if (Input.GetMouseButtonDown (0) && !animator.GetBool (AnimatorHashDatabase.Defend) && 
				!isGUIActive && !ChatManager.IsActive && 
				!animator.GetBool (AnimatorHashDatabase.Attacking)) {
				animator.SetTrigger (AnimatorHashDatabase.Attack);
				// The integer Random.Range excludes its maximum, so the attack type is 0 or 1.
				animator.SetInteger (AnimatorHashDatabase.AttackType, Random.Range (0, 2));
			}
		}
	}

	// Methods
	public void Respawn () {
		respawned = true;
		// Needs at least one spawn point; the index is drawn from [0, Count).
		int randomSpawn = Random.Range (0, Steamworks.SteamGameManager.Instance.spawnPoints.Count);
		transform.localPosition = Steamworks.SteamGameManager.Instance.spawnPoints [randomSpawn].position;
		transform.rotation = Steamworks.SteamGameManager.Instance.spawnPoints [randomSpawn].rotation;
		IK.RagdollActive (false);
		enabled = true;
	}

	/// <summary>
	/// Disables the component and freezes the rigidbody, so movement and look stop until Respawn
	/// re-enables it.
	/// </summary>
	public void Die () {
		enabled = false;
		rigidB.isKinematic = true;
		BleedBehavior.BloodAmount = 1f;
		BleedBehavior.autoFadeOut = false;
		IK.RagdollActive (true);
	}

	public Transform GetMainCameraTransform () {
		return mainCamera;
	}

	public Transform GetPivotTransform () {
		return pivot;
	}


	public LayerMask GetGroundLayers () {
		return groundLayers;
	}


	/// <summary>
	/// Writes the normalized, rounded input from the last physics step, x forward and y right.
	/// </summary>
	public void GetInput (ref Vector2 targetInput) {
		targetInput.x = input.x;
		targetInput.y = input.y;
	}

	/// <summary>
	/// Freezes physics, drops onto restLayers within 2 units below the rest icon, and saves the
	/// pose that EndRest restores. It then lines the body up with the longer side of the surface's
	/// box, sets a fixed camera pose and vignette, and loops the sleep sound.
	/// </summary>
	public void StartRest (RestplaceNormal rest) {
		sleeping = true;
		rigidB.isKinematic = true;
		capsule.enabled = false;

		RaycastHit hit;
		Physics.Raycast (rest.iconPosition, Vector3.down, out hit, 2.0f, (int)restLayers);

		animator.SetBool (AnimatorHashDatabase.Sleeping, true);

		lastPosition = transform.localPosition;
		lastRotation = transform.eulerAngles;
		// Set Player Position
		if (hit.transform != null) {
			transform.localPosition = hit.point;

			BoxCollider boxCollider;
			bool temporaryCollider = false;

			// A non-box surface gets a temporary BoxCollider just to read its bounds; Destroy
			// removes it at the end of the frame.
			if (hit.collider.GetType () != typeof(BoxCollider)) {
				boxCollider = hit.transform.gameObject.AddComponent<BoxCollider> ();
				temporaryCollider = true;
			} else {
				boxCollider = (BoxCollider)hit.collider;
			}

			Vector3[] corners = new Vector3[4];

			// The four bottom corners in the collider's local space, with corner 0 at (+x, +z).
			// Corner 1 lies size.x away, corner 3 lies size.z away, and corner 2 is the diagonal.
			corners [0] = boxCollider.center + new Vector3 (boxCollider.size.x * 0.5f, -boxCollider.size.y * 0.5f, boxCollider.size.z * 0.5f);
			corners [1] = boxCollider.center + new Vector3 (-boxCollider.size.x * 0.5f, -boxCollider.size.y * 0.5f, boxCollider.size.z * 0.5f);
			corners [2] = boxCollider.center + new Vector3 (-boxCollider.size.x * 0.5f, -boxCollider.size.y * 0.5f, -boxCollider.size.z * 0.5f);
			corners [3] = boxCollider.center + new Vector3 (boxCollider.size.x * 0.5f, -boxCollider.size.y * 0.5f, -boxCollider.size.z * 0.5f);

			// The loop picks the corner on the longer side, preferring x on a tie. Vector3.Angle
			// is unsigned, so surfaces with a yaw of 180 or more use 180 minus the angle.
			float furthest = Mathf.Max (boxCollider.size.x, boxCollider.size.z);

			for (int i = 1; i < corners.Length; i++) {
				if (Vector3.Distance (corners [0], corners [i]) == furthest) {
					if (hit.transform.eulerAngles.y >= 180f) {
						transform.localEulerAngles = new Vector3 (0f, 180f - Vector3.Angle (
							hit.transform.TransformDirection (corners [0] - corners [i]), Vector3.right), 0f);
					} else {
						transform.localEulerAngles = new Vector3 (0f, Vector3.Angle (
							hit.transform.TransformDirection (corners [0] - corners [i]), Vector3.right), 0f);
					}
					break;
				}
			}

			if (temporaryCollider) {
				Destroy (boxCollider);
			}	
		} else {
			Debug.LogError ("RestPlace on position: " + rest.actualPosition + " is not properly set!");
		}
		// Set camera and pivot
		pivot.localEulerAngles = new Vector3 (0f, 50f, 0f);
		mainCamera.localEulerAngles = new Vector3 (28.2f, 0f, 0f);
		baseCamera.localEulerAngles = new Vector3 (28.2f, 0f, 0f);
		var vignette = postFX.profile.vignette.settings;
		vignette.intensity = 0.57f;
		vignette.smoothness = 0.7f;
		postFX.profile.vignette.settings = vignette;

		Game.Audio.Audio.manager.PlaySoundLoop (Game.Audio.AudioHashDatabase.HashSleep, headAudioSource);
	}

	public void StartPoop () {
		crouching = true;
		animator.SetBool (AnimatorHashDatabase.Crouch, true);
		// lastRotation is shared with StartRest and EndRest, so a rest and a crouch must not
		// overlap.
		lastRotation = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3 (0f, lastRotation.y - 2f, 0f);
	}

	/// <summary>
	/// Restores the position and rotation saved by StartRest and returns the vignette to 0.45 and
	/// 0.2.
	/// </summary>
	public void EndRest () {
		sleeping = false;
		rigidB.isKinematic = false;
		capsule.enabled = true;

		animator.SetBool (AnimatorHashDatabase.Sleeping, false);

		transform.localPosition = lastPosition;
		transform.localEulerAngles = lastRotation;

		var vignette = postFX.profile.vignette.settings;
		vignette.intensity = 0.45f;
		vignette.smoothness = 0.2f;
		postFX.profile.vignette.settings = vignette;

		Game.Audio.Audio.manager.StopSound (headAudioSource);
	}

	public void EndPoop () {
		crouching = false;
		animator.SetBool (AnimatorHashDatabase.Crouch, false);
		transform.localEulerAngles = lastRotation;
	}

	/// <summary>
	/// Focus freezes the body, switches to FXAA and aims depth of field at the target; unfocus
	/// unfreezes it, switches to TAA and turns depth of field off.
	/// </summary>
	public void FocusOnCharacter (bool focused, Transform target) {
		if (focused) {
			rigidB.isKinematic = true;
			var antialiasing = postFX.profile.antialiasing.settings;
			antialiasing.method = AntialiasingModel.Method.Fxaa;
			postFX.profile.antialiasing.settings = antialiasing;
			depth.enabled = true;
			depth.focalTransform = target;
		} else {
			rigidB.isKinematic = false;
			var antialiasing = postFX.profile.antialiasing.settings;
			antialiasing.method = AntialiasingModel.Method.Taa;
			postFX.profile.antialiasing.settings = antialiasing;
			depth.enabled = false;
		}
	}

	public void LookAt (ITalkable npc) {
		// Aims at the midpoint between the NPC's neck and chest, putting yaw on the pivot and
		// pitch on both cameras.
		Vector3 direction = (Vector3.Lerp(npc [HumanBodyBones.Neck].position, 
			npc [HumanBodyBones.Chest].position, 0.5f) - mainCamera.position);
		Quaternion look = Quaternion.LookRotation (direction);
		Vector3 camRotation = new Vector3 (look.eulerAngles.x, 0f, 0f);
		pivot.eulerAngles = new Vector3 (0.0f, look.eulerAngles.y, 0.0f);
		mainCamera.localEulerAngles = camRotation;
		baseCamera.localEulerAngles = camRotation;
		// Syncs the cached pitch so the next LookRotation continues from this view instead of
		// snapping back.
		cameraRotation = mainCamera.localRotation;
	}

	public bool InFightMode () {
		return animator.GetBool (AnimatorHashDatabase.FightMode);
	}

	public void UseFlashlihgt (uint id) {
		// Fetches the Flashlight component on each call and passes the id through.
		GetComponent<Flashlight> ().UseFlashlight (id);
	}

}
