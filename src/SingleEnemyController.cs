/*
 * A subclass of EnemyController that adds no members or behavior.
 */
using UnityEngine;

public class SingleEnemyController : EnemyController
{
}
