/*
 * On start, merges the meshes under this GameObject into static batches so they render together.
 */
using UnityEngine;

public class BatchingCombine : MonoBehaviour
{
	// Use this for initialization
	private void Start()
	{
		StaticBatchingUtility.Combine( gameObject );
	}

	// Update is called once per frame
	private void Update()
	{
	}
}
