/*
 * A Citizen that, every two seconds unless panicking, may swap between human and dog forms through
 * SetDog and SetHuman. It retags itself after base Start so the Sniper can tell it apart.
 */
using UnityEngine;
using System.Collections;

public class ShapeShifter : Citizen
{
    public float intelligence;
    float chanceToShift;
    /// <summary>
    /// Starts at 10, so the overdue check measures from that moment.
    /// </summary>
    float lastShiftTime = 10;

    protected override void Start()
    {
        base.Start();
        transform.tag = "ShapeShifter";
        StartCoroutine(TryShift());
    }

    IEnumerator TryShift()
    {
        while (true)
        {
            yield return new WaitForSeconds(2f);

            if (curCitizenState != CitizenState.Panic)
            {
                // Casts toward the main camera. If something else is hit first the chance is 65,
                // and a clear view gives 10; with no hit, the previous value stays.
                var ray = new Ray(transform.position, Camera.main.transform.position - transform.position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 1000))
                {
                    if (hit.transform != Camera.main.transform)
                    {
                        chanceToShift = 65f;
                    }
                    else
                    {
                        chanceToShift = 10f;
                    }
                }

                // After more than intelligence*2 seconds without a shift, the chance rises to 80,
                // for example after 6 s at level 3.
                if (Time.time - lastShiftTime > intelligence * 2)
                {
                    chanceToShift = 80f;
                }

                // Range yields 0 to 99, so a chance of 65 shifts on 66 of 100 draws.
                int chance = Random.Range(0, 100);
                if (chance <= chanceToShift)
                {
                    ShapeShift();
                }
            }
        }
    }

    public void ShapeShift()
    {
        lastShiftTime = Time.time;
        switch (curCitizenType)
        {
            case CitizenType.Human:
                curCitizenType = CitizenType.Dog;
                SetDog();
                break;

            case CitizenType.Dog:
                curCitizenType = CitizenType.Human;
                SetHuman();
                break;
        }
    }
}
