// Stand-in for ABP's DDD packages: the DTOs and the exception that the web project uses.

namespace Volo.Abp.Application.Dtos
{
    public class ListResultDto<T>
    {
        public IReadOnlyList<T> Items { get; set; } = Array.Empty<T>();

        public ListResultDto()
        {
        }

        public ListResultDto(IReadOnlyList<T> items)
        {
            Items = items;
        }
    }

    public class PagedResultDto<T> : ListResultDto<T>
    {
        public long TotalCount { get; set; }

        public PagedResultDto()
        {
        }

        public PagedResultDto(long totalCount, IReadOnlyList<T> items) : base(items)
        {
            TotalCount = totalCount;
        }
    }

    /// <summary>
    /// Unlike ABP's class, this stub has no Sorting property and does not check MaxResultCount
    /// against a range.
    /// </summary>
    public class PagedAndSortedResultRequestDto
    {
        public int SkipCount { get; set; }

        public int MaxResultCount { get; set; } = 10;
    }
}

namespace Volo.Abp.Domain.Entities
{
    public class EntityNotFoundException : AbpException
    {
        public EntityNotFoundException(string message) : base(message)
        {
        }
    }
}
