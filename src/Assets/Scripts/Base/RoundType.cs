/*
 * Serializable round kinds valued 0 to 4; Easy is an alias of Simple.
 */
using UnityEngine;

[System.Serializable]
public enum RoundType {Simple, Boss, Scores, Sand, Crystal, Easy = Simple}
