/*
 * Drives a 2D physics car on every physics step. It checks whether each wheel touches the ground
 * or a destructible object, pushes the body along the vector from the thruster to the car, and
 * burns fuel or turbo while doing so. It also applies player torque and, in the air, turns the
 * body back toward upright. The public input methods only set dir, torqueDir and isTurboEnabled,
 * which FixedUpdate reads on the next step. A low-speed watchdog coroutine ends the run through
 * the LevelController. firstStart holds back both the watchdog and rotation until gas or turbo is
 * first pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarControll : MonoBehaviour
{
    [Space(15), Header("Torque")]
    public float torqueForceCoef = 2f;
    public float torqueForceAirCoef = 0.7f;
    public bool isTurboEnabled = false;

    [Space(15), Header("Turbo")]
    public float turboAccelaration = 20f;
    public float turboMaxSpeed = 20f;

    [Space(5f)]
    public float maxTurbo = 20f;
    public float turboBurnRate = 1f;

    [Space(15), Header("Speed")]
    public float maxSpeed = 3000f;
    public float accelerationRate = 1000f;
    public float decelerationRate = 800f;

    [Space(15), Header("Fuel Settings")]
    public float maxFuel = 20f;
    public float fuelBurnRate = 1f;
    public float fuelBurnRateNoGasCoef = 0.2f;

    [Space(15), Header("Stabilization")]
    public float stability = 0.016f;
    public float stabilitySpeed = 250f;

    [Space(15), Header("Wheels")]
    public GameObject backWheel;
    public GameObject frontWheel;
    public GameObject midWheel;

    public WheelJoint2D backWheelJoint2D;
    public WheelJoint2D frontWheelJoint2D;
    public float slopeHelperCoef;

    [Space(15), Header("Center of Mass")]
    public Transform centerOfMass;
    public float carMass;

    public GameObject torqueOnTopCircle;
    public float torqueOnTopCircleSize;

    public float curentTurbo;
    [Space(5)]
    public GameObject thruster;
    public GameObject thrusterCircle;
    public float thrusterCircleSize;
    public float curentFuel;

    [Space(15), Header("Dust Particles")]
    public ParticleSystem dustParticlesBack;
    public ParticleSystem dustParticleFront;

    [Space(15), Header("Others")]
    public float dir;
    /// <summary>
    /// Rotation input: 1 from RotateBackward, -1 from RotateForward and 0 on release. Self-righting
    /// only runs while it is 0.
    /// </summary>
    public float torqueDir;

    //Damage deal
    [Space(15), Header("Zombies Hit")]
    public int zombiesHit = 0;
    public int zombiesGunHit = 0;

    [Space(15), Header("Slow koef.")]
    public float slowCoef;

    //Controlls
    [Space(15), Header("Level Controller")]
    public LevelController levelController;

    [Space(15), Header("Thruster particle system")]
    public ParticleSystem thrusterPS;

    [Space(15), Header("Cars rigidbody")]
    public Rigidbody2D _rigidbody2D;

    //Audio
    [Space(15), Header("Cars rigidbody")]
    public AudioSource motorAudioSource;
    public AudioSource turboAudioSource;

    Vector3 direction;
    float thrustPowerCoef;
    public bool isEnoughTurbo;
    bool isEnoughFuel;

    bool backWheelGrounded;
    bool frontWheelGrounded;

    float wheelSize;
    float carAngle;

    bool canActivateTurboInAir;
    float torqueForce;

    LayerMask groundLayerID;
    LayerMask destObjLayerID;

    float fuelBurnRateNoGas;

    bool isSlowSpeedCorRunning;

    bool firstStart;
    bool resultScreenOn;

    Vector2 forceOnCar;
    void Start()
    {
        UnlockBrakes();

        // NameToLayer gives a layer index, and shifting 1 by it turns that index into the bitmask
        // the overlap queries expect. For example, layer 8 becomes 256.
        groundLayerID = 1 << LayerMask.NameToLayer("Ground");
        destObjLayerID = 1 << LayerMask.NameToLayer("Dest_Obj");

        print(groundLayerID);

        _rigidbody2D = GetComponent<Rigidbody2D>();
        // Replaces the automatically computed centre of mass with the local position of the placed
        // marker.
        _rigidbody2D.centerOfMass = centerOfMass.transform.localPosition;

        // Thrust points from the thruster toward the car's origin. It is recomputed before each
        // push so it follows the car's rotation.
        direction = transform.position - thruster.transform.position;

        curentFuel = maxFuel;
        curentTurbo = maxTurbo;
        isEnoughFuel = true;


        CircleCollider2D backWheelCC2D = backWheel.GetComponent<CircleCollider2D>();
        CircleCollider2D midWheelCC2D = null;
        if (midWheel != null)
        {
            midWheelCC2D = midWheel.GetComponent<CircleCollider2D>();
        }
        CircleCollider2D frontWheelCC2D = frontWheel.GetComponent<CircleCollider2D>();

        tk2dSprite backWheelTk2dSprite = backWheel.GetComponent<tk2dSprite>();
        // Every wheel collider gets half the width of the back wheel sprite's bounds as its
        // radius. FixedUpdate reuses that value as the ground-probe radius.
        Bounds bounds = backWheelTk2dSprite.GetBounds();
        float rad = bounds.size.x / 2;

        frontWheelCC2D.radius = backWheelCC2D.radius = wheelSize = rad;


        if (midWheel != null)
        {
            midWheelCC2D.radius = rad;
        }

        // Burn rate while coasting. For example, 1 × 0.2 gives 0.2 fuel per second.
        fuelBurnRateNoGas = fuelBurnRate * fuelBurnRateNoGasCoef;

        firstStart = true;
        carMass = _rigidbody2D.mass;
        resultScreenOn = false;
    }

    void FixedUpdate()
    {
        // A wheel counts as grounded if a circle of wheel radius at its centre overlaps the Ground
        // layer. Failing that, an overlap with the Dest_Obj layer also counts.
        backWheelGrounded = Physics2D.OverlapCircle(backWheel.transform.position, wheelSize, groundLayerID);
        frontWheelGrounded = Physics2D.OverlapCircle(frontWheel.transform.position, wheelSize, groundLayerID);

        if (!backWheelGrounded)
        {
            backWheelGrounded = Physics2D.OverlapCircle(backWheel.transform.position, wheelSize, destObjLayerID);
        }

        if(!frontWheelGrounded)
        {
            frontWheelGrounded = Physics2D.OverlapCircle(frontWheel.transform.position, wheelSize, destObjLayerID);
        }

        // eulerAngles reports z in the range 0 to 360, which the air-turbo angle test below relies
        // on.
        carAngle = transform.rotation.eulerAngles.z;

        if(GameProperties.isSoundsEnabled)
        {
            if (backWheelGrounded)
            {
                if(isEnoughFuel)
                {
                    if (!motorAudioSource.isPlaying)
                    {
                        motorAudioSource.Play();
                    }

                    // Engine pitch follows speed. With maxSpeed 3000 and speed 1500 the raw value
                    // is 0.35, which is clamped up to 0.45. The 1.1 ceiling is only reached above
                    // about 1.57 × maxSpeed.
                    float t = 0.7f * _rigidbody2D.velocity.magnitude / maxSpeed;
                    motorAudioSource.pitch = Mathf.Clamp(t, 0.45f, 1.1f);
                }
                else
                {
                    motorAudioSource.Stop();
                }
            }
        }
        else
        {
            if(motorAudioSource.isPlaying)
            {
                motorAudioSource.Stop();
            }
        }

        if(!resultScreenOn)
        {
            // The isSlowSpeedCorRunning flag keeps the watchdog from being restarted on every step
            // while the car stays slow.
            if (_rigidbody2D.velocity.magnitude < 2f && !firstStart && !isSlowSpeedCorRunning)
            {
                StartCoroutine(WaitSlowSpeed(_rigidbody2D, 2f));
            }
            else if (_rigidbody2D.velocity.magnitude >= 2f && !firstStart && isSlowSpeedCorRunning)
            {
                // Speeding back up cancels the watchdog. StopAllCoroutines also ends any SlowSpeed
                // countdown it has already started.
                isSlowSpeedCorRunning = false;
                StopAllCoroutines();
                levelController.levelUIController.HideTooSlowText();
            }
        }

        //Moving Forward
        if (dir == 1 && isEnoughFuel == true)
        {
            UseFuel(fuelBurnRate);

            // Gas burns fuel even in the air, but force is only added while at least one wheel has
            // contact.
            if (backWheelGrounded || frontWheelGrounded)
            {
                // When the z rotation is between 20 and 91 degrees, the push gets an extra
                // slopeHelperCoef × |sin(0.40142572)|, which is about 0.39 × slopeHelperCoef.
                if (transform.localRotation.eulerAngles.z > 20f)
                {
                    if (transform.localRotation.eulerAngles.z < 91f)
                    {
                        direction = transform.position - thruster.transform.position;
                        
                        if (_rigidbody2D.velocity.magnitude < maxSpeed)
                        {
                            // Multiplying by mass makes accelerationRate act as an acceleration
                            // whatever the car weighs. Force is only added below maxSpeed, so the
                            // car is not pushed past it.
                            forceOnCar = direction.normalized * (accelerationRate + (slopeHelperCoef * GetSin(0.40142572f))) * _rigidbody2D.mass;
                            _rigidbody2D.AddForce(forceOnCar);
                        }
                    }
                    else
                    {
                        direction = transform.position - thruster.transform.position;

                        if (_rigidbody2D.velocity.magnitude < maxSpeed)
                        {
                            forceOnCar = direction.normalized * accelerationRate * _rigidbody2D.mass;
                            _rigidbody2D.AddForce(forceOnCar);
                        }
                    }
                }
                else
                {
                    direction = transform.position - thruster.transform.position;

                    if (_rigidbody2D.velocity.magnitude < maxSpeed)
                    {
                        forceOnCar = direction.normalized * accelerationRate * _rigidbody2D.mass;
                        _rigidbody2D.AddForce(forceOnCar);
                    }
                }
            }
        }
        else if(isTurboEnabled == true && isEnoughTurbo == true)
        {
            UseTurbo();

            if (GameProperties.isSoundsEnabled && !turboAudioSource.isPlaying)
            {
                turboAudioSource.Play();
            }

            direction = transform.position - thruster.transform.position;

            if (backWheelGrounded || frontWheelGrounded)
            {
                if (_rigidbody2D.velocity.magnitude < turboMaxSpeed)
                {
                    _rigidbody2D.AddForce(direction.normalized * turboAccelaration * _rigidbody2D.mass);
                }

            }
            else
            {
                // In the air, turbo pushes freely when carAngle is below 45 or above 135 degrees.
                // Between those angles it only fires if the thruster probe circle touches ground,
                // so at 90 degrees with a clear thruster nothing is added.
                if (carAngle < 45f || carAngle > 135f)
                {
                    if (_rigidbody2D.velocity.magnitude < turboMaxSpeed)
                    {
                        _rigidbody2D.AddForce(direction.normalized * turboAccelaration * _rigidbody2D.mass);
                    }
                }
                else
                {
                    canActivateTurboInAir = Physics2D.OverlapCircle(thrusterCircle.transform.position, thrusterCircleSize, groundLayerID);
                    if (canActivateTurboInAir)
                    {
                        if (_rigidbody2D.velocity.magnitude < turboMaxSpeed)
                        {
                            _rigidbody2D.AddForce(direction.normalized * turboAccelaration * _rigidbody2D.mass);
                        }

                    }
                }
            }
        }
        else
        {
            if (turboAudioSource.isPlaying)
            {
                turboAudioSource.Stop();
            }
        }

        if (isTurboEnabled == true && isEnoughTurbo == false)
        {
            levelController.levelUIController.ShowOutOfTurboText();
            if (turboAudioSource.isPlaying)
            {
                turboAudioSource.Stop();
            }
        }

        // With gas released and fuel left, a grounded car faster than 1.5 still burns the reduced
        // rate. Each grounded step also multiplies velocity by 0.985, so at the default 50 steps
        // per second, speed falls to about 47% after one second.
        if (dir == 0 && isEnoughFuel == true)
        {
            if (_rigidbody2D.velocity.magnitude > 1.5)
            {
                if (backWheelGrounded || frontWheelGrounded)
                {
                    UseFuel(fuelBurnRateNoGas);
                }
            }

            if(_rigidbody2D.velocity.magnitude > 0.0f)
            {
                if (backWheelGrounded || frontWheelGrounded)
                {
                    _rigidbody2D.velocity *= 0.985f;
                }
            }
        }

        // Keeping the gas held with an empty tank shows the out-of-fuel message on every step.
        if (dir == 1 && isEnoughFuel == false)
        {
            levelController.levelUIController.ShowOutOfFuelText();
        }

        // Torque input first zeroes the current spin, so each step starts from rest plus one
        // torqueForceCoef push. It needs either fuel or turbo left.
        if (torqueDir == 1f)
        {
            if (isEnoughTurbo == true || isEnoughFuel == true)
            {
                _rigidbody2D.angularVelocity = 0f;
                _rigidbody2D.AddTorque(torqueForceCoef, ForceMode2D.Force);
            }
        }
        else if (torqueDir == -1f)
        {
            if (isEnoughTurbo == true || isEnoughFuel == true)
            {
                _rigidbody2D.angularVelocity = 0f;
                _rigidbody2D.AddTorque(-torqueForceCoef, ForceMode2D.Force);
            }
        }

        //Stability
        if (backWheelGrounded == false && frontWheelGrounded == false && isTurboEnabled == false && torqueDir == 0)
        {
            if (Physics2D.OverlapCircle(torqueOnTopCircle.transform.position, torqueOnTopCircleSize, groundLayerID))
            {
                return;
            }

            // Predicts the up vector after a turn of angularVelocity × Rad2Deg × stability. Its
            // cross product with world up lies along z, and the sign of z gives the direction to
            // turn back.
            Vector3 upAfter = Quaternion.AngleAxis(_rigidbody2D.angularVelocity * Mathf.Rad2Deg * stability, Vector3.forward) * transform.up;
            Vector3 crossAfter = Vector3.Cross(upAfter, Vector3.up);

            Vector3 forwardProjectedAfter = Vector3.Project(crossAfter, transform.forward);

            // The |sin| of the current tilt fades the torque toward zero near 0 and 180 degrees.
            _rigidbody2D.AddTorque(forwardProjectedAfter.z * stabilitySpeed * GetSin(transform.localRotation.eulerAngles.z * Mathf.Deg2Rad));
        }
    }

    /// <summary>
    /// Adds frame time while the body stays below 2. After sec seconds it starts SlowSpeed and
    /// exits, giving 2 s with the warning if fuel or turbo remains and 1 s otherwise. If speed
    /// recovers first, the loop just ends, and FixedUpdate then clears the flag.
    /// </summary>
    IEnumerator WaitSlowSpeed(Rigidbody2D rb, float sec)
    {
        float time = 0f;
        isSlowSpeedCorRunning = true;

        while (rb.velocity.magnitude < 2f)
        {
            time += Time.deltaTime;

            if (time > sec)
            {
                float slowTime = 1f;
                if(isEnoughFuel || isEnoughTurbo)
                {
                    slowTime = 2f;
                    levelController.levelUIController.ShowTooSlowText();
                }

                StartCoroutine(SlowSpeed(slowTime));
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Shows the result screen and then locks the wheels through the level's car reference.
    /// </summary>
    IEnumerator SlowSpeed(float sec)
    {
        yield return new WaitForSeconds(sec);
        levelController.CallResultScreen();
        levelController.carController.ApplyBrakes();
    }

    /// <summary>
    /// Called once a result screen is up. resultScreenOn stops FixedUpdate from starting or
    /// cancelling the watchdog, and every coroutine on this component is stopped.
    /// </summary>
    public void StopSlowCoroutine()
    {
        resultScreenOn = true;
        StopAllCoroutines();
    }

    /// <summary>
    /// Fuel is subtracted while it is at or above zero, so the final step can leave it slightly
    /// negative. The next call then marks the tank empty and sets it to 0. For example, 0.01 left
    /// at 1/s with a 0.02 s step gives -0.01, and the following call empties it.
    /// </summary>
    void UseFuel(float burnRate)
    {
        if (curentFuel >= 0f)
        {
            curentFuel -= (burnRate * Time.deltaTime);
        }
        else
        {
            isEnoughFuel = false;
            curentFuel = 0;
        }
    }

    /// <summary>
    /// Works like UseFuel. When turbo runs out it also clears and stops the thruster particles.
    /// </summary>
    void UseTurbo()
    {
        if (curentTurbo >= 0f)
        {
            curentTurbo -= (turboBurnRate * Time.deltaTime);
        }
        else
        {
            if (thrusterPS.isPlaying)
            {
                thrusterPS.Clear();
                thrusterPS.Stop();
            }

            isEnoughTurbo = false;
            curentTurbo = 0;
        }
    }

    /// <summary>
    /// Braking uses the wheel joints' motors: with the motors off the wheels turn freely, and
    /// ApplyBrakes turns them back on.
    /// </summary>
    public void UnlockBrakes()
    {
        backWheelJoint2D.useMotor = false;
        frontWheelJoint2D.useMotor = false;
    }

    public void ApplyBrakes()
    {
        backWheelJoint2D.useMotor = true;
        frontWheelJoint2D.useMotor = true;
    }

    float GetCos(float angle)
    {
        return Mathf.Abs(Mathf.Cos(angle));
    }

    float GetSin(float angle)
    {
        return Mathf.Abs(Mathf.Sin(angle));
    }

    /// <summary>
    /// The first gas press clears firstStart, which arms the slowness watchdog and allows rotation.
    /// </summary>
    public void MoveForward()
    {
        if (firstStart)
        {
            firstStart = false;
        }

        dir = 1;
    }

    public void OnGasKeyUp()
    {
        dir = 0;

        if (thrusterPS.isPlaying)
        {
            thrusterPS.Clear();
            thrusterPS.Stop();
        }
    }

    public void RotateForward()
    {
        if (firstStart)
        {
            return;
        }
        torqueDir = -1;
    }

    public void RotateBackward()
    {
        if (firstStart)
        {
            return;
        }
        torqueDir = 1;
    }

    public void OnTorqueKeyUp()
    {
        torqueDir = 0;
    }

    /// <summary>
    /// When turbo remains, each press clears and stops any running thruster effect, then plays it
    /// again from the start.
    /// </summary>
    public void TurboPressed()
    {
        if (firstStart)
        {
            firstStart = false;
        }

        isTurboEnabled = true;
        if (isEnoughTurbo == true)
        {
            if (thrusterPS.isPlaying)
            {
                thrusterPS.Clear();
                thrusterPS.Stop();
            }

            if (!thrusterPS.isPlaying)
            {
                thrusterPS.Play();
            }
        }
    }

    public void OnTurboKeyUp()
    {
        isTurboEnabled = false;
        if (thrusterPS.isPlaying)
        {
            thrusterPS.Clear();
            thrusterPS.Stop();
        }
    }
}
