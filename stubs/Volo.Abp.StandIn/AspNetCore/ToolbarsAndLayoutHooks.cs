// Stand-in for ABP's theme toolbars and layout hooks: the places where a module puts its view
// components into the layout.
using Microsoft.Extensions.Options;

namespace Volo.Abp.AspNetCore.Mvc.UI.Theme.Shared.Toolbars
{
    public static class StandardToolbars
    {
        public const string Main = "Main";
    }

    public class ToolbarItem(Type componentType)
    {
        public Type ComponentType { get; } = componentType;
    }

    public class Toolbar(string name)
    {
        public string Name { get; } = name;

        public List<ToolbarItem> Items { get; } = new();
    }

    public class ToolbarConfigurationContext(Toolbar toolbar, IServiceProvider serviceProvider)
    {
        public Toolbar Toolbar { get; } = toolbar;

        public IServiceProvider ServiceProvider { get; } = serviceProvider;
    }

    public interface IToolbarContributor
    {
        Task ConfigureToolbarAsync(ToolbarConfigurationContext context);
    }

    public class AbpToolbarOptions
    {
        public List<IToolbarContributor> Contributors { get; } = new();
    }

    public interface IToolbarManager
    {
        Task<Toolbar> GetAsync(string name);
    }

    public class ToolbarManager(IOptions<AbpToolbarOptions> options, IServiceProvider serviceProvider) : IToolbarManager
    {
        public async Task<Toolbar> GetAsync(string name)
        {
            var toolbar = new Toolbar(name);
            foreach (var contributor in options.Value.Contributors)
            {
                await contributor.ConfigureToolbarAsync(new ToolbarConfigurationContext(toolbar, serviceProvider)).ConfigureAwait(false);
            }
            return toolbar;
        }
    }
}

namespace Volo.Abp.AspNetCore.Mvc.UI.LayoutHooks
{
    public static class LayoutHooks
    {
        public static class Body
        {
            public const string First = "Body.First";
            public const string Last = "Body.Last";
        }
    }

    /// <summary>View components that the layout renders at a named place.</summary>
    public class AbpLayoutHookOptions
    {
        public Dictionary<string, List<Type>> Hooks { get; } = new();

        public AbpLayoutHookOptions Add(string name, Type componentType)
        {
            (Hooks.TryGetValue(name, out var list) ? list : Hooks[name] = new()).Add(componentType);
            return this;
        }
    }
}
