/*
 * Colours red the first material on Moto's MeshRenderer whose name starts with "No Name"; it does
 * nothing when Moto is unset or no material matches.
 */
using System;
using UnityEngine;

public class MotoColorTest : MonoBehaviour
{
    public GameObject Moto;

    // Use this for initialization
    void Start()
    {
        if (Moto == null) return;

        var col = Color.red;

        var meshRends = Moto.GetComponent<MeshRenderer>();
        // Renderer.materials returns this renderer's own material instances, so the colour change
        // affects only this object.
        var index = Array.FindIndex(meshRends.materials, w => w.name.StartsWith("No Name"));
        if (index >= 0)
        {
            meshRends.materials[index].SetColor("_Color", col);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
