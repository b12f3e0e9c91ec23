/*
 * Holds WIDTH, a mutable static float set to 736.
 */
using UnityEngine;

public class Config {
    public static float WIDTH = 736f;
}
