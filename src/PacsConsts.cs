namespace Melteria.Pacs;

public static class PacsConsts
{
    public const int MaxEmailLength = 256;
}

/// <summary>Setting names.</summary>
public static class Configs
{
    public const string DicomEngineAuthForwardingEnabled = "Pacs.DicomEngineAuthForwardingEnabled";
    public const string EnableDownloadAnonymized = "Pacs.EnableDownloadAnonymized";
    public const string WopiClientUrl = "Pacs.WopiClientUrl";
    public const string WopiHostUrl = "Pacs.WopiHostUrl";
}
