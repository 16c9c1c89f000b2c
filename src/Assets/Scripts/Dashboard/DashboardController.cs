/*
 * Turns three dashboard needles about Z each frame from the car's fuel, turbo and Rigidbody2D
 * speed, and blinks the fuel icon when fuel is low. SetUpDashboard must run first: it caches the
 * car components, derives degrees per unit for each needle and parks the needles.
 */
using UnityEngine;

public class DashboardController : MonoBehaviour {

    [Header("Car")]
    public GameObject car;

    [Space(15), Header("Dashboard")]
    public GameObject fuelHand;
    public GameObject speedHand;
    public GameObject turboHand;
	private float fuelHandRightTilt = -66f; //for default value0
	private float fuelHandLeftTilt = 66f; //max value

	private float turboHandRightTilt = -71.5f; //for default value0
	private float turboHandLeftTilt = 71.5f; //max value

	private float speedHandRightTilt = -79f; //for default value0
	private float speedHandLeftTilt = 79f; //max value

    public tk2dSprite fuelIcon;

    private CarControll carController;
    private Rigidbody2D carsRigidBody2D;

    private float maxFuel;
    private float currentFuel;
    private float fuelHandActualTilt;
    private float fuelAmmontPerUnit;

    float maxTurbo;
    float currentTurbo;
    private float turboHandActualTilt;
    private float turboAmmontPerUnit;

    float carSpeed;
    float speedHandActualTilt;

    float fuelLevelToBlink;
    bool isRed;

    /// <summary>
    /// Fuel and turbo needles get the tilt computed on the previous frame, so they trail their
    /// values by one frame; speed is computed before it is applied.
    /// </summary>
    void Update () {
        fuelHand.transform.rotation = Quaternion.Euler(0f, 0f, fuelHandActualTilt);
        currentFuel = carController.curentFuel;
        // With maxFuel 100 each unit is 1.32 degrees: a full tank gives 66 - 132 = -66, an empty
        // one gives 66.
        fuelHandActualTilt = fuelHandLeftTilt - (currentFuel * fuelAmmontPerUnit);

        turboHand.transform.rotation = Quaternion.Euler(0f, 0f, turboHandActualTilt);
        currentTurbo = carController.curentTurbo;
        turboHandActualTilt = turboHandLeftTilt - (currentTurbo * turboAmmontPerUnit);

        carSpeed = carsRigidBody2D.velocity.magnitude * Utils.msToKmhConst;
        // One degree per unit of carSpeed down from 79, clamped to ±79, so a speed of 100 gives
        // -21 and anything above 158 stays at -79.
        speedHandActualTilt = Mathf.Clamp(speedHandLeftTilt - carSpeed, speedHandRightTilt, speedHandLeftTilt);
        speedHand.transform.rotation = Quaternion.Euler(0f, 0f, speedHandActualTilt);

		if(currentFuel <= fuelLevelToBlink )
		{
			BlinkFuel();
		}
    }

    public void SetUpDashboard()
    {
        carController = car.GetComponent<CarControll>();
        carsRigidBody2D = car.GetComponent<Rigidbody2D>();

        maxFuel = carController.maxFuel;
        currentFuel = maxFuel;
		if(currentFuel == 0f)
		{
			fuelAmmontPerUnit = 0f;
		}
		else
		{
			// Spreads the 132-degree sweep over the fuel range; a zero maximum keeps the rate at
			// 0, which avoids dividing by zero and holds the needle at 66.
			fuelAmmontPerUnit = (Mathf.Abs(fuelHandRightTilt) + Mathf.Abs(fuelHandLeftTilt)) / maxFuel;
		}
        fuelHandActualTilt = fuelHandRightTilt;
        fuelHand.transform.rotation = Quaternion.Euler(0f, 0f, fuelHandActualTilt);

        maxTurbo = carController.maxTurbo;
        currentTurbo = maxTurbo;
		if(currentTurbo == 0f)
		{
			turboAmmontPerUnit = 0f;
		}
		else
		{
			turboAmmontPerUnit = (Mathf.Abs(turboHandRightTilt) + Mathf.Abs(turboHandLeftTilt)) / maxTurbo;
		}

        turboHandActualTilt = turboHandRightTilt;
        turboHand.transform.rotation = Quaternion.Euler(0f, 0f, turboHandActualTilt);

        speedHand.transform.rotation = Quaternion.Euler(0, 0, speedHandLeftTilt);

		// With maxFuel 100, blinking starts once fuel is 25 or less.
		fuelLevelToBlink = 0.25f * maxFuel;
    }

	private void BlinkFuel()
	{
		if (LeanTween.isTweening(fuelIcon.gameObject)) {
		} else {
			// Starts a tween only when none is running on the icon. Each half-second ping-pong
			// repeat fires the callback, which toggles the tint. Because isRed starts false, the
			// first repeat sets white and the next sets red.
			LeanTween.value(fuelIcon.gameObject, 0f, 1f, 0.5f).setRecursive(true).setLoopPingPong(10000).setOnCompleteOnRepeat(true).setOnComplete (() => {
				if(isRed)
				{
					fuelIcon.color = new Color32 (193, 31, 20, 255);
					isRed = false;
				}
				else
				{
					fuelIcon.color = Color.white;
					isRed = true;
				}              
			});
		}
    }
}
