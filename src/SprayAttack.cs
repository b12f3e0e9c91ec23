using UnityEngine;

/// <summary>
/// Boss 2's spray: flies along its direction, hurts the submarine it touches and removes itself
/// once off screen.
/// </summary>
public class SprayAttack : MonoBehaviour {
    private Vector3 direction;

    public void setDirection(Vector3 direction) {
        this.direction = direction;
    }

    void OnTriggerEnter2D(Collider2D other) {
        Submarine player = other.GetComponent<Submarine>();

        if (player != null) {
            player.damage(1);
        }
    }

    void Update () {
        if (!renderer.isVisible) {
            Destroy(gameObject);
        }

        // Half a screen width per second.
        transform.position += direction * Util.getWidth() / 2 * Time.deltaTime;
    }
}
