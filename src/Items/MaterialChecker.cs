using UnityEngine;

namespace Zenvodor.XQuest1.Items
{
	//iterate in all game objects; print out all materials that are not using the mobile shader
	public class MaterialChecker : MonoBehaviour 
	{
		// Use this for initialization
		// ReSharper disable once UnusedMember.Local
		private void Start ()
		{
			Debug.Log("====== MaterialChecker START ======");
			// Only this component's scene is scanned, and inactive children are skipped.
			GameObject[] objs = gameObject.scene.GetRootGameObjects();
			foreach (GameObject obj in objs)
			{
				Renderer[] rs = obj.GetComponentsInChildren<Renderer>();
				foreach (Renderer r in rs)
				{
					if (r.material != null)
					{
						// Reading Renderer.material instantiates a copy for each renderer, so
						// running this breaks material sharing in the scene.
						if (!r.material.shader.name.StartsWith("Mobile"))
						{
							Debug.Log(r.gameObject.name + " -- " + r.material.name + "=" + r.material.shader.name);
						}
					}
				}
			}
			Debug.Log("====== MaterialChecker END ======");
		}
	}
}
