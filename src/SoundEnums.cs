public static class SoundExtensions {

    public static string GetPath(this Sounds sound)
    {
        // Reads the first PathAttribute on the enum field; an enum value without one throws an
        // index error here.
        return ((PathAttribute)sound.GetType().GetField(sound.ToString()).GetCustomAttributes(typeof(PathAttribute), false)[0]).path;
    }
}


/// <summary>
/// Attached to enum fields to give each sound its event path, read back by GetPath.
/// </summary>
public class PathAttribute : System.Attribute
{
    public PathAttribute(string path)
    {
        this.path = path;
    }

    public string path { get; private set; }
}
