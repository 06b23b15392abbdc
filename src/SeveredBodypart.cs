/*
 * Throws a pooled body part upward each time it is enabled, pulled down by doubled gravity. It
 * bounces off a fixed height and tumbles about its local X axis. After two seconds it goes back to
 * the pool. SetSeverDirection adds a push scaled by 150.
 */
using UnityEngine;

public class SeveredBodypart : MonoBehaviour
{
	Vector3 _vel;

	float aliveTime;
	const float ALIVE_TIME 				= 2f;
	const float INITIAL_UPWARD_VEL 		= 12f;
	const float WEIGHT_MOD				= 2f;
	const float ROTATIONAL_RATE	 		= 90f;
	const float BOUNCE_ENERGY_LOSS 		= 0.5f;
	const float HEIGHT_OFF_GROUND 		= 0.5f;
	const float HORIZONTAL_SPEED 		= 150f;

	void OnEnable() 
	{
		_vel = Vector3.up * INITIAL_UPWARD_VEL;
		aliveTime = ALIVE_TIME;
	}
	
	void Update () 
	{
		UpdateMovement();
		UpdateAliveTime();
	}

	void UpdateMovement () 
	{
		_vel += Physics.gravity * Time.deltaTime * WEIGHT_MOD;

		// Tests the next frame's position, so the bounce happens before the part sinks below the
		// floor height.
		if((transform.position + _vel * Time.deltaTime).y < HEIGHT_OFF_GROUND)
		{
			// Reverses and halves vertical speed: landing at -10 gives 5 upward.
			_vel.y = -_vel.y * BOUNCE_ENERGY_LOSS;
		}

		transform.position = transform.position + _vel * Time.deltaTime;
		transform.Rotate(new Vector3(ROTATIONAL_RATE * Time.deltaTime,0,0));
	}

	void UpdateAliveTime () 
	{
		
		aliveTime -= Time.deltaTime;
		
		if(aliveTime > 0f) 
			return;
		
		PrepopulatedObjectPool.Instance.disposeOfObject(gameObject);
		
		// Resets velocity for reuse, though OnEnable also sets it.
		_vel = Vector3.up * INITIAL_UPWARD_VEL;
		
	}

	public void SetSeverDirection(Vector3 dir) 
	{
		_vel += dir * HORIZONTAL_SPEED;
	}
}
