/*
 * Runs the power meter, a value from 0 to 1 that drains while the power is used and refills
 * otherwise. Starting or ending the power calls show or hide on each PowerActivator found in
 * Start, so ones created later or inactive then are left out. The effect's invert flag follows the
 * power state every frame.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class PowerManager : MonoBehaviour {
    public MainEffect powerEffect;

    public float powerDuration = 5;
    public float powerResetDuration = 10;

    private bool usingPower;

    private float power;

    private PowerActivator[] powerActivators;
    
    public AudioSource powerSound;
    public float powerButtonDelay = 2;
    public float powerSoundFadeSmooth = 1.05f;

    private float powerButtonTime = Mathf.NegativeInfinity;

    void Start(){
        powerActivators = FindObjectsOfType<PowerActivator>();
        power = 1;
    }

	void Update ()
    {
        powerEffect.invert = usingPower;

        if (usingPower)
        {
            // A full meter lasts powerDuration seconds and refills over powerResetDuration: with 5
            // and 10, it empties in 5 s and a drained meter passes 0.15 after 1.5 s.
            power -= Time.deltaTime * (1.0f / powerDuration);
            if(power < 0){
                endPower();
            }
        }
        else
        {
            power += Time.deltaTime * (1.0f / powerResetDuration);

            // Dividing every frame fades the sound out, faster at higher frame rates.
            powerSound.volume /= powerSoundFadeSmooth;
        }

        power = Mathf.Clamp(power, 0, 1);
        
        if(Input.GetButtonDown("Power") && (usingPower || power > 0.15f)) 
        {   
            // Starting needs power above 0.15 and powerButtonDelay unscaled seconds since the last
            // start; ending is allowed at any time.
            if (usingPower || Time.unscaledTime > powerButtonTime + powerButtonDelay)
            {
                if (!Game.game.isLockControls())
                {
                    usePower();

                    if (usingPower)
                    {
                        powerButtonTime = Time.unscaledTime;
                    }
                }
            }
        }
    }

    void usePower()
    {
        if (usingPower)
        {
            endPower();
            return;
        }

        usingPower = true;
        powerSound.Play();
        powerSound.volume = 1;

        foreach (PowerActivator activator in powerActivators)
        {
            activator.show();
        }
    }

    void endPower()
    {
        foreach (PowerActivator activator in powerActivators)
        {
            activator.hide();
        }

        usingPower = false;
    }

    public bool isUsingPower(){
        return usingPower;
    }

    public float getPower(){
        return power;
    }
}
