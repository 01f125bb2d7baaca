using UnityEngine;

/// <summary>
/// Base of the project's data class, kept on the app's object
/// </summary>
public class ProjectModel : MonoBehaviour
{
}
