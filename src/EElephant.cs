/*
 * A pooled enemy group. On each spawn, every child enemy object is turned on independently with a
 * 60% chance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EElephant : Enemy, IPrefabPooled<EElephant>
{
    public BoxCollider EnemyArea;
    public GameObject[] Enemies;
    public EElephant PrefabParent { get; set; }
    public List<EElephant> Pool { get; set; }

    public void NotifySpawn() {
      for (int i = 0; i < Enemies.Length; i++) {
           Enemies[i].SetActive (UnityEngine.Random.value < 0.6f);
      }
    }
}
