/*
 * Initializes the Upsight SDK on start and sets its logger to verbose output.
 */
using UnityEngine;

public class UpsightInit : MonoBehaviour
{
	//========================================
	// Initialization
	//========================================
    void Start()
    {
        Upsight.init();
		Upsight.setLoggerLevel(UpsightLoggerLevel.UPSLoggerLevelVerbose);
    }
}
