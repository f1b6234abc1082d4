/*
 * Fills the lists and flags the studies search form needs, as part of the index page model.
 * SetSearchCriteriaLists first reads the user's authority branches and uses them to filter the
 * branch list and to load the user's roles in each branch. It then loads modalities, local users,
 * study statuses, the local PACS setting and diagnoses. Services are resolved lazily through
 * properties, so each one is created only when it is first used.
 */
using AbpExt.BranchAuthority.Abstractions;
using Melteria.Masterdata.PagedResultToSelectTwo;
using Melteria.Pacs.Application.Contracts;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Settings;

namespace Melteria.Pacs.Web.Pages.Pacs.Studies;

[Authorize]
public partial class IndexModel : PacsPageModel
{
    public IReadOnlyList<BranchDto> BranchList { get; set; }

    public IReadOnlyList<string> ModalityList { get; set; }

    /// <summary>
    /// Keyed by branch id as a string, holding the user's role names in that branch.
    /// </summary>
    public Dictionary<string, string[]> BranchRoles { get; set; } = new();

    public IReadOnlyList<SelectTwoDto<Guid>> LocalUsers { get; set; }

    public Dictionary<int, string> StatusList { get; set; }

    public bool UseLocalPacs { get; set; }

    public IReadOnlyList<DiagnosisDto> DiagnosisList { get; set; }

    public Guid DefaultBranch { get; set; }

    public bool EnforceBranchSwitch { get; set; }

    public IBranchAppService BranchAppService => LazyServiceProvider.LazyGetRequiredService<IBranchAppService>();

    public IStudyAppService StudyAppService => LazyServiceProvider.LazyGetRequiredService<IStudyAppService>();

    public ILocalUserLookupAppService LocalUserLookupAppService => LazyServiceProvider.LazyGetRequiredService<ILocalUserLookupAppService>();

    public ISettingProvider SettingProvider => LazyServiceProvider.LazyGetRequiredService<ISettingProvider>();

    public IDiagnosisAppService DiagnosisAppService => LazyServiceProvider.LazyGetRequiredService<IDiagnosisAppService>();

    public IBranchAuthorityStore BranchAuthorityStore => LazyServiceProvider.LazyGetRequiredService<IBranchAuthorityStore>();

    protected ICurrentAuthorityBranch CurrentAuthorityBranch => LazyServiceProvider.LazyGetRequiredService<ICurrentAuthorityBranch>();

    private async Task SetSearchCriteriaLists()
    {
        // Needs a signed-in user with an id, since .Value on a null Id throws.
        var userBranches = await BranchAuthorityStore.GetUserAuthorityBranchConfigurationsAsync(CurrentUser.Id.Value).ConfigureAwait(false);
        var branchList = await BranchAppService.GetListAsync(new GetBranchesListQuery { MaxResultCount = 1000 }).ConfigureAwait(false);
        // Keeps only branches the user has an authority configuration for; a branch outside the
        // first 1000 returned is never seen.
        BranchList = branchList.Items.Where(x => userBranches.ContainsKey(x.Id)).ToList();
        // Throws if no current authority branch is set.
        DefaultBranch = CurrentAuthorityBranch.Id.Value;
        EnforceBranchSwitch = await LazyServiceProvider.LazyGetRequiredService<IAuthorizationService>().IsGrantedAsync("Pacs.EnforceBranchSwitch").ConfigureAwait(false);

        // BranchRoles.Add throws on a duplicate key, so this method must run only once per request
        // on a fresh dictionary.
        foreach (var userBranch in userBranches)
        {
            BranchRoles.Add(userBranch.Key.ToString(), await BranchAuthorityStore.GetUserBranchRolesAsync(CurrentUser.Id.Value, userBranch.Key).ConfigureAwait(false));
        }

        ModalityList = await StudyAppService.GetModalityListAsync().ConfigureAwait(false);

        LocalUsers = (await LocalUserLookupAppService.GetLocalUsersSelectTwoListAsync().ConfigureAwait(false)).Value;

        // Maps each StudyStatus integer value to its name for the status filter.
        StatusList = Enum.GetValues(typeof(StudyStatus)).Cast<StudyStatus>().ToDictionary(t => (int)t, t => t.ToString());

        // A missing or non-boolean setting leaves the TryParse output false, so local PACS is off
        // by default.
        bool.TryParse(await SettingProvider.GetOrNullAsync("Pacs.UseLocalPacs").ConfigureAwait(false), out var useLocalPacs);
        UseLocalPacs = useLocalPacs;

        DiagnosisList = (await DiagnosisAppService.GetListAsync(new GetDiagnosisListQuery() { MaxResultCount = 1000 }).ConfigureAwait(false)).Items;
    }
}
