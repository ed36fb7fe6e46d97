/*
 * Gives the attached renderer one randomly chosen material from skins at start.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomMaterial : MonoBehaviour
{
    public Material[] skins;

    public virtual void Start()
    {
        if (renderer)
            renderer.material = skins[UnityEngine.Random.Range(0, skins.Length)];
    }
}
