using UnityEngine;

/// <summary>
/// Build description asset that SystemInfoManager loads from Resources/BuildInfo. Nothing reads
/// any value from it yet.
/// </summary>
public class BuildInfo : ScriptableObject
{
}
