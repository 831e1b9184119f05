/*
 * Unity property attribute, applicable once per field, carrying a System.Type value.
 */
using UnityEngine;
 
namespace TELVOZO.Unity.Attributes {
[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
public class MonoScriptAttribute : PropertyAttribute {
	public System.Type type;
}
}
