/*
 * Player submarine controller: FixedUpdate steers a Rigidbody2D toward target speeds chosen from
 * keys or device tilt, while trigger and collision callbacks pick up items, reach the goal, break
 * rocks and take damage. The status flags are not stored in fields; each one is an animator state
 * on layer 1, 2 or 3, so setting a flag plays a state and reading it asks the animator what is
 * playing now. Equipment picks both the animation and the physics layer. A drill is used up when
 * it breaks a rock, and a fist is used up by one click in Update. Listeners learn of pickups and
 * hits through eventGetItem and eventCollision.
 */
using UnityEngine;
using System;

public class Submarine : MonoBehaviour
{

	public event Action eventDie;
	public event Action eventGoal;
	public event Action<string> eventGetItem;
	public event Action<GameObject> eventCollision;

	public float DOWN_SPEED;
	public float MOVE_SPEED;
	public float ACC;

	private Animator animator;
	private GameObject inst;

	private bool drill = false;
	private string m_equipment;
	private bool equiped = false;
	private bool isSlow = false;

	public float width = 96f;
	public float height = 96f;

	private void Awake() {
		this.animator = GetComponent<Animator>();
	}
	private int hp = 10;

	private void Start ()
	{
		this.inst = Util.deepFind(this, "body");
		// These lines overwrite the inspector values with sizes scaled to Util.getWidth(). If it
		// returned 800, DOWN_SPEED would be 200, MOVE_SPEED 300 and ACC 400.
		this.DOWN_SPEED = Util.getWidth() / 4;
		this.MOVE_SPEED = DOWN_SPEED * 1.5f;
		this.ACC = Util.getWidth() / 2;
	}

	private void triggerGoal() {
		if(this.eventGoal != null)
			this.eventGoal();
	}
	private void triggerDie() {
		if(this.eventDie != null)
			this.eventDie();
	}

	public bool isGoal {
		get {
			// Setting this to false does nothing; only true plays the goal state.
			return this.animator.GetCurrentAnimatorStateInfo(3).IsName("L3.goal");
		}
		private set {
			if(value) this.animator.Play("L3.goal");
		}
	}
	public bool isDead {
		get {
			return this.animator.GetCurrentAnimatorStateInfo(3).IsName("L3.dead");
		}
		private set {
			if(value) this.animator.Play("L3.dead");
		}
	}
	/// <summary>
	/// isBlocked and isPower share animator layer 2, so entering one state leaves the other.
	/// </summary>
	public bool isBlocked {
		get {
			return this.animator.GetCurrentAnimatorStateInfo(2).IsName("L2.blocked");
		}
		private set {
			if(value) this.animator.Play("L2.blocked");
			else this.animator.Play("L2.noBlocked");
		}
	}
	public bool isDamaged {
		get {
			return this.animator.GetCurrentAnimatorStateInfo(1).IsName("L1.damaged");
		}
		private set {
			if(value) this.animator.Play("L1.damaged");
			else this.animator.Play("L1.noDamaged");
		}
	}
	public bool isPower {
		get {
			return this.animator.GetCurrentAnimatorStateInfo(2).IsName("L2.power");
		}
		private set {
			// A normalized time of 0 restarts the power state from its beginning, even when it is
			// already playing.
			if(value) this.animator.Play("L2.power", -1, 0);
			else this.animator.Play("L2.noBlocked");
		}
	}

	public string equipment {
		get {
			return this.m_equipment;
		}
		private set {
			this.m_equipment = value;

			if(value == "drill") {
				gameObject.layer = LayerMask.NameToLayer("drillPlayer");
				Main.playEffect("drill");
				this.animator.Play("drill");
			}
			else if(value == "fist") {
				Main.playEffect("fist");
				this.animator.Play("fist");
				gameObject.layer = LayerMask.NameToLayer("normalPlayer");
			}
			else {
				this.animator.Play("normal");
				gameObject.layer = LayerMask.NameToLayer("normalPlayer");
			}
		}
	}

	public void cancelCollision() {
		// These calls change the global layer collision matrix, so they affect every object on
		// these layers, not only this one.
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("normalPlayer"), LayerMask.NameToLayer("enemy"), true);
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("drillPlayer"), LayerMask.NameToLayer("enemy"), true);
	}

	public void enableCollision() {
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("normalPlayer"), LayerMask.NameToLayer("enemy"), false);
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("drillPlayer"), LayerMask.NameToLayer("enemy"), false);
	}

	public void useItem(string type) {
		// A dead submarine ignores items, and unknown type strings also do nothing. Example: hp 7
		// with item1 gives Math.Min(10, 12) = 10.
		if(this.isDead) return;
		if(type == "item4") {
			this.equipment = "drill";
		}
		else if(type == "item3") {
			this.equipment = "fist";
		}
		else if(type == "item1") {
			Main.playEffect("cure");
			this.hp = Math.Min(10, this.hp+5);
		}
		else if(type == "item2") {
			Main.playEffect("cure");
			this.hp = 10;
		}
		else if(type == "item5") {
			Main.playEffect("power");
			this.isPower = true;
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		string name = other.gameObject.name;
		// With DOWN_SPEED at 0, FixedUpdate brakes toward zero vertical speed with triple the
		// force. goal() only plays the goal state when the submarine is not dead.
		if(name.StartsWith("buttom") || name.StartsWith("button") || name.StartsWith("bottom")) {
			DOWN_SPEED = 0;
			ACC *= 3;
			this.goal();

			Main.playEffect("goal");
		}
		else if(other.gameObject.name.StartsWith("item")) {
			this.eventGetItem(other.gameObject.name);
			Destroy(other.gameObject);
		}
		else if(other.gameObject.name == "enemy") {
			this.eventCollision(other.gameObject);
		}
		else if(other.gameObject.layer == LayerMask.NameToLayer("breakRock") && this.equipment == "drill") {
			Vector3 breakPos = other.gameObject.renderer.bounds.center;
			this.equipment = string.Empty;

			GameObject fxObj = Util.createPrefab("map/effect/breakEffect", (GameObject)null);
			fxObj.transform.position = breakPos;

			Main.playEffect("break");

			Destroy(other.gameObject);
		}
	}

	public void block() {
		this.isBlocked = true;
	}

	public float getHP() {
		// Returns hp as a fraction of 10, so hp 7 gives 0.7.
		return (this.hp / 10.0f);
	}

	public bool damage(int dec = 1) {
		// Hits are ignored while the power or damaged state plays, and the return value tells
		// callers whether the hit counted. Example: with hp 2 and dec 3, the check 2 > 0 and -1 <=
		// 0 kills the submarine, and hp is then clamped to 0.
		if(!this.isPower && !this.isDamaged) {
			this.cancelCollision();
			if(this.hp > 0 && this.hp-dec <= 0) {
				die();
				// On death the body is allowed to rotate, made bouncy and given a spin.
				GetComponent<Rigidbody2D>().fixedAngle = false;
				GetComponent<Collider2D>().sharedMaterial.bounciness = 1;
				GetComponent<Rigidbody2D>().angularDrag = 0;
				GetComponent<Rigidbody2D>().AddTorque(Util.getWidth() * 500);

				GameObject broken = Util.deepFind(this, "broken");
				broken.GetComponent<ParticleSystem>().Play();
			}
			else {
				this.isDamaged = true;
			} 
			this.hp = Math.Max(0, this.hp-dec);

			return true;
		}
		return false;
	}
	void OnCollisionEnter2D(Collision2D coll) {
		// Rock hits cost 3 hp, enemies cost 1 and any other collision costs 2.
		if(coll.gameObject.layer == LayerMask.NameToLayer("breakRock")) {
			this.damage(3);
		}
		else if(coll.gameObject.name == "enemy") {
			if (this.damage (1)) {
				Main.playEffect ("hitEnemy",10.0f);
			}
		}
		else {
			this.damage(2);
		}
		if (coll.gameObject.name != "enemy") {
			Main.playEffect ("hit");
		}
		if (coll.gameObject.layer == LayerMask.NameToLayer ("breakRock")) {
			// The rock's collider is turned off so the same rock cannot hit again.
			coll.gameObject.GetComponent<Collider2D> ().enabled = false;
		}
		if (coll.gameObject.name != "enemy") {
			Util.createComponent<EffectParticle>().loadAtPath("map/effect/collisionSmoke", this.transform.position);
		}
		this.eventCollision (coll.gameObject);
	}

	private void goal() {
		this.isGoal = !this.isDead;
	}

	private void die() {
		this.isDead = true;
	}

	public static Submarine create() {
		var submarine = Util.createPrefab("object/submarine/player").GetComponent<Submarine>();
		return submarine;
	}

	private void FixedUpdate ()
	{
		if(this.isDead) return;
		var rigid = gameObject.GetComponent<Rigidbody2D>();
		float targetY = 0;
		float targetYMin = 0;
		float accYMax = ACC * 1.5f;
		// Holding Space, or being slowed, sets the vertical target to 0 so the submarine hovers;
		// otherwise it sinks at DOWN_SPEED. While blocked, the sideways direction is reversed.
		if(!Input.GetKey(KeyCode.Space) && !this.isSlow) {
			targetY = targetYMin = -this.DOWN_SPEED;
		}
		float targetX = 0;
		float targetXMin = 0;
		if(Input.acceleration.x < 0.0f || Input.GetKey(KeyCode.LeftArrow)) {
			targetX = targetXMin = -this.MOVE_SPEED * (this.isBlocked ? -1 : 1);
			if(Input.acceleration.x < 0.0f)
				accYMax = Math.Min(-Input.acceleration.x, 0.5f) * 2 * ACC * 1.5f;
		}
		else if(Input.acceleration.x > 0.0f || Input.GetKey(KeyCode.RightArrow)) {
			targetX = targetXMin = this.MOVE_SPEED * (this.isBlocked ? -1 : 1);
			if(Input.acceleration.x > 0.0f)
				accYMax = Math.Min(Input.acceleration.x, 0.5f) * 2 * ACC * 1.5f;
		}

		if(rigid.velocity.y > targetY) {
			// Each force is the smaller of its cap and the speed gap divided by the step time, so
			// a small gap gives a gentle correction. An upward push is limited to ACC/4.
			rigid.AddForce(new Vector2(0, -Math.Min(ACC, (rigid.velocity.y - targetY) / Time.deltaTime)));
		}
		else if(rigid.velocity.y < targetYMin) {
			rigid.AddForce(new Vector2(0, Math.Min(ACC/4, (targetYMin - rigid.velocity.y) / Time.deltaTime)));
		}

		if(rigid.velocity.x > targetX) {
			rigid.AddForce(new Vector2(-Math.Min(accYMax, (rigid.velocity.x - targetX) / Time.deltaTime), 0));
		}
		else if(rigid.velocity.x < targetXMin) {
			rigid.AddForce(new Vector2(Math.Min(accYMax, (targetXMin - rigid.velocity.x) / Time.deltaTime), 0));
		}
	}

	private float arg(Vector2 v) {
		// Returns the angle in degrees, so (0, 1) gives 90.
		return (float)(Math.Atan2(v.y, v.x) * 180 / Math.PI);
	}

	public void slow() {
		this.isSlow = true;
	}

	public void slowOver() {
		this.isSlow = false;
	}

	private void Update() {
		if(this.equipment != "fist") return;
		if(!InputHandler.GetMouseDown()) return;
		var mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		var pos = transform.position;
		// Matching z keeps the aiming direction in the 2D plane.
		mouse.z = pos.z;
		Main.playEffect("fistShot", 10f);
		var fist = Util.createPrefab("object/submarine/fist/fist").GetComponent<Fist>();
		// The fist must not collide with the submarine's own collider or with the "body" child.
		Physics2D.IgnoreCollision(fist.GetComponent<Collider2D>(), GetComponent<Collider2D>());
		Physics2D.IgnoreCollision(fist.GetComponent<Collider2D>(), this.inst.GetComponent<Collider2D>());
		fist.transform.position = transform.position;
		fist.direction = (mouse - pos).normalized;
		// The rotation is -270 plus the aim angle, so aiming right (angle 0) turns the fist by
		// -270 degrees, which is the same as +90.
		fist.transform.Rotate(0, 0, -270 + arg((mouse - pos).normalized));
		this.equipment = string.Empty;
	}
}
