/*
 * A sprite marker that is set fully opaque at Start and plays its optional start and idle
 * particles when activated.
 */
using DG.Tweening;
using UnityEngine;

public class PerfectPoint : MonoBehaviour {
    public GameObject startParticle;
    public GameObject idleParticle;
    public GameObject endParticle;

    // Use this for initialization
    void Start() {
        setAlpha(1);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void setAlpha(float alpha) {
        // Color is a struct, so the changed copy must be assigned back.
        Color color = GetComponent<SpriteRenderer>().color;
        color.a = alpha;
        GetComponent<SpriteRenderer>().color = color;

    }

    public void activate() {
        gameObject.SetActive(true);
        // A particle object that is set but has no ParticleSystem throws here.
        if (startParticle != null) {
            startParticle.GetComponent<ParticleSystem>().Play();
        }
        if(idleParticle!=null) 
            idleParticle.GetComponent<ParticleSystem>().Play();
    }

    public void deActivate() {
    }
}
