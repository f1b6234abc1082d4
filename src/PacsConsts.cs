/*
 * Holds shared constants: the maximum email length and the names under which settings are read.
 */
namespace Melteria.Pacs;

public static class PacsConsts
{
    // A static property, as DynamicStringLengthAttribute reads it by reflection.
    public static int MaxEmailLength { get; set; } = 256;
}

/// <summary>Setting names.</summary>
public static class Configs
{
    /// <summary>
    /// Names only; Pacs.FilesPath and Pacs.PacsEngineUrl are read elsewhere as literal strings, not
    /// from this class.
    /// </summary>
    public const string DicomEngineAuthForwardingEnabled = "Pacs.DicomEngineAuthForwardingEnabled";
    public const string EnforceBranchSwitch = "Pacs.EnforceBranchSwitch";
    public const string EnableDownloadAnonymized = "Pacs.EnableDownloadAnonymized";
    public const string WopiClientUrl = "Pacs.WopiClientUrl";
    public const string WopiHostUrl = "Pacs.WopiHostUrl";
}
