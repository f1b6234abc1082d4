// Stand-in for ABP's security, multi-tenancy and permission packages: the current user read from
// the sign-in cookie's claims, a host-only tenant, and permission names checked as policies
// against the user's "permission" claims.
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp.Authorization.Permissions;

namespace Volo.Abp.Users
{
    public interface ICurrentUser
    {
        bool IsAuthenticated { get; }
        Guid? Id { get; }
    }

    public class CurrentUser(IHttpContextAccessor httpContextAccessor) : ICurrentUser
    {
        private ClaimsPrincipal? Principal => httpContextAccessor.HttpContext?.User;

        public bool IsAuthenticated => Id.HasValue;

        public Guid? Id => Guid.TryParse(Principal?.FindFirst(ClaimTypes.NameIdentifier)?.Value, out var id) ? id : null;
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface ICurrentTenant
    {
        Guid? Id { get; }
    }

    /// <summary>This program serves the host only: there is never a current tenant.</summary>
    public class CurrentTenant : ICurrentTenant
    {
        public Guid? Id => null;
    }
}

namespace Volo.Abp.Authorization.Permissions
{
    public class PermissionRequirement(string permissionName) : IAuthorizationRequirement
    {
        public const string ClaimType = "permission";

        public string PermissionName { get; } = permissionName;
    }

    public class PermissionRequirementHandler : AuthorizationHandler<PermissionRequirement>
    {
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, PermissionRequirement requirement)
        {
            if (context.User.HasClaim(PermissionRequirement.ClaimType, requirement.PermissionName))
            {
                context.Succeed(requirement);
            }
            return Task.CompletedTask;
        }
    }
}

namespace Volo.Abp.Authorization
{
    /// <summary>Every policy name that is not configured otherwise is a permission name.</summary>
    public class PermissionPolicyProvider(IOptions<AuthorizationOptions> options) : DefaultAuthorizationPolicyProvider(options)
    {
        /// <summary>
        /// ABP's provider builds a policy only for a defined permission and otherwise returns null.
        /// This stub turns every unknown name into a permission policy that also requires an
        /// authenticated user.
        /// </summary>
        public override async Task<AuthorizationPolicy?> GetPolicyAsync(string policyName)
        {
            return await base.GetPolicyAsync(policyName).ConfigureAwait(false)
                ?? new AuthorizationPolicyBuilder().RequireAuthenticatedUser().AddRequirements(new PermissionRequirement(policyName)).Build();
        }
    }

    public interface IAbpAuthorizationService : IAuthorizationService
    {
        ClaimsPrincipal CurrentPrincipal { get; }
    }

    public class AbpAuthorizationService(
        IAuthorizationPolicyProvider policyProvider,
        IAuthorizationHandlerProvider handlers,
        ILogger<DefaultAuthorizationService> logger,
        IAuthorizationHandlerContextFactory contextFactory,
        IAuthorizationEvaluator evaluator,
        IOptions<AuthorizationOptions> options,
        IHttpContextAccessor httpContextAccessor)
        : DefaultAuthorizationService(policyProvider, handlers, logger, contextFactory, evaluator, options), IAbpAuthorizationService
    {
        public ClaimsPrincipal CurrentPrincipal => httpContextAccessor.HttpContext?.User ?? new ClaimsPrincipal();
    }

    public static class AbpAuthorizationServiceExtensions
    {
        /// <summary>Whether the current user is granted the policy (a permission name).</summary>
        public static async Task<bool> IsGrantedAsync(this IAuthorizationService authorizationService, string policyName)
        {
            var abpService = (IAbpAuthorizationService)authorizationService;
            return (await abpService.AuthorizeAsync(abpService.CurrentPrincipal, policyName).ConfigureAwait(false)).Succeeded;
        }
    }
}
