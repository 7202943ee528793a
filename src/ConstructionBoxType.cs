/// <summary>
/// Size of the construction box a constructable is packed in; completes the box prefab name
/// "GrabObject_ConstructionBox_" + boxType.
/// </summary>
public enum ConstructionBoxType
{
    Small,
    Medium,
    Large,
    Pet
}
