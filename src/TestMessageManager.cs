/*
 * Calls Test01 once, when the component starts.
 */
using System;
using Assets.Code.Messages;
using UnityEngine;
using Random = UnityEngine.Random;


public class TestMessageManager : MonoBehaviour
{

    void Start()
    {
        Test01();
    }

    void Test01()
    {

    }

    void Update()
    {
    
    }
}
