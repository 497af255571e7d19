/*
 * On Awake, sets y to 45 above minus half the pixel-perfect camera's reference height, keeping x
 * and z.
 */
using UnityEngine;
using UnityEngine.U2D;
using DG.Tweening;

public class Lowbackground : MonoBehaviour {
    private void Awake() {
		this.transform.position = new Vector3( this.transform.position.x, -(float)Camera.main.GetComponent<PixelPerfectCamera>().refResolutionY / 2.0f + 45.0f, this.transform.position.z );
	}
}
