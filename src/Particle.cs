/*
 * Checks every frame whether an active child effect's particle system has stopped, then hides that
 * child and returns the object to OneCtrlManager's particle pool.
 */
using UnityEngine;

public class Particle : MonoBehaviour
{
	private void Update()
	{
		// Child 0 is checked only in PlusOne mode; child 1 is checked in any mode.
		if (base.transform.GetChild(0).gameObject.activeInHierarchy && base.transform.GetChild(0).GetComponentInChildren<ParticleSystem>().isStopped && GameProgress.GetInstance().CurrentMode == GameProgress.Mode.PlusOne)
		{
			base.transform.GetChild(0).gameObject.SetActive(false);
			OneCtrlManager.Instance.ParticlePool.Despawn(base.gameObject);
		}
		if (base.transform.GetChild(1).gameObject.activeInHierarchy && base.transform.GetChild(1).GetComponentInChildren<ParticleSystem>().isStopped)
		{
			base.transform.GetChild(1).gameObject.SetActive(false);
			OneCtrlManager.Instance.ParticlePool.Despawn(base.gameObject);
		}
	}
}
