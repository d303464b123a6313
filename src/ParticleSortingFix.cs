/*
 * At start, applies a configured sorting layer and order to this object's particle renderer. Each
 * frame after that, destroys the object once the system has stopped, if selfDestruct is set.
 */
using UnityEngine;

public class ParticleSortingFix : MonoBehaviour {
        
    public bool selfDestruct = true;
    public string layer = "Particles";
	public int layerOrder = -1;
	
	void Start () {

		// An object with this clone name keeps its renderer's own sorting.
		if(gameObject.name != "particleSmokeCardDrop(Clone)")
		{
			particleSystem.renderer.sortingLayerName = layer;
			particleSystem.renderer.sortingOrder = layerOrder;
		}

	}

	//call this to change sorting layer of system
	public void setLayer(string newLayer, int newOrder){
		// The values are only stored here. If this runs after Start, the renderer keeps the layer
		// that Start already applied.
		layer = newLayer;
		layerOrder = newOrder;
	}

	//call this to choose position
	public void activate(Vector3 pos){
		transform.position = pos;


	}
	

	void Update () {

	    if(particleSystem!=null)
	    {
            if (!particleSystem.IsAlive() && selfDestruct)
            {
                Destroy(gameObject);
            }
	    }
		
		
	}
}
