/*
 * Moves this object's local position along a random closed spline around its starting point,
 * scaled by shakeAmount, either once for shakeTime seconds or repeatedly. The static DoShake
 * overloads add or reuse the component and start it, skipping targets already shaking; the
 * instance DoShake builds a new spline and resets the timers, and Update restores the original
 * position and disables the component when a non-looping shake ends.
 */
using UnityEngine;
public class Shake : MonoBehaviour
{
	CatmullRomSplines shakeSpline;
	
	Vector3 orginalPosition;
	public float shakeAmount;
	float totalElapsedShakeTime;
	float elapsedShakeTime;
	public float shakeTime = 1f;
	public float speed = 1f;
	public Space shakeSpace;
	Vector3 shakeVec;
	bool isLooping = false;
 
	/// <summary>
	/// Twenty random points in the unit cube, plus a last point equal to minus their sum, so all
	/// the points add up to zero.
	/// </summary>
	private void createShakeSpline ()
	{
				Vector3 total = Vector3.zero;
				shakeSpline = new CatmullRomSplines ();
				for (int i =0; i<20; i++) {
						float x = Random.Range (-1.0f, 1.0f);
						float y = Random.Range (-1.0f, 1.0f);
						float z = Random.Range (-1.0f, 1.0f);
						Vector3 v = new Vector3 (x, y, z);
						total = total + v;
						shakeSpline.AddPoint (v);
				}
				shakeSpline.AddPoint (-total);
	}
	
	void Start ()
	{
		if (shakeSpline == null) {
						createShakeSpline ();
				}
		orginalPosition = transform.localPosition;
	}
 
	void Update ()
	{
		// The 0.1 floor keeps normalizedTime from dividing by zero or by a tiny value.
		shakeTime = Mathf.Max (shakeTime, 0.1f);
 
		elapsedShakeTime += Time.deltaTime * speed;
		totalElapsedShakeTime += Time.deltaTime;
		if (totalElapsedShakeTime > shakeTime) {
			if (isLooping == false) {
				transform.localPosition = orginalPosition;
				enabled = false;
				return;
			}
			
			totalElapsedShakeTime = 0;
		}
		// elapsedShakeTime advances at speed and wraps to 0 past shakeTime, so normalizedTime
		// stays within 0 to 1.
		if (elapsedShakeTime > shakeTime) {
			elapsedShakeTime = 0;
		}
 
		float normalizedTime = elapsedShakeTime / shakeTime;
		shakeSpline.GetInterpolatedPoint (normalizedTime, out shakeVec);
		shakeVec.x = shakeVec.x * shakeAmount;
		shakeVec.y = shakeVec.y * shakeAmount;
		shakeVec.z = shakeVec.z * shakeAmount;
		transform.localPosition =  orginalPosition+shakeVec;
	}
	public void DoShake (float amount, float speed, float time, bool isLooping, Vector3 shakeVec)
	{
				this.createShakeSpline ();
		
		this.enabled = true;
		this.shakeAmount = amount;
				this.shakeVec = shakeVec;
		// Speed is multiplied by time so one pass over the spline takes 1/speed seconds: time 2
		// and speed 1 advance 2 units per second against a 2-unit pass, so a non-looping shake
		// makes two passes.
		this.speed = speed * time;
		this.shakeTime = time;
		this.isLooping = isLooping;
		orginalPosition = transform.localPosition;
		elapsedShakeTime = 0;
		totalElapsedShakeTime = 0;
	}
 
 
 
	
	public static void DoShake (GameObject target, float amount, float speed, float time, bool isLooping, Vector3 shakeVec)
	{
		
		Shake shk=target.GetComponent<Shake> ();
		if (shk != null && shk.enabled == true) {
						return;
				}
		
		if (shk == null) {
			shk = target.AddComponent<Shake> ();
		}
 
		shk.DoShake (amount, speed, time, isLooping, shakeVec);
	}
 
	public static void DoShake (Component target, float amount, float speed, float time, bool isLooping, Vector3 shakeVec)
	{
		
		Shake shk=target.GetComponent<Shake> ();
				if (shk != null && shk.enabled == true) {
						return;
				}
		
		
		if (shk == null) {
			shk = target.gameObject.AddComponent<Shake> ();
		}
		
		shk.DoShake (amount, speed, time, isLooping, shakeVec);
	}
 
}
