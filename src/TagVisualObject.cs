using System;
using UnityEngine;

/// <summary>
/// Визуальный объект, отображаемый игроку (например, щит, экран).
///
/// Поля:
/// - visualObject: GameObject — объект визуала.
/// </summary>
[Serializable]
public class TagVisualObject : EntityComponentDefinition
{
	/// <summary>
	/// Holds a reference only; this definition never creates or shows the object.
	/// </summary>
	public GameObject visualObject;
}
