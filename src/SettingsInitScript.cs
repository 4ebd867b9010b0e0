/*
 * Start and Awake are empty, so this component does nothing.
 */
using UnityEngine;

public class SettingsInitScript : MonoBehaviour
{
    void Start()
    {
    }

    void Awake()
    {
    }
}
