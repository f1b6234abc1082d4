/*
 * Declares the subscription service contract and its DTO, which carries a subscription's branch
 * ids and modalities but not its user, since only the caller's own are returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melteria.Pacs.Pacs.Subscription;

public class StudyArrivalSubscriptionDto
{
    public Guid Id { get; set; }
    public List<Guid> BranchIds { get; set; } = new();
    public List<string> Modalities { get; set; } = new();
}

public interface IStudySubscriptionAppService
{
    /// <summary>The current user's arrival subscriptions.</summary>
    Task<List<StudyArrivalSubscriptionDto>> GetMyArrivalSubscriptionsAsync();
}
