/*
 * Lists the signed-in user's study arrival subscriptions as DTOs, read untracked from
 * PacsDbContext. Rows are matched on UserId, so with no current user, whose Id is null, no row
 * matches and the list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melteria.Pacs.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Users;

namespace Melteria.Pacs.Pacs.Subscription;

public class StudySubscriptionAppService(PacsDbContext dbContext, ICurrentUser currentUser) : IStudySubscriptionAppService, ITransientDependency
{
    public async Task<List<StudyArrivalSubscriptionDto>> GetMyArrivalSubscriptionsAsync()
    {
        return await dbContext.StudyArrivalSubscriptions.AsNoTracking().Where(x => x.UserId == currentUser.Id)
            .Select(x => new StudyArrivalSubscriptionDto { Id = x.Id, BranchIds = x.BranchIds, Modalities = x.Modalities })
            .ToListAsync().ConfigureAwait(false);
    }
}
