/*
 * Makes the game lose and plays the death sound when a Player-tagged collider enters, unless
 * already over.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D collision)
	{
		if(collision.gameObject.tag=="Player")
		{
			if(FindObjectOfType<GameManager>().isOver == false)
            {
				FindObjectOfType<GameManager>().TryToLose();
				FindObjectOfType<SoundPlayer>().PlaySound("death");
			}
		}
	}
}
