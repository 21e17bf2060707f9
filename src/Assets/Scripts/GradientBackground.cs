/*
 * Draws a vertical two-color gradient behind what the attached camera renders, using a second
 * camera and a quad on a layer of their own. Awake picks a random normal color pair and builds the
 * camera, mesh and material; onComboxChange later swaps the quad's vertex colors for a combo
 * level.
 */
using UnityEngine;
using System;

public class GradientBackground : MonoBehaviour {

	[Serializable]
	public class Colors {
		public Color top,bottom;		

		public Colors(Color top,Color bottom){
			this.top = top;
			this.bottom = bottom;
		}

	}
	

	public Shader m_shader;
	private Camera camera;
	public Colors[] colorsNomal,colorsCombo;
	public int gradientLayer =7;
	Colors colorNomal;
	Mesh mesh;

	// Use this for initialization
	void Awake () {
		int randomIndex = UnityEngine.Random.Range(0, colorsNomal.Length);
		colorNomal = colorsNomal[randomIndex];
		camera = GetComponent<Camera>();
		gradientLayer = Mathf.Clamp (gradientLayer, 0, 31);//0->31First-last Int 32 layer in unity
		
		if (!camera) { //If there null error message
			Debug.LogError("Must attach GradientBackground script to the camera");
			return;
		}
		camera.clearFlags = CameraClearFlags.SolidColor;
		// Removing the layer here, and giving the new camera a depth one lower with only that
		// layer, makes the gradient render first, underneath the main view.
		camera.cullingMask &= ~(1 << gradientLayer); // Unity uses a bitmask to contain the mask data
		
		var gradCam = new GameObject("Gradient Cam", typeof(Camera)).GetComponent < Camera>();
		gradCam.depth = camera.depth - 1;//Layer depth -1
		gradCam.cullingMask = 1 << gradientLayer;
		
		mesh = new Mesh();
		
		// A quad at z 1 in front of the new camera, which sits at the world origin; the two upper
		// vertices take the top color and the two lower ones the bottom, so the colors blend
		// across its height.
		mesh.vertices = new Vector3[]{new Vector3(-10, 0.577F, 1), new Vector3(10, 0.577F, 1),
			new Vector3(-10, -0.577F, 1), new Vector3(10, -0.577F, 1)};
		
		
		mesh.colors = new Color[]{colorNomal.top, colorNomal.top,
			colorNomal.bottom, colorNomal.bottom};
		// Two triangles, 0-1-2 and 1-3-2, cover the quad.
		mesh.triangles = new int[]{0, 1, 2, 1, 3, 2};
		var gradPlane = new GameObject("Gradient Plane", typeof(MeshFilter), typeof(MeshRenderer));
		(gradPlane.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = mesh;
		
		Material mat = new Material(m_shader);
		gradPlane.GetComponent<Renderer>().material = mat;		

		gradPlane.layer = gradientLayer;
	}

	public void onComboxChange(int comboLevel){
		// Level 0 restores the normal pair, and level n uses colorsCombo[n - 1], e.g. level 3 uses
		// index 2; levels above the array length keep the current colors.
		if (comboLevel == 0) {
			mesh.colors = new Color[] { colorNomal.top, colorNomal.top,
				colorNomal.bottom, colorNomal.bottom};
		}else{
			if(comboLevel <= colorsCombo.Length){
				Colors combo = colorsCombo[comboLevel-1];
				mesh.colors = new Color[] { combo.top, combo.top,
					combo.bottom, combo.bottom};
			}
		}
	}
	
}
