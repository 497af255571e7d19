/*
 * Restarts a pooled particle effect each time it is enabled, and returns its object to the pool
 * once the system's main duration has elapsed.
 */
using UnityEngine;

public class ParticleResetter : MonoBehaviour {

    public ParticleSystem activeSystem;

    float maxLifeTime = 0;
    float currentLifeTime = 0;

    void OnEnable () {
        maxLifeTime = activeSystem.main.duration;
        currentLifeTime = 0;
        // Clearing first removes particles left over from the pooled object's previous use.
        activeSystem.Clear();
        activeSystem.Play();
	}
	
	// Update is called once per frame
	void Update () {
        currentLifeTime += Time.deltaTime;
        if (currentLifeTime >= maxLifeTime) {
            ColdwildPoolManager.Return(gameObject);
        }
	}
}
