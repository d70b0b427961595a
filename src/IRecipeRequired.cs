/*
 * Contract for a recipe requirement's availability, title and sprite.
 */
using UnityEngine;
public interface IRecipeRequired
{
    bool IsAvailable();
    string GetTitle();
    Sprite GetSprite();
}
