/*
 * Defines permission names as constants that are built by joining strings onto a group prefix, so
 * each nested name carries its parent's full name. Because they are const, C# copies the values
 * into every caller at compile time. A changed value reaches a caller only when that caller is
 * rebuilt.
 */
namespace Melteria.Pacs.Permissions;

/// <summary>Permission names; each equals the string that [Authorize] attributes and the menu use.</summary>
public static class PacsPermissions
{
    public const string GroupName = "Pacs";

    /// <summary>
    /// Every name here starts with Default, so CanAssignStudyToUser is exactly
    /// "Pacs.study.CanAssignStudyToUser". The lower-case study in Default is part of every derived
    /// name.
    /// </summary>
    public static class Studies
    {
        public const string Default = GroupName + ".study";
        public const string CanAssignStudyToUser = Default + ".CanAssignStudyToUser";
        public const string CanChangePriority = Default + ".CanChangePriority";
        public const string WebViewer = Default + ".WebViewer";
        public const string UploadFiles = Default + ".UploadFiles";
        public const string ViewStudyNotes = Default + ".ViewStudyNotes";
        public const string DownloadFiles = Default + ".DownloadFiles";
        public const string DeleteStudy = Default + ".DeleteStudy";
        public const string DownloadStudy = Default + ".DownloadStudy";
        public const string DownloadDicomDir = Default + ".DownloadDicomDir";
        public const string DownloadAnonymizedStudy = Default + ".DownloadAnonymizedStudy";
        public const string AllowBulkDownloadingReports = Default + ".AllowBulkDownloadingReports";
        public const string CanShowVersions = Default + ".CanShowVersions";
        public const string CanSuspendStudy = Default + ".CanSuspendStudy";
        public const string CanUnSuspendStudy = Default + ".CanUnSuspendStudy";
        public const string AdvancedViewer = Default + ".AdvancedViewer";
        public const string UpdateStudy = Default + ".UpdateStudy";
        public const string AllowShowCopyStudyDownloadLinkIcon = Default + ".AllowShowCopyStudyDownloadLinkIcon";
        public const string BulkDownloadStudy = Default + ".BulkDownloadStudy";
        public const string CanUploadStudy = Default + ".CanUploadStudy";
        public const string RestrictedToOwnStudiesOnly = Default + ".RestrictedToOwnStudiesOnly";
        public const string CanAddEditDiagnosis = Default + ".CanAddEditDiagnosis";
        public const string CanDeleteDicom = Default + ".CanDeleteDicom";
        public const string CanMergeStudies = Default + ".CanMergeStudies";
        public const string CanSplitStudies = Default + ".CanSplitStudies";
        public const string ShowAIColumns = Default + ".ShowAIColumns";
        public const string ShowAiFindingsColumn = Default + ".ShowAiFindingsColumn";
        public const string CanConsultAnotherDoctor = Default + ".CanConsultAnotherDoctor";

        /// <summary>
        /// This class is nested inside Studies, so Default here resolves to Studies.Default:
        /// SubscribeToStudy is "Pacs.study.Subscription.SubscribeToStudy".
        /// </summary>
        public static class Subscription
        {
            public const string SubscribeToStudy = Default + ".Subscription.SubscribeToStudy";
            public const string SubscribeToArrival = Default + ".Subscription.SubscribeToArrival";
        }
    }

    /// <summary>
    /// Its own Default hides Studies.Default, so Add is "Pacs.AutoAssignPerformingPhysician.Add",
    /// with no study segment.
    /// </summary>
    public static class AutoAssignPerformingPhysician
    {
        public const string Default = GroupName + ".AutoAssignPerformingPhysician";
        public const string Add = Default + ".Add";
        public const string Edit = Default + ".Edit";
        public const string Delete = Default + ".Delete";
    }
}

/// <summary>
/// This name is not derived from GroupName: it is the literal
/// "PatientPortal.ShowPatientPortalIcon", outside the Pacs prefix.
/// </summary>
public static class PatientPortalPermissions
{
    public const string ShowPatientPortalIcon = "PatientPortal.ShowPatientPortalIcon";
}
