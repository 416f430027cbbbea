/*
 * Geometry helpers on the XZ plane, ignoring y: circle and convex polygon containment, segment
 * crossing, and mapping an angle value to a character direction.
 */
using UnityEngine;

public class PhysicCalculator{
  private static PhysicCalculator instance;

  private PhysicCalculator() {
    Init();
  }

  public static PhysicCalculator Instance {
    get {
      if (instance == null) {
        instance = new PhysicCalculator();
      }
      return instance;
    }
  }

  private void Init() {
  }

  /// <summary>
  /// Squared distances avoid a root; the boundary counts as inside, e.g. offsets 3 and 4 with
  /// radius 5 give 25 &lt;= 25.
  /// </summary>
  public bool IsInCircleRange(Vector3 position, Vector3 circle, float radius) {
    double dis = Mathf.Pow(circle.x - position.x, 2) + Mathf.Pow(circle.z - position.z, 2);
    double r = Mathf.Pow(radius, 2);
    return dis <= r;
  }

  /// <summary>
  /// Strict &lt; 0 on both products means touching endpoints or collinear segments return false.
  /// </summary>
  public bool IsCross(Vector3 a, Vector3 b, Vector3 c, Vector3 d) {
    if ((((a.x - b.x) * (c.z - a.z) + (a.z - b.z) * (a.x - c.x)) * ((a.x - b.x) * (d.z - a.z) + (a.z - b.z) * (a.x - d.x)) < 0) &&
      (((c.x - d.x) * (a.z - c.z) + (c.z - d.z) * (c.x - a.x)) * ((c.x - d.x) * (b.z - c.z) + (c.z - d.z) * (c.x - b.x)) < 0)) {
      return true;//교차
    }
    return false;//교차 하지않음
  }

  public bool InRange(Vector3[] vectors, Vector3 p) {
    int count = vectors.Length;
    for (int i = 0; i < count; ++i) {
      Vector3 a = vectors[i];
      Vector3 b = Vector3.zero;
      int nextIndex = i + 1;
      if (nextIndex < count) {
        b = vectors[nextIndex];
      }
      else {
        b = vectors[0];
      }
      double result = 0;
      // Twice the signed area of p, a, b; any negative edge rejects and zero counts as inside, so
      // vertices need a convex, consistently wound order. An empty array returns true.
      result = p.x * (a.z - b.z) + a.x * (b.z - p.z) + b.x * (p.z - a.z);
      if (result < 0) return false;
    }
    return true;
  }

  public int GetAngleDirection(float radian) {
    if (radian > 100 && radian <= 170) {
      return (int)eCharDirection.LEFT;
    }
    else if (radian > 170 && radian <= 190) {
      return (int)eCharDirection.DOWNLEFT;
    }
    else if (radian > 190 && radian <= 260) {
      return (int)eCharDirection.DOWN;
    }
    else if (radian > 260 && radian <= 280) {
      return (int)eCharDirection.DOWNRIGHT;
    }
    else if (radian > 280 && radian <= 350) {
      return (int)eCharDirection.RIGHT;
    }
    else if (radian > 10 && radian <= 80) {
      return (int)eCharDirection.UPRIGHT;
    }
    else if (radian > 80 && radian <= 100) {
      return (int)eCharDirection.UP;
    }
    // Catches values at or below 10 or above 350.
    return (int)eCharDirection.UPLEFT;
  }
}
