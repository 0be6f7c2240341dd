/*
 * Creates the scrolling ground for the selected level. The prefab index is
 * MainCanvasController.curLevel, in sand, jungle, snow, ocean order. The first tile goes at local
 * z 7.5, and each tile's Mover calls spawnNewPath once, adding a tile at local z 21.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathController : MonoBehaviour {

	private List<GameObject> paths;
	private GameObject path;

	void Awake() {
		paths = new List<GameObject> {
			Resources.Load<GameObject>("Paths/Sand_Path"),
			Resources.Load<GameObject>("Paths/Jungle_Path"),
			Resources.Load<GameObject>("Paths/Snow_Path"),
			Resources.Load<GameObject>("Paths/Ocean_Path")
		};
	}

	void Start () {
		path = paths[MainCanvasController.curLevel];
		GameObject tile = Instantiate (path, transform);
		tile.transform.SetParent (transform);
		// Parenting to this transform keeps every tile's Mover able to reach spawnNewPath through
		// transform.parent.
		tile.transform.localPosition = new Vector3 (0, 0, 7.5f);
	}


	public void spawnNewPath () {
		GameObject tile = Instantiate (path, transform);
		tile.transform.SetParent (transform);
		tile.transform.localPosition = new Vector3 (0, 0, 21);
	}
}
