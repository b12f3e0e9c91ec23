/*
 * Spawns a particle prefab at a given position. Once the particle stops playing, it destroys both
 * the particle object and its own game object.
 */
using UnityEngine;

public class EffectParticle : MonoBehaviour {
    private ParticleSystem particle;

	void Start () {
	    
	}

    public void loadAtPath(string resPath, Vector3 pos) {
        particle = Util.createPrefab(resPath, (GameObject)null).particleSystem;
        particle.transform.position = pos;
    }
	
	void Update () {
        // particle stays null until loadAtPath runs, so nothing is destroyed before that.
        if (particle != null && !particle.isPlaying) {
            Destroy(particle.gameObject);
            Destroy(gameObject);
        }
	}
}
