using UnityEngine;

/// <summary>
/// Empty component; it attaches to a GameObject but does nothing yet.
/// </summary>
public class DynamoDBLink : MonoBehaviour
{
}
