using UnityEngine;

/// <summary>
/// Boss 1's stone: an empty object given a position loads its art, rises, hurts the submarine it
/// touches and removes itself once off screen.
/// </summary>
public class attackStone : MonoBehaviour {
    private GameObject stone;

    void Start () {
        // Kinematic body so OnTriggerEnter2D fires without physics moving the object.
        gameObject.AddComponent<Rigidbody2D>().isKinematic = true;

        stone = Util.createPrefab("object/attack/1/stone", this);
        stone.transform.position = transform.position;
    }

    void OnTriggerEnter2D(Collider2D other) {
        Submarine player = other.GetComponent<Submarine>();

        if (player != null) {
            player.damage(1);
        }
    }

    void Update () {
        if (!stone.renderer.isVisible) {
            Destroy(gameObject);
        }

        // A quarter of a screen width per second, upwards to meet the sinking submarine.
        transform.position += Vector3.up * Util.getWidth() / 4 * Time.deltaTime;
    }
}
