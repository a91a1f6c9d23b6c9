/*
 * Draws a 2D polygon on a UI canvas by triangulating vertices2D into a Mesh and passing it to the
 * CanvasRenderer. Start must run first, since it creates the mesh and sets the material. Update
 * redraws whenever vertices2D is set, and setVisiNow(true) also starts a coroutine that redraws at
 * every end of frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIMeshRenderer : MaskableGraphic
{
	public CanvasRenderer CanvasRenderer;
	public Material Material;
	private Mesh mesh;
	Vector3[] newVertices;
	public Vector2[] newUV;
	private int[] newTriangles;
	public Vector2[] vertices2D;
	public Vector2[] oldVer;
	bool drawed;
	bool isVisible;
    void Start()
    {
		raycastTarget = false;
		isVisible = true;
		CanvasRenderer = GetComponent<CanvasRenderer>();
		mesh = new Mesh();
		CanvasRenderer.SetMaterial(Material, null);
	}
    public void setVisiNow(bool okDraw){
    	isVisible = okDraw;
    	if(isVisible && vertices2D != null && vertices2D.Length > 0)
    		StartCoroutine(drawFrame());
    }
    public void doDraw(){
    	if(mesh){
    		mesh.Clear();
    	}
    	// Visible draws move every child Graphic to layer 9, and hidden draws move them back to
    	// layer 0.
    	if(isVisible){
			foreach(Graphic g in this.GetComponentsInChildren<Graphic>()){		
			  g.transform.gameObject.layer = 9;		
			}  
    		Vector3[] v3 = System.Array.ConvertAll(vertices2D, v => (Vector3)v);

		    // The triangulator's index triples point into vertices2D, and v3 keeps the same order,
		    // so the indices can be used directly.
		    int[] indices = new Triangulator(vertices2D).Triangulate();

	        mesh.vertices = v3;
	        mesh.uv = newUV;
	        mesh.triangles = indices;


		    CanvasRenderer.SetMesh(mesh);
		}else{
			foreach(Graphic g in this.GetComponentsInChildren<Graphic>())
		    {
		        g.transform.gameObject.layer = 0;
		    }
		    // Four zero vertices with twelve zero indices make only zero-area triangles, so
		    // nothing shows while a mesh stays assigned.
		    Vector3[] v3 = new Vector3[4];
    		for (int i=0; i<v3.Length; i++) {
			    v3[i] = new Vector3(0,0,0);
		    }

		    int[] indices = new int[12];
		    for (int i = 0; i < indices.Length; i++) {
		       indices[i] = 0;
		    }
		    try{
		        mesh.vertices = v3;
		        mesh.uv = newUV;
		        mesh.triangles = indices;
		        CanvasRenderer.SetMesh(mesh);
		    }catch{

		    }
		}
    }
    IEnumerator drawFrame(){
        doDraw();
        yield return new WaitForEndOfFrame();
        // The coroutine restarts itself, so each call that starts it keeps redrawing every frame
        // from then on.
        StartCoroutine(drawFrame());
    }
    void Update(){
        if(vertices2D != null)
            doDraw();
	}
}
