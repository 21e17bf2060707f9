/*
 * Builds a vertical colour-gradient backdrop for the attached camera. Start picks the colour set
 * at m_level and hides one layer from this camera. It then creates a second camera that renders
 * only that layer, and puts an eight-vertex, three-band mesh with per-vertex colours on that
 * layer. UpdateColors, scheduled with InvokeRepeating, repaints the rows from the end colours.
 * Awake destroys the component when m_level is not below the number of colour sets.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(UnityEngine.Camera))] //Alway attach Camera

public class GradientBackground2 : MonoBehaviour {

	
	[Serializable]
	public class Colors {
		/// <summary>
		/// Start reads entries 0 to 3 of both arrays, so each needs at least four colours. Entry k
		/// colours row k of vertices, counted from the top.
		/// </summary>
		public Color[] startColors;//startColors=4 {Vector4}
		public Color[] endColors;//endColors=4 {Vector4}

		public Colors(Color[] start, Color[] end) {
			startColors = start;
			endColors = end;
		}
	}
	
	public Colors[] m_colors; //m_colors=3 {Colors}
	public Shader m_shader;
	private Camera m_camera;
	private Camera gradientCam;
	private Mesh mesh;
	private Color[] m_startColors;
	private Color[] m_endColors;
	public int m_level;
	
	/// <summary>
	/// The y values of the four vertex rows, top to bottom, in x, y, z, w. With the defaults the
	/// bands span 0.577 to 0.3, 0.3 to -0.1 and -0.1 to -0.3.
	/// </summary>
	public Vector4 m_elevationsTopDown = new Vector4(0.577F, 0.3F, -0.1F, -0.3F);
	
	public float m_width = 1.0F;
	public int gradientLayer =7; //*** on Inspector ***		static int Layer_0 to Layer_31
	
	void Awake(){
		if (m_level >= m_colors.Length) {
			Debug.LogError("Not enough colors for level " + m_level + " on " + name);
			Destroy(this);
			return;
		}
	}
	// Use this for initialization
	void Start () {
		m_startColors = m_colors[m_level].startColors;
		m_endColors = m_colors[m_level].endColors;
	
		m_camera = gameObject.GetComponent<Camera>();
		gradientLayer = Mathf.Clamp (gradientLayer, 0, 31);//0->31First-last Int 32 layer in unity
		
		if (!m_camera) { //If there null error message
			Debug.LogError("Must attach GradientBackground script to the camera");
			return;
		}
		m_camera.clearFlags = CameraClearFlags.SolidColor;
		// Clears the layer's bit: for layer 7 this removes 1 << 7 = 128 from the mask, so this
		// camera skips the gradient plane.
		m_camera.cullingMask &= ~(1 << gradientLayer); // Unity uses a bitmask to contain the mask data
		
		gradientCam = new GameObject("Gradient Cam", typeof(Camera)).GetComponent < Camera>();
		// Lower depth makes the gradient camera render before this one.
		gradientCam.depth = m_camera.depth - 1;//Layer depth -1
		gradientCam.cullingMask = 1 << gradientLayer;
		
		mesh = new Mesh();
		
		// Vertex 2k is the left end and 2k+1 the right end of row k. Each row gets one colour, so
		// the colour changes only vertically.
		mesh.vertices = new Vector3[]{new Vector3(-m_width, m_elevationsTopDown.x, 1), new Vector3(m_width, m_elevationsTopDown.x, 1),
			new Vector3(-m_width, m_elevationsTopDown.y, 1), new Vector3(m_width, m_elevationsTopDown.y, 1),
				new Vector3(-m_width, m_elevationsTopDown.z, 1), new Vector3(m_width, m_elevationsTopDown.z, 1),
			new Vector3(-m_width, m_elevationsTopDown.w, 1), new Vector3(m_width, m_elevationsTopDown.w, 1)};
		
		mesh.colors = new Color[]{m_startColors[0], m_startColors[0],
			m_startColors[1], m_startColors[1],
				m_startColors[2], m_startColors[2],
			m_startColors[3], m_startColors[3]};
		
		// The band between rows k and k+1 is two triangles over vertices 2k to 2k+3.
		mesh.triangles = new int[]{0, 1, 2, 1, 3, 2, //wall 1
			2, 3, 4, 3, 5, 4, //Wall 2
			4, 5, 6, 5, 7, 6};
		
		Material mat = new Material(m_shader);
		
		GameObject gradPlane = new GameObject("Gradient Plane", typeof(MeshFilter), typeof(MeshRenderer));
		(gradPlane.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = mesh;
		Renderer gradRenderer = gradPlane.GetComponent<Renderer>();
		gradRenderer.material = mat;		

		gradPlane.layer = gradientLayer;
		
		// The first call comes after a random 0 to 1 second delay, then one every 100 seconds.
		InvokeRepeating ("UpdateColors", UnityEngine.Random.Range (0f, 1f), 100f);
	}

	private void UpdateColors() {
		// With lerpVal fixed at 1, Color.Lerp returns the end colours, so each call sets the rows
		// to m_endColors.
		float lerpVal = 1f;
		var col1 = Color.Lerp(m_startColors[0], m_endColors[0], lerpVal);
		var col2 = Color.Lerp(m_startColors[1], m_endColors[1], lerpVal);
		var col3 = Color.Lerp(m_startColors[2], m_endColors[2], lerpVal);
		var col4 = Color.Lerp(m_startColors[3], m_endColors[3], lerpVal);

		//Add 8 colors {Top, Bottom} to Mesh
		if (mesh != null) {
			mesh.colors = new Color[] {
				col1, col1,
				col2, col2,
				col3, col3,
				col4, col4};
		}	
	}
}
