/*
 * A projectile flies along direction until it hits the first enemy. It then hides itself, stops
 * its trail, plays a sound and spawns an explosion. While the explosion plays, its collider grows
 * so that it kills every enemy it touches. It is destroyed when it leaves the screen or when the
 * explosion ends.
 */
using UnityEngine;

public class Fist : MonoBehaviour {
    public Vector3 direction;
    public float speed;

    private bool boom = false;
    private ParticleSystem explosion;

    void Start () {
	    
	}

    void OnTriggerEnter2D(Collider2D other) {
        // Enemies are recognised by the "enemy" name that Enemy.spawn gives them.
        if (other.gameObject.name.StartsWith("enemy")) {
            if (!boom) {
                renderer.material.color = new Color(1, 1, 1, 0);
                Util.deepFind(this, "effect").particleSystem.Stop();
                Main.playEffect("fistBomb", 10);
                boom = true;
                explosion = Util.createPrefab("object/submarine/fist/explosion", this).GetComponent<ParticleSystem>();
                explosion.transform.position = transform.position;
            }
            other.gameObject.GetComponent<Enemy>().die();
        }
    }
	
	void Update () {
        if (!renderer.isVisible) {
            Destroy(gameObject);
        }
        
        if (!boom) {
            // With a unit direction, this crosses one screen width per second.
            transform.position += direction * Util.getWidth() * Time.deltaTime;
        }
        else{
            if (explosion.isPlaying) {
                // The radius grows by 60 per second, widening the kill zone for as long as the
                // explosion lasts.
                GetComponent<CircleCollider2D>().radius += Time.deltaTime * 60;
            }
            else {
                Destroy(gameObject);
            }
	    }
	}
}
