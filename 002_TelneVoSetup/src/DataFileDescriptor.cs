namespace TelneVo.Setup;

/// <summary>
/// Describes one kind of data file the setup installs: its type, display name, file extension and
/// whether it is a Welrevex file.
/// </summary>
internal abstract class DataFileDescriptor
{
    public string Type { get; }
    public string Name { get; }
    public string FileExt { get; }
    public bool IsWelrevex { get; }

    protected DataFileDescriptor(string type, string name, string fileext, bool isWelrevex)
    {
        Type = type;
        Name = name;
        FileExt = fileext;
        IsWelrevex = isWelrevex;
    }
}
