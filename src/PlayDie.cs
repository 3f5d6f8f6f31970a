/*
 * On Start, makes every Rigidbody2D under this object dynamic and pushes it away from this
 * object's position with force pwoer.
 */
using UnityEngine;

public class PlayDie : MonoBehaviour
{
	public float pwoer = 100f;

	private void Start()
	{
		Rigidbody2D[] bodies = transform.GetComponentsInChildren<Rigidbody2D>();
		for (int i = 0; i < bodies.Length; i++)
		{
			Vector3 direction = bodies[i].transform.position - transform.position;
			bodies[i].bodyType = RigidbodyType2D.Dynamic;
			bodies[i].AddForce(direction.normalized * pwoer);
		}
	}
}
