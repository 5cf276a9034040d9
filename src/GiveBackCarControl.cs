/*
 * When the player's car finishes the race, hands piloting back to the player and restores
 * automatic gearing if the drivetrain was automatic at start.
 */
using UnityEngine;
using IRDS.AI;

[RequireComponent(typeof(IRDSCarControllerAI))]
public class GiveBackCarControl : MonoBehaviour
{
    IRDSCarControllerAI AI;
    private bool isAutomatic;

    void Awake()
    {
        AI = GetComponent<IRDSCarControllerAI>();
        // Subscribing in Awake attaches the handler before any Start runs.
        AI.onRaceEnd += OnRaceEnd;
    }

    void Start()
    {
        if (AI.GetCarInputs().Drivetrain.GetAutomatic())
            isAutomatic = true;
    }
    void OnDestroy()
    {
        AI.onRaceEnd -= OnRaceEnd;
    }

    void OnRaceEnd()
    {
        if (AI.IsPlayer)
        {
            AI.GetCarInputs().SetCarPilot(true);

            if (isAutomatic)
            {
                AI.GetCarInputs().Drivetrain.SetAutomatic(true);
            }

            Debug.Log("OnRaceEnd, giving control back to player");
        }
    }
}
