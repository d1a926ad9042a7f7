/*
 * Fades a dimming overlay by setting the animator's isVisible flag and playing its Show or Hide
 * state, and does nothing when no animator is assigned.
 */
using UnityEngine;

public class DimmerBehaviour : MonoBehaviour
{
	public Animator DimmerAnimator;

	public void Show()
	{
		if (DimmerAnimator)
		{
			DimmerAnimator.SetBool ("isVisible", true);
			DimmerAnimator.Play ("Show");
		}
	}

	public void Hide()
	{
		if (DimmerAnimator)
		{
			DimmerAnimator.SetBool ("isVisible", false);
			DimmerAnimator.Play ("Hide");
		}
	}
}
