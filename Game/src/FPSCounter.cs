/*
 * Samples the frame rate in an endless coroutine and publishes it through a static property and a
 * colored label.
 */
using UnityEngine;
using System.Collections;

public class FPSCounter : MonoBehaviour {
	
	public UILabel	label;
	public float	frequency	=	0.5f;
	
	public static float FPS { get; protected set; }
	
	void Start () {
		StartCoroutine(FPSCoroutine());
	}
 
 	IEnumerator FPSCoroutine () {
		label.enabled = true;
		
		for(;;){
		    int lastFrameCount = Time.frameCount;
		    float lastTime = Time.realtimeSinceStartup;
		    yield return new WaitForSeconds(frequency);
		    float timeSpan = Time.realtimeSinceStartup - lastTime;
		    int frameCount = Time.frameCount - lastFrameCount;
		 
		    // Frames divided by real seconds; for example, 30 frames in 0.5 s gives 60.
		    FPS = (float)frameCount/timeSpan;
		    
		    label.text = FPS.ToString("F0");
		    // FPS 5 maps to halfway between red and green; Lerp clamps, so 20 or more is full
		    // green.
		    label.color = Color.Lerp(Color.red, Color.green, (FPS+10)/30);
		}
	}

}
