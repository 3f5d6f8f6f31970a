/*
 * Lights the first n of three stars by hiding each dark object and showing its light one. Zero or
 * below changes nothing, and above 3 lights all three. No star is ever switched back to dark.
 */
using UnityEngine;


public class StarDisplay: MonoBehaviour
{
	
	[SerializeField]
	GameObject star1Light;
	[SerializeField]
	GameObject star1Dark;
	[SerializeField]
	GameObject star2Light;
	[SerializeField]
	GameObject star2Dark;
	[SerializeField]
	GameObject star3Light;
	[SerializeField]
	GameObject star3Dark;
	
	public void ShowStars(int stars)
	{
		if(stars>=1)
		{
			star1Dark.SetActive(false);
			star1Light.SetActive(true);
		}
		if(stars>=2)
		{
			star2Dark.SetActive(false);
			star2Light.SetActive(true);
		}
		if(stars>=3)
		{
			star3Dark.SetActive(false);
			star3Light.SetActive(true);
		}
	}
}
