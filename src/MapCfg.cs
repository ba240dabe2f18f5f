/*
 * Scriptable asset that gathers one map's settings: mapSize and townVect, the leader, student,
 * soldier, guide and building objects it references, the grid material, four densities, min/max
 * count pairs and six colours for day, dawn, dusk and three kinds of night.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 地图配置
/// </summary>
public class MapCfg : ScriptableObject
{
    public int mapSize;
    public float townVect;
    public PlayerController leader;
    public List<StudentController> students;
    public List<StudentController> soldiers;
    public GuideController guider;
    public SchoolBuild mainBuild;
    public List<GameObject> specialBuild;
    public BarrackBuild enemyMainBuild, enemySubBuild;
    public Material grid;
    public float backDensity, wallDensity, towerDensity, drillerDensity;
    public int gladeMin, gladeMax, villageMin, villageMax, EnemyBuildMin, EnemyBuildMax;
    public Color dayColor, dawnColor, duskColor, nightColor, redNightColor, blueNightColor;
}
