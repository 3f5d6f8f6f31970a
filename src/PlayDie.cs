using UnityEngine;

public class PlayDie : MonoBehaviour
{
	public float pwoer = 100f;

	private void Start()
	{
		Rigidbody2D[] componentsInChildren = base.transform.GetComponentsInChildren<Rigidbody2D>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Vector3 vector = componentsInChildren[i].transform.position - base.transform.position;
			componentsInChildren[i].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
			componentsInChildren[i].gameObject.GetComponent<Rigidbody2D>().AddForce(vector.normalized * pwoer);
		}
	}
}
