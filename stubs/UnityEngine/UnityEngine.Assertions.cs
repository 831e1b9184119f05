// Stands in for Unity's UnityEngine.Assertions so this project's code runs without the engine;
// src/ only imports the namespace.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
