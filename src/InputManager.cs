using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles input throughout the game, whether from mouse, keyboard, or touch screen input.
/// </summary>
public class InputManager : Singleton<InputManager> {

	// ENUM PROPERTIES

	/// <summary>
	/// Denotes the state of the InputManager at the Run state.
	/// </summary>
	private enum StateInput {
		Hide,
		Grow,
		Show,
		Shrink,
	}

	// Current state of the reticles
	private StateInput stateInput;

	// INSPECTOR PROPERTIES

	// Reticle that the player pushes around
	[Header("Leader")]
	[SerializeField]
	private ReticleController reticleLeader;
	// Force applied to rigidbodies that hit the leader's collider
	[SerializeField]
	private float leaderPushForce;

	// Reticle that follows the leader around
	[Header("Follower")]
	[SerializeField]
	private ReticleController reticleFollower;
	// Amount to add to follower's local scale every fixed frame
	[SerializeField]
	private float followerSizeSpeed;
	// Force parameters to add to follower's body when it is moved
	private Vector2 followerMoveForce;
	// Mass multipler to keep follower from lagging too far behind
	[SerializeField]
	private float followerMassMultiplier;
	// Initial weight value to allow scaling weight with time
	private float followerMassStart;

	// Layer mask to filter other colliders against
	[Header("General")]
	[SerializeField]
	private LayerMask hazardMask;
	// Maximum size of the reticle
	[SerializeField]
	private float sizeMax;
	// Holds current size of both reticles
	private float sizeCurrent;

	// Line renderer component at helper
	private LineRenderer lineRenderer;
	// Positions that line renderer applies to itself
	private Vector3[] linePositions;

	protected InputManager () {
	}

	// AWAKE METHODS

	// Set off initial game state
	void Awake () {
		reticleLeader.Initialize();
		reticleFollower.Initialize();
		lineRenderer = GetComponent<LineRenderer>();
		linePositions = new Vector3[2];
	}

	void Start () {
		followerMassStart = reticleFollower.Rigidbody2D.mass;
		SetState(StateInput.Hide);
	}

	// UPDATE METHODS

	// Do display and movement of reticles
	void FixedUpdate () {
		if (StateManager.StateUI == StateUI.Run) {

			// Update size max
			sizeMax = UpgradeManager.Instance.GetUpgradeEffect("size up", 100) / 100f;

			// Reset size
			if (GetCursorButtonDown()) {
				// A new touch restarts the growth from zero rather than from any leftover size.
				SetSize(0, UpdateMode.Immediate);
			}

			// Move leader to player cursor position
			if (GetCursorButton()) {

				// Move leader to new position
				MoveLeader();

				// Set state to grow if below max current size
				if (sizeCurrent < sizeMax) {
					if (stateInput != StateInput.Grow) SetState(StateInput.Grow);
				}
				// Set state to show if current size is at or above max size
				else {
					// Show is entered only when no hazard overlaps the leader; otherwise the state
					// stays Grow and keeps pushing hazards away.
					if (NoHazardsOnLeader() && stateInput != StateInput.Show) SetState(StateInput.Show);
				}
			}
			// Set state to shrink if size greater than zero
			else if (sizeCurrent > 0) {
				if (stateInput != StateInput.Shrink) SetState(StateInput.Shrink);
			}
			// Set state to hide if size is zero
			else {
				if (stateInput != StateInput.Hide) SetState(StateInput.Hide);
			}

			// Move follower with small, delayed steps
			if (GetCursorButtonDown()) {
				// On the first touch frame the follower snaps to the leader so the link line
				// doesn't stretch across the screen from its old spot.
				MoveFollower(UpdateMode.Immediate);
			} else {
				MoveFollower(UpdateMode.Gradual);
			}

			// Do state behavior
			switch (stateInput) {
				case StateInput.Hide:
					// Nothing happens in here
					break;
				case StateInput.Grow:
					// Grow reticles to maximum size
					SetSize(sizeMax, UpdateMode.Gradual);
					// Push away any hazards within the leader's radius
					PushHazards();
					break;
				case StateInput.Show:
					// Nothing happens in here
					break;
				case StateInput.Shrink:
					// Shrink reticles to zero size
					SetSize(0, UpdateMode.Gradual);
					break;
				default: break;
			}

			// Render the line between the reticles
			MoveLine();
		}
	}

	// PUBLIC METHODS

	/// <summary>
	/// Hides the reticle.
	/// </summary>
	public void HideReticle() {
		SetState(StateInput.Hide);
	}

	// Returns true if the cursor has just been pressed
	public bool GetCursorButtonDown () {
		// Only the first touch is read; further fingers are ignored.
		if (Input.touchCount > 0) {
			// Touch screen input
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began) {
				return true;
			}
		}
		return false;
	}

	// Returns true if the cursor is being pressed down
	public bool GetCursorButton () {
		if (Input.touchCount > 0) {
			// Touch screen input
			return true;
		}
		return false;
	}

	public Vector3 CursorPosition () {
		if (Input.touchCount > 0) {
			// Touch screen input
			return Input.GetTouch(0).position;
		} else {
			Debug.LogError("Tried to get cursor position when player was not touching screen");
			// Off-screen sentinel so callers that ignore the error place the reticle far outside
			// the view.
			return new Vector3(-1000, -1000);	// we are off screen
		}
	}

	// PRIVATE METHODS

	// Sets moves leader reticle to new position
	private void MoveLeader () {
		Vector3 nextPosition = Camera.main.ScreenToWorldPoint(CursorPosition());
		// Keeps the reticle's own depth, since the screen point's depth is set by the camera, not
		// the scene.
		nextPosition.z = reticleLeader.TransformMain.position.z;
		reticleLeader.TransformMain.position = nextPosition;
	}

	// Moves follower reticle to new position
	private void MoveFollower (UpdateMode updateMode) {
		switch (updateMode) {
			case UpdateMode.Gradual:
				reticleFollower.Rigidbody2D.MovePosition(reticleLeader.TransformMain.position);
				break;
			case UpdateMode.Immediate:
				reticleFollower.TransformMain.position = reticleLeader.TransformMain.position;
				reticleFollower.Rigidbody2D.velocity = Vector2.zero;
				break;
		}

		// Controls weight of follower object based on distance from payload
		Vector2 reticlePositionLeader = reticleLeader.TransformMain.position;
		Vector2 reticlePositionFollower = reticleFollower.TransformMain.position;
		float distance = Vector2.Distance(reticlePositionLeader, reticlePositionFollower);
		// Mass grows with the distance between the reticles, so a distant follower is heavier and
		// harder for hazards to knock away; at distance 0 it has zero mass.
		reticleFollower.Rigidbody2D.mass = followerMassStart * distance * followerMassMultiplier;
	}

	// Moves line to new position
	private void MoveLine () {
		linePositions[0] = reticleLeader.TransformSprite.position;
		linePositions[1] = reticleFollower.TransformSprite.position;
		lineRenderer.SetPositions(linePositions);
	}

	// Sets size of both reticles
	private void SetSize (float size, UpdateMode updateMode) {
		switch(updateMode) {
			case UpdateMode.Gradual:
				// followerSizeSpeed is a fixed amount per physics step, e.g. 0.05 takes 20 steps
				// to reach a max of 1.
				sizeCurrent = Mathf.MoveTowards(sizeCurrent, size, followerSizeSpeed);
				break;
			case UpdateMode.Immediate:
				sizeCurrent = size;
				break;
		}
		reticleLeader.TransformSprite.localScale = new Vector3(sizeCurrent, sizeCurrent, 1);
		// The follower scales its main transform as well as its sprite, while the leader scales
		// only its sprite, so the leader's collider radius read in PushHazards stays fixed.
		reticleFollower.TransformMain.localScale = new Vector3(sizeCurrent, sizeCurrent, 1);
		reticleFollower.TransformSprite.localScale = new Vector3(sizeCurrent, sizeCurrent, 1);
	}

	// Pushes hazards away from leader reticle's collider
	private void PushHazards () {
		float radius = reticleLeader.CircleCollider2D.radius;
		Vector2 position = reticleLeader.TransformMain.position;
		Collider2D[] colliders = Physics2D.OverlapCircleAll(position, radius, hazardMask);
		foreach (Collider2D collider in colliders) {
			Rigidbody2D rigidbody = collider.GetComponent<Rigidbody2D>();
			if (rigidbody != null) {
				Vector3 hazardPosition = rigidbody.transform.position;
				Vector2 pushDirection = hazardPosition - reticleLeader.TransformMain.position;
				// A hazard centred exactly on the leader has no direction to normalise, so it is
				// pushed up.
				if (pushDirection == Vector2.zero) {
					pushDirection = Vector2.up;
				}
				rigidbody.AddForce(pushDirection.normalized * leaderPushForce);
			}
		}
	}

	// Sets new state at Run
	private void SetState (StateInput stateInput) {
		this.stateInput = stateInput;
		switch (stateInput) {
			case StateInput.Hide:
				reticleLeader.CircleCollider2D.enabled = false;
				reticleFollower.CircleCollider2D.enabled = false;
				// The melter collider follows the reticles' collider state in every case.
				MelterController.Instance.CircleCollider2D.enabled = false;
				SetSize(0, UpdateMode.Immediate);
				// Snapping the follower on hide means the next touch starts with both reticles
				// together.
				MoveFollower(UpdateMode.Immediate);
				break;
			case StateInput.Grow:
				reticleLeader.CircleCollider2D.enabled = true;
				reticleFollower.CircleCollider2D.enabled = true;
				MelterController.Instance.CircleCollider2D.enabled = true;
				MoveFollower(UpdateMode.Immediate);
				break;
			case StateInput.Show:
				reticleLeader.CircleCollider2D.enabled = true;
				reticleFollower.CircleCollider2D.enabled = true;
				MelterController.Instance.CircleCollider2D.enabled = true;
				break;
			case StateInput.Shrink:
				reticleLeader.CircleCollider2D.enabled = false;
				reticleFollower.CircleCollider2D.enabled = false;
				MelterController.Instance.CircleCollider2D.enabled = false;
				break;
		}
	}

	// Returns true if reticle can become full size
	private bool NoHazardsOnLeader () {
		float radius = reticleLeader.CircleCollider2D.radius;
		Vector2 position = reticleLeader.TransformMain.position;
		Collider2D[] colliders = Physics2D.OverlapCircleAll(position, radius, hazardMask);
		// Uses the same circle and mask as PushHazards, so growth stops only once the pushes have
		// cleared the area.
		return colliders.Length == 0;
	}

	// Resets to start position and hides the reticle
	public void Reset () {
		reticleLeader.TransformMain.position = reticleLeader.PositionStart;
		SetState(StateInput.Hide);
		// Redraw the line now because FixedUpdate draws it only in the Run state.
		MoveLine();
	}

	void OnEnable () {
		// Paired with OnDisable so a disabled manager never gets reset calls through a stale
		// listener.
		EventsManager.StartListening("reset", Reset);
	}

	void OnDisable () {
		EventsManager.StopListening("reset", Reset);
	}

}
