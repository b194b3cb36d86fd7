/// <summary>
/// Null checks that also see a destroyed UnityEngine.Object as null, as Unity's == does.
/// </summary>
public static class ObjectUtil
{
    public static bool IsNull(object obj)
    {
        return obj == null || (obj is UnityEngine.Object unityObject && unityObject == null);
    }

    public static bool IsNotNull(object obj)
    {
        return !IsNull(obj);
    }
}
