/*
 * Bundles a level's map, unit and level-definition text assets.
 */
using UnityEngine;

public class MELevelData
{
    public TextAsset mapData;
    public TextAsset unitDefinition;
    public TextAsset levelDefinition;
}
