/*
 * Emits a few particles whenever a Human reaches the assigned waypoint, throwing them opposite to
 * the way the human faces.
 */
using UnityEngine;

public class ParticleDropper : MonoBehaviour {

    public Waypoint activeWaypoint;
    public ParticleSystem particleSystem;

	// Use this for initialization
	void Start () {
        // This replaces any callback already set on the waypoint.
        activeWaypoint.reachWaypointCallback = new Waypoint.OnReached(EmitParticles);
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void EmitParticles(GameObject humanObject) {
        Human h = humanObject.GetComponent<Human>();
        if (h != null) {
            ParticleSystem.EmitParams def = new ParticleSystem.EmitParams();

            // The integer Random.Range excludes its upper bound, giving 2 to 4 particles. Each is
            // emitted singly, so it gets its own x speed of 0 to 14 times the negated facing
            // scale.
            int amount = Random.Range(2, 5);
            for (int i = 0; i < amount; i++) {
                def.velocity = new Vector3(-h.transform.localScale.x * Random.Range(0, 15), 2);
                particleSystem.Emit(def, 1);
            }
        }
    }
}
