/*
 * A sonic wave builds itself as a chain of fading segments. It starts with one segment; every
 * frame each segment's alpha drops by 2 per second. A visible segment whose alpha crosses 0.8
 * spawns one new segment, with a random one of seven sprites, a step further along direction.
 * Fully faded segments are removed from the front of the queue, and the object destroys itself
 * once none remain. Any trigger contact with the Submarine deals 1 damage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SonicAttack : MonoBehaviour {
    private Queue<GameObject> que = new Queue<GameObject>();

    public Vector3 direction;
    public int height = 80;

    // Use this for initialization
    void Start() {
        gameObject.AddComponent<Rigidbody2D>().isKinematic = true;

        GameObject g = Util.createPrefab("object/attack/3/0", this);
        g.transform.Rotate(0, 0, -Util.arg(direction));
        g.transform.position = transform.position;
        Util.scale(g, 0, height);
        que.Enqueue(g);
    }

    void OnTriggerEnter2D(Collider2D other) {
        Submarine player = other.GetComponent<Submarine>();

        if (player != null) {
            player.damage(1);
        }
    }

    // Update is called once per frame
    void Update() {
        GameObject last = null;
        var newQue = new Queue<GameObject>();
        int cnt = 0;

        foreach (GameObject g in que) {
            last = g;
            var a = Mathf.Max(0, g.renderer.material.color.a - Time.deltaTime * 2);

            // The test is true only on the frame alpha passes 0.8, so each segment spawns once,
            // about 0.1 seconds after it appears. Segments off screen spawn nothing, which ends
            // the chain.
            if (a + Time.deltaTime * 2 > 0.8f && a <= 0.8f && g.renderer.isVisible) {
                GameObject n = Util.createPrefab("object/attack/3/" + (int)(Random.value * 7), this);
                Util.scale(n, 0, height);
                n.transform.Rotate(0, 0, -Util.arg(direction));
                // Each new segment sits one step further along direction than the one that spawns it.
                n.transform.position = g.transform.position + direction * Util.getWidth() / 160;
                newQue.Enqueue(n);
            }

            if (a == 0) {
                cnt++;
            }

            g.renderer.material.color = new Color(1f, 1f, 1f, a);
        }

        // Every segment fades at the same rate in spawn order, so the fully faded ones are always
        // at the front and can be dequeued by count.
        while (cnt > 0) {
            cnt--;
            Destroy(que.Dequeue());
        }

        // New segments are appended after the loop, because a queue cannot change while foreach
        // walks it.
        while(newQue.Count > 0) {
            que.Enqueue(newQue.Dequeue());
        }

        if (que.Count == 0) {
            Destroy(this.gameObject);
        }
    }
}
