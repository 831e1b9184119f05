/*
 * Declares one parameterless Awake method that every implementing service must provide.
 */
using UnityEngine;

public interface IService {
    void Awake();
}
