/*
 * Holds a star particle system and fade settings; Start and Update do nothing.
 */
using UnityEngine;

public class StarsFading : MonoBehaviour
{
    public ParticleSystem stars;

    int lastTime;
    int actualTime;
    int increaseStarsRatio = 5;
    int decreaseStarsRatio = 20;
    int MaxStars = 400;

    void Start()
    {
    }

    void Update()
    {
        
    }
}
