using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentResults;
using Melteria.Masterdata.PagedResultToSelectTwo;
using Volo.Abp.Application.Dtos;

namespace Melteria.Masterdata.PagedResultToSelectTwo
{
    /// <summary>An id and a text, as a select box offers them.</summary>
    public class SelectTwoDto<TKey>
    {
        public TKey Id { get; set; }
        public string Text { get; set; }
    }
}

namespace Melteria.Masterdata
{
    public class BranchDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class GetBranchesListQuery : PagedAndSortedResultRequestDto
    {
    }

    public interface IBranchAppService
    {
        Task<PagedResultDto<BranchDto>> GetListAsync(GetBranchesListQuery query);

        Task<Result<List<SelectTwoDto<Guid>>>> GetBranchesSelectTwoListAsync();
    }
}

namespace Melteria.Masterdata.ModalityGroup
{
    public interface IModalityGroupLookupAppService
    {
        Task<Result<List<SelectTwoDto<Guid>>>> GetModalityGroupsSelectTwoListAsync();
    }
}

namespace Melteria.Masterdata.Users
{
    public interface ILocalUserLookupAppService
    {
        Task<Result<List<SelectTwoDto<Guid>>>> GetLocalUsersSelectTwoListAsync();

        /// <summary>The users that the current user can ask for a consult: all but the current user.</summary>
        Task<Result<List<SelectTwoDto<Guid>>>> GetConsultableUsersSelectTwoListAsync();
    }
}
