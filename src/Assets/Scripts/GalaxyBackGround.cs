/*
 * Keeps a starfield background ahead of this object as it moves along +z by leapfrogging two
 * copies of one prefab 30 units at a time. Each time a copy is moved forward it gets a random
 * material and a random mirroring.
 */
using UnityEngine;

public class GalaxyBackGround : MonoBehaviour
{

	public GameObject galaxyBgPrefabs;
	/// <summary>
	/// currentBg is the copy being passed; nextBg is the one placed ahead, at posBg.
	/// </summary>
	GameObject currentBg;
	GameObject nextBg;
	Vector3 posBg;
	float distanceBg = 30;
	// Use this for initialization
	void Start ()
	{
		currentBg = Instantiate (galaxyBgPrefabs);
		nextBg = Instantiate (galaxyBgPrefabs);
		currentBg.transform.parent = this.transform.parent;
		nextBg.transform.parent = this.transform.parent;
		posBg = currentBg.transform.position;
		setupBg (currentBg);
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Example: both copies start at z 0; once this object passes 0, nextBg moves to 30; past
		// 15 the two swap, and the copy left at 0 is moved to 60 on the next frame.
		if (this.transform.position.z > nextBg.transform.position.z) {
			posBg.z += distanceBg;
			nextBg.transform.position = posBg;
			setupBg (nextBg);
		}
		if (this.transform.position.z > currentBg.transform.position.z + distanceBg / 2) {
			GameObject temp = currentBg;
			currentBg = nextBg;
			nextBg = temp;
		}
	}

	void setupBg (GameObject bg)
	{
		// The prefab needs at least three children with MeshRenderers; all three get the same
		// material.
		GameObject childer1 = bg.transform.GetChild (0).gameObject;
		GameObject childer2 = bg.transform.GetChild (1).gameObject;
		GameObject childer3 = bg.transform.GetChild (2).gameObject;
		MeshRenderer mesh1 = childer1.GetComponent<MeshRenderer> ();
		MeshRenderer mesh2 = childer2.GetComponent<MeshRenderer> ();
		MeshRenderer mesh3 = childer3.GetComponent<MeshRenderer> ();

		// Range(1, 10) yields 1 to 9, and 6 to 9 map to 4, so material 4 comes up 5 times in 9.
		int index = Random.Range (1, 10);
		if (index > 5) {
			index = 4;
		}
		Material mat = Resources.Load<Material> ("StarClusterPack/Materials/" + index);
		mesh1.material = mat;
		mesh2.material = mat;
		mesh3.material = mat;
		randomScale (bg);
	}

	void randomScale (GameObject bg)
	{
		// Each axis is flipped independently, giving one of eight mirrorings of the same prefab.
		int index = Random.Range (0, 2);
		int x = 0;
		if (index == 0) {
			x = 1;
		} else {
			x = -1;
		}
		index = Random.Range (0, 2);
		int y = 0;
		if (index == 0) {
			y = 1;
		} else {
			y = -1;
		}
		index = Random.Range (0, 2);
		int z = 0;
		if (index == 0) {
			z = 1;
		} else {
			z = -1;
		}
		bg.transform.localScale = new Vector3 (x, y, z);
	}
}
