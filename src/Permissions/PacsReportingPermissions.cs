/*
 * Defines the reporting permission names, each prefixed with "PacsReporting", so OpenFullyPaid is
 * "PacsReporting.OpenFullyPaid". The class is declared in namespace Melteria.Pacs rather than
 * Melteria.Pacs.Permissions.
 */
namespace Melteria.Pacs;

public static class PacsReportingPermissions
{
    public const string GroupName = "PacsReporting";
    public const string OpenNonReadyForDelivery = GroupName + ".OpenNonReadyForDelivery";
    public const string OpenNonFullyPaid = GroupName + ".OpenNonFullyPaid";
    public const string OpenReadyForDelivery = GroupName + ".OpenReadyForDelivery";
    public const string OpenFullyPaid = GroupName + ".OpenFullyPaid";
    public const string AlertForPaymentStatus = GroupName + ".AlertForPaymentStatus";
    public const string RollbackAnyReport = GroupName + ".RollbackAnyReport";
    public const string RollbackOwnReport = GroupName + ".RollbackOwnReport";
    public const string CanOpenReportEditor = GroupName + ".CanOpenReportEditor";
    public const string CanViewTemplates = GroupName + ".CanViewTemplates";

    /// <summary>
    /// These names sit in a nested class but are still built from GroupName alone, so ReportAction
    /// is "PacsReporting.ReportAction", with no ReportingActions segment.
    /// </summary>
    public static class ReportingActions
    {
        public const string ReportAction = GroupName + ".ReportAction";
        public const string ReportAndVerifyAction = GroupName + ".ReportAndVerifyAction";
        public const string VerifyAction = GroupName + ".VerifyAction";
        public const string ReVerifyAction = GroupName + ".ReVerifyAction";
    }
}
