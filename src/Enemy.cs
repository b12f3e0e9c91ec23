/*
 * An enemy is created by create, which adds the component and then runs spawn. spawn sizes it from
 * its sprite texture, attaches a collider on the "enemy" layer and marks listed types as big. Each
 * frame, Update first waits for the enemy to become visible and destroys it once it has been seen
 * and then leaves view. It then moves the enemy either through an optional AI strategy object or
 * through built-in logic chosen by type. The three boss attacks share the attackCD and stopCD
 * timers. Touching the Submarine damages it and kills non-boss enemies. die plays a shake-and-fade
 * clip, built in Start, that ends by destroying the enemy.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {
    public  delegate Submarine PlayerFinder();
    /// <summary>
    /// Strategy called with the enemy once per frame from Update while the enemy is alive; its own
    /// speed and dir are separate from the enemy's fields and are set by whoever builds it.
    /// </summary>
    public abstract class AI {
        public float speed;
        public Vector3 dir;

        public abstract void update(Enemy enemy);
    }

    /// <summary>
    /// Patrols sideways until it commits to a straight run along dir, and after that it never
    /// patrols again.
    /// </summary>
    public class DefaultAI : AI {
        bool move = false, left = false;

        public override void update(Enemy enemy) {
            if (move) {
                enemy.move(speed * dir * Time.deltaTime);
            }
            else {
                // Commits when dir points upward or when the player is below the enemy.
                if (dir.y > 0 || enemy.player.transform.position.y < enemy.transform.position.y) {
                    move = true;
                }
                else if (left && enemy.transform.position.x > 30) {
                    enemy.move(speed * Vector3.left * Time.deltaTime);
                }
                else if (enemy.transform.position.x > Util.getBoundRight() - 30) {
                    left = true;
                }
                else {
                    left = false;
                    enemy.move(speed * Vector3.right * Time.deltaTime);
                }
            }
        }
    }

    /// <summary>
    /// alc sums the distance travelled, so the enemy homes on the player until it has covered one
    /// screen height and then goes straight along dir; at speed 100 and height 600 that is 6
    /// seconds of chasing.
    /// </summary>
    public class AItrace1 : AI {
        private float alc;

        public override void update(Enemy enemy) {
            alc += speed * Time.deltaTime;
            if (alc < Util.getHeight()) {
                enemy.move((enemy.player.transform.position - enemy.transform.position).normalized * speed * Time.deltaTime);
            }
            else {
                enemy.move(speed * dir * Time.deltaTime);
            }
        }
    }


    /// <summary>
    /// goal is a snapshot of the player's position, taken again once the enemy is within one
    /// frame's step of it. The first frame sets alc to 1 and reaching goals raises it to 2 and then
    /// 3, so two snapshots are chased before switching to dir.
    /// </summary>
    public class AItrace2 : AI {
        Vector3 goal;
        int alc = 0;

        public override void update(Enemy enemy) {
            if (alc == 0 || (goal - enemy.transform.position).magnitude < speed * Time.deltaTime) {
                alc++;
                goal = enemy.player.transform.position;
            }
            if (alc < 3) {
                enemy.move((goal - enemy.transform.position).normalized * speed * Time.deltaTime);
            }
            else {
                enemy.move(speed * dir * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Same as AItrace2 with a limit of 4, so three snapshots are chased before switching to dir.
    /// </summary>
    public class AItrace3 : AI {
        Vector3 goal;
        int alc = 0;

        public override void update(Enemy enemy) {
            if (alc == 0 || (goal - enemy.transform.position).magnitude < speed * Time.deltaTime) {
                alc++;
                goal = enemy.player.transform.position;
            }
            if (alc < 4) {
                enemy.move((goal - enemy.transform.position).normalized * speed * Time.deltaTime);
            }
            else {
                enemy.move(speed * dir * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// The attack runs every frame, even during a stopCD pause; while stopCD is positive the boss
    /// only counts it down and stays still. After that it chases like AItrace1.
    /// </summary>
    public class AIboss1 : AI {
        private float alc;

        public override void update(Enemy enemy) {
            enemy.attack1();

            if (enemy.stopCD > 0) {
                enemy.stopCD -= Time.deltaTime;
                return;
            }

            alc += speed * Time.deltaTime;
            if (alc < Util.getHeight()) {
                enemy.move((enemy.player.transform.position - enemy.transform.position).normalized * speed * Time.deltaTime);
            }
            else {
                enemy.move(speed * dir * Time.deltaTime);
            }
        }
    }
    public class AIboss2 : AI {
        private float alc;

        public override void update(Enemy enemy) {
            enemy.attack2();

            if (enemy.stopCD > 0) {
                enemy.stopCD -= Time.deltaTime;
                return;
            }

            alc += speed * Time.deltaTime;
            if (alc < Util.getHeight()) {
                enemy.move((enemy.player.transform.position - enemy.transform.position).normalized * speed * Time.deltaTime);
            }
            else {
                enemy.move(speed * dir * Time.deltaTime);
            }
        }
    }
    public class AIboss3 : AI {
        private float alc;

        public override void update(Enemy enemy) {
            enemy.attack3();

            if (enemy.stopCD > 0) {
                enemy.stopCD -= Time.deltaTime;
                return;
            }

            alc += speed * Time.deltaTime;
            if (alc < Util.getHeight()) {
                enemy.move((enemy.player.transform.position - enemy.transform.position).normalized * speed * Time.deltaTime);
            }
            else {
                enemy.move(speed * dir * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// attackCD counts down in seconds and starts at 2, so the first boss attack comes about 2
    /// seconds in. stopCD is a pause, in seconds, during which the boss does not move.
    /// </summary>
    private float attackCD = 2, stopCD;

    /// <summary>
    /// Types listed here become big: they get a solid collider with a physics material instead of a
    /// trigger, and the built-in movement homes on the player.
    /// </summary>
    private static string[] BIGFISH = new string[] {
        "fish1",
        "fish3",
        "jellyfish7",
        "fish8",
        "fish10",
        "jellyfish12",
        "fish15",
        "fish18",
        "fish22",
        "cuttlefish32",
        "boss1",
        "boss2",
        "boss3",
    };

    private bool dead = false;
    /// <summary>
    /// Set once the enemy has been visible, so enemies spawned off-screen are not destroyed before
    /// they enter view.
    /// </summary>
    private bool meet = false;

    [SerializeField]
    private string type;
    [SerializeField]
    private int action;
    [SerializeField]
    private bool isBig;
    [SerializeField]
    private Vector3 dir;
    [SerializeField]
    private float width;
    [SerializeField]
    private float height;
    [SerializeField]
    private GameObject inst;
    [SerializeField]
    private float speed;
    [SerializeField]
    private Submarine player;

    private Enemy.AI ai;

    public event System.Action eventDie;

    // Use this for initialization
    void Start() {
        // Start runs after spawn has set width, so the shake amplitude uses the sprite-derived
        // width.
        Animation anime = gameObject.AddComponent<Animation>();

        AnimationCurve curveS = new AnimationCurve();

        // Alpha falls linearly from 1 to 0 over the same 1.375 seconds.
        AnimationCurve curveA = AnimationCurve.Linear(0f, 1f, 1.375f / 1, 0f);

        // Twelve keys over 1.375 seconds alternate between -1 and +1 times width*0.05/scale.x on
        // the child "inst"; width 200 and scale.x 2 give a shake of ±5 local units.
        for (var i = 0; i < 12; i++) {
            curveS.AddKey(i * (1.375f / 11), width * 0.05f / transform.localScale.x * ((i % 2) * 2 - 1));
        }

        AnimationClip clip = new AnimationClip();

        clip.SetCurve("inst", typeof(Transform), "localPosition.x", curveS);
        clip.SetCurve("inst", typeof(SpriteRenderer), "m_Color.a", curveA);

        AnimationEvent evt = new AnimationEvent();
        evt.functionName = "destroySelf";
        // destroySelf fires at the end of the first pass, so the Loop wrap mode has no lasting
        // effect.
        evt.time = 1.375f / 1;
        clip.AddEvent(evt);

        clip.wrapMode = WrapMode.Loop;

        anime.AddClip(clip, "die");
    }

    /// <summary>
    /// Trigger contact happens for non-big enemies. It damages the player by 1 and plays the hit
    /// effect only when damage returns true. Bosses survive the contact.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other) {
        Submarine player = other.gameObject.GetComponent<Submarine>();

        if (player != null) {
            if (player.damage(1)) {
                Main.playEffect("hitEnemy", 10);
            }
            if (!type.StartsWith("boss")) {
                die();
            }
        }
    }

    /// <summary>
    /// Big enemies have solid colliders, so they report contact here instead, with the same rules.
    /// </summary>
    void OnCollisionEnter2D(Collision2D coll) {
        Submarine player = coll.gameObject.GetComponent<Submarine>();

        if (player != null) {
            if (player.damage(1)) {
                Main.playEffect("hitEnemy", 10);
            }
            if (!type.StartsWith("boss")) {
                die();
            }
        }
    }

    public void destroySelf() {
        Destroy(gameObject);
    }

    /// <summary>
    /// dead stops Update from moving or attacking, and disabling the collider prevents repeated
    /// hits during the death clip.
    /// </summary>
    public void die() {
        this.dead = true;

        if (eventDie != null) {
            eventDie();
        }

        gameObject.collider2D.enabled = false;
        GetComponent<Animation>().Play("die");
    }

    /// <summary>
    /// Angle of v in degrees, counter-clockwise from +x; (0,1) gives 90.
    /// </summary>
    private float arg(Vector2 v) {
        return (float)(System.Math.Atan2(v.y, v.x) * 180 / System.Math.PI);
    }

    /// <summary>
    /// Flips the x scale whenever the step's x sign matches the scale's sign, so the scale's sign
    /// ends opposite to the horizontal motion. For d.x=+3 and scale.x=+2 the scale becomes -2, and
    /// the next rightward step leaves it there. A step with d.x of 0 counts as rightward.
    /// </summary>
    private void move(Vector3 d) {
        transform.position += d;

        if ((d.x >= 0) == (transform.localScale.x >= 0)) {
            Vector3 vScale = transform.localScale;
            vScale.x *= -1;
            transform.localScale = vScale;
        }
    }

    /// <summary>
    /// A positive attackCD is a cooldown. On the frame it would cross zero, 5 is subtracted, which
    /// opens a firing window of about 5 seconds while attackCD climbs back from near -5. stopCD
    /// gains 5 at the same moment so the boss stands still while firing. For example, 0.01 with a
    /// dt of 0.02 becomes -4.99, and the firing branch runs in that same frame.
    /// </summary>
    private void attack2() {
        if (attackCD > 0 && attackCD - Time.deltaTime < 0) {
            attackCD -= 5;
            stopCD += 5;
        }
        if (attackCD > 0) {
            attackCD -= Time.deltaTime;
        }
        else {
            // Truncation toward zero splits the window into 0.1-second slices that alternate:
            // -0.25 gives -2 and fires, while -0.35 gives -3 and stays quiet.
            if ((int)(attackCD * 10) % 2 == 0) {
                SprayAttack attack = Util.createPrefab("object/attack/2/attack", (GameObject)null).GetComponent<SprayAttack>();
                attack.setDirection((player.transform.position - transform.position).normalized);
                attack.transform.position = transform.position;
            }
            attackCD += Time.deltaTime;
            // When the window ends, a fresh 5 to 10 second cooldown starts.
            if (attackCD > 0) {
                attackCD += 5 + Random.value * 5;
            }
        }
    }

    private void attack1() {
        if (attackCD > 0) {
            attackCD -= Time.deltaTime;
        }
        else{
            // Drops an attackStone at the boss. Adding to attackCD keeps any overshoot below zero,
            // and the gap is 0.2 to 0.4 seconds or 1 to 3 seconds, with even odds.
            attackStone a = Util.createComponent<attackStone>();
            a.transform.position = transform.position;
            if (Random.value > 0.5) {
                attackCD += 0.2f + Random.value * 0.2f;
            }
            else {
                attackCD += 1 + Random.value * 2;
            }
        }
    }
    private void attack3() {
        if (attackCD > 0) {
            attackCD -= Time.deltaTime;
        }
        else {
            // Pauses the boss for 2 to 4 seconds and then fires three SonicAttacks at -60, 0 and
            // +60 degrees around the direction to the player.
            stopCD += 2 + Random.value * 2;
            attackCD += 5 + Random.value * 5;
            for (int d = -1; d <= 1; d++) {
                SonicAttack attack = Util.createComponent<SonicAttack>();
                attack.direction = Quaternion.Euler(0, 0, d * 60) * (player.transform.position - transform.position).normalized;
                attack.transform.position = transform.position;
            }
        }
    }

    // Update is called once per frame
    void Update() {
        // Visibility is read from the child inst renderer, since spawn removes the enemy's own
        // SpriteRenderer.
        if (!inst.renderer.isVisible) {
            if (meet) {
                Destroy(gameObject);
            }
            return;
        }
        else {
            meet = true;
        }

        if (dead) {
            return;
        }

        // AI bosses attack from their strategy; without an AI, boss types attack here by name.
        if (ai != null) {
            ai.update(this);
        }
        else {
            if (type == "boss1") {
                attack1();
            }
            if (type == "boss2") {
                attack2();
            }
            if (type == "boss3") {
                attack3();
            }

            if (stopCD > 0) {
                stopCD -= Time.deltaTime;
            }
            else if (!animation.isPlaying) {
                if (!isBig) {
                    move(dir * speed * Time.deltaTime);
                }
                else {
                    move((player.transform.position - transform.position).normalized * speed * Time.deltaTime);
                }
            }
        }
    }

    /// <summary>
    /// The width and height arguments are overwritten by the pixel size of the
    /// "object/enemy/&lt;type&gt;/0" texture.
    /// </summary>
    private void spawn(float x, float y, float width, float height, string type, int action, Vector3 dir, float speed, Submarine player, AI ai) {
        this.ai = ai;
        this.width = width;
        this.height = height;

        inst = Util.createPrefab("object/enemy/" + type + "/inst", this);
        inst.name = "inst";

        // This SpriteRenderer is added only for Util.scale and removed right after; the visible
        // art is the inst prefab child.
        gameObject.AddComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load("object/enemy/" + type + "/0", typeof(Sprite));
        width = this.width = ((Texture2D)Resources.Load("object/enemy/" + type + "/0", typeof(Texture2D))).width;
        height = this.height = ((Texture2D)Resources.Load("object/enemy/" + type + "/0", typeof(Texture2D))).height;
        Util.scale(gameObject, width, height);
        Destroy(gameObject.GetComponent<SpriteRenderer>());

        this.type = type;
        this.transform.localPosition = new Vector3(x, y, -7.5f);
        gameObject.name = "enemy";
        this.action = action;
        this.dir = dir;
        this.speed = speed;

        for (int i = 0; i < BIGFISH.Length; i++) {
            if (type == BIGFISH[i]) {
                isBig = true;
            }
        }

        // Dividing by scale gives a collider whose world size matches the texture. Abs covers a
        // negative x scale: width 120 with scale.x -2 gives 60 local, which is 120 in world units.
        gameObject.AddComponent<BoxCollider2D>().size = new Vector2(Mathf.Abs(width / gameObject.transform.localScale.x), height / gameObject.transform.localScale.y);
        // A kinematic body lets trigger and collision callbacks fire without forces moving the
        // enemy.
        gameObject.AddComponent<Rigidbody2D>().isKinematic = true;

        if (!isBig) {
            collider2D.isTrigger = true;
        }
        else {
            PhysicsMaterial2D material = (PhysicsMaterial2D)Resources.Load("bigFishPM", typeof(PhysicsMaterial2D));
            gameObject.collider2D.sharedMaterial = material;
            gameObject.collider2D.enabled = false;
            gameObject.collider2D.enabled = true;
        }

        gameObject.layer = LayerMask.NameToLayer("enemy");
        this.player = player;
    }

    /// <summary>
    /// With ai left null, Update uses the built-in logic chosen by type.
    /// </summary>
    public static Enemy create(float x, float y, float width, float height, string type, int action, Vector3 dir, float speed, Submarine player, AI ai = null) {
        Enemy enemy = Util.createComponent<Enemy>();
        enemy.spawn(x, y, width, height, type, action, dir, speed, player, ai);
        return enemy;
    }
}
