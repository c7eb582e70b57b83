/*
 * Each frame, in the editor too, turns the object to face away from Camera.main with x ignored,
 * then sets its local position addedDepth along that facing.
 */
using RenraVio;
using UnityEngine;

namespace RenraVio.Battle
{

[ExecuteInEditMode]
public class ParticlesBillboard : MonoBehaviour 
{
	Camera camera;

	public float addedDepth;

    private void OnEnable()
    {
        camera = Camera.main;
    }

    private void Update()
	{
		var dir = transform.position - camera.transform.position;
		dir.x = 0;
		transform.forward = dir.normalized;
		transform.localPosition = transform.forward * addedDepth;
    }
}

}
